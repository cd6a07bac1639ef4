/*
 * Shows one reward card tinted by the reward's rarity and plays a consume effect on it. Initialize
 * must run after Awake, because it writes to the Image that Awake finds. Consume recolours every
 * particle system under the particles object to the card's tint and plays a sound. After one
 * particle lifetime it shows the OK mark and calls back.
 */
using Reborn.TaskManaging;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RarityCard : MonoBehaviour {

	// COMPONENTS
	public Rarity Rarity { get; private set; }

    // Editor data
    public ParticleSystem particles;
    public AudioClip cardConsumed;
    public GameObject okImage;

    // Private variables
    private RewardCollection reward;
    private Image image;

    private void Awake () {
        this.image = GetComponent<Image>();
        this.particles.gameObject.SetActive(false);
        this.okImage.gameObject.SetActive(false);
	}

    public void Initialize (RewardCollection _reward) {
        this.reward = _reward;
        // The colour comes from the item manager's rarity table, and Consume later reuses this
        // image colour for the particles, so the tint set here carries through.
        this.image.color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(this.reward.rarity);
        this.Rarity = this.reward.rarity;
    }

    public void Consume (System.Action _animationEndsCallback) {
        this.particles.gameObject.SetActive(true);
        ParticleSystem[] ps = this.particles.gameObject.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in ps) {
            ParticleSystem.MainModule mainModule = p.main;
            mainModule.startColor = this.image.color;
        }
        this.particles.Play();
        SoundManager.Instance.Play2DSound(this.cardConsumed, SoundManager.SoundMangerAudiomixers.SOUNDS);

         Sequence mySequence = DOTween.Sequence();
         // The delay equals the root system's constant start lifetime, so the OK mark appears
         // about when the first particles die out.
         mySequence.AppendInterval(this.particles.main.startLifetime.constant);
         mySequence.OnComplete(() =>
         {
            this.okImage.gameObject.SetActive(true);
            // A null callback is allowed, and the OK image is still shown.
            if (_animationEndsCallback != null)
                _animationEndsCallback();
         });
	}
}
