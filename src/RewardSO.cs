/*
 * Abstract ScriptableObject base that each reward kind implements for applying, checking, audio
 * and a Resources path; GetSprite returns the privately serialized sprite.
 */
using UnityEngine;

public abstract class RewardSO : ScriptableObject {
    [SerializeField] private Sprite sprite;
    public string key;

    public abstract void ApplyReward(RewardCollection _reward, string _context, bool _isSavings = false);
    public abstract string CanApplyReward(RewardCollection _reward, bool _force = false);
    public abstract AudioClip GetAudioClip();
	public abstract string GetResourcesPath();
	public virtual Sprite GetSprite()
    {
        return this.sprite;
    }
}
