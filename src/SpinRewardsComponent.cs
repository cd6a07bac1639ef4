/*
 * Shows one spin reward. It sets the sprite by reward kind and the quantity text right away. The
 * element is activated one second later, and on activation it plays an optional sound and particle
 * effect.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpinRewardsComponent : MonoBehaviour
{

    public Image rewardImage;
    public Text amountText;
    public ParticleSystem particleEffect;
    public AudioClip appearSound;
    public Sprite itemSprite, statueWoodSprite, statueMarbleSprite, statueSilverSprite,
        statueGoldSprite, consumableSprite, orbSprite;

    public void ConfigureRewardComponent(RewardCollection _reward)
    {
        SetRewardSprite(_reward);
        // A quantity of 3 shows as "x3".
        amountText.text = "x" + _reward.quantity;
        // Invoked by name after 1 s, so the element appears with a delay.
        Invoke("ActivateElement", 1);
    }

    public void SetRewardSprite(RewardCollection _reward)
    {
        RewardSO reward = _reward.rewardType;

        // Branches are tried in order and only the first matching kind applies. A kind that
        // matches none leaves the sprite unchanged.
        if (reward is EquipableReward)
        {
            rewardImage.overrideSprite = itemSprite;
            // Only this branch sets color; the other branches keep whatever color the image
            // already has.
            rewardImage.color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(_reward.rarity);
        }
        else if (reward is OrbReward)
        {
            rewardImage.overrideSprite = reward.GetSprite();
        }
        else if (reward is StatueSO)
        {
            // Only R2 to R5 map to statue sprites; other rarities keep the previous sprite.
            if (_reward.rarity == Rarity.R2)
            {
                rewardImage.overrideSprite = statueWoodSprite;
            }

            if (_reward.rarity == Rarity.R3)
            {
                rewardImage.overrideSprite = statueMarbleSprite;
            }

            if (_reward.rarity == Rarity.R4)
            {
                rewardImage.overrideSprite = statueSilverSprite;
            }

            if (_reward.rarity == Rarity.R5)
            {
                rewardImage.overrideSprite = statueGoldSprite;
            }

        }
        else if (reward is ConsumableReward)
        {
            rewardImage.overrideSprite = consumableSprite;
        }
        else if (reward is ResourceReward)
        {
            rewardImage.overrideSprite = reward.GetSprite();
        }
    }

    private void ActivateElement()
    {
        gameObject.SetActive(true);
        // The sound and the particles are both optional.
        if (appearSound != null) {
            SoundManager.Instance.Play2DSound(appearSound, SoundManager.SoundMangerAudiomixers.VOICEOVER);
        }
        if (particleEffect != null) {
            particleEffect.Play();
        }
    }
}
