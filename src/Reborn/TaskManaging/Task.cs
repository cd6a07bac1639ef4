/*
 * Models a timed job on a target entity whose progress is computed from server time: elapsed time
 * since the start date divided by the length. Resuming and setting progress both shift the start
 * date backwards, so the same formula yields the wanted fraction. Status changes can run an
 * evaluation pass on the task manager singleton for the same type parameter, and progress or
 * length edits raise OnTaskChange. Static helpers turn remaining seconds into short text.
 */
using UnityEngine;
using System;

namespace Reborn.TaskManaging
{
	public class Task<T> where T : struct, IConvertible
	{
		public string id;
		public double lengthInSeconds;
		public DateTime creationDate;
		public DateTime startDate;
		public Status status;

		public string targetId;
		public string sourceId;
		public string propertyId;

		AbstractEntity target; // The enntity onto which the task is executed
		AbstractEntity source; // The entity from where the creator of the task came from
		TaskProperties<T> taskProperties;

		public double progress;
		public bool autoComplete;

		public T type;
		
		public Task()
		{
			
		}
		
		/// <summary>
		/// Starts the task at the current server time, so creation and start dates are equal and
		/// progress begins at zero.
		/// </summary>
		public Task(AbstractEntity _target, double _time, T _type, bool _autoComplete = true, TaskProperties<T> _taskProperties = null, AbstractEntity _source = null)
		{
			lengthInSeconds = _time;
			startDate = DateTime.MinValue;
			autoComplete = _autoComplete;
			SetStartDate(0);	
			creationDate = startDate;
            id = System.Guid.NewGuid().ToString();
			Initialize (_target, _source, _taskProperties);
			type = _type;
			progress = 0;
			
			status = Status.PROGRESS;
		}

		/// <summary>
		/// The target must be non-null because its id is read at once; sourceId and propertyId are
		/// only written when a source or properties object is given, so earlier values otherwise
		/// remain.
		/// </summary>
		public void Initialize (AbstractEntity _target, AbstractEntity _source, TaskProperties<T> _taskProperties = null)
		{
			target = _target;
			source = _source;
			taskProperties = _taskProperties;
			
			targetId = _target.GetId();
			
			if (source != null) {
				sourceId = source.GetId ();
			}
			
			if (taskProperties != null) {
				propertyId = taskProperties.GetId ();
			}
		}
		
		public string GetId ()
		{
			return id;
		}
		
		/// <summary>
		/// Gives -1 unless the task is completed or quick-completed; then it gives the seconds from
		/// the end date to now, which is negative if the end date is still ahead.
		/// </summary>
		public float GetOverflowSeconds ()
		{
			float overflow = -1;
			if (status == Status.COMPLETED || status == Status.QUICK_COMPLETED) {
				DateTime endDate = GetUtcEndDate ();
				DateTime now = TimeManager.Instance.GetServerTime();
				TimeSpan ts = now - endDate;
				overflow = (float)ts.TotalSeconds;
			}
			return overflow;
		}

		public float GetLength ()
		{
			return (float)(GetUtcEndDate () - GetUtcStartDate ()).TotalSeconds;
		}
		
		/// <summary>
		/// While paused or frozen the stored progress is returned unchanged. Otherwise, for a 100 s
		/// task started 25 s ago it stores and returns 0.25, clamped to the 0 to 1 range.
		/// </summary>
		public float GetProgress ()
		{
			if (status != Status.PAUSED && status != Status.FREEZED) {                
				DateTime startDate = GetUtcStartDate ();
				DateTime endDate = GetUtcEndDate ();

				DateTime now = TimeManager.Instance.GetServerTime();

                TimeSpan totalTime = endDate - startDate;
				TimeSpan currentTime = now - startDate;
				
                // A start date later than server time puts the task back in progress from now with
                // zero progress.
                if (currentTime.TotalSeconds < 0)
                {
                    this.startDate = TimeManager.Instance.GetServerTime();
                    progress = 0;
                    status = Status.PROGRESS;
                    return 0;
                }
                progress = (double)currentTime.TotalSeconds / (double)totalTime.TotalSeconds;
                progress = Mathf.Clamp01 ((float)progress);
			}
			
			return (float)progress;
		}
		
		public void ChangeStatus (Status _newStatus, bool _evaluateNow = true )
		{
			// Resuming from pause moves the start date back by the time already done; for a 200 s
			// task at 0.5 that is now minus 100 s, so progress continues from the stored fraction.
			if (status == Status.PAUSED) {
				if (_newStatus == Status.PROGRESS) {
					SetStartDate (-lengthInSeconds * progress);
				}
			}
			status = _newStatus;
			
			if (_evaluateNow) {
				TaskManager<T>.Instance._EvaluateTasks ();
			}
		}
		
		/// <summary>
		/// Rewinds the start date the same way as resuming; the new value only shows in GetProgress
		/// while the task is not paused or frozen.
		/// </summary>
		public void SetProgress (float _newProgress)
		{
			progress = _newProgress;
			SetStartDate (-lengthInSeconds * progress);

            if (OnTaskChange != null)
            {
                OnTaskChange(this);
            }
        }
		
		/// <summary>
		/// Only the length changes and the start date stays put, so the next progress reading is
		/// recomputed against the new end date.
		/// </summary>
		public void ChangeLength (float _newLength)
		{
			lengthInSeconds = _newLength;
			
			if (OnTaskChange != null)
            {
				OnTaskChange (this);
			}
		}

        public event Action<Task<T>> OnTaskChange;

        public AbstractEntity GetTarget ()
		{
			return target;
		}
		
		public AbstractEntity GetSource ()
		{
			return source;
		}
		
		public TaskProperties<T> GetTaskProperties ()
		{
			return taskProperties;
		}

		public DateTime GetUtcStartDate ()
		{
            if (startDate == DateTime.MinValue)
            {
            }
			return startDate;
		}
		
		public DateTime GetUtcCreationDate ()
		{
			if (creationDate == DateTime.MinValue)
			{
			}
			return creationDate;
		}
		
		public DateTime GetLocalStartDate ()
		{
			return GetUtcStartDate ().ToLocalTime ();
		}
		
	    public DateTime GetUtcEndDate ()
		{
			DateTime endDate = GetUtcStartDate ().AddSeconds (lengthInSeconds);
			return endDate;
		}
		
		public DateTime GetLocalEndDate ()
		{
			DateTime endDate = GetLocalStartDate ().AddSeconds (lengthInSeconds);
			return endDate;
		}
		
		public int GetRemainingSeconds ()
		{
			return (int)GetRemainingTime();
		}
		
		/// <summary>
		/// For a 60 s task at progress 0.5 this gives 31 s; GetRemainingSeconds truncates that to
		/// an int.
		/// </summary>
		public double GetRemainingTime ()
		{
			return (1 - GetProgress ()) * lengthInSeconds + 1;
		}

		/// <summary>
		/// Measured from the stored creation date, not from the start date, so pauses and progress
		/// edits do not affect it.
		/// </summary>
		public double GetTimeInSecondsFromCreation() 
		{
			TimeSpan duration = TimeManager.Instance.GetServerTime() - creationDate;
			return duration.TotalSeconds;
		}
		
		/// <summary>
		/// Negative offsets place the start date in the past, which is how progress is carried
		/// over.
		/// </summary>
		void SetStartDate (double _offsetInSeconds = 0)
		{
			startDate = TimeManager.Instance.GetServerTime().AddSeconds (_offsetInSeconds);
		}
		
		public string GetAutoFormatedDate (float _addedTime = 0)
		{
			// A task waiting for manual completion shows "100%" instead of a time.
			if (status == Status.WAITING_MANUAL_COMPLETE)
			{
				return "100%";
			}
			else 
			{
				return GetFormatedDate (_addedTime + GetRemainingSeconds ());
			}
		}
		
       
		public string GetSpecialAutoFormatedTime (float _addedTime = 0)
		{
			return GetSpecialFormatedTime (_addedTime + GetRemainingSeconds ());
		}
		
		/// <summary>
		/// Keeps only the two largest non-zero units, e.g. 3725 s gives "1h2m", 90 s gives "1m30s",
		/// 120 s gives "2m" and 45 s gives "45s".
		/// </summary>
		public static string GetFormatedDate (float _seconds)
		{
			TimeSpan duration = TimeSpan.FromSeconds (_seconds);
			
			string result = string.Empty;			
			if (duration.Days > 0) {
				result = string.Format ("{0:D1}d{1:D1}h", duration.Days, duration.Hours);
			} else if (duration.Hours > 0) {
				result = string.Format ("{0:D1}h{1:D1}m", duration.Hours, duration.Minutes);
			} else if (duration.Minutes > 0) {
				if (duration.Seconds > 0) {
					result = string.Format ("{0:D1}m{1:D1}s", duration.Minutes, duration.Seconds);
				} else {
					result = string.Format ("{0:D1}m", duration.Minutes);
				}
			} else if (duration.Minutes == 0) {
				result = string.Format ("{0:D1}s", duration.Seconds);
			}
			return result;
		}
		
		/// <summary>
		/// Pads hours, minutes and seconds to two digits and prefixes days only when above zero,
		/// e.g. 3725 s gives "01h 02m 05s" and 90061 s gives "1d 01h 01m 01s".
		/// </summary>
		public static string GetSpecialFormatedTime (float _seconds)
		{
			TimeSpan duration = TimeSpan.FromSeconds (_seconds);
			
			string result = string.Empty;
			
			int days = duration.Days;
			int hours = duration.Hours;
			
			if (days > 0) {
				result = days + "d ";
			}
			
			if (hours < 10) {
				result += "0";
			}
			result = result + hours + "h ";
			
			if (duration.Minutes < 10) {
				result += "0";
			}
			result = result + duration.Minutes + "m ";
			
			if (duration.Seconds < 10) {
				result += "0";
			}
			result = result + duration.Seconds + "s";
			
			return result;
		}
		
		public override string ToString()
		{
			string stringTargetId = null;

			// Without a target the Target field in the output stays empty.
			if (GetTarget () != null)
				stringTargetId = GetTarget ().GetId ();

			return string.Format ("[Task] ID:{0} Type:{1} StartDate:{2} EndDate:{3} Progress:{4} Target:{5}", GetId (), type, GetUtcStartDate (), GetUtcEndDate (), GetProgress (), stringTargetId);
		}
	}
}
