/*
 * A hub state that drives map setup as a fixed sequence. Each time it is entered, it advances a
 * counter by one step, reports the new step through OnMapProgressChange and switches to that
 * step's state; each step state returns here when it is done. The order is: consume last
 * challenge, unlock paths, boss presentation, epic challenges, hard challenges, normal challenges,
 * then single-player events. The entry after the last step moves the counter to MAP_INI_FINISHED,
 * and every entry after that only saves the game.
 */
using System.Collections;
using UnityEngine;

public partial class MapManager
{
    [System.Serializable]
    public class MapManagerIdleState : FSM.FSMState
    {
        /// <summary>
        /// Declaration order is the run order, because Enter steps through the values with ++.
        /// </summary>
        public enum MapProgress
        {
            NONE,
            CONSUME_LAST_CHALLENGE,
            UNLOCK_NEW_PATH,
            BOSS_PRESENTATION,
            GENERATE_EPIC_CHALLENGES,
            GENERATE_HARD_CHALLENGES,
            GENERATE_NORMAL_CHALLENGES,
            GENERATE_SINGLE_PLAYER_EVENTS,
            MAP_INI_FINISHED
        }

        private MapManager myOwner;
        private MapProgress currentProgress;
        public System.Action<MapProgress> OnMapProgressChange;

        public override void Init()
        {
            base.Init();
            myOwner = this.owner as MapManager;
            // Starts at NONE so that the first Enter moves to the first real step.
            currentProgress = MapProgress.NONE;
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            // Entries after the sequence has finished only save the game.
            if (currentProgress == MapProgress.MAP_INI_FINISHED)
            {
                SaveGameManager.Instance.SaveGame();
                return;
            }

            currentProgress++;
            if (OnMapProgressChange != null)
            {
                OnMapProgressChange(currentProgress);
            }

            switch (currentProgress)
            {
                case MapProgress.CONSUME_LAST_CHALLENGE:
                    this.ChangeState(myOwner.consumeLastChallengeState);
                    break;
                case MapProgress.UNLOCK_NEW_PATH:
                    this.ChangeState(myOwner.generateAndUnlockPathsState);
                    break;
                case MapProgress.BOSS_PRESENTATION:
                    this.ChangeState(myOwner.showBossState);
                    break;
                case MapProgress.GENERATE_EPIC_CHALLENGES:
                    this.ChangeState(myOwner.generateEpicChallenges);
                    break;
                case MapProgress.GENERATE_HARD_CHALLENGES:
                    this.ChangeState(myOwner.generateHardChallenges);
                    break;
                case MapProgress.GENERATE_NORMAL_CHALLENGES:
                    this.ChangeState(myOwner.generateNormalChallenges);
                    break;
                case MapProgress.GENERATE_SINGLE_PLAYER_EVENTS:
                    this.ChangeState(myOwner.generateSinglePlayerEvents);
                    break;
            }
        }

        /// <summary>
        /// Used by MapManager.IsIdle to tell the end of setup apart from idle moments between
        /// steps.
        /// </summary>
        public bool AllStatesHaveFinished()
        {
            return currentProgress == MapProgress.MAP_INI_FINISHED;
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);
        }
    }
}
