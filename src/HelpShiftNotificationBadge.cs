using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The count of unread support messages on a button; hidden at "0".
/// </summary>
public class HelpShiftNotificationBadge : MonoBehaviour
{
    public GameObject badge;
    public Text count;

    public void UpdateBadge(string _count)
    {
        bool show = !string.IsNullOrEmpty(_count) && _count != "0";
        this.badge.SetActive(show);
        if (this.count != null)
        {
            this.count.text = _count;
        }
    }
}
