namespace Reborn.TaskManaging
{
	public enum Status
	{
		INITIALIZING,
		PROGRESS,
		PAUSED,
		FREEZED,
		WAITING_MANUAL_COMPLETE,
		COMPLETED,
		QUICK_COMPLETED,
		CANCELLED
	}
}
