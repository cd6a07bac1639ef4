/*
 * Wraps the GameSparks server's admin, ban, collection, maintenance and messaging events as
 * callback-style methods on the manager. Most methods first check the class's onlineActivated flag
 * and GS.Available; when either is false they call the callback at once with a neutral value or
 * one of the class's shared error responses, instead of sending anything. Otherwise they build a
 * typed LogEventRequest, set its attributes and send it, and the response lambda turns ScriptData
 * into plain values before invoking the callback. Incoming script messages all funnel into
 * RecievedOnlineMessage, which rebuilds an OnlineMessage and passes it to the delegates registered
 * through AddOnlineMessageCallback.
 */
using UnityEngine;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using System;
using GameSparks.Core;
using GameSparks.Api.Messages;
using System.Collections;
using System.Collections.Generic;
using GameSparks.RT;
using Newtonsoft.Json;

public partial class GameSparksManager : MonoBehaviour
{
	//**************************************************************************
	/// <summary> Get the UTC System Time from the Game Sparks server </summary>
	public void GetServerTime(Action<DateTime?> _onComplete)
	{
		// The callback gets null only here, when offline or unavailable; a sent request always
		// yields a non-null DateTime, so null tells the caller no server contact was attempted.
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_SERVER_TIME().Send((response) =>
				{
					// Local UTC time is the fallback handed back when the response has errors, so
					// callers cannot tell a failed request from a real server time.
					DateTime newDT = DateTime.UtcNow;

					if (!response.HasErrors)
					{
						// The server gives milliseconds since the Unix epoch; a missing key
						// becomes 0, which yields 1970-01-01 00:00 UTC rather than a failure.
						long timestampMS = response.ScriptData.GetLong("serverTime") ?? 0;

						newDT = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
						// Example: a serverTime of 86,400,000 ms becomes 1970-01-02 00:00 UTC.
						newDT = newDT.AddMilliseconds(timestampMS);
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(newDT);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(null);
			}
		}
	}

	//**************************************************************************
	/// <summary> Get forced update variables </summary>
	public void GetForceUpdate(Action<UpdateInfo, LogEventResponse> _OnComplete)
	{
		// Defaults are returned unchanged on an error response: no update required, no minimum
		// version, play allowed.
		UpdateInfo info = new UpdateInfo();
		info.isRequired = false;
		info.minimumVersion = string.Empty;
		info.playForbidden = false;

		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_FORCE_UPDATE().Send(response =>
				{
					if (response.HasErrors)
					{
						if (_OnComplete != null)
						{
							// On error the defaults are returned but not written to the save game,
							// so the cached updateInfo keeps its last good value.
							_OnComplete(info, response);
						}
					}
					else
					{
						if (response.ScriptData != null)
						{
							string androidversion = null;
							string androidneedsupdate = null;

							// Only the Android keys are read, whatever platform the game runs on;
							// each is null when the server omits it.
							androidversion = response.ScriptData.GetString("AndroidGameVersion");
							androidneedsupdate = response.ScriptData.GetString("AndroidForcedUpdate");

							if (androidversion != null)
							{
								info.minimumVersion = androidversion;
							}

							if (androidneedsupdate != null)
							{
								// Boolean.Parse accepts only "true" or "false" in any letter case
								// and throws FormatException for anything else, which would escape
								// this callback.
								info.isRequired = Boolean.Parse(androidneedsupdate);

								if (GameFSM.Instance != null)
								{
									// Play is forbidden only when the update is marked required
									// and the server version is greater than the running game
									// version; if GameFSM has no instance, playForbidden stays
									// false.
									info.playForbidden = GameFSM.Instance.IsVersionGreater(androidversion, GameFSM.Instance.gameVersion) && info.isRequired;
								}
							}
							// The result is cached in the save game only when ScriptData exists,
							// so the offline branch below can hand back the last known values.
							GameFSM.userSaveGame.updateInfo = info;
						}

						if (_OnComplete != null)
						{
							_OnComplete(info, response);
						}
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				// Offline, the cached save-game info is returned together with the shared error
				// response, so callers still get the last fetched update rules.
				_OnComplete(GameFSM.userSaveGame.updateInfo, logEventErrorResponse);
			}
		}
	}

	/// <summary>
	/// Builds a BanInfo from ban fields in server data; null data gives an unbanned result with
	/// start MinValue and zero remaining time. A ban with an undefined type or zero minutes is
	/// treated as permanent. Otherwise the player is banned while the end time (start plus minutes)
	/// is later than the server time from TimeManager. Example: a start 30 minutes ago with
	/// banMinutes 60 leaves the player banned, with about 31 minutes remaining because one extra
	/// minute is added to the end.
	/// </summary>
	public BanInfo ParseBanInfo(GSData _gsData)
	{
		int banMinutes = 0;
		string banReasonKey = string.Empty;
		string banTypeKey = string.Empty;
		double banDateMS = 0;
		DateTime banStart = DateTime.MinValue;
		DateTime banEnd = DateTime.MinValue;
		bool banned = false;
		TimeSpan banRemainingTime = TimeSpan.Zero;

		BanInfo banInfo = new BanInfo();

		if (_gsData != null)
		{
			// The minutes arrive as a float and are truncated toward zero by the cast, so 2.9
			// becomes 2.
			banMinutes = (int)(_gsData.GetFloat("banMinutes") ?? 0);
			banReasonKey = _gsData.GetString("banReasonKey") ?? string.Empty;
			banTypeKey = _gsData.GetString("banTypeKey") ?? string.Empty;
			// dateStart is milliseconds since the Unix epoch; a missing value gives a start of
			// 1970-01-01 UTC.
			banDateMS = _gsData.GetLong("dateStart") ?? 0;

			double d = Convert.ToDouble(banDateMS);
			DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			banStart = startTime.AddMilliseconds(d);
			banEnd = banStart.AddMinutes(banMinutes);

			banInfo.banMinutes = banMinutes;

			if (!string.IsNullOrEmpty(banTypeKey))
			{
				// Enum.Parse is case-sensitive by default and throws ArgumentException for a key
				// that is not a BanType name; an empty key leaves banType at its default value.
				banInfo.banType = (BanType)Enum.Parse(typeof(BanType), banTypeKey);
			}

			if (!string.IsNullOrEmpty(banReasonKey))
			{
				banInfo.banReason = (BanReason)Enum.Parse(typeof(BanReason), banReasonKey);
			}

			// The first two conditions make a ban permanent regardless of dates; only a typed,
			// timed ban is compared against server time.
			banned = banInfo.banType == BanType.BAN_TYPE_UNDEFINED || banMinutes == 0 || banEnd.ToUniversalTime() > TimeManager.Instance.GetServerTime();

			if (banned)
			{
				if (banInfo.banType == BanType.BAN_TYPE_UNDEFINED || banMinutes == 0)
				{
					// A permanent ban reports the span up to DateTime.MaxValue, so UI comparisons
					// against any real duration treat it as endless.
					banRemainingTime = DateTime.MaxValue - TimeManager.Instance.GetServerTime();
				}
				else
				{
					// The extra minute keeps the remaining time slightly above the real end.
					banRemainingTime = banEnd.AddMinutes(1) - TimeManager.Instance.GetServerTime();
				}
			}
		}

		// These assignments sit outside the null check so every return value has banned, start and
		// remaining time set, even for null input.
		banInfo.banned = banned;
		banInfo.banStart = banStart;
		banInfo.remainingTime = banRemainingTime;

		return banInfo;
	}

	//**************************************************************************
	/// <summary> 
	/// Read user's ban and contact info 
	/// </summary>
	public void GetUserBan(string _playerId, Action<BanInfo> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_USER_BAN()
				.Set_targetPlayerID(_playerId)
				.Send(response =>
					{
						if (response.HasErrors)
						{
						}

						// Parsing runs even when the response has errors; ParseBanInfo handles
						// missing ScriptData by returning an unbanned BanInfo when it is null.
						BanInfo banInfo = ParseBanInfo(response.ScriptData);

						if (_OnComplete != null)
						{
							_OnComplete.Invoke(banInfo);
						}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				// Offline, the callback gets null rather than an unbanned BanInfo, so callers must
				// check for null.
				_OnComplete.Invoke(null);
			}
		}
	}

	//**************************************************************************
	/// <summary> 
	/// Store user's ban and contact info
	/// </summary>
	public void SetUserBan(string _playerId, string _banReasonKey, string _banTypeKey, bool _banned, int _banMinutes, Action<LogEventResponse> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// The banned flag travels as 1 or 0 because the event attribute is numeric.
			new LogEventRequest_SET_USER_BAN()
					.Set_targetPlayerID(_playerId)
					.Set_banned(_banned ? 1 : 0)
					.Set_minutes(_banMinutes)
					.Set_banReasonKey(_banReasonKey)
					.Set_banTypeKey(_banTypeKey)
					.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if (_OnComplete != null)
					{
						_OnComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Get all the entries of a collection </summary>
	public void GetCollection<T>(string _collectionName, Action<LogEventResponse, T[]> _OnComplete) where T : CollectionEntry, new()
	{
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_COLLECTION()
				.Set_collectionName(_collectionName)
				.Send((_response) =>
				{
					// The array stays null on error, so callers get null rather than an empty
					// array.
					T[] collectionEntries = null;

					if (_response.HasErrors)
					{
						if (_OnComplete != null)
						{
							_OnComplete(_response, collectionEntries);
						}
					}
					else
					{
						// Each entry is parsed separately; entries that fail to parse appear as
						// null slots in the returned array.
						collectionEntries = GetCollectionsEntriesFromResponse<T>(_response);

						if (_OnComplete != null)
						{
							_OnComplete.Invoke(_response, collectionEntries);
						}
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse, null);
			}
		}
	}

	//**************************************************************************
	/// <summary> Retrieve a collection entry from a specific collection datastore. </summary>
	public void GetCollectionEntry<T>(string _collectionName, string _entryId, Action<LogEventResponse, T> _OnComplete) where T : CollectionEntry, new()
	{
		if (onlineActivated && GS.Available)
		{
			// An empty or null id is rejected locally with the shared error response, and no
			// request is sent.
			if (string.IsNullOrEmpty(_entryId))
			{
				if (_OnComplete != null)
				{
					_OnComplete.Invoke(logEventErrorResponse, null);
				}
				return;
			}

			new LogEventRequest_GET_COLLECTION_ENTRY()
				.Set_collectionName(_collectionName)
				.Set_entryId(_entryId)
				.Send((_response) =>
				{
					T collectionEntry = null;

					if (_response.HasErrors)
					{
						if (_OnComplete != null)
						{
							_OnComplete.Invoke(_response, collectionEntry);
						}
					}
					else
					{
						// A single entry is read from the "result" object; if the server has no
						// match, the parsed entry is null.
						GSData resultData = _response.ScriptData.GetGSData("result");

						collectionEntry = GetCollectionsEntryFromResponse<T>(resultData);

						if (_OnComplete != null)
						{
							_OnComplete.Invoke(_response, collectionEntry);
						}
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse, null);
			}
		}
	}

	//**************************************************************************
	/// <summary> Get the collection entry from the specified collection created by the sending player </summary>
	public void GetMyCollectionEntry(string collectionName, Action<Dictionary<string, object>, bool> callback)
	{
		if (onlineActivated && GS.Available)
		{
			LogEventRequest_GET_MY_COLLECTION_ENTRY logEvent = new LogEventRequest_GET_MY_COLLECTION_ENTRY();
			logEvent.Set_collectionName(collectionName);
			logEvent.Send((response) =>
			{
				Dictionary<string, object> entry = null;

				if (!response.HasErrors)
				{
					// The raw dictionary behind the result is returned as-is, without converting
					// to a CollectionEntry type.
					var _data = response.ScriptData.GetGSData("result");
					if (_data != null)
						entry = (Dictionary<string, object>)_data.BaseData;
				}

				// The bool reports request success only; success with no stored entry gives a null
				// dictionary and true.
				if (callback != null)
					callback(entry, (!response.HasErrors));
			});
		}
		else
		{
			if (callback != null)
				callback(null, false);
		}
	}

	//**************************************************************************
	/// <summary> Parse Game Sparks json data by names </summary>
	public T[] GetCollectionsEntriesFromResponse<T>(LogEventResponse _response) where T : CollectionEntry, new ()
	{
		// The returned array has one slot per item in the "result" list, in server order.
		T[] collectionEntries = null;
		List<GSData> gfcollection = _response.ScriptData.GetGSDataList("result");

		collectionEntries = new T[gfcollection.Count];

		for (int i = 0; i < gfcollection.Count; i++)
		{
			T collectionEntry = GetCollectionsEntryFromResponse<T>(gfcollection[i]);
			collectionEntries[i] = collectionEntry;
		}

		return collectionEntries;
	}

	//**************************************************************************
	/// <summary> get a GFCollectionEntry from a GF response </summary>
	public T GetCollectionsEntryFromResponse<T>(GSData _responseData) where T : CollectionEntry, new ()
	{
		// Expects a stored document shaped with an "_id" object holding "$oid" and a "body" object
		// holding the entry fields; anything else returns null.
		T collectionEntry = null;

		if (_responseData != null)
		{
			if (_responseData.ContainsKey("_id"))
			{
				GSData responseId = _responseData.GetGSData("_id");
				// The "$oid" string is the MongoDB ObjectId in extended JSON form, and it replaces
				// whatever id the body contains.
				string id = responseId.GetString("$oid");
				string json = _responseData.GetGSData("body").JSON;
				try
				{
					// TypeNameHandling.None means no type metadata in the JSON is used to pick the
					// concrete type; T alone decides it.
					T entry = FENLAREXSerializator<T>.Deserialize(json, TypeNameHandling.None);
					entry.id = id;
					collectionEntry = entry;
				}
				catch (Exception)
				{
				}
			}
		}
		return collectionEntry;
	}

	//**************************************************************************
	/// <summary> Store a collection entry on the specified collection </summary>
	public void SetCollectionEntry<T>(string _collectionName, string _json, string _entryId, Action<LogEventResponse> _OnComplete) where T : CollectionEntry, new ()
	{
		if (onlineActivated && GS.Available)
		{
			// The JSON is parsed into a dictionary so it can be sent as a GSData body; the cast
			// assumes the JSON is an object at its top level.
			IDictionary<string, object> bodyData = (IDictionary<string, object>)GSJson.From(_json);
			GSData body = new GSData(bodyData);

			if (_entryId == null)
			{
				// A null id is sent as an empty string rather than omitted.
				_entryId = string.Empty;
			}

			new LogEventRequest_SET_COLLECTION_ENTRY()
				.Set_collectionName(_collectionName)
				.Set_entryId(_entryId)
				.Set_body(body)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if (_OnComplete != null)
					{
						_OnComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Deletes one or all collection entries using the specified field as a filter. The sending player id can be used to filter by sender in the case of player collections </summary>
	public void DeleteFromCollection(string _collectionName, string _fieldName, string _fieldValue, string _magicWord, Action<LogEventResponse> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// All filter values, including the field name, value and the _magicWord argument, are
			// passed through unchanged.
			new LogEventRequest_DELETE_FROM_COLLECTION()
			.Set_collectionName(_collectionName)
			.Set_fieldName(_fieldName)
			.Set_fieldValue(_fieldValue)
			.Set_magicWord(_magicWord)
			.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if (_OnComplete != null)
					{
						_OnComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Third party device logger </summary>
	public void DeviceLog(string message, LogLevel level, Action<bool> callback)
	{
		// Unlike most methods here, this sends without checking onlineActivated or GS.Available,
		// so the callback depends on the send completing.
		LogEventRequest_DEVICE_LOG logEvent = new LogEventRequest_DEVICE_LOG();
		logEvent.Set_message(message);
		// The level is sent as the enum member name from ToString.
		logEvent.Set_level(level.ToString());
		logEvent.Send(response =>
		{
			if (response.HasErrors)
			{
			}

			if (callback != null)
				callback(!response.HasErrors);
		});
	}
	
	//**************************************************************************
	/// <summary> Get maintenance mode </summary>
	public void GetMaintenanceMode(string _targetPlayerId, Action<bool, LogEventResponse> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_MAINTENANCE_MODE()
				.Set_targetPlayerID(_targetPlayerId)
				.Send(response =>
					{
						bool maintenanceActivated = false;

						if (response.HasErrors)
						{
						}
						else
						{
							bool? isInmaintenance = response.ScriptData.GetBoolean("maintenance");
							// Maintenance counts as on only when the flag is present and true; a
							// missing flag or an error response means off.
							maintenanceActivated = isInmaintenance.HasValue && isInmaintenance.Value;
						}
						
						if (_OnComplete != null)
						{
							_OnComplete.Invoke(maintenanceActivated, response);
						}
					});
		}
		else
		{
			if (_OnComplete != null)
			{
				// Offline reports maintenance off, so a caller cannot tell this from a real "off"
				// except through the error response.
				_OnComplete.Invoke(false, logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Set maintenance mode </summary>
	public void SetMaintenanceMode(bool _maintenanceMode, bool _resetForceUpdate, string _userID, Action<LogEventResponse> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// Both booleans travel as 1 or 0 because the event attributes are numeric.
			new LogEventRequest_SET_MAINTENANCE_MODE()
					.Set_playerID(_userID)
					.Set_maintenanceActivated(_maintenanceMode ? 1 : 0)
					.Set_resetForce(_resetForceUpdate ? 1 : 0)
					.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if (_OnComplete != null)
					{
						_OnComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Set forced update </summary>
	public void SetForceUpdate(string _gameVersion, bool _forceUpdate, Action<LogEventResponse> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// bool.ToString yields "True" or "False", which Boolean.Parse in GetForceUpdate
			// accepts because it ignores letter case.
			new LogEventRequest_SET_FORCE_UPDATE()
				.Set_forcedUpdate(_forceUpdate.ToString())
				.Set_gameVersion(_gameVersion)
				.Send((response) =>
					{
						if (response.HasErrors)
						{
						}

						if (_OnComplete != null)
						{
							_OnComplete.Invoke(response);
						}
					});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Retrieve a user's userName by his ID </summary>
	public void RetrievePlayerUserName(string playerID, Action<string, LogEventResponse> _OnComplete)
	{
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_RETRIEVE_USER_NAME()
				.Set_playerID(playerID)
				.Send(response =>
					{
						// The name stays empty on error; on success it can be null if the server
						// omits the key.
						string userName = string.Empty;

						if (response.HasErrors)
						{
						}
						else
						{
							userName = response.ScriptData.GetString("userName");
						}

						if (_OnComplete != null)
						{
							_OnComplete.Invoke(userName, response);
						}
					});
		}
		else
		{
			if (_OnComplete != null)
			{
				_OnComplete.Invoke(string.Empty, logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Authenticate a user as admin (For support / maintenance tool) </summary>
	public void AuthenticateAsAdmin(string username, string password, System.Action<ServerTimedAuthenticationResponse> _OnAuthenticated)
	{
		if (onlineActivated && GS.Available)
		{
			// Extra script data travels with the login so the server can identify the device and
			// flag the session as admin.
			Dictionary<string, object> scriptData = new Dictionary<string, object>();

			if (GameFSM.Instance != null)
			{
				// GameFSM's device id is used when the game state exists, with Unity's SystemInfo
				// id as the fallback when it does not.
				scriptData.Add("deviceId", GameFSM.Instance.DeviceUniqueIdentifier);
			}
			else
			{
				scriptData.Add("deviceId", SystemInfo.deviceUniqueIdentifier);
			}

			scriptData.Add("deviceName", "Example Support");
			scriptData.Add("devicePlatform", Application.platform);
			// The admin flag is sent as the string "true", not a boolean.
			scriptData.Add("ghAdmin", "true");

			// The actual authentication and the invocation of _OnAuthenticated are left to
			// AuthenticateWithUsernamePassword.
			AuthenticateWithUsernamePassword(username, password, scriptData, _OnAuthenticated);
		}
		else
		{
			if (_OnAuthenticated != null)
			{
				_OnAuthenticated.Invoke(authenticateErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Replace all files matching the specified name and owned by the specified player with new files provided in the Script request </summary>
	public void ReplaceFiles(string sourcePlayerId, Action<LogEventResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_REPLACE_PLAYER_FILES()
				.Set_sourcePlayerId(sourcePlayerId)
				.Send(response =>
				{
					if (response.HasErrors)
					{
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Get last seen date from a ID </summary>
	public void GetLastSeen(string targetPlayerID, Action<DateTime, LogEventResponse> _onComplete)
	{
		// MinValue is returned whenever no time is read: on error responses and when offline.
		DateTime newDT = DateTime.MinValue;
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_LAST_SEEN()
				.Set_playerID(targetPlayerID)
				.Send(response =>
				{
					if (response.HasErrors)
					{
					}
					else
					{
						// lastSeen is epoch milliseconds read as a double, so fractional
						// milliseconds are kept; a missing value gives 1970-01-01 UTC.
						double lastSeenMS = response.ScriptData.GetDouble("lastSeen") ?? 0;
						newDT = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
						newDT = newDT.AddMilliseconds(lastSeenMS);
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(newDT, response);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(newDT, logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Get player creation date and time </summary>
	public void GetCreationDate(Action<DateTime, LogEventResponse> _onComplete)
	{
		DateTime newDT = DateTime.MinValue;
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_CREATION_DATE()
				.Send(response =>
				{
					if (response.HasErrors)
					{
					}
					else
					{
						// A missing creationDate becomes 0 and so maps to 1970-01-01 UTC.
						long ticks = response.ScriptData.GetLong("creationDate") ?? 0;

						double newTicks = 0;
						// The long is converted to a double through its decimal text; for a value
						// such as 1,500,000,000,000 this gives the same number, and a failed parse
						// leaves 0.
						double.TryParse(ticks.ToString(),out newTicks);

                        newDT = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
						// Example: 1,500,000,000,000 ms after the epoch is 2017-07-14 02:40 UTC.
						newDT = newDT.AddMilliseconds(newTicks);
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(newDT, response);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(newDT, logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Change a user's custom userName </summary>
	public void ChangeUserName(string targetPlayerId, string customUserName, Action<bool> callback)
	{
		// An empty or null name is replaced so the server never receives a blank name; this method
		// also skips the online checks.
		if (string.IsNullOrEmpty(customUserName))
			customUserName = "Unnamed";

		LogEventRequest_CHANGE_USER_NAME logEvent = new LogEventRequest_CHANGE_USER_NAME();
		logEvent.Set_targetPlayerId(targetPlayerId);
		logEvent.Set_customUserName(customUserName);
		logEvent.Send(response =>
		{
			if (response.HasErrors)
			{
			}

			if (callback != null)
				callback(!response.HasErrors);
		});
	}

	//**************************************************************************
	/// <summary> Send online message using custom targeting </summary>
	public void SendOnlineMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// Dispatch picks the delivery method from the message's target; any target value not
			// listed falls to the default and gets the shared error response.
			switch (_message.messageTarget)
			{
				case OnlineMessageTarget.TARGET_BROADCAST: DeliverBroadcastOnlineMessage(_message, _onComplete); break;
				// DeliverGroupOnlineMessage sends nothing and only returns the shared error
				// response.
				case OnlineMessageTarget.TARGET_GROUP: DeliverGroupOnlineMessage(_message, _onComplete); break;
				case OnlineMessageTarget.TARGET_INDIVIDUAL: DeliverDirectMessage(_message, _onComplete); break;
				case OnlineMessageTarget.TARGET_CUSTOM: DeliverBroadcastToCustomQuery(_message, _onComplete); break;
				default:
					{
						if (_onComplete != null)
						{
							_onComplete.Invoke(logEventErrorResponse);
						}
						break;
					}
			}
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Send online message using broadcast targeting </summary>
	public void DeliverBroadcastOnlineMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// The whole message is serialized and sent as text; RecievedOnlineMessage later
			// deserializes the same form from the "extra" field.
			string serializedMessage = FENLAREXSerializator<OnlineMessage>.Serialize(_message, null);
			long timeSeconds = 0;
			if (_message.isScheduled)
				timeSeconds = (long)(_message.deliveryDate.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;

			new LogEventRequest_BROADCAST_MESSAGE()
				.Set_messageText(serializedMessage)
				.Set_delaySeconds(timeSeconds)
				.Send(response =>
				{
					if (response.HasErrors)
					{
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Send online message using group targeting </summary>
	public void DeliverGroupOnlineMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
	{
		// No request is built here; the callback only ever gets the shared error response.
		if (_onComplete != null)
		{
			_onComplete.Invoke(logEventErrorResponse);
		}
	}

	//**************************************************************************
	/// <summary> Send online message using individual targeting </summary>
	public void DeliverDirectMessage(OnlineMessage _message, Action<LogEventResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// Serialization and delay follow DeliverBroadcastOnlineMessage, so scheduled direct
			// messages use the same truncated seconds.
			string serializedMessage = FENLAREXSerializator<OnlineMessage>.Serialize(_message, null);
			long timeSeconds = 0;
			if (_message.isScheduled)
				timeSeconds = (long)(_message.deliveryDate.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;

			new LogEventRequest_DELIVER_DIRECT_MESSAGE()
				.Set_messageText(serializedMessage)
				.Set_playerIDs(_message.targetPlayerIds)
				.Set_delaySeconds(timeSeconds)
				.Send(response =>
				{
					if (response.HasErrors)
					{
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				_onComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Send online message using custom filter targeting </summary>
	public void DeliverBroadcastToCustomQuery(OnlineMessage _message, Action<LogEventResponse> _onComplete)
	{

	}

	//**************************************************************************
	//**************************************************************************
	//**************************************************************************
	/// <summary> Dismiss an online message </summary>
	public void DismissMessage(OnlineMessage _message, Action<DismissMessageResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			new DismissMessageRequest()
				.SetMessageId(_message.id)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if (_onComplete != null)
					{
						_onComplete.Invoke(response);
					}
				});
		}
		else
		{
			if (_onComplete != null)
			{
				// Offline uses a separate error response, since this callback expects a
				// DismissMessageResponse.
				_onComplete.Invoke(dismissMessageErrorResponse);
			}
		}
	}

	//**************************************************************************
	/// <summary> Is called when we are banned </summary>
	public void RecievedBannedMessage(ScriptMessage_BANNED_MESSAGE gsMessage)
	{
		// Ban notices, push messages, polled messages and match-finished notices all funnel into
		// the same handler.
		RecievedOnlineMessage(gsMessage);
	}

	//**************************************************************************
	/// <summary> Is called when we recieve an online message using push notifications </summary>
	public void RecievedPushMessage(ScriptMessage_ONLINE_MESSAGE_PUSH gsMessage)
	{
		RecievedOnlineMessage(gsMessage);
	}

	//**************************************************************************
	/// <summary> Is called when we recieve an online message using polling check </summary>
	public void RecievedNoPushMessage(ScriptMessage_ONLINE_MESSAGE_NO_PUSH gsMessage)
	{
		RecievedOnlineMessage(gsMessage);
	}

	//**************************************************************************
	/// <summary> Is called when we find out a match is finished </summary>
	public void RecievedMatchFinishedMessage(ScriptMessage_MATCH_FINISHED gsMessage)
	{
		RecievedOnlineMessage(gsMessage);
	}

	//**************************************************************************
	/// <summary> Is called when we recieve an online message of any kind</summary>
	public void RecievedOnlineMessage(ScriptMessage gsMessage)
	{
		// The message is reparsed from its raw JSON because the payload sits under "data", with
		// the serialized OnlineMessage in its "extra" string.
		string json = gsMessage.JSONString;
		GSData outerData = new GSData((IDictionary<string, object>)GSJson.From(json));
		GSData scriptData = outerData.GetGSData("data");
		if (scriptData != null)
		{
			string extra = scriptData.GetString("extra");
			// Messages with no "extra" string are ignored, so they reach no callback.
			if (extra != null)
			{
				OnlineMessage message = null;
				// Deserialize de message to an OnlineMessage Object

				try
				{
					// A payload that fails to deserialize is dropped silently, since the exception
					// is swallowed and message stays null.
					message = FENLAREXSerializator<OnlineMessage>.Deserialize(extra, null);
				}
				catch (Exception)
				{
				}

				if (onlineMessageCallback != null && message != null)
				{
					// The server message id overrides any id inside the payload, so DismissMessage
					// can later target this exact message.
					message.id = gsMessage.MessageId;
					onlineMessageCallback(message);
				}
			}
		}
	}

	//**************************************************************************
	/// <summary> Add a callback to the GS system so it triggers when a new OnlineMessage arrives </summary>
	public void AddOnlineMessageCallback(Action<OnlineMessage> callback)
	{
		// Delegates combine as a multicast chain; adding the same delegate twice makes it run
		// twice per message.
		onlineMessageCallback += callback;
	}

	//**************************************************************************
	/// <summary> Remove an online message callback </summary>
	public void RemoveOnlineMessageCallback(Action<OnlineMessage> callback)
	{
		// Removing a delegate that was never added leaves the chain unchanged.
		onlineMessageCallback -= callback;
	}








	///////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////
	// IMPORTANT MESSAGES
	///////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////

	//**************************************************************************
	//**************************************************************************
	//**************************************************************************
	private class ImportantMessagesReceiver<T> where T : class
	{ 
		/// <summary>
		/// Holds the caller's callback so OnResponse can be passed to Send as a plain method.
		/// </summary>
		public Action<List<T>, bool> callback;
		public void OnResponse(LogEventResponse response)
		{
			if (response.HasErrors)
			{
			}

			// A fresh list is returned even on error, so callers get an empty list with false
			// rather than null.
			List<T> newList = new List<T>();
			if (!response.HasErrors)
			{
				var resultList = response.ScriptData.GetGSDataList("result");
				foreach (var item in resultList)
				{
					// Each result item wraps its payload under "message"; only that object is
					// parsed.
					string jsonMessage = item.GetGSData("message").JSON;

					Type myType = typeof(T);
					// Unity's JsonUtility fills only fields it can serialize, such as public
					// fields of a [Serializable] type, and ignores unknown keys.
					T mKPIProgress = (T)JsonUtility.FromJson(jsonMessage, myType);

					if (mKPIProgress != null)
					{
						newList.Add(mKPIProgress);
					}
				}
			}

			if (callback != null)
				callback(newList, !response.HasErrors);
		}
	}

	/// <summary>
	/// Fetches a page of important messages, entryCount items starting at offset, and delivers them
	/// parsed as T through an ImportantMessagesReceiver; it sends without the online checks used
	/// elsewhere.
	/// </summary>
	public void GetImportantMessages<T>(int entryCount, int offset, string messageType, bool includeConsumed, Action<List<T>, bool> callback) where T : class
	{
		ImportantMessagesReceiver<T> receiver = new ImportantMessagesReceiver<T>();
		receiver.callback = callback;

		// An empty or null type is sent as the literal text "null", which the request receives in
		// place of a missing value.
		if (string.IsNullOrEmpty(messageType)) messageType = "null";
		new LogEventRequest_GET_IMPORTANT_MESSAGES()
			.Set_entryCount(entryCount)
			.Set_offset(offset)
			.Set_type(messageType)
			.Set_includeConsumed(includeConsumed? 1 : 0)
			.Send(receiver.OnResponse); 
	}

	//**************************************************************************
	/// <summary> Marks a message with the specfied states </summary>
	public void SetImportantMessageState(string messageId, int seen, int consumed, int deleted, long timestamp, string messageType, Action<bool> callback)
	{
		// Empty id and type are replaced with the text "null" the same way as in
		// GetImportantMessages.
		if (string.IsNullOrEmpty(messageId)) messageId = "null";
		if (string.IsNullOrEmpty(messageType)) messageType = "null";

		// The seen, consumed and deleted states and the timestamp are sent unchanged, so callers
		// must pass the values the server expects.
		new LogEventRequest_SET_IMPORTANT_MESSAGE_STATE()
			.Set_messageId(messageId)
			.Set_seen(seen)
			.Set_consumed(consumed)
			.Set_deleted(deleted)
			.Set_timestamp(timestamp)
			.Set_type(messageType)
			.Send((response) =>
			{
				if (response.HasErrors)
				{
				}


				// The callback gets only a success flag; no response data is returned.
				if (callback != null)
					callback(!response.HasErrors);
			}); 
	}




}
