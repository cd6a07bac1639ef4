/// <summary>
/// The multiplayer event clan war attacks are played with; told apart from the other
/// multiplayer events by its type.
/// </summary>
public class ClanWarMultiplayerEvent : MultiplayerEvent
{
}
