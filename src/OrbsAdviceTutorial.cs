/// <summary>
/// Advises about orbs. An unconsumed tutorial starts when the player owns at least one orb and no
/// sculptor building exists in the city, checked once in Init. The stages show one dialog and then
/// end.
/// </summary>
public class OrbsAdviceTutorial : CityTutorial
{
	public Sculptor sculptor;
	private Sculptor cachedSculptor = null; // Instantiated, on-scene sculptor
    
	public override void Init(Tutorial.TutorialSaveInfo _savedData, Tutorial _t)
	{
		base.Init(_savedData, _t);
		
		if (!consumed)
		{
			cachedSculptor = (Sculptor)CityManager.Instance.FindBuilding(UniqueBuildingTypes.SCULPTOR);
			if (CheckIfAnyOrbAvailable() && cachedSculptor == null)
			{
				StartTutorial();
			}
		}
	}
    
	protected override void UpdateStages()
	{
		switch (CurrentStage)
		{
            
			case 0:
				FENLAREXWindow.CloseAll();
				ShowDialog(0, true);
				break;
			case 1:
				EndTutorialModule();
				break;
			default:
				break;
		}
	}

	protected bool CheckIfAnyOrbAvailable()
	{
		// True for any non-empty orb collection.
		return GameFSM.gameData.orbs.Count > 0;
	}
}
