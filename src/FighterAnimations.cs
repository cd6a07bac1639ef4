/// <summary>
/// Values of the fighter animator's selector parameters.
/// </summary>
public class FighterAnimations
{
    public enum HitAnimations
    {
        /// <summary>The hit taken while lying on the ground.</summary>
        Ground = 4
    }
}
