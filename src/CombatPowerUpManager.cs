using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The power-ups offered between the rounds of a match: boosts (passive skills) given to every
/// fighter of the player for the rest of the match. The first one of a round is free, the others
/// cost hard coins, more each round; a power-up can be taken once a round. Sits on the
/// CombatManager object.
/// </summary>
public class CombatPowerUpManager : MonoBehaviour
{
    public enum PowerUpTypes
    {
        ATTACK,
        DEFENSE,
        HEALTH,
        DAMAGE,
        MOVEMENT
    }

    private static readonly string ALREADY_APPLIED_ERROR = "POWER_UP_ALREADY_APPLIED_ERROR";
    private static readonly string NO_FIGHTERS_ERROR = "POWER_UP_NO_FIGHTERS_ERROR";

    [Serializable]
    public class PowerUpDefinition
    {
        public PowerUpTypes powerUpType;
        public string titleKey;
        public string descriptionKey;
        public Color backgroundColor = Color.white;
        public Sprite sprite;
        public Sprite statIcon;
        public FighterStatSO stat;
        /// <summary>The boost, as a share of the stat (0.1 is +10%).</summary>
        public float value;
        /// <summary>The passive skill that applies the boost to a fighter.</summary>
        public PassiveSkillSO passiveSkill;

        public string GetFormattedValue()
        {
            string statName = this.stat != null ? RebornLocalization.Get("STAT_" + this.stat.statType.ToString()) : string.Empty;
            return string.Format("+{0}% {1}", Mathf.RoundToInt(this.value * 100f), statName);
        }

        public string GetLocalizedDescription()
        {
            return RebornLocalization.Get(this.descriptionKey, new string[] { this.GetFormattedValue() });
        }
    }

    [SerializeField]
    private PowerUpDefinition[] powerUps = new PowerUpDefinition[0];
    [SerializeField]
    private int freePowerUpsPerRound = 1;
    [SerializeField]
    private int basePrice = 10;
    [SerializeField]
    private int pricePerRound = 10;

    private List<PowerUpDefinition> applied = new List<PowerUpDefinition>();
    private Dictionary<int, List<PowerUpTypes>> appliedByRound = new Dictionary<int, List<PowerUpTypes>>();
    private bool subscribed;

    public PowerUpDefinition[] GetPowerUps()
    {
        return this.powerUps;
    }

    public bool IsPowerUpFree(int _roundIndex, PowerUpTypes _type)
    {
        return this.GetAppliedInRound(_roundIndex).Count < this.freePowerUpsPerRound;
    }

    public FENLAREXResourcesCollection GetPowerUpPrice(int _roundIndex, PowerUpTypes _type)
    {
        return new FENLAREXResourcesCollection(ResourceTypes.HARD_COIN, this.basePrice + this.pricePerRound * Mathf.Max(0, _roundIndex - 1));
    }

    public bool CanApplyPowerUp(PowerUpDefinition _powerUp, out string _errorCode)
    {
        _errorCode = null;
        CombatManager combat = CombatManager.Instance;
        if (this.GetAppliedInRound(combat.RoundIndex).Contains(_powerUp.powerUpType))
        {
            _errorCode = ALREADY_APPLIED_ERROR;
            return false;
        }
        if (combat.GetFighters(combat.PlayerIsAttacker()).Length == 0)
        {
            _errorCode = NO_FIGHTERS_ERROR;
            return false;
        }
        return true;
    }

    /// <summary>
    /// Gives the boost to the player's fighters now and to those of the following rounds.
    /// </summary>
    public void ApplyPowerUp(int _roundIndex, PowerUpDefinition _powerUp)
    {
        this.GetAppliedInRound(_roundIndex).Add(_powerUp.powerUpType);
        this.applied.Add(_powerUp);

        CombatManager combat = CombatManager.Instance;
        foreach (AbstractFighter fighter in combat.GetFighters(combat.PlayerIsAttacker()))
        {
            this.ApplyTo(_powerUp, fighter);
        }

        if (!this.subscribed)
        {
            this.subscribed = true;
            combat.OnFighterAdded += this.HandleOnFighterAdded;
        }
    }

    private void HandleOnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        if (_isPlayer != CombatManager.Instance.PlayerIsAttacker())
        {
            return;
        }
        foreach (PowerUpDefinition powerUp in this.applied)
        {
            this.ApplyTo(powerUp, _fighter);
        }
    }

    private void ApplyTo(PowerUpDefinition _powerUp, AbstractFighter _fighter)
    {
        if (_powerUp.passiveSkill != null && !_fighter.IsDead())
        {
            CombatManager.Instance.SkillsManager.ApplyPassiveSkill(_powerUp.passiveSkill, _fighter);
        }
    }

    private List<PowerUpTypes> GetAppliedInRound(int _roundIndex)
    {
        List<PowerUpTypes> list;
        if (!this.appliedByRound.TryGetValue(_roundIndex, out list))
        {
            list = new List<PowerUpTypes>();
            this.appliedByRound[_roundIndex] = list;
        }
        return list;
    }

    private void OnDestroy()
    {
        if (this.subscribed && CombatManager.Instance != null)
        {
            CombatManager.Instance.OnFighterAdded -= this.HandleOnFighterAdded;
        }
    }
}
