/*
 * Mission window for a random map mission. It completes a snapshot already stored on the mission
 * instead of building one per difficulty, then shows the localized name with a one-based mission
 * number, the total power, and the snapshot's own difficulty icon and label.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomMissionWindow : MissionInfoWindow
{
    public const string DIFFICULTY_KEY_PREFIX = "DIFFICULTY_";

    public Text power = null;
    public Text difficulty = null;
    public GameObject[] difficultyIcons = null;

    public override bool Setup(MapMission _mission)
    {
        bool available = base.Setup(_mission);

        // The cast yields null for any other mission type. MissionIndex 0 is shown as number 1.
        RandomMapMission randomMission = selectedMission as RandomMapMission;
        string missionName = string.Format("{0} {1}", RebornLocalization.Get(MatchSnapshot.missionNameKey), randomMission.MissionIndex + 1);
        levelNameTxt.text = missionName;
        levelNameTxt.ArabicFix();
        power.text = MatchSnapshot.totalPower.ToString();

        ShowDifficulty(MatchSnapshot.difficulty);

        return available;
    }

    public void ShowDifficulty(MatchDifficulties _difficulty)
    {
        for (int i = 0; i < difficultyIcons.Length; i++)
        {
            difficultyIcons[i].gameObject.SetActive(false);
        }

        // Icons are indexed by the enum's integer value, so the array must follow the enum order.
        difficultyIcons[(int)_difficulty].gameObject.SetActive(true);

        difficulty.text = RebornLocalization.Get(DIFFICULTY_KEY_PREFIX + _difficulty.ToString());
        difficulty.ArabicFix();
    }

    protected override MatchSnapshot GenerateMatchSnapshot(MatchDifficulties _difficulty)
    {
        // Ignores _difficulty and completes the mission's stored snapshot with its combat mode.
        RandomMapMission randomMission = selectedMission as RandomMapMission;

        ChallengeMatch baseMatch = randomMission.RandomMatchSnapshot.LoadBaseMatch<ChallengeMatch>();
        MatchSnapshot snapshot = randomMission.RandomMatchSnapshot;
        MatchsFactory.Instance.CompleteSnapshotWithCombatMode(baseMatch, ref snapshot);
        return snapshot;
    }
}
