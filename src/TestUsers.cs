/*
 * Edit-mode debug panel for driving a set of numbered test accounts against the online service.
 * The left column lists the users with selection toggles, supporting plain, shift-range or
 * command-range clicks. The right column holds action buttons, clan id fields and a progress bar.
 * Each button starts one coroutine that walks the selected users in row order and runs a step per
 * user: log in as that user's device id, then fetch, join or leave a clan, set fame or power, or
 * post an arena attack. Most steps wait on service callbacks, and isBusy locks the controls until
 * the run ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class TestUsers : DraggableGUI
{
    #region TEST_USER_DATA
    /// <summary>
    /// Per-row state: selection, whether a clan lookup or change has succeeded, the last known clan
    /// id, and the suffix shown after the row label.
    /// </summary>
    public class TestUserData
    {
        bool isSelected = false;
        bool hasRequestedClanID = false;
        public string clanID = string.Empty;
        public string teamSymbol = string.Empty;

        #region PROPERTIES
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        public bool HasRequestedClanID
        {
            get { return hasRequestedClanID; }
            set { hasRequestedClanID = value; }
        }

        /// <summary>
        /// A null clanID, as written after leaving a clan, also counts as no clan.
        /// </summary>
        public bool HasClan { get { return !string.IsNullOrEmpty(clanID); } }
        #endregion
    }
    #endregion

    #region PUBLIC VARS
    /// <summary>
    /// Row count; Init rebuilds testUsers when its length differs, discarding earlier row state.
    /// </summary>
    [SerializeField]
    int numberOfTestUsers = 10;

    [SerializeField]
    TestUserData[] testUsers;

    /// <summary>
    /// Target clan ids, editable in the panel; JoinClan1, LeaveClan1 and the (1) suffix use
    /// clanID1, and the 2 variants use clanID2.
    /// </summary>
    [SerializeField]
    string clanID1 = string.Empty;

    [SerializeField]
    string clanID2 = string.Empty;
    #endregion

    //atributos privados
    #region PRIVATE VARS
    private int lastIndex = -1;
    private string fameToSetStr = "1000";
    private string powerToSetStr = "1000";
    /// <summary>
    /// The leading # is stripped before parsing, so "#0" means arena index 0.
    /// </summary>
    private string arenaIndexStr = "#0";
    private string pointsToPostStr = "3";
    private bool selectAll = false;
    private float rowPadding = 10f;
    /// <summary>
    /// Button height as a fraction of rightPanelWidth.
    /// </summary>
    private float buttonHeight = 0.11f;
    private bool isBusy = false;
    /// <summary>
    /// Cached count of selected rows, kept by SelectAll and CheckSelection; Iterator divides by it
    /// for progress, and the clan steps compare against it.
    /// </summary>
    private int selectedCount;
    private Vector2 scrollPos = Vector2.zero;
    private float progress;
    private float rightPanelWidth;
    /// <summary>
    /// The running Iterator, kept so a new action can stop it before starting.
    /// </summary>
    private IEnumerator coroutine;
    /// <summary>
    /// Last fetched details of the two target clans, shown under their id fields.
    /// </summary>
    private Clan clan1;
    private Clan clan2;
    private GUILayoutOption[] buttonLayout;

    /// <summary>
    /// One per-user step, given the row index; Iterator runs it as a nested coroutine.
    /// </summary>
    private delegate IEnumerator StepMethod(int i);
    #endregion

    protected override void Init()
    {
        base.Init();
        // Rows are created once and kept across Init calls unless the configured count changed.
        if (testUsers == null || testUsers.Length != numberOfTestUsers)
        {
            RebuildTestUserData();
        }
    }

    #region UI RENDER
    protected override void DrawContent()
    {
        // Sizes follow screen width: at 1000 pixels the panel is 200 wide, so buttons are 100 by
        // 22.
        rightPanelWidth = Screen.width * 0.2f;
        buttonLayout = new GUILayoutOption[]
        {
            GUILayout.Width(rightPanelWidth * 0.5f),
            GUILayout.Height(rightPanelWidth * buttonHeight)
        };

        GUILayout.BeginHorizontal();

        // While a run is in progress the user list is disabled; the action buttons below also need
        // at least one selected row.
        GUI.enabled = !isBusy;
        scrollPos = GUILayout.BeginScrollView(scrollPos);

        selectAll = DrawToggle(selectAll, "ALL", 0f, 0, SelectAll, true);
        {
            for (int i = 0; i < numberOfTestUsers; i++)
            {
                DrawTestUser(i);
            }
        }
        GUILayout.EndScrollView();

        GUILayout.BeginVertical();

        GUI.enabled = selectedCount > 0 && !isBusy;

        //LOGIN
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Login", buttonLayout))
        {
            StartIterator(Login);
        }
        if (GUILayout.Button("Get Clan", buttonLayout))
        {
            StartIterator(GetClanID);
        }
        GUILayout.EndHorizontal();

        GUILayout.Space(rowPadding);

        //CLAN 1
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Join", buttonLayout))
        {
            StartIterator(JoinClan1);
        }
        if (GUILayout.Button("Leave", buttonLayout))
        {
            StartIterator(LeaveClan1);
        }
        GUILayout.EndHorizontal();

        DrawClanDetails(clan1, ref clanID1);

        GUILayout.Space(rowPadding);

        //CLAN 2
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Join", buttonLayout))
        {
            StartIterator(JoinClan2);
        }
        if (GUILayout.Button("Leave", buttonLayout))
        {
            StartIterator(LeaveClan2);
        }
        GUILayout.EndHorizontal();

        DrawClanDetails(clan2, ref clanID2);

        GUILayout.Space(rowPadding);

        //SET FAME & POWER
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Set Fame", buttonLayout))
        {
            StartIterator(SetFame);
        }
        DrawInputField(ref fameToSetStr, buttonLayout);
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Set Power", buttonLayout))
        {
            StartIterator(SetPower);
        }
        DrawInputField(ref powerToSetStr, buttonLayout);
        GUILayout.EndHorizontal();

        //ARENA ATTACK
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Attack", buttonLayout))
        {
            StartIterator(PostArenaAttack);
        }
        DrawInputField(ref arenaIndexStr, new GUILayoutOption[]
            {
                GUILayout.Width(rightPanelWidth * 0.25f),
                GUILayout.Height(rightPanelWidth * buttonHeight)
            });
        DrawInputField(ref pointsToPostStr, new GUILayoutOption[]
            {
            GUILayout.Width(rightPanelWidth * 0.25f),
            GUILayout.Height(rightPanelWidth * buttonHeight)
            });
        GUILayout.EndHorizontal();

        DrawProgressBar();

        GUILayout.EndVertical();
        GUILayout.EndHorizontal();

        base.DrawContent();
    }

    private void DrawTestUser(int i)
    {
        // Labels count from 1, matching the TestUser{n} device id that Login uses for row i.
        int index = i + 1;
        string name = string.Format("Test {0}", index);

        GUILayout.BeginHorizontal();
        TestUserData data = null;
        if (testUsers != null)
        {
            if (i < testUsers.Length)
            {
                data = testUsers[i];
            }
        }

        // Rows beyond the array are drawn unchecked, and their toggle result is not stored.
        if (data != null)
        {
            data.IsSelected = DrawToggle(data.IsSelected, name + data.teamSymbol, 0.1f, i, CheckSelection, false);
        }
        else
        {
            DrawToggle(false, name, 0.075f, i, CheckSelection, false);
        }
        GUILayout.EndHorizontal();
    }

    private void DrawClanDetails(Clan clan, ref string clanID)
    {
        DrawInputField(ref clanID, new GUILayoutOption[]
        {
            GUILayout.Width(rightPanelWidth)
        });

        if (clan != null)
        {
            Color prevColor = GUI.color;
            GUI.color = Color.gray;
            var prevSize = GUI.skin.label.fontSize;
            // Details are drawn gray at three quarters of the label font, so 16 becomes 12; colour
            // and size are restored afterwards.
            GUI.skin.label.fontSize = Mathf.RoundToInt(prevSize * 0.75f);
            string name = clan.teamName;
            // Clan names are cut to 18 characters, and the count reads as members over a fixed 50.
            int max = 18;
            if (name.Length > max)
            {
                name = name.Substring(0, max);
            }
            GUILayout.Label(string.Format("{0} {1}/{2}", name, clan.members.Count, 50), GUILayout.Width(Screen.width * 0.2f));
            GUI.skin.label.fontSize = prevSize;
            GUI.color = prevColor;
        }
    }

    private void DrawInputField(ref string str, GUILayoutOption[] options)
    {
        // Forces the field enabled so ids and numbers stay editable while other controls are
        // disabled, then restores the flag.
        bool prevEnabled = GUI.enabled;
        GUI.enabled = true;
        str = GUILayout.TextField(str, options);
        GUI.enabled = prevEnabled;
    }

    private void DrawProgressBar()
    {
        // Shown only for multi-user runs: a black full-width bar is drawn, then a negative space
        // lifts a cyan bar of width progress × panel width over it.
        if (isBusy && selectedCount > 1)
        {
            Color prevColor = GUI.color;
            GUI.color = Color.black;
            GUILayout.Button(string.Empty, new GUILayoutOption[]
                {
                    GUILayout.Width(rightPanelWidth),
                    GUILayout.Height(rightPanelWidth * 0.035f)
                });
            GUI.color = Color.cyan;
            GUILayout.Space(-rightPanelWidth * 0.0475f);
            GUILayout.Button(string.Empty, new GUILayoutOption[]
            {
                GUILayout.Width(rightPanelWidth * progress),
                GUILayout.Height(rightPanelWidth * 0.035f)
            });
            GUI.color = prevColor;
        }
    }
    #endregion

    #region LOGIN & MORE
    private IEnumerator Login(int i)
    {
        // The callback may arrive later, so these locals carry its outcome, and the loop below
        // yields a frame at a time until it fires.
        bool waiting = true;
        bool isNew = false;
        bool success = false;
        // Row 0 logs in as TestUser1, row 1 as TestUser2, and so on.
        string id = string.Format("TestUser{0}", i + 1);
        FENLAREXOnlineManager.Instance.AuthenticateWithDevice((_loginResult, _userSwitched, _newUser, _userId, _forceDataCheck) =>
        {
            waiting = false;
            if (_loginResult)
            {
                success = true;
                isNew = _newUser;
            }
        }, id);
        while (waiting)
        {
            yield return null;
        }

        if (success)
        {
            // A newly created account gets a UserInfo named after its device id, which is then
            // saved and uploaded.
            if(isNew)
            {
                UserInfo info = new UserInfo();
                info.deviceName = id;
                info.customUsername = id;
                info.OnLoad();
                GameFSM.userSaveGame.SetUserInfo(info);
                SaveGameManager.Instance.SaveGameAndUpload("Maintenance");
            }

            // Waits for any save or upload to finish before the next step talks to the service; a
            // failed login skips this wait.
            while (SaveGameManager.Instance.IsSaving || SaveGameManager.Instance.IsUploading)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Logs in, then asks for that user's clan. On success it records the clan id and a (1), (2) or
    /// (?) suffix by comparing with the two target ids, and caches the Clan object on a match so
    /// its details appear in the panel. A null clan clears the id and suffix, and a failed request
    /// changes nothing.
    /// </summary>
    private IEnumerator GetClanID(int i)
    {
        // Yielding an IEnumerator from a Unity coroutine runs it to completion before continuing.
        yield return Login(i);

        bool waiting = true;
        FENLAREXOnlineManager.Instance.GetMyClan((clan, success) =>
        {
            waiting = false;
            if (success)
            {
                bool found = false;
                if(clan != null)
                {
                    found = true;
                    testUsers[i].clanID = clan.teamId;
                    if(clan.teamId == clanID1)
                    {
                        clan1 = clan;
                        testUsers[i].teamSymbol = " (1)";
                    }
                    else if(clan.teamId == clanID2)
                    {
                        clan2 = clan;
                        testUsers[i].teamSymbol = " (2)";
                    }
                    else
                    {
                        testUsers[i].teamSymbol = " (?)";
                    }
                }
                else
                {
                    testUsers[i].clanID = null;
                    testUsers[i].teamSymbol = string.Empty;
                }

                testUsers[i].HasRequestedClanID = true;
            }
        });
        while (waiting)
        {
            yield return null;
        }
    }
    #endregion

    #region JOIN, LEAVE & REFRESH CLAN
    private IEnumerator JoinClan1(int i)
    {
        yield return Login(i);
        yield return JoinClan(clanID1, i);
    }

    private IEnumerator JoinClan2(int i)
    {
        yield return Login(i);
        yield return JoinClan(clanID2, i);
    }

    private IEnumerator JoinClan(string clanID, int i)
    {
        bool waiting = true;
        FENLAREXOnlineManager.Instance.JoinClan(clanID, (success, errors) =>
        {
            waiting = false;
            if (success)
            {
                testUsers[i].clanID = clanID;
                testUsers[i].HasRequestedClanID = true;
                if(clanID == clanID1)
                {
                    testUsers[i].teamSymbol = " (1)";
                }
                else if(clanID == clanID2)
                {
                    testUsers[i].teamSymbol = " (2)";
                }
                else
                {
                    testUsers[i].teamSymbol = " (?)";
                }
            }
        });
        while (waiting)
        {
            yield return null;
        }

        // i is a row index compared with the selected count, so with rows 0–2 selected the clan
        // details refresh once, after row 2.
        if(i == selectedCount - 1)
        {
            yield return RefreshClanDetails(clanID);
        }
    }

    private IEnumerator LeaveClan1(int i)
    {
        yield return Login(i);
        yield return LeaveClan(clanID1, i);
    }

    private IEnumerator LeaveClan2(int i)
    {
        yield return Login(i);
        yield return LeaveClan(clanID2, i);
    }

    private IEnumerator LeaveClan(string clanID, int i)
    {
        bool waiting = true;
        // A user whose clan is already known leaves that clan rather than the button's target.
        if(testUsers[i].HasRequestedClanID && testUsers[i].HasClan)
        {
            clanID = testUsers[i].clanID;
        }
        FENLAREXOnlineManager.Instance.LeaveClan(clanID, (success) =>
        {
            waiting = false;
            if (success)
            {
                testUsers[i].clanID = null;
                testUsers[i].HasRequestedClanID = true;
                testUsers[i].teamSymbol = string.Empty;
            }
        });
        while (waiting)
        {
            yield return null;
        }

        // Refreshes by the clan just left; this user no longer carries its id, so
        // RefreshClanDetails looks for another member.
        if (i == selectedCount - 1)
        {
            yield return RefreshClanDetails(clanID);
        }
    }

    /// <summary>
    /// Re-fetches the cached details through the first row still holding clanID, which also logs
    /// that user in; with no such row it just yields one frame.
    /// </summary>
    private IEnumerator RefreshClanDetails(string clanID)
    {
        bool found = false;
        for (int i = 0; i < testUsers.Length; i++)
        {
            if(testUsers[i].clanID == clanID)
            {
                found = true;
                yield return GetClanID(i);
                break;
            }
        }

        if(!found)
        {
            yield return null;
        }
    }
    #endregion

    #region SET FAME & POWER
    private IEnumerator SetFame(int i)
    {
        yield return Login(i);
        int fame = 0;
        // Non-numeric input skips the request; fame goes in the first argument with -1 in the
        // power position, and the step ends without waiting for the reply.
        if(int.TryParse(fameToSetStr, out fame))
        {
            FENLAREXOnlineManager.Instance.DebugSetFameAndPower(fame, -1, (bool success) =>
            {
                return;

            });
        }
    }

    private IEnumerator SetPower(int i)
    {
        yield return Login(i);
        int power = 0;
        if(int.TryParse(powerToSetStr, out power))
        {
            FENLAREXOnlineManager.Instance.DebugSetFameAndPower(-1, power, (bool success) =>
            {
                return;

            });
        }
    }
    #endregion

    #region ARENA ATTACK
    private IEnumerator PostArenaAttack(int i)
    {
        yield return Login(i);
        int points = 0;
        int arenaIndex = 0;
        // Both fields must parse: "#2" and "3" post 3 points for arena 2 under the user's recorded
        // clan id. The reply is awaited, but its result is not used.
        if(int.TryParse(pointsToPostStr, out points) && int.TryParse(arenaIndexStr.Replace("#", string.Empty), out arenaIndex))
        {
            bool waiting = true;
            FENLAREXOnlineManager.Instance.ClanWarsPostAttackResult(testUsers[i].clanID, points, arenaIndex, (score, nextAttack, wasClamped, success) =>
            {
                waiting = false;
                if (success)
                {
                }
            });
            while (waiting)
            {
                yield return null;
            }
        }
    }
    #endregion

    #region INTERNAL METHODS
    /// <summary>
    /// Toggle callback for the ALL row: sets every row and the cached count to all or none, and
    /// returns the state so the toggle shows it.
    /// </summary>
    private bool SelectAll(int index, bool state)
    {
        for (int i = 0; i < numberOfTestUsers; i++)
        {
            testUsers[i].IsSelected = state;
        }

        selectedCount = state ? numberOfTestUsers : 0;
        return state;
    }

    private void RebuildTestUserData()
    {
        testUsers = new TestUserData[numberOfTestUsers];
        for (int i = 0; i < numberOfTestUsers; i++)
        {
            testUsers[i] = new TestUserData();
        }
    }

    private bool CheckSelection(int index, bool state)
    {
        // Shift with an earlier click selects every row between that click and this one inclusive,
        // and left Command clears that range. Either consumes the anchor, though lastIndex is set
        // to this row again below.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            if (lastIndex >= 0)
            {
                GroupSelect(lastIndex, index);
                lastIndex = -1;
                state = true;
            }
        }
        else if (Input.GetKey(KeyCode.LeftCommand))
        {
            if (lastIndex >= 0)
            {
                GroupSelect(lastIndex, index, false);
                lastIndex = -1;
                state = false;
            }
        }

        lastIndex = index;

        // The clicked row's IsSelected is assigned from this return value only after the call, so
        // its new state is counted from state instead.
        selectedCount = 0;
        for (int i = 0; i < testUsers.Length; i++)
        {
            if (i != index)
            {
                if (testUsers[i] != null)
                {
                    if (testUsers[i].IsSelected)
                    {
                        selectedCount++;
                    }
                }
            }
            else
            {
                if (state)
                {
                    selectedCount++;
                }
            }
        }

        // A partial selection leaves selectAll as it was; only all or none updates it.
        if (selectedCount == numberOfTestUsers)
        {
            selectAll = true;
        }
        else if (selectedCount == 0)
        {
            selectAll = false;
        }

        return state;
    }

    /// <summary>
    /// Orders the two indices, so clicking 5 then 2 selects the same rows as 2 then 5, and skips
    /// indices outside the array.
    /// </summary>
    private void GroupSelect(int index1, int index2, bool state = true)
    {
        if (index1 > index2)
        {
            int aux = index2;
            index2 = index1;
            index1 = aux;
        }

        for (int i = index1; i < index2 + 1; i++)
        {
            if (i >= 0 && i < testUsers.Length)
            {
                if (testUsers[i] != null)
                {
                    testUsers[i].IsSelected = state;
                }
            }
        }
    }

    /// <summary>
    /// Stops any earlier run first, so only one action at a time drives the users.
    /// </summary>
    private void StartIterator(StepMethod stepMethod)
    {
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        coroutine = Iterator(stepMethod);
        StartCoroutine(coroutine);
    }

    private IEnumerator Iterator(StepMethod stepMethod)
    {
        isBusy = true;
        progress = 0;
        int count = 0;
        // Users are handled one after another in row order; progress after two of four selected is
        // 0.5.
        for (int i = 0; i < testUsers.Length; i++)
        {
            if (testUsers[i].IsSelected)
            {
                yield return stepMethod(i);
                count++;

                progress = ((float)count / (float)selectedCount);
            }
        }

        FinishIterator();
    }

    void FinishIterator()
    {
        // For multi-user runs, isBusy is cleared 0.35 s later so the full progress bar stays
        // visible briefly; Invoke finds DelayedFinish by name, so renaming it breaks this.
        if (selectedCount > 1)
        {
            Invoke("DelayedFinish", 0.35f);
        }
        else
        {
            DelayedFinish();
        }
    }

    void DelayedFinish()
    {
        isBusy = false;
    }
    #endregion
}
