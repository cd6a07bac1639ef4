using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Count of unseen inbox messages on the flag menu; hidden when there is none.
/// </summary>
public class OnlineMessagesNotificationBadge : MonoBehaviour
{
    public GameObject badge;
    public Text count;

    private void Update()
    {
        int unseen = OnlineMessagesController.Instance != null ? OnlineMessagesController.Instance.UnseenCount : 0;
        if (this.badge != null && this.badge.activeSelf != (unseen > 0))
        {
            this.badge.SetActive(unseen > 0);
        }
        if (this.count != null)
        {
            this.count.text = unseen.ToString();
        }
    }
}
