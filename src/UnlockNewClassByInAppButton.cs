/*
 * Shows an in-app unlock button only for five unlock groups. The button appears only while that
 * group is still locked and its counterpart group is unlocked. A group counts as unlocked when the
 * HQ level reaches its required level, or when it was unlocked by in-app purchase. For example, if
 * TH_FEMALE needs HQ 8, the player is at HQ 5 and has not bought it, it is locked; if TH_MALE
 * needs HQ 3, that counterpart is unlocked, so the button shows.
 */
using UnityEngine;

public class UnlockNewClassByInAppButton : GladiatorHeroesShopItemButton
{
	private FighterTypeUnlockSO fighterUnlockTable;
	private FighterTypeUnlockSO.UnlockGroupSerializableContent unlockGroup;

	public void Init(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _unlockGroupContent)
	{
		// The base initialization runs first, and the SetActive calls below may then hide the
		// button.
		base.Init();

		bool availableToUnlock = false;
		this.fighterUnlockTable = _fighterUnlockTable;
		this.unlockGroup = _unlockGroupContent;

		switch(this.unlockGroup.unlockGroup)
		{
			case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
			case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
			case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
			case FighterTypeUnlockSO.UnlockGroup.DW_MALE:
			case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE:
				availableToUnlock = true;
				break;
		}

		if(!availableToUnlock)
		{
			this.gameObject.SetActive(false);
			return;
		}

		// A group that is already unlocked needs no purchase button.
		if(IsTypeUnlock(this.unlockGroup.unlockGroup))
		{
			this.gameObject.SetActive(false);
			return;
		}
		else
		{
			this.gameObject.SetActive(IsOpossiteTypeUnlock());
		}
	}

	private bool IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup _type)
	{
		int playerLevel = GameFSM.gameData.GetHqLevel();
		int hqLevel = this.fighterUnlockTable.RequiredHqLevel(_type);
		bool isUnlockedByAppStore = this.fighterUnlockTable.IsUnlockByInApp(_type);

		// Reaching the required level exactly counts as unlocked, as does an in-app unlock at any
		// level.
		return (hqLevel <= playerLevel) || isUnlockedByAppStore;
	}

	private bool IsOpossiteTypeUnlock()
	{
		bool res = false;

		// Each listed group is paired with its counterpart group; any other group gives false.
		switch(this.unlockGroup.unlockGroup)
		{
			case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
				res = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.SS_MALE);
				break;

			case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
			case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
				res = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.TH_MALE);
				break;

			case FighterTypeUnlockSO.UnlockGroup.DW_MALE:
				res = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.DW_FEMALE);
				break;

			case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE:
				res = IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup.SP_MALE);
				break;
		}

		return res;
	}
}
