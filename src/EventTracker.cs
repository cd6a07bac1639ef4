/*
 * Turns each game action into a named event with parameter name/value pairs and passes it to
 * Record. Record numbers the event, adds the game version given to Initialize and writes one log
 * line. The public methods only shape their arguments: null objects become null values, resource
 * arrays become text through Describe, and a few calls also update AnalyticsData counters or
 * flags. Instance is set in Awake and cleared in OnDestroy only while it still points at this
 * object, so callers must cope with no tracker before Awake or after it is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The game's analytics facade: each call turns a game event into a named event with its
/// parameters (plus the session's common ones) and records it. The analytics SDKs behind it are
/// stand-ins, so recorded events go to the log.
/// </summary>
public class EventTracker : MonoBehaviour
{
    /// <summary>
    /// Enum values are logged by name through the format call, so renaming a member changes the
    /// recorded value.
    /// </summary>
    public enum ResourcesEventsTypes
    {
        Build,
        City,
        Collect,
        Combat,
        Construction_Cancel,
        Gladiator,
        OnlineCombat,
        Purchase,
        SeasonMerchant,
        Sell,
        SpeedUp
    }

    public enum Scene
    {
        City,
        WorldMap,
        Combat,
        ClanWars
    }

    public enum ProcessStatus
    {
        START,
        OPEN,
        COMPLETE
    }

    /// <summary>
    /// The tracker that woke most recently becomes Instance; an earlier one is not destroyed.
    /// </summary>
    public static EventTracker Instance { get; private set; }

    public UserAnalyticsData AnalyticsData { get; private set; }

    /// <summary>
    /// Stays null until Initialize runs, so events recorded before then log an empty version.
    /// </summary>
    private string gameVersion;
    /// <summary>
    /// Counts events since this object woke up; it numbers the log lines and is never reset.
    /// </summary>
    private int recordedEvents;

    private void Awake()
    {
        // A new AnalyticsData is made each time a tracker wakes, so its counters and flags last
        // only as long as this object.
        Instance = this;
        this.AnalyticsData = new UserAnalyticsData();
    }

    private void OnDestroy()
    {
        // Instance is cleared only if it is still this object, so destroying an older tracker
        // keeps the newer one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Initialize(string _gameVersion)
    {
        this.gameVersion = _gameVersion;
        // The first event carries the running platform, for example platform=Android.
        this.Record("gameStarted", "platform", Application.platform.ToString());
    }

    #region Session
    public void BackgroundEvent(bool _paused)
    {
        // One method covers both directions: true logs going to the background, false logs coming
        // back.
        this.Record(_paused ? "gameToBackground" : "gameToForeground");
    }

    public void SocialConnect(string _userId)
    {
        this.Record("socialConnect", "socialId", _userId);
    }

    /// <summary>
    /// The given name goes into a parameter, so all of these events share the name simpleEvent.
    /// </summary>
    public void SimpleEvent(string _name)
    {
        this.Record("simpleEvent", "name", _name);
    }

    public void FeatureUnlocked(string _feature, string _kind)
    {
        this.Record("featureUnlocked", "feature", _feature, "kind", _kind);
    }

    public void UserBanned()
    {
        this.Record("userBanned");
    }

    public void UIInteraction(string _action, string _element, string _kind)
    {
        this.Record("uiInteraction", "action", _action, "element", _element, "kind", _kind);
    }

    public void ShopEntered(string _from)
    {
        this.Record("shopEntered", "from", _from);
    }

    public void FighterShared()
    {
        this.Record("fighterShared");
    }
    #endregion

    #region Resources
    public void AddResource(ResourceTypes _type, int _quantity, ResourcesEventsTypes _source, object _context)
    {
        // Here _context is an object, logged through its ToString, while the other resource
        // methods take a string.
        this.Record("resourceAdded", "resource", _type, "quantity", _quantity, "source", _source, "context", _context);
    }

    public void RemoveResource(ResourceTypes _type, int _quantity, ResourcesEventsTypes _source, string _context)
    {
        this.Record("resourceSpent", "resource", _type, "quantity", _quantity, "source", _source, "context", _context);
    }

    public void AddResources(FENLAREXResourcesCollection[] _resources, ResourcesEventsTypes _source, string _context)
    {
        // A null array logs nothing; each entry becomes its own resourceAdded event.
        foreach (FENLAREXResourcesCollection resource in Safe(_resources))
        {
            this.AddResource(resource.type, resource.quantity, _source, _context);
        }
    }

    /// <summary>
    /// Each entry becomes its own resourceSpent event, all with the same source and context.
    /// </summary>
    public void RemoveResources(FENLAREXResourcesCollection[] _resources, ResourcesEventsTypes _source, string _context)
    {
        foreach (FENLAREXResourcesCollection resource in Safe(_resources))
        {
            this.RemoveResource(resource.type, resource.quantity, _source, _context);
        }
    }

    public void AddOrbs(OrbCollection _orbs, ResourcesEventsTypes _source, string _context)
    {
        // Null orbs are skipped rather than logged.
        if (_orbs != null)
        {
            this.Record("orbsAdded", "color", _orbs.orbColor, "size", _orbs.orbSize, "quantity", _orbs.quantity, "source", _source, "context", _context);
        }
    }

    /// <summary>
    /// A snapshot of every resource the player holds.
    /// </summary>
    public void ResourceStatus()
    {
        List<object> parameters = new List<object>();
        // Pairs each ResourceTypes name with the player's current amount, giving name/value
        // parameters in enum order.
        foreach (ResourceTypes type in Enum.GetValues(typeof(ResourceTypes)))
        {
            parameters.Add(type.ToString());
            parameters.Add(FENLAREXResourcesManager.Instance.GetResource(type));
        }
        this.Record("resourceStatus", parameters.ToArray());
    }

    public void DonateRequestFinish(float _percentDonated)
    {
        this.Record("donateRequestFinished", "percent", _percentDonated);
    }
    #endregion

    #region City
    public void BuildingActionDDNA(BuildingData _building, string _action, ProcessStatus _status, double _seconds)
    {
        // The seconds are narrowed from double to float, and no hard coins or costs are logged.
        this.BuildingActionDDNA(_building, _action, _status, (float)_seconds, 0, null);
    }

    public void BuildingActionDDNA(BuildingData _building, string _action, ProcessStatus _status, float _seconds, int _hardCoins, FENLAREXResourcesCollection[] _costs)
    {
        // The action string itself is the event name, so each building action gets its own event.
        this.Record(_action, "status", _status, "building", _building != null ? _building.originalPrefab : null,
            "level", _building != null ? _building.level : 0, "seconds", _seconds, "hardCoins", _hardCoins, "costs", Describe(_costs));
    }

    public void GladiatorActionDDNA(FighterData _fighter, string _action, ProcessStatus _status, double _seconds, Building _building, int _hardCoins, string _detail, FENLAREXResourcesCollection[] _costs)
    {
        // Seconds stay double here, unlike the building event, which narrows them to float.
        this.Record(_action, "status", _status, "fighter", FighterId(_fighter), "seconds", _seconds,
            "building", _building != null ? _building.GetOriginalPrefabName() : null, "hardCoins", _hardCoins, "detail", _detail, "costs", Describe(_costs));
    }

    public void GladiatorActionDDNA(FighterData _fighter, string _action, ProcessStatus _status, float _seconds, TrainingBuilding _building, int _hardCoins, string _detail, FENLAREXResourcesCollection[] _costs, SkillScriptableObject _skill)
    {
        // Logs the action first, then a separate skillChosen event when a skill is given.
        this.GladiatorActionDDNA(_fighter, _action, _status, (double)_seconds, _building, _hardCoins, _detail, _costs);
        if (_skill != null)
        {
            this.Record("skillChosen", "fighter", FighterId(_fighter), "skill", _skill.name);
        }
    }

    public void LevelUpGladiator_OLD(FighterData _fighter)
    {
        this.Record("gladiatorLevelUp", "fighter", FighterId(_fighter));
    }

    public void GladiatorEquip(FighterData _fighter, EquipableItemDefinition _item)
    {
        // A null item logs an empty item value.
        this.Record("gladiatorEquip", "fighter", FighterId(_fighter), "item", _item != null ? _item.itemKey : null);
    }

    public void GladiatorSell(FighterData _fighter, FENLAREXResourcesCollection[] _price)
    {
        this.Record("gladiatorSold", "fighter", FighterId(_fighter), "price", Describe(_price));
    }

    public void GladiatorStatueOpen(StatueSO _statue, FighterData _fighter)
    {
        // Statues, like skills, are logged by their asset name.
        this.Record("statueOpened", "statue", _statue != null ? _statue.name : null, "fighter", FighterId(_fighter));
    }

    public void ItemActioned(string _where, string _item, string _kind)
    {
        this.Record("itemActioned", "where", _where, "item", _item, "kind", _kind);
    }
    #endregion

    #region Combat
    public void MissionOpened(MatchSnapshot _snapshot)
    {
        this.Record("missionOpened", "scene", _snapshot != null ? _snapshot.scene : null);
    }

    public void CombatStarted(MatchSnapshot _snapshot, BaseMatch _match, CombatManager _combat)
    {
        // The count goes up before recording, so the first combat logs combats=1.
        this.AnalyticsData.numCombats++;
        this.Record("combatStarted", "scene", _snapshot != null ? _snapshot.scene : null, "match", _match != null ? _match.name : null, "combats", this.AnalyticsData.numCombats);
    }

    public void CombatEnd(CombatManager _combat, MatchResult _result)
    {
        // Either a null result or a null snapshot gives an empty scene value.
        this.Record("combatEnded", "scene", _result != null && _result.matchSnapshot != null ? _result.matchSnapshot.scene : null);
    }

    public void ReplayAbandonedEvent(MatchResult _result, int _seconds)
    {
        this.Record("replayAbandoned", "seconds", _seconds);
    }

    public void SkillUsed(FighterData _fighter, MatchSnapshot _snapshot, SkillScriptableObject _skill, CombatManager _combat, string _error)
    {
        this.Record("skillUsed", "fighter", FighterId(_fighter), "skill", _skill != null ? _skill.name : null, "error", _error);
    }

    /// <summary>
    /// The power-up is logged by its title key.
    /// </summary>
    public void PowerUpUsed(MatchSnapshot _snapshot, CombatPowerUpManager.PowerUpDefinition _powerUp, int _price, int _round)
    {
        this.Record("powerUpUsed", "powerUp", _powerUp != null ? _powerUp.titleKey : null, "price", _price, "round", _round);
    }

    public void KeysPurchased(CombatManager _combat, bool _withVideo, bool _withHardCoins, int _cards, bool _canBuyMore)
    {
        this.Record("keysPurchased", "video", _withVideo, "hardCoins", _withHardCoins, "cards", _cards, "canBuyMore", _canBuyMore);
    }

    public void MultiChestOpened(MatchSnapshot _snapshot)
    {
        this.Record("multiChestOpened", "scene", _snapshot != null ? _snapshot.scene : null);
    }

    public void MultiChestClosed(int _usedKeys, bool _videoWatched, List<RewardCollectionMonobehavior> _rewards, MatchSnapshot _snapshot, RewardsRegistry _registry)
    {
        // Only the number of rewards is logged, or 0 for a null list.
        this.Record("multiChestClosed", "keys", _usedKeys, "video", _videoWatched, "rewards", _rewards != null ? _rewards.Count : 0);
    }
    #endregion

    #region Shop and events
    public void TryingToBuyInApp(string _productId)
    {
        this.Record("inAppStarted", "product", _productId);
    }

    public void InAppReceived(string _productId)
    {
        // Marks a recent purchase and its product on AnalyticsData before logging the event.
        this.AnalyticsData.recentPurchase = true;
        this.AnalyticsData.LatestBoughtProductId = _productId;
        this.Record("inAppReceived", "product", _productId);
    }

    public void purchaseVerification(string _message)
    {
        this.Record("purchaseVerification", "message", _message);
    }

    public void ProductViewed(NorrizaShopItem _item)
    {
        this.Record("productViewed", "product", _item != null ? _item.inGameItemName : null);
    }

    public void EngageCustom(GameOfferProperties _offer)
    {
        this.Record("offerShown", "offer", _offer != null ? _offer.id : null);
    }

    public void EventSeasonChest(string _chest)
    {
        this.Record("seasonChest", "chest", _chest);
    }

    public void EventSeasonMerchant()
    {
        this.Record("seasonMerchant");
    }

    public void RouletteEvent(string _theme, int _tickets)
    {
        this.Record("roulette", "theme", _theme, "tickets", _tickets);
    }

    public void EndRoulette(int _round, string _result, int _retries)
    {
        this.Record("rouletteEnded", "round", _round, "result", _result, "retries", _retries);
    }
    #endregion

    #region Tutorials
    public void TutorialStartEvent(string _tutorial)
    {
        // Stores the start time for each tutorial, overwriting any earlier start of the same one.
        this.AnalyticsData.tutorialStepDate[_tutorial] = DateTime.UtcNow;
        this.Record("tutorialStarted", "tutorial", _tutorial);
    }

    public void TutorialStepEvent(string _tutorial, int _step, bool _skipped)
    {
        // Steps log their number and whether they were skipped; nothing checks that they arrive in
        // order.
        this.Record("tutorialStep", "tutorial", _tutorial, "step", _step, "skipped", _skipped);
    }

    public void TutorialEndEvent(string _tutorial, int _step)
    {
        this.Record("tutorialEnded", "tutorial", _tutorial, "step", _step);
    }
    #endregion

    /// <summary>
    /// Records an event: name, then parameter name/value pairs.
    /// </summary>
    private void Record(string _eventName, params object[] _parameters)
    {
        // Incremented first, so the first event logs #1.
        this.recordedEvents++;
        StringBuilder line = new StringBuilder();
        line.AppendFormat("[EventTracker] #{0} {1} (version {2})", this.recordedEvents, _eventName, this.gameVersion);
        // Reads the parameters in pairs, and a trailing name with no value is dropped: ("a", 1,
        // "b") logs only a=1.
        for (int i = 0; i + 1 < _parameters.Length; i += 2)
        {
            // Null values format as empty text, so a missing fighter logs "fighter=".
            line.AppendFormat(" {0}={1}", _parameters[i], _parameters[i + 1]);
        }
        Debug.Log(line.ToString());
    }

    private static string FighterId(FighterData _fighter)
    {
        return _fighter != null ? _fighter.id : null;
    }

    private static string Describe(FENLAREXResourcesCollection[] _resources)
    {
        StringBuilder text = new StringBuilder();
        foreach (FENLAREXResourcesCollection resource in Safe(_resources))
        {
            // A comma goes before every entry but the first, so two entries read
            // type:quantity,type:quantity, and no entries give empty text.
            text.AppendFormat("{0}{1}:{2}", text.Length > 0 ? "," : string.Empty, resource.type, resource.quantity);
        }
        return text.ToString();
    }

    private static FENLAREXResourcesCollection[] Safe(FENLAREXResourcesCollection[] _resources)
    {
        // Lets the loops treat a null array as empty instead of throwing.
        return _resources ?? new FENLAREXResourcesCollection[0];
    }
}
