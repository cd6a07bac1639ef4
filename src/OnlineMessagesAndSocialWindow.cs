using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's inbox: the list of online messages, and one message shown in full.
/// </summary>
public class OnlineMessagesAndSocialWindow : FENLAREXWindow
{
    /// <summary>
    /// Marks a message not read yet in the list.
    /// </summary>
    private const string UNSEEN_MARK = "* ";

    [SerializeField]
    private Text listText;
    [SerializeField]
    private Text titleText;
    [SerializeField]
    private Text descriptionText;
    [SerializeField]
    private Text sourceText;

    /// <summary>
    /// Opens the inbox with the list of messages.
    /// </summary>
    public override void Open()
    {
        base.Open();
        this.RefreshList();
    }

    /// <summary>
    /// Opens the inbox showing the given message, which counts as read from then on.
    /// </summary>
    public void Open(OnlineMessage _message)
    {
        base.Open();
        if (_message != null)
        {
            _message.seen = true;
            this.SetText(this.titleText, RebornLocalization.Get(_message.titleKey));
            this.SetText(this.descriptionText, RebornLocalization.Get(_message.descriptionKey));
            this.SetText(this.sourceText, _message.source);
        }
        this.RefreshList();
    }

    private void RefreshList()
    {
        if (this.listText == null)
        {
            return;
        }
        StringBuilder list = new StringBuilder();
        List<OnlineMessage> messages = OnlineMessagesController.Instance != null ? OnlineMessagesController.Instance.Messages : new List<OnlineMessage>();
        for (int i = messages.Count - 1; i >= 0; i--)
        {
            OnlineMessage message = messages[i];
            list.Append(message.seen ? string.Empty : UNSEEN_MARK);
            list.AppendLine(RebornLocalization.Get(message.titleKey));
        }
        this.SetText(this.listText, list.ToString());
    }

    private void SetText(Text _text, string _value)
    {
        if (_text != null)
        {
            _text.text = _value;
            _text.ArabicFix();
        }
    }
}
