/*
 * Runs the HUD flag menu, which the X button opens and closes with a tween. The menu buttons are
 * subscribed only while the flag is open. In spectator mode the group is hidden, and Update polls
 * until spectating ends, then repeats the setup from OnEnable. OnDisable removes every handler
 * and, unless that spectator wait is still pending, stops the tweens and snaps the flag back to
 * closed.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FlagBehaviour : MonoBehaviour
{
    public CityHud hud;
    public RectTransform flagTr;
    public RectTransform buttonsGrpTr;
    public RebornButton xBtn;
    public RebornButton settingsBtn;
    public RebornButton logBtn;
    public RebornButton rankingBtn;
    public RebornButton onlineResultsBtn;
    public RebornButton messagesAndSocailBtn;
    public OnlineMessagesNotificationBadge messagesNotificationBadge;
    public Image xButtonImage;
    public RectTransform groupObj;
    public float tweenTime = 0.5f;
    /// <summary>
    /// Flag sizes are captured at enable time; openedSize adds the button group's height to the
    /// closed size.
    /// </summary>
    private Vector2 closedSize;
    private Vector2 openedSize;

    /// <summary>
    /// True while the flag is open; it decides which direction the next toggle goes.
    /// </summary>
    private bool shown;
    /// <summary>
    /// Set while the group is hidden for a spectator; it means setup was skipped and Update still
    /// has to do it.
    /// </summary>
    private bool checkSpectator;

    private void OnEnable()
    {
        if (GameFSM.Instance.isSpectator)
        {
            groupObj.gameObject.SetActive(false);
            checkSpectator = true;
            return;
        }

        shown = false;
        checkSpectator = false;

        xBtn.OnClickEvent += OnFlagToggleTouch;
        // The closed size is read from the current sizeDelta, so the flag must be closed at this
        // point. OnDisable restores that size for the next enable. For example, closed (200, 80)
        // with a group height of 300 gives an opened size of (200, 380).
        closedSize = flagTr.sizeDelta;
        openedSize = closedSize + new Vector2(0, buttonsGrpTr.sizeDelta.y);
    }

    private void OnDisable()
    {
        // Removing handlers that were never added, such as the menu buttons while the flag is
        // closed, does nothing for C# events, so the same list works in every state.
        xBtn.OnClickEvent -= OnFlagToggleTouch;
        settingsBtn.OnClickEvent -= OnClickSetting;
        logBtn.OnClickEvent -= OnClickLog;
        rankingBtn.OnClickEvent -= OnClickRanking;
        onlineResultsBtn.OnClickEvent -= OnOnlineResultsClick;
        messagesAndSocailBtn.OnClickEvent -= OnClickMessages;
        // When the spectator wait is pending, no sizes were captured, so the tweens and size are
        // left alone.
        if (!checkSpectator)
        {
            flagTr.DOKill();
            xButtonImage.transform.DOKill();
            flagTr.sizeDelta = closedSize;
            xButtonImage.transform.localRotation = Quaternion.identity;
        }
    }

    private void Update()
    {
        // The group is shown again here and the X button is subscribed once spectating ends.
        if (checkSpectator && !GameFSM.Instance.isSpectator)
        {
            groupObj.gameObject.SetActive(true);
            checkSpectator = false;
            shown = false;
            xBtn.OnClickEvent += OnFlagToggleTouch;
            closedSize = flagTr.sizeDelta;
            openedSize = closedSize + new Vector2(0, buttonsGrpTr.sizeDelta.y);
        }
    }

    private void OnFlagToggleTouch(GameObject _target)
    {
        shown = !shown;

        Vector3 targetRotation;
        Vector2 targetSize;
        Ease targetEase;

        if (shown)
        {
            settingsBtn.OnClickEvent += OnClickSetting;
            logBtn.OnClickEvent += OnClickLog;
            rankingBtn.OnClickEvent += OnClickRanking;
            onlineResultsBtn.OnClickEvent += OnOnlineResultsClick;
            messagesAndSocailBtn.OnClickEvent += OnClickMessages;
            // Opening turns the X image by -45 degrees and grows the flag with OutBack, which
            // overshoots slightly. Closing undoes the rotation and shrinks with InBack.
            targetRotation = new Vector3(0, 0, -45);
            targetSize = openedSize;
            targetEase = Ease.OutBack;
        }
        else
        {
            settingsBtn.OnClickEvent -= OnClickSetting;
            logBtn.OnClickEvent -= OnClickLog;
            rankingBtn.OnClickEvent -= OnClickRanking;
            onlineResultsBtn.OnClickEvent -= OnOnlineResultsClick;
            messagesAndSocailBtn.OnClickEvent -= OnClickMessages;
            targetRotation = Vector3.zero;
            targetSize = closedSize;
            targetEase = Ease.InBack;
        }

        xButtonImage.transform.DOLocalRotate(targetRotation, tweenTime);
        flagTr.DOSizeDelta(targetSize, tweenTime).SetEase(targetEase);
    }

    private void OnClickSetting(GameObject _source)
    {
        hud.optionWindow.Open();
    }

    private void OnClickLog(GameObject _source)
    {
        hud.achievementWindow.Open();
    }

    private void OnClickRanking(GameObject _source)
    {
        hud.rankingWindow.Open();
    }

    private void OnOnlineResultsClick(GameObject _source)
    {
        hud.OpenMultiplayerResultsWindow(false);
    }

    private void OnClickMessages(GameObject _source)
    {
        hud.onlineMessageAndSocialWindow.Open();
    }

    public void ShowIfClosed()
    {
        // Passes null because the toggle handler does not use its target.
        if (!shown) OnFlagToggleTouch(null);
    }
}
