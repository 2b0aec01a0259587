/*
 * Builds the in-memory game database once the asset bundle manager is ready. Ship, item and
 * localization records are read from JSON text assets under Resources/Database and keyed by id or
 * key, and the first record wins for a duplicate key. Each ship and item also starts an async
 * bundle load whose callback fills shipObj or itemObj, so IsInit can turn true before those prefab
 * tables are filled. The Get methods log an error on a missing id and return the default value.
 */
using UnityEngine;
using WarGame;
using System.Collections;
using System.Collections.Generic;
[System.Serializable]
public class AllShips
{
    public List<ShipData> DataList = new List<ShipData>();
}

[System.Serializable]
public class AllItems
{
    public List<ItemData> DataList = new List<ItemData>();
}

// シップデータの成型文件。
public class GameData : MonoBehaviour
{
    public Dictionary<int, ShipData> ShipData = new Dictionary<int, ShipData>();
    public Dictionary<int, GameObject> shipObj = new Dictionary<int, GameObject>();
    public Dictionary<int, ItemData> itemData = new Dictionary<int, ItemData>();
    public Dictionary<int, GameObject> itemObj = new Dictionary<int, GameObject>();

    public Dictionary<string, LocalizatoinData> Dic_Localization = new Dictionary<string, LocalizatoinData>();

    public static GameData DataManger { get; private set; }

    public bool IsInit { get; private set; }

    void Awake()
    {
        // Only the first GameData survives. A later one removes just this component, not its
        // GameObject.
        if (DataManger != null)
        {
            Destroy(this);
            return;
        }
        IsInit = false;
        DataManger = this;
    }

    void Start()
    {
        StartCoroutine(waitInit());
    }

    IEnumerator waitInit()
    {
        // InitialData starts bundle loads through AssetLoader, so it waits for the asset bundle
        // manager first.
        while (!AssetLoader.Instance.IsInitialized)
        {
            yield return null;
        }
        InitialData();

    }
    public void InitialData()
    {
        // load json Assets.
        AllShips AssetData  = JsonUtility.FromJson<AllShips>(Resources.Load("Database/shipData").ToString());
        foreach (var ship in AssetData.DataList)
        {
            if (!ShipData.ContainsKey(ship.id))
            {
                ShipData.Add(ship.id, ship);
                // The asset name is the id as text, e.g. ship 101 loads asset "101" from its
                // bundle.
                AssetLoader.Instance.LoadAssetAsync(ship.bundle, ship.id.ToString(), delegate (Object obj)
                 {
                    shipObj.Add(ship.id, obj as GameObject);
                 });
            }
         }

        AllItems itemdata = JsonUtility.FromJson<AllItems>(Resources.Load("Database/itemData").ToString());
        foreach (var ite in itemdata.DataList)
        {
            if (!itemData.ContainsKey(ite.id))
             {
                itemData.Add(ite.id, ite);
              AssetLoader.Instance.LoadAssetAsync(ite.bundle, ite.id.ToString(), delegate (Object objs)
              {
                itemObj.Add(ite.id, objs as GameObject);
              });
            }
        }

        AllLocalization Localization = JsonUtility.FromJson<AllLocalization>(Resources.Load("Database/Localization").ToString());
            // Keeps the first entry for each key and silently skips later duplicates.
            Localization.DataList.ForEach(x =>
             {
                if (!Dic_Localization.ContainsKey(x.key))
                {
                  Dic_Localization.Add(x.key, x);
                }
              });
            // Set once all three tables are filled, while the asset callbacks above may still be
            // pending.
            IsInit = true;

    }

    public ShipData GetShipData(int id)
    {
      ShipData data;
      // On a miss, data stays null and the caller receives null.
      if (!ShipData.TryGetValue(id, out data))
        {
            Debug.LogError("没有查到该id 的船数据");
        }
       return data;
    }

    public GameObject GetShipObj(int id)
    {
        GameObject obj;
        if (!shipObj.TryGetValue(id, out obj))
        {
            Debug.LogError("没有查到该船的obj!!");
        }
        return obj;
    }

    public ItemData GetItemData(int id)
    {
        ItemData data;
        if (!itemData.TryGetValue(id, out data))
        {
            Debug.LogError("没有查到该id 的item");
        }
        return data;
    }

    public GameObject GetItemObj(int id)
    {
        GameObject obj;
        if (!itemObj.TryGetValue(id, out obj))
        {
            Debug.LogError("没有查到该item的obj!!");
        }
        return obj;
    }
}
