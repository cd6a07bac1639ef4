using Reborn.TaskManaging;

/// <summary>
/// Task statuses under the names the shop uses: a launched task is one in progress.
/// </summary>
public static class TaskStatuses
{
    public const Status LAUNCHED = Status.PROGRESS;
}
