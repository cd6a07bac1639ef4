/*
 * One card in the combat roster. It shows a fighter's class, name, health, power, up to two skill
 * previews and a thumbnail, and it runs a small state machine for choosing and placing that
 * fighter. Initialize registers the card by fighter id in a static lookup, hooks the class
 * restrictions, sets the busy, locked and dead looks, and requests an async fighter instance.
 * FighterLoaded then fills in power and the tooltip, and only then wires up the click handler.
 * Clicks, placement events from CombatManager and restriction refreshes move the card between
 * states. A static CurrentSelected holds the card currently waiting to be placed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CombatFighterInfo : MonoBehaviour 
{

	public Color maxCapacityColor = Color.red;
	/// <summary>
	/// Keyed by fighter id. Add throws if two cards are initialized with the same id, and OnDestroy
	/// on any card sets the whole map to null.
	/// </summary>
	public static Dictionary<string, CombatFighterInfo> CombatFighterInfos { get; private set;}

	public Image classIcon;
	public Text fighterName;
	public Text power;
	public SkillPreviewInfo skillPreviewSlot1;
	public SkillPreviewInfo skillPreviewSlot2;
	public Thumbnail fighterThumbnail;
	public Slider life;
	public Slider maxClampedLife;
	public GameObject alreadyPlacedMarker;
	public RebornButton button;
	public FighterStatusUI status;
	/// <summary>
	/// These graphics get dimmed or switched to the grayscale material; their starting colors are
	/// captured into originalColors in Initialize.
	/// </summary>
	public MaskableGraphic[] graphicsToDisableIfBusy;
	public FighterTooltipButton tooltipButton;
	public GameObject healthAndPower;
	public Material blackAndWhiteMaterial;
	public GameObject backgroundWhenPlaced;
	public GameObject lockIcon;
	public GameObject deadIcon;

	FighterData fighterData;
	FighterClassRestrictionsSV quantityRestriction;
	FighterClassRestrictionsSV generalQuantityRestriction;
	bool isBusy;
	/// <summary>
	/// Shared by all cards, so selecting one card cancels the previous card's pending selection.
	/// </summary>
	static CombatFighterInfo CurrentSelected;
	enum STATE {NON_PLACED, WAITING_TO_BE_PLACED, BEING_PLACED, ALREADY_PLACED, NOT_AVAILABLE, MAXIMUM_REACHED, DEAD}
	STATE state;
	AbstractFighter alreadyAddedFighter;

	/// <summary>
	/// Restore point for ToggleSelected; only graphics from graphicsToDisableIfBusy are stored
	/// here.
	/// </summary>
	Dictionary<MaskableGraphic, Color> originalColors = new Dictionary<MaskableGraphic, Color>();
	private static readonly string THUMBNAIL_CONFIG_ID = "COMBAT";

	/// <summary>
	/// Key for the async fighter load, built as id + "_UI", so OnDisable can cancel that request.
	/// </summary>
	string asyncRequest = string.Empty;



	void OnEnable()
	{
		CombatManager.Instance.placeFighterState.OnFighterPlaced += HandleOnFighterPlaced;
		CombatManager.Instance.OnFighterAdded += HandleOnFighterAdded;
	}

	void OnDisable()
	{
		// The null check lets this run even when CombatManager.Instance no longer exists; the
		// placed fighter's click hook is released separately.
		if(CombatManager.Instance != null)
		{
			CombatManager.Instance.placeFighterState.OnFighterPlaced -= HandleOnFighterPlaced;
			CombatManager.Instance.OnFighterAdded -= HandleOnFighterAdded;	
		}

		if(alreadyAddedFighter != null)
		{			
			alreadyAddedFighter.OnClickedUp -= PlacedFighterClicked;
		}

		FighterManager.Instance.RemoveAsyncRequest(asyncRequest);
	}

	void OnDestroy()
	{
		fighterThumbnail.DestroyThumbnail();
		CombatFighterInfos = null;
	}

	public void Initialize(FighterData _fighter)
	{

		if(CombatFighterInfos == null)
		{
			CombatFighterInfos = new Dictionary<string, CombatFighterInfo>();
		}

		CombatFighterInfos.Add(_fighter.id, this);


		// The card starts out unplaced and alive; later steps override this if the fighter is
		// already on the field or dead.
		SetAsPlaced(false);
		deadIcon.gameObject.SetActive(false);

		// One restriction covers this fighter's class and one covers all classes. Either may be
		// null, and both trigger the same re-evaluation on refresh.
		quantityRestriction = CombatManager.Instance.GetFighterClassRestriction(_fighter.type);
		generalQuantityRestriction = CombatManager.Instance.GetFighterClassRestriction(FighterTypes.ALL);
		if(quantityRestriction != null)
		{
			quantityRestriction.OnRefresh += OnQuantityRestrictionRefresh;
		}

		if (generalQuantityRestriction != null)
		{
			generalQuantityRestriction.OnRefresh += OnGeneralQuantityRestrictionRefresh;
		}

		Sprite classSprite = FighterManager.Instance.GetClassSprite(_fighter.type);
		classIcon.sprite = classSprite;
		fighterName.text = _fighter.name;

		fighterName.ArabicFix();

		life.normalizedValue = _fighter.normalizedHealth;

		foreach (var item in graphicsToDisableIfBusy)
		{
			originalColors.Add(item, item.color);
		}

		

		// Skills alternate between the two slots by count parity, so a third loadable skill goes
		// to slot 1 again. Skills that fail to load are skipped and not counted.
		int skillCount = 0;
		foreach (var item in _fighter.activeSkills)
		{			
			string skillId = item.Key;
			SkillScriptableObject skill = FighterManager.Instance.LoadSkill(skillId, false);
			if(skill == null)
			{
				continue;
			}
			SkillPreviewInfo skillPreview = null;
			if(skillCount % 2 == 0)
			{
				skillPreview = skillPreviewSlot1;
			}
			else
			{
				skillPreview = skillPreviewSlot2;
			}

            skillPreview.Initialize(skill as ActiveSkillSO, _fighter);


			skillCount ++;

		}
		

		// Hides unused slots: zero skills hides both, one skill hides slot 2.
		if(skillCount == 0)
		{
			skillPreviewSlot1.ToggleOff();
			skillPreviewSlot2.ToggleOff();
		}
		else if(skillCount == 1)
		{
			skillPreviewSlot2.ToggleOff();
		} 

		if(tooltipButton == null)
		{
			tooltipButton = GetComponent<FighterTooltipButton>();
		}



		// Covers a roster opened after this fighter is already on the field.
		AbstractFighter alreadyPlaced = CombatManager.Instance.GetFighter(_fighter.id, false);
		if(alreadyPlaced != null){
			AlreadyPlaced(alreadyPlaced);
		}
			
		// In the multiplayer event config match type, status is ignored, so the card is never busy
		// and the life bar is hidden.
		bool _isMultiPlayerEventShadowBattle = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG;

		// status.Initialize reports whether the fighter is busy. A busy card shows the status
		// panel instead of health and power and becomes NOT_AVAILABLE.
		isBusy = !_isMultiPlayerEventShadowBattle && status.Initialize(_fighter);


		if(isBusy)
		{
			ToggleAvailable(false);			
			healthAndPower.gameObject.SetActive(false);
			status.gameObject.SetActive(true);
		}
		else
		{
			healthAndPower.gameObject.SetActive(true);
			status.gameObject.SetActive(false);
			OnQuantityRestrictionRefresh();
			OnGeneralQuantityRestrictionRefresh();

			if(_isMultiPlayerEventShadowBattle)
			{
				life.gameObject.SetActive(false);
			}
		}

		// A class restriction with quantity 0 shows the lock icon. HandleOnClickEvent uses that
		// icon to pick the locked message over the capacity message.
		if(quantityRestriction != null && quantityRestriction.quantity == 0)
		{
			SetAsLocked(true);
		}
		else
		{
			SetAsLocked(false);
		}


		// The dead look applies only to non-busy fighters outside the multiplayer event type. It
		// runs after the other setup so DEAD is the final state.
		if(_fighter.IsDead() && !isBusy && !_isMultiPlayerEventShadowBattle)
		{
			SetAsDead();
		}

		asyncRequest = _fighter.id + "_UI";		
		Dictionary<StatType, float> fighterStatBonus = CombatManager.Instance.MatchSnapshot.playerInfo.fighterStatBonus;
		FighterManager.Instance.InstantiateAsyncFighter(asyncRequest, _fighter, true, false, FighterLoaded, fighterStatBonus,
			FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY,FIGHTER_PREFABS.STATS);

	}


	/// <summary>
	/// Re-syncs the card with the battlefield, and dead takes priority. Otherwise, a fighter found
	/// in CombatManager marks the card placed and copies its life percentage. A fighter not found
	/// is re-checked for busy status and, if free, reset to NON_PLACED. This relies on fighterData,
	/// which is set only once FighterLoaded has run.
	/// </summary>
	public void Refresh()
	{
		bool _isDead = fighterData.IsDead() || (alreadyAddedFighter != null && alreadyAddedFighter.IsDead());
		if(_isDead)
		{
			SetAsDead();
		}
		else
		{
			AbstractFighter alreadyPlaced = CombatManager.Instance.GetFighter(fighterData.id, false);
			if(alreadyPlaced != null){
				AlreadyPlaced(alreadyPlaced);
				life.value = alreadyPlaced.MyLifeModule.GetPercentage();
			}
			else
			{
				bool _isMultiPlayerEventShadowBattle = CombatManager.Instance.MatchSnapshot.type == MatchTypes.MULTIPLAYER_EVENT_CONFIG;
				isBusy = !_isMultiPlayerEventShadowBattle && status.Initialize(fighterData);

				if(!isBusy)
				{
					PlacingCancelled();
				}
			}
				
			OnGeneralQuantityRestrictionRefresh();
		}
	}


	/// <summary>
	/// Callback for the async instance request. It stores the data, reads power from the instance's
	/// stats and fills the tooltip and thumbnail. Clicks are subscribed only here, so the card
	/// ignores clicks until loading finishes.
	/// </summary>
	void FighterLoaded(GameObject _fighterInstance, FighterData _fighterData)
	{
		 
		fighterData = _fighterData;
		FighterStats stats = _fighterInstance.GetComponent<FighterStatsMonobehaviourWrapper>().fighterStats;

		power.text = stats.GetPower(false).ToString();
		power.ArabicFix();

		tooltipButton.fighterData = _fighterData;
		tooltipButton.power = stats.GetPower(false);
		tooltipButton.fighterStatBonus = CombatManager.Instance.MatchSnapshot.playerInfo.fighterStatBonus;
		tooltipButton.fighterStats = stats;

		fighterThumbnail.TakeSnapshot(_fighterData.id, _fighterInstance, THUMBNAIL_CONFIG_ID);

		button.OnClickEvent += HandleOnClickEvent;




	}

	/// <summary>
	/// A card being placed ignores clicks. Any other selected card that is not mid-placement is
	/// cancelled first. Clicking the selected card again only cancels it, because isDifferent stays
	/// false. Otherwise NON_PLACED starts placement, ALREADY_PLACED removes the fighter, and
	/// NOT_AVAILABLE or MAXIMUM_REACHED shows an error.
	/// </summary>
	void HandleOnClickEvent (GameObject _source)
	{

		if(state == STATE.BEING_PLACED)
		{
			return;
		}

		bool isDifferent = true;
		if(CurrentSelected != null)
		{
			if(CurrentSelected == this)
			{
				isDifferent = false;
			}

			if(CurrentSelected.state != STATE.BEING_PLACED)
			{
				CurrentSelected.PlacingCancelled();
			}

		}
		if(isDifferent)
		{
			if(state == STATE.NON_PLACED)
			{
				WaitingTobePlaced();
			}
			else if(state == STATE.WAITING_TO_BE_PLACED)
			{
				PlacingCancelled();
			}
			else if(state == STATE.ALREADY_PLACED)
			{
				RemoveFighter(fighterData);
			}
			else if(state == STATE.NOT_AVAILABLE)
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_NOT_AVAILABLE"));
			}
			else if(state == STATE.MAXIMUM_REACHED)
			{
				// MAXIMUM_REACHED covers both the capacity case and the locked case; the lock icon
				// tells them apart.
				if(!lockIcon.activeSelf)
				{
					string _localizedFighterType = RebornLocalization.Get(fighterData.type.ToString());
					string errorMessage = RebornLocalization.Get("MAX_FIGHTERS_CAPACITY", _localizedFighterType);
					ErrorMessageManager.Instance.ShowError(errorMessage);
				}
				else
				{
					string _errorMessage = RebornLocalization.Get("FIGHTER_TYPE_LOCKED");
					ErrorMessageManager.Instance.ShowError(_errorMessage);
				}
			}

		}
	}

	void HandleOnFighterPlaced(FighterData _fighter, bool _isPlayer)
	{
		// Compared by reference. Only the player's placement of this exact data object moves the
		// card to BEING_PLACED.
		if(_fighter == fighterData)
		{
			if(_isPlayer)
			{
				BeingPlaced();				
			}

		}
	}

	void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
	{
		// Matched by id once the fighter exists on the field; fighterData is null until loading
		// finishes, hence the check.
		if(fighterData != null && _fighter.HasData() && _fighter.Data.id == fighterData.id)
		{
			if(_isPlayer)
			{
				AlreadyPlaced(_fighter);
			}			
		}
	}

	/// <summary>
	/// Clicking the placed fighter in the world removes it, but only while no card is selected and
	/// this card is active in the hierarchy.
	/// </summary>
	void PlacedFighterClicked(AbstractFighter _who)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		if(CurrentSelected == null)
		{
			RemoveFighter(_who.Data);
		}
	}

	/// <summary>
	/// Re-evaluates capacity, skipping busy cards, cards with no class restriction and the selected
	/// card. If either restriction fails, an idle card becomes MAXIMUM_REACHED and a waiting card
	/// is cancelled. If both pass, a MAXIMUM_REACHED card returns to NON_PLACED. Placed and dead
	/// cards are left alone.
	/// </summary>
	void OnQuantityRestrictionRefresh()
	{
		if(isBusy || quantityRestriction == null)
		{
			return;
		}

		if(CurrentSelected == this)
		{
			return;
		}

		bool _restrictionMet = quantityRestriction.IsMeetingRestriction() && (generalQuantityRestriction == null || generalQuantityRestriction.IsMeetingRestriction());

		if(!_restrictionMet)
		{
			if(state == STATE.NON_PLACED)
			{
				ToggleBecauseMaxCapapacity(true);
			}
			else if(state == STATE.WAITING_TO_BE_PLACED)
			{
				PlacingCancelled();
			}
		}
		else 
		{
			if(state == STATE.MAXIMUM_REACHED)
			{
				ToggleBecauseMaxCapapacity(false);
			}
		} 
	}

	void OnGeneralQuantityRestrictionRefresh ()
	{
		OnQuantityRestrictionRefresh();
	}

	/// <summary>
	/// Makes this the selected card and hands placement to CombatManager with this fighter's data.
	/// </summary>
	void WaitingTobePlaced()
	{
		state = STATE.WAITING_TO_BE_PLACED;
		CurrentSelected = this;
		ToggleSelected(true);
		ToggleBW(false);
		CombatManager.Instance.GoToPlaceFighter(fighterData);
		RefreshQuantityIcon();
	}

	/// <summary>
	/// Returns the card to NON_PLACED and puts CombatManager back into idle. For a waiting card it
	/// also cancels the async request keyed by the bare fighter id.
	/// </summary>
	void PlacingCancelled()
	{
		if(state == STATE.WAITING_TO_BE_PLACED)
		{
			FighterManager.Instance.RemoveAsyncRequest(fighterData.id);
		}

		state = STATE.NON_PLACED;
		CurrentSelected = null;
		CombatManager.Instance.GoToIdleState();

		ToggleSelected(false);
		ToggleBW(false);
		ToggleBecauseMaxCapapacity(false);
		RefreshQuantityIcon();
	}

	/// <summary>
	/// Undoes a placement: releases the world click hook, resets the look and tells CombatManager
	/// to drop the fighter id from its temporary list.
	/// </summary>
	void RemoveFighter(FighterData _fighter)
	{
		if(_fighter == null)
		{
			return;
		}

		alreadyAddedFighter.OnClickedUp -= PlacedFighterClicked;
		alreadyAddedFighter = null;
		state = STATE.NON_PLACED;
		CurrentSelected = null;
		ToggleSelected(false);
		ToggleBW(false);
		SetAsPlaced(false);
		RefreshQuantityIcon();
		CombatManager.Instance.RemoveFighterFromTempList(_fighter.id);
	}

	void BeingPlaced()
	{
		state = STATE.BEING_PLACED;
		ToggleSelected(true);
		ToggleBW(false);
	}

	void AlreadyPlaced(AbstractFighter _fighter)
	{
		state = STATE.ALREADY_PLACED;
		CurrentSelected = null;
		alreadyAddedFighter = _fighter;
		// Unsubscribing before subscribing keeps a single handler when the same fighter is marked
		// placed again, as Refresh can do.
		alreadyAddedFighter.OnClickedUp -= PlacedFighterClicked;
		alreadyAddedFighter.OnClickedUp += PlacedFighterClicked;
		SetAsPlaced(true);
	}

	/// <summary>
	/// OnQuantityRestrictionRefresh reads the state set here to decide whether to undo it later.
	/// </summary>
	void ToggleBecauseMaxCapapacity(bool _maxCapacity)
	{
		if(_maxCapacity)
		{
			state = STATE.MAXIMUM_REACHED;
		}
		else
		{
			state = STATE.NON_PLACED;
		}

		ToggleBW(_maxCapacity);
		RefreshQuantityIcon();
	}

	void SetAsDead()
	{		
		state = STATE.DEAD;
		SetAsPlaced(false);
		ToggleSelected(false);
		ToggleBW(true);
		life.gameObject.SetActive(false);
		deadIcon.gameObject.SetActive(true);
	}

	void SetAsPlaced(bool _selected)
	{
		alreadyPlacedMarker.gameObject.SetActive(_selected);
		backgroundWhenPlaced.gameObject.SetActive(_selected);
	}

	void ToggleAvailable(bool _toggle)
	{
		ToggleSelected(!_toggle);//when available, we dont want to selected because this method
		//is called to disable the objec
		ToggleBW(!_toggle);
		if(!_toggle)
		{
			state = STATE.NOT_AVAILABLE;
			life.gameObject.SetActive(false);
		}		
		else
		{
			state = STATE.NON_PLACED;
			life.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Selecting dims each tracked graphic by setting its HSB brightness to 0.5, starting from the
	/// stored original color. Deselecting restores the stored color, and destroyed graphics are
	/// skipped.
	/// </summary>
	void ToggleSelected(bool _toggle)
	{
		foreach (var item in originalColors)
		{
			if(item.Key == null) continue;

			if(_toggle)
			{
				HSBColor newColor = new HSBColor(item.Value);
				newColor.b = 0.5F;
				item.Key.color = newColor.ToColor();
			}
			else
			{
				item.Key.color = item.Value;
			}
		}
	}

	/// <summary>
	/// Switches tracked graphics to the grayscale material, or back to null for the default
	/// material.
	/// </summary>
	public void ToggleBW(bool _toggle)
	{
		foreach (var item in originalColors)
		{
			if(item.Key == null) continue;

			if(_toggle)
			{
				item.Key.material = blackAndWhiteMaterial;
			}		
			else
			{
				item.Key.material = null;
			}
		}

	}

	public void SetAsLocked(bool _toggle)
	{				
		lockIcon.SetActive(_toggle);		
	}

	/// <summary>
	/// The class icon is tinted only in MAXIMUM_REACHED; every other state restores white.
	/// </summary>
	void RefreshQuantityIcon()
	{
		if(classIcon != null)
		{
			if(state == STATE.MAXIMUM_REACHED)
			{
				classIcon.color = maxCapacityColor;
			}
			else
			{
				classIcon.color = Color.white;
			}
		}
	}

}
