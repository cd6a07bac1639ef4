/*
 * Attaches a colored sprite highlight under a fighter's transform and hides it when that fighter
 * is killed. RefreshIfNeeded recolors and reparents only when the fighter changes, and always
 * shows the highlight. ToggleAnimation switches between the normal and the selected side color and
 * enables a steady spin in LateUpdate. The OnKill subscription always follows the current fighter
 * and is removed on destroy.
 */
using UnityEngine;

public class FighterWorldHighlight : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;

    public Color playerColor = Color.blue;
    public Color enemyColor = Color.red;

    public Color playerColorSelected = Color.blue;
    public Color enemyColorSelected = Color.red;

    AbstractFighter fighter;
    bool animationToggle;
    public float animationSpeed = 2f;

    public void RefreshIfNeeded(AbstractFighter _fighter)
    {
        Color color = !_fighter.IsPlayer ? enemyColor : playerColor;

        RefreshIfNeeded(_fighter, color);
    }

    public void RefreshIfNeeded(AbstractFighter _fighter, Color _color)
    {
        // When the same fighter is passed again, the color and position stay as they were, even if
        // _color differs. Only the visibility is reapplied.
        if (SetFighterIfDifferent(_fighter))
        {
            ChangeColor(_color);
            Place(_fighter);
        }
        Toggle(true);
    }

    bool SetFighterIfDifferent(AbstractFighter _newFighter)
    {
        if (fighter == _newFighter)
        {
            return false;
        }

        // The kill listener moves from the old fighter to the new one, so only the current
        // fighter's death hides the highlight.
        if (fighter != null)
        {
            fighter.GetComponent<LifeModule>().OnKill -= HandleOnKill;
        }

        fighter = _newFighter;
        fighter.GetComponent<LifeModule>().OnKill += HandleOnKill;

        return true;
    }

    void HandleOnKill(GameObject _who)
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (fighter != null)
        {
            fighter.GetComponent<LifeModule>().OnKill -= HandleOnKill;
        }
    }

    public void DestroyHighligh()
    {
        Destroy(gameObject);
    }

    void ChangeColor(Color _newColor)
    {
        spriteRenderer.color = _newColor;
    }

    public Color GetColor()
    {
        return spriteRenderer.color;
    }

    void Place(AbstractFighter _fighter)
    {
        // Setting parent this way keeps the world position, so the local position is reset
        // afterwards to sit exactly on the fighter's pivot.
        transform.parent = _fighter.MyTransform;
        transform.localPosition = new Vector3(0, 0, 0);
    }

    public void ToggleAnimation(bool _toggle)
    {
        animationToggle = _toggle;
        Color colorToSet = Color.clear;

        if (_toggle)
        {
            // This reads the stored fighter, so RefreshIfNeeded must have run first.
            colorToSet = !fighter.IsPlayer ? enemyColorSelected : playerColorSelected;
        }
        else 
        {
            colorToSet = !fighter.IsPlayer ? enemyColor : playerColor;
        }

        ChangeColor(colorToSet);
    }

    public void Toggle(bool _toggle)
    {
        gameObject.SetActive(_toggle);
    }

    void LateUpdate()
    {
        if (animationToggle)
        {
            // Rotate works in degrees around the local z axis, so an animationSpeed of 2 turns the
            // sprite 2 degrees per second.
            transform.Rotate(Vector3.forward * Time.deltaTime * animationSpeed);
        }
    }
}
