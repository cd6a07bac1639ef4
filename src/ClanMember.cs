/// <summary>
/// A member of a clan. Lists built only to count the filled slots hold members made with the
/// default constructor, whose fields stay empty.
/// </summary>
public class ClanMember
{
    public string id;
    public string name;
    public bool online;
    public ClanRole role = ClanRole.None;
    public int fame;
    public int level;
    public int power;
    public int iconIndex;
    /// <summary>
    /// Days since the member was last active.
    /// </summary>
    public float daysInactive;

    public ClanMember()
    {
    }

    public ClanMember(string _id, string _name, bool _online, ClanRole _role, int _fame, int _level, int _power, int _iconIndex, float _daysInactive)
    {
        this.id = _id;
        this.name = _name;
        this.online = _online;
        this.role = _role;
        this.fame = _fame;
        this.level = _level;
        this.power = _power;
        this.iconIndex = _iconIndex;
        this.daysInactive = _daysInactive;
    }
}
