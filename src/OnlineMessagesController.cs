/*
 * Mirrors the inbox in memory from two sources: a full reload from the server through
 * ForceCheckForNewOnlineMessages, and single live messages pushed through the online manager's
 * callback, which Update hooks up once that manager exists. Both paths run candidates through
 * IsToAnnounce and Announce, which share announcedIds so that the same id is announced at most
 * once for this controller's lifetime. Only one instance is kept, and later ones destroy their own
 * GameObject.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the player's inbox: the stored messages read from the server and the ones arriving
/// live. A new message marked to show itself is announced once through
/// OnNewAutomaticallyShowedMessage.
/// </summary>
public class OnlineMessagesController : MonoBehaviour
{
    public static OnlineMessagesController Instance;
    public static Action<OnlineMessage> OnNewAutomaticallyShowedMessage;

    private readonly List<OnlineMessage> messages = new List<OnlineMessage>();
    /// <summary>
    /// Ids already passed to OnNewAutomaticallyShowedMessage; this set is never cleared, so a
    /// reload from the server does not announce them again.
    /// </summary>
    private readonly HashSet<string> announcedIds = new HashSet<string>();
    /// <summary>
    /// True while a GetMessages request is out, so overlapping checks are dropped instead of
    /// queued.
    /// </summary>
    private bool checking;
    private bool listening;

    /// <summary>
    /// Inbox messages, newest last.
    /// </summary>
    public List<OnlineMessage> Messages
    {
        get { return this.messages; }
    }

    public int UnseenCount
    {
        get { return this.messages.FindAll((x) => !x.seen).Count; }
    }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
    }

    private void Update()
    {
        // Polled every frame until the online manager exists, then the callback is added exactly
        // once.
        if (!this.listening && FENLAREXOnlineManager.Instance != null)
        {
            this.listening = true;
            FENLAREXOnlineManager.Instance.AddOnlineMessageCallback(this.OnOnlineMessage);
        }
    }

    private void OnDestroy()
    {
        if (this.listening && FENLAREXOnlineManager.Instance != null)
        {
            FENLAREXOnlineManager.Instance.RemoveOnlineMessageCallback(this.OnOnlineMessage);
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Reads the stored messages from the server (when signed in) and announces the first new one
    /// that shows itself.
    /// </summary>
    public void ForceCheckForNewOnlineMessages()
    {
        if (this.checking || FENLAREXOnlineManager.Instance == null || !FENLAREXOnlineManager.Instance.IsReady())
        {
            return;
        }

        this.checking = true;
        FENLAREXOnlineManager.Instance.GetMessages<OnlineMessage>((List<OnlineMessage> _messages, bool _success) =>
        {
            // Cleared before the success check so that a failed request does not block later
            // checks.
            this.checking = false;
            if (!_success)
            {
                return;
            }
            // A successful reload replaces the whole list with the server's, dropping any live
            // messages the server did not return.
            this.messages.Clear();
            this.messages.AddRange(_messages);
            // Only the first announceable message is announced; for example, with two new ones,
            // the second is found and announced on the next check, since its id is not yet in
            // announcedIds.
            OnlineMessage toShow = this.messages.Find((x) => this.IsToAnnounce(x));
            if (toShow != null)
            {
                this.Announce(toShow);
            }
        });
    }

    private void OnOnlineMessage(OnlineMessage _message)
    {
        if (_message == null)
        {
            return;
        }
        // Matching by id replaces a known message and moves it to the end, which keeps the newest
        // last.
        this.messages.RemoveAll((x) => x.id == _message.id);
        this.messages.Add(_message);
        if (this.IsToAnnounce(_message))
        {
            this.Announce(_message);
        }
    }

    private bool IsToAnnounce(OnlineMessage _message)
    {
        // A message without an id is not remembered, so it passes this test each time it arrives.
        return _message.hasToShowAutomatically && !_message.seen && !_message.actionPerformed &&
               (string.IsNullOrEmpty(_message.id) || !this.announcedIds.Contains(_message.id));
    }

    private void Announce(OnlineMessage _message)
    {
        if (!string.IsNullOrEmpty(_message.id))
        {
            this.announcedIds.Add(_message.id);
        }
        if (OnNewAutomaticallyShowedMessage != null)
        {
            OnNewAutomaticallyShowedMessage(_message);
        }
    }
}
