/*
 * Admin form that builds an OnlineMessage from its fields and hands it to the online manager
 * singleton. Start fills both dropdowns with enum names, hides the per-target fields, and sets
 * default toggles and dates. The target dropdown shows the field that matches its index. On send,
 * the date texts are parsed as local time, checked and converted to UTC. Once a response arrives,
 * an unscheduled form gets fresh dates.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using GameSparks.Api.Responses;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OnlineMessagingMenu : MonoBehaviour
{
    public Toggle isScheduledToggle;
    public Toggle hasToPushNotificationsToggle;
    public Toggle hasToShowAutomaticallyToggle;
    public InputField deliveryDate;
    public InputField dateOfExpiry;
    public InputField titleKey;
    public InputField descriptionKey;
    public InputField jsonBody;
    public InputField magicWordText;
    public InputField playerIds;
    public InputField customTargetQuery;
    public InputField groupId;
    public Dropdown messageTypeDropdown;
    public Dropdown messageTargetDropdown;
    public Button sendMessageButton;

    /// <summary>
    /// Start fills these lists in enum declaration order. A dropdown index maps to the enum name at
    /// the same position only while the lists start empty.
    /// </summary>
    public List<string> msgTypesStringList = new List<string>();
    public List<string> targetTypesStringList = new List<string>();

    void Start()
    {
        sendMessageButton.onClick.AddListener(SendMessageButtonListener);
        messageTypeDropdown.ClearOptions();
        var _msgTypes = Enum.GetValues(typeof(OnlineMessageType)).Cast<OnlineMessageType>().ToList();
        foreach (OnlineMessageType t in _msgTypes)
        {
            msgTypesStringList.Add(t.ToString());
        }
        messageTypeDropdown.AddOptions(msgTypesStringList);

        messageTargetDropdown.ClearOptions();
        var _targetType = Enum.GetValues(typeof(OnlineMessageTarget)).Cast<OnlineMessageTarget>().ToList();
        foreach (OnlineMessageTarget t in _targetType)
        {
            targetTypesStringList.Add(t.ToString());
        }
        messageTargetDropdown.AddOptions(targetTypesStringList);
        messageTargetDropdown.onValueChanged.AddListener(ChangeTargetListener);

        isScheduledToggle.onValueChanged.AddListener(ChangeScheduledListener);
        playerIds.gameObject.SetActive(false);
        groupId.gameObject.SetActive(false);
        customTargetQuery.gameObject.SetActive(false);

        // This is set after the listener is attached, so if the toggle was on it runs
        // ChangeScheduledListener(false) and disables the delivery field.
        isScheduledToggle.isOn = false;
        hasToPushNotificationsToggle.isOn = true;
        hasToShowAutomaticallyToggle.isOn = false;
        RefreshDates();
    }

	/// <summary>
	/// Delivery is set to now and expiry to seven days later at the same time of day. Both are
	/// written as day/month/year hour:minute:second without leading zeros, the form
	/// SendMessageButtonListener splits.
	/// </summary>
	void RefreshDates(){
        DateTime _date = DateTime.Now;
		DateTime _dateTwo = _date.AddDays(7);
		deliveryDate.text = _date.Day + "/" + _date.Month + "/" + _date.Year + " " + _date.Hour + ":" + _date.Minute + ":" + _date.Second;
		dateOfExpiry.text = _dateTwo.Day + "/" + _dateTwo.Month + "/" + _dateTwo.Year + " " + _date.Hour + ":" + _date.Minute + ":" + _date.Second;
	}

    void ChangeScheduledListener(bool scheduled)
    {
        if (!scheduled)
        {
            deliveryDate.DeactivateInputField();
        }
        else
        {
            deliveryDate.ActivateInputField();
        }
        // Disabling only stops editing. The text is still parsed on send, where a delivery time in
        // the past is moved up to now.
        deliveryDate.enabled = scheduled;
    }

    /// <summary>
    /// Index 1 shows the group field, 3 the custom query field, 0 no extra field, and every other
    /// index the player id field. The magic word field is editable only for 0 and 3.
    /// </summary>
    void ChangeTargetListener(int value)
    {
        if (value == 0)//INDIVIDUAL
        {
            playerIds.gameObject.SetActive(false);
            groupId.gameObject.SetActive(false);
            customTargetQuery.gameObject.SetActive(false);
			magicWordText.interactable = true;
        }
        else if (value == 1)//GROUP
        {
            playerIds.gameObject.SetActive(false);
            groupId.gameObject.SetActive(true);
            customTargetQuery.gameObject.SetActive(false);
			magicWordText.interactable = false;
        }
        else if (value == 3)//CUSTOM_QUERY
        {
            playerIds.gameObject.SetActive(false);
            groupId.gameObject.SetActive(false);
            customTargetQuery.gameObject.SetActive(true);
			magicWordText.interactable = true;
        }
        else
        {
            playerIds.gameObject.SetActive(true);
            groupId.gameObject.SetActive(false);
            customTargetQuery.gameObject.SetActive(false);
			magicWordText.interactable = false;
        }
    }

    void SendMessageButtonListener()
    {
        var _message = new OnlineMessage();
        _message.isScheduled = isScheduledToggle.isOn;
        _message.hasToPushNotifications = hasToPushNotificationsToggle.isOn;
        _message.hasToShowAutomatically = hasToShowAutomaticallyToggle.isOn;
        string[] _date = deliveryDate.text.Split(' ');
        string[] _dateOfExpiry = dateOfExpiry.text.Split(' ');
        // A date text without a space, or with fewer than three parts in either group, makes the
        // indexing or int.Parse throw, so nothing is sent.
        string[] _hour = _date[1].Split(':');
        string[] _hourOfExpiry = _dateOfExpiry[1].Split(':');
        string[] _format = _date[0].Split('/');
        // The fields are read as local wall time and converted to UTC; in a UTC+2 zone, 14:00
        // typed here is stored as 12:00.
        _message.deliveryDate = new DateTime(int.Parse(_format[2]),int.Parse(_format[1]),int.Parse(_format[0]),int.Parse(_hour[0]), int.Parse(_hour[1]),int.Parse(_hour[2]), DateTimeKind.Local).ToUniversalTime();
        _format = _dateOfExpiry[0].Split('/');
        _message.dateOfExpiry = new DateTime(int.Parse(_format[2]),int.Parse(_format[1]),int.Parse(_format[0]),int.Parse(_hourOfExpiry[0]), int.Parse(_hourOfExpiry[1]),int.Parse(_hourOfExpiry[2]), DateTimeKind.Local).ToUniversalTime();
        // A delivery time already past is moved to the current moment. An expiry in the past, or
        // one before delivery, makes the method return without sending.
        if(_message.deliveryDate < DateTime.UtcNow){
            _message.deliveryDate = DateTime.UtcNow;
        }
        if(_message.dateOfExpiry < DateTime.UtcNow){
            return;
        }
        if(_message.dateOfExpiry < _message.deliveryDate){
            return;
        }
        _message.titleKey = titleKey.text;
        _message.descriptionKey = descriptionKey.text;
        _message.body = jsonBody.text;
        // Removes the platform's newline sequence, so ids typed on separate lines are joined with
        // no separator between them.
        _message.targetPlayerIds = playerIds.text.Replace(Environment.NewLine, string.Empty);
        _message.targetGroupId = groupId.text;
        _message.customTargetQuery = customTargetQuery.text;
        _message.source =  "Northwind Support";
        // The dropdown index looks up the enum name stored in Start, and Enum.Parse turns it back
        // into the value.
        _message.messageType = (OnlineMessageType)Enum.Parse(typeof(OnlineMessageType), msgTypesStringList[messageTypeDropdown.value]);
        _message.messageTarget = (OnlineMessageTarget)Enum.Parse(typeof(OnlineMessageTarget), targetTypesStringList[messageTargetDropdown.value]);
        // After the response, an unscheduled form gets fresh dates, so the next send starts from
        // the new current time.
        FENLAREXOnlineManager.Instance.SendOnlineMessage(_message, (LogEventResponse _response) => {
            if (!isScheduledToggle.isOn)
                RefreshDates();
        });
    }

}
