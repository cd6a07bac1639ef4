/*
 * Builds one row of the multiplayer events list and switches its buttons, timers and error text to
 * match the event's state at the given server time. Initialize picks one state: hidden, preview
 * with a countdown to start, ended, locked by password, blocked by an error key, needing a defense
 * team, or ready to fight. The Unity timer callbacks later move the row from preview to released,
 * or from running to ended, using fresh server time. Button clicks are passed up through the
 * callbacks stored at Initialize, which must run before any other method because they all read the
 * stored event.
 */
using System;
using GameSparks.Core;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventInfo : MonoBehaviour
{
	/// <summary>
	/// Localization key for the message shown when a typed password does not match the event.
	/// </summary>
	private static readonly string INVALID_PASSWORD_ERROR_KEY = "INVALID_PASSWORD_ERROR";

	public RebornButton infoButton;

	public RebornButton configureButton;

	public RebornButton passwordProtectedButton;

	public FENLAREXMultiResourceButton enterCombatButton;

	public GameObject timeToStart;

	public GameObject timeLeft;

	public GameObject errorGameObject;

	public Text timeToStartLabel;

	public Text timeLeftLabel;

	public Text eventNameLabel;

	public Text rewardForChangeTeamLabel;

	public ImageSpecialUV eventPoster;

	public CustomLocalization error;

	/// <summary>
	/// Event shown by this row; set in Initialize and read by every other method.
	/// </summary>
	private MultiplayerEvent multiplayerEvent;

	private Action<MultiplayerEvent> infoAction;

	private Action<MultiplayerEvent, bool, MatchDifficulties> enterCombatAction;

	private Action<MultiplayerEvent> configureCombatAction;

	/// <summary>
	/// Locally saved progress for this event; null when nothing has been stored yet, and created on
	/// the first valid password.
	/// </summary>
	private MultiplayerEventData multiplayerEventData;

	/// <summary>
	/// Server time passed to Initialize; ConfigureTimeLeftToEnd and ConfigurePreviewTime measure
	/// from it, while the repeating timers ask TimeManager for a fresh value each tick.
	/// </summary>
	private DateTime? serverDateTime;

	private RebornButton posterButton;

	/// <summary>
	/// Stores the callbacks, fills the name and poster, then chooses a state: if released and not
	/// yet ended, a missing or wrong saved password locks the row, an error key from CanBePlayed
	/// shows that error, and otherwise it becomes playable. A released event past its end shows the
	/// ended state, an unreleased event in its preview window counts down, and anything else hides
	/// the row.
	/// </summary>
	public virtual void Initialize(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime, Action<MultiplayerEvent> _infoButtonAction, Action<MultiplayerEvent, bool, MatchDifficulties> _enterCombatAction, Action<MultiplayerEvent> _configureAction)
	{
		multiplayerEvent = _multiplayerEvent;
		infoAction = _infoButtonAction;
		enterCombatAction = _enterCombatAction;
		serverDateTime = _serverDateTime;
		configureCombatAction = _configureAction;
		eventNameLabel.text = RebornLocalization.Get(_multiplayerEvent.eventNameKey);
		eventNameLabel.ArabicFix();
		_multiplayerEvent.LoadPoster(PosterLoadedHandler);
		infoButton.OnClickEvent += Info_OnClickEvent;
		// The poster needs its own RebornButton, which is wired to the same handler as the info
		// button.
		posterButton = eventPoster.GetComponent<RebornButton>();
		posterButton.OnClickEvent += Info_OnClickEvent;
		multiplayerEventData = GameFSM.gameData.SearchMultiplayerEvent(_multiplayerEvent.GetName());
		if (_multiplayerEvent.IsReleased(_serverDateTime))
		{
			// SecondsSinceEnd returns a number; zero or less means the event is still running.
			if (_multiplayerEvent.SecondsSinceEnd(_serverDateTime) <= 0.0)
			{
				bool isLocked = false;
				if (_multiplayerEvent.HasPassword())
				{
					string savedPassword = null;
					if (multiplayerEventData != null)
					{
						savedPassword = multiplayerEventData.GetSavedPassword();
					}
					// IsPasswordValid is asked even when no password was saved, so it receives
					// null in that case.
					isLocked = !_multiplayerEvent.IsPasswordValid(savedPassword);
				}
				if (isLocked)
				{
					PasswordProtected();
				}
				else
				{
					string errorKey = _multiplayerEvent.CanBePlayed(_serverDateTime);
					if (string.IsNullOrEmpty(errorKey))
					{
						PlayableAndConfigurable();
					}
					else
					{
						HasError(errorKey);
					}
				}
			}
			else
			{
				EventHasEnded(_multiplayerEvent, _serverDateTime);
			}
		}
		else if (_multiplayerEvent.IsInPreview(_serverDateTime))
		{
			Preview();
		}
		else
		{
			Toggle(false);
		}
	}

	protected virtual void Info_OnClickEvent(GameObject _source)
	{
		infoAction(multiplayerEvent);
	}

	/// <summary>
	/// Saved data that is missing counts as outdated through the ?? true, so an event never
	/// configured opens on the defense setup instead of the fight button.
	/// </summary>
	public void PlayableAndConfigurable()
	{
		bool isOutdated = multiplayerEventData?.IsOutdated(GameFSM.userSaveGame.GetUserInfo(), multiplayerEvent) ?? true;
		ConfigureTimeLeftToEnd();
		if (isOutdated)
		{
			ConfigureDefense();
		}
		else
		{
			CanFight();
		}
	}

	/// <summary>
	/// Shows the configure button with the hard-coin reward label; the click forwards the event to
	/// the callback stored at Initialize.
	/// </summary>
	public void ConfigureDefense()
	{
		rewardForChangeTeamLabel.text = $"+{GameFSM.Instance.hardCoinRewardWhenChangeDefenseTeam.ToString()}";
		configureButton.gameObject.SetActive(value: true);
		enterCombatButton.gameObject.SetActive(value: false);
		passwordProtectedButton.gameObject.SetActive(value: false);
		timeToStart.SetActive(value: false);
		errorGameObject.SetActive(value: false);
		configureButton.OnClickEvent += delegate
		{
			configureCombatAction(multiplayerEvent);
		};
	}

	/// <summary>
	/// Shows the fight button and binds it to the costs for GetDifficulty(). On click: unpaid opens
	/// the hard-coin purchase for the missing amount and then enters with the purchase result; paid
	/// with a connection enters the combat; paid without one shows a connection error.
	/// </summary>
	protected virtual void CanFight()
	{
		configureButton.gameObject.SetActive(value: false);
		enterCombatButton.gameObject.SetActive(value: true);
		timeToStart.gameObject.SetActive(value: false);
		errorGameObject.SetActive(value: false);
		passwordProtectedButton.gameObject.SetActive(value: false);
		// Connectivity is read once here, so a click uses the state from when the button was set
		// up, not from when it is pressed.
		bool internetAvailable = FENLAREXOnlineManager.Instance.IsReady();
		FENLAREXResourcesCollection[] costs = multiplayerEvent.GetCosts(GetDifficulty());
		enterCombatButton.Initialize(costs, 0f, delegate(bool _paid)
		{
			if (!_paid)
			{
				ResourcesCollection<ResourceTypes>[] resourcesDiff = FENLAREXResourcesManager.Instance.GetResourcesDiff(costs);
				FENLAREXBuyHardWindow.Instance.Open("BUY_RESOURCES_TO_COMBAT", delegate(bool _paidWithHardCoins)
				{
					enterCombatAction(multiplayerEvent, _paidWithHardCoins, GetDifficulty());
				}, null, resourcesDiff);
			}
			else if (internetAvailable)
			{
				enterCombatAction(multiplayerEvent, _paid, GetDifficulty());
			}
			else
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("MP_BUTTON_CONNECTION_ERROR"));
			}
		}, "FIND_COMBAT");
	}

	/// <summary>
	/// Shows the localized error for _key while still running the end countdown.
	/// </summary>
	public void HasError(string _key)
	{
		configureButton.gameObject.SetActive(value: false);
		enterCombatButton.gameObject.SetActive(value: false);
		timeToStart.gameObject.SetActive(value: false);
		passwordProtectedButton.gameObject.SetActive(value: false);
		ConfigureTimeLeftToEnd();
		errorGameObject.SetActive(value: true);
		error.SetKey(_key);
	}

	/// <summary>
	/// Same running-event branch as Initialize, called when the preview countdown reaches zero; if
	/// the event has already ended it leaves the row unchanged.
	/// </summary>
	public void Release(DateTime? _serverTime)
	{
		if (multiplayerEvent.SecondsSinceEnd(_serverTime) <= 0.0)
		{
			bool isLocked = false;
			if (multiplayerEvent.HasPassword())
			{
				string password = null;
				if (multiplayerEventData != null)
				{
					password = multiplayerEventData.GetSavedPassword();
				}
				isLocked = !multiplayerEvent.IsPasswordValid(password);
			}
			if (isLocked)
			{
				PasswordProtected();
			}
			else
			{
				string errorKey = multiplayerEvent.CanBePlayed(_serverTime);
				if (string.IsNullOrEmpty(errorKey))
				{
					PlayableAndConfigurable();
				}
				else
				{
					HasError(errorKey);
				}
			}
		}
	}

	/// <summary>
	/// Hides the time-left and action widgets and starts the countdown to the event start.
	/// </summary>
	public void Preview()
	{
		configureButton.gameObject.SetActive(value: false);
		enterCombatButton.gameObject.SetActive(value: false);
		timeLeft.gameObject.SetActive(value: false);
		errorGameObject.SetActive(value: false);
		passwordProtectedButton.gameObject.SetActive(value: false);
		ConfigurePreviewTime();
	}

	/// <summary>
	/// Shows the password button and the end countdown; a click opens the shared name window in
	/// password mode.
	/// </summary>
	public void PasswordProtected()
	{
		passwordProtectedButton.gameObject.SetActive(value: true);
		passwordProtectedButton.OnClickEvent += PasswordProtectedButton_OnClickEvent;
		configureButton.gameObject.SetActive(value: false);
		enterCombatButton.gameObject.SetActive(value: false);
		timeToStart.gameObject.SetActive(value: false);
		errorGameObject.SetActive(value: false);
		ConfigureTimeLeftToEnd();
	}

	/// <summary>
	/// Shows the error area with whatever key CanBePlayed returns for the given time, in place of
	/// the countdowns and buttons.
	/// </summary>
	public void EventHasEnded(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime)
	{
		configureButton.gameObject.SetActive(value: false);
		enterCombatButton.gameObject.SetActive(value: false);
		timeLeft.gameObject.SetActive(value: false);
		passwordProtectedButton.gameObject.SetActive(value: false);
		timeToStart.gameObject.SetActive(value: false);
		errorGameObject.SetActive(value: true);
		string key = _multiplayerEvent.CanBePlayed(_serverDateTime);
		error.SetKey(key);
	}

	private void PasswordProtectedButton_OnClickEvent(GameObject _source)
	{
		CityHud.Instance.writeNameWindow.OpenForPassword();
		CityHud.Instance.writeNameWindow.OnWriteNameEnd += PasswordEntered;
	}

	/// <summary>
	/// Unsubscribes first so that a later use of the shared name window does not call this row
	/// again. A valid password is saved to the event's data, creating that record if needed, and
	/// the game is saved before the row becomes playable.
	/// </summary>
	private void PasswordEntered(string _newPassword)
	{
		CityHud.Instance.writeNameWindow.OnWriteNameEnd -= PasswordEntered;
		if (multiplayerEvent.IsPasswordValid(_newPassword))
		{
			if (multiplayerEventData == null)
			{
				multiplayerEventData = MultiplayerEventData.NewFromMultiplayerEvent(multiplayerEvent);
				GameFSM.gameData.UpdateOrCreateMultiplayerEvent(multiplayerEventData);
			}
			multiplayerEventData.SavePassword(_newPassword);
			SaveGameManager.Instance.SaveGame();
			PlayableAndConfigurable();
		}
		else
		{
			ErrorMessageManager.Instance.ShowError(RebornLocalization.Get(INVALID_PASSWORD_ERROR_KEY));
		}
	}

	/// <summary>
	/// The poster texture goes on a new copy of the material, so other graphics that share the
	/// original material keep their texture.
	/// </summary>
	private void PosterLoadedHandler(Texture2D _poster)
	{
		Material material = new Material(eventPoster.material);
		eventPoster.material = material;
		eventPoster.material.SetTexture("_ColorTex", _poster);
	}

	public void Toggle(bool _toggle)
	{
		if (_toggle)
		{
			base.gameObject.SetActive(value: true);
		}
		else
		{
			base.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// The countdown appears only when both date strings are set and the nullable subtraction has a
	/// value; a null serverDateTime leaves it hidden. The label is filled at once, then
	/// TimeLeftToEndRepeating runs every second by method name, so renaming that method stops the
	/// timer.
	/// </summary>
	private void ConfigureTimeLeftToEnd()
	{
		bool hasDates = !string.IsNullOrEmpty(multiplayerEvent.startDate) && !string.IsNullOrEmpty(multiplayerEvent.endDate);
		timeLeft.gameObject.SetActive(value: false);
		if (hasDates)
		{
			TimeSpan? timeSpan = multiplayerEvent.GetEndDate() - serverDateTime;
			if (timeSpan.HasValue)
			{
				timeLeft.gameObject.SetActive(value: true);
				RefreshTimeLabel(timeLeftLabel, timeSpan.Value.TotalSeconds);
				InvokeRepeating("TimeLeftToEndRepeating", 0f, 1f);
			}
		}
	}

	/// <summary>
	/// Same pattern as the end countdown, but measured to the start date; with no value the start
	/// countdown is hidden.
	/// </summary>
	private void ConfigurePreviewTime()
	{
		TimeSpan? timeSpan = multiplayerEvent.GetStartDate() - serverDateTime;
		if (timeSpan.HasValue)
		{
			timeToStart.gameObject.SetActive(value: true);
			RefreshTimeLabel(timeToStartLabel, timeSpan.Value.TotalSeconds);
			InvokeRepeating("PreviewTimeRepeating", 0f, 1f);
		}
		else
		{
			timeToStart.gameObject.SetActive(value: false);
		}
	}

	/// <summary>
	/// Each tick recomputes the time left from fresh server time; at zero or below, for example an
	/// end at 12:00:00 checked at 12:00:01 gives -1 second, the row switches to the ended state and
	/// the timer stops.
	/// </summary>
	private void TimeLeftToEndRepeating()
	{
		DateTime? serverTime = TimeManager.Instance.GetServerTime();
		TimeSpan? timeSpan = multiplayerEvent.GetEndDate() - serverTime;
		RefreshTimeLabel(timeLeftLabel, timeSpan.Value.TotalSeconds);
		if (timeSpan.Value.TotalSeconds > 0.0)
		{
			RefreshTimeLabel(timeToStartLabel, timeSpan.Value.TotalSeconds);
			return;
		}
		EventHasEnded(multiplayerEvent, serverTime);
		CancelInvoke("TimeLeftToEndRepeating");
	}

	/// <summary>
	/// Counts down to the start; when zero or negative is reached, Release reevaluates the row and
	/// the timer is cancelled.
	/// </summary>
	private void PreviewTimeRepeating()
	{
		DateTime? serverTime = TimeManager.Instance.GetServerTime();
		TimeSpan? timeSpan = multiplayerEvent.GetStartDate() - serverTime;
		if (timeSpan.Value.TotalSeconds > 0.0)
		{
			RefreshTimeLabel(timeToStartLabel, timeSpan.Value.TotalSeconds);
			return;
		}
		Release(serverTime);
		CancelInvoke("PreviewTimeRepeating");
	}

	/// <summary>
	/// Seconds are cast to float before formatting.
	/// </summary>
	private void RefreshTimeLabel(Text _label, double _seconds)
	{
		string formatedDate = Task<ResourceTypes>.GetFormatedDate((float)_seconds);
		_label.text = formatedDate;
	}

	/// <summary>
	/// The base row has no difficulty choice, so costs and combat entry use NONE; subclasses
	/// override this.
	/// </summary>
	public virtual MatchDifficulties GetDifficulty()
	{
		return MatchDifficulties.NONE;
	}
}
