/*
 * A yes/no window for a statue claim: SetClaimOrbs fills the orb icon and count, and Open sets the
 * localized texts and stores the callback. Either button sends its answer through Answer, which
 * forgets the callback, closes the window and then calls the callback with the choice.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks to confirm claiming (or cancelling) a statue, showing the orbs that come back.
/// </summary>
public class ClaimStatueWindow : FENLAREXWindow
{
    public Text titleText;
    public Text messageText;
    public Image orbIcon;
    public Text orbQuantity;
    public RebornButton yesButton;
    public RebornButton noButton;

    private Action<bool> callback;

    /// <summary>
    /// The buttons are subscribed only while the window is enabled, together with the base window's
    /// own handling.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        this.yesButton.OnClickEvent += this.OnYes;
        this.noButton.OnClickEvent += this.OnNo;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.yesButton.OnClickEvent -= this.OnYes;
        this.noButton.OnClickEvent -= this.OnNo;
    }

    public void SetClaimOrbs(SculptorStatue _statue)
    {
        this.SetClaimOrbs(_statue.GetClaimOrbs());
    }

    public void SetClaimOrbs(OrbCollection _orbs)
    {
        this.orbIcon.sprite = OrbManager.Instance.GetSprite(_orbs.orbColor, _orbs.orbSize);
        // The plus sign shows the quantity as a gain.
        this.orbQuantity.text = "+" + _orbs.quantity;
    }

    public void Open(Action<bool> _callback, string _titleKey, string _messageKey)
    {
        this.callback = _callback;
        this.titleText.text = RebornLocalization.Get(_titleKey);
        this.titleText.ArabicFix();
        this.messageText.text = RebornLocalization.Get(_messageKey);
        this.messageText.ArabicFix();
        base.Open();
    }

    private void OnYes(GameObject _source)
    {
        this.Answer(true);
    }

    private void OnNo(GameObject _source)
    {
        this.Answer(false);
    }

    private void Answer(bool _yes)
    {
        // The callback is taken and cleared before closing, so it runs at most once per Open even
        // if both buttons are pressed. It runs after Close, so it may open another window.
        Action<bool> answer = this.callback;
        this.callback = null;
        this.Close(true);
        if (answer != null)
        {
            answer(_yes);
        }
    }
}
