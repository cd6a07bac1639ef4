/*
 * Shows one stat row: the stat's icon, its localized name and its value, either as a whole number
 * or as a percentage. The item overload shows the item's main stat, or hides the row when there is
 * none. The value is kept so that SetBonusIfAvailable can later show a scaled bonus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StatDetail : MonoBehaviour 
{
	public Text statTxt;
	public Text valueTxt;
	public Text bonusText;
	public Image statImg;
	public StatType statType;

	/// <summary>
	/// Raw value from the last Initialize. SetBonusIfAvailable multiplies it.
	/// </summary>
	private float value = 0f;

	//**************************** STAT DETAIL
	public void Initialize (Sprite _sprite, StatType _statType, float _value, bool _showPercentage)
	{
		statType = _statType;
		value = _value;
		statImg.sprite = _sprite;

		//if there is any text then init with the name of the stats
		if(statTxt!=null)
		{
			statTxt.text = RebornLocalization.Get (_statType.ToString()); 
			statTxt.ArabicFix();
		}

		if (_showPercentage)
		{
			//Set the value to show a porcentage
			int valueAsPercentage =  Mathf.RoundToInt((value-1) * 100f);
			valueTxt.text =  string.Format("{0} %", valueAsPercentage);
		}
		else
		{
			// The cast truncates toward zero, so 12.9 shows 12.
			valueTxt.text = ((int)value).ToString();
		}

		if (bonusText != null)
		{
			bonusText.gameObject.SetActive(false);
		}
	}

	public void InitializeNullMainStat ()
	{
		statImg.gameObject.SetActive(false);
		if(statTxt!=null)
		{
			statTxt.gameObject.SetActive(false); 
		}
		
		valueTxt.gameObject.SetActive(false);

		if (bonusText != null)
		{
			bonusText.gameObject.SetActive(false);
		}
	}


	//Initialize for item
	public void Initialize (EquipableItemDefinition _item)
	{
		FighterStatModifierSO.SerializableFighterStatModifier mainStat = _item.GetMainStat();
		if (mainStat != null)
		{
			// Non-additive modifiers are shown as percentages.
			Initialize (mainStat.statModifier.fighterStat.sprite, mainStat.GetStatType(), mainStat.GetValue(0), (!mainStat.isAdditive));
		}
		else
		{
			InitializeNullMainStat ();
		}
	}

	public void SetBonusIfAvailable(Dictionary<StatType, float> _statBonus)
	{
		if (_statBonus != null && _statBonus.ContainsKey(statType) && bonusText != null)
		{
			bonusText.gameObject.SetActive(true);

			// Bonus is a fraction of the stored value: value 40 with bonus 0.25 shows "+10".
			float bonus = value * _statBonus[statType];
			bonusText.text = string.Format("+{0}",Mathf.RoundToInt(bonus));
		}

	}
}
