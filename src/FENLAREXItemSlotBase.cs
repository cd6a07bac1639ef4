/*
 * Inventory item slot. Initialize fills the stat, rank, level, class icon, forge level and rarity
 * colours from an item and its prefab data, or drops the item when no prefab data is found. The
 * thumbnail loads asynchronously through ShowIcon, either at once or when the icon raises onShow.
 * RemoveCoroutine cancels a load when the icon hides or a new load starts. DisableWeapon greys the
 * slot out with an error text, and CleanItem turns it back into an empty slot.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXItemSlotBase : FENLAREXSlotUI
{
	public Text value;

	public Text level;

	public Text rang;

	public Text disabledText;

	public Image isEspecial;

	public Image statImg;

	public Image background;

	public Image border;

	public Image cross;

	public Image typeCircle;

	public Image type;

	public Image levelBox;

	public Thumbnail icon;

	public RebornButton infoButton;

	public Material blackAndWhiteMaterial;

	public MaskableGraphic[] imagesToChangeMaterial;

	public GameObject content;

	public Sprite emptySlot;

	public Sprite itemSelectedBorder;

	public Image forgeIcon;

	public Text forgeLevel;

	public GameObject[] gameObjectsToDeactivateWhenNoMainStat;

	public bool showThumbnailAlways;

	protected EquipableItemPrefab itemInfoPrefab;

	/// <summary>
	/// Handle of the running thumbnail load, or null when none is running. Only ShowIcon and
	/// RemoveCoroutine change it.
	/// </summary>
	private SmartCoroutine itemCoroutine;

	public EquipableItemData Item { get; protected set; }

	protected virtual void OnEnable()
	{
		// Paired with OnDisable, so the info button has one handler only while the slot is
		// enabled.
		this.infoButton.OnClickEvent += this.HandleInfoButtonClicked;
	}

	public virtual void Initialize(EquipableItemData _item)
	{
		this.content.SetActive(true);
		if (this.cross != null)
		{
			this.cross.gameObject.SetActive(false);
		}
		this.border.sprite = this.itemSelectedBorder;
		this.Item = _item;
		this.itemInfoPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);
		// An item whose objPath has no prefab data is removed from the saved armory, and its slot
		// is hidden. None of the fields below are filled for it.
		if (this.itemInfoPrefab == null)
		{
			GameFSM.gameData.RemoveArmoryItem(_item.id);
			base.gameObject.SetActive(false);
			return;
		}
		FighterStatModifierSO.SerializableFighterStatModifier serializableFighterStatModifier = this.itemInfoPrefab.equipmentInfo.GetMainStat();
		// Shows the rank one-based: a minimum rank of 0 appears as 1.
		this.rang.text = (this.itemInfoPrefab.equipmentInfo.minimumRankForEquip + 1).ToString();
		this.level.text = this.itemInfoPrefab.equipmentInfo.GetRelativeLevel().ToString();
		this.type.sprite = FighterManager.Instance.GetClassSprite(this.itemInfoPrefab.equipmentInfo.canBeUsedBy);
		// The objects in gameObjectsToDeactivateWhenNoMainStat are shown only when the item has a
		// main stat. Without one, the stat, special marker and forge texts are left untouched.
		if (serializableFighterStatModifier != null)
		{
			for (int i = 0; i < this.gameObjectsToDeactivateWhenNoMainStat.Length; i++)
			{
				this.gameObjectsToDeactivateWhenNoMainStat[i].SetActive(true);
			}
			this.statImg.sprite = serializableFighterStatModifier.statModifier.fighterStat.sprite;
			// A stat that is not additive is passed on to be shown as a percentage.
			this.value.text = this.GetStatToShow(this.Item, serializableFighterStatModifier, !serializableFighterStatModifier.isAdditive);
			this.isEspecial.gameObject.SetActive(this.itemInfoPrefab.equipmentInfo.HasMoreThanOneStat());
			if (this.forgeLevel != null)
			{
				int forgeLevel = this.Item.GetForgeLevel(false);
				int maxForgeLevel = this.itemInfoPrefab.equipmentInfo.maxForgeLevel;
				// At the cap the text reads MAX, otherwise current/max: forge level 3 of 5 gives
				// 3/5.
				if (forgeLevel == maxForgeLevel)
				{
					this.forgeLevel.text = "MAX";
				}
				else
				{
					this.forgeLevel.text = string.Format("{0}/{1}", this.Item.GetForgeLevel(false), this.itemInfoPrefab.equipmentInfo.maxForgeLevel);
				}
			}
		}
		else
		{
			for (int j = 0; j < this.gameObjectsToDeactivateWhenNoMainStat.Length; j++)
			{
				this.gameObjectsToDeactivateWhenNoMainStat[j].SetActive(false);
			}
		}
		// The rarity colour tints the border, type circle, level box and info button together.
		// CleanItem resets the border and button to white.
		Color colorForRarity = FENLAREXEquipableItemManager.Instance.GetColorForRarity(this.itemInfoPrefab.equipmentInfo.rarity);
		this.border.color = colorForRarity;
		this.typeCircle.color = colorForRarity;
		this.levelBox.color = colorForRarity;
		this.infoButton.GetComponent<Image>().color = colorForRarity;
		if (this.icon.GetComponent<ScrollAutoHideElement>() != null)
		{
			this.icon.GetComponent<ScrollAutoHideElement>().ForceRefresh();
		}
		// With showThumbnailAlways, the thumbnail loads now instead of waiting for the icon's
		// onShow.
		if (this.showThumbnailAlways && this.icon.enabled)
		{
			this.ShowIcon();
		}
		// Initialize removes these handlers before adding them, so a slot initialised several times
		// keeps one ShowIcon and one RemoveCoroutine callback; OnDestroy removes them.
		this.icon.onShow -= this.ShowIcon;
		this.icon.onHide -= this.RemoveCoroutine;
		this.icon.onShow += this.ShowIcon;
		this.icon.onHide += this.RemoveCoroutine;
	}

	public virtual void HandleInfoButtonClicked(GameObject _source)
	{
		CityHud.Instance.itemDetailInfoWindow.Open(this.Item);
	}

	private void OnDisable()
	{
		this.infoButton.OnClickEvent -= this.HandleInfoButtonClicked;
	}

	private void OnDestroy()
	{
		this.icon.onShow -= this.ShowIcon;
		this.icon.onHide -= this.RemoveCoroutine;
	}

	public void ShowIcon()
	{
		this.RemoveCoroutine();
		// A new load always cancels the previous one first, so a slot has at most one load in
		// flight.
		this.itemCoroutine = FENLAREXEquipableItemManager.Instance.CreateItemAsync(this.Item, delegate(EquipableItem obj)
		{
			// A null result means no item was created, and the icon is left as it is.
			if (obj == null)
			{
				return;
			}
			if (obj.itemPrefab.equipmentInfo.is2D)
			{
				// 2D items take their snapshot from the sprite's texture, after which the created
				// object is destroyed. 3D items are snapshotted under the key objPath plus
				// _Inventory.
				this.icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture, 1f);
				UnityEngine.Object.Destroy(obj.gameObject);
			}
			else
			{
				this.icon.TakeSnapshot(this.Item.objPath + "_Inventory", obj.gameObject, "DEFAULT", false, default(Vector2), false);
			}
		}, true, string.Empty);
	}

	public void RemoveCoroutine()
	{
		if (this.itemCoroutine != null)
		{
			this.itemCoroutine.Kill();
		}
		// Cleared even when nothing was running, so a later ShowIcon starts from a clean handle.
		this.itemCoroutine = null;
	}

	public virtual void DisableWeapon(string _error, Color _color)
	{
		MaskableGraphic[] array = this.imagesToChangeMaterial;
		// Every graphic listed in imagesToChangeMaterial switches to the black-and-white material.
		// Nothing in this class switches it back.
		foreach (MaskableGraphic maskableGraphic in array)
		{
			maskableGraphic.material = this.blackAndWhiteMaterial;
		}
		this.value.gameObject.SetActive(false);
		this.isEspecial.gameObject.SetActive(false);
		this.statImg.gameObject.SetActive(false);
		this.disabledText.gameObject.SetActive(true);
		this.disabledText.color = _color;
		// The error argument is a localization key handed to the text's CustomLocalization, not a
		// literal message.
		this.disabledText.GetComponent<CustomLocalization>().SetKey(_error);
		if (this.forgeLevel != null)
		{
			this.forgeIcon.gameObject.SetActive(false);
			this.forgeLevel.gameObject.SetActive(false);
		}
	}

	public void CleanItem()
	{
		this.statImg.sprite = null;
		this.value.text = string.Empty;
		this.isEspecial.gameObject.SetActive(false);
		Color white = Color.white;
		this.border.color = white;
		this.infoButton.GetComponent<Image>().color = white;
		this.content.SetActive(false);
		this.cross.gameObject.SetActive(true);
		this.border.sprite = this.emptySlot;
		// After this, Item and itemInfoPrefab are null, so ShowIcon, the info button and
		// GetStatToShow need a fresh Initialize first.
		this.Item = null;
		this.itemInfoPrefab = null;
	}

	public void OnClikItemError(GameObject _source)
	{
		ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_LEVEL_ERROR"), false);
	}

	public void OnClickItemEquiped(GameObject _source)
	{
		ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FORGE_EQUIP_ERROR"), false);
	}

	public string GetStatToShow(EquipableItemData _item, FighterStatModifierSO.SerializableFighterStatModifier _stat, bool _showPercentage)
	{
		// The stat value depends on the item's forge level, so forging changes what the slot
		// shows.
		float value = _stat.GetValue(_item.GetForgeLevel(false));
		string text;
		if (_showPercentage)
		{
			// A non-additive value is a multiplier: 1.25 gives 25 % and 0.9 gives -10 %, rounded
			// to the nearest whole percent.
			int percent = Mathf.RoundToInt((value - 1f) * 100f);
			text = string.Format("{0} %", percent);
		}
		else
		{
			// An additive value is cut toward zero: 12.7 shows 12 and -3.7 shows -3.
			text = ((int)value).ToString();
		}
		return text;
	}
}
