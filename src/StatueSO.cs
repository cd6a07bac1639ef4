using UnityEngine;

/// <summary>
/// A gladiator statue: a reward and a shop item that, opened, gives a new gladiator with a rarity
/// between minRarity and maxRarity. An equipped statue also rolls its gladiator's gear at
/// equipedItemsRarity.
/// </summary>
public class StatueSO : RewardSO
{
    public string id;
    public Rarity minRarity;
    public Rarity maxRarity;
    public bool equipedStatue;
    public Rarity equipedItemsRarity = Rarity.NONE;
    public string stadisticsImprovent;
    public FENLAREXResourcesCollection cost;
    public GameObject model;
    public AudioClip audioClip;

    public FENLAREXResourcesCollection GetCurrentCost()
    {
        return this.cost;
    }

    /// <summary>
    /// A new instance of the statue's 3D model.
    /// </summary>
    public GameObject InstantiateModel()
    {
        return Instantiate(this.model);
    }

    /// <summary>
    /// The statues of the reward go to the player's owned statues.
    /// </summary>
    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        GameFSM.gameData.AddStatue(this, (uint)Mathf.Max(0, _reward.quantity));
    }

    public override string CanApplyReward(RewardCollection _reward, bool _force = false)
    {
        return null;
    }

    public override AudioClip GetAudioClip()
    {
        return this.audioClip;
    }

    public override string GetResourcesPath()
    {
        return "Statues/" + this.name;
    }
}
