/*
 * Shows one chosen forge item in a slot. Initialize fills in the stat, rarity colors and
 * thumbnail, and CleanItem returns the slot to its empty look with a cross. The thumbnail loads
 * asynchronously through a coroutine tied to the Thumbnail's show and hide events, so hiding the
 * slot cancels a pending load. The info button opens the item view while the slot is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXForgeItemSlot : MonoBehaviour {
    public Text value;
    public Image isEspecial;
    public Image statImg;

    public Image background;
    public Image border;
    public Image cross;

    public Thumbnail icon;

    public RebornButton infoButton;

    public GameObject content;

    public Sprite emptySlot;
    public Sprite itemSelectedBorder;

    private EquipableItemPrefab itemInfoPrefab;
    private SmartCoroutine itemCoroutine;

    protected EquipableItemData item;

    public virtual void Initialize(EquipableItemData _item)
    {      
        content.SetActive(true);
        cross.gameObject.SetActive(false);
        border.sprite = itemSelectedBorder;
        item = _item;

        itemInfoPrefab = FENLAREXEquipableItemManager.Instance.GetItemPrefabObjectData(_item.objPath);

        // Shows the main stat's sprite and GetValue(0), and shows the special marker when the item
        // has more than one stat.
        FighterStatModifierSO.SerializableFighterStatModifier mainStat = itemInfoPrefab.equipmentInfo.GetMainStat();

        statImg.sprite = mainStat.statModifier.fighterStat.sprite;
        value.text = mainStat.GetValue(0).ToString();
        isEspecial.gameObject.SetActive(itemInfoPrefab.equipmentInfo.HasMoreThanOneStat());
        background.color = Color.white;
        Color color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(itemInfoPrefab.equipmentInfo.rarity);
        border.color = color;
        infoButton.GetComponent<Image>().color = color;

        infoButton.OnClickEvent += HandleInfoButtonClicked;

        if (icon.enabled)
        {
            ShowIcon();
        }

        // Removing before adding keeps a single subscription per event when Initialize runs again
        // on the same slot.
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
        icon.onShow += ShowIcon;
        icon.onHide += RemoveCoroutine;
    }

    private void HandleInfoButtonClicked(GameObject _source)
    {
        CityHud.Instance.FighterWindow.OpenItemView(item);
    }

    void OnDisable()
    {
        infoButton.OnClickEvent -= HandleInfoButtonClicked;
    }

    void OnDestroy()
    {
        icon.onShow -= ShowIcon;
        icon.onHide -= RemoveCoroutine;
    }

    void ShowIcon()
    {
        // Cancels any earlier load so only the latest one writes the snapshot.
        RemoveCoroutine();

        itemCoroutine = FENLAREXEquipableItemManager.Instance.CreateItemAsync(item, (obj) =>
        {
            if (obj == null)
            {
                return;
            }

            // A 2D item is captured from its sprite texture and its instance is destroyed; a 3D
            // item is handed to TakeSnapshot with a key built from its path.
            if (obj.itemPrefab.equipmentInfo.is2D)
            {
                icon.TakeSnapshot(obj.GetComponent<SpriteRenderer>().sprite.texture);
                Destroy(obj.gameObject);
            }
            else
            {
                icon.TakeSnapshot(item.objPath + "_Inventory", obj.gameObject);
            }
        });
    }

    void RemoveCoroutine()
    {
        if (itemCoroutine != null)
        {
            itemCoroutine.Kill();
        }

        itemCoroutine = null;
    }

    /// <summary>
    /// Leaves item and the event subscriptions in place; Initialize sets them again.
    /// </summary>
    public void CleanItem()
    {
        statImg.sprite = null;
        value.text = string.Empty;
        isEspecial.gameObject.SetActive(false);
        background.color = Color.white;

        Color color = Color.white;
        border.color = color;
        infoButton.GetComponent<Image>().color = color;

        content.SetActive(false);
        cross.gameObject.SetActive(true);
        border.sprite = emptySlot;
    }
}
