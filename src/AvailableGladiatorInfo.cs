/*
 * Fills one row of the residence's gladiator list from a CityFighter. Initialize sets the texts,
 * class icon, health bar and current-action status icon. It also requests an asynchronous model of
 * the fighter, which is photographed into the thumbnail when ready. The request is keyed by the
 * fighter id, so OnDestroy can cancel it if the row goes away first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One gladiator in the residence's list: portrait, name, class, level, health and what it is
/// busy with. Its button opens the gladiator's detail.
/// </summary>
public class AvailableGladiatorInfo : MonoBehaviour
{
    /// <summary>
    /// Key passed to TakeSnapshot to choose the camera setup of the portrait.
    /// </summary>
    private static readonly string THUMBNAIL_CONFIG_ID = "TRAINING_AND_INFIRMARY";

    public RebornButton btn;
    public Thumbnail iconGladiator;
    public Text gladiatorNameTxt;
    public Text gladiatorLevelTxt;
    public Image classImg;
    public Slider healthBar;
    public Image statusImg;

    public CityFighter fighter;

    /// <summary>
    /// Subscribed in Awake and removed in OnDestroy, so the row reacts to clicks for its whole
    /// life, even while inactive.
    /// </summary>
    private void Awake()
    {
        this.btn.OnClickEvent += this.OnClick;
    }

    private void OnDestroy()
    {
        this.btn.OnClickEvent -= this.OnClick;
        // A row never initialized has no request to cancel, and the manager may already be gone
        // during scene teardown.
        if (this.fighter != null && FighterManager.Instance != null)
        {
            FighterManager.Instance.RemoveAsyncRequest(this.GetAsyncId());
        }
    }

    public void Initialize(CityFighter _fighter)
    {
        this.fighter = _fighter;
        FighterData data = _fighter.Data;

        this.gladiatorNameTxt.text = _fighter.GetGladiatorName();
        this.gladiatorNameTxt.ArabicFix();
        this.gladiatorLevelTxt.text = FighterManager.Instance.GetReadableRankAndMetaLevel(data.GetMetaLevel());
        // The class image, health bar and status image are optional, so one prefab can show fewer
        // parts.
        if (this.classImg != null)
        {
            this.classImg.sprite = FighterManager.Instance.GetClassSprite(data.type);
        }
        if (this.healthBar != null)
        {
            this.healthBar.value = data.normalizedHealth;
        }
        if (this.statusImg != null)
        {
            // The status is chosen from the fighter's current action. The image is hidden when
            // there is no status or the status has no icon.
            FighterManager.FighterStatus status = FighterManager.FighterStatus.GetStatusClass(FighterManager.Instance.fightersStatus, _fighter.GetCurrentAction());
            this.statusImg.gameObject.SetActive(status != null && status.icon != null);
            if (status != null)
            {
                this.statusImg.sprite = status.icon;
            }
        }

        // The snapshot callback runs later, when the model has loaded; the row may have been
        // destroyed by then unless OnDestroy cancelled the request.
        FighterManager.Instance.InstantiateAsyncFighter(this.GetAsyncId(), data, true, false, delegate (GameObject _model, FighterData _data)
        {
            this.iconGladiator.TakeSnapshot(_data.id, _model, THUMBNAIL_CONFIG_ID);
        }, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
    }

    /// <summary>
    /// The suffix keeps this row's request apart from other requests for the same fighter.
    /// </summary>
    private string GetAsyncId()
    {
        return this.fighter.Data.id + "_RESIDENCE_INFO";
    }

    private void OnClick(GameObject _source)
    {
        CityHud.Instance.FighterWindow.OpenWithOwnedFighter(this.fighter);
    }
}
