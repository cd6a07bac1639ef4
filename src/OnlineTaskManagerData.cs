using System;
using System.Collections.Generic;
using Reborn.TaskManaging;

/// <summary>
/// The saved running tasks of a city (kept in GameData.taskSaveGame and uploaded as the
/// "TaskManager" file).
/// </summary>
[Serializable]
public class OnlineTaskManagerData
{
    public List<Task<TaskTypes>> activeTasks = new List<Task<TaskTypes>>();
    public string uploadId;

    public OnlineTaskManagerData()
    {
    }
}
