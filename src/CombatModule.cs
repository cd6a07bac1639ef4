using UnityEngine;

/// <summary>
/// An add-on the combat creates for the type of match being played (the multiplayer module
/// watches the connection, for example). The default module only keeps the combat manager.
/// </summary>
public class CombatModule : MonoBehaviour
{
    protected CombatManager combatManager;

    public virtual void Initialize(CombatManager _combatManager)
    {
        this.combatManager = _combatManager;
    }
}
