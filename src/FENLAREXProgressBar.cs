/*
 * Shows the progress of an entity's queued tasks in a floating slider with an icon, a time label
 * and a count badge, and can hold a second group of tasks that a button swaps into view. InitBar
 * takes the task lists, picks the shortest task of the shown group as selectedTask and opens the
 * bar over the entity. The slider and label then refresh once a second and on every change event
 * of selectedTask. Task complete, manual and cancel events from the task manager all go to
 * TaskFinished, which drops the task and then rebuilds, promotes or closes the bar. A static map
 * from entity id to bar lets other code find the floating bar of an entity.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;

public class FENLAREXProgressBar : GFFUIFloat
{
	public delegate void TaskSwitchHandler(Task<TaskTypes> _newTask);

	public RebornButton taskSwitchButton;

	public Image icon1;

	public Image icon2;

	public Text textLabel;

	public Text qty1;

	public Text qty2;

	private Slider mySlider;

	private List<Task<TaskTypes>> activeTasks;

	private List<Task<TaskTypes>> primaryTasks;

	private List<Task<TaskTypes>> secondaryTasks;

	private Task<TaskTypes> selectedTask;

	public bool isSingleTask;

	private AbstractEntity source;

	private string sourceId;

	/// <summary>
	/// Shared by all bars and keyed by the source's id; only floating bars are added, and entries
	/// are removed when both groups run out or the bar is destroyed.
	/// </summary>
	private static Dictionary<string, FENLAREXProgressBar> entitiesWithProgressBar = new Dictionary<string, FENLAREXProgressBar>();

	public event TaskSwitchHandler OnTaskSwitch;

	/// <summary>
	/// True only when a second icon exists and is not the same Image as icon1; otherwise secondary
	/// updates skip the sprite.
	/// </summary>
	private bool secondaryIcon => icon1 != icon2 && icon2 != null;

	protected override void Awake()
	{
		base.Awake();
		Setup();
	}

	/// <summary>
	/// The first call caches the Slider and hides the object, and later calls do nothing. InitBar
	/// calls this before Open, so when Open's activation runs Awake for the first time the slider
	/// is already cached and the bar is not hidden again.
	/// </summary>
	private void Setup()
	{
		if (mySlider == null)
		{
			mySlider = GetComponent<Slider>();
			base.gameObject.SetActive(value: false);
		}
	}

	private void OnEnable()
	{
		TaskManager<TaskTypes>.Instance.OnTaskComplete += HandleOnTaskComplete;
		TaskManager<TaskTypes>.Instance.OnManualTask += HandleOnTaskComplete;
		TaskManager<TaskTypes>.Instance.OnTaskCancel += HandleOnTaskCancel;
		if (taskSwitchButton != null)
		{
			taskSwitchButton.OnClickEvent += SecondaryTaskIconClicked;
		}
		// Runs at once and then every second while enabled; OnDisable cancels it.
		InvokeRepeating("ManualUpdate", 0f, 1f);
	}

	private void OnDisable()
	{
		if (TaskManager<TaskTypes>.Instance != null)
		{
			TaskManager<TaskTypes>.Instance.OnTaskComplete -= HandleOnTaskComplete;
			TaskManager<TaskTypes>.Instance.OnManualTask -= HandleOnTaskComplete;
			TaskManager<TaskTypes>.Instance.OnTaskCancel -= HandleOnTaskCancel;
		}
		if (taskSwitchButton != null)
		{
			taskSwitchButton.OnClickEvent -= SecondaryTaskIconClicked;
		}
		if (selectedTask != null)
		{
			selectedTask.OnTaskChange -= OnTaskChanged;
		}
		CancelInvoke("ManualUpdate");
	}

	private void OnDestroy()
	{
		if (floating && !string.IsNullOrEmpty(sourceId))
		{
			entitiesWithProgressBar.Remove(source.GetId());
		}
		Unsuscribe();
	}

	private void Unsuscribe()
	{
	}

	public override void Open(Transform _target)
	{
		base.Open(_target);
		// A selected task with a non-zero status at open time goes through TaskFinished, which
		// removes it and rebuilds or closes the bar.
		if (selectedTask != null && selectedTask.status != 0)
		{
			TaskFinished(selectedTask);
		}
	}

	public void InitBar(AbstractEntity _source, Task<TaskTypes> _task)
	{
		AbstractEntity abstractEntity = _source;
		List<Task<TaskTypes>> list = new List<Task<TaskTypes>>();
		list.Add(_task);
		InitBar(abstractEntity, list);
	}

	/// <summary>
	/// An empty or null primary list is replaced by the secondary list, which then counts as
	/// absent; with neither, the bar resets and closes. Example: primary empty and secondary [C]
	/// gives a single-task bar showing C.
	/// </summary>
	public void InitBar(AbstractEntity _source, List<Task<TaskTypes>> _tasks, List<Task<TaskTypes>> _secondaryTasks = null)
	{
		source = _source;
		sourceId = source.GetId();
		Setup();
		primaryTasks = _tasks;
		secondaryTasks = _secondaryTasks;
		if (primaryTasks == null || (primaryTasks != null && primaryTasks.Count == 0))
		{
			if (_secondaryTasks != null && _secondaryTasks.Count > 0)
			{
				primaryTasks = _secondaryTasks;
				secondaryTasks = null;
			}
			else
			{
				Reset();
				return;
			}
		}
		isSingleTask = secondaryTasks == null || (secondaryTasks != null && secondaryTasks.Count == 0);
		if (icon2 != null)
		{
			// Hides the whole holder of the second icon for single-task bars.
			icon2.transform.parent.gameObject.SetActive(!isSingleTask);
		}
		if (isSingleTask)
		{
			if (taskSwitchButton != null)
			{
				taskSwitchButton.interactable = false;
			}
		}
		else
		{
			if (taskSwitchButton != null)
			{
				taskSwitchButton.interactable = true;
			}
			if (secondaryIcon)
			{
				ConfigureTaskIcon(secondaryTasks, _primary: false);
			}
		}
		SetActiveTask(primaryTasks);
		if (floating && !entitiesWithProgressBar.ContainsKey(source.GetId()))
		{
			entitiesWithProgressBar.Add(source.GetId(), this);
		}
		Open(source.transform);
	}

	private void ManualUpdate()
	{
		if (activeTasks != null && selectedTask != null)
		{
			ManualUpdate(selectedTask);
		}
	}

	private void ManualUpdate(Task<TaskTypes> _task)
	{
		if (activeTasks != null)
		{
			mySlider.value = _task.GetProgress();
			textLabel.text = _task.GetAutoFormatedDate();
		}
	}

	/// <summary>
	/// Toggles between groups: from primary it switches to secondary when a distinct second icon
	/// exists, and otherwise, or from secondary, it goes back to primary. The group left behind is
	/// drawn on the second icon, and subscribers receive the newly selected task.
	/// </summary>
	private void SecondaryTaskIconClicked(GameObject _source)
	{
		if (!isSingleTask)
		{
			if (activeTasks != secondaryTasks && secondaryIcon)
			{
				SetActiveTask(secondaryTasks);
				ConfigureTaskIcon(primaryTasks, _primary: false);
			}
			else
			{
				SetActiveTask(primaryTasks);
				ConfigureTaskIcon(secondaryTasks, _primary: false);
			}
			if (this.OnTaskSwitch != null)
			{
				this.OnTaskSwitch(selectedTask);
			}
		}
	}

	/// <summary>
	/// Moves the OnTaskChange subscription from the old selected task to the shortest task of the
	/// list, so only one task drives updates. The list must be non-empty.
	/// </summary>
	private void SetActiveTask(List<Task<TaskTypes>> _tasks)
	{
		Setup();
		activeTasks = _tasks;
		if (selectedTask != null)
		{
			selectedTask.OnTaskChange -= OnTaskChanged;
		}
		selectedTask = GetFirstTask(_tasks);
		selectedTask.OnTaskChange += OnTaskChanged;
		ConfigureTaskIcon(_tasks);
	}

	/// <summary>
	/// The primary form fills the slider, label, icon1 and qty1 from the shortest task; the
	/// secondary form only sets icon2, when distinct, and qty2. The task's properties are read as
	/// FENLAREXTaskProperty for the sprite.
	/// </summary>
	private void ConfigureTaskIcon(List<Task<TaskTypes>> _tasks, bool _primary = true)
	{
		Task<TaskTypes> firstTask = GetFirstTask(_tasks);
		FENLAREXTaskProperty fenlaRexTaskProperty = firstTask.GetTaskProperties() as FENLAREXTaskProperty;
		if (_primary)
		{
			mySlider.value = firstTask.GetProgress();
			textLabel.text = firstTask.GetAutoFormatedDate();
			icon1.sprite = fenlaRexTaskProperty.icon;
			SetTasksQty(qty1, _tasks.Count);
		}
		else
		{
			if (secondaryIcon)
			{
				icon2.sprite = fenlaRexTaskProperty.icon;
			}
			SetTasksQty(qty2, _tasks.Count);
		}
	}

	private void HandleOnTaskComplete(Task<TaskTypes> _task)
	{
		TaskFinished(_task);
	}

	private void HandleOnTaskCancel(Task<TaskTypes> _task)
	{
		TaskFinished(_task);
	}

	private void HandleOnSelectedBuilding(Building _building)
	{
		if (activeTasks != null && source == _building)
		{
			Close();
		}
	}

	private void HandleOnUnselectBuilding(Building _building)
	{
		if (activeTasks != null && source == _building)
		{
			InitBar(source, primaryTasks, secondaryTasks);
		}
	}

	private void OnTaskChanged(Task<TaskTypes> _task)
	{
		ManualUpdate(_task);
	}

	/// <summary>
	/// Removes the task from whichever list holds it. Example with primary [A] and secondary [C]: A
	/// finishing empties primary, so C's list goes to InitBar as the only primary and the bar shows
	/// C alone; with both empty, the map entry is removed and the bar resets.
	/// </summary>
	private void TaskFinished(Task<TaskTypes> _task)
	{
		if (primaryTasks != null && primaryTasks.Contains(_task))
		{
			primaryTasks.Remove(_task);
		}
		if (secondaryTasks != null && secondaryTasks.Contains(_task))
		{
			secondaryTasks.Remove(_task);
		}
		if (primaryTasks.Count == 0)
		{
			if (secondaryTasks != null && secondaryTasks.Count > 0)
			{
				InitBar(source, secondaryTasks);
			}
			else
			{
				if (entitiesWithProgressBar != null && !string.IsNullOrEmpty(sourceId) && entitiesWithProgressBar.ContainsKey(sourceId))
				{
					entitiesWithProgressBar.Remove(sourceId);
				}
				Reset();
			}
		}
		if ((secondaryTasks != null && secondaryTasks.Count == 0) || secondaryTasks == null)
		{
			if (primaryTasks != null && primaryTasks.Count != 0)
			{
				InitBar(source, primaryTasks);
			}
		}
		else if (_task == selectedTask && primaryTasks.Count != 0)
		{
			// When both groups still hold tasks and the finished task was the selected one, the
			// shown group picks its next shortest task and the other group's icon and count are
			// refreshed.
			SetActiveTask(activeTasks);
			ConfigureTaskIcon((activeTasks == primaryTasks) ? secondaryTasks : primaryTasks, _primary: false);
		}
	}

	/// <summary>
	/// Clears the source and selection and hides the bar; OnDisable then detaches the task-manager
	/// handlers and stops the timer.
	/// </summary>
	public void Reset()
	{
		source = null;
		sourceId = null;
		selectedTask = null;
		Unsuscribe();
		Close();
	}

	public bool HasAnActiveTask()
	{
		return selectedTask != null && selectedTask.status == Status.PROGRESS;
	}

	/// <summary>
	/// Returns null when the entity has no registered floating bar.
	/// </summary>
	public static FENLAREXProgressBar EntityHasAProgressBar(AbstractEntity _entity)
	{
		FENLAREXProgressBar result = null;
		entitiesWithProgressBar.TryGetValue(_entity.GetId(), out result);
		return result;
	}

	public override void Close()
	{
		base.gameObject.SetActive(value: false);
	}

	public Task<TaskTypes> GetSelectedTask()
	{
		return selectedTask;
	}

	private void SetTasksQty(Text _text, int _qty)
	{
		if (!(_text != null))
		{
			return;
		}
		// A single task needs no badge: counts of 0 or 1 hide the text, and 3 shows "x3".
		if (_qty <= 1)
		{
			_text.gameObject.SetActive(value: false);
			return;
		}
		_text.gameObject.SetActive(value: true);
		_text.text = "x" + _qty;
	}

	private Task<TaskTypes> GetFirstTask(List<Task<TaskTypes>> _tasks)
	{
		// Sorts the caller's list in place with the shortest GetLength first, so index 0 is the
		// shortest; lengths 30 and 10 compare as 20, which places the 10 first. An empty list
		// throws on index 0.
		_tasks.Sort((Task<TaskTypes> x, Task<TaskTypes> y) => (int)(x.GetLength() - y.GetLength()));
		return _tasks[0];
	}
}
