/*
 * Fills an evolution card with the rank and level for a meta level and a rendered snapshot of the
 * fighter in one pose. ConfigureComponent writes the texts first and then starts an asynchronous
 * fighter instantiation. The snapshot is taken only when that instantiation's callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFighterThumbnailEvolutionComponent : MonoBehaviour
{
    public Text LevelText;
    public Text RankText;
    public Thumbnail FighterThumbnail;
    public int fighteLevelPoseIndex;

    public void ConfigureComponent(int metaLevel, FighterData fighter)
    {
        SetRankAndLevel(metaLevel);


        CreateFightersAndFillThumbnails(fighter);
    }

    public void Close()
    {
    }

    #region protected methods

    protected void SetRankAndLevel(int metaLevel)
    {
        if (RankText != null)
        {
            // Rank and lvl from the level data are zero-based, so 1 is added for display.
            RankText.text = RebornLocalization.Get("_RANK") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(metaLevel).rank + 1);
            RankText.ArabicFix();
        }

        if (LevelText != null)
        {
            LevelText.text = RebornLocalization.Get("_LEVEL") + " " + (FighterManager.Instance.GetLevelDataFromMetaLevel(metaLevel).lvl + 1);
            LevelText.ArabicFix();
        }
    }

    protected void CreateFightersAndFillThumbnails(FighterData fighter)
    {
        FighterData clonePlayerFighter = fighter.CreateCopy();
        // The armor-part unlock for the pose index is applied to the object returned by
        // CreateCopy, not to the fighter passed in.
        clonePlayerFighter.AddOrUpgradeUnlock(UnlockTypes.ArmorPart,fighteLevelPoseIndex);

        // With fighter id "a7" and pose index 2 this gives "a72Thumbnail". The same id is passed
        // to the instantiation and to the snapshot.
        string instanceID = fighter.id + fighteLevelPoseIndex.ToString() + "Thumbnail";
        string thumbnailConfigId = "GLADIATOR_EVOLUTION_STATE" + fighteLevelPoseIndex;

		FighterManager.Instance.InstantiateAsyncFighter(instanceID, 
            clonePlayerFighter, 
            true, 
            false, 
            (GameObject _fighter, FighterData _fighterData)=>{
				// Runs after the fighter finishes instantiating, so the snapshot uses the loaded
				// model.
				FighterThumbnail.TakeSnapshot(instanceID,_fighter, thumbnailConfigId);
			},
			null,
            new FIGHTER_PREFABS[]{FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY}
        );
    }
    #endregion
}
