/*
 * Shows a fighter's evolution path: Open stores the fighter, fills the initial rank text and class
 * sprite, rebuilds the unlock slider and configures the armor thumbnails. The slider table
 * combines three sources: the fighter's rank-specific unlocks, the common unlocks at or above its
 * starting metalevel, and generated rank-up entries. These are sorted by metalevel, and each entry
 * becomes a cloned prefab under BaseParent. The clones are tracked in SliderElements so the next
 * Open destroys them first. Close closes every thumbnail and hides the view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FighterEvolutionView : MonoBehaviour
{
    public List<UIFighterThumbnailEvolutionComponent>  thumbnailsComponents;
    public Text                                        InitialRankText;
    public Image                                       InitialRankImageType;
    public Image                                       FinalRankImageType;
    public UIFighterFinalBaseRank                      FinalRankBase;
    public Transform                                   BaseParent;
    public UIFighterUnlockItemComponent                ContentUnlock;
    public UIFighterUnlockItemComponent                RankUpUnlock;

    /// <summary>
    /// Every object the slider build instantiates, including the final rank base. It is null until
    /// the first Open, and each later build destroys its contents so items don't pile up across
    /// reopenings.
    /// </summary>
    List<GameObject> SliderElements;

    /// <summary>
    /// Set only by Open, and read by every helper below, so none of them can run before Open.
    /// </summary>
    FighterData fighter;

    public void Setup(FighterWindow _parent)
    {
     
    }

    /// <summary>
    /// The fighter must be assigned before the three builders run, because each of them reads it.
    /// </summary>
    public void Open(FighterData _fighter)
    {
        gameObject.SetActive(true);
        this.fighter = _fighter;
        SetRankBases();
        CreateUnlockeableItemBasses();
        CreateFightersAndFillThumbnails();
    }

    public void ReOpen()
    {
    }

    public void Close()
    {
        // Assumes the thumbnail list is assigned in the inspector, since it is not null-checked
        // here.
        foreach (UIFighterThumbnailEvolutionComponent item in thumbnailsComponents)
        {
            item.Close();
        }
        gameObject.SetActive(false);
    }

    private void CreateUnlockeableItemBasses()
    {
        // Clears the items from the previous Open. On the first call the list is null and this
        // step is skipped.
        if (SliderElements != null && SliderElements.Count>=0)
        {
            foreach (var item in SliderElements)
            {
                Destroy(item);
            }
        }

        SliderElements = new List<GameObject>();

        UnlocksTableSO specificRankUnlocks = FighterManager.Instance.GetUnlocksTable(fighter.initialRank);
        FighterManager.UnlockInfo[] commonUnlock = FighterManager.Instance.commonUnlocksTable.unlocks;
        // Keeps common unlocks whose metaLevel is at least initialRank*10, so a rank-2 fighter
        // drops common entries below 20.
        FighterManager.UnlockInfo[] rankSpecific = RemoveUnlockByInitialRank(commonUnlock, fighter.initialRank);
        FighterManager.UnlockInfo[] allModelsUnlocks = AddCommonUnlockToTable(specificRankUnlocks.unlocks,rankSpecific);
        FighterManager.UnlockInfo[] fullUnlockTable = AddRankUpToUnlocksTable(allModelsUnlocks);
        // Sorting last puts rank-ups, rank-specific entries and common entries into one ascending
        // sequence for the slider.
        FighterManager.UnlockInfo[] fullOrderToMlUnlockTable = OrderUnlockByMetalevel(fullUnlockTable);
       
        for (int i = 0; i < fullOrderToMlUnlockTable.Length; i++)
        {
            FighterManager.UnlockInfo unlockOrigin = fullOrderToMlUnlockTable[i];
            foreach (FighterManager.UnlockInfo.UnlockEntry unlockEntry in unlockOrigin.unlockEntries)
            {               
                // Each item is told the metalevel of the next table element, or its own if it is
                // the last one. The value is taken per element, not per entry, so all entries of
                // one UnlockInfo share it. With levels 10, 20, 20, 30, the first element gets 20
                // and the last gets 30.
                var nextMetalevel = fullOrderToMlUnlockTable[i].metaLevel;
                if (i + 1 < fullOrderToMlUnlockTable.Length)
                {
                    nextMetalevel = fullOrderToMlUnlockTable[i + 1].metaLevel;
                }
                
                UIFighterUnlockItemComponent unlockItem = null;
                if (unlockEntry.unlockType == UnlockTypes.RankUp)
                {
                    // Passing true keeps the prefab's world position when it is parented under
                    // BaseParent.
                    unlockItem = Instantiate(RankUpUnlock, BaseParent,true);
                }
                else
                {
                    unlockItem = Instantiate(ContentUnlock, BaseParent,true);
                }

                unlockItem.gameObject.SetActive(true);
                // Init runs before ConfigureComponent on each clone.
                unlockItem.Init();
                unlockItem.ConfigureComponent(unlockOrigin.metaLevel, unlockEntry.unlockType, fighter, nextMetalevel);
                SliderElements.Add(unlockItem.gameObject);
            }
        }

        if (FinalRankBase != null)
        {
            // Added after all unlock items, so the final base always closes the slider, and it
            // shows the fighter's class sprite.
            UIFighterFinalBaseRank finalRank = Instantiate(FinalRankBase, BaseParent);
            SliderElements.Add(finalRank.gameObject);
            finalRank.SetSprite(FighterManager.Instance.GetClassSprite(fighter.type));
            finalRank.gameObject.SetActive(true);
        }
    }

    private void SetRankBases()
    {
        var currentRank = fighter.initialRank;
      

        if (InitialRankText!=null)
        {
            // initialRank is zero-based for display: rank 0 shows "1".
            InitialRankText.text = (currentRank + 1).ToString();
        }

        if (InitialRankImageType != null)
        {
            InitialRankImageType.overrideSprite = FighterManager.Instance.GetClassSprite(fighter.type);
        }

    }


    private void CreateFightersAndFillThumbnails()
    {
        if (thumbnailsComponents != null && thumbnailsComponents.Count > 0)
        {
            int thumbnailIndex = 0;            
            // The first thumbnail gets the starting metalevel initialRank*10. Each ArmorPart entry
            // in the rank-specific table, in its stored order, fills the next thumbnail. Only this
            // table is read; common unlocks are not. The list therefore needs more slots than
            // there are ArmorPart entries.
            thumbnailsComponents[thumbnailIndex].ConfigureComponent(fighter.initialRank*10, fighter);

            UnlocksTableSO specificRankUnlocks = FighterManager.Instance.GetUnlocksTable(fighter.initialRank);
            for (int i = 0; i < specificRankUnlocks.unlocks.Length; i++)
            {
                FighterManager.UnlockInfo unlockOrigin = specificRankUnlocks.unlocks[i];
                foreach (FighterManager.UnlockInfo.UnlockEntry unlockEntry in unlockOrigin.unlockEntries)
                {
                    if (unlockEntry.unlockType == UnlockTypes.ArmorPart)
                    {
                        thumbnailIndex++;
                        thumbnailsComponents[thumbnailIndex].ConfigureComponent(unlockOrigin.metaLevel, fighter);
                    }
                }
            }
        }
    }

    protected FighterManager.UnlockInfo CreateUnlockInfoForRankUp(int metalevel)
    {
        FighterManager.UnlockInfo rankUpUnlock = new FighterManager.UnlockInfo();
        List<FighterManager.UnlockInfo.UnlockEntry> entries = new List<FighterManager.UnlockInfo.UnlockEntry>();
        var entry = new FighterManager.UnlockInfo.UnlockEntry();
        // The entry's value is the rank reached, for example metalevel 30 gives 3.
        entry.value = metalevel / 10;
        entry.unlockType = UnlockTypes.RankUp;
        entries.Add(entry);

        rankUpUnlock.metaLevel = metalevel;
        rankUpUnlock.unlockEntries = entries.ToArray();
        return rankUpUnlock;
    }

    protected FighterManager.UnlockInfo[] RemoveUnlockByInitialRank(FighterManager.UnlockInfo[] unlocks, int initialRank)
    {
        List<FighterManager.UnlockInfo> unlocksList = new List<FighterManager.UnlockInfo>();
        // Example: initialRank 1 gives threshold 10, so entries at 0 are dropped and entries at 10
        // and 20 are kept.
        int metaLevelInitialRank = initialRank * 10;
        for (int i = 0; i < unlocks.Length; i++)
        {
            if(unlocks[i].metaLevel >= metaLevelInitialRank)
            {
                unlocksList.Add(unlocks[i]);
            }
        }

        return unlocksList.ToArray();
    }

    protected FighterManager.UnlockInfo[] AddCommonUnlockToTable(FighterManager.UnlockInfo[] unlocks, FighterManager.UnlockInfo[] commonUnlocks)
    {
        List<FighterManager.UnlockInfo> unlocksList = new List<FighterManager.UnlockInfo>();
        // Rank-specific entries go first and common entries after them; the final order comes from
        // the later sort.
        unlocksList.AddRange(unlocks);
        unlocksList.AddRange(commonUnlocks);
     
        return unlocksList.ToArray();
    }

    protected FighterManager.UnlockInfo[] AddRankUpToUnlocksTable(FighterManager.UnlockInfo[] unlocks)
    {
        List<FighterManager.UnlockInfo> unlocksList = new List<FighterManager.UnlockInfo>();
        unlocksList.AddRange(unlocks);

        // Adds one rank-up at each multiple of 10 above initialRank*10, up to 40. Rank 1 gets 20,
        // 30 and 40. Rank 4, or any value outside 0 to 4, adds none.
        switch(fighter.initialRank)
        {
            case 0:
                FighterManager.UnlockInfo rankUp_1 = CreateUnlockInfoForRankUp(10);
                unlocksList.Add(rankUp_1);
                FighterManager.UnlockInfo rankUp_2 = CreateUnlockInfoForRankUp(20);
                unlocksList.Add(rankUp_2);
                FighterManager.UnlockInfo rankUp_3 = CreateUnlockInfoForRankUp(30);
                unlocksList.Add(rankUp_3);
                FighterManager.UnlockInfo rankUp_4 = CreateUnlockInfoForRankUp(40);
                unlocksList.Add(rankUp_4);
                break;
            case 1:
                FighterManager.UnlockInfo rankUp_1_1 = CreateUnlockInfoForRankUp(20);
                unlocksList.Add(rankUp_1_1);
                FighterManager.UnlockInfo rankUp_1_2 = CreateUnlockInfoForRankUp(30);
                unlocksList.Add(rankUp_1_2);
                FighterManager.UnlockInfo rankUp_1_3 = CreateUnlockInfoForRankUp(40);
                unlocksList.Add(rankUp_1_3);
                break;
            case 2:
                FighterManager.UnlockInfo rankUp_2_1 = CreateUnlockInfoForRankUp(30);
                unlocksList.Add(rankUp_2_1);
                FighterManager.UnlockInfo rankUp_2_2 = CreateUnlockInfoForRankUp(40);
                unlocksList.Add(rankUp_2_2);
                break;
            case 3:
                FighterManager.UnlockInfo rankUp_3_1 = CreateUnlockInfoForRankUp(40);
                unlocksList.Add(rankUp_3_1);
                break;
            case 4:
                break;
        }

        return unlocksList.ToArray();
    }


    protected FighterManager.UnlockInfo[] OrderUnlockByMetalevel(FighterManager.UnlockInfo[] unlock)
    {
        // Sorts the given array in place and returns the same reference. It swaps each later
        // element that belongs before the current write slot, comparing every pair.
        FighterManager.UnlockInfo[] arrayUnlocks = unlock;

        for (int write = 0; write < arrayUnlocks.Length; write++)
        {
            for (int sort = write + 1; sort < arrayUnlocks.Length; sort++)
            {
                FighterManager.UnlockInfo unlock1 = arrayUnlocks[write];
                FighterManager.UnlockInfo unlock2 = arrayUnlocks[sort];
                int unlock1Metalevel = unlock1.metaLevel;
                int unlock2Metalevel = unlock2.metaLevel;
              
                if(unlock2Metalevel < unlock1Metalevel)
                {
                    FighterManager.UnlockInfo temp = unlock1;
                    arrayUnlocks[write] = arrayUnlocks[sort];
                    arrayUnlocks[sort] = temp;
                }
                else if(unlock2Metalevel==unlock1Metalevel)
                {
                    if(unlock2.unlockEntries[0].unlockType == UnlockTypes.RankUp)
                    {
                        FighterManager.UnlockInfo temp = unlock1;
                        arrayUnlocks[write] = arrayUnlocks[sort];
                        arrayUnlocks[sort] = temp;
                    }
                }
            }
        }
        return arrayUnlocks;
    }
}
