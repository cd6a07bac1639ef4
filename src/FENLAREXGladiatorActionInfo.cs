/*
 * Shows one gladiator as an entry in a building's action window and keeps it in step with
 * task-manager events. Initialize links the entry to a gladiator, building and window, subscribes
 * to four task events, fills the class sprite and level text, then runs the subclass's
 * InitializeData before UpdateStatus and finally hooks up the buttons and thumbnail rendering.
 * When a task is added or completed for any fighter, the entry refreshes its status; for its own
 * gladiator it also plays the window's start or end effects and notifies the window. Remove undoes
 * the subscriptions, cancels the pending model request and destroys the thumbnail.
 */
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public abstract class FENLAREXGladiatorActionInfo : FENLAREXSlotUI
{
	public Image bgImg;

	public Image classImg;

	public Image infoImage;

	public Thumbnail iconGladiator;

	public GameObject levelUpBadge;

	public Text gladiatorNameTxt;

	public Text disabledTxt;

	[Tooltip("OPTIONAL")]
	public Text gladiatorLevelTxt;

	public Material disabledMat;

	public Material disabledMatForThumbnails;

	public RebornButton actionButton;

	public RebornButton infoButton;

	protected Building myBuilding;

	public CityFighter gladiator;

	public GameObject timeAndMoneyBackground;

	public MaskableGraphic[] imagesToDisable;

	private FENLAREXGladiatorsActionWindow myWindow;

	/// <summary>
	/// Holds the thumbnail material as it was when Initialize ran, before subclass code could
	/// replace it, so subclasses can restore it.
	/// </summary>
	protected Material originalThumbnailImageMaterial;

	/// <summary>
	/// Snapshot configuration passed to TakeSnapshot when the gladiator model finishes loading.
	/// </summary>
	private static readonly string THUMBNAIL_CONFIG_ID = "TRAINING_AND_INFIRMARY";

	protected abstract void InitializeData();

	protected abstract void DoAction();

	public FENLAREXGladiatorActionInfo Initialize(CityFighter _gladiator, Building _building, FENLAREXGladiatorsActionWindow _window)
	{
		myWindow = _window;
		gladiator = _gladiator;
		myBuilding = _building;
		// Captured before InitializeData and UpdateStatus run, so it records the material before
		// any subclass changes it.
		originalThumbnailImageMaterial = iconGladiator.rawImg.material;
		// Quick completion and normal completion both go to the same handler, so either one
		// triggers the same refresh and end effects.
		TaskManager<TaskTypes>.Instance.OnTaskQuickComplete += HandleOnTaskComplete;
		TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
		TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnManual;
		TaskManager<TaskTypes>.Instance.OnTaskAdded += HandleOnTaskAdded;
		if (classImg != null)
		{
			classImg.sprite = FighterManager.Instance.GetClassSprite(_gladiator.Data.type);
		}
		SetLevelText();
		// InitializeData runs before UpdateStatus, so subclass data is ready when the status is
		// first drawn.
		InitializeData();
		UpdateStatus();
		actionButton.OnClickEvent += OnClickHandler;
		iconGladiator.GetComponent<ScrollAutoHideElement>().ForceRefresh();
		// The snapshot is requested now only if the thumbnail is already enabled; otherwise the
		// onShow subscription below requests it when the thumbnail is shown.
		if (iconGladiator.enabled)
		{
			ShowIcon();
		}
		iconGladiator.onShow += ShowIcon;
		infoButton.OnClickEvent += delegate
		{
			CityHud.Instance.FighterWindow.OpenWithOwnedFighter(gladiator);
		};
		return this;
	}

	private void ShowIcon()
	{
		// Requests are keyed by GetAsyncId, so a load already in flight for this gladiator is not
		// started a second time.
		if (!FighterManager.Instance.IsRequesting(GetAsyncId(gladiator.Data)))
		{
			FighterManager.Instance.InstantiateAsyncFighter(GetAsyncId(gladiator.Data), gladiator.Data, true, false, delegate(GameObject _fighter, FighterData _fighterData)
			{
				iconGladiator.TakeSnapshot(gladiator.Data.id, _fighter, THUMBNAIL_CONFIG_ID);
			}, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.CITY);
		}
	}

	public void Remove()
	{
		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnManual;
			TaskManager<TaskTypes>.Instance.OnTaskAdded -= HandleOnTaskAdded;
			TaskManager<TaskTypes>.Instance.OnTaskQuickComplete -= HandleOnTaskComplete;
		}
		FighterManager.Instance.RemoveAsyncRequest(GetAsyncId(gladiator.Data));
		iconGladiator.DestroyThumbnail();
	}

	/// <summary>
	/// Builds the async request key, e.g. id "17" gives "17_ACTION_INFO". The suffix keeps these
	/// requests apart from the "_DETAIL" requests used by FighterWindow for the same fighter.
	/// </summary>
	private string GetAsyncId(FighterData _fighter)
	{
		return _fighter.id + "_ACTION_INFO";
	}

	private void HandleOnTaskComplete(Task<TaskTypes> _task)
	{
		// Production and finish-construction tasks, and tasks with no target, are ignored. Any
		// other completed task whose target is a CityFighter refreshes this entry, even when the
		// target is a different gladiator.
		if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.FINISH_CONSTRUCTION && !(_task.GetTarget() == null))
		{
			CityFighter component = _task.GetTarget().GetComponent<CityFighter>();
			if (!(component != null))
			{
				return;
			}
			UpdateStatus();
			// The end particles, end sound and window notification apply only when the finished
			// task belonged to this entry's gladiator.
			if (component == gladiator)
			{
				if (myWindow.endParticles != null)
				{
					ParticleSystemManager.Instance.Emit(myWindow.endParticles, base.transform.position);
				}
				if (myWindow.endSound != null)
				{
					SoundManager.Instance.Play2DSound(myWindow.endSound);
				}
				myWindow.TaskStatusChanged();
			}
		}
	}

	private void HandleOnManual(Task<TaskTypes> _task)
	{
		// A manual task aimed at this gladiator, other than production or finish-construction, is
		// marked completed straight away.
		if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.FINISH_CONSTRUCTION && _task.GetTarget() == gladiator)
		{
			_task.ChangeStatus(Status.COMPLETED, false);
		}
	}

	private void HandleOnTaskAdded(Task<TaskTypes> _task)
	{
		// Uses the same filter as HandleOnTaskComplete, but plays the window's start effects
		// instead of its end effects.
		if (_task.type != TaskTypes.PRODUCTION && _task.type != TaskTypes.FINISH_CONSTRUCTION && !(_task.GetTarget() == null))
		{
			CityFighter component = _task.GetTarget().GetComponent<CityFighter>();
			if (component != null)
			{
				UpdateStatus();
				if (component == gladiator)
				{
					if (myWindow.startParticles != null)
					{
						ParticleSystemManager.Instance.Emit(myWindow.startParticles, base.transform.position);
					}
					if (myWindow.startSound != null)
					{
						SoundManager.Instance.Play2DSound(myWindow.startSound);
					}
					myWindow.TaskStatusChanged();
				}
			}
		}
	}

	/// <summary>
	/// The status is redrawn right after the subclass action, so the change shows without waiting
	/// for a task event.
	/// </summary>
	private void OnClickHandler(GameObject _obj)
	{
		DoAction();
		UpdateStatus();
	}

	private void OnDisable()
	{
		// The null check covers entries that are disabled before Initialize has set a gladiator.
		if (gladiator != null)
		{
			FighterManager.Instance.RemoveAsyncRequest(GetAsyncId(gladiator.Data));
		}
	}

	protected void SetLevelText()
	{
		if (gladiatorLevelTxt != null)
		{
			gladiatorLevelTxt.text = FighterManager.Instance.GetReadableRankAndMetaLevel(gladiator.Data.GetMetaLevel(false));
		}
	}

	/// <summary>
	/// Passing true clears the material on every listed graphic, and passing false applies
	/// disabledMat.
	/// </summary>
	protected void ToggleImagesToDisable(bool _toggle)
	{
		MaskableGraphic[] array = imagesToDisable;
		foreach (MaskableGraphic maskableGraphic in array)
		{
			maskableGraphic.material = ((!_toggle) ? disabledMat : null);
		}
	}

	/// <summary>
	/// Subclasses extend this method. The base version sets only the gladiator name and applies
	/// ArabicFix to it.
	/// </summary>
	public virtual void UpdateStatus()
	{
		gladiatorNameTxt.text = gladiator.GetGladiatorName();
		gladiatorNameTxt.ArabicFix();
	}
}
