using System;
using UnityEngine;

/// <summary>
/// A 3D button of the world map for a mission or an event. A click on it is announced through the
/// static OnMissionButtonClicked, which the map HUD turns into the matching window.
/// </summary>
public abstract class AbstractMissionButton : MonoBehaviour
{
    public static Action<AbstractMissionButton> OnMissionButtonClicked;

    public RebornButton btn;
    public MatchTypes missionType;

    [HideInInspector]
    public MapMission mapMission;
    [HideInInspector]
    public SerializableSinglePlayerEvent singlePlayerEvent;

    protected virtual void Awake()
    {
        if (this.btn != null)
        {
            this.btn.OnClickEvent += this.OnButtonClicked;
        }
    }

    /// <summary>
    /// Binds the button to its map point (and the point to its button); returns whether the
    /// mission can be played.
    /// </summary>
    public virtual bool Setup(MapMission _mission)
    {
        this.mapMission = _mission;
        _mission.uiBtn = this;
        return _mission.isAvailable;
    }

    private void OnButtonClicked(GameObject _source)
    {
        if (OnMissionButtonClicked != null)
        {
            OnMissionButtonClicked(this);
        }
    }
}
