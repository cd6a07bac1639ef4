/*
 * Loads shop offers and keeps the state the purchase flow shares. Starter pack, special offer and
 * attribution gift each ask a DeltaDNA decision point through GetGameOfferPropertiesFromDeltaDna,
 * which turns the engagement response into GameOfferProperties via
 * GetGameOfferPropertiesFromDictionary. The Save methods then store them in GameFSM.gameData,
 * build the live GameOffer and raise OnOfferConfigure once it has initialized. Event offers come
 * instead from the online manager, one request per tier, and are gathered in TotalOffers. The
 * bought-offer id, consume id and content are held here between purchase steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

public class ShopOffersManager : MonoBehaviour
{
       #region Constants And Statics

       private const string SPECIAL_OFFER_DECISION_POINT = "OffersRequest";
       private const string STARTER_PACK_DECISION_POINT = "StarterPack";
       private const string PLAYER_TIER_DECISION_POINT = "TierRequest";
       private const string ATRIBUTTION_GIFT_DECISION_POINT = "Trophit";

       private const string SAVINGS_HARD_COINS = "SavingsHardCoins";
       private const string SAVINGS_HARD_COINS_PARAMETER = "enableSavingsFeature";

       private const int DEFAULT_TIER_NUMBER = 1;

       private static ShopOffersManager instance;

       #endregion

       #region Fields And Getters

       /// <summary>
       /// Rebuilt from scratch by GetAllEventsOffers, with at most one entry per offer id.
       /// </summary>
       public List<OnlineOfferDefinition> TotalOffers = new List<OnlineOfferDefinition>();

       public ChestRewardGenerator rewardGenerator;

       /// <summary>
       /// These objects are reused across downloads: the Save methods overwrite their properties
       /// rather than replacing them.
       /// </summary>
       public GameOffer currentStarterPack = new GameOffer();

       public GameOffer currentSpecialOffer = new GameOffer();

       /// <summary>
       /// Purchase state set and read only through the accessors below; nothing in this class
       /// clears it.
       /// </summary>
       private string bougthOfferId;
       private string bougthOfferConsumeCampaingId;
       private ChestReward.ChestRewardInfo bougthOfferContent = new ChestReward.ChestRewardInfo();

       #endregion

       #region Events

       public delegate void OfferConfigure();
       public event OfferConfigure OnOfferConfigure;

       /// <summary>
       /// Static, so listeners subscribe without an instance; raised once per GetAllEventsOffers
       /// call, when the last tier answers.
       /// </summary>
       public static event Action OnEventOfferLoaded;

       #endregion

       #region Getters

       /// <summary>
       /// Found with FindObjectOfType on first access and cached; OnDestroy clears the cache so the
       /// next access searches the scene again, and it returns null if no manager exists.
       /// </summary>
       public static ShopOffersManager Instance
       {
              get
              {
                     if (instance == null)
                     {
                            instance = FindObjectOfType<ShopOffersManager>();
                     }
                     return instance;
              }
       }
       #endregion

       private void OnDestroy()
       {
              instance = null;
       }

       #region Public Methods

       public void DownloadStarterPack(Action<bool> _callback)
       {
              // With fresh properties, they are saved unless the starter pack was already consumed
              // and the offer does not allow multiple purchases. With none, SaveStarterPack(null)
              // still runs while the pack is unconsumed, rebuilding the offer from what gameData
              // already holds. The callback reports only whether new properties arrived.
              GetGameOfferPropertiesFromDeltaDna(STARTER_PACK_DECISION_POINT, _gameOfferProperties =>
              {
                     if (_gameOfferProperties != null)
                     {
                            if (!GameFSM.gameData.isStarterPackConsumed || _gameOfferProperties.allowMultiplePurchases)
                                   SaveStarterPack(_gameOfferProperties);
                     }
                     else
                     {
                            if (!GameFSM.gameData.isStarterPackConsumed)
                                   SaveStarterPack(_gameOfferProperties);
                     }
                     if (_callback != null)
                            _callback(_gameOfferProperties != null);
              });
       }

       public void DownloadSpecialOffer(Action<bool> _callback)
       {
              GetGameOfferPropertiesFromDeltaDna(SPECIAL_OFFER_DECISION_POINT, _gameOfferProperties =>
              {
                     if (_gameOfferProperties != null)
                     {
                            // Consumption is tracked per campaign: an offer is skipped only if its
                            // consumeId is in the consumed list and it allows no repeat purchase.
                            if (!GameFSM.gameData.specialOffersCampaingsIdConsumed.Contains(_gameOfferProperties.consumeId) || _gameOfferProperties.allowMultiplePurchases)
                                   SaveSpecialOffer(_gameOfferProperties);
                     }
                     else
                     {
                            // Null properties always fall through to SaveSpecialOffer, which then
                            // shows a previously stored special offer if gameData still reports
                            // one.
                            SaveSpecialOffer(_gameOfferProperties);
                     }
                     if (_callback != null)
                            _callback(_gameOfferProperties != null);
              });
       }

       public void GetAllEventsOffers(Action<bool> _callback)
       {
              // The event offer of every tier of player is asked for; once all tiers have
              // answered, the offers are announced (the events calendar draws them).
              TotalOffers.Clear();
              // pending starts at the number of tier values and each reply decrements it, so the
              // announcement and callback fire once, on the last reply, whatever order the replies
              // come in.
              OnlineOfferDefinition.TierCategory[] tiers = (OnlineOfferDefinition.TierCategory[])Enum.GetValues(typeof(OnlineOfferDefinition.TierCategory));
              int pending = tiers.Length;
              bool success = true;
              foreach (OnlineOfferDefinition.TierCategory tier in tiers)
              {
                     FENLAREXOnlineManager.Instance.GetActiveEventOffer(tier, (GameSparks.Api.Responses.LogEventResponse _response, OnlineOfferDefinition _offer) =>
                     {
                            // success stays true only if no tier response had errors; an offer
                            // already present by id is not added twice.
                            success &= !_response.HasErrors;
                            if (_offer != null && !TotalOffers.Exists(o => o.id == _offer.id))
                                   TotalOffers.Add(_offer);
                            if (--pending == 0)
                            {
                                   if (OnEventOfferLoaded != null)
                                          OnEventOfferLoaded();
                                   if (_callback != null)
                                          _callback(success);
                            }
                     });
              }
       }

       public void DownloadAtributtionGift(Action<bool> _callback)
       {
              // The gift is requested only until it has been claimed once.
              if (!GameFSM.gameData.isClaimedAttributionGift)
              {
                     GetGameOfferPropertiesFromDeltaDna(ATRIBUTTION_GIFT_DECISION_POINT, _gameOfferProperties =>
                     {
                            if (_gameOfferProperties != null)
                            {
                                   SaveAtributiongift(_gameOfferProperties);
                            }
                            if (_callback != null)
                                   _callback(_gameOfferProperties != null);
                     });
              }
              else
              {
                     // An already claimed gift counts as success without contacting DeltaDNA.
                     if (_callback != null)
                            _callback(true);
              }
       }

       /// <summary>
       /// Contacts DeltaDNA to see if the hard coins savings is active
       /// </summary>
       public void GetSavingActivation(Action<bool> _callback)
       {
              DeltaDNA.Engagement savingsRequest = new DeltaDNA.Engagement(SAVINGS_HARD_COINS);
              DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RequestEngagement(savingsRequest, response =>
              {
                     object _params;
                     Dictionary<string, object> _paramsDict;

                     bool savingsEnbled = false;

                     // Savings stay off unless the response has a parameters entry holding
                     // enableSavingsFeature; its value is read as text with Boolean.Parse, so true
                     // or false in any letter case is accepted and any other text throws.
                     var result = response.TryGetValue("parameters", out _params);

                     if (result)
                     {
                            _paramsDict = (Dictionary<string, object>)_params;

                            if (_paramsDict.ContainsKey(SAVINGS_HARD_COINS_PARAMETER))
                            {
                                   savingsEnbled = Boolean.Parse(_paramsDict[SAVINGS_HARD_COINS_PARAMETER].ToString());
                            }
                     }

                     if (_callback != null)
                            _callback(savingsEnbled);
              });
       }

       public void SaveStarterPack(GameOfferProperties _gameOfferProperties)
       {
              // The flag is cleared first so ThereIsAStarterPack answers false from here until the
              // offer's Initialize callback sets it again.
              GameFSM.gameData.isStarterPackSet = false;

              if (_gameOfferProperties != null)
              {
                     GameFSM.gameData.SetStarterPackInfo(_gameOfferProperties);
              }

              // Whether new or previously stored, the pack is built only when gameData reports one
              // exists.
              if (GameFSM.gameData.ThereIsAStaterPack())
              {
                     currentStarterPack.properties = GameFSM.gameData.GetStarterPackProperties();
                     currentStarterPack.isStarterPack = true;
                     // The callback stores Initialize's success in the flag, then raises
                     // OnOfferConfigure and sends the tracking event whether that success was true
                     // or false.
                     currentStarterPack.Initialize(obj =>
                     {
                            GameFSM.gameData.isStarterPackSet = obj;
                            if (OnOfferConfigure != null)
                                   OnOfferConfigure();

                            EventTracker.Instance.EngageCustom(currentStarterPack.properties);
                     });
              }
       }

       public void SaveSpecialOffer(GameOfferProperties _gameOfferProperties)
       {
              // Same steps as SaveStarterPack, applied to the special offer and without the
              // starter-pack marker on the GameOffer.
              GameFSM.gameData.isSpecialOfferSet = false;

              if (_gameOfferProperties != null)
              {
                     GameFSM.gameData.SetSpecialOfferInfo(_gameOfferProperties);
              }

              if (GameFSM.gameData.ThereIsASpecialOffer())
              {
                     currentSpecialOffer.properties = GameFSM.gameData.GetSpecialOfferProperties();
                     currentSpecialOffer.Initialize(obj =>
                     {
                            GameFSM.gameData.isSpecialOfferSet = obj;
                            if (OnOfferConfigure != null)
                                   OnOfferConfigure();

                            EventTracker.Instance.EngageCustom(currentSpecialOffer.properties);
                     });
              }
       }

       public void SaveAtributiongift(GameOfferProperties _gameOfferProperties)
       {
              if (_gameOfferProperties != null)
              {
                     // A new GameOffer is made each time and not kept on the manager; only its
                     // first offer content becomes the reward.
                     GameOffer atributionGift = new GameOffer();
                     atributionGift.properties = _gameOfferProperties;
                     atributionGift.Initialize(_succes =>
                     {
                            // On failure nothing is stored and isClaimedAttributionGift stays
                            // false, so the next DownloadAtributtionGift asks again; on success
                            // that flag is what stops further requests.
                            if (_succes)
                            {
                                   RewardsRegistry reward = CreateReward(atributionGift.content.offer1, "Gift_Chest");
                                   reward.isAGift = true;
                                   GameFSM.gameData.isClaimedAttributionGift = true;
                                   GameFSM.gameData.StorePendingReward(reward);
                                   EventTracker.Instance.EngageCustom(_gameOfferProperties);
                            }
                     });
              }
       }

       /// <summary>
       /// Reads the flag the Save callback sets, so it is false while an offer is still
       /// initializing or after Initialize reported failure.
       /// </summary>
       public bool ThereIsAStarterPack()
       {
              return GameFSM.gameData.isStarterPackSet;
       }

       public GameOffer GetStarterPack()
       {
              return currentStarterPack;
       }

       public bool ThereIsASpecialOffer()
       {
              return GameFSM.gameData.isSpecialOfferSet;
       }

       public GameOffer GetSpecialOffer()
       {
              return currentSpecialOffer;
       }

       public void SetBoughtOfferId(string _offerId)
       {
              bougthOfferId = _offerId;
       }

       public string GetBoughtOfferId()
       {
              return bougthOfferId;
       }

       public void SetConsumeOfferId(string _offerConsumeId)
       {
              bougthOfferConsumeCampaingId = _offerConsumeId;
       }

       public string GetConsumeOfferId()
       {
              return bougthOfferConsumeCampaingId;
       }

       public void SetBoughtOfferContent(ChestReward.ChestRewardInfo _offer)
       {
              bougthOfferContent = _offer;
       }

       public ChestReward.ChestRewardInfo GetBoughtOfferContent()
       {
              return bougthOfferContent;
       }

       /// <summary>
       /// Reduces an engagement response to offer properties or null, calling _OnComplete exactly
       /// once on every branch. The result is null for a cached response, a missing parameters
       /// entry, an empty parameters dictionary, or a missing eventParams entry.
       /// </summary>
       public void GetGameOfferPropertiesFromDeltaDna(string _decisionPoint, Action<GameOfferProperties> _OnComplete)
       {
              DeltaDNA.Engagement engagement = new DeltaDNA.Engagement(_decisionPoint);
              DeltaDNA.Singleton<DeltaDNA.DDNA>.Instance.RequestEngagement(engagement, response =>
              {
                     GameOfferProperties offer = null;

                     object isCachedResponse;

                     bool _isCached = false;

                     // A missing isCachedResponse entry counts as not cached; cached responses are
                     // not parsed and yield null.
                     response.TryGetValue("isCachedResponse", out isCachedResponse);
                     if (isCachedResponse != null)
                     {
                            _isCached = (bool)isCachedResponse;
                     }

                     if (!_isCached)
                     {
                            var responseJSON = HSMiniJSON.Json.Serialize(response);

                            object _params;

                            Dictionary<string, string> dictionary = new Dictionary<string, string>();

                            Dictionary<string, object> returnedParams = new Dictionary<string, object>();

                            Dictionary<string, object> returnedEventParams = new Dictionary<string, object>();

                            bool boolean = response.TryGetValue("parameters", out _params);

                            if (boolean)
                            {
                                   returnedParams = (Dictionary<string, object>)_params;
                                   if (returnedParams != null)
                                   {
                                          foreach (KeyValuePair<string, object> param in returnedParams)
                                          {
                                                 // Values are flattened to strings for the dictionary
                                                 // parser; parameters and eventParams must not share
                                                 // a key, since Add throws on a duplicate.
                                                 dictionary.Add(param.Key, param.Value.ToString());
                                          }

                                          if (dictionary.Count > 0)
                                          {
                                                 object _eventParams;

                                                 var result = response.TryGetValue("eventParams", out _eventParams);
                                                 // Parameters alone are not enough: without an
                                                 // eventParams entry the result stays null.
                                                 if (result)
                                                 {
                                                        returnedEventParams = (Dictionary<string, object>)_eventParams;

                                                        foreach (KeyValuePair<string, object> param in returnedEventParams)
                                                        {
                                                               dictionary.Add(param.Key, param.Value.ToString());
                                                        }

                                                        if (returnedEventParams != null)
                                                        {
                                                               offer = GetGameOfferPropertiesFromDictionary(dictionary);
                                                        }
                                                 }

                                                 if (_OnComplete != null)
                                                        _OnComplete(offer);
                                          }
                                          else
                                          {
                                                 if (_OnComplete != null)
                                                        _OnComplete(offer);
                                          }
                                   }
                                   else
                                   {
                                          if (_OnComplete != null)
                                                 _OnComplete(offer);
                                   }
                            }
                            else
                            {
                                   if (_OnComplete != null)
                                          _OnComplete(offer);
                            }
                     }
                     else
                     {
                            if (_OnComplete != null)
                                   _OnComplete(offer);
                     }
              });
       }

       /// <summary>
       /// Each known key is optional, and a missing or unparseable one leaves its property at the
       /// default. Where two keys set the same property the later one wins: an expiry from
       /// responseEngagementName replaces one from offerInfoDuration.
       /// </summary>
       public GameOfferProperties GetGameOfferPropertiesFromDictionary(Dictionary<string, string> _offerParameters)
       {
              string param = null;
              GameOfferProperties response = new GameOfferProperties();

              var result = _offerParameters.TryGetValue("offerInfoId", out param);
              if (result)
              {
                     response.id = param;
              }

              result = _offerParameters.TryGetValue("offerInfoDuration", out param);
              if (result)
              {
                     // offerInfoDuration is days before d and hours between d and h, counted from
                     // server time. For 2d5h, d is at 1 and h at 3, so days = 2 and hours come
                     // from Substring(2, 1) = 5, giving now plus 2 days and 5 hours. 12h gives 12
                     // hours, and parts that fail TryParse count as 0.
                     int days = 0;
                     int hours = 0;
                     int indexOfD = 0;
                     int indexOfH = 0;
                     if (param.Contains("d"))
                     {
                            indexOfD = param.IndexOf('d');
                            int.TryParse(param.Substring(0, indexOfD), out days);
                     }

                     if (param.Contains("h"))
                     {
                            indexOfH = param.IndexOf('h');
                            var hoursStr = String.Empty;
                            // indexOfD stays 0 when there is no d, so hours are then read from the
                            // start of the string.
                            if (indexOfD > 0)
                            {
                                   hoursStr = param.Substring(indexOfD + 1, (indexOfH - indexOfD) - 1);
                            }
                            else
                            {
                                   hoursStr = param.Substring(0, indexOfH);
                            }

                            int.TryParse(hoursStr, out hours);
                     }

                     DateTime currentTime = TimeManager.Instance.GetServerTime();
                     currentTime = currentTime.AddDays(days);
                     currentTime = currentTime.AddHours(hours);
                     response.expireDate = currentTime;
              }

              result = _offerParameters.TryGetValue("offerInfoShowDuration", out param);
              if (result)
              {
                     bool parse = false;
                     // Boolean.TryParse ignores letter case, and an unparseable value leaves
                     // showDuration untouched.
                     var resultParse = Boolean.TryParse(param, out parse);
                     if (resultParse)
                     {
                            response.showDuration = parse;
                     }
              }

              result = _offerParameters.TryGetValue("offerInfoInApp1Id", out param);
              if (result)
              {
                     response.inApp1Id = param;
              }

              result = _offerParameters.TryGetValue("offerInfoInApp2Id", out param);
              if (result)
              {
                     response.inApp2Id = param;
              }

              result = _offerParameters.TryGetValue("offerInfoInApp3Id", out param);
              if (result)
              {
                     response.inApp3Id = param;
              }

              // Parsed the same way; this flag lets a consumed starter pack or special offer be
              // saved again.
              result = _offerParameters.TryGetValue("offerInfoAllowMultiplePurchases", out param);
              if (result)
              {
                     bool parse = false;
                     var resultParse = Boolean.TryParse(param, out parse);
                     if (resultParse)
                     {
                            response.allowMultiplePurchases = parse;
                     }
              }

              result = _offerParameters.TryGetValue("responseEngagementName", out param);
              if (result)
              {
                     DateTime expireDate = DateTime.MinValue;
                     // The whole engagement name becomes consumeId, which DownloadSpecialOffer
                     // compares with consumed campaigns. Text after the first # may carry an
                     // expiry as year-month-day, optionally followed by a space and
                     // hour:minute:second; with exactly two space-separated parts both are used,
                     // otherwise only the first part is read as a date.
                     response.consumeId = param;
                     string[] values = param.Split('#');
                     if (values.Length > 1)
                     {
                            string[] dates = values[1].Split(' ');
                            if (dates.Length == 2)
                            {
                                   string[] date = dates[0].Split('-');
                                   string[] hour = dates[1].Split(':');
                                   if (date.Length == 3 && hour.Length == 3)
                                   {
                                          // int.Parse throws on a non-numeric part, and the
                                          // DateTime constructor throws on an out-of-range value
                                          // such as month 13.
                                          expireDate = new System.DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]),
                                                 int.Parse(hour[0]), int.Parse(hour[1]), int.Parse(hour[2]));
                                          response.expireDate = expireDate;
                                   }
                            }
                            else
                            {
                                   string[] date = dates[0].Split('-');
                                   if (date.Length == 3)
                                   {
                                          expireDate = new System.DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]));
                                          response.expireDate = expireDate;
                                   }
                            }
                     }
              }

              return response;
       }

       public RewardsRegistry CreateReward(ChestReward.ChestRewardInfo _chestReward, string _chestModelPath)
       {
              RewardsRegistry response = new RewardsRegistry();

              // The reward is generated for the player's tweaked meta level from GameFSM, with the
              // chest model path passed on to the generator.
              int level = GameFSM.gameData.GetFightersTweakedMetalevel();
              response = rewardGenerator.GenerateReward(_chestReward, level, _chestModelPath, false, true);

              return response;
       }

       #endregion
}
