using UnityEngine;

/// <summary>
/// A combat mode of several rounds: the enemies of each round, how many rounds are played
/// (optionally growing with the player's HQ level) and the trap layouts it may use.
/// </summary>
public class RoundsCombatMode : CombatModeSO
{
    public RoundParameters[] rounds = new RoundParameters[0];

    /// <summary>
    /// Rounds played by HQ level; with no keys every round is played.
    /// </summary>
    public AnimationCurve roundsByHqLevel = new AnimationCurve();

    public ScenarioTrapPreset[] trapPresets = new ScenarioTrapPreset[0];

    public int GetRoundsCount(bool _byHqLevel, int _hqLevel)
    {
        if (_byHqLevel && this.roundsByHqLevel != null && this.roundsByHqLevel.length > 0)
        {
            int count = Mathf.RoundToInt(this.roundsByHqLevel.Evaluate(_hqLevel));
            return Mathf.Clamp(count, 1, this.rounds.Length);
        }
        return this.rounds.Length;
    }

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
