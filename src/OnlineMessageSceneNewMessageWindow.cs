/*
 * Admin form for composing one online message of info, gift or URL kind and adding it to the admin
 * menu's message list. Open must run first, since it stores the menu that Close and the create
 * methods use. The Create button only opens the name prompt. That prompt's Accept calls
 * CreateAndSaveMessage, which copies the common fields into a new asset of the kind picked in the
 * type dropdown, adds it to the menu's list and calls Close. Close reloads the menu's messages and
 * hides the form, while Reset and Return clear the inputs through RestartMessage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Api.Requests;
using ModestTree;
using Facebook.MiniJSON;

public class OnlineMessageSceneNewMessageWindow : MonoBehaviour
{
    public const string MESSAGES_PATH = "Assets/Data/FENLAREX ScriptableObjects/OnlineMessages/Messages/";
    //GIFT PATHS
    public const string ITEMS_PATH = "LootTables/InitialTable/EquipableItemTable";
    /// <summary>
    /// Each statue path gets a fixed rarity in GetGiftReward: wood R2, marble R3, silver R4, and R5
    /// for both the gold and the equipped statue.
    /// </summary>
    public const string WOOD_STATUE = "Statues/Fighter_Statue_Wood";
    public const string MARBLE_STATUE = "Statues/Fighter_Statue_Marble";
    public const string SILVER_STATUE = "Statues/Fighter_Statue_Silver";
    public const string GOLD_STATUE = "Statues/Fighter_Statue_Gold";
    public const string EQUIPPED_STATUE = "Statues/Fighter_Statue_Equiped";
    /// <summary>
    /// GetGiftReward stores these reward names into the reward entries exactly as written here, and
    /// adds every one of them, orbs included, at rarity R3.
    /// </summary>
    public const string FORGESTONEPATH = "ForgeStone Reward";
    public const string GOLDPATH = "Gold Reward";
    public const string WOODPATH = "Wood Reward";
    public const string STONEPATH = "Stone Reward";
    public const string IRONPATH = "Iron Reward";
    public const string MULTIPLAYERTOKENWOODPATH = "Multiplayer Wood Token Reward";
    public const string MULTIPLAYERTOKENSILVERPATH = "Multiplayer Silver Token Reward";
    public const string MULTIPLAYERTOKENGOLDPATH = "Multiplayer Gold Token Reward";
    public const string CHALLENGETOKENWOODPATH = "Challenge Wood Token Reward";
    public const string CHALLENGETOKENSILVERPATH = "Challenge Silver Token Reward";
    public const string CHALLENGETOKENGOLDPATH = "Challenge Gold Token Reward";
    public const string MULTIPLAYERTICKETSILVERPATH = "Multiplayer Silver Ticket Reward";
    public const string MULTIPLAYERTICKETGOLDPATH = "Multiplayer Gold Ticket Reward";
    public const string HALLOWEENSPECIALKEYPATH = "Halloween Special Key Reward";
    public const string HALLOWEENREGULARKEYPATH = "Halloween Regular Key Reward";
    public const string HALLOWEENTICKETPATH = "Halloween Ticket Reward";
    public const string CHRISTMASSPECIALKEYPATH = "Christmas Special Key Reward";
    public const string CHRISTMASREGULARKEYPATH = "Christmas Regular Key Reward";
    public const string CHRISTMASTICKETPATH = "Christmas Ticket Reward";
    public const string SVSPECIALKEYPATH = "Valentines Special Key Reward";
    public const string SVREGULARKEYPATH = "Valentines Regular Key Reward";
    public const string SVTICKETPATH = "Valentines Ticket Reward";
    public const string BLUEORBSMALL = "Orbs/Blue Small Orb Reward";
    public const string BLUEORBMEDIUM = "Orbs/Blue Medium Orb Reward";
    public const string BLUEORBBIG = "Orbs/Blue Big Orb Reward";
    public const string ORANGEORBSMALL = "Orbs/Orange Small Orb Reward";
    public const string ORANGEORBMEDIUM = "Orbs/Orange Medium Orb Reward";
    public const string ORANGEORBBIG = "Orbs/Orange Big Orb Reward";
    public const string GREENORBSMALL = "Orbs/Green Small Orb Reward";
    public const string GREENORBMEDIUM = "Orbs/Green Medium Orb Reward";
    public const string GREENORBBIG = "Orbs/Green Big Orb Reward";
    public const string PINKORBSMALL = "Orbs/Pink Small Orb Reward";
    public const string PINKORBMEDIUM = "Orbs/Pink Medium Orb Reward";
    public const string PINKORBBIG = "Orbs/Pink Big Orb Reward";
    /// <summary>
    /// The four clan orb paths are empty, and GetGiftReward does not add the clan orb fields, so
    /// whatever is typed into them is dropped.
    /// </summary>
    public const string BLUECLANORB = "";
    public const string ORANGECLANORB = "";
    public const string GREENCLANORB = "";
    public const string PINKCLANORB = "";

    //New message fields
    [Header("New Message Fields")]
    public InputField titleKey;
    /// <summary>
    /// The title, source and message key texts are copied into the message verbatim, and nothing
    /// checks that they are filled.
    /// </summary>
    public InputField sourceKey;
    public InputField messageKey;
    public Toggle autoShow;
    public Toggle pushNotification;
    /// <summary>
    /// Index 0 means info, 1 gift and 2 URL, both in CreateAndSaveMessage and in
    /// OnMessageTypeChange. Any other index creates nothing and leaves this form open.
    /// </summary>
    public Dropdown type;
    /// <summary>
    /// Index 0 gives an individual target and 1 a broadcast. Any other index leaves the message's
    /// target at its default value.
    /// </summary>
    public Dropdown target;

    /// <summary>
    /// The gift panel is shown only while the type dropdown is at index 1, through
    /// OnMessageTypeChange.
    /// </summary>
    [Header("Gift Options")]
    public GameObject giftOptions;
    /// <summary>
    /// The five item rows share ITEMS_PATH and differ only in the rarity GetGiftReward attaches, R1
    /// to R5 in row order. These rows, like the statue, resource and colored orb fields, are read
    /// as whole numbers, and empty, non-numeric or non-positive text adds no entry.
    /// </summary>
    public InputField itemsR1;
    public InputField itemsR2;
    public InputField itemsR3;
    public InputField itemsR4;
    public InputField itemsR5;
    public InputField statueWood;
    public InputField statueMarble;
    public InputField statueSilver;
    public InputField statueGold;
    public InputField statueEquipable;
    /// <summary>
    /// Unlike the other gift fields, this one has no positive filter: any parsed integer, zero or
    /// negative included, is written straight to hardCoinsContent.
    /// </summary>
    public InputField hardCoins;
    public InputField forgeStones;
    public InputField gold;
    public InputField wood;
    public InputField stone;
    public InputField iron;
    public InputField tokenWoodMultiplayer;
    public InputField tokenSilverMultiplayer;
    public InputField tokenGoldMultiplayer;
    public InputField tokenWoodChallenge;
    public InputField tokenSilverChallenge;
    public InputField tokenGoldChallenge;
    public InputField ticketGold;
    public InputField ticketSilver;
    public InputField halloweenSpecialKey;
    public InputField halloweenRegularKey;
    public InputField halloweenTicket;
    public InputField christmasSpecialKey;
    public InputField christmasRegularKey;
    public InputField christmasTicket;
    public InputField svSpecialKey;
    public InputField svRegularKey;
    public InputField svTicket;
    public InputField blueOrbSmall;
    public InputField blueOrbMedium;
    public InputField blueOrbBig;
    public InputField orangeOrbSmall;
    public InputField orangeOrbMedium;
    public InputField orangeOrbBig;
    public InputField greenOrbSmall;
    public InputField greenOrbMedium;
    public InputField greenOrbBig;
    public InputField pinkOrbSmall;
    public InputField pinkOrbMedium;
    public InputField pinkOrbBig;
    public InputField blueClanOrb;
    public InputField orangeClanOrb;
    public InputField greenClanOrb;
    public InputField pinkClanOrb;
    /// <summary>
    /// The lists these two configurators return replace the reward's booster and consumable lists
    /// wholesale.
    /// </summary>
    public OfferEntryBoosterConfigurator boosters;
    public OfferEntryBoosterConfigurator consumables;

    [Header("URL Options")]
    public GameObject urlOptions;
    public InputField url;

    [Header("Message Name Window")]
    public OnlineMessagesSceneMessageNameWindow messageNameWindow;

    [Header("Footer Buttons")]
    public RebornButton createMessageButton;
    public RebornButton resetBtn;
    public RebornButton returnBtn;

    /// <summary>
    /// Null until Open runs; Close and the three create methods dereference it.
    /// </summary>
    private OnlineMessagesAdminMenu scene;

    /// <summary>
    /// Handlers are added on every activation and removed on every deactivation, so each is
    /// attached once while the form is visible.
    /// </summary>
    void OnEnable()
    {
        createMessageButton.OnClickEvent += OnCreateMessageClicked;
        resetBtn.OnClickEvent += OnResetMessageClicked;
        returnBtn.OnClickEvent += OnReturnBtnClicked;

        // This event also fires when code sets type.value, as RestartMessage does, but only if the
        // index actually changes.
        type.onValueChanged.AddListener(OnMessageTypeChange);
    }

    void OnDisable()
    {
        createMessageButton.OnClickEvent -= OnCreateMessageClicked;
        resetBtn.OnClickEvent -= OnResetMessageClicked;
        returnBtn.OnClickEvent -= OnReturnBtnClicked;

        type.onValueChanged.RemoveListener(OnMessageTypeChange);
    }

    public void Open(OnlineMessagesAdminMenu _scene)
    {
        // Activation runs OnEnable, which attaches the button and dropdown handlers, before the
        // menu reference is stored.
        gameObject.SetActive(true);
        scene = _scene;
    }

    /// <summary>
    /// Close does not clear the inputs, so after a message is created the form keeps its values for
    /// the next Open; only Reset and Return clear them.
    /// </summary>
    public void Close()
    {
        // The menu's messages are reloaded before hiding, so its list includes the message just
        // added.
        scene.GetAllMessages();
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Returns the form to its initial state: every text field blank, the clan orb fields included,
    /// both configurators emptied, type and target back at index 0 and both toggles off. Resetting
    /// type fires OnMessageTypeChange only when the type was not already 0, so only then do the
    /// option panels follow the reset.
    /// </summary>
    void RestartMessage()
    {
        //GIFT.
        itemsR1.text = string.Empty;
        itemsR2.text = string.Empty;
        itemsR3.text = string.Empty;
        itemsR4.text = string.Empty;
        itemsR5.text = string.Empty;
        statueWood.text = string.Empty;
        statueMarble.text = string.Empty;
        statueSilver.text = string.Empty;
        statueGold.text = string.Empty;
        statueEquipable.text = string.Empty;
        hardCoins.text = string.Empty;
        forgeStones.text = string.Empty;
        gold.text = string.Empty;
        wood.text = string.Empty;
        stone.text = string.Empty;
        iron.text = string.Empty;
        tokenGoldChallenge.text = string.Empty;
        tokenGoldMultiplayer.text = string.Empty;
        tokenSilverChallenge.text = string.Empty;
        tokenSilverMultiplayer.text = string.Empty;
        tokenWoodChallenge.text = string.Empty;
        tokenWoodMultiplayer.text = string.Empty;
        ticketSilver.text = string.Empty;
        ticketGold.text = string.Empty;
        halloweenRegularKey.text = string.Empty;
        halloweenSpecialKey.text = string.Empty;
        halloweenTicket.text = string.Empty;
        christmasRegularKey.text = string.Empty; 
        christmasSpecialKey.text = string.Empty;
        christmasTicket.text = string.Empty;
        svRegularKey.text = string.Empty;
        svSpecialKey.text = string.Empty;
        svTicket.text = string.Empty;
		blueOrbSmall.text = string.Empty;
        blueOrbMedium.text = string.Empty;
        blueOrbBig.text = string.Empty;
        orangeOrbSmall.text = string.Empty;
        orangeOrbMedium.text = string.Empty;
        orangeOrbBig.text = string.Empty;
        greenOrbSmall.text = string.Empty;
        greenOrbMedium.text = string.Empty;
        greenOrbBig.text = string.Empty;
        pinkOrbSmall.text = string.Empty;
        pinkOrbMedium.text = string.Empty;
        pinkOrbBig.text = string.Empty;
        blueClanOrb.text = string.Empty;
        orangeClanOrb.text = string.Empty;
        greenClanOrb.text = string.Empty;
        pinkClanOrb.text = string.Empty;
        boosters.ClearTemplates();
        consumables.ClearTemplates();
        //URL.
        url.text = string.Empty;
        //New Message.
        type.value = 0;
        target.value = 0;
        titleKey.text = string.Empty;
        sourceKey.text = string.Empty;
        messageKey.text = string.Empty;
        autoShow.isOn = false;
        pushNotification.isOn = false;
    }
    
    /// <summary>
    /// Builds a new chest reward from the gift inputs each time it is called. For example, "2" in
    /// itemsR3 adds one entry with ITEMS_PATH, quantityOrRolls 2 and rarity R3, while an empty
    /// itemsR1 adds nothing.
    /// </summary>
    ChestReward.ChestRewardInfo GetGiftReward()
    {
        // The list fields are filled only through Add, so the ChestRewardInfo constructor must
        // leave them non-null.
        ChestReward.ChestRewardInfo _temp = new ChestReward.ChestRewardInfo();
        //Items.
        AddReward(ref _temp.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR1), Rarity.R1);
        AddReward(ref _temp.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR2), Rarity.R2);
        AddReward(ref _temp.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR3), Rarity.R3);
        AddReward(ref _temp.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR4), Rarity.R4);
        AddReward(ref _temp.guaranteeEquipable, ITEMS_PATH, GetQuantity(itemsR5), Rarity.R5);
        //Statues.
        AddReward(ref _temp.guaranteeStatues, WOOD_STATUE, GetQuantity(statueWood), Rarity.R2);
        AddReward(ref _temp.guaranteeStatues, MARBLE_STATUE, GetQuantity(statueMarble), Rarity.R3);
        AddReward(ref _temp.guaranteeStatues, SILVER_STATUE, GetQuantity(statueSilver), Rarity.R4);
        AddReward(ref _temp.guaranteeStatues, GOLD_STATUE, GetQuantity(statueGold), Rarity.R5);
        AddReward(ref _temp.guaranteeStatues, EQUIPPED_STATUE, GetQuantity(statueEquipable), Rarity.R5);
        //Hard Coins.
        int _hardCoins = 0;
        // Hard coins are parsed here rather than through GetQuantity, so only a successful parse
        // touches hardCoinsContent. On failure the field keeps whatever the constructor set.
        bool _parse = int.TryParse(hardCoins.text, out _hardCoins);
        if (_parse)
        {
            _temp.hardCoinsContent = _hardCoins;
        }
        //Forge Stones
        AddReward(ref _temp.guaranteeForgeStone,FORGESTONEPATH, GetQuantity(forgeStones), Rarity.R3);
        //Resources
        AddResource(ref _temp.guaranteeResources, GOLDPATH, GetQuantity(gold), Rarity.R3);
        // Forge stones above go into their own list as an item-or-loot-table entry. Resources,
        // tokens, tickets, event keys and orbs all share this one resource list, in the order of
        // these calls, each at rarity R3.
        AddResource(ref _temp.guaranteeResources, WOODPATH, GetQuantity(wood), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, STONEPATH, GetQuantity(stone), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, IRONPATH, GetQuantity(iron), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, MULTIPLAYERTOKENWOODPATH, GetQuantity(tokenWoodMultiplayer), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, MULTIPLAYERTOKENSILVERPATH, GetQuantity(tokenSilverMultiplayer), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, MULTIPLAYERTOKENGOLDPATH, GetQuantity(tokenGoldMultiplayer), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, CHALLENGETOKENWOODPATH, GetQuantity(tokenWoodChallenge), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, CHALLENGETOKENSILVERPATH, GetQuantity(tokenSilverChallenge), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, CHALLENGETOKENGOLDPATH, GetQuantity(tokenGoldChallenge), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, MULTIPLAYERTICKETSILVERPATH, GetQuantity(ticketSilver), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, MULTIPLAYERTICKETGOLDPATH, GetQuantity(ticketGold), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, HALLOWEENREGULARKEYPATH, GetQuantity(halloweenRegularKey), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, HALLOWEENSPECIALKEYPATH, GetQuantity(halloweenSpecialKey), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, HALLOWEENTICKETPATH, GetQuantity(halloweenTicket), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, CHRISTMASSPECIALKEYPATH, GetQuantity(christmasSpecialKey), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, CHRISTMASREGULARKEYPATH, GetQuantity(christmasRegularKey), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, CHRISTMASTICKETPATH, GetQuantity(christmasTicket), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, SVREGULARKEYPATH, GetQuantity(svRegularKey), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, SVSPECIALKEYPATH, GetQuantity(svSpecialKey), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, SVTICKETPATH, GetQuantity(svTicket), Rarity.R3);
        //Orbs
        AddResource(ref _temp.guaranteeResources, BLUEORBSMALL, GetQuantity(blueOrbSmall), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, BLUEORBMEDIUM, GetQuantity(blueOrbMedium), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, BLUEORBBIG, GetQuantity(blueOrbBig), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, ORANGEORBSMALL, GetQuantity(orangeOrbSmall), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, ORANGEORBMEDIUM, GetQuantity(orangeOrbMedium), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, ORANGEORBBIG, GetQuantity(orangeOrbBig), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, GREENORBSMALL, GetQuantity(greenOrbSmall), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, GREENORBMEDIUM, GetQuantity(greenOrbMedium), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, GREENORBBIG, GetQuantity(greenOrbBig), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, PINKORBSMALL, GetQuantity(pinkOrbSmall), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, PINKORBMEDIUM, GetQuantity(pinkOrbMedium), Rarity.R3);
        AddResource(ref _temp.guaranteeResources, PINKORBBIG, GetQuantity(pinkOrbBig), Rarity.R3);
        // The configurators' results are assigned directly, not merged, so whatever the
        // constructor put in these two lists is replaced.
        _temp.guaranteeBoosters = boosters.GetItems();
        _temp.guaranteeConsumables = consumables.GetItems();
        return _temp;
    }

    /// <summary>
    /// Appends one entry only when the quantity is positive, so a row left at 0, blank or negative
    /// leaves the list untouched. The list is passed by ref but is only changed through Add, never
    /// reassigned.
    /// </summary>
    void AddReward(ref List<ChestReward.ItemOrLootTable> _temp, string _path, int _quantity, Rarity _rarity)
    {
        if (_quantity > 0)
        {
            var _reward = new ChestReward.ItemOrLootTable();
            _reward.itemOrPath = _path;
            _reward.quantityOrRolls = _quantity;
            _reward.rarity = _rarity;
            _temp.Add(_reward);
        }
    }

    /// <summary>
    /// Uses the same positive-quantity filter as AddReward, but for the resource list. The path
    /// goes into reward and the count into quantity.
    /// </summary>
    void AddResource(ref List<ChestReward.ResourceAndQuantity> _temp, string _path, int _quantity, Rarity _rarity)
    {
        if (_quantity > 0)
        {
            var _reward = new ChestReward.ResourceAndQuantity();
            _reward.reward = _path;
            _reward.quantity = _quantity;
            _reward.rarity = _rarity;
            _temp.Add(_reward);
        }
    }
    

	/// <summary>
	/// A failed parse leaves the out value at 0, so empty text, "abc" and "1.5" all yield 0.
	/// Negative numbers come back as typed, and the callers' positive check drops them.
	/// </summary>
	int GetQuantity(InputField _temp)
    {
        int _quantity = 0;
        int.TryParse(_temp.text, out _quantity);
        return _quantity;
    }

    /// <summary>
    /// The name window calls this back with the typed name. A scratch message collects the target,
    /// keys and toggle states, then the type index picks which creator copies them into a real
    /// asset. Each of the three creators ends in Close.
    /// </summary>
    public void CreateAndSaveMessage(string _name)
    {
        OnlineInfoMessageSO _newInfo = new OnlineInfoMessageSO();
        // The target is resolved before the type switch because the creators read it from the
        // scratch message.
        switch (target.value)
        {
            case 0:
                _newInfo.messageTarget = OnlineMessageTarget.TARGET_INDIVIDUAL;
                break;
            case 1:
                _newInfo.messageTarget = OnlineMessageTarget.TARGET_BROADCAST;
                break;
        }
        _newInfo.titleKey = titleKey.text;
        _newInfo.sourceKey = sourceKey.text;
        _newInfo.messageKey = messageKey.text;
        _newInfo.hasToPushNotifications = pushNotification.isOn;
        _newInfo.hasToShowAuto = autoShow.isOn;
        switch (type.value)
        {
            case 0:
                _newInfo.messageType = OnlineMessageType.TYPE_INFO;
                CreateInfoMessage(_newInfo, _name);
                break;
            case 1:
                _newInfo.messageType = OnlineMessageType.TYPE_GIFT;
                CreateGiftMessage(_newInfo, _name);
                break;
            case 2:
                _newInfo.messageType = OnlineMessageType.TYPE_URL;
                CreateURLMessage(_newInfo, _name);
                break;
        }
    }

    /// <summary>
    /// Creates the asset with ScriptableObject.CreateInstance and adds it only to the menu's
    /// in-memory message list.
    /// </summary>
    void CreateInfoMessage(OnlineMessagesSO _base, string _name)
    {
        OnlineInfoMessageSO _newInfo = ScriptableObject.CreateInstance<OnlineInfoMessageSO>();
        _newInfo.titleKey = _base.titleKey;
        _newInfo.sourceKey = _base.sourceKey;
        _newInfo.messageKey = _base.messageKey;
        _newInfo.messageTarget = _base.messageTarget;
        _newInfo.messageType = _base.messageType;
        _newInfo.hasToPushNotifications = _base.hasToPushNotifications;
        _newInfo.hasToShowAuto = _base.hasToShowAuto;
        scene.messages.Add(_newInfo);
        Close();
    }

    void CreateGiftMessage(OnlineMessagesSO _base, string _name)
    {
        OnlineGiftMessageSO _newGift = ScriptableObject.CreateInstance<OnlineGiftMessageSO>();
        _newGift.titleKey = _base.titleKey;
        _newGift.sourceKey = _base.sourceKey;
        _newGift.messageKey = _base.messageKey;
        _newGift.messageTarget = _base.messageTarget;
        _newGift.messageType = _base.messageType;
        _newGift.hasToPushNotifications = _base.hasToPushNotifications;
        _newGift.hasToShowAuto = _base.hasToShowAuto;
        // The gift inputs are read at creation time, so whatever the gift panel holds now becomes
        // the reward, including values left over from an earlier message.
        _newGift.chestReward = GetGiftReward();
        // Every gift message gets this same chest model name and starts with an empty gifts array.
        _newGift.chestModelPath = "Gift_Chest";
        _newGift.gifts = new OnlineGiftMessageSO.OnlineGiftMessageBase[] { };
        scene.messages.Add(_newGift);
        Close();
    }

    void CreateURLMessage(OnlineMessagesSO _base, string _name)
    {
        OnlineUrlMessageSO _newURL = ScriptableObject.CreateInstance<OnlineUrlMessageSO>();
        _newURL.titleKey = _base.titleKey;
        _newURL.sourceKey = _base.sourceKey;
        _newURL.messageKey = _base.messageKey;
        _newURL.messageTarget = _base.messageTarget;
        _newURL.messageType = _base.messageType;
        _newURL.hasToPushNotifications = _base.hasToPushNotifications;
        _newURL.hasToShowAuto = _base.hasToShowAuto;
        // The URL text is stored exactly as typed, with no format check.
        _newURL.url = url.text;
        scene.messages.Add(_newURL);
        Close();
    }

    /// <summary>
    /// Creating is deferred: this only opens the name prompt, and the message is built when that
    /// prompt's Accept is pressed.
    /// </summary>
    void OnCreateMessageClicked(GameObject _source)
    {
        messageNameWindow.Open(this);
    }

    void OnResetMessageClicked(GameObject _source)
    {
        RestartMessage();
    }

    /// <summary>
    /// The form is cleared before closing, so the next Open starts blank; Close also reloads the
    /// menu's messages.
    /// </summary>
    void OnReturnBtnClicked(GameObject _source)
    {
        RestartMessage();
        Close();
    }

    /// <summary>
    /// Shows the option panel that matches the chosen type index. An index outside 0 to 2 leaves
    /// both panels as they were.
    /// </summary>
    void OnMessageTypeChange(int _value)
    {
        switch (_value)
        {
            case 0:
                giftOptions.gameObject.SetActive(false);
                urlOptions.gameObject.SetActive(false);
                break;
            case 1:
                giftOptions.gameObject.SetActive(true);
                urlOptions.gameObject.SetActive(false);
                break;
            case 2:
                giftOptions.gameObject.SetActive(false);
                urlOptions.gameObject.SetActive(true);
                break;
        }
    }
}
