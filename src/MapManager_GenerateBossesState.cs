/*
 * A map state that places the next boss on the map and, once per boss, plays a camera move and a
 * dialog for it. Init scans the unlocked paths in order and stops at the first campaign mission
 * that has boss info, an unplayed normal match and a successful CreateBoss call; the callback
 * passed to CreateBoss records that boss as pending. Enter shows the dialog for a pending boss
 * unless a tutorial is active or that boss is already the current boss level. Update returns to
 * idle once hasFinished is set, either at once or when the dialog coroutine ends.
 */
using System.Collections;
using UnityEngine;

public partial class MapManager
{
    [System.Serializable]
    public class MapManagerGenerateBossesState : FSM.FSMState
    {
        /// <summary>
        /// Camera travel time; the dialog opens after three quarters of it, which is 1.5 s with the
        /// default of 2 s.
        /// </summary>
        public float cameraTravelingTime = 2.0f;
        private MapManager myOwner;
        private Coroutine coroutine;
        /// <summary>
        /// Polled by Update every frame; set when there is nothing to show or when the dialog
        /// coroutine ends.
        /// </summary>
        private bool hasFinished = false;

        private MapBossInfo pendingBossToShowDialog;

        public override void Init()
        {
            base.Init();
            myOwner = this.owner as MapManager;

            CreateBosses();
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (pendingBossToShowDialog != null)
            {
                bool animationStarted = ShowBossDialogIfNeeded(pendingBossToShowDialog);
                hasFinished = !animationStarted;
            }
            else
            {
                hasFinished = true;
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (coroutine != null)
            {
                myOwner.StopCoroutine(coroutine);
            }
        }

        public override void Update()
        {
            base.Update();
            if (hasFinished)
            {
                ChangeState(myOwner.idleState);
            }
        }

        private void CreateBosses()
        {
            bool found = false;

            foreach (var path in myOwner.paths)
            {
                if (!path.isUnlocked)
                {
                    break;
                }

                for (int i = 0; i < path.campaignMissions.Length; i++)
                {
                    var mission = path.campaignMissions[i];

                    MapBossInfo mapBossInfo = mission.GetComponent<MapBossInfo>();
                    if (mapBossInfo != null && !mission.mission.IsAlreadyPlayed(MatchDifficulties.NORMAL))
                    {
                        // A successful CreateBoss stops both loops, so this scan places at most
                        // one boss.
                        found = mapBossInfo.CreateBoss(mission.mission, () => { pendingBossToShowDialog = mapBossInfo; });
                        if (found)
                        {
                            break;
                        }
                    }
                }

                if (found)
                {
                    break;
                }

            }
        }

        private bool ShowBossDialogIfNeeded(MapBossInfo _mapBossInfo)
        {
            if (myOwner.tutorial.IsSomeTutorialActive())
            {
                return false;
            }

            bool animationStarted = false;

            // The boss's name is saved as the current boss level, so the dialog appears only the
            // first time a given boss is presented.
            if (_mapBossInfo.Match.GetName() != GameFSM.gameData.currentBossLevel)
            {
                GameFSM.gameData.currentBossLevel = _mapBossInfo.Match.GetName();

                coroutine = myOwner.StartCoroutine(DialogCoroutine(_mapBossInfo));

                animationStarted = true;
            }

            return animationStarted;
        }

        private IEnumerator DialogCoroutine(MapBossInfo _mapBossInfo)
        {
            CameraBehaviour.Instance.GoTo(_mapBossInfo.bossAnchor.position, 0.2f, true, cameraTravelingTime);

            // The dialog opens while the camera is still moving; 0.3 s after it opens, the state
            // is marked finished.
            yield return new WaitForSeconds(cameraTravelingTime * 0.75f);

            _mapBossInfo.ShowDialog();

            yield return new WaitForSeconds(0.3f);

            hasFinished = true;
        }
    }
}
