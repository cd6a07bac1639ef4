/*
 * Fills one catalogue row for a building: its localized name, a built/allowed count that also
 * gates the build button, and up to costIcons.Length level-0 costs. A click on the build button is
 * forwarded to the callback given by the owning window, with this row as the argument.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One building in the construction window: name, how many are built of how many the HQ allows,
/// the construction costs and the build button.
/// </summary>
public class FENLAREXBuildingInfo : MonoBehaviour
{
    public Text nameText;
    public Text countText;
    public FENLAREXResourceIconPair[] costIcons;
    public RebornButton buildButton;

    public Building Building { get; private set; }

    private Action<FENLAREXBuildingInfo> onBuild;

    public void Setup(Building _building, Action<FENLAREXBuildingInfo> _onBuild)
    {
        this.Building = _building;
        this.onBuild = _onBuild;
        this.nameText.text = RebornLocalization.Get(_building.nameKey);
        this.nameText.ArabicFix();

        int built = CityManager.Instance.GetCountBuildingInCity(_building);
        int allowed = _building.buildTaskProperty.GetMaxAllowed(CityManager.GetHqLevel());
        this.countText.text = string.Format("{0}/{1}", built, allowed);
        // The button is usable only while built < allowed; with 2 of 2 built it is disabled.
        this.buildButton.interactable = built < allowed;

        FENLAREXResourcesCollection[] costs = _building.GetLevelCosts(0);
        int shown = 0;
        foreach (FENLAREXResourcesCollection cost in costs)
        {
            // Zero or negative costs are skipped, and costs beyond the icon slots are dropped, so
            // shown counts only visible icons. For example, costs of 100, 0 and 50 fill icons 0
            // and 1.
            if (cost.quantity <= 0 || shown >= this.costIcons.Length)
            {
                continue;
            }
            this.costIcons[shown].gameObject.SetActive(true);
            this.costIcons[shown].SetWithQuantityCheck(cost, FENLAREXResourcesManager.Instance.GetResourceIcon(cost.type).sprite);
            shown++;
        }
        // Icons left over from an earlier Setup that had more costs are hidden here.
        for (int i = shown; i < this.costIcons.Length; i++)
        {
            this.costIcons[i].gameObject.SetActive(false);
        }
        // Removing the handler before adding it keeps exactly one handler, even when Setup runs
        // again on the same row.
        this.buildButton.OnClickEvent -= this.OnBuildClicked;
        this.buildButton.OnClickEvent += this.OnBuildClicked;
    }

    private void OnBuildClicked(GameObject _source)
    {
        if (this.onBuild != null)
        {
            this.onBuild(this);
        }
    }
}
