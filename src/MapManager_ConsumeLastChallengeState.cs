/*
 * A map state that plays the removal of a challenge marked as pending removal in game progress.
 * Init reads the pending id, finds its saved snapshot and its spawn point on the map, moves the
 * camera there and disables the challenge's button. It also starts the HUD bar for that difficulty
 * one win short, so the removal animation can add the win back. Enter either starts the removal
 * coroutine or returns to idle at once. Exit deletes the snapshot from campaign progress, clears
 * the pending id and stops the coroutine. The coroutine shrinks the challenge, plays particles and
 * sound, waits for the HUD bar to fill and then returns to idle.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class MapManager
{
    [System.Serializable]
    public class MapManagerConsumeLastChallengeState : FSM.FSMState
    {
        public GameObject removeNormalChallengeParticles;
        public GameObject removeHardChallengeParticles;
        public GameObject removeEpicChallengeParticles;
        public AudioClip removeChallengeSound;

        private MapManager myOwner;

        /// <summary>
        /// Set only when the pending challenge is found on the map; Enter and Exit both branch on
        /// it.
        /// </summary>
        private RandomMapMission challengeToRemove;
        private Coroutine removeChallengeCoroutine;
        /// <summary>
        /// The coroutine reads this snapshot again to pick the HUD bar and the particle prefab by
        /// difficulty.
        /// </summary>
        private RandomMatchSnapshot challengeSnapshot;

        public override void Init()
        {
            base.Init();
            myOwner = this.owner as MapManager;

            GameProgress gameProgress = GameFSM.gameData.progress;

            bool thereIsPendingChallenge = gameProgress.ThereIsAChallengePendingOfBeingRemoved();
            int normalChallengesWon = gameProgress.GetChallengesWon(MatchDifficulties.NORMAL);
            int hardChallengesWon = gameProgress.GetChallengesWon(MatchDifficulties.HARD);

            if (thereIsPendingChallenge)
            {
                string idOfChallengeBeRemoved = gameProgress.GetIdOfPendingChallenge();
                challengeSnapshot = gameProgress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID).SearchExistingRandomMatch(idOfChallengeBeRemoved);

                // The bar for the challenge's difficulty starts one win short. Example: 2 normal
                // wins with a threshold of 3 shows 1 of 3, and the animation raises it to 2. The >
                // 0 guard keeps the count from dropping below zero.
                MatchDifficulties difficulty = MatchDifficulties.NONE;

                if (challengeSnapshot != null)
                {
                    difficulty = challengeSnapshot.difficulty;

                    if (difficulty == MatchDifficulties.NORMAL && normalChallengesWon > 0)
                    {
                        normalChallengesWon--;
                    }
                    else if (difficulty == MatchDifficulties.HARD && hardChallengesWon > 0)
                    {
                        hardChallengesWon--;
                    }

                    // The snapshot stores the path id and the spawn point name that
                    // SearchChallenge uses to find the map object.
                    RandomMapMission challenge = myOwner.SearchChallenge(challengeSnapshot.pathTransformId, challengeSnapshot.cityTransformId);

                    if (challenge != null)
                    {
                        CameraBehaviour.Instance.GoTo(challenge.transform.position, 0.2f, false, 0.0f);
                        challengeToRemove = challenge;
                        // Disabled so the challenge can't be opened while it is being removed.
                        challengeToRemove.uiBtn.btn.interactable = false;
                    }
                }
                else
                {
                    // A pending id with no saved snapshot is cleared, so later visits do not
                    // search for it again.
                    gameProgress.SetPendingChallengeIdToRemoveItLater(null);
                }
            }

            MapHud.Instance.progressOfNormalCombats.Initialize(myOwner.normalChallengesToUnlockHard, normalChallengesWon);
            MapHud.Instance.progressOfHardCombats.Initialize(myOwner.hardChallengesToUnlockEpic, hardChallengesWon);
        }

        public override void Enter(Hashtable _parameters)
        {
            base.Enter(_parameters);

            if (challengeToRemove != null)
            {
                // Started on the owner, so MapManager.ExitScene's StopAllCoroutines also ends it.
                removeChallengeCoroutine = myOwner.StartCoroutine(RemoveAnimation(challengeToRemove));
            }
            else
            {
                ChangeState(myOwner.idleState);
            }
        }

        public override void Exit(FSM.FSMState _nextState)
        {
            base.Exit(_nextState);

            if (challengeToRemove != null)
            {
                // Removal from saved progress happens on exit, so it takes place whether the
                // animation finished or the state was left early.
                GameFSM.gameData.RemoveCampaignProgressRandomMatch(MapManager.DEFAULT_CAMPAIGN_ID, challengeSnapshot.id);
                GameFSM.gameData.progress.SetPendingChallengeIdToRemoveItLater(null);

            }

            if (removeChallengeCoroutine != null)
            {
                myOwner.StopCoroutine(removeChallengeCoroutine);
            }
        }

        public IEnumerator RemoveAnimation(RandomMapMission _challengeToRemove)
        {
            // Made active so the shrink animation is visible.
            _challengeToRemove.gameObject.SetActive(true);

            yield return new WaitForSeconds(1.0f);

            Sequence removeSequence = RemoveChallengeFromMapSequence(_challengeToRemove);

            bool uiAnimationEnded = false;

            // At 80% of the sequence's length, the HUD bar for the difficulty starts filling from
            // the challenge position; with the 0.5 s shrink this fires at 0.4 s. Difficulties with
            // no bar set the flag at once.
            removeSequence.InsertCallback(removeSequence.Duration(true) * 0.8f, () =>
            {
                ChallengeProgressUI challengeProgressUI = null;

                if (challengeSnapshot.difficulty == MatchDifficulties.NORMAL)
                {
                    challengeProgressUI = MapHud.Instance.progressOfNormalCombats;
                }
                else if (challengeSnapshot.difficulty == MatchDifficulties.HARD)
                {
                    challengeProgressUI = MapHud.Instance.progressOfHardCombats;
                }

                if (challengeProgressUI != null)
                {
                    challengeProgressUI.IncreaseProgress(() => { uiAnimationEnded = true; }, _challengeToRemove.transform.position);
                }
                else
                {
                    uiAnimationEnded = true;
                }
            });

            removeSequence.Play();

            // Particles and sound wait until the tween has actually begun.
            yield return removeSequence.WaitForStart();

            PlayRemoveChallengeParticles(challengeSnapshot.difficulty, _challengeToRemove.transform.position);

            SoundManager.Instance.Play2DSound(removeChallengeSound);

            yield return removeSequence.WaitForCompletion();

            // Waits for the HUD bar callback as well as the tween, because the bar's animation can
            // outlast the tween.
            yield return new WaitWhile(() =>
            {
                return !uiAnimationEnded;
            });

            // The challenge object is reset before control returns to the idle state, which then
            // advances to the next setup step.
            _challengeToRemove.Reset();

            ChangeState(myOwner.idleState);
        }

        /// <summary>
        /// Chooses the particle prefab by difficulty, spawns it at the challenge, and schedules the
        /// instance to be destroyed after its lifetime.
        /// </summary>
        private void PlayRemoveChallengeParticles(MatchDifficulties _difficulty, Vector3 _position)
        {
            GameObject particlesPrefab = null;

            switch (_difficulty)
            {
                case MatchDifficulties.NORMAL:
                    particlesPrefab = removeNormalChallengeParticles;
                    break;
                case MatchDifficulties.HARD:
                    particlesPrefab = removeHardChallengeParticles;
                    break;
                case MatchDifficulties.EPIC:
                    particlesPrefab = removeEpicChallengeParticles;
                    break;
            }

            var particles = Instantiate(particlesPrefab, _position, Quaternion.identity);

            // The instance lives for the particle system's constant start lifetime.
            float duration = particles.GetComponent<ParticleSystem>().main.startLifetime.constant;

            Destroy(particles, duration);
        }

        /// <summary>
        /// Builds, without playing, a sequence that scales the challenge to zero over half a second
        /// with an InBack ease; the caller adds callbacks to it and plays it.
        /// </summary>
        public Sequence RemoveChallengeFromMapSequence(RandomMapMission _challengeToRemove)
        {
            Sequence sequence = DOTween.Sequence();

            float removeDuration = 0.5f;
            var scaleTween = _challengeToRemove.transform.DOScale(Vector3.zero, removeDuration).SetEase(Ease.InBack);

            sequence.Append(scaleTween);

            return sequence;
        }
    }
}
