using GameSparks.Api.Messages;
using GameSparks.Api.Responses;
using UnityEngine;

/// <summary>
/// Registers a multiplayer combat against a human as running on the game server while it is
/// played (its snapshot is uploaded and the match saved as ongoing), so that a player who
/// leaves in the middle can be settled later; cleared when the combat reaches its end.
/// </summary>
public class OnGoingMatchController : MonoBehaviour
{
    public static OnGoingMatchController Instance { get; private set; }

    public string CurrentUploadId { get; private set; }
    public bool Running { get; private set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    public void InitializeOnGoingMatch(CombatManager _combatManager)
    {
        this.Running = true;
        this.CurrentUploadId = null;

        MatchSnapshot snapshot = _combatManager.MatchSnapshot;
        if (snapshot.type != MatchTypes.MULTIPLAYER || !snapshot.enemyInfo.isHuman)
        {
            return;
        }
        if (FENLAREXOnlineManager.Instance == null || !FENLAREXOnlineManager.Instance.IsAvailable())
        {
            return;
        }

        GameSparksManager gameSparks = FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>();
        byte[] bytes = FENLAREXSerializator<MatchSnapshot>.SerializeToBytes(snapshot, ConversionMode.Compressed);
        gameSparks.UploadBinaryFileRequest(typeof(MatchSnapshot).ToString(), bytes, (UploadCompleteMessage _message) =>
        {
            if (!this.Running || _message == null || string.IsNullOrEmpty(_message.UploadId))
            {
                return;
            }
            this.CurrentUploadId = _message.UploadId;
            gameSparks.SaveOngoingMatch(snapshot.playerInfo.id, snapshot.enemyInfo.id, _message.UploadId, (LogEventResponse _response) =>
            {
                if (_response == null || _response.HasErrors)
                {
                    Debug.LogWarning("[OnGoingMatchController] the ongoing match could not be saved");
                }
            });
        });
    }

    public void EndOnGoingMatch()
    {
        this.Running = false;
    }
}
