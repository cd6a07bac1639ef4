/*
 * A multi-view window for one fighter, driven by an FSM whose states are the detail, promote,
 * item, more-info and evolution views. Each public Open method shows the window and moves the FSM
 * into one state, passing a Hashtable with keys such as "Fighter", "ShowBackButton", "Item" and
 * "HiringCosts". When "Fighter" is null or missing, a state falls back to CurrentFighter. From the
 * detail state the user moves on to the other states, and the back button or closing the item
 * window returns to the detail state. The window also owns a fighter model that is loaded
 * asynchronously and rendered to a texture through ObjectRenderer. Close destroys the model, exits
 * the current state and closes the overlays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class FighterWindow : FENLAREXWindow
{
	/// <summary>
	/// Created and filled with states in Awake, so every Open method depends on Awake having run
	/// first.
	/// </summary>
	public FSM Fsm { get; private set; }

	/// <summary>
	/// Assigned only by PromoteViewState when it receives a fighter, and by SetCurrentFighter. The
	/// other states read it as their fallback.
	/// </summary>
	public CityFighter CurrentFighter { get; private set; }

	public Material bwMat;

	public RebornButton backBtn;

	public Text titleTxt;

	public FighterViewState fighterView;

	public PromoteViewState promoteView;

	public ItemViewState itemView;

	public MoreInfoViewState moreInfoView;

	public FighterEvolutionState evolutionState;

	/// <summary>
	/// The loaded fighter model. It is replaced when a new load finishes and destroyed by
	/// RemoveFighter.
	/// </summary>
	public GameObject FighterGO { get; private set; }

	public GameObject ItemGO { get; private set; }

	private ObjectRenderer objRenderer;

	private static readonly string FIGHTER_THUMBNAIL_CONFIG_ID = "FIGHTER_WINDOW_3D";

	private string localizedFighterStr;

	private string localizetPromoteStr;

	private string localizedItemStr;

	private string localizedMoreInfoStr;

	/// <summary>
	/// Key of the pending model request. It is empty when no request is pending and is cleared once
	/// the load finishes or RemoveFighter runs.
	/// </summary>
	private string fighterAsyncId = string.Empty;

	/// <summary>
	/// Common base of the window's states. Init caches the owning window, and Enter logs a view
	/// event named after the concrete state type.
	/// </summary>
	public abstract class FighterDetailState : FSM.FSMState
	{
		protected FighterWindow parent;

		public override void Init()
		{
			base.Init();
			parent = base.owner as FighterWindow;
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			EventTracker.Instance.UIInteraction("View", GetType().ToString(), "Window");
		}

		/// <summary>
		/// Called by Open when the window is shown again without a state change. The default does
		/// nothing.
		/// </summary>
		public virtual void ReOpen()
		{
		}
	}

	[Serializable]
	public class FighterViewState : FighterDetailState
	{
		public delegate void InitializedHandler();

		public FighterDetailView fighterView;

		private CityFighter fighter;

		public event InitializedHandler OnInitialize;

		public override void Init()
		{
			base.Init();
			fighterView.Setup(parent);
			fighterView.gameObject.SetActive(false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			// The Hashtable indexer returns null for a missing key, so entering from the back
			// button, which passes no "Fighter", shows CurrentFighter.
			fighter = (_parameters["Fighter"] as CityFighter);
			if (fighter == null)
			{
				fighter = parent.CurrentFighter;
			}
			parent.SetWindowTitle(RebornLocalization.Get("GLADIATOR_DETAIL"));
			// "ShowBackButton" is optional here, but the promote, more-info and evolution states
			// unbox it directly and fail if it is absent.
			if (_parameters.ContainsKey("ShowBackButton"))
			{
				parent.ToggleBackButton((bool)_parameters["ShowBackButton"]);
			}
			fighterView.Open(fighter);
			// These subscriptions are removed again in Exit; each Enter must be paired with an
			// Exit, or the handlers would fire twice.
			fighterView.moreStatsBtn.OnClickEvent += OnMoreStatsTouch;
			fighterView.evolutionBtn.OnClickEvent += OnEvolutionTouch;
			FighterDetailItemSelect.onItemInfo += OnItemDetailTouch;
			FighterDetailConsumableSelect.onItemInfo += OnConsumableDetailTouch;
			if (this.OnInitialize != null)
			{
				this.OnInitialize();
			}
		}

		public override void ReOpen()
		{
			// Prefers the fighter the view is currently showing, and falls back to the one passed
			// on the last Enter.
			CityFighter _fighter = (!(fighterView.CurrentFighter != null)) ? fighter : fighterView.CurrentFighter;
			fighterView.Open(_fighter);
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			// The view closes without animation only when moving to the item view. A null next
			// state, as sent by Close, and every other state close it with animation.
			bool _withAnimation = _nextState == null || _nextState != parent.itemView;
			fighterView.Close(_withAnimation);
			fighterView.moreStatsBtn.OnClickEvent -= OnMoreStatsTouch;
			fighterView.evolutionBtn.OnClickEvent -= OnEvolutionTouch;
			FighterDetailItemSelect.onItemInfo -= OnItemDetailTouch;
			FighterDetailConsumableSelect.onItemInfo -= OnConsumableDetailTouch;
		}

		private void OnMoreStatsTouch(GameObject _source)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("ShowBackButton", true);
			// An owned fighter has no hiring costs.
			hashtable.Add("HiringCosts", null);
			Hashtable _parameters = hashtable;
			// MoreInfoViewState casts the null "HiringCosts" to a null array and reads "Fighter"
			// as missing, so it shows CurrentFighter as an owned fighter.
			fsm.ChangeState(parent.moreInfoView, _parameters);
		}

		private void OnEvolutionTouch(GameObject _source)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("ShowBackButton", true);
			Hashtable _parameters = hashtable;
			fsm.ChangeState(parent.evolutionState, _parameters);
		}

		private void OnItemDetailTouch(EquipableItemData _item)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("Item", _item);
			hashtable.Add("ShowBackButton", true);
			Hashtable _parameters = hashtable;
			fsm.ChangeState(parent.itemView, _parameters);
		}

		private void OnConsumableDetailTouch(ConsumableItemData _item)
		{
			Hashtable hashtable = new Hashtable();
			hashtable.Add("Item", _item);
			hashtable.Add("ShowBackButton", true);
			Hashtable _parameters = hashtable;
			fsm.ChangeState(parent.itemView, _parameters);
		}
	}

	[Serializable]
	public class PromoteViewState : FighterDetailState
	{
		public FighterPromoteView promoteView;

		private bool isPromotion;

		public override void Init()
		{
			base.Init();
			promoteView.Setup(parent);
			promoteView.gameObject.SetActive(false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			// This key is required: unboxing a missing entry throws a NullReferenceException. Both
			// promote entry points supply it.
			parent.ToggleBackButton((bool)_parameters["ShowBackButton"]);
			bool levelUpAnimation = false;
			if (_parameters.ContainsKey("LevelUpAnimation"))
			{
				levelUpAnimation = (bool)_parameters["LevelUpAnimation"];
			}
			TrainingBuilding trainingBuilding = null;
			if (_parameters.ContainsKey("TrainingBuilding"))
			{
				trainingBuilding = (_parameters["TrainingBuilding"] as TrainingBuilding);
			}
			bool isNewFighter = false;
			if (_parameters.ContainsKey("NewFighter"))
			{
				isNewFighter = (bool)_parameters["NewFighter"];
			}
			string fromScene = null;
			if (_parameters.ContainsKey("FromWhere"))
			{
				fromScene = (string)_parameters["FromWhere"];
			}
			// Clicking the background closes the window only when there is no level-up animation,
			// no pending skill selection and no new fighter.
			parent.closeIfBackgroundIsClicked = (!levelUpAnimation && GameFSM.gameData.pendingSkillsToSelect.Count <= 0 && !isNewFighter);
			CityFighter cityFighter = _parameters["Fighter"] as CityFighter;
			if (cityFighter == null)
			{
				cityFighter = parent.CurrentFighter;
			}
			else
			{
				// A fighter passed in becomes CurrentFighter, so later states that receive no
				// fighter fall back to it.
				parent.CurrentFighter = cityFighter;
			}
			if (levelUpAnimation)
			{
				// During a level-up animation, promotion is tested against the relative level one
				// below the current one; for example, relative level 5 is checked as 4.
				isPromotion = FighterManager.Instance.CanPromote(cityFighter.GetRank(false), cityFighter.Data.GetRelativeLevel(false) - 1);
			}
			else
			{
				isPromotion = FighterManager.Instance.CanPromote(cityFighter.Data);
			}
			// Title precedence: new fighter first, then promotion, then level up.
			if (isNewFighter)
			{
				parent.SetWindowTitle(RebornLocalization.Get("NEW_FIGHTER"));
			}
			else if (isPromotion)
			{
				parent.SetWindowTitle(RebornLocalization.Get("_PROMOTE"));
			}
			else
			{
				parent.SetWindowTitle(RebornLocalization.Get("LEVEL_UP"));
			}
			promoteView.Open(parent.CurrentFighter, levelUpAnimation, trainingBuilding, isNewFighter, fromScene);
			ReOpen();
		}

		public override void ReOpen()
		{
			promoteView.ReOpen();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			promoteView.Close();
		}
	}

	[Serializable]
	public class ItemViewState : FighterDetailState
	{
		public override void Init()
		{
			base.Init();
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			// Closes the 3D render while the item window is shown.
			if (parent.objRenderer != null)
			{
				parent.objRenderer.Close(_withAnimation: true);
			}
			// The runtime type of "Item" picks the Open overload. Any other type opens nothing,
			// but the close handler is still subscribed.
			if (_parameters["Item"] is EquipableItemData)
			{
				CityHud.Instance.itemDetailInfoWindow.Open(_parameters["Item"] as EquipableItemData);
			}
			else if (_parameters["Item"] is ConsumableItemData)
			{
				CityHud.Instance.itemDetailInfoWindow.Open(_parameters["Item"] as ConsumableItemData);
			}
			// Closing the item window runs OnBackTouch, which returns to the detail view. Exit
			// removes this handler again.
			CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow += parent.OnBackTouch;
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			CityHud.Instance.itemDetailInfoWindow.OnCloseItemWindow -= parent.OnBackTouch;
		}
	}

	[Serializable]
	public class MoreInfoViewState : FighterDetailState
	{
		public MoreInfoView moreInfoView;

		public override void Init()
		{
			base.Init();
			moreInfoView.Setup(parent);
			moreInfoView.gameObject.SetActive(false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			parent.SetWindowTitle(RebornLocalization.Get("MORE_INFO"));
			parent.ToggleBackButton((bool)_parameters["ShowBackButton"]);
			CityFighter cityFighter = _parameters["Fighter"] as CityFighter;
			if (cityFighter == null)
			{
				cityFighter = parent.CurrentFighter;
			}
			// A missing or null "HiringCosts" becomes a null array; the hiring entry point passes
			// the real costs.
			moreInfoView.Open(cityFighter, (FENLAREXResourcesCollection[])_parameters["HiringCosts"]);
			ReOpen();
		}

		public override void ReOpen()
		{
			moreInfoView.ReOpen();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			moreInfoView.Close();
		}
	}

	[Serializable]
	public class FighterEvolutionState : FighterDetailState
	{
		public FighterEvolutionView evolutionView;

		public override void Init()
		{
			base.Init();
			// This tracking call sits in Init, whereas the base Enter logs on every entry.
			EventTracker.Instance.UIInteraction("Button", "Evoution_Win", "True");
			evolutionView.Setup(parent);
			evolutionView.gameObject.SetActive(false);
		}

		public override void Enter(Hashtable _parameters)
		{
			base.Enter(_parameters);
			parent.SetWindowTitle(RebornLocalization.Get("_EVOLUTION"));
			parent.ToggleBackButton((bool)_parameters["ShowBackButton"]);
			CityFighter cityFighter = _parameters["Fighter"] as CityFighter;
			if (cityFighter == null)
			{
				cityFighter = parent.CurrentFighter;
			}
			// The evolution view receives the fighter's data rather than the CityFighter itself.
			evolutionView.Open(cityFighter.Data);
			ReOpen();
		}

		public override void ReOpen()
		{
			evolutionView.ReOpen();
		}

		public override void Exit(FSM.FSMState _nextState)
		{
			base.Exit(_nextState);
			evolutionView.Close();
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Finds the render camera by tag. If no object has that tag, FindWithTag returns null and
		// Awake throws.
		objRenderer = GameObject.FindWithTag("RenderToTextureCamera").GetComponent<ObjectRenderer>();
		backBtn.OnClickEvent += OnBackTouch;
		Fsm = FSM.CreateFSM(this);
		Fsm.AddFSMState(fighterView, promoteView, itemView, moreInfoView, evolutionState);
	}

	/// <summary>
	/// Shows the window again and lets the current state refresh itself. A state must already have
	/// been entered, or the cast yields null.
	/// </summary>
	public override void Open()
	{
		base.Open();
		(Fsm.GetCurrentState() as FighterDetailState).ReOpen();
	}

	/// <summary>
	/// Every Open method calls base.Open before switching the FSM, so the window is visible when
	/// the state's Enter runs.
	/// </summary>
	public void OpenWithOwnedFighter(CityFighter _fighter)
	{
		base.Open();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Fighter", _fighter);
		hashtable.Add("ShowBackButton", false);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(fighterView, _parameters);
	}

	/// <summary>
	/// Goes straight to the more-info view, with the costs shown for a fighter that can be hired.
	/// </summary>
	public void OpenWithHiringFighter(CityFighter _fighter, FENLAREXResourcesCollection[] _hiringCosts)
	{
		base.Open();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Fighter", _fighter);
		hashtable.Add("ShowBackButton", false);
		hashtable.Add("HiringCosts", _hiringCosts);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(moreInfoView, _parameters);
	}

	public void OpenEvolution(CityFighter _fighter)
	{
		base.Open();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Fighter", _fighter);
		hashtable.Add("ShowBackButton", false);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(evolutionState, _parameters);
	}

	/// <summary>
	/// Unlike the other entry points, the caller chooses whether the back button is shown.
	/// </summary>
	public void OpenPromoteFighter(CityFighter _fighter, bool _levelUpAnimation, TrainingBuilding _trainingBuilding, bool _backButton, string _fromWhere)
	{
		base.Open();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Fighter", _fighter);
		hashtable.Add("ShowBackButton", _backButton);
		hashtable.Add("LevelUpAnimation", _levelUpAnimation);
		hashtable.Add("TrainingBuilding", _trainingBuilding);
		hashtable.Add("FromWhere", _fromWhere);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(promoteView, _parameters);
	}

	public void OpenPromoteFighterWithNewFighter(CityFighter _fighter)
	{
		base.Open();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Fighter", _fighter);
		hashtable.Add("ShowBackButton", false);
		hashtable.Add("NewFighter", true);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(promoteView, _parameters);
	}

	public void OpenFighterWriteNameView(FighterData _fighter, params Text[] _textsToModify)
	{
		base.Open();
		// The handler is declared as null first so the lambda can refer to itself. It unsubscribes
		// after the first name arrives, so the name is set once per opening.
		WriteTextWindow writeNameWindow = CityHud.Instance.OpenWriteTextWindow(_fighter.name, "NAME_FIGHTER_TITLE", FighterManager.FIGHTER_NAME_MAX_LENGH, null, _textsToModify);
		WriteTextWindow.WriteNameEndHandler writenameEnds = null;
		writenameEnds = delegate(string _newName)
		{
			_fighter.SetFighterName(_newName);
			writeNameWindow.OnWriteNameEnd -= writenameEnds;
		};
		writeNameWindow.OnWriteNameEnd += writenameEnds;
	}

	public void OpenItemView(EquipableItemData _itemData)
	{
		base.Open();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("Item", _itemData);
		hashtable.Add("ShowBackButton", false);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(itemView, _parameters);
	}

	public void SetWindowTitle(string _txt)
	{
		titleTxt.text = _txt;
		titleTxt.ArabicFix();
	}

	public void ToggleBackButton(bool _show)
	{
		backBtn.gameObject.SetActive(_show);
	}

	/// <summary>
	/// Order: base close, then destroy the model and item, exit the current state, close both
	/// overlays and finally the renderer.
	/// </summary>
	public override void Close(bool _withAnimation)
	{
		base.Close(_withAnimation);
		RemoveFighter();
		RemoveItem();
		// Calls Exit directly with null instead of changing state, so the detail view closes with
		// animation and drops its event handlers.
		Fsm.GetCurrentState().Exit(null);
		fighterView.fighterView.itemsOverlay.Close(_withAnimation: false);
		fighterView.fighterView.consumableOverlay.Close();
		if (objRenderer != null)
		{
			objRenderer.Close(_withAnimation: true);
		}
	}

	/// <summary>
	/// Loads the model, then sizes the render texture from the destination rect in pixels. For a
	/// newly loaded model it also adds orbit rotation, enables the Animator, opens the render and
	/// makes the model look at the camera. The callback receives both the model and the texture.
	/// </summary>
	public void InstantiateAndRenderFighter(FighterData _fighter, RectTransform _renderDesitnation, Action<GameObject, Texture> _callback)
	{
		InstantiateFighter(_fighter, delegate(GameObject x, bool justInstantiated)
		{
			objRenderer.ShowPlane = true;
			Vector2 rectTransformSizeInPixels = ObjectRenderer.GetRectTransformSizeInPixels(CityHud.Instance.hudCamera, _renderDesitnation);
			if (justInstantiated)
			{
				OrbitalObject orbitalObject = FighterGO.AddComponent<OrbitalObject>();
				orbitalObject.ToggleRotateArroundCenterOfMass();
				Animator component = FighterGO.GetComponent<Animator>();
				component.enabled = true;
				Texture texture = objRenderer.OpenInstantiated(FighterGO, FIGHTER_THUMBNAIL_CONFIG_ID, (int)rectTransformSizeInPixels.x, (int)rectTransformSizeInPixels.y, 15f, 10f, 30f);
				FighterGO.GetComponent<FighterCityController>().ToogleLookAt(objRenderer.Cam.transform);
				_callback(FighterGO, texture);
			}
			else
			{
				objRenderer.SetCameraAttributes(15f, 10f, 30f);
				objRenderer.CreateRenderTexture((int)rectTransformSizeInPixels.x, (int)rectTransformSizeInPixels.y);
				_callback(FighterGO, objRenderer.GetRenderTexture());
			}
		});
	}

	/// <summary>
	/// Any existing model and item are removed first. The request key is built as, e.g., id "17"
	/// giving "17_DETAIL". The callback destroys any model still present before storing the new
	/// one, and it always reports the model as newly instantiated.
	/// </summary>
	public void InstantiateFighter(FighterData _fighter, Action<GameObject, bool> _callback)
	{
		RemoveItem();
		RemoveFighter();
		fighterAsyncId = _fighter.id + "_DETAIL";
		FighterManager.Instance.InstantiateAsyncFighter(fighterAsyncId, _fighter, true, false, delegate(GameObject go, FighterData y)
		{
			if (FighterGO != null)
			{
				UnityEngine.Object.Destroy(FighterGO);
			}
			FighterGO = go;
			FighterGO.name = _fighter.id;
			_callback(FighterGO, true);
			fighterAsyncId = string.Empty;
		}, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
	}

	/// <summary>
	/// Cancels any pending load before destroying the model, so a late result cannot recreate it
	/// after removal.
	/// </summary>
	public void RemoveFighter()
	{
		FighterManager.Instance.RemoveAsyncRequest(fighterAsyncId);
		fighterAsyncId = string.Empty;
		if (FighterGO != null)
		{
			UnityEngine.Object.Destroy(FighterGO);
		}
		FighterGO = null;
	}

	public void RemoveItem()
	{
		if (ItemGO != null)
		{
			UnityEngine.Object.Destroy(ItemGO);
		}
	}

	/// <summary>
	/// Only replaces CurrentFighter; it does not re-render or reopen any state.
	/// </summary>
	public void SetCurrentFighter(CityFighter _fighter)
	{
		if (CurrentFighter != _fighter)
		{
			CurrentFighter = _fighter;
		}
	}

	/// <summary>
	/// Marks every task of this fighter that is waiting for manual completion as completed.
	/// </summary>
	private void CheckForEndedTasks(CityFighter _fighter)
	{
		List<Task<TaskTypes>> activeTasks = TaskManager<TaskTypes>.Instance.GetActiveTasks(_fighter, Status.WAITING_MANUAL_COMPLETE);
		foreach (Task<TaskTypes> item in activeTasks)
		{
			item.ChangeStatus(Status.COMPLETED, false);
		}
	}

	/// <summary>
	/// Does nothing when the object has no RebornButton.
	/// </summary>
	public void ToggleButton(GameObject _button, bool _toggle)
	{
		RebornButton component = _button.GetComponent<RebornButton>();
		if (component != null)
		{
			component.interactable = _toggle;
		}
	}

	/// <summary>
	/// Ignores the source and returns to the detail view with the back button hidden. Because no
	/// "Fighter" is passed, that view falls back to CurrentFighter.
	/// </summary>
	private void OnBackTouch(GameObject _source)
	{
		Hashtable hashtable = new Hashtable();
		hashtable.Add("ShowBackButton", false);
		Hashtable _parameters = hashtable;
		Fsm.ChangeState(fighterView, _parameters);
	}
}
