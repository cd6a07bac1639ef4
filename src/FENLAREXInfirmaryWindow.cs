/// <summary>
/// Lists every gladiator with the price and time to heal it in the infirmary.
/// </summary>
public class FENLAREXInfirmaryWindow : FENLAREXGladiatorsActionWindow
{
}
