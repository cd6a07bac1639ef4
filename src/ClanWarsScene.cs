using UnityEngine;

/// <summary>
/// The clan wars map: Initialize puts the camera where the player left it and makes each arena
/// (capture point) start the clan war matchmaking against it when tapped.
/// </summary>
public class ClanWarsScene : MonoBehaviour
{
    public static ClanWarsScene Instance { get; private set; }

    public ClanWarsCapturePoint[] capturePoints = new ClanWarsCapturePoint[0];
    public ClanWarEnemyMatchmaking matchmaking;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Initialize()
    {
        if (CameraBehaviour.Instance != null && Blackboard.Instance != null)
        {
            CameraBehaviour.Instance.Initialize(Blackboard.Instance.clanWarsMapCamPos);
        }

        foreach (ClanWarsCapturePoint point in this.capturePoints)
        {
            RebornButton button = point != null ? point.GetComponent<RebornButton>() : null;
            if (button != null)
            {
                button.OnClickEvent -= this.HandleCapturePointClicked;
                button.OnClickEvent += this.HandleCapturePointClicked;
            }
        }
    }

    private void HandleCapturePointClicked(GameObject _source)
    {
        ClanWarsCapturePoint point = _source.GetComponent<ClanWarsCapturePoint>();
        if (point != null && this.matchmaking != null)
        {
            ClanWarsManager.Instance.AttackedArenaIndex = point.ArenaIndex;
            this.matchmaking.LaunchClanWarMatchmaking(point);
        }
    }
}
