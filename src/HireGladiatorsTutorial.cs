using UnityEngine;
using DG.Tweening;
using Reborn;

/// <summary>
/// Adds no stages of its own; all of its behaviour comes from the base class.
/// </summary>
public class HireGladiatorsTutorial : BuildingsCompletedTutorial
{
	protected override void UpdateStages(){}
}
