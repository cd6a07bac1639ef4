/*
 * Wraps server log-event requests for clan wars, leaderboards, snapshots, recovery data, data
 * versions and user messages. Each request method sends one request and, in the response handler,
 * parses any script data and reports success to an optional callback as the absence of response
 * errors, so results arrive later rather than on return. Incoming clan-war script messages are
 * decoded by their type field and passed to multicast delegates that callers attach and detach
 * through paired add/remove methods. Static helpers convert epoch milliseconds to DateTime values
 * and swap event or leaderboard keys while live data flags the player as quarantined.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

public partial class GameSparksManager : MonoBehaviour
{
    public delegate void Authenticated(string userId);

    public delegate void AvailableHandler(bool _available);

    public delegate void LoggedIn();

    public delegate void LoggedOut();

    /// <summary>
    /// Sends the skip-preview event for a team; the callback receives true only when the response
    /// carries no errors, and a null callback is allowed.
    /// </summary>
    public void ClanWarsSkipPreview(string teamId, Action<bool> callback)
    {
        var logEvent = new LogEventRequest_CLAN_WARS_SKIP_PREVIEW();
        logEvent.Set_teamId(teamId);

        logEvent.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
        
    }
    
    public void ClanWarsSkipWar(string teamId, Action<bool> callback)
    {
        var logEvent = new LogEventRequest_CLAN_WARS_SKIP_WAR();
        logEvent.Set_teamId(teamId);

        logEvent.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
        
    }
    
    
    /// <summary>
    /// Builds a generic LogEventRequest with a string event key and named attributes rather than a
    /// typed request class, so the key and attribute names must match the server event exactly.
    /// </summary>
    public void DebugSetFameAndPower(int fame, int playerPower, Action<bool> callback)
    {
        var logEvent = new LogEventRequest();
        logEvent.SetEventKey("DEBUG_SET_FAME_AND_POWER");
        logEvent.SetEventAttribute("fame", fame);
        logEvent.SetEventAttribute("playerPower", playerPower);

        logEvent.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }
    
    
    public void RecievedClanWarEvent(ScriptMessage_CLAN_WAR_EVENT gsMessage)
    {
        ClanWarEventType type;
        // A missing type field becomes -1 before the cast; any value not covered by the three
        // cases below falls through the switch and the message is dropped without notice.
        type = (ClanWarEventType) (gsMessage.Data.GetInt("type") ?? -1);
        switch (type) {
            case ClanWarEventType.ArenaStateChange:
                int arenaIndex = gsMessage.Data.GetInt("arenaIndex") ?? 0;
                // Heat values are read with GetInt and widened to float; note the callback below
                // takes score before the two heats, which differs from the read order.
                float heat1 = gsMessage.Data.GetInt("heat1") ?? 0;
                float heat2 = gsMessage.Data.GetInt("heat2") ?? 0;
                int score = gsMessage.Data.GetInt("score") ?? 0;
                if (arenaStateChangeCallback != null) arenaStateChangeCallback.Invoke(arenaIndex, score, heat1, heat2);

                break;

            case ClanWarEventType.ConfigurationChange:
                if (clanWarConfigChangeCallback != null) clanWarConfigChangeCallback.Invoke();
                break;

            case ClanWarEventType.Order:
                ClanWarDetails.WarOrder order = new ClanWarDetails.WarOrder
                {
                    playerId = gsMessage.Data.GetString("playerId"),
                    orderType = gsMessage.Data.GetInt("orderType") ?? 0,
                    targetIndex = gsMessage.Data.GetInt("targetIndex") ?? 0,
                    extraData = gsMessage.Data.GetString("extraData"),
                    time = EpochToDateTime(gsMessage.Data.GetLong("time") ?? 0L)
                };
                if (clanWarOrderCallback != null) clanWarOrderCallback.Invoke(order);

                break;
        }
    }

    /// <summary>
    /// Handlers are combined into a multicast delegate; removing the last one leaves the field
    /// null, which is why every invocation above checks for null first.
    /// </summary>
    public void AddArenaStateChangeCallback(Action<int, int, float, float> callback)
    {
        arenaStateChangeCallback += callback;
    }

    /// <summary>
    /// Removing a handler that was never added leaves the delegate unchanged.
    /// </summary>
    public void RemoveArenaStateChangeCallback(Action<int, int, float, float> callback)
    {
        arenaStateChangeCallback -= callback;
    }

    public void AddClanWarConfigChangeCallback(Action callback)
    {
        clanWarConfigChangeCallback += callback;
    }

    public void RemoveClanWarConfigChangeCallback(Action callback)
    {
        clanWarConfigChangeCallback -= callback;
    }

    public void AddClanWarOrderCallback(Action<ClanWarDetails.WarOrder> callback)
    {
        clanWarOrderCallback += callback;
    }

    public void RemoveClanWarOrderCallback(Action<ClanWarDetails.WarOrder> callback)
    {
        clanWarOrderCallback -= callback;
    }
    
    public void GetLastLeaderboard(string shortCode, string countryCode, Action<List<string>, bool> callback)
    {
        var logEvent = new LogEventRequest_GET_LAST_LEADERBOARD();
        logEvent.Set_shortCode(shortCode);
        // A null country code is normalised to an empty string so the attribute is always set.
        if (string.IsNullOrEmpty(countryCode))
        {
            countryCode = string.Empty;
        }

        logEvent.Set_countryCode(countryCode);

        logEvent.Send((response) =>
        {
            // The list is created before the error check, so the callback always gets a non-null
            // list, empty on failure.
            List<string> entryFiles = new List<string>();
            if (!response.HasErrors)
            {
                var scriptData = response.ScriptData;
                if (scriptData != null && scriptData.ContainsKey("entries"))
                {
                    List<GSData> entries = scriptData.GetGSDataList("entries");
                    if (entries != null)
                    {
                        int count = entries.Count;
                        for (int i = 0; i < count; i++)
                        {
                            // Each entry is passed on as its raw JSON text; parsing is left to the
                            // caller.
                            entryFiles.Add(entries[i].JSON);
                        }
                    }
                }
            }

            if (callback != null)
            {
                callback(entryFiles, !response.HasErrors);
            }

        });
    }
    
    public void SaveSnapshot(string base64, int level, int fame, int prestige, int power, int progress, int cityLevel, System.Action<bool> callback)
    {
        var logEvent = new LogEventRequest_SAVE_SNAPSHOT();
        logEvent.Set_gameData(base64);
        logEvent.Set_level(level);
        logEvent.Set_fame(fame);
        logEvent.Set_prestige(prestige);
        logEvent.Set_power(power);
        logEvent.Set_progress(progress);
        logEvent.Set_cityLevel(cityLevel);
        // Estimates decoded byte size because base64 packs 3 bytes into 4 characters: 4000
        // characters gives 3000. Padding is not subtracted, so the estimate can be up to 2 bytes
        // high.
        logEvent.Set_fileSize(Mathf.RoundToInt(base64.Length * 0.75f));

        logEvent.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }

        });
    }
    
    /// <summary>
    /// Unlike SaveSnapshot this targets another player and adds a timestamp, but sends no file size
    /// estimate.
    /// </summary>
    public void SendRecoverySnapshot(string targetPlayerId, string base64, int level, int fame, int prestige, int power, int progress, int cityLevel, System.Int64 timestamp, System.Action<bool> callback)
    {
        var logEvent = new LogEventRequest_SEND_RECOVERY_SNAPSHOT();
        logEvent.Set_targetPlayerId(targetPlayerId);
        logEvent.Set_gameData(base64);
        logEvent.Set_level(level);
        logEvent.Set_fame(fame);
        logEvent.Set_prestige(prestige);
        logEvent.Set_power(power);
        logEvent.Set_progress(progress);
        logEvent.Set_cityLevel(cityLevel);
        logEvent.Set_timestamp(timestamp);
        

        logEvent.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }

        });
    }

    public void GetRecoveryData(string targetPlayerId, int entryCount, int offset, System.Action<List<OnlineMessageRecoveryData>, bool> callback)
    {
        var logEvent = new LogEventRequest_GET_SNAPSHOTS_FOR_PLAYER();
        logEvent.Set_targetPlayerId(targetPlayerId);
        logEvent.Set_entryCount(entryCount);
        logEvent.Set_offset(offset);
        
        logEvent.Send((response) =>
        {
            List<OnlineMessageRecoveryData> entryDataList = new List<OnlineMessageRecoveryData>();
            
            if (!response.HasErrors)
            {
                var scriptData = response.ScriptData;

                if (scriptData != null && scriptData.ContainsKey("result"))
                {
                    List<GSData> entries = scriptData.GetGSDataList("result");
                    for (int e = 0; e < entries.Count; ++e)
                    {
                        GSData entry = entries[e];
                        if (entry != null)
                        {
                            OnlineMessageRecoveryData data = new OnlineMessageRecoveryData();
                            // The player id comes from the argument, not from the response entry.
                            data.PlayerID = targetPlayerId;
                            // Any missing numeric key defaults to 0.
                            data.l = entry.GetInt("level") ?? 0;
                            data.t = entry.GetLong("time") ?? 0;
                            data.f = entry.GetInt("fame") ?? 0;
                            data.a = entry.GetInt("prestige") ?? 0;
                            data.b = entry.GetInt("power") ?? 0;
                            data.c = entry.GetInt("progress") ?? 0;
                            data.e = entry.GetInt("cityLevel") ?? 0;
                            data.d = entry.GetString("gameData");

                            // Entries without game data are skipped, so the returned list can be
                            // shorter than entryCount.
                            if (!string.IsNullOrEmpty(data.d))
                            {
                                entryDataList.Add(data);
                            }
                        }
                    }
                }
            }

            if (callback != null)
            {
                callback(entryDataList, !response.HasErrors);
            }
        });
    }

    public void SetDataVersion(string dataType, int version, bool autoIncrement, System.Action<int, bool> callback)
    {
        var logEvent = new LogEventRequest_SET_DATA_VERSION();
        logEvent.Set_type(dataType);
        logEvent.Set_version(version);
        // The flag is sent as 1 or 0.
        logEvent.Set_autoIncrement(autoIncrement ? 1 : 0);
        
        logEvent.Send((response) =>
        {
            // On error the callback receives version 0 together with false, so callers should
            // check the flag before trusting the number.
            int serverVersion = 0;
            
            if (!response.HasErrors)
            {
                serverVersion = response.ScriptData.GetInt("version") ?? 0;
            }

            if (callback != null)
            {
                callback(serverVersion, !response.HasErrors);
            }
        });
    }
    
    /// <summary>
    /// Treats the argument as milliseconds since 1970-01-01; for example 86400000 gives 1970-01-02.
    /// The result has DateTimeKind.Unspecified.
    /// </summary>
    public static DateTime EpochToDateTime(long timeInEpoch)
    {
        DateTime time = new DateTime(1970, 1, 1);
        time = time.AddMilliseconds(timeInEpoch);
        return time;
    }
    
    public static TimeSpan MSToTimeSpan(int timeInMilliSeconds)
    {
        // Converts milliseconds to a TimeSpan; for example 90000 gives 1 minute 30 seconds.
        return new TimeSpan(0, 0, 0, 0, timeInMilliSeconds);
    }
    
    public static string GetQuarantineKeyIfRequired(string key)
    {
        // Keys pass through unchanged unless live data exists and its quarantine flag is set.
        if (GameFSM.liveData != null && GameFSM.liveData.quarantine)
        {
            switch (key)
            {
                case "UpdateLeagueScores":
                case "UpdateLeagueScoresLocal":
                    // League keys keep their name with a suffix, so "UpdateLeagueScores" becomes
                    // "UpdateLeagueScoresQuarantine"; the leaderboard keys below are replaced
                    // outright.
                    key += "Quarantine";
                    break;
				case "GENERAL_RANKING_LB":
					key = "QuarantineRanking";
					break;
				case "GENERAL_RANKING_LB_LOCAL":
					key = "QuarantineRankingLocal";
					break;
				case "MATCHMAKING_POWER_LB":
					key = "QuarantineMatchmaking";
					break;
            }
        }

        return key;
    }
    
    public void SendTestEvent(System.Action<bool> callback)
    {
        var logEvent = new LogEventRequest_TEST_EVENT();

        logEvent.Send((response) =>
        {
            if (callback != null)
            {
                callback(!response.HasErrors);
            }
        });
    }

	/// <summary>
	/// Each message type builds a different object and casts it with `as T`; when T is not
	/// compatible with that object the cast yields null and the message is skipped, so one call
	/// returns only the kinds that fit T.
	/// </summary>
	public void GetMessages<T>(System.Action<List<T>, bool> callback) where T : class
	{
		var logEvent = new LogEventRequest_GET_USER_MESSAGES();
		logEvent.Send((response) =>
		{
			var result = new List<T>();
			if (!response.HasErrors)
			{
				var scriptData = response.ScriptData;
				if (scriptData != null)
				{
					List<GSData> messages = scriptData.GetGSDataList("result");
					if (messages != null)
					{
						// The first recovery-data message is always kept; any later one is kept
						// only if it has already been consumed.
						bool hasRecovery = false;
						
						int count = messages.Count;
						for (int i = 0; i < count; i++)
						{
							GSData message = messages[i];
							if (message != null)
							{
								// The message id is read from the nested "_id" object under
								// "$oid".
								GSData idData = message.GetGSData("_id");
								string id = idData.GetString("$oid");

								string messageType = message.GetString("type");

								bool actionPerformed = message.GetBoolean("consumed") ?? false;
								bool seen = message.GetBoolean("seen") ?? false;

								GSData form = message.GetGSData("form");
								
								string formJSON = form.GetString("extra");

								// Any exception while building one message, such as a failed
								// deserialisation or a missing form, discards only that message
								// and the loop continues.
								try
								{
									T resultItem = null;
									switch (messageType)
									{
										case "OnlineMessage":
										{
											OnlineMessage msg = null;
										
											msg = FENLAREXSerializator<OnlineMessage>.Deserialize(formJSON, null);
	                                        msg.id = id;
	                                        msg.actionPerformed = actionPerformed;
	                                        msg.seen = seen;

											resultItem = msg as T;

											if (msg.messageType == OnlineMessageType.TYPE_RECOVERY_DATA)
											{
												if (hasRecovery)
												{
													if (!msg.actionPerformed)
													{
														resultItem = null;
													}
												}
												else
												{
													hasRecovery = true;
												}
											}

											break;
										}
										case "OrbDonation":
										{
											OrbDonation info = new OrbDonation();
											int amountInt = form.GetInt("orbsDonated") ?? 0;
											info.amount = amountInt;
											// When orbColor is missing or not a name in OrbColor
											// after upper-casing, the color field keeps its
											// default value.
											info.timestamp = form.GetLong("timestamp") ?? 0L;
											info.id = id;
											string orbColor = form.GetString("orbColor");
											if (!string.IsNullOrEmpty(orbColor))
											{
												orbColor = orbColor.ToUpper();
												if (Enum.IsDefined(typeof(OrbManager.OrbColor), orbColor))
												{
													info.orbColor = (OrbManager.OrbColor)Enum.Parse(typeof(OrbManager.OrbColor), orbColor);
												}
											}

											// Consumed donations are dropped.
											if (!actionPerformed)
											{
												resultItem = info as T;
											}
											break;
										}
										case "AdminChanges":
										{
											Dictionary<string, object> data = new Dictionary<string, object>();
											data.Add("id", id);
											// -1 marks a missing field; only fields with values of
											// 0 or more are added, so a negative server value is
											// left out as well.
											int gemAmount = form.GetInt("gems") ?? -1;
											int fame = form.GetInt("fame") ?? -1;
											int wood = form.GetInt("wood") ?? -1;
											int gold = form.GetInt("gold") ?? -1;
											int stone = form.GetInt("stone") ?? -1;
											int iron = form.GetInt("iron") ?? -1;
	                                        if (gemAmount >= 0)
											{
												data.Add("gems", gemAmount);
											}
	                                        
	                                        if (fame >= 0)
	                                        {
		                                        data.Add("fame", fame);
	                                        }
	                                        
	                                        if (wood >= 0)
	                                        {
		                                        data.Add("wood", wood);
	                                        }
	                                        
	                                        if (gold >= 0)
	                                        {
		                                        data.Add("gold", gold);
	                                        }
	                                        
	                                        if (stone >= 0)
	                                        {
		                                        data.Add("stone", stone);
	                                        }
	                                        
	                                        if (iron >= 0)
	                                        {
		                                        data.Add("iron", iron);
	                                        }

											// As with donations, admin changes that have already
											// been consumed are not returned.
											if (!actionPerformed)
											{
												resultItem = data as T;
											}
											break;
										}
									}

									if (resultItem != null)
									{
										result.Add(resultItem);
									}
								}
								catch (Exception)
								{
								}
							}
						}
					}
				}
			}

			if (callback != null)
			{
				callback(result, !response.HasErrors);
			}
		});
	}

	public void SendArenaAttackResult(string teamId, int points, int arenaIndex, int reward1, int reward2, int reward3, Action<int, DateTime, bool, bool> callback)
	{
				// Passes all arguments straight to the internal method.
				SendArenaAttackResult_Internal(teamId, points, arenaIndex, reward1, reward2, reward3, callback);
			
	}

	private void SendArenaAttackResult_Internal(string teamId, int points, int arenaIndex, int reward1, int reward2, int reward3, Action<int, DateTime, bool, bool> callback)
	{
		int score = 0;
		// These defaults reach the callback on any error: score 0, next attack at the current UTC
		// time, not clamped.
		DateTime nextAttack = DateTime.UtcNow;
		bool wasClamped = false;
		var logEvent = new LogEventRequest_CLAN_WARS_POST_ATTACK_RESULT();
		logEvent.Set_teamId(teamId);
		logEvent.Set_points(points);
		logEvent.Set_arenaIndex(arenaIndex);
		logEvent.Set_reward1(reward1);
		logEvent.Set_reward2(reward2);
		logEvent.Set_reward3(reward3);
		
		logEvent.Send((response) =>
		{
			if (!response.HasErrors)
			{
				var data = response.ScriptData;
				if (data != null)
				{
					// The arena score arrives as a float and is rounded with Mathf.RoundToInt,
					// which rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
					score = Mathf.RoundToInt(data.GetFloat("ArenaScore") ?? 0);
					// When script data is present but NextAttack is missing, the time becomes
					// 1970-01-01 rather than the current-time default.
					nextAttack = EpochToDateTime(data.GetLong("NextAttack") ?? 0L);
					// Only the presence of this key matters; its value is never read.
					if (data.ContainsKey("POINTS_CLAMPED"))
                    {
						wasClamped = true;
                    }

				}
			}

			if (callback != null)
			{
				callback(score, nextAttack, wasClamped, !response.HasErrors);
			}
		});
	}
}
