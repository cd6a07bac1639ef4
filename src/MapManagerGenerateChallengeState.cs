/*
 * An FSM state of MapManager that handles challenges of one difficulty, chosen by which of the
 * owner's three state fields holds it. Init rebuilds buttons for the saved snapshots of that
 * difficulty. It removes a snapshot whose point is gone or taken, or whose end date has passed
 * unless it is the pending challenge. Enter works out how many new challenges to make and puts
 * each on a random free point of the unlocked paths. It saves them into campaign progress and
 * reveals their buttons one by one with a camera move before switching to the owner's idle state;
 * with nothing new it goes idle at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// One of the map's entry stages, one per difficulty: puts back the saved challenges of its
/// difficulty (dropping the outdated ones) and creates new ones on free challenge points.
/// Normal challenges refill every few hours up to a count that grows with the epic challenges
/// won; a hard challenge needs enough normal wins, an epic one enough hard wins (spent on it), and
/// both expire after a while.
/// </summary>
[Serializable]
public class MapManagerGenerateChallengeState : FSM.FSMState
{
    /// <summary>
    /// Collections searched by level to pick the match a new challenge is made from.
    /// </summary>
    public RandomMatchesCollection[] randomMatchesCollections;
    public GameObject appearParticles;
    public AudioClip appearSound;
    public float appearDuration = 0.5f;

    private MapManager myOwner;
    private MatchDifficulties difficulty;
    private Coroutine appearCoroutine;
    /// <summary>
    /// Buttons made by the current Enter, kept hidden until AppearNewChallenges shows them.
    /// </summary>
    private List<RandomMissionButton> newButtons = new List<RandomMissionButton>();

    /// <summary>
    /// Every button created by Init and Enter; nothing here removes entries.
    /// </summary>
    public List<RandomMissionButton> ChallengesButtonsCreated { get; private set; }

    public override void Init()
    {
        base.Init();
        // The owner must be a MapManager; otherwise myOwner is null and the difficulty lookup
        // below throws.
        this.myOwner = this.owner as MapManager;
        // Each of the map's three challenge stages generates the difficulty it is named after.
        this.difficulty = this == this.myOwner.generateEpicChallenges ? MatchDifficulties.EPIC :
                          this == this.myOwner.generateHardChallenges ? MatchDifficulties.HARD : MatchDifficulties.NORMAL;
        this.ChallengesButtonsCreated = new List<RandomMissionButton>();
        if (this.appearParticles != null)
        {
            ParticleSystemManager.Instance.CacheParticleSystem(this.appearParticles, false);
        }

        GameProgress.CampaignProgress campaign = GetCampaignProgress();
        DateTime now = TimeManager.Instance.GetServerTime();
        // Kept snapshots are numbered 0, 1, 2 with no gaps, because removed ones take no number.
        int index = 0;
        foreach (RandomMatchSnapshot snapshot in campaign.randomMatches.FindAll(x => x.difficulty == this.difficulty))
        {
            // The pending challenge is kept even when its end date has passed.
            bool pending = snapshot.id == GameFSM.gameData.progress.GetIdOfPendingChallenge();
            RandomMapMission point = this.myOwner.SearchChallenge(snapshot.pathTransformId, snapshot.cityTransformId);
            DateTime? end = snapshot.GetEndDate();
            // A snapshot without an end date never expires here, and GenerateChallenge gives none
            // to normal challenges. Example: with an end of 10:00 and a server time of 10:00, end
            // <= now holds and the snapshot is removed.
            if (point == null || !point.ItsFree() || (!pending && end.HasValue && end.Value <= now))
            {
                campaign.RemoveRandomMatch(snapshot.id);
                continue;
            }
            point.SetRandomMatchSnapshot(snapshot, index++);
            this.CreateButton(point);
        }
    }

    public override void Enter(Hashtable _parameters)
    {
        base.Enter(_parameters);

        // For hard and epic the lower-difficulty wins are spent in this call, before any challenge
        // is generated.
        int count = this.difficulty == MatchDifficulties.NORMAL ? this.CheckCreationConditionsForNormalChallenges() : this.CheckCreationConditionsForHardAndEpicChallenges(this.difficulty, true);

        this.newButtons.Clear();
        GameProgress.CampaignProgress campaign = GetCampaignProgress();
        List<RandomMapMission> freePoints = this.GetFreePoints();
        // New snapshots continue the numbering after those already saved for this difficulty.
        int index = campaign.GetRandomMatchsCount(this.difficulty);
        for (int i = 0; i < count && freePoints.Count > 0; i++)
        {
            // Each drawn point is taken out of the list, so a point gets at most one new
            // challenge, and the loop stops when none are left.
            RandomMapMission point = freePoints[UnityEngine.Random.Range(0, freePoints.Count)];
            freePoints.Remove(point);
            RandomMatchSnapshot snapshot = this.GenerateChallenge(point);
            // A point whose path yields no match is skipped, but its turn still counts toward
            // count.
            if (snapshot == null)
            {
                continue;
            }
            campaign.AddRandomMatch(snapshot);
            point.SetRandomMatchSnapshot(snapshot, index++);
            RandomMissionButton button = this.CreateButton(point);
            // Hidden until the reveal coroutine plays its appear animation.
            button.gameObject.SetActive(false);
            this.newButtons.Add(button);
        }
        // The refill time is reset whenever a normal refill was due, even if fewer than count
        // challenges were placed.
        if (this.difficulty == MatchDifficulties.NORMAL && count > 0)
        {
            campaign.lastRandomMatchesGeneration = TimeManager.Instance.GetServerTime();
        }

        if (this.newButtons.Count > 0)
        {
            // Runs on the owner; the handle is kept so Exit can stop the coroutine.
            this.appearCoroutine = this.myOwner.StartCoroutine(this.AppearNewChallenges());
        }
        else
        {
            this.ChangeState(this.myOwner.idleState);
        }
    }

    public override void Exit(FSM.FSMState _nextState)
    {
        base.Exit(_nextState);
        if (this.appearCoroutine != null)
        {
            // Leaving early stops the reveal, and buttons not yet shown stay inactive.
            this.myOwner.StopCoroutine(this.appearCoroutine);
            this.appearCoroutine = null;
        }
    }

    /// <summary>
    /// How many normal challenges would be created now: none until the refill hours have passed
    /// since the last refill, then up to the count for the epic challenges won.
    /// </summary>
    public int CheckCreationConditionsForNormalChallenges()
    {
        GameProgress.CampaignProgress campaign = GetCampaignProgress();
        double hours = (TimeManager.Instance.GetServerTime() - campaign.lastRandomMatchesGeneration).TotalHours;
        if (hours < this.myOwner.hoursToGenerateRandomMissions || this.myOwner.randomMissionCount.Length == 0)
        {
            return 0;
        }
        int epicWon = GameFSM.gameData.progress.GetChallengesWon(MatchDifficulties.EPIC);
        // The number of epic wins indexes the count table and is clamped to its last entry.
        // Example: with a table {3,4,5} and 7 epic wins the target is 5; with 2 normal challenges
        // already on the map, 3 are missing.
        int target = this.myOwner.randomMissionCount[Mathf.Clamp(epicWon, 0, this.myOwner.randomMissionCount.Length - 1)];
        int missing = target - campaign.GetRandomMatchsCount(MatchDifficulties.NORMAL);
        // Never negative, and never more than the number of free points.
        return Mathf.Clamp(missing, 0, this.GetFreePoints().Count);
    }

    /// <summary>
    /// One hard (or epic) challenge when none is on the map and enough normal (or hard) ones were
    /// won; with _consumeWins those wins are spent on it.
    /// </summary>
    public int CheckCreationConditionsForHardAndEpicChallenges(MatchDifficulties _difficulty, bool _consumeWins)
    {
        // Epic needs hard wins; hard, and any other difficulty passed in, needs normal wins.
        MatchDifficulties lower = _difficulty == MatchDifficulties.EPIC ? MatchDifficulties.HARD : MatchDifficulties.NORMAL;
        int required = _difficulty == MatchDifficulties.EPIC ? this.myOwner.hardChallengesToUnlockEpic : this.myOwner.normalChallengesToUnlockHard;
        GameProgress progress = GameFSM.gameData.progress;
        // Only one challenge of a higher difficulty can be on the map: an existing one blocks
        // another.
        if (progress.GetChallengesWon(lower) < required || GetCampaignProgress().GetRandomMatchsCount(_difficulty) > 0 || this.GetFreePoints().Count == 0)
        {
            return 0;
        }
        if (_consumeWins)
        {
            progress.ConsumeChallengesWon(lower, required);
            // Updates the HUD counter of the lower difficulty with the wins left after spending.
            ChallengeProgressUI counter = lower == MatchDifficulties.NORMAL ? MapHud.Instance.progressOfNormalCombats : MapHud.Instance.progressOfHardCombats;
            counter.Initialize(required, progress.GetChallengesWon(lower));
        }
        return 1;
    }

    /// <summary>
    /// Pops a new map button in, with particles and sound.
    /// </summary>
    public void AppearAnimation(GameObject _button)
    {
        _button.SetActive(true);
        Vector3 scale = _button.transform.localScale;
        _button.transform.localScale = Vector3.zero;
        // Grows from zero back to the button's own scale with an overshooting ease.
        _button.transform.DOScale(scale, this.appearDuration).SetEase(Ease.OutBack);
        if (this.appearParticles != null)
        {
            ParticleSystemManager.Instance.Play(this.appearParticles, _button.transform.position);
        }
        SoundManager.Instance.Play2DSound(this.appearSound);
    }

    private IEnumerator AppearNewChallenges()
    {
        foreach (RandomMissionButton button in this.newButtons)
        {
            // The camera moves to each new button, which pops in half a second later, and the next
            // button waits for that pop to finish. Example: 3 buttons with appearDuration 0.5 take
            // about 3 seconds.
            CameraBehaviour.Instance.GoTo(button.transform.position, 0.2f, true, 0.5f);
            yield return new WaitForSeconds(0.5f);
            this.AppearAnimation(button.gameObject);
            yield return new WaitForSeconds(this.appearDuration);
        }
        // Cleared first, so a call to Exit during the state change finds no handle to stop.
        this.appearCoroutine = null;
        this.ChangeState(this.myOwner.idleState);
    }

    /// <summary>
    /// A challenge of this difficulty for the point, drawn from the collection of the arena of the
    /// point's path (the scene of its first campaign mission).
    /// </summary>
    private RandomMatchSnapshot GenerateChallenge(RandomMapMission _point)
    {
        MissionPath path = _point.GetComponentInParent<MissionPath>();
        // The scene of the path's first campaign mission serves as the level; it is null when
        // there is no path or mission.
        string level = path != null && path.campaignMissions.Length > 0 && path.campaignMissions[0].mission != null ? path.campaignMissions[0].mission.scene : null;
        string scene;
        // scene receives a scene from the search, which is applied below only when it is not
        // empty.
        RandomMatchesCollection collection = RandomMatchesCollection.SearchRandomMatchesForLevel(level, this.randomMatchesCollections, out scene);
        if (collection == null || collection.randomMatches == null || collection.randomMatches.Length == 0)
        {
            return null;
        }
        ChallengeMatch match = collection.randomMatches[UnityEngine.Random.Range(0, collection.randomMatches.Length)];

        MatchSnapshot generated = MatchsFactory.Instance.GenerateMatchSnapshot(match, this.difficulty, false);
        // A JSON round trip copies the generated MatchSnapshot into a RandomMatchSnapshot,
        // carrying over the fields the two types share.
        RandomMatchSnapshot snapshot = JsonConvert.DeserializeObject<RandomMatchSnapshot>(JsonConvert.SerializeObject(generated));
        // A new unique id each time; it is the id compared with the pending challenge and used for
        // removal.
        snapshot.id = Guid.NewGuid().ToString();
        snapshot.type = MatchTypes.CHALLENGE;
        // Init later uses the path name and the point name to find this point again through
        // SearchChallenge.
        snapshot.pathTransformId = _point.GetPathname();
        snapshot.cityTransformId = _point.name;
        if (!string.IsNullOrEmpty(scene))
        {
            snapshot.scene = scene;
        }

        // Only hard and epic challenges get an end date; normal gets 0 and never expires. Example:
        // 3600 seconds stores, as ticks, a time one hour after the current server time.
        int secondsToOutdate = this.difficulty == MatchDifficulties.HARD ? this.myOwner.secondsToOutdateHardChallenges :
                               this.difficulty == MatchDifficulties.EPIC ? this.myOwner.secondsToOutdateEpicChallenges : 0;
        if (secondsToOutdate > 0)
        {
            snapshot.endDateTicks = TimeManager.Instance.GetServerTime().AddSeconds(secondsToOutdate).Ticks;
        }
        return snapshot;
    }

    private RandomMissionButton CreateButton(RandomMapMission _point)
    {
        // The button is made a child of the point at its origin, so it follows the point.
        RandomMissionButton button = GameObject.Instantiate(this.myOwner.randomMissionsPrefab) as RandomMissionButton;
        button.transform.SetParent(_point.transform, false);
        button.transform.localPosition = Vector3.zero;
        button.missionType = MatchTypes.CHALLENGE;
        button.Setup(_point);
        this.ChallengesButtonsCreated.Add(button);
        return button;
    }

    private List<RandomMapMission> GetFreePoints()
    {
        List<RandomMapMission> points = new List<RandomMapMission>();
        foreach (MissionPath path in this.myOwner.paths)
        {
            if (!path.isUnlocked)
            {
                // Breaks rather than skips: no path after the first locked one is searched, so the
                // order of paths matters.
                break;
            }
            foreach (RandomMapMission point in path.randomMissions)
            {
                if (point != null && point.ItsFree())
                {
                    points.Add(point);
                }
            }
        }
        return points;
    }

    private static GameProgress.CampaignProgress GetCampaignProgress()
    {
        // Creates and stores an empty campaign progress when there is none, so callers always get
        // an object.
        GameProgress.CampaignProgress campaign = GameFSM.gameData.progress.GetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID);
        if (campaign == null)
        {
            campaign = new GameProgress.CampaignProgress();
            GameFSM.gameData.SetCampaignProgress(MapManager.DEFAULT_CAMPAIGN_ID, campaign);
        }
        return campaign;
    }
}
