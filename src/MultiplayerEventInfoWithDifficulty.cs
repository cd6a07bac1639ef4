/*
 * Extends the event row with three difficulty selectors whose choice drives the costs and the
 * difficulty sent when entering combat. The selectors start hidden and appear only when the base
 * class reaches the fight state through CanFight. Choosing one stores it, rebuilds the row with
 * the costs for that difficulty and clears the other two selections.
 */
using System;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerEventInfoWithDifficulty : MultiplayerEventInfo
{
	/// <summary>
	/// Current choice returned by GetDifficulty; its starting value is whatever is set on the
	/// component.
	/// </summary>
	public MatchDifficulties difficulty;

	public OnlineDifficulty normalDifficulty;

	public OnlineDifficulty hardDifficulty;

	public OnlineDifficulty epicDifficulty;

	/// <summary>
	/// The selectors are hidden before base.Initialize so that only the fight state, through the
	/// CanFight override, makes them visible.
	/// </summary>
	public override void Initialize(MultiplayerEvent _multiplayerEvent, DateTime? _serverDateTime, Action<MultiplayerEvent> _infoButtonAction, Action<MultiplayerEvent, bool, MatchDifficulties> _enterCombatAction, Action<MultiplayerEvent> _configureAction)
	{
		normalDifficulty.Toggle(_toggle: false);
		hardDifficulty.Toggle(_toggle: false);
		epicDifficulty.Toggle(_toggle: false);
		base.Initialize(_multiplayerEvent, _serverDateTime, _infoButtonAction, _enterCombatAction, _configureAction);
		normalDifficulty.OnDifficultyClicked += DifficultyButtonHandler;
		hardDifficulty.OnDifficultyClicked += DifficultyButtonHandler;
		epicDifficulty.OnDifficultyClicked += DifficultyButtonHandler;
	}

	/// <summary>
	/// Rebuilding through PlayableAndConfigurable reruns CanFight, which reads the new difficulty
	/// for the costs and callback; every selector whose difficulty differs from the choice is
	/// unselected.
	/// </summary>
	private void DifficultyButtonHandler(MatchDifficulties _difficulty)
	{
		difficulty = _difficulty;
		EventTracker.Instance.UIInteraction("Button", "SelectMultiplayerDifficulty", difficulty.ToString());
		PlayableAndConfigurable();
		if (_difficulty != normalDifficulty.difficulty)
		{
			normalDifficulty.Unselect();
		}
		if (_difficulty != hardDifficulty.difficulty)
		{
			hardDifficulty.Unselect();
		}
		if (_difficulty != epicDifficulty.difficulty)
		{
			epicDifficulty.Unselect();
		}
	}

	protected override void CanFight()
	{
		base.CanFight();
		normalDifficulty.Toggle(_toggle: true);
		hardDifficulty.Toggle(_toggle: true);
		epicDifficulty.Toggle(_toggle: true);
	}

	/// <summary>
	/// Removes the handlers added in Initialize so the selectors stop calling a destroyed row.
	/// </summary>
	private void OnDestroy()
	{
		normalDifficulty.OnDifficultyClicked -= DifficultyButtonHandler;
		hardDifficulty.OnDifficultyClicked -= DifficultyButtonHandler;
		epicDifficulty.OnDifficultyClicked -= DifficultyButtonHandler;
	}

	public override MatchDifficulties GetDifficulty()
	{
		return difficulty;
	}
}
