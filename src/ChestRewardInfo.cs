/*
 * Displays one reward and plays effects chosen by its rarity. Initialize stores the reward and
 * picks the effect entry that matches its rarity. It applies blackAndWhiteMaterial when the reward
 * reports an error, hides the toggled objects and tints images with the rarity color. Subclasses
 * extend SetThumbnail and RewardError; the base versions only stop the running coroutine or swap
 * materials. The animation, particle and sound methods read the entry chosen in Initialize.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ChestRewardInfo : MonoBehaviour {

    [Serializable]
    public class FxsOptionsForRarities {
        public Rarity rarity = Rarity.NONE;
        public ParticleSystem particles;
        public ParticleSystem specialParticles;

        /// <summary>
        /// This class only returns these flags: appearAnimation through HasAppearAnimation and
        /// animationBeforeOpen through IsSpecial.
        /// </summary>
        public bool appearAnimation;
        public bool animationBeforeOpen;

        public bool HasParticleFx() {
            return particles != null;
        }
    }

    public RewardCollection Reward { get; protected set; }

    public Text nameTxt;
    public Text value;
    public Thumbnail thumbnail;
    public Image border;
    public Color errorColor = Color.red;
    public Material blackAndWhiteMaterial;
    public MaskableGraphic[] imagesToChangeMaterial;
    public AudioClip appearSound;
    public AudioClip specialAppearSound;
    public Image backImage;
    public GameObject[] objectsToDisableWhenHide;
    public Image[] imagesToTintWithRarityColor; 
    public FxsOptionsForRarities[] fxsForRarities;

    /// <summary>
    /// RemoveCoroutine kills and clears this, and it also runs whenever the thumbnail hides.
    /// </summary>
    protected SmartCoroutine itemCoroutine;
    


    /// <summary>
    /// Set at the end of Initialize; until then Refresh returns without doing anything.
    /// </summary>
    private bool initialized = false;

    private Animation specialAnimation;
    private FxsOptionsForRarities selectedFxsOptions;
    private ParticleSystem cachedParticles;

    protected virtual void Awake() {
        specialAnimation = GetComponent<Animation>();

    }

    public virtual void Initialize(RewardCollection _reward, bool _showThumbnailOnInitialize, bool _checkForErrors) {
        Reward = _reward;

        this.selectedFxsOptions = SearchFxsOptions(Reward.rarity);

        // Each call to Initialize adds one more subscription; RemoveCoroutine copes with having no
        // coroutine to kill.
        thumbnail.onHide += RemoveCoroutine;

        if (_checkForErrors) {
            // A null or empty string means the reward has no error.
            string error = _reward.CanApplyReward(false);
            if (!string.IsNullOrEmpty(error)) {
                RewardError(error);
            }
        }

        
        backImage.gameObject.SetActive(true);
        border.enabled = false;

        // Starts with the hideable objects inactive; HideElements(false) shows them again.
        HideElements(true);

        // PrepareAndPlayParticles fetches the same rarity color again to tint the normal
        // particles.
        Color color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(_reward.rarity);
        for (int i = 0; i < imagesToTintWithRarityColor.Length; i++) {
            imagesToTintWithRarityColor[i].color = color;
        }

        if (_showThumbnailOnInitialize) {
            SetThumbnail();
        }

        initialized = true;
    }

    protected virtual void SetThumbnail() {
        RemoveCoroutine();
    }

    private void RemoveCoroutine() {
        if (itemCoroutine != null) {
            itemCoroutine.Kill();
        }
        itemCoroutine = null;
    }

    protected virtual void RewardError(string error) {
        foreach (MaskableGraphic g in imagesToChangeMaterial) {
            g.material = blackAndWhiteMaterial;
        }
    }

    public virtual void SpecialAnimation() {
        if (specialAnimation != null) {
            specialAnimation.Play();
        }

        // specialParticles is checked for null, like the normal particles in AppearEndsFxs.
        if (selectedFxsOptions.specialParticles != null) {
            PrepareAndPlayParticles(selectedFxsOptions.specialParticles, false);
        }
        SoundManager.Instance.Play2DSound(specialAppearSound);

    }

    /// <summary>
    /// Returns 0 when the object has no Animation component.
    /// </summary>
    public virtual float GetSpecialAnimationLength() {
        float length = 0;
        if (specialAnimation != null) {
            length = specialAnimation.clip.length;
        }
        return length;
    }

    /// <summary>
    /// Particles play only if requested and the rarity entry has normal particles. The reward sound
    /// and the rarity sound are chosen separately.
    /// </summary>
    public virtual void AppearEndsFxs(bool _playRaritySound, bool _playRewardSound, bool _playParticles = true) {
        if (_playParticles && selectedFxsOptions.HasParticleFx()) {
            PrepareAndPlayParticles(selectedFxsOptions.particles, true);
        }
        if (_playRewardSound) {
            SoundManager.Instance.Play2DSound(appearSound);

        }

        if (_playRaritySound) {
            AudioClip sound = FENLAREXEquipableItemManager.Instance.GetSoundForRarity(this.Reward.rarity);
            SoundManager.Instance.Play2DSound(sound);
        }
    }

    public void Refresh() {
        if (!initialized)
            return;

        SetThumbnail();
    }

    public void HideElements(bool _hide) {
        for (int i = 0; i < objectsToDisableWhenHide.Length; i++) {
            objectsToDisableWhenHide[i].SetActive(!_hide);
        }
    }

    public bool HasAppearAnimation() {
        return selectedFxsOptions.appearAnimation;
    }

    public bool IsSpecial() {
        return selectedFxsOptions.animationBeforeOpen;
    }

    /// <summary>
    /// Each call spawns a new instance as a child of this object; only the latest one is kept in
    /// cachedParticles.
    /// </summary>
    private void PrepareAndPlayParticles(ParticleSystem _particles, bool _tintParticles) {
        cachedParticles = Instantiate<ParticleSystem>(_particles);
        cachedParticles.transform.SetParent(transform, false);
        // Each child system keeps its own start alpha and takes only RGB from the rarity color.
        // Special particles are passed with tinting off.
        if (_tintParticles) {
            Color color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(this.Reward.rarity);

            var currentParticles = cachedParticles.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < currentParticles.Length; i++) {
                color.a = currentParticles[i].main.startColor.color.a;
                // MainModule is a handle to the system, so setting startColor on this local copy
                // changes the particle system itself.
                ParticleSystem.MainModule main = currentParticles[i].main;
                main.startColor = color;
            }
        }
        cachedParticles.Play();
    }


    /// <summary>
    /// Returns the first entry with the given rarity, so later duplicates are ignored. The default
    /// entry means callers never receive null.
    /// </summary>
    private FxsOptionsForRarities SearchFxsOptions(Rarity _rarity) {
        FxsOptionsForRarities options = null;
        for (int i = 0; i < fxsForRarities.Length; i++) {
            if (fxsForRarities[i].rarity == _rarity) {
                options = fxsForRarities[i];
                break;
            }
        }

        if (options == null) {
            options = new FxsOptionsForRarities();
        }
        return options;
    }
}
