using UnityEngine;

/// <summary>
/// Shows one star per rarity step: R1 one star, R5 five.
/// </summary>
public class RarityStars : MonoBehaviour
{
    public GameObject[] stars;

    public void SetRarity(Rarity _rarity)
    {
        int count = _rarity == Rarity.NONE ? 0 : (int)_rarity + 1;
        for (int i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].SetActive(i < count);
        }
    }
}
