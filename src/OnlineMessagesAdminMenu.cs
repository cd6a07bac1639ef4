/*
 * Admin screen that logs into the preview or live backend as an admin and then sends authored
 * online messages, or gift messages built from shop offers, to players. Awake hides every panel
 * except the messages-or-recovery choice and wires all button and field events, which OnDestroy
 * removes again. A login handler sets the backend mode, reconnects and authenticates, then opens
 * the messages window or a recovery screen depending on the earlier choice. Picking a dropdown
 * message or typing an offer id sets messageActivate or offerActivate, and the player-id field
 * reads those flags to swap between the send and send-to-myself buttons. Results of every send are
 * shown in responseWindow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Responses;

public class OnlineMessagesAdminMenu : MonoBehaviour
{
    public const string MESSAGES_PATH = "Assets/Data/FENLAREX ScriptableObjects/OnlineMessages/Messages/";
    public const string SHOP_OFFERS_COLLECTION_NAME = "shopOffers";

    public RebornButton loginPreview;
    public RebornButton loginLive;

    public RebornButton sendMessage;
    public RebornButton sendMessageToMyself;
    public RebornButton sendOffer;
    public RebornButton sendOfferTomyself;
    public RebornButton deleteMessage;
    public RebornButton newMessage;
    public RebornButton recoverySystemBtn;
    public RebornButton messagesBtn;

    public List<OnlineMessagesSO> messages;

    public Dropdown allMessages;
    /// <summary>
    /// Index into messages, kept one below the dropdown value because dropdown option 0 is the
    /// "Select a Message" placeholder.
    /// </summary>
    int selectedMessage;

    public InputField messageOfferId;
    public InputField playerIds;

    //Initial screen
    public GameObject initialScreen;
    public GameObject messagesScreen;
    public GameObject messagesOrRecoveryScreen;
    public GameObject recoveryScreen;
    public GameObject recoveryScreenIxnetor;
    public OnlineMessagesAdminMenuMessageInfo templateToShowSelectedMessage;
    public GameObject connectingWindow;
    public GameObject error;
    public OffersConfiguratorGamesparksToggle gameSparksToggle;
    public QualitySettingsConfigurator quality;
    public CSVCompressedDownloader compressedCSVDownloader;
    public OfferConfiguratorResponseWindow responseWindow;

    public OnlineMessageSceneNewMessageWindow createMessageWindow;

    [Header("Offers from Shop")]
    public bool useRecoveryIxnetor, offerMessagePush, offerMessageShow;
    public string offerMessageTitleKey, offerMessageSourceKey, offerMessageKey;

    /// <summary>
    /// Recipient ids for the to-myself buttons, chosen by previewMode; user and pass are sent by
    /// both login paths for admin authentication.
    /// </summary>
    [SerializeField] string myIDLive;
    [SerializeField] string myIDPreview;
    [SerializeField] string user, pass;

    /// <summary>
    /// previewMode is set by the login handlers; recoveryMode is set on the first screen and read
    /// once a login succeeds; the two activate flags tell OnPlayerdIdsValueChange which pair of
    /// send buttons to switch.
    /// </summary>
    bool previewMode;
    bool offerActivate, messageActivate;
    bool recoveryMode;

    #region Inits
    /// <summary>
    /// Send buttons start hidden and only appear through the dropdown, offer-id and player-id
    /// handlers; the toggle starts off, matching the preview state.
    /// </summary>
    public void Awake()
    {
        messagesOrRecoveryScreen.SetActive(true);
        recoveryScreen.SetActive(false);
        recoveryScreenIxnetor.SetActive(false);

        initialScreen.SetActive(false);
        connectingWindow.SetActive(false);
        
        messagesScreen.SetActive(false);
        sendOffer.gameObject.SetActive(false);
        sendOfferTomyself.gameObject.SetActive(false);
        sendMessage.gameObject.SetActive(false);
        sendMessageToMyself.gameObject.SetActive(false);
        deleteMessage.gameObject.SetActive(false);
        playerIds.transform.parent.gameObject.SetActive(false);
        createMessageWindow.gameObject.SetActive(false);

        gameSparksToggle.Initialize(false);

        recoverySystemBtn.OnClickEvent += OnClickRecoveryBtnClicked;
        messagesBtn.OnClickEvent += OnMessagesBtnClicked;

        loginPreview.OnClickEvent += OnClickLoginPreview;
        loginLive.OnClickEvent += OnClickLoginLive;

        sendMessage.OnClickEvent += OnClickSendMessage;
        sendMessageToMyself.OnClickEvent += OnClickSendMessageToMyself;
        sendOffer.OnClickEvent += OnClickSendOffer;
        sendOfferTomyself.OnClickEvent += OnClickSednOfferToMyself;
        newMessage.OnClickEvent += OnNewMessageClicked;
        gameSparksToggle.btn.OnClickEvent += OnToggleClicked;
        deleteMessage.OnClickEvent += OnDeleteMessageClicked;

        allMessages.onValueChanged.AddListener(OnMessageValueChanged);
        messageOfferId.onValueChanged.AddListener(OnMessageOfferIdValueChange);
        playerIds.onValueChanged.AddListener(OnPlayerdIdsValueChange);

        quality.SetQuality(QualitySettingsConfigurator.QualitySelector.Quality5, 1f);
    }

    /// <summary>
    /// Unsubscribes exactly the handlers added in Awake, so the buttons and fields hold no
    /// delegates into this component once it is gone.
    /// </summary>
    public void OnDestroy()
    {
        recoverySystemBtn.OnClickEvent -= OnClickRecoveryBtnClicked;
        messagesBtn.OnClickEvent -= OnMessagesBtnClicked;

        loginPreview.OnClickEvent -= OnClickLoginPreview;
        loginLive.OnClickEvent -= OnClickLoginLive;

        sendMessage.OnClickEvent -= OnClickSendMessage;
        sendMessageToMyself.OnClickEvent -= OnClickSendMessageToMyself;
        sendOffer.OnClickEvent -= OnClickSendOffer;
        sendOfferTomyself.OnClickEvent -= OnClickSednOfferToMyself;
        newMessage.OnClickEvent -= OnNewMessageClicked;
        gameSparksToggle.btn.OnClickEvent -= OnToggleClicked;
        deleteMessage.OnClickEvent -= OnDeleteMessageClicked;

        allMessages.onValueChanged.RemoveListener(OnMessageValueChanged);
        messageOfferId.onValueChanged.RemoveListener(OnMessageOfferIdValueChange);
        playerIds.onValueChanged.RemoveListener(OnPlayerdIdsValueChange);
    }

    /// <summary>
    /// Disconnect runs first so that Init starts again with PreviewBuild already false. If Init
    /// fails the error text is shown and _callback is never called; if it succeeds _callback gets
    /// the authentication response even when it carries errors, so the caller must check HasErrors.
    /// </summary>
    public void LoginLive(Action<ServerTimedAuthenticationResponse> _callback)
    {
        connectingWindow.SetActive(true);
        error.SetActive(false);

        FENLAREXOnlineManager.Instance.Disconnect();
        GameSparksSettings.PreviewBuild = false;
        FENLAREXOnlineManager.PerformingMaintenance = true;
        FENLAREXOnlineManager.Instance.Init((bool _succes) =>
        {
            if (_succes)
            {
                FENLAREXOnlineManager.Instance.AuthenticateAsAdmin(user, pass, (ServerTimedAuthenticationResponse _) =>
                {
                    connectingWindow.SetActive(false);
                    _callback?.Invoke(_);
                });
            }
            else
            {
                connectingWindow.SetActive(false);
                error.SetActive(true);
                error.GetComponent<Text>().text = "Server initialization failed.";
            }
        });
    }

    /// <summary>
    /// Same sequence as LoginLive, but with PreviewBuild set to true before Init.
    /// </summary>
    public void LoginPreview(Action<ServerTimedAuthenticationResponse> _callback)
    {
        connectingWindow.SetActive(true);
        error.SetActive(false);

        FENLAREXOnlineManager.Instance.Disconnect();
        GameSparksSettings.PreviewBuild = true;
        FENLAREXOnlineManager.PerformingMaintenance = true;
        FENLAREXOnlineManager.Instance.Init((bool _succes) =>
        {
            if (_succes)
            {
                FENLAREXOnlineManager.Instance.AuthenticateAsAdmin(user, pass, (ServerTimedAuthenticationResponse _) =>
                {
                    connectingWindow.SetActive(false);
                    _callback?.Invoke(_);
                });
            }
            else
            {
                connectingWindow.SetActive(false);
                error.SetActive(true);
                error.GetComponent<Text>().text = "Server initialization failed.";
            }
        });
    }
    
    #endregion

    #region login
    /// <summary>
    /// Switches to the messages screen, hides the player-id row and refills the dropdown, without
    /// the localization load done by InitializeMessagesWindow.
    /// </summary>
    public void InitializeMessagesScreen()
    {
        initialScreen.SetActive(false);
        messagesScreen.SetActive(true);
        playerIds.transform.parent.gameObject.SetActive(false);

        GetAllMessages();
    }

    /// <summary>
    /// Looks for the bundle named "LocalizationLZ4" and, once it loads, passes it to
    /// LocalizationManager under the lowercased system language name. The screen switch and
    /// dropdown refill below run right away and do not wait for that load.
    /// </summary>
    void InitializeMessagesWindow()
    {
        for (int i = 0; i < compressedCSVDownloader.fileBundles.Count; i++)
        {
            if (compressedCSVDownloader.fileBundles[i].name == "LocalizationLZ4")
            {
                compressedCSVDownloader.LoadFromFilesystem(compressedCSVDownloader.fileBundles[i], (Dictionary<string, string[]> obj, string _name) =>
                {
                    Dictionary<string, string[]> _localization = new Dictionary<string, string[]>();
                    _localization = obj;
                    LocalizationManager.getInstance().LoadLanguage(Application.systemLanguage.ToString().ToLower(), _localization);
                });
            }
        }

        initialScreen.SetActive(false);
        messagesScreen.SetActive(true);

        GetAllMessages();
    }

    void InitializeRecoveryModeWindow()
    {
        // useRecoveryIxnetor picks which of the two recovery screens opens.
        if (useRecoveryIxnetor) recoveryScreenIxnetor.SetActive(true);
        else recoveryScreen.SetActive(true);
    }
    #endregion

    #region methods

    /// <summary>
    /// Option 0 is the placeholder and option i+1 is messages[i]; OnMessageValueChanged depends on
    /// this offset. With an empty messages list, only the placeholder is shown.
    /// </summary>
    public void GetAllMessages()
    {
        allMessages.ClearOptions();

        List<string> _op = new List<string>();
        _op.Add("Select a Message");

        for (int i = 0; i < messages.Count; i++)
        {
            _op.Add(messages[i].name);
        }

        allMessages.AddOptions(_op);
    }

    #endregion

    #region New message

    /// <summary>
    /// The connecting window covers the whole send, and the raw response goes to responseWindow
    /// whether or not it has errors.
    /// </summary>
    void SendOnlineMessage(OnlineMessage _message) 
    {
        
        connectingWindow.SetActive(true);

        FENLAREXOnlineManager.Instance.SendOnlineMessage(_message, (LogEventResponse _response) =>
        {
            connectingWindow.SetActive(false);
            responseWindow.Open(_response);            
        });
    }

    /// <summary>
    /// Builds from messages[selectedMessage] and uses _playersIds exactly as typed, with no
    /// parsing. The message is unscheduled, delivered now in UTC, and expires seven days after the
    /// server time. For gift types the asset is cast to OnlineGiftMessageSO, so a gift message must
    /// be stored as that subclass to copy its chest model path.
    /// </summary>
    OnlineMessage CreateSelectedMessage(string _playersIds)
    {
        OnlineMessage _newMessage = new OnlineMessage();

        OnlineMessagesSO _selectedMessage = messages[selectedMessage];

        _newMessage.isScheduled = false;
        _newMessage.hasToPushNotifications = _selectedMessage.hasToPushNotifications;
        _newMessage.hasToShowAutomatically = _selectedMessage.hasToShowAuto;
        _newMessage.titleKey = _selectedMessage.titleKey;
        _newMessage.descriptionKey = _selectedMessage.messageKey;
        _newMessage.body = _selectedMessage.GenerateJson();
        _newMessage.targetPlayerIds = _playersIds;
        _newMessage.source = _selectedMessage.sourceKey;
        _newMessage.messageType = _selectedMessage.messageType;
        _newMessage.messageTarget = _selectedMessage.messageTarget;
        if (_newMessage.messageType == OnlineMessageType.TYPE_GIFT)
        {
            OnlineGiftMessageSO _giftMessage = (OnlineGiftMessageSO)_selectedMessage;
            _newMessage.chestModelPath = _giftMessage.chestModelPath;
        }

        // Expiry counts from the server's clock, while deliveryDate below uses the local UTC
        // clock.
        _newMessage.dateOfExpiry = TimeManager.Instance.GetServerTime().AddDays(7);
        _newMessage.deliveryDate = DateTime.UtcNow;

        return _newMessage;
    }

    /// <summary>
    /// The id is "name" or "name_N". For "summer_2", entry "summer" is fetched and offer2 is used;
    /// for "summer", offer1 is used. With three or more parts, such as "a_b_c", only "a" is used,
    /// with offer1. If N is outside 1 to 3 or does not parse (offerIndex stays 0), no case matches
    /// and an empty ChestRewardInfo is returned with success true. On a failed lookup the response
    /// window opens and the callback gets false.
    /// </summary>
    void GetOffer(string _id, Action<ChestReward.ChestRewardInfo, bool> _callback)
    {
        bool isThreeOffers = false;
        string[] _dataRef = _id.Split('_');

        string _name = _dataRef[0];
        int offerIndex = 0;
        if (_dataRef.Length == 2)
        {
            isThreeOffers = true;
            int.TryParse(_dataRef[1], out offerIndex);
        }

        ChestReward.ChestRewardInfo _offer = new ChestReward.ChestRewardInfo();
        // Only has meaning inside the lookup callback, where it is set before _callback runs.
        bool succes = false;
        FENLAREXOnlineManager.Instance.GetCollectionEntry(SHOP_OFFERS_COLLECTION_NAME, _name, (LogEventResponse _response, GameOfferContent _colecction) =>
        {
            if (!_response.HasErrors)
            {
                if (isThreeOffers)
                {
                    switch (offerIndex)
                    {
                        case 1:
                            _offer = _colecction.offer1;
                            break;

                        case 2:
                            _offer = _colecction.offer2;
                            break;

                        case 3:
                            _offer = _colecction.offer3;
                            break;
                    }
                }
                else
                {
                    _offer = _colecction.offer1;
                }
                succes = true;
            }
            else
            {
                succes = false;
                responseWindow.Open(_response, false);
            }

            _callback?.Invoke(_offer, succes);
        });
    }

    /// <summary>
    /// Wraps the offer in a fresh OnlineGiftMessageSO, with no per-item gifts and chestReward set
    /// to the offer, so GenerateJson can build the body. The message is always an individual gift
    /// with the Gift_Chest model and the same seven-day expiry. targetPlayerIds is left unset for
    /// the caller to fill in.
    /// </summary>
    OnlineMessage CreateGiftMessage(ChestReward.ChestRewardInfo _offer)
    {
        OnlineMessage _newMessage = new OnlineMessage();

        OnlineGiftMessageSO _giftMessage = new OnlineGiftMessageSO();

        _giftMessage.gifts = new OnlineGiftMessageSO.OnlineGiftMessageBase[0];
        _giftMessage.chestReward = _offer;
        _giftMessage.titleKey = offerMessageTitleKey;
        _giftMessage.sourceKey = offerMessageSourceKey;
        _giftMessage.hasToPushNotifications = offerMessagePush;
        _giftMessage.hasToShowAuto = offerMessageShow;
        _giftMessage.messageKey = offerMessageKey;
        _giftMessage.messageType = OnlineMessageType.TYPE_GIFT;
        _giftMessage.messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL;
        _giftMessage.chestModelPath = "Gift_Chest";

        _newMessage.isScheduled = false;
        _newMessage.hasToPushNotifications = _giftMessage.hasToPushNotifications;
        _newMessage.hasToShowAutomatically = _giftMessage.hasToShowAuto;
        _newMessage.titleKey = _giftMessage.titleKey;
        _newMessage.descriptionKey = _giftMessage.messageKey;
        _newMessage.body = _giftMessage.GenerateJson();
        _newMessage.source = _giftMessage.sourceKey;
        _newMessage.messageType = _giftMessage.messageType;
        _newMessage.messageTarget = _giftMessage.messageTarget;
        _newMessage.chestModelPath = _giftMessage.chestModelPath;

        _newMessage.dateOfExpiry = TimeManager.Instance.GetServerTime().AddDays(7);
        _newMessage.deliveryDate = DateTime.UtcNow;

        return _newMessage;

    }

    #endregion

    #region Buttons And Events

    /// <summary>
    /// Both first-screen buttons lead to the login screen; only recoveryMode differs, and it is
    /// read after a login succeeds.
    /// </summary>
    private void OnMessagesBtnClicked(GameObject _source)
    {
        messagesOrRecoveryScreen.SetActive(false);
        recoveryMode = false;
        initialScreen.SetActive(true);
    }

    private void OnClickRecoveryBtnClicked(GameObject _source)
    {
        messagesOrRecoveryScreen.SetActive(false);
        recoveryMode = true;
        initialScreen.SetActive(true);
    }

    /// <summary>
    /// Sends the currently selected message to whatever ids are typed in playerIds.
    /// </summary>
    private void OnClickSendMessage(GameObject _source)
    {
        SendOnlineMessage(CreateSelectedMessage(playerIds.text));
    }

    /// <summary>
    /// The recipient follows previewMode, so it matches whichever backend was logged into last.
    /// </summary>
    private void OnClickSendMessageToMyself(GameObject _source)
    {
        string _idToNotify = string.Empty;

        if (previewMode)
        {
            _idToNotify = myIDPreview;
        }
        else
        {
            _idToNotify = myIDLive;
        }

        SendOnlineMessage(CreateSelectedMessage(_idToNotify));
    }

    /// <summary>
    /// Nothing is sent unless the offer lookup succeeds; GetOffer has already shown any lookup
    /// error.
    /// </summary>
    private void OnClickSendOffer(GameObject _source)
    {
        GetOffer(messageOfferId.text, (ChestReward.ChestRewardInfo offerContent, bool succes) =>
        {
            if (succes)
            {
                OnlineMessage _message = CreateGiftMessage(offerContent);
                _message.targetPlayerIds = playerIds.text;
                SendOnlineMessage(_message);
            }
        });
    }

    private void OnClickSednOfferToMyself(GameObject _source)
    {
        GetOffer(messageOfferId.text, (ChestReward.ChestRewardInfo offerContent, bool succes) =>
        {
            if (succes)
            {
                OnlineMessage _message = CreateGiftMessage(offerContent);
                string _idToNotify = string.Empty;

                if (previewMode)
                {
                    _idToNotify = myIDPreview;
                }
                else
                {
                    _idToNotify = myIDLive;
                }

                _message.targetPlayerIds = _idToNotify;
                SendOnlineMessage(_message);
            }
        });
    }

    /// <summary>
    /// previewMode is set before logging in, so to-myself sends target myIDPreview. Authentication
    /// errors are shown as their raw JSON in the error text.
    /// </summary>
    private void OnClickLoginPreview(GameObject _source)
    {
        gameSparksToggle.Initialize(false);
        previewMode = true;
        LoginPreview((ServerTimedAuthenticationResponse obj) =>
        {
            if (!obj.HasErrors)
            {
                if (!recoveryMode)
                {
                    InitializeMessagesWindow();
                }
                else
                {
                    InitializeRecoveryModeWindow();
                }
            }
            else
            {
                error.SetActive(true);
                error.GetComponent<Text>().text = obj.Errors.JSON;
            }
        });

    }

    /// <summary>
    /// Mirror of OnClickLoginPreview for the live backend, with the toggle set to on.
    /// </summary>
    private void OnClickLoginLive(GameObject _source)
    {        
        previewMode = false;
        gameSparksToggle.Initialize(true);
        LoginLive((ServerTimedAuthenticationResponse obj) =>
        {
            if (!obj.HasErrors)
            {
                if (!recoveryMode)
                {
                    InitializeMessagesWindow();
                }
                else
                {
                    InitializeRecoveryModeWindow();
                }
            }
            else
            {
                error.SetActive(true);
                error.GetComponent<Text>().text = obj.Errors.JSON;
            }
        });
    }

    /// <summary>
    /// Flips the toggle, then logs into the matching backend: on means live, off means preview. The
    /// chosen login handler then sets the toggle to that same state again.
    /// </summary>
    private void OnToggleClicked(GameObject _source)
    {
        gameSparksToggle.ToggleOption(!gameSparksToggle.isOn);
        if (gameSparksToggle.isOn)
        {
            OnClickLoginLive(_source);
        }
        else
        {
            OnClickLoginPreview(_source);
        }
    }

    private void OnNewMessageClicked(GameObject _source)
    {
        createMessageWindow.Open(this);
    }

    private void OnDeleteMessageClicked(GameObject _source)
    {
    }

    #endregion

    #region Events Rules

    private void OnMessageValueChanged(int arg0)
    {
        if (arg0 > 0)
        {
            selectedMessage = arg0 - 1;
            messageActivate = true;
            deleteMessage.gameObject.SetActive(true);
            messageOfferId.text = string.Empty;
            playerIds.text = string.Empty;


            OnlineMessagesSO _newMessage = messages[selectedMessage];
            sendMessageToMyself.gameObject.SetActive(false);
            sendMessage.gameObject.SetActive(false);

            // Broadcast shows only the send button, with no id row. Individual shows the id row
            // and send-to-myself, and typing ids later swaps that for send. Group and custom
            // targets show neither send button.
            if (_newMessage.messageTarget == OnlineMessageTarget.TARGET_BROADCAST)
            {
                playerIds.transform.parent.gameObject.SetActive(false);
                sendMessage.gameObject.SetActive(true);
            }
            else if (_newMessage.messageTarget == OnlineMessageTarget.TARGET_INDIVIDUAL)
            {
                playerIds.transform.parent.gameObject.SetActive(true);
                sendMessageToMyself.gameObject.SetActive(true);
            }

            // Initialize also reactivates the panel that OnMessageOfferIdValueChange hides.
            templateToShowSelectedMessage.Initialize(_newMessage);
        }
        else
        {
            deleteMessage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Typing an offer id switches to offer mode. Setting the dropdown to 0 runs
    /// OnMessageValueChanged(0), which hides delete. messageActivate is cleared before playerIds is
    /// emptied, so the player-id handler then shows only send-offer-to-myself. Clearing the id
    /// leaves offer mode and hides both offer buttons.
    /// </summary>
    private void OnMessageOfferIdValueChange(string _s)
    {
        if (!string.IsNullOrEmpty(_s))
        {
            offerActivate = true;
            sendOfferTomyself.gameObject.SetActive(true);
            sendMessage.gameObject.SetActive(false);
            sendMessageToMyself.gameObject.SetActive(false);
            deleteMessage.gameObject.SetActive(false);
            allMessages.value = 0;
            messageActivate = false;
            playerIds.text = string.Empty;
            playerIds.transform.parent.gameObject.SetActive(true);
            templateToShowSelectedMessage.gameObject.SetActive(false);
        }
        else
        {
            offerActivate = false;
            sendOffer.gameObject.SetActive(false);
            sendOfferTomyself.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Typed ids show the send button for each active mode; an empty field shows the to-myself
    /// button instead. Both flags are checked on their own, not as else-if.
    /// </summary>
    private void OnPlayerdIdsValueChange(string _s)
    {
        if (!string.IsNullOrEmpty(_s))
        {
            if (messageActivate)
            {
                sendMessage.gameObject.SetActive(true);
                sendMessageToMyself.gameObject.SetActive(false);
            }
            if (offerActivate)
            {
                sendOffer.gameObject.SetActive(true);
                sendOfferTomyself.gameObject.SetActive(false);
            }
        }
        else
        {
            if (messageActivate)
            {
                sendMessage.gameObject.SetActive(false);
                sendMessageToMyself.gameObject.SetActive(true);
            }
            if (offerActivate)
            {
                sendOffer.gameObject.SetActive(false);
                sendOfferTomyself.gameObject.SetActive(true);
            }
        }
    }

    #endregion
   
}
