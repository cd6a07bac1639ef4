/*
 * Info button whose tooltip starts hidden and toggles on each tap. One Initialize fills the title,
 * description and logo from a match mode. The other fills them from localization keys, with the
 * logo of the CHAINED or ROUNDS mode. Each fill hides the tooltip again.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An info button that shows a tooltip with a title and a description: those of a match mode, or
/// those of an event.
/// </summary>
public class MissionTitleAndDescriptionTooltupButton : MonoBehaviour
{
    private static readonly string MATCH_MODE_DESCRIPTION_KEY = "MATCH_MODE_DESCRIPTION_";

    public RebornButton button;
    public GameObject tooltip;
    public Text titleTxt;
    public Text descriptionTxt;
    public Image logo;

    private void Awake()
    {
        this.tooltip.SetActive(false);
        this.button.OnClickEvent += this.OnButtonTouch;
    }

    public void Initialize(MatchMode _mode)
    {
        // The description key is the prefix followed by the enum name. Example:
        // MATCH_MODE_DESCRIPTION_CHAINED for the CHAINED mode.
        this.SetTexts(BaseMatch.GetLocalizedMatchMode(_mode), RebornLocalization.Get(MATCH_MODE_DESCRIPTION_KEY + _mode.ToString()), BaseMatch.LoadMatchModeLogo(_mode));
    }

    public void Initialize(ChainedType _type, string _titleKey, string _descriptionKey)
    {
        // Any type other than CHAINED gets the ROUNDS logo.
        this.SetTexts(RebornLocalization.Get(_titleKey), RebornLocalization.Get(_descriptionKey), BaseMatch.LoadMatchModeLogo(_type == ChainedType.CHAINED ? MatchMode.CHAINED : MatchMode.ROUNDS));
    }

    private void SetTexts(string _title, string _description, Sprite _logo)
    {
        this.tooltip.SetActive(false);
        this.titleTxt.text = _title;
        this.titleTxt.ArabicFix();
        this.descriptionTxt.text = _description;
        this.descriptionTxt.ArabicFix();
        if (this.logo != null)
        {
            // The logo is optional, and a null sprite hides it.
            this.logo.gameObject.SetActive(_logo != null);
            this.logo.sprite = _logo;
        }
    }

    private void OnButtonTouch(GameObject _source)
    {
        this.tooltip.SetActive(!this.tooltip.activeSelf);
    }
}
