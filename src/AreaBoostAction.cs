/*
 * Keeps an area passive alive only while the executer and the target stay within the skill's hex
 * range, and reports the summed boost on the target. Start subscribes to both fighters' kill
 * events and to the fighter-removed event, and RemoveAction unsubscribes them. In each frame where
 * the turn's step target is one of the pair, the hex distance between them is compared with the
 * skill area for the executer's level. The action ends once that distance exceeds the area.
 */
using UnityEngine;

public class AreaBoostAction: PassiveActionController
{
    /// <summary>
    /// Cached on start and fetched again in Update for as long as it is null.
    /// </summary>
    private TurnsManager turnManager;

	public override void StartExecutingAction (System.Action _callback)
    {
        base.StartExecutingAction (_callback);

        Executer.MyLifeModule.OnKill += Executer_MyLifeModule_OnKill;
        Target.MyLifeModule.OnKill += Target_MyLifeModule_OnKill1;
        CombatManager.Instance.OnFighterRemoved += CombatManager_Instance_OnFighterRemoved;

        turnManager = CombatManager.Instance.TurnsManager;
    }
    
    protected override void RemoveAction(bool _manual, bool _autoDestroy = true)
    {
        base.RemoveAction(_manual, _autoDestroy);

        Executer.MyLifeModule.OnKill -= Executer_MyLifeModule_OnKill;
        Target.MyLifeModule.OnKill -= Target_MyLifeModule_OnKill1;
        CombatManager.Instance.OnFighterRemoved -= CombatManager_Instance_OnFighterRemoved;
    }

    protected override void Update ()
    {
        base.Update ();

        if (HasFinished()) return;

        // Esto esta puesto asi para detectar rondas completadas (ya que no disparan eventos como sabemos)
        if (turnManager == null)
            turnManager = CombatManager.Instance.TurnsManager;

        if (turnManager == null)
            return;

        var fighter = turnManager.StepTarget as AbstractFighter;
        if (fighter == Executer || fighter == Target)
        {
            // Example: with an area of 2 at the current level, fighters three hexes apart end the
            // action, while two hexes apart keeps it.
            var distance = Settworks.Hexagons.HexCoord.Distance(Executer.GetPoint(), Target.GetPoint());
            var level = GetLevel();
            var area = PassiveSkillSO.GetArea(level);
            if (distance > area)
                EndAction();
        }
    }

    void Executer_MyLifeModule_OnKill(GameObject _who)
    {
        EndAction();
    }

    void Target_MyLifeModule_OnKill1(GameObject _who)
    {
        // The target's death removes the action manually, while the executer's death only ends it.
        RemoveAction(true, true);
    }

    void CombatManager_Instance_OnFighterRemoved (AbstractFighter _fighter, bool _isPlayer)
    {
        if (_fighter == Executer || _fighter == Target)
            RemoveAction(false, true);
    }

    public override string GetReadableEffect(bool _positive)
    {
        // Sums the other instances of this skill on the target. Each one is cast to
        // AreaBoostAction, so every action returned for this skill must be of that type. A
        // positive query also adds this instance's own value.
        var actions = CombatManager.Instance.SkillsManager.GetAllPassiveSkills(Target,PassiveSkillSO);
        var total = 0f;
        foreach (var item in actions) {
            if (item  == this)
                continue;
            var area = (AreaBoostAction)item;
            total += area.GetValue();
        }

        var boostTotal = 0f;
        if (_positive)
            boostTotal = total + GetValue();
        else
            boostTotal = total;

        return boostTotal.ToString();
    }

    private float GetValue() 
    {
        var level = GetLevel();
        // Only the first stats modifier for the level is read. A base value of 1.15 yields 0.15.
        var value = PassiveSkillSO.GetStatsModifiers(level)[0];

        var finalResult = value.baseValue -1;

        return finalResult;
    }

    int GetLevel()
    {
        // The level is 0 when the executer has no data.
        var level = Executer.HasData()? Executer.Data.GetSkillLevel(PassiveSkillSO.ID(), true, false) : 0;
        return level;
    }
}
