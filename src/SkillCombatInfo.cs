/*
 * Controls one skill button in combat for a fighter, or an icon-only entry when no fighter is
 * given. Initialize subscribes to fighter, skill-point, skills-manager and combat-manager events,
 * and OnDisable removes the same handlers. The button greys out when the player's points are below
 * the skill's final cost, while the fighter is stunned, or after the fighter is killed; clicking a
 * greyed button shows the matching error. Selection is exclusive across instances: selecting one
 * raises the static OnSkillStatusChanged, and every other instance unselects itself silently.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SkillCombatInfo : MonoBehaviour
{
	public delegate void SkillClickedHandler(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected);
	/// <summary>
	/// The event is static, so each instance hears every other instance's selection changes. OnExit
	/// sets it to null, dropping all subscribers at once.
	/// </summary>
	public static event SkillClickedHandler OnSkillStatusChanged;

	public ActiveSkillSO Skill {get; private set;}
	public AbstractFighter Fighter {get; private set;}
	public List<FighterTypes> FighterTypes {get; private set;}
	
	public Text skillPoints;
	public Image skillIcon;
	public GameObject backgroundSelected;

	public AudioClip noEnoughPointsSound;
	public AudioClip skillAvailableSound;

	public RebornButton rebornButton;
	public Image[] imagesToChangeToBlackAndWhite;

	public Material disabledMaterial;

	public DamageCondition stunDamageCondition;
	
	/// <summary>
	/// true means usable. disabled latches after a kill and conditionActive holds during a stun;
	/// both block Toggle(true).
	/// </summary>
	private bool toggled = true;
	private bool disabled;
	private bool initialized;
	private bool selected;
	private Material originalMaterial;
	private bool conditionActive;
	private Tween[] colorTweensWhenKilled;
	
	public GameObject keyBoardIcon;
	public Text keyboardKey;

	private void Awake()
	{
		FighterTypes = new List<FighterTypes>();
		// The first image's material is reused for every image when SetColor restores them, so the
		// array must not be empty.
		originalMaterial = imagesToChangeToBlackAndWhite[0].material;

		keyBoardIcon.SetActive(false);

		// There is one tween slot per image so that StopAll can kill the red flashes started by
		// FighterKilled.
		colorTweensWhenKilled = new Tween[imagesToChangeToBlackAndWhite.Length];
	}

	
    private void OnDisable()
    {
	    // The combat-manager and fighter handlers are removed only while the manager still exists.
	    // The button handler is removed in every case.
	    if (CombatManager.Instance != null)
	    {
		    CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified -= HandleOnPointsModified;
		    CombatManager.Instance.SkillsManager.OnSkillApplied -= HandleOnSkillApplied;
		    CombatManager.Instance.SkillsManager.OnSkillCancelled -= HandleOnSkillCancelled;

		    CombatManager.Instance.OnAutoModeModified -= CombatManager_Instance_OnAutoModeModified;
		    CombatManager.Instance.OnLastDeathState -= CombatManager_Instance_OnLastDeathState;
		    CombatManager.Instance.OnExit -= CombatManager_Instance_OnExit;

		    OnSkillStatusChanged -= HandleOnSkillStatusChanged;

		    if (Fighter != null)
		    {
			    Fighter.MyLifeModule.OnKill -= HandleOnKill;
			    Fighter.OnConditionAdded -= HandleOnConditionAdded;
			    Fighter.OnConditionRemoved -= HandleOnConditionRemoved;
		    }			
	    }

	    rebornButton.OnClickEvent -= HandleOnClickEvent;
    }

    private void OnDestroy()
    {
    }

    public void Initialize(ActiveSkillSO _skill, AbstractFighter _fighter = null)
    {
        Skill = _skill;
		
	    // This stays 0 for icon-only entries and for fighters without data, and it is passed to
	    // the tooltip.
	    int skillLevel = 0;
        if (_fighter != null)
        {
	        Fighter = _fighter;
	        RegisterType(_fighter.type);

	        Fighter.MyLifeModule.OnKill += HandleOnKill;
		    Fighter.OnConditionAdded += HandleOnConditionAdded;
		    Fighter.OnConditionRemoved += HandleOnConditionRemoved;
	        
	        int finalCost = CombatManager.Instance.SkillsManager.GetSkillFinalCost(Fighter,_skill);
	        skillPoints.text = finalCost.ToString();
	        skillIcon.sprite = Skill.spriteIcon;

	        if (Fighter.HasData())
	        {
		        skillLevel = Fighter.Data.GetSkillLevel(_skill.ID());
	        }

	        var playerSkillPoints = CombatManager.Instance.skillPointsManagerPlayer.SkillPoints;
	        // Sets the first usable state from the player's current points, before any change
	        // event arrives.
	        RefreshSkillPoints(playerSkillPoints);
        }
        else
        {
	        // Only icon (Rewarded ADS, Bonus points...)
	        skillIcon.sprite = Skill.spriteIcon;
	        skillPoints.gameObject.SetActive(false);
        }

        // These subscriptions are made in both branches, which is why OnDisable removes them
        // whether or not a fighter was given.
        CombatManager.Instance.skillPointsManagerPlayer.OnPointsModified += HandleOnPointsModified;
        CombatManager.Instance.SkillsManager.OnSkillApplied += HandleOnSkillApplied;
        CombatManager.Instance.SkillsManager.OnSkillCancelled += HandleOnSkillCancelled;

        CombatManager.Instance.OnAutoModeModified += CombatManager_Instance_OnAutoModeModified;
        CombatManager.Instance.OnLastDeathState += CombatManager_Instance_OnLastDeathState;
        CombatManager.Instance.OnExit += CombatManager_Instance_OnExit;

        rebornButton.OnClickEvent += HandleOnClickEvent;
        OnSkillStatusChanged += HandleOnSkillStatusChanged;


        GetComponent<SkillTooltipButton>().Initialize(_skill, skillLevel);
        
        initialized = true;
    }
    
    /// <summary>
    /// Used without a skill. It hides the cost label's parent and marks the entry initialized
    /// without subscribing to any event.
    /// </summary>
    public void Initialize(AbstractFighter _fighter)
    {
	    skillPoints.transform.parent.gameObject.SetActive(false);
	    initialized = true;
    }
    
    public void RegisterType(FighterTypes _type)
	{
		// Duplicates are ignored, so each fighter type is listed only once.
		if (!FighterTypes.Contains(_type))
		{
			FighterTypes.Add(_type);
		}
	}
	
	private void HandleOnPointsModified(int _newQuantity, int _oldQuantity, bool _silently)
	{
		RefreshSkillPoints(_newQuantity);
	}
	
	private void HandleOnSkillApplied(SkillScriptableObject _skill, ActionController _action, bool _duplicated, bool _interrupted, bool _inmediate)
	{
		// Only the player's own use of this exact skill object matters. It deselects with
		// notification and rereads the final cost from the skills manager.
		if (_skill == Skill && _action.Executer.IsPlayer)
		{
			SetAsUnselected(false);
			UpdateSkillCosts(Skill);
		}
	}

	void UpdateSkillCosts(SkillScriptableObject _skill)
	{
		int finalCost = CombatManager.Instance.SkillsManager.GetSkillFinalCost(Fighter, Skill);
		skillPoints.text = finalCost.ToString();
	}
	
	private void HandleOnSkillCancelled(SkillScriptableObject _skill, ActionController _action)
	{
		if (_skill == Skill && _action.Executer.IsPlayer)
		{
			SetAsUnselected(false);
		}
	}
	
	private void HandleOnClickEvent(GameObject _source)
	{
		// A greyed button explains why it is greyed. Stun is checked first and death second; in
		// every other case the message says points are short.
		if (!toggled)
		{
			if (conditionActive)
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("CANT_USE_SKILL_STUNED_ERROR"));
			}
			else if (Fighter.IsDead())
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("FIGHTER_DEAD_SKILL_ERROR"));
			}
			else 
			{
				ErrorMessageManager.Instance.ShowError(RebornLocalization.Get("NOT_ENOUGH_SKILL_POINTS_ERROR"));
			}
		}
		else if (!selected)
		{
			SetAsSelected();
		}
		else
		{
			SetAsUnselected(false);
		}
	}
	
	private void HandleOnKill(GameObject _who)
	{
		FighterKilled(true);
	}
	
	private void HandleOnSkillStatusChanged(SkillCombatInfo _skillInfo, SkillScriptableObject _activeSkill, bool _selected)
	{
		// When another instance changes its selection, this one unselects silently, so no further
		// event is raised and the notification does not loop.
		if (_skillInfo != this)
		{
			SetAsUnselected(true);
		}
	}
	
    private void HandleOnConditionAdded(ConditionController _condition, int _quantity)
    {
	    if (_condition.damageModifierValuePair.damageCondition == stunDamageCondition)
	    {
		    conditionActive = true;
		    Toggle(false);

		    if (selected)
		    {
			    SetAsUnselected(false);
		    }
		}
    }

    private void HandleOnConditionRemoved(ConditionController _condition, int _quantity)
    {
	    if (_condition.damageModifierValuePair.damageCondition == stunDamageCondition)
	    {
		    // _quantity is the number of stuns left. At 0, conditionActive is cleared first so
		    // that the recomputation from current points can re-enable the button.
		    if (_quantity == 0)
		    {
			    conditionActive = false;
			    HandleOnPointsModified(CombatManager.Instance.skillPointsManagerPlayer.SkillPoints,
				    CombatManager.Instance.skillPointsManagerPlayer.SkillPoints, false);
		    }
	    }
    }

    private void CombatManager_Instance_OnAutoModeModified(bool _enabled)
    {
	    if (_enabled)
	    {
		    if (selected)
		    {
			    SetAsUnselected(false);
		    }
	    }
    }
    
	private void CombatManager_Instance_OnLastDeathState(bool _gameOver, bool _surrender, bool _thereAreMoreRounds)
	{
		if (selected)
		{
			SetAsUnselected(false);
		}
	}

	private void CombatManager_Instance_OnExit(CombatManager.EXIT_REASON _reason)
	{
		OnSkillStatusChanged = null;
	}

	private void Toggle(bool _toggle)
	{
		// Does nothing when the state is unchanged. Re-enabling is refused while disabled or
		// stunned, so gaining enough points during a stun leaves the button grey until the stun
		// ends.
		if (toggled == _toggle || (_toggle && disabled) || (_toggle && conditionActive))
		{
			return;
		}
		
		toggled = _toggle;

		SetColor();

		// Changes made before initialized is set, such as the refresh inside Initialize, play no
		// sound.
		if (_toggle && initialized)
		{
			SoundManager.Instance.Play2DSound(skillAvailableSound, SoundManager.SoundMangerAudiomixers.UI_SIMPLE_NO_LIMIT);
		}

	}
	
	private void SetColor()
	{
		foreach (var _image in imagesToChangeToBlackAndWhite)
		{
			if (!toggled)
			{
				_image.material = disabledMaterial;
			}
			else
			{
				_image.material = originalMaterial;
			}
		}
	}

	private void SetAsSelected()
	{
		selected = true;
		
		// Raised before the highlight shows; the other instances unselect themselves in response.
		if (OnSkillStatusChanged != null)
		{
			OnSkillStatusChanged(this, Skill, true);
		}
		
		backgroundSelected.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Passing _silently as true skips the event; HandleOnSkillStatusChanged relies on this so it
	/// does not re-notify every instance.
	/// </summary>
	private void SetAsUnselected(bool _silently = false)
	{
		selected = false;

		if (!_silently)
		{
			if (OnSkillStatusChanged != null)
			{
				OnSkillStatusChanged(this, Skill, false);
			}
		}
		
		backgroundSelected.gameObject.SetActive(false);
	}
	
	public bool CanExecute(AbstractFighter _fighter)
	{
		// Compares references, so an icon-only entry (Fighter null) matches only a null fighter.
		return (_fighter == Fighter);
	}

	void FighterKilled(bool _disable)
	{
		SetAsUnselected();
		
		// disabled is set before the flash ends, so any Toggle(true) coming from point changes is
		// already blocked during the flash.
		disabled = _disable;
		
		for (int i = 0; i < imagesToChangeToBlackAndWhite.Length; i++)
		{
			var _i = imagesToChangeToBlackAndWhite[i];
			// Each image flashes to red and back: two yoyo loops of 0.15 s, 0.3 s in total. When
			// _disable is true, the first completion greys the button and the later ones find it
			// already off.
			colorTweensWhenKilled[i] = _i.DOColor(Color.red, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
			{
				if (_disable)
				{
					Toggle(false);			
				}
			});
		}

	}


	public void StopAll()
	{
		// Slots stay null until FighterKilled runs, hence the null check.
		for (int i = 0; i < colorTweensWhenKilled.Length; i++)
		{
			var _t = colorTweensWhenKilled[i];
			if (_t != null)
			{
				_t.Kill();	
			}
		}
	}
	
	public string GetId()
	{
		if (Fighter != null)
		{
			return $"{Fighter.GetFighterId()}_{Skill.ID()}";
		}

		// Entries without a fighter share the Generic prefix, so two of them with the same skill
		// get the same id.
		return $"{"Generic"}_{Skill.ID()}";
	}

	private void RefreshSkillPoints(int _newQuantity)
	{
		// Uses Unity's object truth check, so a missing or destroyed fighter skips the refresh and
		// icon-only entries are never greyed by points.
		if (!Fighter)
			return;

		int finalCost = CombatManager.Instance.SkillsManager.GetSkillFinalCost(Fighter,Skill);
		
		// Example: a cost of 3 with 2 points greys the button, while exactly 3 points keeps it
		// usable.
		if (finalCost > _newQuantity)
		{
			Toggle(false);
		}
		else
		{
			Toggle(true);
		}
	}
}
