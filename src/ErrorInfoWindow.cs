using System;
using UnityEngine.UI;

/// <summary>
/// Shows an already localized error title and text; the callback runs once it closes.
/// </summary>
public class ErrorInfoWindow : FENLAREXWindow
{
    public Text titleText;
    public Text bodyText;

    private Action whenClosed;

    public void Open(string _localizedTitle, string _localizedBody, Action _whenClosed)
    {
        this.titleText.text = _localizedTitle;
        this.titleText.ArabicFix();
        this.bodyText.text = _localizedBody;
        this.bodyText.ArabicFix();
        this.whenClosed = _whenClosed;
        base.Open();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        Action callback = this.whenClosed;
        this.whenClosed = null;
        if (callback != null)
        {
            callback();
        }
    }
}
