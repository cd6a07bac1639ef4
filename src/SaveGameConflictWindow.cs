/*
 * Asks the player which save to keep when the cloud holds newer data than the device. Open fills
 * the base yes/no window, then shows each save's last-write time in local time, its device name
 * and its city level. Choosing yes passes true straight on. Choosing no opens a second
 * confirmation and passes false only if that is accepted, so a declined confirmation reports
 * nothing to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class SaveGameConflictWindow : YesNoWindow
{
    public Text localDate;
    public Text onlineDate;
    public Text localDevice;
    public Text onlineDevice;
    public Text localCityLevel;
    public Text onlineCityLevel;
    public YesNoWindow overwriteOnlineWithLocalConfirmation;

    public void Open(System.Action<bool> _callback, UserInfo _onlineUserInfo)
    {
        this.Open(_callback, "ONLINE_NEWER_CLOUD_DATA_TITLE", "ONLINE_NEWER_CLOUD_DATA_BODY");

        DateTime localDateTime;

        // A local save that was never written carries the minimum date, and the current server
        // time is shown in its place.
        if (GameFSM.userSaveGame.user.GetLastTimeWriteLocalUtc() == DateTime.MinValue.ToUniversalTime())
        {
            DateTime serverTime = TimeManager.Instance.GetServerTime();
            localDateTime = serverTime.ToLocalTime();
        }
        else
        {
            localDateTime = GameFSM.userSaveGame.user.GetLastTimeWriteLocalUtc().ToLocalTime();
        }
        this.localDate.text = localDateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);
        this.onlineDate.text = _onlineUserInfo.GetLastTimeWriteLocalUtc().ToLocalTime().ToString(CultureInfo.CurrentCulture.DateTimeFormat.FullDateTimePattern);

        string localDeviceName = GameFSM.userSaveGame.user.GetDeviceName();

        this.localDevice.text = localDeviceName;
        this.onlineDevice.text = _onlineUserInfo.GetDeviceName();

        // The shown level is the stored level plus one, so a stored 4 reads as 5.
        this.localCityLevel.text = (GameFSM.userSaveGame.GetUserInfo().GetLevel() + 1).ToString();
        this.onlineCityLevel.text = (_onlineUserInfo.GetLevel() + 1).ToString();
    }

    protected override void BuyCallbackWrapper(bool _yes)
    {
        if (_yes)
        {
            base.BuyCallbackWrapper(true);
        }
        else
        {
            // The base call inside the delegate lets the confirmation's answer reach the original
            // callback without running this override again.
            overwriteOnlineWithLocalConfirmation.Open(delegate (bool _ok)
            {
                if (_ok)
                {
                    base.BuyCallbackWrapper(false);
                }
            }, "OVERWRITE_ONLINE_WITH_LOCAL_TITLE", "OVERWRITE_ONLINE_WITH_LOCAL_MSG");
        }
    }
}
