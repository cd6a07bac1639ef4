using System;

/// <summary>
/// Body of a TYPE_CLAN_ACTION message: what happened in the clan and the member who did it.
/// </summary>
[Serializable]
public class OnlineMessageClanAction
{
    public enum ActionType
    {
        NONE,
        JOIN
    }

    public ActionType actionType;
    /// <summary>
    /// Name of the member who did the action.
    /// </summary>
    public string clanMemberDoAction;
}
