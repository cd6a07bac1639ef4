using System;
using UnityEngine;

namespace Reborn.TaskManaging
{
	/// <summary>
	/// What a task does when it completes; a component on the entity that starts the task. Its id
	/// (the component type) finds it again on that entity when saved tasks are loaded.
	/// </summary>
	public abstract class TaskProperties<T> : MonoBehaviour where T : struct, IConvertible
	{
		public virtual string GetId()
		{
			return this.GetType().Name;
		}

		public abstract void DoTaskAction(Task<T> _task);
	}
}
