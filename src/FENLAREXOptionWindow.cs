/*
 * Loads the three toggles from the local save on open. On close it writes them back, sets the
 * music and effects volume to their defaults or to zero, and saves the game before the base close.
 */
using UnityEngine.UI;

/// <summary>
/// The options: music, sound effects and local notifications, kept in the player's local save.
/// </summary>
public class FENLAREXOptionWindow : FENLAREXWindow
{
    public Toggle musicToggle;
    public Toggle fxToggle;
    public Toggle notificationsToggle;

    public override void Open()
    {
        this.musicToggle.isOn = GameFSM.userSaveGame.music;
        this.fxToggle.isOn = GameFSM.userSaveGame.fx;
        this.notificationsToggle.isOn = GameFSM.userSaveGame.localNotifications;
        base.Open();
    }

    public override void Close(bool _withAnimation = true)
    {
        GameFSM.userSaveGame.music = this.musicToggle.isOn;
        GameFSM.userSaveGame.fx = this.fxToggle.isOn;
        GameFSM.userSaveGame.localNotifications = this.notificationsToggle.isOn;
        // Off means volume 0, and on restores the manager's default volume.
        SoundManager.Instance.SetMusicVolume(this.musicToggle.isOn ? SoundManager.Instance.defaultMusicVolume : 0f);
        SoundManager.Instance.SetFXVolume(this.fxToggle.isOn ? SoundManager.Instance.defaultFXVolume : 0f);
        // Every Close saves, even when no toggle changed.
        SaveGameManager.Instance.SaveGame();
        base.Close(_withAnimation);
    }
}
