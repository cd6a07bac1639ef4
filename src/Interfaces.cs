/*
 * Declares contracts for list items that expand, select, refresh or react to scroll index changes,
 * and for participants that take turns.
 */
using UnityEngine;

public interface ICloneAndDeprecate {
	bool WasJustAdded {get;set;}
}

public interface IExpandable {
	void SetExpanded(bool state);
	void SetExpandedCallback(System.Action<Transform> callback);
	string MessageId { get; set;}
}

public interface IItemEventListener {
	void ToggleExpanded();
	void ToggleSelected();
	int  Index { get; }
	bool IsSelected { get; }
}

public interface IRefreshContent {
	void RefreshContent(object payload);
} 

public interface IScrollIndex {
	void OnScrollChangeIndex(int index);
}

/// <summary>
/// A turn target signals readiness through OnReadyToStartStep and ReadyToStartStep, then starts,
/// ends or has its step interrupted by another turn target.
/// </summary>
public interface ITurnTarget
{
    event System.EventHandler OnReadyToStartStep;
    void DoStartStepActions(bool _interrupted);
    void EndStep();
    void InterruptStep(ITurnTarget _who);
    GameObject GetGameObject();
    
    bool IsPlayer { get; }
    bool IsMyTurn();
    bool SkipMyTurn();
    float GetInitiative();
    bool ReadyToStartStep();
    bool IsIdle();
    bool IsDead();
}
