using System;
using UnityEngine;

/// <summary>
/// Put on a campaign mission that is a boss fight: the boss of the match stands on the map at its
/// anchor until beaten, and says its line the first time it appears.
/// </summary>
public class MapBossInfo : MonoBehaviour
{
    public Transform bossAnchor;
    public string dialogKey;

    private CityFighter boss;

    public BaseMatch Match { get; private set; }

    /// <summary>
    /// Places the boss of the match (its enemy marked as boss, or the first one) on the anchor;
    /// false when the match has no enemy to show.
    /// </summary>
    public bool CreateBoss(BaseMatch _match, Action _onCreated)
    {
        this.Match = _match;
        CombatLevelPreset preset = _match.enemiesPreset;
        RoundsCombatMode rounds = _match.GetCombatModeSO<RoundsCombatMode>();
        if (rounds != null && rounds.rounds.Length > 0)
        {
            preset = rounds.rounds[rounds.rounds.Length - 1].enemiesPreset;
        }
        if (preset == null || preset.fighterPositions.Count == 0)
        {
            return false;
        }

        CombatLevelPreset.FighterPosition position = preset.fighterPositions.Find(p => p.isBoss) ?? preset.fighterPositions[0];
        FighterData data = FighterManager.Instance.GenerateAIFighterData(position.type, 0, _match.GetTotalPower(MatchDifficulties.NORMAL), false, 1f, position.fighterPreset, true, new FighterManager.FighterGenerationOverrideFields(position));

        GameObject bossObject = FighterManager.Instance.InstantiateFighter(data, true, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.CITY);
        bossObject.transform.SetParent(this.bossAnchor, false);
        bossObject.transform.localPosition = Vector3.zero;
        bossObject.transform.localRotation = Quaternion.identity;
        bossObject.transform.localScale = Vector3.one * position.fighterScale;
        this.boss = bossObject.GetComponent<CityFighter>();

        if (_onCreated != null)
        {
            _onCreated();
        }
        return true;
    }

    public void ShowDialog()
    {
        if (this.boss != null)
        {
            MapHud.Instance.ShowDialog(this.dialogKey, this.boss);
        }
    }
}
