/// <summary>
/// Houses the gladiators; its level sets how many the player may hire.
/// </summary>
public class GladiatorResidence : Building
{
    public int[] maxGladiatorsAllowed;

    public int GetMaxGladiatorsAllowed()
    {
        int level = this.GetLevel();
        if (level <= 0 || this.maxGladiatorsAllowed.Length == 0)
        {
            return 0;
        }
        return this.maxGladiatorsAllowed[System.Math.Min(level, this.maxGladiatorsAllowed.Length) - 1];
    }
}
