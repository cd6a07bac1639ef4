using System;
using System.Collections.Generic;
using UnityEngine;

namespace Reborn.TaskManaging
{
	/// <summary>
	/// Runs the timed tasks of the city on TimeManager's server time. Each evaluation completes the
	/// tasks whose time is up (those of a manual type wait for the player with
	/// WAITING_MANUAL_COMPLETE), and handles quick completions and cancels. The running tasks are
	/// written into the loaded OnlineTaskManagerData, which the save game carries.
	/// </summary>
	public class TaskManager<T> : MonoBehaviour where T : struct, IConvertible
	{
		public static TaskManager<T> Instance { get; private set; }

		/// <summary>
		/// Task types whose end waits for the player to collect it.
		/// </summary>
		[SerializeField]
		protected string[] manualCompleteTypes = new string[] { "UPGRADE", "TRAINING", "LEVELING_UP" };

		private Dictionary<string, Task<T>> activeTasks = new Dictionary<string, Task<T>>();
		private OnlineTaskManagerData data;
		private bool evaluating;
		private bool evaluateAgain;

		public event Action<Task<T>> OnTaskAdded;
		public event Action<Task<T>> OnTaskComplete;
		public event Action<Task<T>> OnTaskQuickComplete;
		public event Action<Task<T>> OnTaskCancel;
		public event Action<Task<T>> OnManualTask;

		protected virtual void Awake()
		{
			Instance = this;
		}

		protected virtual void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		private void Update()
		{
			this._EvaluateTasks();
		}

		/// <summary>
		/// Takes the saved tasks; their target, source and property are found again among the
		/// city's entities. Tasks whose target is gone are dropped.
		/// </summary>
		public void Load(OnlineTaskManagerData _data, Dictionary<string, AbstractEntity> _entities)
		{
			this.activeTasks.Clear();
			this.data = _data;
			if (_data == null || _data.activeTasks == null)
			{
				this.StoreTasks();
				return;
			}

			foreach (Task<TaskTypes> saved in _data.activeTasks)
			{
				Task<T> task = (object)saved as Task<T>;
				if (task == null || task.targetId == null || !_entities.ContainsKey(task.targetId))
				{
					continue;
				}

				AbstractEntity target = _entities[task.targetId];
				AbstractEntity source = null;
				if (task.sourceId != null && _entities.ContainsKey(task.sourceId))
				{
					source = _entities[task.sourceId];
				}
				TaskProperties<T> property = FindProperty(task.propertyId, source, target);
				task.Initialize(target, source, property);
				this.activeTasks[task.GetId()] = task;
			}
			this.StoreTasks();
			this._EvaluateTasks();
		}

		public void AddTask(Task<T> _task)
		{
			this.activeTasks[_task.GetId()] = _task;
			this.StoreTasks();
			if (this.OnTaskAdded != null)
			{
				this.OnTaskAdded(_task);
			}
		}

		public Dictionary<string, Task<T>> GetAllActiveTasks()
		{
			return this.activeTasks;
		}

		public List<Task<T>> GetActiveTasks(T _type)
		{
			return this.FindTasks(x => x.type.Equals(_type));
		}

		public List<Task<T>> GetActiveTasks(AbstractEntity _target)
		{
			return this.FindTasks(x => x.GetTarget() == _target);
		}

		public List<Task<T>> GetActiveTasks(AbstractEntity _target, T _type)
		{
			return this.FindTasks(x => x.GetTarget() == _target && x.type.Equals(_type));
		}

		public List<Task<T>> GetActiveTasks(AbstractEntity _target, Status _status)
		{
			return this.FindTasks(x => x.GetTarget() == _target && x.status == _status);
		}

		public List<Task<T>> GetActiveTasksFromSource(AbstractEntity _source)
		{
			return this.FindTasks(x => x.GetSource() == _source);
		}

		public List<Task<T>> GetActiveTasksFromSource(AbstractEntity _source, T _type)
		{
			return this.FindTasks(x => x.GetSource() == _source && x.type.Equals(_type));
		}

		/// <summary>
		/// Applies the tasks' statuses: time-up tasks complete (or wait for manual completion),
		/// quick completions and completions run the task's action, cancels are dropped. A call
		/// from inside a handler is run after the current pass.
		/// </summary>
		public void _EvaluateTasks()
		{
			if (this.evaluating)
			{
				this.evaluateAgain = true;
				return;
			}

			this.evaluating = true;
			try
			{
				do
				{
					this.evaluateAgain = false;
					this.EvaluateOnce();
				}
				while (this.evaluateAgain);
			}
			finally
			{
				this.evaluating = false;
			}
		}

		private void EvaluateOnce()
		{
			List<Task<T>> tasks = new List<Task<T>>(this.activeTasks.Values);
			foreach (Task<T> task in tasks)
			{
				if (!this.activeTasks.ContainsKey(task.GetId()))
				{
					continue;
				}

				switch (task.status)
				{
					case Status.PROGRESS:
						if (task.GetProgress() >= 1f)
						{
							if (this.IsManualType(task))
							{
								task.status = Status.WAITING_MANUAL_COMPLETE;
								this.StoreTasks();
								if (this.OnManualTask != null)
								{
									this.OnManualTask(task);
								}
							}
							else
							{
								task.status = Status.COMPLETED;
								this.Complete(task, false);
							}
						}
						break;
					case Status.COMPLETED:
						this.Complete(task, false);
						break;
					case Status.QUICK_COMPLETED:
						this.Complete(task, true);
						break;
					case Status.CANCELLED:
						this.activeTasks.Remove(task.GetId());
						this.StoreTasks();
						if (this.OnTaskCancel != null)
						{
							this.OnTaskCancel(task);
						}
						break;
				}
			}
		}

		private void Complete(Task<T> _task, bool _quick)
		{
			this.activeTasks.Remove(_task.GetId());
			_task.progress = 1;
			this.StoreTasks();

			TaskProperties<T> property = _task.GetTaskProperties();
			if (property != null)
			{
				property.DoTaskAction(_task);
			}

			if (_quick && this.OnTaskQuickComplete != null)
			{
				this.OnTaskQuickComplete(_task);
			}
			if (this.OnTaskComplete != null)
			{
				this.OnTaskComplete(_task);
			}
		}

		private bool IsManualType(Task<T> _task)
		{
			// By value: a type has several names (aliases), so its ToString name may be another of them.
			foreach (string name in this.manualCompleteTypes)
			{
				if (_task.type.Equals(Enum.Parse(typeof(T), name)))
				{
					return true;
				}
			}
			return false;
		}

		private List<Task<T>> FindTasks(Predicate<Task<T>> _match)
		{
			List<Task<T>> result = new List<Task<T>>();
			foreach (Task<T> task in this.activeTasks.Values)
			{
				if (_match(task))
				{
					result.Add(task);
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the running tasks into the loaded save data.
		/// </summary>
		private void StoreTasks()
		{
			if (this.data == null)
			{
				return;
			}
			this.data.activeTasks = new List<Task<TaskTypes>>();
			foreach (Task<T> task in this.activeTasks.Values)
			{
				Task<TaskTypes> saved = (object)task as Task<TaskTypes>;
				if (saved != null)
				{
					this.data.activeTasks.Add(saved);
				}
			}
		}

		private static TaskProperties<T> FindProperty(string _propertyId, AbstractEntity _source, AbstractEntity _target)
		{
			if (string.IsNullOrEmpty(_propertyId))
			{
				return null;
			}
			AbstractEntity[] owners = new AbstractEntity[] { _source, _target };
			foreach (AbstractEntity owner in owners)
			{
				if (owner == null)
				{
					continue;
				}
				foreach (TaskProperties<T> property in owner.GetComponents<TaskProperties<T>>())
				{
					if (property.GetId() == _propertyId)
					{
						return property;
					}
				}
			}
			return null;
		}
	}
}
