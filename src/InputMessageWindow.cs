/*
 * Collects a text message and reports it through a callback. Open clears the field and subscribes
 * both buttons. Send puts in a localized default for empty text and reports (true, text), while
 * cancel reports (false, text) and clears the field. Close removes both subscriptions, so each
 * Open adds them only once.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class InputMessageWindow : FENLAREXWindow
{
    public InputField message;
    public RebornButton cancelButton;
    public RebornButton sendButton;
    public string defaultMessageLocalizationKey;

    Action<bool, string> callback;

    public void Open(Action<bool, string> _callback)
    {
        Open();
        callback = _callback;
        cancelButton.OnClickEvent += OnCloseButtonClicked;
        sendButton.OnClickEvent += OnSendButtonClicked;
        message.text = string.Empty;
        message.placeholder.enabled = true;
    }

    private void OnSendButtonClicked(GameObject _source)
    {
        // The default replaces the text only when the field is empty and a key is configured.
        if (string.IsNullOrEmpty(message.text) && !string.IsNullOrEmpty(defaultMessageLocalizationKey))
        {
            message.text = RebornLocalization.Get(defaultMessageLocalizationKey);
        }

        // The callback runs before Close removes the button handlers.
        callback(true, message.text); 
        Close();
    }

    private void OnCloseButtonClicked(GameObject _source)
    {
        callback(false, message.text);
        message.text = string.Empty;
        Close();
    }

    public override void Close(bool _withAnimation = true)
    {
        base.Close(_withAnimation);
        cancelButton.OnClickEvent -= OnCloseButtonClicked;
        sendButton.OnClickEvent -= OnSendButtonClicked;
    }
       
}
