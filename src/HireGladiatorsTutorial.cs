using UnityEngine;
using DG.Tweening;
using Reborn;

/// <summary>
/// Adds no stages of its own; all of its behaviour comes from the base class, and it ends as soon
/// as it begins so it does not hold the tutorial queue.
/// </summary>
public class HireGladiatorsTutorial : BuildingsCompletedTutorial
{
	protected override void UpdateStages(){ EndTutorialModule(); }
}
