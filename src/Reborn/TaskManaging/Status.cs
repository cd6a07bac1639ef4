namespace Reborn.TaskManaging
{
	/// <summary>
	/// A task's state. A running task is PROGRESS, value 0 (the progress bar tests "status != 0"); the buy
	/// flows name that same running state INITIALIZING.
	/// </summary>
	public enum Status
	{
		PROGRESS,
		INITIALIZING = PROGRESS,
		PAUSED,
		FREEZED,
		WAITING_MANUAL_COMPLETE,
		COMPLETED,
		QUICK_COMPLETED,
		CANCELLED
	}
}
