/*
 * Shows an item's forge level as a row of stars plus either a level text or a max marker. Stars
 * are clones of template kept in garbage. Initialize never removes earlier stars, so Clean must
 * run between calls or the rows add up.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FENLAREXForgeItemDetailBar : MonoBehaviour {
    public Color levelReachv1;
    public Color levelReachv2;
    public Color levelNotReach;

    public GameObject firsElement;
    public GameObject template;
    public Text currentLevelText;
    public Text maxLevelText;
    public GameObject currentLevel;
    public GameObject maxLevel;

    private List<GameObject> garbage = new List<GameObject>();


    public void Initialize(EquipableItemData _item, EquipableItemPrefab _prefab)
    {
        int currentLevel = _item.GetForgeLevel();
        int maxLevel = _prefab.equipmentInfo.maxForgeLevel;

        InitializeBasicInfo(currentLevel, maxLevel);

        template.gameObject.SetActive(true);

        // firsElement is the first star and is always shown. At level 0 it is drawn as unreached,
        // and currentLevel becomes 1 so the loops still count it. Level 3 of 5 gives the first
        // star plus 2 reached and 2 unreached clones; level 0 of 5 gives the first star plus 4
        // unreached clones.
        if (currentLevel > 0)
        {
            firsElement.GetComponent<GradientV2>().vertex1 = levelReachv1;
            firsElement.GetComponent<GradientV2>().vertex2 = levelReachv2;
        }
        else
        {
            firsElement.GetComponent<GradientV2>().vertex1 = levelNotReach;
            firsElement.GetComponent<GradientV2>().vertex2 = levelNotReach;

            currentLevel = 1;
        }
        for (int i = 0; i < (currentLevel - 1); i++)
        {
            GameObject star = Instantiate(template);
            star.transform.SetParent(template.gameObject.transform.parent, false);
            star.GetComponent<GradientV2>().vertex1 = levelReachv1;
            star.GetComponent<GradientV2>().vertex2 = levelReachv2;

            garbage.Add(star);
        }
        for (int i = 0; i < maxLevel - currentLevel; i++)
        {
            GameObject star = Instantiate(template);
            star.transform.SetParent(template.gameObject.transform.parent, false);
            star.GetComponent<GradientV2>().vertex1 = levelNotReach;
            star.GetComponent<GradientV2>().vertex2 = levelNotReach;

            garbage.Add(star);
        }

        template.gameObject.SetActive(false);
    }

    public void InitializeBasicInfo(int _currentLevel, int _maxLevel)
    {
        // At or above the max, only the max indicator shows and the level texts are left
        // unchanged.
        if (_currentLevel < _maxLevel)
        {
            currentLevel.SetActive(true);
            maxLevel.SetActive(false);

            currentLevelText.text = _currentLevel.ToString();
            maxLevelText.text = _maxLevel.ToString();
        }
        else
        {
            currentLevel.SetActive(false);
            maxLevel.SetActive(true);
        }
    }

    public void Clean()
    {
        for (int i = 0; i < garbage.Count ; i++)
        {
            Destroy(garbage[i]);
        }

        garbage.Clear();
    }
}
