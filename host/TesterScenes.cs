// The start: the test harness scenes (the *Tester classes), the editor's start scenes like the tool scenes, opened
// with --scene NAME. Each holds its tester with the plainest data its fields need, beside what its code finds: the
// arena testers a battle scene's grid and managers and one gladiator of the player on the grid's centre, the statue
// testers the City (its gladiators set a statue's rank, its HUD shows the presentation window).
// ChallangeAndChestWorlmapTester only holds references: it has no scene.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class TesterScenes
    {
        /// <summary>The fighter types the statue testers draw from.</summary>
        private static readonly List<FighterTypes> TYPES = new List<FighterTypes> { FighterTypes.TWO_HANDED, FighterTypes.SWORD_SHIELD, FighterTypes.SPEAR, FighterTypes.DUAL_WEAPON };

        /// <summary>The tester scenes (--scene NAME).</summary>
        public static readonly string[] NAMES = { "AITester", "FightersGeneratorTester", "GladiatorPresentationWindowTester", "OpenStatueTester", "RectLineTester", "SkinTester" };

        public static void Register()
        {
            Add("OpenStatueTester", () => Scenes.table["City"]().Concat(new[] { Tester("OpenStatueTester") }).ToArray(), () => Scenes.afterBuild["City"]());
            Add("FightersGeneratorTester", () => new[] { new Scenes.Root("Main Camera", "MainCamera", "Camera"), Tester("FightersGeneratorTester") }, FrontView);
            Add("SkinTester", () => new[] { new Scenes.Root("Main Camera", "MainCamera", "Camera"), Tester("SkinTester") }, FrontView);
            Add("AITester", () => Scenes.Battle().Concat(new[] { Tester("AITester") }).ToArray(), Arena);
            Add("RectLineTester", () => Scenes.Battle().Concat(new[] { Tester("RectLineTester") }).ToArray(), Arena);
            Add("GladiatorPresentationWindowTester", () => Scenes.table["City"]().Concat(new[] { Tester("GladiatorPresentationWindowTester") }).ToArray(),
                () => Scenes.afterBuild["City"]());
            Scenes.values["OpenStatueTester"] = new Dictionary<string, Func<object>>
            {
                { "statue", () => Resources.Load<StatueSO>("Statues/Fighter_Statue_Wood") },
            };
            Scenes.values["GladiatorPresentationWindowTester"] = new Dictionary<string, Func<object>>
            {
                { "fighterStatue", () => Resources.Load<StatueSO>("Statues/Fighter_Statue_Wood") },
                { "typesToInclude", () => TYPES.ToList() },
            };
            Scenes.values["FightersGeneratorTester"] = new Dictionary<string, Func<object>>
            {
                { "fighterGenerationInput", () => TYPES.Select((t, i) => new FightersGeneratorTester.FighterGenerationInput
                    { type = t, power = 10 * (i + 1), fighterPreset = Resources.Load<FighterPresetSO>("DefaultFighterPreset") }).ToArray() },
                { "position1", () => new Vector3(-4f, 0f, 0f) },
                { "position2", () => new Vector3(4f, 0f, 0f) },
            };
            Scenes.values["SkinTester"] = new Dictionary<string, Func<object>>
            {
                { "originalGladiator", () => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Fighters/Visual/" + BattleScene.VISUAL_PREFAB)) },
                { "fixedConfig", () => ScriptableObject.CreateInstance<SkinConfigScriptableObject>() },
                { "helmetColorToTest", () => new[] { Color.red, Color.blue }.Select(c =>
                    {
                        HelmetColorsScriptableObject colors = ScriptableObject.CreateInstance<HelmetColorsScriptableObject>();
                        colors.color1 = colors.color2 = colors.color3 = colors.color4 = c;
                        return colors;
                    }).ToArray() },
            };
            Scenes.values["AITester"] = new Dictionary<string, Func<object>> { { "fighter", Gladiator } };
            Scenes.values["RectLineTester"] = new Dictionary<string, Func<object>> { { "fighter", Gladiator } };
        }

        private static void Add(string _scene, Func<Scenes.Root[]> _roots, Action _afterBuild)
        {
            UnityEngine.SceneManagement.SceneTable.Register(_scene, () => Scenes.Build(_scene, _roots()));
            if (_afterBuild != null)
            {
                Scenes.afterBuild[_scene] = _afterBuild;
            }
        }

        /// <summary>What an arena holds besides its objects (the first arena's is the intro's).</summary>
        private static void Arena()
        {
            Scenes.afterBuild[Scenes.BATTLE_SCENES[1]]();
        }

        /// <summary>The camera looks at the gladiators from the front.</summary>
        private static void FrontView()
        {
            Camera.main.transform.position = new Vector3(0f, 2f, -10f);
            Camera.main.transform.LookAt(new Vector3(0f, 1f, 0f));
        }

        private static Scenes.Root Tester(string _type)
        {
            return new Scenes.Root(_type, null, _type);
        }

        /// <summary>A gladiator of the player, as a combat places it, on the grid's centre.</summary>
        private static object Gladiator()
        {
            FighterData data = FighterManager.Instance.GenerateAIFighterData(FighterTypes.SWORD_SHIELD, 0, 10, false, 1f,
                Resources.Load<FighterPresetSO>("DefaultFighterPreset"), false);
            GameObject fighter = FighterManager.Instance.InstantiateFighter(data, true, null, FIGHTER_PREFABS.VISUAL, FIGHTER_PREFABS.STATS, FIGHTER_PREFABS.COMBAT);
            fighter.tag = "Player";
            fighter.transform.position = Vector3.zero;
            fighter.AddComponent<TesterGladiator>();
            return fighter;
        }
    }
}
