using System;
using UnityEngine;

/// <summary>
/// How many fighters of a class (or of any class, with ALL) the player may place in a match;
/// a quantity of 0 bans the class, a negative one sets no limit. The copies made for a combat
/// count the player's placed fighters live and raise OnRefresh on each change.
/// </summary>
[Serializable]
public class FighterClassRestrictionsSV
{
    public FighterTypes fighterType = FighterTypes.ALL;
    public int quantity = -1;

    public event Action OnRefresh;

    [NonSerialized]
    private int placed;
    [NonSerialized]
    private CombatManager combatManager;

    public FighterClassRestrictionsSV()
    {
    }

    public FighterClassRestrictionsSV(FighterTypes _fighterType, int _quantity)
    {
        this.fighterType = _fighterType;
        this.quantity = _quantity;
    }

    /// <summary>
    /// True while one more fighter of the class can be placed.
    /// </summary>
    public bool IsMeetingRestriction()
    {
        return this.quantity < 0 || this.placed < this.quantity;
    }

    public int GetPlacedFighters()
    {
        return this.placed;
    }

    /// <summary>
    /// A live copy for a combat, counting the fighters the player places.
    /// </summary>
    public FighterClassRestrictionsSV CreateLiveCopy(CombatManager _combatManager)
    {
        FighterClassRestrictionsSV copy = new FighterClassRestrictionsSV(this.fighterType, this.quantity);
        copy.combatManager = _combatManager;
        _combatManager.OnFighterAdded += copy.HandleOnFighterAdded;
        _combatManager.OnFighterRemoved += copy.HandleOnFighterRemoved;
        return copy;
    }

    private bool Counts(AbstractFighter _fighter, bool _isPlayer)
    {
        bool playerSide = _isPlayer == this.combatManager.PlayerIsAttacker();
        return playerSide && (this.fighterType == FighterTypes.ALL || _fighter.type == this.fighterType);
    }

    private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        if (this.Counts(_fighter, _isPlayer))
        {
            this.placed++;
            this.Refresh();
        }
    }

    private void HandleOnFighterRemoved(AbstractFighter _fighter, bool _isPlayer)
    {
        if (this.Counts(_fighter, _isPlayer))
        {
            this.placed = Mathf.Max(0, this.placed - 1);
            this.Refresh();
        }
    }

    private void Refresh()
    {
        if (this.OnRefresh != null)
        {
            this.OnRefresh();
        }
    }
}
