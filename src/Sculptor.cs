/// <summary>
/// The sculptor: its level sets how many statues the city may hold, and it offers one statue
/// prefab per orb colour and size.
/// </summary>
public class Sculptor : Building
{
    public int[] maxStatuesAllowed;

    public int GetMaxStatues()
    {
        int level = this.GetLevel();
        if (level <= 0 || this.maxStatuesAllowed.Length == 0)
        {
            return 0;
        }
        return this.maxStatuesAllowed[System.Math.Min(level, this.maxStatuesAllowed.Length) - 1];
    }

    /// <summary>
    /// The catalogue statue paid with orbs of this colour and size, or null.
    /// </summary>
    public SculptorStatue GetStatue(OrbManager.OrbColor _color, OrbManager.OrbSize _size)
    {
        foreach (Building b in CityManager.Instance.GetAvailableBuildings(BuildingCategories.SCULPTOR_STATUE))
        {
            SculptorStatue statue = b as SculptorStatue;
            if (statue != null && statue.orbColor == _color && statue.orbSize == _size)
            {
                return statue;
            }
        }
        return null;
    }
}
