/*
 * One statue row. Initialize fills the name, the optional description, the orb cost icon and
 * amount, and the optional build time from the statue's task property. For a null statue it blanks
 * the name and disables the button instead. A button click is relayed as OnClickEvent only while a
 * statue is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A statue that can be ordered in the sculptor window: its name, bonus, orb price and build
/// time. Clicking it raises OnClickEvent with this entry's object.
/// </summary>
public class FENLAREXSculptorStatueInfo : MonoBehaviour
{
    public Text nameText;
    public Text descriptionText;
    public Image orbIcon;
    public Text orbCostText;
    public Text timeText;
    public RebornButton button;

    public event Action<GameObject> OnClickEvent;

    public SculptorStatue Statue { get; private set; }

    void OnEnable()
    {
        // The button handler exists only while the row is enabled and is removed again on disable.
        this.button.OnClickEvent += this.HandleClick;
    }

    void OnDisable()
    {
        this.button.OnClickEvent -= this.HandleClick;
    }

    public void Initialize(SculptorStatue _statue)
    {
        this.Statue = _statue;
        bool available = _statue != null;
        this.button.interactable = available;
        // A null statue yields an empty, unclickable row; its other texts keep their earlier
        // values.
        if (!available)
        {
            this.nameText.text = string.Empty;
            return;
        }
        this.nameText.text = RebornLocalization.Get(_statue.nameKey);
        this.nameText.ArabicFix();
        // The description and time texts are optional on the prefab, while the orb icon and cost
        // text are required.
        if (this.descriptionText != null)
        {
            this.descriptionText.text = RebornLocalization.Get(_statue.descriptionKey);
            this.descriptionText.ArabicFix();
        }
        OrbCollection cost = _statue.statueTaskProperty.orbCost;
        this.orbIcon.sprite = OrbManager.Instance.GetSprite(cost.orbColor, cost.orbSize);
        this.orbCostText.text = cost.quantity.ToString();
        if (this.timeText != null)
        {
            this.timeText.text = Reborn.TaskManaging.Task<TaskTypes>.GetFormatedDate(_statue.statueTaskProperty.timeInSeconds);
        }
    }

    private void HandleClick(GameObject _source)
    {
        if (this.Statue != null && this.OnClickEvent != null)
        {
            // The row's own GameObject is sent, not the button's, so listeners receive the row.
            this.OnClickEvent(this.gameObject);
        }
    }
}
