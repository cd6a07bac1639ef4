/*
 * Same layout as the cloud conflict window but for data found on a social account, with the extra
 * confirmation on the other answer. Yes must be confirmed before true is passed on, while no
 * passes false at once. Open fills in both sides' last-write time, device name and level plus one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class SaveGameSocialConflictWindow : YesNoWindow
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
        this.Open(_callback, "ONLINE_SOCIAL_DATA_TITLE", "ONLINE_SOCIAL_DATA_BODY");

        DateTime localDateTime;

        // An unset local write time, the minimum date, is replaced by the current server time.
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

        // Displayed levels are one higher than stored, so a stored 0 reads as 1.
        this.localCityLevel.text = (GameFSM.userSaveGame.GetUserInfo().GetLevel() + 1).ToString();
        this.onlineCityLevel.text = (_onlineUserInfo.GetLevel() + 1).ToString();
    }

    protected override void BuyCallbackWrapper(bool _yes)
    {
        if (_yes)
        {
            // If this confirmation is declined, nothing is passed to the callback.
            overwriteOnlineWithLocalConfirmation.Open(delegate (bool _ok)
            {
                if (_ok)
                {
                    base.BuyCallbackWrapper(true);
                }
            }, "CONTINUE_WITH_SOCIAL_TITLE", "CONTINUE_WITH_SOCIAL_MSG");
        }
        else
        {
            base.BuyCallbackWrapper(false);
        }
    }
}
