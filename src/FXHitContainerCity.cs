/// <summary>
/// The sounds and effects of a fighter in the city (Resources/SoundAndFXContainers/City).
/// </summary>
public class FXHitContainerCity : FXHitContainerBase
{
}
