/*
 * Grants orbs to OrbManager as a single OrbCollection of the configured colour and size, taking
 * its count straight from the reward's quantity.
 */
using UnityEngine;

/// <summary>
/// A reward of sculptor orbs of one colour and size.
/// </summary>
public class OrbReward : RewardSO
{
    public OrbManager.OrbColor orbColor;
    public OrbManager.OrbSize orbSize;
    [SerializeField] private AudioClip audioClip;
    [SerializeField] private string resourcesFolder = string.Empty;

    public override void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false)
    {
        OrbManager.Instance.Add(new OrbCollection(this.orbColor, this.orbSize, _reward.quantity));
    }

    public override string CanApplyReward(RewardCollection _reward, bool _force = false)
    {
        // Returns null for every reward and every _force.
        return null;
    }

    public override AudioClip GetAudioClip()
    {
        return this.audioClip;
    }

    public override string GetResourcesPath()
    {
        // For example, folder "Orbs" and asset name "BlueBig" give "Orbs/BlueBig"; an empty folder
        // gives just the asset name.
        return string.IsNullOrEmpty(this.resourcesFolder) ? this.name : this.resourcesFolder + "/" + this.name;
    }
}
