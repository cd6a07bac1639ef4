/*
 * Drives a forge experience display made of two sliders and several labels, all filled from a
 * ForgeWeaponSO for a main item. The Initialize overloads cover three cases: the main item alone,
 * a preview with secondary items whose experience would be added, and the state after forging
 * given the level before it. InitializeAtMaxLevel shows a full bar. The exp slider holds current
 * progress and expToGain holds progress including the gain. GetExpConsumed sums the experience of
 * the levels crossed in a forge.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FENLAREXForgeExperienceBar : MonoBehaviour 
{
	public Slider exp;
	public Slider expToGain;
	public Text nextLevelExp;
	public Text currentExp;
	public Text nextLevelExpDiference;
	public Text expToSum;
	public GameObject nextLevel;
	public Color colorForMaxLevel;
	public Color normalColor;


	public void Initialize(EquipableItemData _mainItem,ForgeWeaponSO _forgeWeaponsScriptable)
	{
		nextLevelExp.text = (_forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem) - _mainItem.GetXpCurrentLevel()).ToString();

		if(nextLevel!=null)
			nextLevel.SetActive(true);

		currentExp.text = string.Format("{0}/{1} ", _mainItem.GetXpCurrentLevel(), _forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem));
		currentExp.color = normalColor;

		exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
		expToGain.value = 0;
	}

	public void Initialize(EquipableItemData _mainItem,List<EquipableItemData> _secondaryItems,ForgeWeaponSO _forgeWeaponsScriptable)
	{
		int expToSumInt = _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems);
		expToSum.text = expToSumInt.ToString();

		exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
		expToGain.value = _forgeWeaponsScriptable.GetExpGainBarRatio(_mainItem,_secondaryItems);
	}

	public void Initialize(EquipableItemData _mainItem, List<EquipableItemData> _secondaryItems, ForgeWeaponSO _forgeWeaponsScriptable, bool isForgeMainWindow)
	{
		nextLevelExp.text = (_forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem) - _mainItem.GetXpCurrentLevel()).ToString();

		if (nextLevel != null)
			nextLevel.SetActive(true);

		if (expToSum != null)
		{
			int expToSumInt = _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems);
			expToSum.text = expToSumInt.ToString();
		}

		currentExp.text = string.Format("{0}/{1} ", _mainItem.GetXpCurrentLevel(), _forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem));
		currentExp.color = normalColor;

		exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem);
		expToGain.value = _forgeWeaponsScriptable.GetExpGainBarRatio(_mainItem, _secondaryItems);
	}

	public void Initialize(EquipableItemData _mainItem,int _oldLevel,List<EquipableItemData> _secondaryItems, ForgeWeaponSO _forgeWeaponsScriptable)
	{
		nextLevelExp.text = (_forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem) - _mainItem.GetXpCurrentLevel()).ToString();

		if(nextLevel!=null)
			nextLevel.SetActive(true);

		int expToSumInt = _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems);
		if(expToSum!=null)
			expToSum.text = expToSumInt.ToString();
		
		currentExp.text = string.Format("{0}/{1} ", _mainItem.GetXpCurrentLevel(), _forgeWeaponsScriptable.GetExpToNextLevelFromWeapon(_mainItem));
		currentExp.color = normalColor;

		int currentLevel = _mainItem.GetForgeLevel();

		// When the level is unchanged, the previous experience is rebuilt by subtracting the gain.
		// For example, 300 held after gaining 120 puts exp at the ratio for 180 and expToGain at
		// the ratio for 300. On a level change only the gain bar is set, and exp keeps its earlier
		// value.
		if((currentLevel - _oldLevel) == 0)
		{
			int mainItemExpNow = _mainItem.GetXpCurrentLevel() - _forgeWeaponsScriptable.GetExpToSumFromWeapon(_secondaryItems);

			exp.value = _forgeWeaponsScriptable.GetExpBarRatio(_mainItem,mainItemExpNow);
			expToGain.value =  _forgeWeaponsScriptable.GetExpBarRatio(_mainItem,_mainItem.GetXpCurrentLevel());
		}
		else
		{
			expToGain.value =  _forgeWeaponsScriptable.GetExpBarRatio(_mainItem,_mainItem.GetXpCurrentLevel());
		}
	}

	public void InitializeAtMaxLevel(EquipableItemData _item,ForgeWeaponSO _forgeWeaponsScriptable)
	{
		nextLevel.gameObject.SetActive(false);
		currentExp.text = "MAX";
		currentExp.color = colorForMaxLevel;

		exp.value =  1;
		expToGain.value =  0;
	}

	public int GetExpConsumed(EquipableItemData _mainItem,int _oldLevel,ForgeWeaponSO _forgeWeaponsScriptable)
	{
		int exp = 0;

		for (int i = 0; i < _mainItem.GetForgeLevel() - _oldLevel; i++) 
		{
			exp+=_forgeWeaponsScriptable.GetExpToASelectLevel(_mainItem, _mainItem.GetForgeLevel() - i);
		}

		return exp;
	}
}
