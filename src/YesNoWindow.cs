/*
 * Open stores the callback, fills the localized and Arabic-fixed texts, then opens the window
 * through the base class. The button handlers are attached only while the window is enabled.
 * Either button goes through BuyCallbackWrapper, which answers once and then forgets the callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks a yes/no question (localized title and body) and answers the callback once.
/// </summary>
public class YesNoWindow : FENLAREXWindow
{
    public Text titleText;
    public Text bodyText;
    public RebornButton yesButton;
    public RebornButton noButton;

    private Action<bool> callback;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Subscribing here and unsubscribing in OnDisable stops handlers from piling up each time
        // the window is shown again.
        this.yesButton.OnClickEvent += this.HandleYes;
        this.noButton.OnClickEvent += this.HandleNo;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        this.yesButton.OnClickEvent -= this.HandleYes;
        this.noButton.OnClickEvent -= this.HandleNo;
    }

    public void Open(Action<bool> _callback, string _titleKey, string _bodyKey)
    {
        this.callback = _callback;
        this.titleText.text = RebornLocalization.Get(_titleKey);
        this.titleText.ArabicFix();
        this.bodyText.text = RebornLocalization.Get(_bodyKey);
        this.bodyText.ArabicFix();
        base.Open();
    }

    /// <summary>
    /// Closes the window and gives the answer to the callback.
    /// </summary>
    protected virtual void BuyCallbackWrapper(bool _yes)
    {
        // The callback is cleared before Close, so a second click finds nothing to answer.
        Action<bool> answer = this.callback;
        this.callback = null;
        this.Close(true);
        if (answer != null)
        {
            // The callback runs after Close, so it can open another window safely.
            answer(_yes);
        }
    }

    private void HandleYes(GameObject _source)
    {
        this.BuyCallbackWrapper(true);
    }

    private void HandleNo(GameObject _source)
    {
        this.BuyCallbackWrapper(false);
    }
}
