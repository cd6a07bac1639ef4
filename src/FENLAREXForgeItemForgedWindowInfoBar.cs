/*
 * Forge info panel for a main item and the secondary items fed into it. UpdateInfoBar fills the
 * experience bar, the resource costs and a preview of the current and new level. It stores the
 * forge building and the secondary list, so UpdateExpBar and UpdateCost depend on UpdateInfoBar
 * having run first. Cost entries are clones of costTemplate kept in garbage and replaced on each
 * UpdateCost.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FENLAREXForgeItemForgedWindowInfoBar : MonoBehaviour {
    public GameObject infoBar;

    public Text currentLevelName;
    public Text currentLevel;
    public Text nextLevelName;
    public Text nextLevel;

    public Text expToSum;

    public Slider expBar;
    public Slider expGainedBar;

    public Image nextLevelImage;
    public Image separator;

    public FENLAREXForgeExperienceBar experienceBar;

    private Forge forgeBuilding;
    public FENLAREXResourceIconPair costTemplate;
    private FENLAREXResourcesCollection[] costs;
    public RebornButton nextButton;

    private List<FENLAREXResourceIconPair> garbage = new List<FENLAREXResourceIconPair>();
    private List<EquipableItemData> secondaryItems = new List<EquipableItemData>();

    public void UpdateInfoBar(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems, Forge _forgeBuilding)
    {
        infoBar.SetActive(true);

        forgeBuilding = _forgeBuilding;

        // Keeps a reference to the caller's list, not a copy.
        secondaryItems = _secondaryItems;

        experienceBar.Initialize(_mainItem, secondaryItems, _forgeBuilding.forgeWeaponsScriptable);

        int expGainerInt = _forgeBuilding.forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems);

        UpdateCost(_mainItem, _secondaryItems);

        int oldLevel = forgeBuilding.GetLevelFromWeapon(_mainItem);
        int newLevel = forgeBuilding.GetNewLevelFromExp(expGainerInt,_mainItem);

        // The level labels show only when the gained experience would raise the level; for
        // example, level 4 rising to 6 shows 4 and 6. Otherwise the labels, the image and the
        // separator are hidden.
        if ((newLevel - oldLevel) > 0)
        {
            currentLevel.gameObject.SetActive(true);
            nextLevel.gameObject.SetActive(true);
            nextLevelImage.gameObject.SetActive(true);
            separator.gameObject.SetActive(true);

            currentLevel.text = forgeBuilding.GetLevelFromWeapon(_mainItem).ToString();
            nextLevel.text = newLevel.ToString();
        }
        else
        {
            currentLevel.gameObject.SetActive(false);
            nextLevelImage.gameObject.SetActive(false);
            nextLevel.gameObject.SetActive(false);
            separator.gameObject.SetActive(false);
        }
    }

    public void UpdateExpBar(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems)
    {
        expBar.value = forgeBuilding.forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
        expGainedBar.value = forgeBuilding.forgeWeaponsScriptable.GetExpGainBarRatio(_mainItem, _secondaryItems);
    }

    public void UpdateCost(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems)
    {
        costs = forgeBuilding.GetCostToForgeWeapon(_mainItem, _secondaryItems);
        int usedResourceCount = 0;

        for (int i = 0; i < garbage.Count; i++)
        {
            Destroy(garbage[i].gameObject);
        }
        garbage.Clear();

        // Creates one entry per cost element. Zero-quantity entries are hidden but still kept in
        // garbage, so the next call destroys them.
        for (int i = 0; i < costs.Length; i++)
        {
            costTemplate.gameObject.SetActive(true);

            FENLAREXResourceIconPair newEntry = Instantiate(costTemplate);

            newEntry.transform.SetParent(costTemplate.transform.parent);
            // SetParent without worldPositionStays set to false keeps world scale, so the local
            // scale is reset to 1 here.
            newEntry.transform.localScale = new Vector3(1, 1, 1);

            if (costs[i].quantity > 0)
            {
                FENLAREXResourcesCollection cost = costs[i];
                FENLAREXResourceIconPair pair = newEntry;
                pair.SetWithQuantityCheck(cost, FENLAREXResourcesManager.Instance.GetResourceIcon(costs[i].type).sprite);

                usedResourceCount++;
            }
            else
            {
                newEntry.gameObject.SetActive(false);
            }

            garbage.Add(newEntry);
            costTemplate.gameObject.SetActive(false);
        }
    }

    public void HideInfoBar()
    {
        infoBar.SetActive(false);
    }
}
