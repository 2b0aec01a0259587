/*
 * Serializable records for the ship, item and localization tables, plus the keys of localized
 * texts.
 */
using System.Collections.Generic;

[System.Serializable]
public class ShipData
{
    public int id;
    public string bundle;
    /// <summary>
    /// The number of cells a ship covers; MapCreater sizes the ship's collider from it.
    /// </summary>
    public int occupied;
}

[System.Serializable]
public class ItemData
{
    public int id;
    public string bundle;
    public int type;
    public int expend;
    public int golden;
    /// <summary>
    /// Together with row, this gives the strike area's size in cells, as GameMap.ItemArea reads it.
    /// </summary>
    public int row;
    public int column;
}

[System.Serializable]
public class LocalizatoinData
{
    public string key;
    public string Chinese;
    public string English;
}

[System.Serializable]
public class AllLocalization
{
    public List<LocalizatoinData> DataList = new List<LocalizatoinData>();
}

public enum LanguageKey
{
    CN_shengli,
    CN_shibai,
    CN_huihe,
    CN_shijian,
}
