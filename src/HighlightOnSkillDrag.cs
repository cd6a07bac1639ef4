/*
 * Gives a fighter an emission tint while the combat skills manager has it selected as a skill's
 * executer or target, and removes the tint otherwise. It polls that selection every frame but only
 * rewrites renderer colors when the state flips.
 */
using UnityEngine;

/// <summary>
/// Lights the fighter up while the player drags a skill onto it as executer or target.
/// </summary>
public class HighlightOnSkillDrag : MonoBehaviour
{
    [SerializeField]
    private Color highlightColor = new Color(1f, 1f, 0.6f);

    private AbstractFighter fighter;
    private Renderer[] renderers;
    private bool highlighted;

    private void Start()
    {
        this.fighter = this.GetComponent<AbstractFighter>();
        this.renderers = this.GetComponentsInChildren<Renderer>();
    }

    private void Update()
    {
        // Until the combat singleton, its skills manager and this object's fighter all exist,
        // nothing is changed.
        if (CombatManager.Instance == null || CombatManager.Instance.SkillsManager == null || this.fighter == null)
        {
            return;
        }
        SkillsManager skills = CombatManager.Instance.SkillsManager;
        bool highlight = skills.SelectedExecuter == this.fighter || skills.SelectedSkillTarget == this.fighter;
        // Materials are only touched when the selection state flips, not on every frame.
        if (highlight != this.highlighted)
        {
            this.highlighted = highlight;
            foreach (Renderer r in this.renderers)
            {
                if (r != null)
                {
                    // Black emission means no glow; reading r.material gives this renderer its own
                    // material instance, so other objects sharing the material are not tinted.
                    r.material.SetColor("_EmissionColor", highlight ? this.highlightColor : Color.black);
                }
            }
        }
    }
}
