using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameSparks;
using GameSparks.Api;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using System;
using Newtonsoft.Json;

public partial class GameSparksManager : MonoBehaviour
{
    #region Season Logic

    /// <summary>
    /// Applies a server-reported season rollover to local live data, using the ScriptData of a
    /// season log-event response.
    /// </summary>
    private void ProcessSeasonResponse(LogEventResponse response)
	{
        GSData customData = response.ScriptData;

		// Responses without SEASON_ENDED leave local state untouched, so this is safe to call on
		// any season response.
		if(customData != null && customData.ContainsKey("SEASON_ENDED"))
		{
            // Falls back to -1 when the key exists but its value is not a readable int.
            int season_ended = customData.GetInt("SEASON_ENDED") ?? -1;
            // The end date arrives as an epoch value. A missing value is passed as 0.
            DateTime seasonEndDate = GameSparksManager.EpochToDateTime(customData.GetLong("SEASON_END_DATE") ?? 0);

			UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();
			// The user info decides whether the rollover applies to the current league event. Only
			// when it returns true are the season index and end date overwritten.
			if (userInfo.CheckSeasonChangeOperations(MatchsFactory.Instance.leagueEvent, season_ended))
			{
				GameFSM.liveData.seasonIndex = season_ended;
				GameFSM.liveData.seasonEnd   = seasonEndDate;
				// Persists immediately so the new season index survives a restart. Nothing is
				// saved when no change was accepted.
				SaveGameManager.Instance.SaveGame();
			}
		}

	}

	#endregion

	#region Match Result Logic

	/// <summary>
	/// Asks for new match results
	/// </summary>
	/// <param name="bWantToDeleteResults">Tell gamesparks to delete the results after retrieve them from the cloud</param>
	public void RetrieveMatchResults(bool bWantToDeleteResults, Action<LogEventResponse, List<MatchResultSummary>> _onComplete)
	{
		// Offline or GameSparks unavailable skips the request. The callback still fires below with
		// the shared error response.
		if (onlineActivated && GS.Available)
		{
			// The server flag is sent as an integer, 1 to delete the results after reading and 0
			// to keep them.
			new LogEventRequest_RETRIEVE_MATCH_RESULTS()
				.Set_deleteResults(bWantToDeleteResults ? 1 : 0)
				.Send((response) =>
				{
					if (response.HasErrors)
                    {
                        
                    }

                    // The callback always receives the raw response, so callers must check
                    // HasErrors themselves. A list is built only when ScriptData is present.
                    if (_onComplete != null && response.ScriptData != null)
                    {
                        var list = new List<MatchResultSummary>();
                        var retrieveMatchResults = response.ScriptData.GetGSDataList("matchResults");
                        foreach (var retrieveMatchResult in retrieveMatchResults)
                        {
                            // Each GSData entry under matchResults becomes one summary, in the
                            // order the server listed them.
                            list.Add(MatchResultSummary.CreateInstance(retrieveMatchResult));
                        }
                        _onComplete.Invoke(response, list);
                    }
                    else if (_onComplete != null)
                    {
                        // Without ScriptData the list argument is null rather than empty, so
                        // callers must handle null.
                        _onComplete.Invoke(response, null);
                    }
                });
		}
		else
		{
			if (_onComplete != null)
			{
				// The offline path also passes a null list.
				_onComplete.Invoke(logEventErrorResponse, null);
			}
		}
	}

	#endregion

	#region Ongoing Matches

	/// <summary>
	/// Sends the ongoing match
	/// </summary>
	public void SaveOngoingMatch(string attackerId, string defenderId, string matchSnapshotUploadId, Action<LogEventResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// Registers a match between the two player ids. The snapshot itself is uploaded
			// separately, and only its upload id is stored with the match here.
			new LogEventRequest_SAVE_ONGOING_MATCH()
				.Set_attackerId(attackerId)
				.Set_defenderId(defenderId)
				.Set_matchSnapshotUploadId(matchSnapshotUploadId)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if(_onComplete != null)
					{
						// Errors are not filtered. The caller gets the response as-is and decides
						// from HasErrors.
						_onComplete.Invoke(response);
					}
				});
		}
		else
		{
			if(_onComplete != null)
			{
				_onComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	/// <summary>
	/// Retrieves the ongoing matches
	/// </summary>
	/// <param name="_bWantToDeleteResults">Tell gamesparks to delete the results after retrieve them from the cloud</param>
	public void RetrieveOngoingMatches(bool _bWantToDeleteResults, ConversionMode _conversionMode, Action<LogEventResponse, List<OngoingMatch>> _onComplete)
	{
		// Created before any branch, so every path hands the callback a non-null list, possibly
		// empty.
		List<OngoingMatch> ongoingMatchesList = new List<OngoingMatch>();

		if (onlineActivated && GS.Available)
		{
			// Unlike RetrieveMatchResults, this flag is sent as the bool's string form, "True" or
			// "False".
			new LogEventRequest_RETRIEVE_ONGOING_MATCHES()
				.Set_wantToDeleteResults(_bWantToDeleteResults.ToString())
				.Send((response) =>
				{
					if (response.HasErrors)
					{
						// On a server error the callback gets the error response and the
						// still-empty list.
						if (_onComplete != null)
						{
							_onComplete.Invoke(response, ongoingMatchesList);
						}
					}

                    else
                    {
						if (_onComplete != null)
						{
                            // Every entry describes one ongoing match whose snapshot must be
                            // downloaded before the match is returned.
                            List<GSData> ongoingMatches =  response.ScriptData.GetGSDataList("ongoingMatches");
                            // These two locals are captured by every download callback in the
                            // loop. That gives all the downloads one shared counter and one shared
                            // failure flag.
                            int finishedDownloads = 0;
                            bool downloadFailed = false;

							for (int i = 0; i < ongoingMatches.Count; i++)
                            {
                                GSData currentScriptData = ongoingMatches[i];
    							// The instance is declared inside the loop body, so each download
    							// callback captures its own match, not the last one.
    							OngoingMatch currentOngoing = OngoingMatch.CreateInstance(currentScriptData);

								// The snapshot is fetched by the match's upload id and converted
								// using the caller's conversion mode.
								FENLAREXOnlineManager.Instance.DownloadFile<MatchSnapshot>(currentOngoing.matchSnapshotUploadId, 
                                    (_downloadResponse, _matchSnapshot) =>
									{
										finishedDownloads++;
										if (_downloadResponse.HasErrors)
										{
											// A failed download marks the whole batch as failed,
											// and that match is left out of the list.
											downloadFailed = true;
										}
										else
										{
															currentOngoing.matchSnapshot = _matchSnapshot;
											// Matches enter the list in the order their downloads
											// finish, which may differ from the server's order.
											ongoingMatchesList.Add(currentOngoing);
										}
										// Completion is counted rather than tied to the loop
										// index because the downloads finish asynchronously.
										// With 3 matches, the callback fires once the third
										// download finishes, whichever one that is.
										if (finishedDownloads == ongoingMatches.Count)
										{
											// With 3 matches where one download fails, this fires
											// once after the third callback. It passes
											// logEventErrorResponse together with a list of the 2
											// matches that succeeded.
											_onComplete.Invoke(downloadFailed ? logEventErrorResponse : response, ongoingMatchesList);
										}
                                    }, 
                                    _conversionMode);
                            }

                            // With no matches, no download callback would ever run, so completion
                            // is reported here directly.
                            if (ongoingMatches.Count == 0)
							{
								_onComplete.Invoke(response, ongoingMatchesList);
								
							}
						}
					}

				});
		}
		else
		{
			if (_onComplete != null)
			{
				// Offline callers receive the error response with the empty list.
				_onComplete.Invoke(logEventErrorResponse, ongoingMatchesList);
			}
		}
	}


	/// <summary>
	/// Updates the ongoing match with the new combat data
	/// </summary>
	/// <param name="_ongoingMatchId">Ongoing match id</param>
	/// <param name="_combatSimulatorData">Combat simulation data</param>
	public void UpdateCombatSimulationData(string _ongoingMatchId, CombatSimulator.CombatSimulatorData _combatSimulatorData, Action<LogEventResponse> _onComplete)
	{
		if (onlineActivated && GS.Available)
		{
			// The simulation data is serialized to a JSON string first, because the request
			// carries it as a single text field.
			string dataJSON = FENLAREXSerializator< CombatSimulator.CombatSimulatorData >.Serialize(_combatSimulatorData, null);
			new LogEventRequest_UPDATE_ONGOING_MATCH_SIMULATION_DATA()
				.Set_ongoingMatchId(_ongoingMatchId)
				.Set_combatSimulationDataJson(dataJSON)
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
			if(_onComplete != null)
			{
				_onComplete.Invoke(logEventErrorResponse);
			}
		}
	}

	#endregion

	#region Leaderboard Data
	/// <summary>
	/// Posts to leader board.
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="cityName">City name.</param>
	/// <param name="_OnLogEventResponse">_On log event response.</param>
	public void PostToLeaderBoard(long score, string cityName, Action<LogEventResponse> _OnLogEventResponse)
	{
		if (onlineActivated && GS.Available)
		{
			// Submits the score together with the city name in one log event. The response is
			// forwarded whether or not it has errors.
			new LogEventRequest_POST_SCORE()
				.Set_CITY_NAME(cityName)
				.Set_SCORE(score)
				.Send((response) =>
				{
					if (response.HasErrors)
					{
					}

					if (_OnLogEventResponse != null)
					{
						_OnLogEventResponse.Invoke(response);
					}
				});
		}
		else
		{
			if (_OnLogEventResponse != null)
			{
				_OnLogEventResponse.Invoke(logEventErrorResponse);
			}
		}
	}
	#endregion

	#region Binary File Upload Logic

	/// <summary>
	/// Generic Binary File Uploader
	/// </summary>
	/// <param name="filename">File name.</param>
	/// <param name="fileData">File bytes.</param>
	/// <param name="_OnUploadComplete">_On upload complete.</param>
	public void UploadBinaryFileRequest(string filename, byte[] fileData, Action<UploadCompleteMessage> _OnUploadComplete, string playerID = null, bool updateUserInfo = false)
	{
		// Every binary upload is labeled application/octet-stream. The shared uploader does the
		// rest.
		UploadFileTypeRequest(filename, "application/octet-stream", fileData, _OnUploadComplete,playerID,updateUserInfo);
	}

#endregion

#region File Upload Logic

    /// <summary>
    /// This shared method is used to upload any file type
    /// </summary>
    protected void UploadFileTypeRequest(string filename, string fileType, byte[] fileData,  Action<UploadCompleteMessage> _OnUploadComplete, string playerID, bool updateUserInfo)
    {
        // Completion is reported in two ways. Success arrives through the static
        // UploadCompleteMessage listener, while URL or transfer failures call the callback with
        // uploadCompleteErrorMessage.
        if ( onlineActivated && GS.Available)
        {
            // Stays null when the caller passed no callback, so the later removals of wrapper
            // remove nothing.
            Action<UploadCompleteMessage> wrapper = null;
            if (_OnUploadComplete != null)
            {
                // Runs when GameSparks pushes an upload-complete message. It inspects the server's
                // script data before handing the message on.
                wrapper = (_uploadCompleteMessage) =>
                {
                    GSData scriptData = _uploadCompleteMessage.ScriptData;
                    if (scriptData != null)
                    {
                        // The quarantine flag only counts when present and readable as a boolean.
                        if (scriptData.ContainsKey("quarantine"))
                        {
                            bool? quarantine = scriptData.GetBoolean("quarantine");
                            if (quarantine.HasValue)
                            {
                                if (quarantine.Value)
                                {
                                    if (GameFSM.liveData != null)
                                    {
                                        // This path only sets quarantine to true. A false value
                                        // leaves the existing flag unchanged.
                                        GameFSM.liveData.quarantine = true;
                                    }
                                }
                            }
                        }
                    }

                    // The handler removes itself before calling the caller, so a single
                    // registration runs at most once.
                    GameSparks.Api.Messages.UploadCompleteMessage.Listener -= wrapper;
                    _OnUploadComplete(_uploadCompleteMessage);
                };

                GameSparks.Api.Messages.UploadCompleteMessage.Listener -= wrapper;
                // Registered before the URL request is sent, so the completion message cannot
                // arrive before a handler is listening.
                GameSparks.Api.Messages.UploadCompleteMessage.Listener += wrapper;
            }


            // The filename travels in script data, separate from the upload data that the server
            // attaches to the upload.
            Dictionary<string, object> scriptData = new Dictionary<string, object>();
            scriptData["Filename"] = filename;

            var uploadData = new GSRequestData();
            // targetId is added even when playerID is null.
            uploadData.AddString("targetId", playerID);

            // When requested, a snapshot of the player's profile is attached so it is stored
            // alongside the uploaded file.
            if (updateUserInfo)
            {
                UserInfo userInfo = GameFSM.userSaveGame.GetUserInfo();

                //Multiplayer Events
                IDictionary<string, object> multiplayerEventMap = new Dictionary<string, object>();
                var multiplayerEvents = userInfo.GetMultiplayerEvents();
                foreach (var multiplayerEvent in multiplayerEvents)
                {
                    // Each multiplayer event is stored as a JSON string under its own key.
                    // DownloadUserInfo reverses this by casting each value to string and calling
                    // FromJSON.
                    multiplayerEventMap.Add(multiplayerEvent.Key, UserInfo.MultiplayerEvent.ToJSON(multiplayerEvent.Value));
                }
                var cMultiplayerEvents = new GSData(multiplayerEventMap);

                //Custom User Name
                var customUserName = userInfo.GetUserName();

                //Player Power
                var playerPower = userInfo.GetPlayerPower(false);

                //Xp
                var xp = userInfo.GetXp(false);

                //Level
                var level = userInfo.GetLevel(false);

                //Fame
                var fame = userInfo.GetFame(false);

                //Prestige
                var prestige = userInfo.GetPrestige(false);

                //Nationality
                var nationality = userInfo.nationality;

                //Device Name
                var deviceName = userInfo.IsUnderMaintenance() ? "Studio Support" : userInfo.GetDeviceName();

                //Game Version
                var gameVersion = userInfo.gameVersion;

                //Compatibility Version
                var compatibilityVersion = userInfo.GetCompatibilityVersion();

                //Gladiators Name
                var gladiatorsName = GameFSM.gameData.GetFightersName();

                //IconId
                var iconIndex = 0;

                //Premium Currency
                var premiumCurrency = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.HARD_COIN, true);

                //Wood
                var wood = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.WOOD, true);

                //Gold
                var gold = FENLAREXResourcesManager.Instance.GetResource(ResourceTypes.GOLD, true);

                //SEASON
                var seasonIndex = userInfo.multiplayerAttackSeasonIndex;

                //Division
                var division = userInfo.GetDivision(false);

                // Most keys match the names DownloadUserInfo reads back from the stored player
                // record, such as customUserName, XP, level, fame, prestige and division.
                IDictionary<string, object> dataDictionary = new Dictionary<string, object>();
                dataDictionary.Add("customUserName", customUserName);
                dataDictionary.Add("playerPower", playerPower);
                dataDictionary.Add("XP", xp);
                dataDictionary.Add("level", level);
                dataDictionary.Add("fame", fame);
                dataDictionary.Add("prestige", prestige);
                dataDictionary.Add("_a", fame);
                dataDictionary.Add("nationality", nationality);
                dataDictionary.Add("multiplayerEvents", cMultiplayerEvents);
                dataDictionary.Add("division", division);
                dataDictionary.Add("deviceName", deviceName);
                dataDictionary.Add("gameVersion", gameVersion);
                dataDictionary.Add("compatibilityVersion", compatibilityVersion);
                dataDictionary.Add("gladiatorsName", gladiatorsName);
                dataDictionary.Add("iconIndex", iconIndex);
                dataDictionary.Add("gems", premiumCurrency);
                dataDictionary.Add("wood", wood);
                dataDictionary.Add("gold", gold);
                dataDictionary.Add("seasonIndex", seasonIndex);

                var userInfoData = new GSData(dataDictionary);
                uploadData.Add("userInfo", userInfoData);

                // Milliseconds since the Unix epoch. For example, 1.5 seconds after midnight on 1
                // January 1970 UTC gives 1500. DownloadUserInfo turns the stored time back into a
                // UTC date the same way.
                DateTime loginDate = new DateTime(1970, 1, 1);
                TimeSpan javaTimeStamp = DateTime.UtcNow - loginDate;
                long timestampMilliseconds = (long)javaTimeStamp.TotalMilliseconds;
       
                uploadData.Add("time", timestampMilliseconds);
            }


            // Step one asks GameSparks for an upload URL. Step two, in the coroutine, posts the
            // bytes to that URL.
            new GetUploadUrlRequest().SetScriptData(new GSRequestData(scriptData)).SetUploadData(uploadData).Send((response) =>
            {
                if (response.HasErrors)
                {
                    // The listener is removed so it cannot fire later for this failed upload, and
                    // the caller gets the error message instead.
                    GameSparks.Api.Messages.UploadCompleteMessage.Listener -= wrapper;
                    if (_OnUploadComplete != null)
                    {
                        _OnUploadComplete(uploadCompleteErrorMessage);
                    }
                }
                else
                {
                    // The coroutine is given only a failure action. A successful POST is reported
                    // solely through the upload-complete listener.
                    StartCoroutine(DoUploadTextFile(fileData, fileType, response.Url, filename, () =>
                    {
                        GameSparks.Api.Messages.UploadCompleteMessage.Listener -= wrapper;
                        if (_OnUploadComplete != null)
                        {
                            _OnUploadComplete(uploadCompleteErrorMessage);
                        }
                    }));
                }
            });
        }
        else
            if (_OnUploadComplete != null)
        {
            // Offline uploads fail immediately with the shared error message, and no listener is
            // registered.
            _OnUploadComplete(uploadCompleteErrorMessage);
        }
    }

    /// <summary>
    /// Deletes a file from the cloud
    /// </summary>
    public void DeleteFile(string _uploadId, Action<LogEventResponse> _onComplete)
    {
        if (onlineActivated && GS.Available)
        {
            // An empty or null id fails locally, without a server round trip.
            if (!string.IsNullOrEmpty(_uploadId))
            {
                new LogEventRequest_DELETE_UPLOAD().Set_uploadId(_uploadId).Send((response) =>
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
        else
        {
            if (_onComplete != null)
            {
                _onComplete.Invoke(logEventErrorResponse);
            }
        }
    }

    /// <summary>
    /// Convenience overload for callers that do not need to hear about transfer failures.
    /// </summary>
    protected IEnumerator DoUploadTextFile(byte[] fileData, string fileType, string uploadUrl, string filename)
    {
        return DoUploadTextFile(fileData, fileType, uploadUrl, filename, null);
    }

    /// <summary>
    /// Posts the bytes as a multipart form to the upload URL that GameSparks returned.
    /// </summary>
    private IEnumerator DoUploadTextFile(byte[] fileData, string fileType, string uploadUrl, string filename, Action _onFailed)
    {
        WWWForm form = new WWWForm();
        form.AddField("somefield", "somedata");
        // The file goes in a form field named "file", together with its filename and MIME type.
        form.AddBinaryData("file", fileData, filename, fileType);

        WWW w = new WWW(uploadUrl, form);
        // Suspends the coroutine until the HTTP request completes.
        yield return w;

        // Only a transfer error invokes _onFailed. Nothing is called here on success.
        if (w.error != null)
        {
            if (_onFailed != null)
            {
                _onFailed();
            }
        }

    }

    #endregion

    #region File Download Logic

    /// <summary>
    /// Requests a url to download a uploaded file
    /// </summary>
    public void DownloadFileRequest(string uploadId, Action<GetUploadedResponse, byte[]> _OnFinishedDownload, bool unzipStream = true)
    {
        // Fetches a download URL for the upload id, then downloads the bytes in a coroutine. The
        // callback gets the response and the bytes, or null bytes on failure.
        if (onlineActivated && GS.Available)
        {
            new GetUploadedRequest().SetUploadId(uploadId).Send((response) =>
            {
                if (response.HasErrors)
                {
                    if (_OnFinishedDownload != null)
                    {
                        _OnFinishedDownload(response, null);
                    }
                }
                else
                {
                    // The download starts only when the returned URL contains the requested upload
                    // id.
                    if (response.Url.Contains(uploadId))
                    {
                        StartCoroutine(DoFileDownload(response, _OnFinishedDownload));
                    }
                }
            });      
        }
        else
        {
            if (_OnFinishedDownload != null)
            {
                _OnFinishedDownload(getUploadErrorResponse, null);
            }
        }
    }

    /// <summary>
    /// Url request sends inmediatelly to download the desired uploaded file
    /// </summary>
    protected IEnumerator DoFileDownload(GetUploadedResponse response, Action<GetUploadedResponse, byte[]> _OnFinishedDownload)
    {
        // Rechecks the response so the coroutine can also be started directly with a failed
        // response. The callback gets null bytes in that case.
        if (response.HasErrors)
        {
            if (_OnFinishedDownload != null)
            {
                _OnFinishedDownload(response, null);
            }
            // Yields once so the iterator still behaves as a coroutine on the error path.
            yield return null;
        }
        else
        {
            // Plain GET on the signed URL, with the coroutine suspended until it finishes.
            WWW www = new WWW(response.Url);
            yield return www;

            if (www.error != null)
            {
                if (_OnFinishedDownload != null)
                {
                    _OnFinishedDownload(getUploadErrorResponse, null);
                }
            }
            else
            {
                if (GameSparksSettings.PreviewBuild)
                {
                }
            }

            // Bytes are handed over only when the request finished without error, so the callback
            // never sees partial data.
            if (www.isDone && www.error == null)
            {
                if(_OnFinishedDownload != null)
                {
                    _OnFinishedDownload(response, www.bytes);
                }
            }
        }
    }
    #endregion

    #region Player Files ID

    public void GetPlayerFilesId(string playerId, Action<string, string> _OnComplete)
    {
		if (onlineActivated && GS.Available)
		{
			// Looks up two stored upload ids for a player. Both are null when the request fails,
			// ScriptData is missing or the service is offline.
			new LogEventRequest_GET_PLAYERS_FILES_ID()
				.Set_targetPlayerId(playerId)
				.Send((response) => 
				{
					// Default to null so error responses report "no ids" rather than stale values.
					string gameDataId = null;
                    string taskManagerId = null;
					if (response.HasErrors)
                    {
                    }
                    else
                    {
                        if (response.ScriptData != null)
                        {
                            gameDataId = response.ScriptData.GetString("gameDataId");
                            taskManagerId = response.ScriptData.GetString("taskManagerId");
                        }
                    }

                    if (_OnComplete != null)
					{
						_OnComplete.Invoke(gameDataId, taskManagerId);
					}
				});
		}
		else
		{
			if(_OnComplete != null)
			{
                _OnComplete.Invoke(null, null);
			}
		}
	}

	#endregion

	#region Delete Orphan Files

	public void DeleteOrphanFiles(Action<LogEventResponse> _OnCompleted)
    {
		if (onlineActivated && GS.Available)
		{
			// Asks the server to remove uploads not referenced by any player record, then forwards
			// the raw response.
			new LogEventRequest_DELETE_ORPHAN_FILES()
    			.Send((response) =>
    				  {
    			if(response.HasErrors)
                {
                }

                if(_OnCompleted != null)
                {
                    _OnCompleted.Invoke(response);
                }
              });
		}
		else
		{
			if(_OnCompleted != null)
			{
				_OnCompleted.Invoke(logEventErrorResponse);
			}
		}
    }

    #endregion

    #region Replace Batch Upload

    public void ReplaceBatchUpload(string batchId, Action<LogEventResponse> _OnCompleted)
    {
		if (onlineActivated && GS.Available)
		{
			// Sends the batch id to the server's replace-batch event and forwards the raw
			// response.
			new LogEventRequest_REPLACE_BATCH_UPLOAD()
				.Set_batchId(batchId)
				.Send((response) => 
				{
					if(response.HasErrors)
				   	{
					}

					if(_OnCompleted != null)
					{
  						_OnCompleted.Invoke(response);
					}
				});
		}
		else
		{
			if(_OnCompleted != null)
			{
				_OnCompleted.Invoke(logEventErrorResponse);
			}
		}
    }

    #endregion

    #region User Info Logic

    /// <summary>
    /// Writes the player's profile fields to the server. On success it records the server time as
    /// the last online write.
    /// </summary>
    public void UploadUserInfo(UserInfo userInfo, Action<LogEventResponse> _OnRequestCompleted, string maintenancePlayerId = null)
    {
		// A null userInfo is treated like being offline, and the callback gets the shared error
		// response.
		if (onlineActivated && GS.Available && userInfo != null)
		{
            //Multiplayer Events
            IDictionary<string, object> multiplayerEventMap = new Dictionary<string, object>();
            var multiplayerEvents = userInfo.GetMultiplayerEvents();
			foreach(var multiplayerEvent in multiplayerEvents)
			{
				multiplayerEventMap.Add(multiplayerEvent.Key, UserInfo.MultiplayerEvent.ToJSON(multiplayerEvent.Value));
			}
			// Events are serialized with the same per-key JSON scheme the file uploader uses, so
			// both writers produce the same layout.
			var cMultiplayerEvents = new GSData(multiplayerEventMap);
			
			//Fame
			var fame = userInfo.GetFame(false);
			
			//Level
			var level = userInfo.GetLevel(false);

			//Nationality
			var nationality = userInfo.nationality;

			//Xp
			var xp = userInfo.GetXp(false);

			//Player Power
			var playerPower = userInfo.GetPlayerPower(false);

			//Device Name
			var deviceName = userInfo.IsUnderMaintenance() ? "Studio Support" : userInfo.GetDeviceName();

			//Custom User Name
			var customUserName = userInfo.GetUserName();

            var division = userInfo.GetDivision(false);

            // Under maintenance the device name is replaced by a fixed label. The force flag is
            // sent as the string "true" or "false".
            LogEventRequest_SAVE_USER_INFO eventRequest = new LogEventRequest_SAVE_USER_INFO()
				.Set_fame(fame)
				.Set_level(level)
				.Set_nationality(nationality)
				.Set_playerPower(playerPower)
				.Set_XP(xp)
				.Set_deviceName(deviceName)
				.Set_customUserName(customUserName)
				.Set_multiplayerEvents(cMultiplayerEvents)
                .Set_division(division)
                .Set_force(userInfo.forceMaintenanceUpdate ? "true" : "false")
                .Set_compatibilityVersion(userInfo.GetCompatibilityVersion())
                .Set_gameDataUploadId(userInfo.gameDataUploadId)
                .Set_gameVersion(userInfo.gameVersion)
                .Set_gladiatorsName(GameFSM.gameData.GetFightersName());

            // The device id is attached only when GameFSM exists and reports the game data version
            // as greater than "v.1.4".
            if (GameFSM.Instance != null && GameFSM.Instance.IsVersionGreater(GameFSM.gameData.gameVersion, "v.1.4"))
            {
                eventRequest.Set_deviceId(FENLAREXOnlineManager.Instance.UniqueIdentifier);
            }

            // The maintenance target is sent only when given, so ordinary saves carry no such
            // field.
            if (maintenancePlayerId != null)
            {
                eventRequest.Set_manteinancePlayerId(maintenancePlayerId);
            }

            eventRequest.Send((response) =>
            {
                if (response.HasErrors)
                {
                }
                else
                {
                    // The server's clock, not the device clock, marks the last online write, which
                    // keeps timestamps comparable across devices.
                    userInfo.SetLastTimeWriteOnlineUtc(TimeManager.Instance.GetServerTime());
                }

                if (_OnRequestCompleted != null)
                {
                    _OnRequestCompleted.Invoke(response);
                }
            });
		}
		else
		{
			if(_OnRequestCompleted != null)
			{
				_OnRequestCompleted.Invoke(logEventErrorResponse);
			}
		}
    }

    /// <summary>
    /// Rebuilds a UserInfo from the server's stored player record. The bool reports whether the
    /// request succeeded and a profile was built.
    /// </summary>
    public void DownloadUserInfo(Action<UserInfo, bool> _OnRequestCompleted, string playerId)
    {
        if (onlineActivated && GS.Available)
        {
            var request = new LogEventRequest_LOAD_USER_INFO();
            // A null playerId omits the target, so the request runs without a target player id.
            if(playerId!=null)
            {
                request.Set_playerIdTarget(playerId);
            }

            request.Send ((response) =>
            {
                // Stays null unless the response carries a "player" object. bSuccess depends on
                // that.
                UserInfo userInfo = null;
                if (!response.HasErrors)
                {
                    if (response.ScriptData != null)
                    {
                        GSData customData = response.ScriptData.GetGSData("player");
                        if (customData != null)
                        {
                            userInfo = new UserInfo();

                            // Each stat is written both to its OLD slot and its current slot with
                            // the same value. A missing value becomes 0.
                            userInfo.OverridePlayerPowerOLD(customData.GetInt("playerPower") ?? 0);
                            userInfo.OverridePlayerPower(customData.GetInt("playerPower") ?? 0);

                            userInfo.OverrideXpOLD(customData.GetInt("XP") ?? 0);
                            userInfo.OverrideXp(customData.GetInt("XP") ?? 0);
                            
                            userInfo.OverrideLevelOLD(customData.GetInt("level") ?? 0);
                            userInfo.OverrideLevel(customData.GetInt("level") ?? 0);
                    
                            userInfo.OverrideFameOLD(customData.GetInt("fame") ?? 0);
                            userInfo.OverrideFame(customData.GetInt("fame") ?? 0);
                    
                            userInfo.OverridePrestigeOLD(customData.GetInt("prestige") ?? 0);
                            userInfo.OverridePrestige(customData.GetInt("prestige") ?? 0);

                            userInfo.nationality = customData.GetString("nationality");

                            userInfo.SetDeviceName(customData.GetString("deviceName"));
                            userInfo.SetUserName(customData.GetString("customUserName"));
                            userInfo.SetUserId(customData.GetString("playerID"));//Just for avoiding future issues we make sure it's saved
                            userInfo.SetDivision(customData.GetInt("division") ?? 0);

                            // Missing country and upload id become empty strings, and missing
                            // flags become false.
                            userInfo.SetCountry(customData.GetString("country") ?? string.Empty);
                            userInfo.forceMaintenanceUpdate = customData.GetBoolean("force") ?? false;
                            userInfo.maintenance = customData.GetBoolean("maintenance") ?? false;
                            userInfo.banned = customData.GetBoolean("banned") ?? false;
                            userInfo.compatibilityVersion = customData.GetInt("compatibilityVersion") ?? 0;
                            userInfo.gameDataUploadId = customData.GetString("gameDataUploadId") ?? string.Empty;
                            // Season indices default to -1 rather than 0 when absent.
                            userInfo.seasonIndex = customData.GetInt("seasonIndex") ?? -1;
                            userInfo.multiplayerAttackSeasonIndex = customData.GetInt("multiplayerAttackSeasonIndex") ?? -1;

                            // OnLoad runs after the scalar fields are set but before multiplayer
                            // events and timestamps are filled in.
                            userInfo.OnLoad();

                            //Multiplayer Events
                            if (customData.ContainsKey("multiplayerEvents"))
                            {
                                // Values are the JSON strings written by UploadUserInfo and
                                // UploadFileTypeRequest.
                                var keyValues = customData.GetGSData("multiplayerEvents").BaseData;
                                foreach (var keyValue in keyValues)
                                {
                                    // Each entry is parsed on its own. An entry that fails to
                                    // cast, parse or add (for example a duplicate key) is skipped,
                                    // and the rest still load.
                                    try
                                    {
                                        var multiplayerEvent = UserInfo.MultiplayerEvent.FromJSON((string)keyValue.Value);

                                        {
                                            userInfo.multiplayerEvents.Add(keyValue.Key, multiplayerEvent);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }

                            //Times
                            long? timeStampGameSparks = customData.GetLong("time");
                            // A missing time becomes 0, which turns into 1 January 1970 UTC below.
                            long timeStampMilliseconds = (long)(timeStampGameSparks != null ? (long)timeStampGameSparks : 0);

                            double timestamp = Convert.ToDouble(timeStampMilliseconds);
                            DateTime lastWriteTime = new DateTime(1970, 1, 1,0,0,0,DateTimeKind.Utc);
                            // For example, a stored 1500 becomes 1.5 seconds past midnight on 1
                            // January 1970 UTC.
                            lastWriteTime = lastWriteTime.AddMilliseconds(timestamp);

                            // Local and online write times are set to the same moment, so a fresh
                            // download counts as in sync.
                            userInfo.SetLastTimeWriteLocalUtc(lastWriteTime);
                            userInfo.SetLastTimeWriteOnlineUtc(lastWriteTime);

                        }
                    }
                }

                // Success requires both an error-free response and a built profile. A response
                // without a "player" object therefore reports false.
                bool bSuccess = response.HasErrors == false && userInfo != null;

                if (_OnRequestCompleted != null)
                {
                    _OnRequestCompleted.Invoke(userInfo, bSuccess);
                }
            });
        }
        else
        {
            if (_OnRequestCompleted != null)
            {
                _OnRequestCompleted.Invoke(null, false);
            }
        }
    }

    public void DeleteUserInfo(string _targetPlayerId, Action<LogEventResponse> _OnCompleted)
    {
		if (onlineActivated && GS.Available)
		{
			// The confirmation flag is always sent as 1, so a call to this method requests the
			// deletion.
			new LogEventRequest_DELETE_USER_INFO().Set_areYouSure(1).Set_targetPlayerId(_targetPlayerId).Send((response) => 
			{
				if(response.HasErrors)
				{
				}
				
				if(_OnCompleted != null)
				{
					_OnCompleted.Invoke(response);
				}
            });

		}
		else
        {
			if(_OnCompleted != null)
			{
				_OnCompleted.Invoke(logEventErrorResponse);
			}
		}
    }

    #endregion

    #region Misc

    public void GetPlayerCountry(Action<string, LogEventResponse> _onComplete)
    {
		if (onlineActivated && GS.Available)
		{
			new LogEventRequest_GET_COUNTRY()
				.Send((response) =>
				{
					// Stays empty on errors, so callers always receive a string.
					string country = string.Empty;
					if(!response.HasErrors)
					{
						// On success the country is read from ScriptData without a null check.
						country = response.ScriptData.GetString("country");
					}
				
					if(_onComplete != null)
					{
						_onComplete.Invoke(country, response);
					}
				});
		}
		else
        {
			if(_onComplete != null)
            {
				_onComplete.Invoke(string.Empty, logEventErrorResponse);
			}
		}
    }

    #endregion
}
