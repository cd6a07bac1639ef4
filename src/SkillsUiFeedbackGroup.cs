using UnityEngine;

/// <summary>
/// The row of skill feedbacks over one fighter, following it on screen at an offset; one
/// feedback per skill id, made from the template on first use.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SkillsUiFeedbackGroup : MonoBehaviour
{
    public Vector3 offset;
    public SkillUiFeedback template;

    private FighterFloatingWidget widget;

    public void Init(AbstractFighter _fighter, Vector3 _offset)
    {
        this.offset = _offset;
        this.widget = this.gameObject.AddComponent<FighterFloatingWidget>();
        this.widget.Init(_fighter, _offset);
        if (this.template != null)
        {
            this.template.gameObject.SetActive(false);
        }
    }

    private void LateUpdate()
    {
        if (this.widget != null)
        {
            this.widget.offset = this.offset;
        }
    }

    public SkillUiFeedback GetExistingSkillUiFeedback(string _id)
    {
        foreach (SkillUiFeedback feedback in this.GetComponentsInChildren<SkillUiFeedback>(true))
        {
            if (feedback != this.template && feedback.Id == _id)
            {
                return feedback;
            }
        }
        SkillUiFeedback created = Instantiate(this.template, this.template.transform.parent, false);
        created.gameObject.SetActive(true);
        return created;
    }
}
