using System.Collections.Generic;

/// <summary>
/// A battle item model that Battle.SkillRelease instantiates at the target cell.
/// </summary>
public interface IIteamBase
{
    bool ReleaseItem(ItemData item, GameVector2 cell, GameMap board, List<GameVector2> attPos);

    void CheckAttackPos(ref List<GameVector2> list);
}
