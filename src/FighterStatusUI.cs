using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a fighter card: what keeps the fighter from fighting (a city task such as healing or
/// training). Initialize returns true when the fighter is busy.
/// </summary>
public class FighterStatusUI : MonoBehaviour
{
    private static readonly string TASK_KEY = "FIGHTER_STATUS_";

    public Text statusLabel;

    public bool Initialize(FighterData _fighter)
    {
        TaskTypes task = FighterManager.Instance.GetFighterCurrentTask(_fighter);
        bool busy = task != TaskTypes.NONE;
        if (busy)
        {
            this.statusLabel.text = RebornLocalization.Get(TASK_KEY + task.ToString());
            this.statusLabel.ArabicFix();
        }
        return busy;
    }
}
