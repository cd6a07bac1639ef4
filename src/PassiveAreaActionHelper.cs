/*
 * A component added to a fighter that reapplies an area passive when fighters come within the
 * skill's hex range. The static factory attaches it and sets the executer and skill before
 * Initialize, which needs both to read the skill level, side and area. Checks run every frame and
 * whenever a fighter is added. Unless forced, a check goes ahead only when the current step
 * target's position differs from the one last seen, and it then asks the skills manager to apply
 * the passive.
 */
using UnityEngine;
using Settworks.Hexagons;
using System;

public class PassiveAreaActionHelper : MonoBehaviour
{
    private int level;
    private bool skillApplyToAllies;
    private float skillArea = -1;
    /// <summary>
    /// Holds the step target's position from the last check that went ahead.
    /// </summary>
    private HexCoord cachedPosition = new HexCoord(999, 999);

    public static void CreatePassiveAreaActionHelper(AbstractFighter _executer, PassiveSkillSO _skill)
    {
        var helper = _executer.gameObject.AddComponent<PassiveAreaActionHelper>();
        helper.Executer = _executer;
        helper.Skill = _skill;

        helper.Initialize();
    }

    SkillsManager skillsManager;

    AbstractFighter Executer;
    PassiveSkillSO Skill;
    AreaBoostAction Action;

    void Initialize()
    {
        level = Executer.HasData()? Executer.Data.GetSkillLevel(Skill.ID(), true, false) : 0;

        var target = Skill.skillTarget;
        // Only SOME_ALLY targets mark the skill as aimed at allies.
        if (target == SkillTarget.SOME_ALLY)
            skillApplyToAllies = true;

        skillArea = Skill.GetArea(level);

        skillsManager = CombatManager.Instance.SkillsManager;

        Check(true);

        CombatManager.Instance.OnFighterAdded += CombatManager_Instance_OnFighterAdded;
    }

    void OnDestroy()
    {
        if (CombatManager.Instance != null)
        {
            CombatManager.Instance.OnFighterAdded -= CombatManager_Instance_OnFighterAdded;
        }
    }

    void CombatManager_Instance_OnFighterAdded(AbstractFighter _fighter, bool _isPlayer)
    {
        Check(true);
    }

    void Update()
    {
        Check(false);
    }

    void Check(bool _force)
    {
        // With no step target, the executer itself is checked.
        var fighter = (AbstractFighter)CombatManager.Instance.TurnsManager.StepTarget;

        if (fighter == null)
            fighter = Executer;


        if (fighter != null)
        {
            if (!_force && fighter.GetPoint() == cachedPosition)
                return;

            cachedPosition = fighter.GetPoint();

            if (fighter == Executer)
            {
                // Picks the executer's own side for ally skills and the other side otherwise. For
                // example, a player executer with a skill not aimed at allies gets the enemies.
                var team = Executer.IsPlayer == skillApplyToAllies;
                var others = CombatManager.Instance.GetFighters(team);
                foreach (var item in others)
                {
                    var distance = HexCoord.Distance(Executer.GetPoint(), item.GetPoint());
                    if (distance <= skillArea)
                    {
                        skillsManager.ApplyPassiveSkill(Skill, Executer, null, true);
                        // One fighter in range is enough, so the passive is applied at most once
                        // per check.
                        break;
                    }

                }
            }
            else
            {
                // When another fighter is moving, only that fighter's distance to the executer
                // matters.
                var distance = HexCoord.Distance(Executer.GetPoint(), fighter.GetPoint());
                if (distance <= skillArea)
                {
                    skillsManager.ApplyPassiveSkill(Skill, Executer, null, true);
                }
            }
        }
    }
}
