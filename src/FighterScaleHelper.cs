using UnityEngine;

/// <summary>
/// Sizes an enemy fighter in combat: the scale its prefab sets (bosses, minions), or the one the
/// match gives it.
/// </summary>
public class FighterScaleHelper : MonoBehaviour
{
    [SerializeField]
    private float combatScale = 1f;

    public void Initialize(AbstractFighter _fighter)
    {
        this.Initialize(_fighter, this.combatScale);
    }

    public void Initialize(AbstractFighter _fighter, float _scale)
    {
        _fighter.MyTransform.localScale = Vector3.one * _scale;
    }
}
