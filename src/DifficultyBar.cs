using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows how hard the coming fight is for the placed lineup: the experience multiplier of the
/// match (higher when the enemy is stronger) fills the bar and colours it.
/// </summary>
public class DifficultyBar : MonoBehaviour
{
    public Image fill;
    public GameObject content;
    public GameObject emptyMessage;
    public float maxMultiplier = 2f;
    public Gradient colors = new Gradient();

    public void Toggle(bool _toggle)
    {
        if (this.content != null)
        {
            this.content.SetActive(_toggle);
        }
        if (this.emptyMessage != null)
        {
            this.emptyMessage.SetActive(!_toggle);
        }
    }

    public void UpdateBar(float _multiplier)
    {
        float amount = Mathf.Clamp01(_multiplier / this.maxMultiplier);
        this.fill.fillAmount = amount;
        this.fill.color = this.colors.Evaluate(amount);
    }
}
