/*
 * Lists the multiplayer events as rows built from MultiplayerEventInfo prefabs, first from locally
 * loaded events and then from the list fetched from the server. Events that are restricted to an
 * area are shown only when the player's position, cached for up to 1200 seconds or newly
 * requested, lies within the event's radius. Every row created is kept in garbage and destroyed on
 * Close. Row callbacks open the details window, start a combat or open the defense setup, and the
 * last two close this window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MultiplayerEventsWindow : FENLAREXWindow
{
	/// <summary>
	/// Maps an event name to the row prefab used instead of the default template.
	/// </summary>
	[Serializable]
	public class MultiplayerEventsInfoPrefabs
	{
		public string eventType;

		public MultiplayerEventInfo infoPrefab;
	}

	public delegate void OnOpenHandler();

	private static readonly string LOCATION_PERMISSION_TITLE_KEY = "LOCATION_PERSMISSION_TITLE";

	private static readonly string LOCATION_PERMISSION_BODY_KEY = "LOCATION_PERMISSION_BODY";

	private static readonly string LOCATION_PERMISSION_DECLINED_TITLE_KEY = "LOCATION_PERMISSION_DECLINED_TITLE";

	private static readonly string LOCATION_PERMISSION_DECLINED_BODY_KEY = "LOCATION_PERMISSION_DECLINED_BODY";

	private static readonly string ALL_FIGHTERS_BUSY_ERROR_KEY = "ALL_FIGHTERS_BUSY_ERROR";

	/// <summary>
	/// Age in seconds after which a cached GPS position is no longer used and is replaced.
	/// </summary>
	private static readonly float SECONDS_TO_DISCARD_CACHED_DATE = 1200f;

	public MultiplayerEventInfo defaultEventInfoTemplate;

	public bool enableComingSoonEvent;

	public GameObject comingSoonEvent;

	public GameObject syncronizingParent;

	public MultiplayerEventsInfoPrefabs[] customMultiplayerEventInfoPrefabs;

	/// <summary>
	/// Rows created since the last Close; its count also decides whether the coming-soon entry is
	/// shown.
	/// </summary>
	private List<GameObject> garbage = new List<GameObject>();

	/// <summary>
	/// Prevents a second server request while one is still pending.
	/// </summary>
	private bool waitingForRequestResponse;

	public event OnOpenHandler OnOpen;

	/// <summary>
	/// Outside tutorials, without fine location permission, only the permission dialog is shown;
	/// confirming it requests the permission, and neither request callback opens the window. With
	/// permission, or during any tutorial, the window opens at once.
	/// </summary>
	public override void Open()
	{
		if (!Tutorial.Instance.IsSomeTutorialActive())
		{
			if (!UniAndroidPermission.IsPermitted(AndroidPermission.ACCESS_FINE_LOCATION))
			{
				AndroidPermissionWindow androidPermissionWindow = CityHud.Instance.androidPermissionWindow;
				string title = RebornLocalization.Get(LOCATION_PERMISSION_TITLE_KEY);
				string messageKey = RebornLocalization.Get(LOCATION_PERMISSION_BODY_KEY);
				androidPermissionWindow.Open(title, messageKey, delegate
				{
					GameFSM.Instance.SkipInitializationWhenReturningFromBackground(40f);
					UniAndroidPermission.RequestPremission(AndroidPermission.ACCESS_FINE_LOCATION, delegate
					{
					}, delegate
					{
					});
				});
			}
			else
			{
				OpenAftePermission();
			}
		}
		else
		{
			OpenAftePermission();
		}
	}

	public override void Close(bool _withAnimation = true)
	{
		base.Close(_withAnimation);
		CityHud.Instance.RestoreResources();
		comingSoonEvent.SetActive(value: false);
		for (int i = 0; i < garbage.Count; i++)
		{
			UnityEngine.Object.Destroy(garbage[i]);
		}
		garbage.Clear();
	}

	/// <summary>
	/// After the base window opens, a visible window lists local events and, unless the multiplayer
	/// tutorials are pending or a request is in flight, shows the syncing indicator and asks the
	/// server for events.
	/// </summary>
	public void OpenAftePermission()
	{
		base.Open();
		CityHud.Instance.EnableSpecificResources(ResourceTypes.GOLD, ResourceTypes.TICKET_MULTIPLAYER_SILVER, ResourceTypes.TICKET_MULTIPLAYER_GOLD);
		if (!hidden)
		{
			MultiplayerEvent[] multiplayerEvents = MultiplayerEvent.LoadAllEvents();
			CreateMultiplayerEvents(multiplayerEvents);
			bool tutorialsAllowRequest = true;
			if (Tutorial.Instance != null && Tutorial.Instance.IsActive())
			{
				tutorialsAllowRequest = Tutorial.Instance.isTutorialDone<MultiplayerCity1Tutorial>() && Tutorial.Instance.isTutorialDone<MultiplayerCity2Tutorial>();
			}
			if (tutorialsAllowRequest && !waitingForRequestResponse)
			{
				waitingForRequestResponse = true;
				syncronizingParent.gameObject.SetActive(value: true);
				MultiplayerEventsController.Instance.RetrieveMultiplayerEventsBoardEntries(ManageOnlineMultiplayerEvents);
			}
			else
			{
				syncronizingParent.gameObject.SetActive(value: false);
			}
			if (this.OnOpen != null)
			{
				this.OnOpen();
			}
		}
	}

	/// <summary>
	/// Linear search by event type; null means no custom prefab, and callers fall back to the
	/// default template.
	/// </summary>
	public MultiplayerEventInfo GetCustomPrefab(string _eventType)
	{
		for (int i = 0; i < customMultiplayerEventInfoPrefabs.Length; i++)
		{
			if (customMultiplayerEventInfoPrefabs[i].eventType == _eventType)
			{
				return customMultiplayerEventInfoPrefabs[i].infoPrefab;
			}
		}
		return null;
	}

	/// <summary>
	/// Does nothing while the window object is inactive. Available, unexpired events are
	/// instantiated in orderIndex order under the template's parent; the prefab is activated only
	/// for the copy, so the clone starts active while the prefab stays hidden.
	/// </summary>
	public void CreateMultiplayerEvents(MultiplayerEvent[] _multiplayerEvents)
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		DateTime? serverTime = TimeManager.Instance.GetServerTime();
		MultiplayerEvent[] orderedEvents = OrderMultiplayerEvents(_multiplayerEvents);
		foreach (MultiplayerEvent multiplayerEvent in orderedEvents)
		{
			if (multiplayerEvent.isAvailable && !multiplayerEvent.HasExpired(serverTime))
			{
				MultiplayerEventInfo customPrefab = GetCustomPrefab(multiplayerEvent.name);
				if (customPrefab == null)
				{
					customPrefab = defaultEventInfoTemplate;
				}
				customPrefab.gameObject.SetActive(value: true);
				MultiplayerEventInfo multiplayerEventInfo = UnityEngine.Object.Instantiate(customPrefab);
				multiplayerEventInfo.transform.SetParent(defaultEventInfoTemplate.transform.parent, worldPositionStays: false);
				multiplayerEventInfo.Initialize(multiplayerEvent, serverTime, InfoButtonClicked, EnterCombatClicked, ConfigureCombatClicked);
				customPrefab.gameObject.SetActive(value: false);
				garbage.Add(multiplayerEventInfo.gameObject);
			}
		}
		// garbage holds every row since the last Close, so the coming-soon entry appears, last in
		// the list and only if enabled, when exactly one row exists.
		if (garbage.Count == 1)
		{
			comingSoonEvent.transform.SetAsLastSibling();
			comingSoonEvent.SetActive(enableComingSoonEvent);
		}
		else
		{
			comingSoonEvent.SetActive(value: false);
		}
	}

	/// <summary>
	/// Unity's overloaded == makes a destroyed window compare equal to null, so a late server reply
	/// is ignored. Events are split into unrestricted ones, shown directly, and restricted ones,
	/// which go through the location check.
	/// </summary>
	public void ManageOnlineMultiplayerEvents(MultiplayerEvent[] _multiplayersEvents)
	{
		if (this == null)
		{
			return;
		}
		waitingForRequestResponse = false;
		List<MultiplayerEvent> list = new List<MultiplayerEvent>();
		List<MultiplayerEvent> list2 = new List<MultiplayerEvent>();
		if (_multiplayersEvents != null)
		{
			for (int i = 0; i < _multiplayersEvents.Length; i++)
			{
				if (_multiplayersEvents[i].IsGeoRestricted())
				{
					list2.Add(_multiplayersEvents[i]);
				}
				else
				{
					list.Add(_multiplayersEvents[i]);
				}
			}
			MultiplayerEvent[] multiplayerEvents = list.ToArray();
			CreateMultiplayerEvents(multiplayerEvents);
			ManageGeoRestrictedEvents(list2);
		}
	}

	/// <summary>
	/// A restricted event with saved data and a cached position newer than 1200 seconds is checked
	/// against that cache and removed from the list; for example, a position cached 600 seconds ago
	/// is reused. Stepping i back after RemoveAt keeps the next element from being skipped. Any
	/// events left wait for a new GPS position.
	/// </summary>
	public void ManageGeoRestrictedEvents(List<MultiplayerEvent> _restrictedEvents)
	{
		if (_restrictedEvents.Count == 0)
		{
			syncronizingParent.gameObject.SetActive(value: false);
			return;
		}
		for (int i = 0; i < _restrictedEvents.Count; i++)
		{
			MultiplayerEvent multiplayerEvent = _restrictedEvents[i];
			MultiplayerEventData multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(multiplayerEvent.GetName());
			if (multiplayerEventData == null)
			{
				continue;
			}
			bool cachedGpsCoordinates = multiplayerEventData.GetCachedGpsCoordinates(out var _cordinates, out var _date);
			if (cachedGpsCoordinates && (TimeManager.Instance.GetServerTime() - _date).TotalSeconds < (double)SECONDS_TO_DISCARD_CACHED_DATE)
			{
				CreateMultiplayerEvnetInfoIfGPSPositionIsValid(multiplayerEvent, _cordinates);
				_restrictedEvents.RemoveAt(i);
				i--;
			}
		}
		if (_restrictedEvents.Count == 0)
		{
			syncronizingParent.gameObject.SetActive(value: false);
			return;
		}
		GameFSM.Instance.SkipInitializationWhenReturningFromBackground(40f);
		// The callback may arrive after the window is destroyed or hidden, so both are checked
		// before rows are added; a failed position lookup adds no rows but still hides the syncing
		// indicator.
		GameFSM.Instance.GetPlayerPosition(delegate(bool _isCorrectPosition, Vector2 _position)
		{
			if (this == null)
			{
				return;
			}
			if (_restrictedEvents.Count == 0)
			{
				syncronizingParent.gameObject.SetActive(value: false);
			}
			else
			{
				if (!base.gameObject.activeSelf)
				{
					return;
				}
				if (_isCorrectPosition)
				{
					for (int j = 0; j < _restrictedEvents.Count; j++)
					{
						MultiplayerEvent multiplayerEvent2 = _restrictedEvents[j];
						CreateMultiplayerEvnetInfoIfGPSPositionIsValid(multiplayerEvent2, _position);
					}
				}
				syncronizingParent.gameObject.SetActive(value: false);
			}
		});
	}

	/// <summary>
	/// gpsCoordinates is split on a comma into two numbers parsed with the invariant culture, so a
	/// decimal point is read the same in every locale. Outside the radius nothing happens; inside
	/// it, the position is cached if there is no cache or it is 1200 seconds old or more, and a
	/// single row is created.
	/// </summary>
	private void CreateMultiplayerEvnetInfoIfGPSPositionIsValid(MultiplayerEvent _multiplayerEvent, Vector2 _userPosition)
	{
		string[] coordinates = _multiplayerEvent.gpsCoordinates.Split(',');
		string x = coordinates[0];
		string y = coordinates[1];
		int gpsRadius = _multiplayerEvent.gpsRadius;
		Vector2 eventPosition = new Vector2(float.Parse(x, CultureInfo.InvariantCulture), float.Parse(y, CultureInfo.InvariantCulture));
		bool isInRange = GameFSM.Instance.CheckIfPositionInsideARadius(eventPosition, _userPosition, gpsRadius);
		if (!isInRange)
		{
			return;
		}
		MultiplayerEventData multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(_multiplayerEvent.GetName());
		if (multiplayerEventData == null)
		{
			multiplayerEventData = MultiplayerEventData.NewFromMultiplayerEvent(_multiplayerEvent);
			GameFSM.gameData.UpdateOrCreateMultiplayerEvent(multiplayerEventData);
		}
		Vector2 cache = Vector2.zero;
		DateTime dateTime = DateTime.MinValue;
		bool cachedGpsCoordinates = multiplayerEventData.GetCachedGpsCoordinates(out cache, out dateTime);
		if (cachedGpsCoordinates)
		{
			if ((TimeManager.Instance.GetServerTime() - dateTime).TotalSeconds >= (double)SECONDS_TO_DISCARD_CACHED_DATE)
			{
				multiplayerEventData.CacheGpsCoordinates(_userPosition, TimeManager.Instance.GetServerTime());
			}
		}
		else
		{
			multiplayerEventData.CacheGpsCoordinates(_userPosition, TimeManager.Instance.GetServerTime());
		}
		CreateMultiplayerEvents(new MultiplayerEvent[] { _multiplayerEvent });
	}

	public void InfoButtonClicked(MultiplayerEvent _event)
	{
		CityHud.Instance.multiplayerEventsDetailWindow.Open(_event);
	}

	/// <summary>
	/// Combat starts only when _paid is true, whether paid directly or through the hard-coin
	/// purchase; with zero available fighters an error is shown and the window stays open.
	/// </summary>
	public void EnterCombatClicked(MultiplayerEvent _event, bool _paid, MatchDifficulties _difficulty)
	{
		EventTracker.Instance.UIInteraction("Button", "FindCombat", "Multiplayer");
		if (_paid)
		{
			if (FighterManager.Instance.GetNumberOfAvailableFighters() == 0)
			{
				string message = RebornLocalization.Get(ALL_FIGHTERS_BUSY_ERROR_KEY);
				ErrorMessageManager.Instance.ShowError(message);
				return;
			}
			GameFSM.Instance.GoToMultiplayerCombat(_event, _difficulty);
			Close(_withAnimation: false);
		}
	}

	public void ConfigureCombatClicked(MultiplayerEvent _event)
	{
		EventTracker.Instance.UIInteraction("Button", "ConfigureButton", "MultiplayerEvent");
		GameFSM.Instance.GoToMultiplayerEventConfig(_event);
		Close(_withAnimation: false);
	}

	/// <summary>
	/// Returns the first row created since the last Close, or null when there are none.
	/// </summary>
	public GameObject GetFirstEventObjectforTutorial()
	{
		if (garbage.Count > 0)
		{
			return garbage[0];
		}
		return null;
	}

	/// <summary>
	/// Exchange sort done in place on the given array, which is also returned. Each later element
	/// whose orderIndex is less than or equal to the one at i swaps into position i; for example,
	/// [3,1,2] becomes [1,3,2] and then [1,2,3].
	/// </summary>
	private MultiplayerEvent[] OrderMultiplayerEvents(MultiplayerEvent[] _multiplayerEvents)
	{
		MultiplayerEvent[] multiplayerEvents = _multiplayerEvents;
		for (int i = 0; i < multiplayerEvents.Length; i++)
		{
			for (int j = i + 1; j < multiplayerEvents.Length; j++)
			{
				MultiplayerEvent first = multiplayerEvents[i];
				MultiplayerEvent second = multiplayerEvents[j];
				int orderIndex = first.orderIndex;
				int orderIndex2 = second.orderIndex;
				if (orderIndex2 <= orderIndex)
				{
					MultiplayerEvent multiplayerEvent3 = first;
					multiplayerEvents[i] = multiplayerEvents[j];
					multiplayerEvents[j] = multiplayerEvent3;
				}
			}
		}
		return multiplayerEvents;
	}
}
