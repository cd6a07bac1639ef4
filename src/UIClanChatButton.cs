using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD button opening and closing the clan chat, with a badge while the clan chat has messages
/// the player has not seen.
/// </summary>
public class UIClanChatButton : MonoBehaviour
{
    /// <summary>
    /// Set from the player's clan data (hasUnseenMessages); cleared when the chat is opened.
    /// </summary>
    public static bool unseenMessages;

    [SerializeField]
    private Button button;
    [SerializeField]
    private GameObject unseenBadge;

    private UIClanChat clanChat;

    public void SetClanChat(UIClanChat _clanChat)
    {
        this.clanChat = _clanChat;
    }

    private void Awake()
    {
        if (this.button == null)
        {
            this.button = this.GetComponent<Button>();
        }
        if (this.button != null)
        {
            this.button.onClick.AddListener(this.OnClick);
        }
    }

    private void Update()
    {
        if (this.unseenBadge != null && this.unseenBadge.activeSelf != unseenMessages)
        {
            this.unseenBadge.SetActive(unseenMessages);
        }
    }

    private void OnClick()
    {
        if (this.clanChat == null)
        {
            return;
        }
        if (this.clanChat.IsOpen)
        {
            this.clanChat.Close();
        }
        else
        {
            this.clanChat.Open();
            unseenMessages = false;
        }
    }
}
