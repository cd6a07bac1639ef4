/*
 * Read-only panel showing the selected message's keys as text, its type and target as fixed
 * labels, and its two flags as toggles. Start hides it, and each Initialize call shows it again.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnlineMessagesAdminMenuMessageInfo : MonoBehaviour
{
    public Text title, source, message, type, target;
    public Toggle push, auto;

    public void Start()
    {
        Hide();
    }

    /// <summary>
    /// The switches have no default case, so an enum value that is not listed leaves the label from
    /// the previously shown message.
    /// </summary>
    public  void Initialize(OnlineMessagesSO _onlineMessage)
    {
        gameObject.SetActive(true);

        title.text = _onlineMessage.titleKey;
        message.text = _onlineMessage.messageKey;
        source.text = _onlineMessage.sourceKey;

        switch (_onlineMessage.messageType)
        {
            case OnlineMessageType.TYPE_INFO:
                type.text = "INFO";
                break;
            case OnlineMessageType.TYPE_GIFT:
                type.text = "GIFT";
                break;
            case OnlineMessageType.TYPE_URL:
                type.text = "URL";
                break;
        }

        switch (_onlineMessage.messageTarget)
        {
            case OnlineMessageTarget.TARGET_BROADCAST:
                target.text = "BROADCAST";
                break;
            case OnlineMessageTarget.TARGET_INDIVIDUAL:
                target.text = "INDIVIDUAL";
                break;
            case OnlineMessageTarget.TARGET_GROUP:
                target.text = "GROUP";
                break;
            case OnlineMessageTarget.TARGET_CUSTOM:
                target.text = "CUSTOM";
                break;
        }

        push.isOn = _onlineMessage.hasToPushNotifications;
        auto.isOn = _onlineMessage.hasToShowAuto;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
