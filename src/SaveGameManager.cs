using System;
using UnityEngine;
using GameSparks.Api.Messages;
using GameSparks.Api.Responses;

/// <summary>
/// Writes the local save files (GameData, UserLocalData and the missions file) in the GameFSM's
/// ConversionMode and uploads the game data to the player's cloud save. Soft saves upload only
/// once the upload interval has passed; a forced upload goes at once.
/// </summary>
public class SaveGameManager : MonoBehaviour
{
    public const string TASK_MANAGER_FILE_NAME = "TaskManager";
    private const string MISSIONS_FILE_NAME = "Missions";

    public static SaveGameManager Instance { get; private set; }

    private ConversionMode mode = ConversionMode.CompressedAndEncrypted;
    private bool active;
    private bool savingEnabled = true;
    private bool stampModified;
    private bool pendingUpload;
    private double uploadThresholdSeconds;
    private DateTime lastUploadTime = DateTime.MinValue;

    public bool IsSaving { get; private set; }
    public bool IsUploading { get; private set; }

    /// <summary>
    /// Seconds until a soft save may upload again (0 when it may upload now).
    /// </summary>
    public double SecondsLeftToUpload
    {
        get
        {
            double elapsed = (GetNow() - this.lastUploadTime).TotalSeconds;
            return Math.Max(0, this.uploadThresholdSeconds - elapsed);
        }
    }

    public static void DestroySingleton()
    {
        if (Instance != null)
        {
            Destroy(Instance);
            Instance = null;
        }
    }

    public void Initialize(ConversionMode _mode)
    {
        Instance = this;
        this.mode = _mode;
        this.RefreshSaveThreshold();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Activate()
    {
        this.active = true;
    }

    public void Deactivate()
    {
        this.active = false;
    }

    /// <summary>
    /// Enables or holds back SaveGame calls (init and tutorials hold them back for a while).
    /// </summary>
    public void ToggleSaving(bool _enable)
    {
        this.savingEnabled = _enable;
    }

    /// <summary>
    /// Upload interval in minutes from GameFSM.uploadIntervals: the user interval when playing on
    /// several devices, the city interval otherwise.
    /// </summary>
    public void RefreshSaveThreshold()
    {
        GameFSM fsm = GameFSM.Instance != null ? GameFSM.Instance : this.GetComponent<GameFSM>();
        if (fsm == null || fsm.uploadIntervals == null)
        {
            return;
        }
        int minutes = fsm.MultiDeviceMode ? fsm.uploadIntervals.userUploadInterval : fsm.uploadIntervals.cityUploadInterval;
        this.uploadThresholdSeconds = minutes * 60.0;
    }

    public bool IsStampModified()
    {
        return this.stampModified;
    }

    public void SaveGame()
    {
        if (!this.active || !this.savingEnabled)
        {
            return;
        }
        this.WriteLocalFiles();
    }

    /// <summary>
    /// Writes the local files even while saving is held back or deactivated.
    /// </summary>
    public void ForceLocalSave()
    {
        this.WriteLocalFiles();
    }

    public void SaveGameSoftWithUpload(string _reason)
    {
        this.SaveGame();
        if (this.active && this.savingEnabled && this.SecondsLeftToUpload <= 0)
        {
            this.Upload(_reason);
        }
    }

    public void SaveGameAndUpload(string _reason)
    {
        this.SaveGame();
        if (this.active && this.savingEnabled)
        {
            this.Upload(_reason);
        }
    }

    /// <summary>
    /// Downloads a save file of the player: by upload id, or (id null) the player's current file
    /// of that name.
    /// </summary>
    public void Download<T>(string _uploadId, string _fileName, Action<T, bool> _onFinished) where T : class, new()
    {
        if (!string.IsNullOrEmpty(_uploadId))
        {
            this.DownloadByUploadId<T>(_uploadId, _onFinished);
            return;
        }

        this.GetGameSparksManager().GetPlayerFilesId(GameFSM.userSaveGame.GetUserInfo().GetUserId(false), (string _gameDataId, string _taskManagerId) =>
        {
            string uploadId = _fileName == TASK_MANAGER_FILE_NAME ? _taskManagerId : _gameDataId;
            if (string.IsNullOrEmpty(uploadId))
            {
                _onFinished(null, false);
            }
            else
            {
                this.DownloadByUploadId<T>(uploadId, _onFinished);
            }
        });
    }

    public void DownloadByUploadId<T>(string _uploadId, Action<T, bool> _onFinished) where T : class, new()
    {
        if (string.IsNullOrEmpty(_uploadId))
        {
            _onFinished(null, false);
            return;
        }

        FENLAREXOnlineManager.Instance.DownloadSaveGameByUploadId(_uploadId, (GetUploadedResponse _response, byte[] _bytes) =>
        {
            bool success = false;
            T data = null;
            if (_response != null && !_response.HasErrors && _bytes != null)
            {
                data = FENLAREXSerializator<T>.TryToDeserialize(_bytes, out success, ConversionMode.None);
            }
            // A downloaded task file remembers its upload, so it can be deleted once taken.
            OnlineTaskManagerData taskData = data as OnlineTaskManagerData;
            if (taskData != null)
            {
                taskData.uploadId = _uploadId;
            }
            _onFinished(success ? data : null, success);
        });
    }

    private void WriteLocalFiles()
    {
        if (GameFSM.gameData == null || GameFSM.userSaveGame == null)
        {
            return;
        }

        this.IsSaving = true;
        try
        {
            UserInfo user = GameFSM.userSaveGame.GetUserInfo();
            user.SetLastTimeWriteLocalUtc(GetNow());

            LocalSaveGame<GameData>.Save(typeof(GameData).ToString(), GameFSM.gameData, this.mode);
            LocalSaveGame<UserLocalData>.Save(typeof(UserLocalData).ToString(), GameFSM.userSaveGame, this.mode);
            if (LocalSaveGame<NorrizaMissionsDataModel>.LoadedSaveGame != null)
            {
                LocalSaveGame<NorrizaMissionsDataModel>.Save(MISSIONS_FILE_NAME, LocalSaveGame<NorrizaMissionsDataModel>.LoadedSaveGame, this.mode);
            }
            this.stampModified = true;
        }
        catch (Exception e)
        {
            Debug.LogError("[SaveGameManager] Local save failed: " + e.Message);
        }
        finally
        {
            this.IsSaving = false;
        }
    }

    /// <summary>
    /// Uploads the game data file, then the user info carrying its upload id. Offline, the upload
    /// is left for the next one.
    /// </summary>
    private void Upload(string _reason)
    {
        if (this.IsUploading)
        {
            this.pendingUpload = true;
            return;
        }
        if (FENLAREXOnlineManager.Instance == null || !FENLAREXOnlineManager.Instance.IsAvailable())
        {
            return;
        }

        Debug.Log("[SaveGameManager] Upload: " + _reason);
        this.IsUploading = true;
        this.pendingUpload = false;
        UserInfo user = GameFSM.userSaveGame.GetUserInfo();
        byte[] bytes = FENLAREXSerializator<GameData>.SerializeToBytes(GameFSM.gameData, this.mode);

        this.GetGameSparksManager().UploadBinaryFileRequest(typeof(GameData).ToString(), bytes, (UploadCompleteMessage _message) =>
        {
            if (_message == null || string.IsNullOrEmpty(_message.UploadId))
            {
                this.UploadFinished(false);
                return;
            }

            user.gameDataUploadId = _message.UploadId;
            this.GetGameSparksManager().UploadUserInfo(user, (LogEventResponse _response) =>
            {
                this.UploadFinished(_response != null && !_response.HasErrors);
            });
        });
    }

    private void UploadFinished(bool _success)
    {
        this.IsUploading = false;
        if (_success)
        {
            this.lastUploadTime = GetNow();
            this.stampModified = false;
        }
        if (this.pendingUpload)
        {
            this.Upload("Pending");
        }
    }

    private GameSparksManager GetGameSparksManager()
    {
        return FENLAREXOnlineManager.Instance.GetComponent<GameSparksManager>();
    }

    private static DateTime GetNow()
    {
        return TimeManager.Instance != null ? TimeManager.Instance.GetServerTime() : DateTime.UtcNow;
    }
}
