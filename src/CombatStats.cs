using System.Collections.Generic;

/// <summary>
/// What the player used during a combat (auto mode, double speed, skills), for the match's
/// analytics.
/// </summary>
public class CombatStats
{
    public bool autoModeUsed;
    public bool speedModeUsed;
    public Dictionary<string, int> skillUses = new Dictionary<string, int>();

    public void IncreaseSkillUses(ActiveSkillSO _skill)
    {
        string id = _skill.ID();
        int uses;
        this.skillUses.TryGetValue(id, out uses);
        this.skillUses[id] = uses + 1;
    }
}
