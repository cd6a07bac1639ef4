/// <summary>
/// A combat mode of a single combat against one lineup of enemies, on one of its trap layouts.
/// </summary>
public class RandomCombatMode : CombatModeSO
{
    public CombatLevelPreset enemiesPreset;
    public ScenarioTrapPreset[] trapPresets = new ScenarioTrapPreset[0];

    /// <summary>
    /// One of the trap layouts, drawn from the current seeded stream, with its number of traps;
    /// null when the mode has none.
    /// </summary>
    public ScenarioTrapPreset GetRandomTrapPreset(out int _trapQuantity)
    {
        _trapQuantity = 0;
        if (this.trapPresets == null || this.trapPresets.Length == 0)
        {
            return null;
        }
        int index = CombatRandom.Range(DRAVOLIN.DependentRandom.seedID, 0, this.trapPresets.Length, "GetRandomTrapPreset");
        ScenarioTrapPreset preset = this.trapPresets[index];
        _trapQuantity = preset != null ? preset.traps.Length : 0;
        return preset;
    }
}
