using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Warns that a multiplayer match was left unfinished: the fighters that will be penalised and the
/// fame lost.
/// </summary>
public class OnGoingMatchWarningWindow : FENLAREXWindow
{
    public Text fightersText;
    public Text fameText;

    public void Open(IEnumerable<string> _fighterIds, int _famePenalty)
    {
        List<string> names = new List<string>();
        foreach (string id in _fighterIds)
        {
            AbstractEntity entity = CityManager.Instance.GetEntity(id);
            CityFighter fighter = (entity != null) ? entity.GetComponent<CityFighter>() : null;
            if (fighter != null)
            {
                names.Add(fighter.GetGladiatorName());
            }
        }
        this.fightersText.text = string.Join(", ", names.ToArray());
        this.fameText.text = RebornLocalization.Get("FAME_PENALTY", _famePenalty.ToString());
        this.fameText.ArabicFix();
        base.Open();
    }
}
