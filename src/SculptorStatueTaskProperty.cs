/*
 * Defines the cost and limits of a sculptor statue and completes statue tasks. On completion it
 * raises the level of a BUILDING task, builds a table of chance values from the statue's curve,
 * picks one index with DependentRandom, and registers the resulting bonus, globally as well if the
 * statue says so. CanCreateTask needs a Sculptor in the city and enough orbs, and it enforces the
 * Sculptor's statue cap and an optional cap per orb colour and size.
 */
using System.Collections.Generic;
using UnityEngine;
using DRAVOLIN;
using Reborn.TaskManaging;

public class SculptorStatueTaskProperty : FENLAREXTaskProperty
{
	public OrbCollection orbCost;
	public FENLAREXResourcesCollection[] resourcesCosts;
	public float timeInSeconds;
	/// <summary>
	/// -1 means there is no cap per orb type.
	/// </summary>
	public int maxOfSameType = -1;

	public override void DoTaskAction(Reborn.TaskManaging.Task<TaskTypes> _task)
	{
		base.DoTaskAction(_task);

		SculptorStatue statue = _task.GetTarget() as SculptorStatue;

		if (statue == null) {
			return; 
		}

		// Only BUILDING tasks raise the level, but a bonus is rolled for every completed statue
		// task.
		if (_task.type == TaskTypes.BUILDING) {
			statue.IncreaseBuildingLevel();
		}

		float[] possibleFactorValues = new float[SculptorStatue.POSSIBLE_VALUES_COUNT];
		// Samples weightsCurve evenly from 0 to 1 and maps each point into [minChance, maxChance].
		// With 5 values, the points are 0, 0.25, 0.5, 0.75 and 1.
		for (int i = 0; i < possibleFactorValues.Length; i++) {
			// Get the factor from 0 to 1
			float normalized = (float)i / (float)(possibleFactorValues.Length - 1);
			// Evaluate the curve 
			float evaluateChance = statue.weightsCurve.Evaluate(normalized);
			// Set the value
			float value = Mathf.Lerp(statue.minChance, statue.maxChance, evaluateChance);
			possibleFactorValues[i] = value;
		}

		// The index picked, not the chance value, is what the bonus stores.
		int valueIndex = Singleton<DependentRandom>.instance.WhatProcked(statue.GetId(), possibleFactorValues, false);

		BonusData prodBonus = new BonusData(statue.GetId(), statue.bonusType, valueIndex);

		// The bonus is added before RefreshValue and before global registration.
		GameFSM.gameData.AddSculptorStatueBonus(prodBonus);
		prodBonus.RefreshValue(statue);
		if (statue.bonusIsGlobal) {
			GameFSM.gameData.RegisterGlobalStatueBonus(prodBonus);
		}
        
		EventTracker.Instance.BuildingActionDDNA(statue.BuildingData, "SculptorStatueBuilt", EventTracker.ProcessStatus.COMPLETE, _task.lengthInSeconds);
	}
	public override bool CanCreateTask(AbstractEntity _target, int _level, out string _errorMsg)
	{
        SculptorStatue sculptorStatue = _target as SculptorStatue;
		List<Sculptor> sculptureBuildings = CityManager.Instance.GetEntitiesOfType<Sculptor>();
		if (sculptureBuildings == null || sculptureBuildings.Count == 0)
		{
			_errorMsg = "NO SCULPTOR BUILDING FOUND IN CITY ENTITIES";
			return false;
		}
        // Only the first Sculptor found sets the statue cap.
        Sculptor sculptureBuilding = sculptureBuildings[0];
		_errorMsg = null;

		bool better = true;
		better = OrbManager.Instance.HasEnoughOrbs(orbCost);
		if (better)
		{
			int maxSkw = sculptureBuilding.GetMaxStatues();

            List<SculptorStatue> sculptorStatues = CityManager.Instance.GetEntitiesOfType<SculptorStatue>();
            int actualSOw = sculptorStatues.Count;

            // At or over the cap, no further statue can be made.
            if (actualSOw >= maxSkw)
			{
				_errorMsg = "SCULPTOR_STATUE_GLOBAL_LIMIT";
				better = false;
			}
			else
			{
				int maxSameType = maxOfSameType;
				bool sameTypeLimitReached = false;
				if (maxSameType != -1)
				{
					int count = 0;
                    foreach (SculptorStatue statue in sculptorStatues)
					{
                        // Statues of the same type share both orbColor and orbSize.
                        if (sculptorStatue.orbColor == statue.orbColor && sculptorStatue.orbSize == statue.orbSize)
						{
							count++;
						}
					}
					sameTypeLimitReached = count >= maxSameType;
				}
				if (sameTypeLimitReached)
				{
					_errorMsg = "SCULPTOR_STATUE_LIMIT";
					better = false;
				}
			}
		}
		else
		{
			_errorMsg = "NOT_ENOUGH_ORBS";
			better = false;
		}
		return better;
	}
}
