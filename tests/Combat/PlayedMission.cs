using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game.Tests.Combat
{
    /// <summary>
    /// What one played combat showed, kept as plain values so that the tests can read it after the engine is reset.
    /// </summary>
    public class CombatCourse
    {
        public readonly List<string> fighters = new List<string>();
        public readonly List<string> steps = new List<string>();
        public readonly List<string> attacks = new List<string>();
        public readonly List<AttackTypes> attackTypes = new List<AttackTypes>();
        public readonly List<string> kills = new List<string>();
        public readonly List<string> skills = new List<string>();
        public MatchResult result;
        public string finalState;

        /// <summary>Starts the combat (by _start, else StartCombat) and listens to the game's own events until the
        /// returned stop is called.</summary>
        public Action Record(CombatManager _cm, Action _start = null)
        {
            _cm.SkillsManager.OnActiveSkillActionCreated += _a => this.skills.Add(_a.Executer.tag + ":" + _a.GetType().Name);
            (_start ?? _cm.StartCombat)();
            TurnsManager.TurnStepHandler onStep = _t => this.steps.Add(((AbstractFighter)_t).name);
            Action<AbstractFighter> onKilled = _f => this.kills.Add(_f.tag + ":" + _f.name);
            TurnsManager.OnTurnStepStarts += onStep;
            AbstractFighter.OnKilled += onKilled;
            foreach (AbstractFighter f in _cm.GetFighters())
            {
                this.fighters.Add(f.tag + ":" + f.name);
                f.OnPreAttack += _r =>
                {
                    this.attackTypes.Add(_r.attackType);
                    this.attacks.Add(_r.attackType + " " + _r.attacker.name + ">" + _r.target.name + " " + _r.damage.ToString("0.00"));
                    return _r;
                };
            }
            return () =>
            {
                TurnsManager.OnTurnStepStarts -= onStep;
                AbstractFighter.OnKilled -= onKilled;
                this.result = _cm.MatchResults;
                this.finalState = _cm.Fsm.GetCurrentState().GetType().Name;
            };
        }
    }

    /// <summary>
    /// One campaign mission played once for all the tests of a class: from the first run's first combat the player
    /// starts Path0Mission0 with two fighters in auto mode; the combat is played to its result.
    /// </summary>
    public class PlayedMission : GameTest
    {
        public readonly CombatCourse played = new CombatCourse();
        public readonly List<string> playerFighterIds = new List<string>();
        public readonly bool reachedResult;
        public readonly bool playerWon;
        public readonly int rewardCount;
        public bool chestShown;
        public readonly bool exited;

        public PlayedMission()
        {
            CombatTestBase.ResetSaves();

            CombatTestBase.BootToFirstCombat(this.dataFolder);
            CombatManager cm = CombatTestBase.GoToMission("Path0Mission0", FighterTypes.SWORD_SHIELD, FighterTypes.SPEAR);
            this.playerFighterIds.AddRange(cm.GetFighters(true).Select(f => f.Data.id));
            cm.ToggleAutoMode(true);
            Action stop = this.played.Record(cm);
            this.reachedResult = CombatTestBase.PlayToResult(cm);
            stop();

            this.playerWon = this.reachedResult && this.played.result.IAmTheWinner();
            if (this.reachedResult)
            {
                // What the results window's continue does: the chest for a won match with rewards, else the exit.
                this.rewardCount = this.played.result.randomRewardsRegistry.saveableRewards.Count;
                cm.OnShowingChest += (_r, _chest, _time) => this.chestShown = _chest != null;
                cm.GoToShowingChest();
                CombatTestBase.StepUntil(() => this.chestShown || GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.loadingState, 600);
                this.exited = GameFSM.Instance.fsm.GetCurrentState() == GameFSM.Instance.loadingState;
            }
        }
    }
}
