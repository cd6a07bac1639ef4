// The start: what a combat needs from the scenes beyond the generic scene table: the values the battle scene's
// managers hold (armour curve, the skills AI's evaluators) and the fighter classes the FighterManager prefab holds
// (stats templates made from the stat assets in Resources/FighterStats, the fighter prefabs by name, names, curves).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class BattleScene
    {
        /// <summary>The fighter prefabs every class uses (Resources/Fighters/Visual|Combat|City).</summary>
        public const string VISUAL_PREFAB = "Gladiator";
        public const string COMBAT_PREFAB = "GladiatorCombat";
        public const string CITY_PREFAB = "GladiatorCity";

        /// <summary>The weapon each class carries when its data holds none (by FighterTypes; Resources/Weapons).</summary>
        private static readonly string[] DEFAULT_WEAPONS = { "Weapons/OneHand/Gladius", "Weapons/Dual/Sica", "Weapons/Spear/Hasta", "Weapons/TwoHands/Falx" };

        /// <summary>Adds the battle's and the fighter classes' values to the scene table's values (entries already there win).</summary>
        public static void Register()
        {
            foreach (string battle in Scenes.BATTLE_SCENES)
            {
                Action built;
                Scenes.afterBuild.TryGetValue(battle, out built);
                Scenes.afterBuild[battle] = () =>
                {
                    if (built != null)
                    {
                        built();
                    }
                    SetUpHud();
                    SetUpArena();
                };
            }
            Add("CombatManager", new Dictionary<string, Func<object>>
            {
                { "damageArmorRelation", () => AnimationCurve.Linear(0f, 1f, 100f, 0.2f) },
                { "healthStat", () => Resources.Load<FighterStatSO>(FighterStatSO.RESOURCES_FOLDER + "HEALTH") },
                { "moduleTypesAndPrefabs", () => new[] { new CombatManager.ModuleTypeAndPrefab { type = MatchTypes.MULTIPLAYER,
                    modulePrefab = Scenes.Prefab("MultiplayerCombatModule", "MultiplayerCombatModule").GetComponent<CombatModule>() } } },
                { "defaultModule", () => Scenes.Prefab("CombatModule", "CombatModule") },
            });
            Add("SkillsAIDirector", new Dictionary<string, Func<object>>
            {
                { "attackerEvaluator", () => Evaluator("AttackerEvaluator") },
                { "defenderEvaluator", () => Evaluator("DefenderEvaluator") },
            });
            Add("FighterManager", new Dictionary<string, Func<object>>
            {
                { "gladiatorTypesArray", () => Classes() },
                { "statsForAI", () => Stats() },
                { "modifiersByRarity", () => new FighterManager.StatsModifiersByRarity[0] },
                { "commonUnlocksTable", () => UnlocksTable() },
                { "unlocksTables", () => Enumerable.Range(0, FighterManager.MAX_RANKS_WITH_OFFSET + 1).Select(i => UnlocksTable()).ToArray() },
                { "maleNames", () => new[] { "Marcus", "Brutus", "Cassius", "Titus" } },
                { "femaleNames", () => new[] { "Livia", "Aurelia", "Julia" } },
                { "randomSurnames", () => new[] { "the Bold", "Ironhand", "of Capua" } },
                { "saveRollChancesByPowerDifference", () => AnimationCurve.Linear(-100f, 0.1f, 100f, 0.9f) },
            });
        }

        /// <summary>After a battle scene is built: the HUD canvas renders through its own camera (widgets over the fighters
        /// map the main camera's view onto it).</summary>
        private static void SetUpHud()
        {
            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.CompareTag("HudCamera") && c.worldCamera == null))
            {
                GameObject camera = new GameObject("HudCamera");
                camera.transform.SetParent(canvas.transform, false);
                canvas.worldCamera = camera.AddComponent<Camera>();
            }
            // The placement states show and hide the class counters' row (the counter's parent): it is a panel of its
            // own, not the HUD's root.
            foreach (NewCombatHud hud in UnityEngine.Object.FindObjectsOfType<NewCombatHud>())
            {
                // The explore mode's pay button shows the match's cost.
                MapScene.FillCostButton(hud.exploringState.toCombatButtonWithCosts);
                foreach (NewCombatHud.BasePlaceFightersState state in new NewCombatHud.BasePlaceFightersState[] { hud.placeFightersState, hud.multiplayerEventConfigState, hud.multiplayerState })
                {
                    if (state != null && state.referenceFighterCounter != null && state.referenceFighterCounter.transform.parent == hud.transform)
                    {
                        GameObject row = new GameObject("FighterCountersRow");
                        row.transform.SetParent(hud.transform, false);
                        state.referenceFighterCounter.transform.SetParent(row.transform, false);
                    }
                }
            }
        }

        /// <summary>After a battle scene is built: the camera looks down on the arena from the players' side, and the floor
        /// under the grid takes the taps the grid turns into cells (FENLAREXGrid.clickLayer) and the skill drops.</summary>
        private static void SetUpArena()
        {
            Camera.main.transform.position = new Vector3(0f, 14f, -10f);
            Camera.main.transform.LookAt(Vector3.zero);
            GameObject floor = new GameObject("Floor", typeof(BoxCollider));
            floor.layer = LayerMask.NameToLayer("Floor");
            floor.GetComponent<BoxCollider>().size = new Vector3(60f, 0.1f, 60f);
            foreach (FENLAREXGrid grid in UnityEngine.Object.FindObjectsOfType<FENLAREXGrid>())
            {
                grid.clickLayer = 1 << floor.layer;
            }
            // A dragged skill is aimed by the floor hit under the finger, its drop tested on the fighters' layers
            // (CombatManager moves each side's fighters to its layer).
            CombatManager combat = UnityEngine.Object.FindObjectOfType<CombatManager>();
            // A battle scene names no test skill for developer mode: the fighters keep their own skills.
            combat.testTargetSkillForAllFighters = null;
            foreach (SkillsManager skills in UnityEngine.Object.FindObjectsOfType<SkillsManager>())
            {
                skills.floorMask = 1 << floor.layer;
                skills.playerGladiatorsMask = 1 << LayerMask.NameToLayer(combat.playerLayer);
                skills.enemyGladiatorsMask = 1 << LayerMask.NameToLayer(combat.enemyLayer);
            }
        }

        private static void Add(string _type, Dictionary<string, Func<object>> _fields)
        {
            Dictionary<string, Func<object>> existing;
            if (!Scenes.values.TryGetValue(_type, out existing))
            {
                Scenes.values[_type] = _fields;
                return;
            }
            foreach (KeyValuePair<string, Func<object>> pair in _fields.Where(p => !existing.ContainsKey(p.Key)))
            {
                existing[pair.Key] = pair.Value;
            }
        }

        /// <summary>A child evaluator of the director (the scene holds two, one a side).</summary>
        private static object Evaluator(string _name)
        {
            SkillsAIDirector director = UnityEngine.Object.FindObjectOfType<SkillsAIDirector>();
            GameObject go = new GameObject(_name);
            if (director != null)
            {
                go.transform.SetParent(director.transform, false);
            }
            return go.AddComponent<SkillsAIEvaluator>();
        }

        private static FighterStatSO[] Stats()
        {
            return Resources.LoadAll<FighterStatSO>(FighterStatSO.RESOURCES_FOLDER.TrimEnd('/')).OrderBy(s => (int)s.statType).ToArray();
        }

        private static UnlocksTableSO UnlocksTable()
        {
            UnlocksTableSO table = ScriptableObject.CreateInstance<UnlocksTableSO>();
            table.unlocks = new FighterManager.UnlockInfo[0];
            return table;
        }

        /// <summary>One class per fighter type: its stats template (every stat asset), a character info for each visual of its
        /// unlock groups and the shared city and combat prefabs.</summary>
        private static FighterManager.GladiatorClass[] Classes()
        {
            List<FighterManager.GladiatorClass> classes = new List<FighterManager.GladiatorClass>();
            foreach (FighterTypes type in Enum.GetValues(typeof(FighterTypes)))
            {
                if (type == FighterTypes.ALL)
                {
                    continue;
                }
                GameObject statsPrefab = EngineLoop.CreatePrefab(type + "Stats");
                FighterStatsMonobehaviourWrapper wrapper = statsPrefab.AddComponent<FighterStatsMonobehaviourWrapper>();
                wrapper.fighterStats = new FighterStats
                {
                    baseStats = Stats().Select(s => new FighterStatSO.SerializableFighterStat { stat = s, modiferByClass = 1f }).ToArray(),
                };
                // A character info for each visual of the class's unlock groups.
                FighterManager.CharacterInfo[] infos = Resources.Load<FighterTypeUnlockSO>("Fighters/FighterTypeUnlockTable").unlockContent
                    .Where(c => c.fighterType == type).Select(c => new FighterManager.CharacterInfo
                    {
                        visualPrefab = c.visualPrefab,
                        cityPrefab = CITY_PREFAB,
                        combatPrefab = COMBAT_PREFAB,
                        raritySkinConfigs = new FighterManager.CharacterInfo.RarityVisualConfigs[0],
                    }).ToArray();
                classes.Add(new FighterManager.GladiatorClass
                {
                    gladiatorType = type,
                    catchingType = type == FighterTypes.SWORD_SHIELD ? WeaponCatchingTypes.BOTH_HANDS : WeaponCatchingTypes.RIGHT_ONLY,
                    prefabsCollection = infos,
                    defaultHelmet = string.Empty,
                    defaultLeftWeapon = type == FighterTypes.SWORD_SHIELD ? "Weapons/Shield/Scutum" : string.Empty,
                    defaultRightWeapon = DEFAULT_WEAPONS[(int)type],
                    statsWrapper = wrapper,
                });
            }
            return classes.ToArray();
        }
    }
}
