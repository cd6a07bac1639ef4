using UnityEngine.UI;

/// <summary>
/// The speech bubble of a map boss, with the boss's name.
/// </summary>
public class BossDialog : Dialog
{
    public Text bossName;
}
