// The start: what the WorldMap scene holds beyond the generic scene table: the map's routes ("Path N" objects with their
// campaign mission points, challenge and event spawn points, chest spawn points, mission chests, caravan anchor and
// clouds), the MapManager's numbers and prefabs, the challenge collections, and the HUD windows' lists (stars, flags,
// difficulty buttons) a window prefab holds; the event managers' configurator assets; in the City, the season merchant's
// chest slots and the multiplayer events badge.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class MapScene
    {
        /// <summary>The routes: caravan distance needed, campaign missions (Resources paths), challenge points, event
        /// points, chest spawn points, mission chests. The first route's last mission is a boss fight (BOSS_MISSION).</summary>
        public const int PATHS = 3;
        public const int MISSIONS_PER_PATH = 2;
        public const int CHALLENGE_POINTS_PER_PATH = 2;
        public const int EVENT_POINTS_PER_PATH = 1;
        public const int CHEST_POINTS_PER_PATH = 2;
        public const string MISSIONS_FOLDER = "Matches/CampaignMatches/Map/";
        public const string CHALLENGES = "Matches/Challenges/AllLevelsChallenges";
        public const string BOSS_MISSION = "Path0Mission1";
        public const string BOSS_DIALOG_KEY = "BOSS_PATH0_DIALOG";

        public static void Register()
        {
            Scenes.values["MapManager"] = new Dictionary<string, Func<object>>
            {
                { "hoursToGenerateRandomMissions", () => 3 },
                { "normalChallengesToUnlockHard", () => 3 },
                { "hardChallengesToUnlockEpic", () => 2 },
                { "secondsToOutdateHardChallenges", () => 24 * 3600 },
                { "secondsToOutdateEpicChallenges", () => 12 * 3600 },
                { "randomMissionCount", () => new[] { 2, 3 } },
                { "randomMissionsPrefab", RandomMissionButton },
                { "generateAndUnlockPathsState.caravan", () => Scenes.Prefab("Caravan", "Caravan") },
                { "generateAndUnlockPathsState.campaignMissionPrefab", () => Scenes.Prefab("CampaignMissionButton", "CampaignMissionButton") },
                { "generateAndUnlockPathsState.chestPrefab", () => Scenes.Prefab("MapChest", "ChestController") },
                { "generateAndUnlockPathsState.missionChestPrefab", () => Scenes.Prefab("MissionChest", "ChestController") },
                { "generateAndUnlockPathsState.hoursToRespawnChests", () => 8 },
                { "generateAndUnlockPathsState.chestCount", () => new[] { 1, 2, 3 } },
                { "consumeLastChallengeState.removeNormalChallengeParticles", () => Scenes.Prefab("RemoveNormalChallengeParticles", "ParticleSystem") },
                { "consumeLastChallengeState.removeHardChallengeParticles", () => Scenes.Prefab("RemoveHardChallengeParticles", "ParticleSystem") },
                { "consumeLastChallengeState.removeEpicChallengeParticles", () => Scenes.Prefab("RemoveEpicChallengeParticles", "ParticleSystem") },
                { "generateNormalChallenges.randomMatchesCollections", Collections },
                { "generateHardChallenges.randomMatchesCollections", Collections },
                { "generateEpicChallenges.randomMatchesCollections", Collections },
            };
            // The boss's speech bubble (a BossDialog prefab holding its text container).
            Scenes.values["MapHud"] = new Dictionary<string, Func<object>>
            {
                { "bossMapDialogPrefab", () => Scenes.Prefab("BossMapDialog", "BossDialog", "CombatDialogContainer") },
            };
            // The single-player events are configured with the stage cost of the game's configurator asset.
            Scenes.values["SinglePlayerEventsManager"] = new Dictionary<string, Func<object>>
            {
                { "singlePlayerEventConfigurator", () => Resources.Load<SinglePlayerEventConfigurator>("Events/SinglePlayerEventConfigurator") },
            };
            // The season events are turned into single-player events by the game's season configurator asset.
            Scenes.values["SeasonEventsManager"] = new Dictionary<string, Func<object>>
            {
                { "defaultSeasonEventConfigurator", () => Resources.Load<SeasonEventConfigurator>("Events/SeasonEventConfigurator") },
            };
            Scenes.afterBuild["WorldMap"] = Build;
            Scenes.afterBuild["EventsCalendar"] = FillCalendar;
            // The table keeps its after-build actions across starts: the City's is extended once.
            if (s_cityExtended)
            {
                return;
            }
            s_cityExtended = true;
            Action city;
            Scenes.afterBuild.TryGetValue("City", out city);
            Scenes.afterBuild["City"] = () =>
            {
                if (city != null)
                {
                    city();
                }
                FillSeasonMerchant();
                AddMultiplayerEventsBadge();
            };
        }

        private static bool s_cityExtended;

        /// <summary>The challenge button prefab with its labels (name, power, time left).</summary>
        private static object RandomMissionButton()
        {
            RandomMissionButton button = Scenes.Prefab("RandomMissionButton", "RandomMissionButton").GetComponent<RandomMissionButton>();
            button.missionName = button.missionName ?? PrefabChild<EasyFontTextMesh>(button.gameObject, "missionName");
            button.power = button.power ?? PrefabChild<EasyFontTextMesh>(button.gameObject, "power");
            button.timeLeftLabel = button.timeLeftLabel ?? PrefabChild<EasyFontTextMesh>(button.gameObject, "timeLeftLabel");
            return button;
        }

        private static object Collections()
        {
            return new[] { Resources.Load<RandomMatchesCollection>(CHALLENGES) };
        }

        /// <summary>The routes under a "Paths" root, given to the MapManager; then the HUD windows' lists.</summary>
        private static void Build()
        {
            MapManager manager = UnityEngine.Object.FindObjectOfType<MapManager>();
            // The camera looks down on the first route from the south, as over the city (a drag moves it over the floor).
            Camera.main.transform.position = new Vector3(0f, 16f, -16f);
            Camera.main.transform.LookAt(Vector3.zero);
            GameObject root = new GameObject("Paths");
            List<MissionPath> paths = new List<MissionPath>();
            for (int p = 0; p < PATHS; p++)
            {
                paths.Add(BuildPath(root.transform, p));
            }
            manager.paths = paths.ToArray();
            MapHud hud = UnityEngine.Object.FindObjectOfType<MapHud>();
            FillCampaignWindow((CampaignMissionWindow)hud.campaignMissionWindow);
            hud.randomMissionWindow = FillRandomWindow();
            foreach (Component window in new Component[] { hud.campaignMissionWindow, hud.randomMissionWindow, hud.singlePlayerEventWindow, hud.stageInfoWindow })
            {
                foreach (FENLAREXMultiResourceButton button in window.GetComponentsInChildren<FENLAREXMultiResourceButton>(true))
                {
                    FillCostButton(button);
                }
            }
            FillCountersModule(hud.campaignMissionWindow.countersModule);
            FillCountersModule(hud.randomMissionWindow.countersModule);
        }

        /// <summary>The class counters' template and ALL counter sit in the module's counters group (clones go beside them).</summary>
        public static void FillCountersModule(CounterCombatWindowModule _module)
        {
            Transform group = _module.gladiatorsCountersGameObject.transform;
            _module.referenceFighterCounter.transform.SetParent(group, false);
            _module.fighterCounterForAll.transform.SetParent(group, false);
        }

        /// <summary>The calendar's lists: the months, and the years last, this and next; its buttons, as the scene's inspector
        /// binds them: the logins and the date change.</summary>
        private static void FillCalendar()
        {
            EventsCalendar calendar = UnityEngine.Object.FindObjectOfType<EventsCalendar>();
            int year = DateTime.UtcNow.Year;
            calendar.YearDropDown.AddOptions(new List<string> { (year - 1).ToString(), year.ToString(), (year + 1).ToString() });
            calendar.MonthDropDown.AddOptions(Enumerable.Range(1, 12).Select(m => m.ToString()).ToList());
            calendar.transform.Find("LoginPreviewButton").GetComponent<Button>().onClick.AddListener(calendar.LoginPreview);
            calendar.transform.Find("LoginLiveButton").GetComponent<Button>().onClick.AddListener(calendar.LoginLive);
            calendar.ChangeDateButton.onClick.AddListener(calendar.ChangeMonth);
        }

        /// <summary>The City HUD's badge counting the multiplayer events whose defence is missing or outdated.</summary>
        private static void AddMultiplayerEventsBadge()
        {
            CityHud hud = UnityEngine.Object.FindObjectOfType<CityHud>();
            if (hud == null)
            {
                return;
            }
            GameObject badge = Child(hud.gameObject, "MultiplayerEventsBadge", Vector3.zero);
            Placeholders.Fill(badge.AddComponent<MultiplayerEventsNotificationBadge>());
        }

        /// <summary>The season merchant window (a City HUD prefab) sells two chests: the regular and the special one.</summary>
        private static void FillSeasonMerchant()
        {
            CityHud hud = UnityEngine.Object.FindObjectOfType<CityHud>();
            SeasonEventMerchantWindow window = hud != null ? hud.seasonEventMerchantWindow : null;
            if (window == null || (window.chests != null && window.chests.Length > 0))
            {
                return;
            }
            window.chests = new[] { SeasonEventMerchantWindowChest.ChestType.REGULAR, SeasonEventMerchantWindowChest.ChestType.SPECIAL }.Select(t =>
            {
                SeasonEventMerchantWindowChest chest = PrefabChild<SeasonEventMerchantWindowChest>(window.gameObject, "Chest " + t);
                chest.type = t;
                FillCostButton(chest.openButton);
                return chest;
            }).ToArray();
        }

        /// <summary>A cost button's cost slots (an icon-and-amount pair per resource, under a background image) and its
        /// time label inside a group of its own (the button shows or hides that group).</summary>
        public static void FillCostButton(FENLAREXMultiResourceButton _button)
        {
            if (_button.time != null && _button.time.transform.parent == _button.transform)
            {
                _button.time.transform.SetParent(PrefabChild<Transform>(_button.gameObject, "Time").transform, false);
            }
            FENLAREXResourceIconPair[] pairs = _button.resourceIconPairs;
            if (pairs != null && pairs.Length > 0 && pairs[0] != null && pairs[0].transform.parent != null
                && pairs[0].transform.parent.GetComponent<Image>() != null)
            {
                return;
            }
            Image costs = PrefabChild<Image>(_button.gameObject, "Costs");
            _button.resourceIconPairs = Enumerable.Range(0, 3).Select(i => PrefabChild<FENLAREXResourceIconPair>(costs.gameObject, "Cost " + i)).ToArray();
        }

        private static MissionPath BuildPath(Transform _root, int _index)
        {
            GameObject go = new GameObject("Path " + _index);
            go.transform.SetParent(_root, false);
            go.transform.position = new Vector3(_index * 20f, 0f, 0f);
            MissionPath path = go.AddComponent<MissionPath>();
            path.availableAtCaravanDistance = _index;
            path.campaignMissions = Enumerable.Range(0, MISSIONS_PER_PATH).Select(m =>
            {
                CampaignMapMission mission = Child(go, "Mission " + m, new Vector3(m * 5f, 0f, 0f)).AddComponent<CampaignMapMission>();
                mission.mission = Resources.Load<CampaignMatch>(MISSIONS_FOLDER + "Path" + _index + "Mission" + m);
                if ("Path" + _index + "Mission" + m == BOSS_MISSION)
                {
                    // The boss stands beside its mission's flag and says its line the first time it appears.
                    MapBossInfo boss = mission.gameObject.AddComponent<MapBossInfo>();
                    boss.bossAnchor = Child(mission.gameObject, "BossAnchor", new Vector3(0f, 0f, 2f)).transform;
                    boss.dialogKey = BOSS_DIALOG_KEY;
                }
                return mission;
            }).ToArray();
            path.randomMissions = Enumerable.Range(0, CHALLENGE_POINTS_PER_PATH)
                .Select(c => Child(go, "Challenge " + c, new Vector3(c * 5f, 0f, 5f)).AddComponent<RandomMapMission>()).ToArray();
            path.singlePlayerEvents = Enumerable.Range(0, EVENT_POINTS_PER_PATH)
                .Select(e => Child(go, "Event " + e, new Vector3(e * 5f, 0f, -5f)).AddComponent<RandomMapMission>()).ToArray();
            // Chest spawn points sit three levels below their path (the game reads the path id from there).
            GameObject spawns = Child(Child(go, "Chests", Vector3.zero), "Spawns", Vector3.zero);
            path.chestSpawnPoints = Enumerable.Range(0, CHEST_POINTS_PER_PATH)
                .Select(c => Child(spawns, "Chest " + c, new Vector3(c * 5f, 0f, 10f)).transform).ToArray();
            MissionChestInMap missionChest = Child(go, "MissionChest 0", new Vector3(0f, 0f, -10f)).AddComponent<MissionChestInMap>();
            missionChest.reward = new ChestReward.ChestRewardInfo();
            path.missionChests = new[] { missionChest };
            path.caravanTransform = Child(go, "Caravan", new Vector3(12f, 0f, 0f)).transform;
            path.cloudsParent = Child(go, "Clouds", Vector3.zero);
            return path;
        }

        private static GameObject Child(GameObject _parent, string _name, Vector3 _localPosition)
        {
            GameObject go = new GameObject(_name);
            go.transform.SetParent(_parent.transform, false);
            go.transform.localPosition = _localPosition;
            return go;
        }

        /// <summary>A window prefab's child carrying a component.</summary>
        private static T PrefabChild<T>(GameObject _parent, string _name) where T : Component
        {
            GameObject go = EngineLoop.CreatePrefab(_name);
            go.transform.SetParent(_parent.transform, false);
            T component = go.GetComponent<T>() ?? go.AddComponent<T>();
            Placeholders.FillPrefab(go);
            return component;
        }

        private static void FillMissionWindow(MissionInfoWindow _window)
        {
            _window.stars = Enumerable.Range(0, 3).Select(i => PrefabChild<Image>(_window.gameObject, "Star " + i)).ToArray();
            _window.flags = Enumerable.Range(0, 3).Select(i => new Sprite { name = "Flag " + i }).ToArray();
        }

        /// <summary>The campaign window's stars, flags and one difficulty button per difficulty (each with two dots,
        /// each dot holding its unplayed and played look).</summary>
        private static void FillCampaignWindow(CampaignMissionWindow _window)
        {
            FillMissionWindow(_window);
            MatchDifficulties[] difficulties = { MatchDifficulties.NORMAL, MatchDifficulties.HARD, MatchDifficulties.EPIC };
            _window.difficultyButtons = difficulties.Select(d =>
            {
                MissionWindowDifficulty button = PrefabChild<MissionWindowDifficulty>(_window.gameObject, "Difficulty " + d);
                button.difficulty = d;
                button.dots = Enumerable.Range(0, 2).Select(i =>
                {
                    GameObject dot = PrefabChild<Transform>(button.gameObject, "Dot " + i).gameObject;
                    PrefabChild<Transform>(dot, "Unplayed");
                    PrefabChild<Transform>(dot, "Played");
                    return dot;
                }).ToArray();
                return button;
            }).ToArray();
        }

        /// <summary>The challenge window (a RandomMissionWindow prefab) with a difficulty icon per difficulty.</summary>
        private static RandomMissionWindow FillRandomWindow()
        {
            RandomMissionWindow window = (RandomMissionWindow)Scenes.Prefab("RandomMissionWindow", "RandomMissionWindow").GetComponent<RandomMissionWindow>();
            FillMissionWindow(window);
            window.difficultyIcons = Enumerable.Range(0, 3).Select(i => PrefabChild<Transform>(window.gameObject, "DifficultyIcon " + i).gameObject).ToArray();
            return window;
        }
    }
}
