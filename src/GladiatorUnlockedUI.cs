/*
 * Drives one gladiator-type tile. Initialize receives an unlock table and group, picks the sprite,
 * then puts the tile into one of three states (coming soon, unlocked or locked) by toggling its
 * lock images, HQ-level text, coming-soon text and unlock button. The info and unlock buttons open
 * the preview and unlock-class windows through the city HUD, passing the same table and group.
 * Handlers are attached in OnEnable and removed in OnDisable, so clicks only reach an enabled
 * tile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class GladiatorUnlockedUI : MonoBehaviour {

    public bool isFullBody;
    public Color disabledFullBodyColor;
    public bool showHqLevel = true;
    public Image fighterImage;
    public Image lockedImage;
    public Image lockedBgImage;
    public Text hqLevel;
    public Text comingSoonText;
    public RebornButton unlockButton;
    public List<NorrizaShopItem> listOfShopItems = new List<NorrizaShopItem>();

    public Material disabledMaterial;

    [SerializeField] private RebornButton buttonInfoGladiator;

    /// <summary>
    /// Stored by Initialize and read by the click handlers, so Initialize must run before any
    /// click.
    /// </summary>
    private FighterTypeUnlockSO fighterUnlockTable;
    public FighterTypeUnlockSO.UnlockGroupSerializableContent UnlockGroup { get; private set; }

    public void OnEnable() {
        if (buttonInfoGladiator != null) { buttonInfoGladiator.OnClickEvent += OpenPreviewGladiatorWindow; }
        if (unlockButton != null) { unlockButton.OnClickEvent += OpenUnlockClassWindow; }
    }

    public void OnDisable() {
        if (buttonInfoGladiator != null) { buttonInfoGladiator.OnClickEvent -= OpenPreviewGladiatorWindow; }
        if (unlockButton != null) { unlockButton.OnClickEvent -= OpenUnlockClassWindow; }
    }

    public void Initialize(FighterTypeUnlockSO _fighterUnlockTable, FighterTypeUnlockSO.UnlockGroupSerializableContent _unlockGroupContent) {
        this.fighterUnlockTable = _fighterUnlockTable;
        this.UnlockGroup = _unlockGroupContent;

        if (fighterImage != null) {
            // Full-body tiles ask the table for a separate sprite; compact tiles use the group's
            // own sprite.
            if (isFullBody) {
                fighterImage.sprite = _fighterUnlockTable.GetSpriteFullBody(this.UnlockGroup);
            } else {
                fighterImage.sprite = this.UnlockGroup.sprite;
            }
        }

        int requiredHqLevel = fighterUnlockTable.RequiredHqLevel(this.UnlockGroup.unlockGroup);

        // Coming soon is tested first, so such a group shows as coming soon even when the HQ level
        // already meets its requirement.
        if (fighterUnlockTable.IsComingSoon(this.UnlockGroup.unlockGroup) == true) {
            GladiatorTypeComingSoon();
        } else if (IsTypeUnlock(this.UnlockGroup.unlockGroup)) {
            UnlockGladiatorType();
        } else {

            LockGladiatorType();

            if (hqLevel != null && showHqLevel) {
                hqLevel.text = RebornLocalization.Get("HQ_LEVEL_REQUIRED_SMALL", requiredHqLevel.ToString());
                RebornLocalizationExt.ArabicFix(hqLevel);
            }

            // LockGladiatorType has just switched the unlock button on, and this flag decides its
            // final visibility and the image material. Only the listed groups keep a button and a
            // normal image; every other locked group is greyed with disabledMaterial when one is
            // set.
            bool shouldShowButton = false;

            switch (UnlockGroup.unlockGroup) {
                case FighterTypeUnlockSO.UnlockGroup.SS_FEMALE:
                case FighterTypeUnlockSO.UnlockGroup.TH_FEMALE:
                case FighterTypeUnlockSO.UnlockGroup.TH_DUMB:
                case FighterTypeUnlockSO.UnlockGroup.DW_MALE:
                case FighterTypeUnlockSO.UnlockGroup.SP_FEMALE: {
                    shouldShowButton = true;
                    break;
                }
            }

            if (unlockButton != null) {
                unlockButton.gameObject.SetActive(shouldShowButton);
            }

            if (shouldShowButton == false) {
                if (disabledMaterial != null) {
                    fighterImage.material = disabledMaterial;
                }
            } else {
                fighterImage.material = null;
            }
        }
    }

    /// <summary>
    /// A type counts as unlocked when the player's HQ level reaches the requirement or the type is
    /// unlocked by in-app purchase; for example, HQ 5 against a requirement of 7 stays locked
    /// unless the in-app flag is set.
    /// </summary>
    private bool IsTypeUnlock(FighterTypeUnlockSO.UnlockGroup _type) {
        int hqLevel = GameFSM.gameData.GetHqLevel();
        int requiredHqLevel = fighterUnlockTable.RequiredHqLevel(_type);
        bool isUnlockByInApp = fighterUnlockTable.IsUnlockByInApp(_type);

        return requiredHqLevel <= hqLevel || isUnlockByInApp;
    }

    private void LockGladiatorType() {
        lockedImage.gameObject.SetActive(true);

        // Full-body tiles darken the fighter with a tint instead of showing the locked background.
        if (isFullBody) {
            fighterImage.color = disabledFullBodyColor;
            lockedBgImage.gameObject.SetActive(false);
        } else {
            lockedBgImage.gameObject.SetActive(true);
        }

        if (hqLevel != null && showHqLevel) {
            hqLevel.gameObject.SetActive(true);
        }

        if (unlockButton != null) {
            unlockButton.gameObject.SetActive(true);
        }

        if (comingSoonText != null) {
            comingSoonText.gameObject.SetActive(false);
        }
    }

    private void UnlockGladiatorType() {
        lockedImage.gameObject.SetActive(false);

        // Material and colour are reset because a reused tile may still carry the greyed look from
        // an earlier locked or coming-soon state.
        if (fighterImage != null) {
            fighterImage.material = null;
        }

        if (isFullBody) {
            fighterImage.color = Color.white;
            lockedBgImage.gameObject.SetActive(false);
        } else {
            lockedBgImage.gameObject.SetActive(false);
        }

        if (hqLevel != null) {
            hqLevel.gameObject.SetActive(false);
        }

        if (unlockButton != null) {
            unlockButton.gameObject.SetActive(false);
        }

        if (comingSoonText != null) {
            comingSoonText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the lock image and coming-soon text and hides the HQ requirement and unlock button;
    /// compact tiles get the disabled material, and full-body tiles get the disabled tint.
    /// </summary>
    private void GladiatorTypeComingSoon() {
        if (isFullBody) {
            fighterImage.color = disabledFullBodyColor;
            lockedBgImage.gameObject.SetActive(false) ;
        } else {
            if (disabledMaterial != null) {
                fighterImage.material = disabledMaterial;
            }

            lockedBgImage.gameObject.SetActive(true);
        }

        lockedImage.gameObject.SetActive(true);

        if (hqLevel != null && showHqLevel) {
            hqLevel.gameObject.SetActive(false);
        }

        if (unlockButton != null) {
            unlockButton.gameObject.SetActive(false);
        }

        if (comingSoonText != null) {
            comingSoonText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Both click handlers ignore the sender and pass on the table and group stored by Initialize.
    /// </summary>
    private void OpenPreviewGladiatorWindow(GameObject _source) {
        CityHud.Instance.previewGladiatorWindow.Open(fighterUnlockTable, this.UnlockGroup);
    }

    private void OpenUnlockClassWindow(GameObject _source) {
        CityHud.Instance.unlockNewClassWindow.Open(fighterUnlockTable, this.UnlockGroup);
    }
}
