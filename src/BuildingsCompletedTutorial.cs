/*
 * Base for tutorials that start once every building in buildingsToWatch exists. Init starts the
 * tutorial at once if all are already built. Otherwise it listens for completed upgrade tasks,
 * marks each watched building as built and, when the last one is done, launches through
 * TrySafeLaunch with that build's XP. The StartTutorial override detaches the listener, so neither
 * path leaves it attached.
 */
using UnityEngine;
using Reborn.TaskManaging;

public abstract class BuildingsCompletedTutorial : CityTutorial
{
	public Building[] buildingsToWatch;

	bool[] built;

	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);

		if (!consumed)
		{
			// Start the tutorial if all the buildings we are waiting for are already built.
			bool everythingBuilt = true;
			built = new bool[buildingsToWatch.Length];
			for (int i = 0; i < buildingsToWatch.Length; i++)
			{
				built[i] = CityManager.Instance.FindBuilding(buildingsToWatch[i].GetOriginalPrefabName()) != null;
				everythingBuilt = everythingBuilt && built[i];
			}
			if (everythingBuilt)
			{
				StartTutorial();
			}
			else
			{
				TaskManager<TaskTypes>.Instance.OnTaskComplete += TaskCompletedListener;
			}
		}
	}

	public override void StartTutorial(bool _skipQueue = false)
	{
		base.StartTutorial(_skipQueue);
		TaskManager<TaskTypes>.Instance.OnTaskComplete -= TaskCompletedListener;
	}

	bool checkAllTrue()
	{
		bool all = true;
		foreach (bool b in built)
			all = (all && b);
		return all;
	}

	void TaskCompletedListener(Task<TaskTypes> _task)
	{
		if (_task.type == TaskTypes.UPGRADE)
		{
			Building building = (Building)_task.GetTarget();
			if (building != null)
			{
				int foundIndex = SearchArray(building.GetOriginalPrefabName());

				if (foundIndex != -1)
				{
					built[foundIndex] = true;
					if (checkAllTrue())
					{
						// GetLevel() minus one indexes levels, so a building at level 1 reads
						// levels[0].
						int level = building.GetLevel() - 1;
						int buildingXp = building.buildTaskProperty.levels[level].GetLevelExp();
						TrySafeLaunch(buildingXp);
					}
				}
			}
		}
	}

	int SearchArray(string _originalPrefabName)
	{
		// Returns the last matching index, or -1 when the name is not watched.
		int ret = -1;
		for (int i = 0; i < buildingsToWatch.Length; i++)
		{
			if (buildingsToWatch[i].GetOriginalPrefabName() == _originalPrefabName)
			{
				ret = i;
			}
		}
		return ret;
	}
}
