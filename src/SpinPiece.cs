using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slice of the spin wheel: its prize (and the reward it gives, none for a dead slice), its
/// share of the wheel and the angles it covers, from finalRadialPos up to initRadialPos.
/// </summary>
public class SpinPiece : MonoBehaviour
{
    public RewardCollection rewardCollection;
    public SpinPrize prize;
    public int totalPieces;
    public float sumRoundWeight;
    public SpinPieceGlow Glow;
    public Image prizeTypeImage;
    public Image sliceImage;
    public Sprite deadSprite;

    public float realPieceWeight;
    public float initRadialPos;
    public float finalRadialPos;

    /// <summary>
    /// Lays the slice out from _initSlice degrees over its share of the wheel (visual weight over
    /// the round's sum), with the prize image at its middle.
    /// </summary>
    public void ConfigureSpinPiece(float _initSlice)
    {
        this.realPieceWeight = this.sumRoundWeight > 0f ? this.prize.visualWeight / this.sumRoundWeight : 0f;
        float width = this.realPieceWeight * 360f;
        this.finalRadialPos = _initSlice;
        this.initRadialPos = _initSlice + width;

        // Slices are laid out on the wheel from -180 degrees, like the separators.
        this.transform.localEulerAngles = new Vector3(0f, -180f + _initSlice + width * 0.5f, 0f);
        if (this.sliceImage != null)
        {
            this.sliceImage.fillAmount = this.realPieceWeight;
        }

        if (this.prize.isDead || this.rewardCollection == null)
        {
            this.prizeTypeImage.overrideSprite = this.deadSprite;
        }
        else
        {
            this.prizeTypeImage.overrideSprite = this.rewardCollection.rewardType.GetSprite();
            this.prizeTypeImage.color = FENLAREXEquipableItemManager.Instance.GetColorForRarity(this.rewardCollection.rarity);
        }
        this.prizeTypeImage.gameObject.SetActive(true);
    }
}
