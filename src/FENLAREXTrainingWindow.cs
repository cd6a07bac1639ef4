/// <summary>
/// Lists the gladiators of the training building's class with the price and time to train them.
/// </summary>
public class FENLAREXTrainingWindow : FENLAREXGladiatorsActionWindow
{
    protected override bool IsListed(CityFighter _fighter)
    {
        TrainingBuilding training = this.building as TrainingBuilding;
        return training != null && _fighter.Data.type == training.type;
    }

    public FENLAREXGladiatorTrainingInfo FindGladiator(CityFighter _fighter)
    {
        foreach (FENLAREXGladiatorActionInfo info in this.gladiatorListInfo)
        {
            if (info.gladiator == _fighter)
            {
                return info as FENLAREXGladiatorTrainingInfo;
            }
        }
        return null;
    }
}
