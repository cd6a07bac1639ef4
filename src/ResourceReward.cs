using UnityEngine;

/// <summary>
/// A reward of one resource of the wallet (gold, hard coins, tokens...). Claimed rewards of a
/// payment or of the savings do not feed the hard-coin savings again.
/// </summary>
public class ResourceReward : RewardSO
{
    public ResourceTypes resourceType;
    [SerializeField] private string resourcesFolder = string.Empty;

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        this.AddResource(_reward, null, _context, _isSavings);
    }

    /// <summary>
    /// Like ApplyReward, with _source as the place the resource flies from in the HUD.
    /// </summary>
    public void ApplyRewardWithParticleEffects(RewardCollection _reward, Transform _source, string _context = "", bool _isSavings = false)
    {
        this.AddResource(_reward, _source, _context, _isSavings);
    }

    /// <summary>
    /// Refused, unless forced, when the resource has no room left for the whole quantity.
    /// </summary>
    public override string CanApplyReward(RewardCollection _reward, bool _force = false)
    {
        FENLAREXResourcesManager manager = FENLAREXResourcesManager.Instance;
        if (_force || this.resourceType == ResourceTypes.HARD_COIN)
        {
            return null;
        }
        if ((long)manager.GetResource(this.resourceType) + _reward.quantity > manager.GetMaxCapacity(this.resourceType))
        {
            return RebornLocalization.Get("NO_SPACE_FOR_RESOURCE_ERROR", RebornLocalization.Get("_" + this.resourceType));
        }
        return null;
    }

    public override AudioClip GetAudioClip()
    {
        return FENLAREXResourcesManager.Instance.GetResourceOption(this.resourceType).sound;
    }

    public override string GetResourcesPath()
    {
        return string.IsNullOrEmpty(this.resourcesFolder) ? this.name : this.resourcesFolder + "/" + this.name;
    }

    private void AddResource(RewardCollection _reward, Transform _source, string _context, bool _isSavings)
    {
        FENLAREXResourcesManager.Instance.TryAdd(this.resourceType, _reward.quantity, _source, _isSavings);
    }
}
