// The start: what the City's gladiator windows hold beyond the generic placeholders: the fighter window's stat labels
// hold a number (its detail view reads the last shown value back from them); the FighterManager prefab's hiring cost
// of a gladiator by rarity (hard coins), its class unlocks, level unlocks and the skills each class may learn (data in
// Resources/Fighters and Resources/LootTables); the hiring window's statues; the consumables' hard-coin prices by rarity;
// the developer scene's gladiator editor pickers, the event whose players it lists and its button to the City.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class FighterScenes
    {
        private static bool s_registered;

        /// <summary>The statues the hiring window offers, in its scroll order.</summary>
        private static readonly string[] STATUES = { "Fighter_Statue_Wood", "Fighter_Statue_Marble", "Fighter_Statue_Silver", "Fighter_Statue_Gold", "Fighter_Statue_Equiped" };

        /// <summary>Runs the City's window values after the scene's own afterBuild (once per process).</summary>
        public static void Register()
        {
            if (s_registered)
            {
                return;
            }
            s_registered = true;
            Dictionary<string, Func<object>> manager = Scenes.values["FighterManager"];
            Func<object> classes = manager["gladiatorTypesArray"];
            manager["gladiatorTypesArray"] = () => WithSkills((FighterManager.GladiatorClass[])classes());
            manager["fighterTypeUnlockTable"] = () => Resources.Load<FighterTypeUnlockSO>("Fighters/FighterTypeUnlockTable");
            manager["commonUnlocksTable"] = () => Resources.Load<UnlocksTableSO>("Fighters/Unlocks/CommonUnlocks");
            manager["unlocksTables"] = () => Enumerable.Range(0, FighterManager.MAX_RANKS_WITH_OFFSET + 1)
                .Select(i => Resources.Load<UnlocksTableSO>("Fighters/Unlocks/RankUnlocks")).ToArray();
            Scenes.values["GladiatorsHiringWindow"] = new Dictionary<string, Func<object>>
            {
                { "statues", () => STATUES.Select(n => Resources.Load<StatueSO>("Statues/" + n)).ToList() },
                { "statueIcons", () => STATUES.Select(n => Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero)).ToList() },
                { "fighterTypesUnlocks", () => Resources.Load<FighterTypeUnlockSO>("Fighters/FighterTypeUnlockTable") },
            };
            Scenes.values["FENLAREXConsumableItemManager"] = new Dictionary<string, Func<object>>
            {
                { "pricesByRarity", () => new[] { 5, 10, 20, 40, 80 } },
            };
            Scenes.afterBuild["DeveloperScene"] = DeveloperScene;
            Scenes.values["DeveloperMenu"] = new Dictionary<string, Func<object>>
            {
                { "multiplayerEvent", () => Resources.Load<MultiplayerEvent>("Matches/MultiplayerEvents/LeagueEvent") },
            };
            manager["trainingLossTimes"] = () => Resources.Load<TrainingLossTimes>("Fighters/TrainingLossTimes");
            manager["firstTwoSkills"] = () => new SkillScriptableObject[] { Resources.Load<ActiveSkillSO>("Skills/Active/PowerStrike"), Resources.Load<ActiveSkillSO>("Skills/Active/ShieldBash") };
            manager["fighterCostsByRarity"] = () => new Scenes.Json(
                "[{\"costPerMetalevel\":[10]},{\"costPerMetalevel\":[20]},{\"costPerMetalevel\":[40]},{\"costPerMetalevel\":[80]},{\"costPerMetalevel\":[160]}]");
            Action city;
            Scenes.afterBuild.TryGetValue("City", out city);
            Scenes.afterBuild["City"] = () =>
            {
                if (city != null)
                {
                    city();
                }
                CityWindows();
            };
        }

        /// <summary>The gladiator editor's pickers list the ranks, levels, initial ranks and rarities; the menu's button to
        /// the City is bound as its inspector would bind it.</summary>
        private static void DeveloperScene()
        {
            FighterDeveloperWindow editor = UnityEngine.Object.FindObjectOfType<FighterDeveloperWindow>();
            if (editor == null)
            {
                return;
            }
            DeveloperMenu menu = UnityEngine.Object.FindObjectOfType<DeveloperMenu>();
            Child<Button>(menu.transform, "cityButton").onClick.AddListener(menu.GoToCity);
            editor.rankDropdown.AddOptions(Enumerable.Range(1, FighterManager.MAX_RANKS_PLAYER).Select(i => "Rank " + i).ToList());
            editor.levelDropdown.AddOptions(Enumerable.Range(1, FighterManager.LEVELS_PER_RANK).Select(i => "Level " + i).ToList());
            editor.initialRankDropDown.AddOptions(Enumerable.Range(1, FighterManager.MAX_RANKS_PLAYER).Select(i => "Rank " + i).ToList());
            editor.rarityDropdown.AddOptions(Enumerable.Range(1, 5).Select(i => "Rarity " + i).ToList());
        }

        /// <summary>Every class may learn the skills of the skill loot tables.</summary>
        private static FighterManager.GladiatorClass[] WithSkills(FighterManager.GladiatorClass[] _classes)
        {
            StaticLootItem[] active = Resources.Load<AutoStaticLootTable>("LootTables/AutoLootTableActiveSkills").GetComponentsInChildren<StaticLootItem>(true);
            StaticLootItem[] passive = Resources.Load<AutoStaticLootTable>("LootTables/AutoLootTablePassiveSkills").GetComponentsInChildren<StaticLootItem>(true);
            foreach (FighterManager.CharacterInfo info in _classes.SelectMany(c => c.prefabsCollection))
            {
                info.availableActiveSkills = active.ToList();
                info.availablePassiveSkills = passive.ToList();
            }
            return _classes;
        }

        private static T Child<T>(Transform _parent, string _name) where T : Component
        {
            GameObject go = Scenes.Prefab(_name, typeof(T).FullName);
            go.transform.SetParent(_parent, false);
            return go.GetComponent<T>();
        }

        private static FighterDetailSkill Slot(Transform _parent, string _name)
        {
            return Child<FighterDetailSkill>(_parent, _name);
        }

        /// <summary>The stat labels of the fighter window prefab start at "0", as the window prefab holds them; the
        /// promote error label sits in its own panel (the view shows or hides the label's parent); the class unlock
        /// window lists the store's products; the hiring window holds a class tile a class unlock group; the presentation window its stars, blood materials and skill slots; a skill card its canvas group; each equipment slot of the detail view its slot type.</summary>
        private static void CityWindows()
        {
            CityHud hud = UnityEngine.Object.FindObjectOfType<CityHud>();
            if (hud == null || hud.FighterWindow == null)
            {
                return;
            }
            FighterDetailView view = hud.FighterWindow.fighterView.fighterView;
            foreach (Text label in new[] { view.attackTxt, view.armorTxt, view.defenseTxt, view.movementTxt, view.healthTxt, view.damageTxt })
            {
                if (label != null)
                {
                    label.text = "0";
                }
            }
            if (hud.unlockNewClassWindow != null && ShopManager.Instance != null)
            {
                hud.unlockNewClassWindow.listOfShopItems = ShopManager.Instance.ShopItems;
            }
            // One class tile a class unlock group.
            GladiatorsHiringWindow hiring = hud.gladiatorHiringWindow;
            if (hiring != null && hiring.fighterTypesUnlocks != null)
            {
                hiring.gladiatorsType = hiring.fighterTypesUnlocks.GetUnlocksGroups().Select((g, i) =>
                {
                    GameObject tile = Scenes.Prefab("GladiatorType" + i, "GladiatorUnlockedUI");
                    tile.transform.SetParent(hiring.transform, false);
                    return tile.GetComponent<GladiatorUnlockedUI>();
                }).ToList();
            }
            // The presentation window's five rarity stars (each with its fill image), their sounds and its skill slots.
            GladiatorPresentationWindow presentation = hud.gladiatorPresentationWindow;
            if (presentation != null)
            {
                presentation.stars = Enumerable.Range(0, 5).Select(i => Child<Image>(presentation.transform, "Star" + i)).ToArray();
                foreach (Image star in presentation.stars)
                {
                    Child<Image>(star.transform, "Fill");
                }
                presentation.firstPartState.originalTopBloodMaterial = new Material(Shader.Find("Standard"));
                presentation.firstPartState.originalBottomBloodMaterial = new Material(Shader.Find("Standard"));
                presentation.firstPartState.starAppearSounds = Enumerable.Range(0, 5).Select(i => new AudioClip()).ToArray();
                presentation.activeSkillsSlots = Enumerable.Range(0, 2).Select(i => Slot(presentation.transform, "ActiveSkill" + i)).ToArray();
                presentation.passiveSkillsSlots = Enumerable.Range(0, 3).Select(i => Slot(presentation.transform, "PassiveSkill" + i)).ToArray();
            }
            // The skill cards fade: each carries a canvas group.
            if (hud.skillSelectionWindow != null && hud.skillSelectionWindow.originalSkillInfo.GetComponent<CanvasGroup>() == null)
            {
                hud.skillSelectionWindow.originalSkillInfo.gameObject.AddComponent<CanvasGroup>();
            }
            // The detail view's equipment slots, each on its slot.
            view.helmetItem.slotType = SlotType.Head;
            view.leftItem.slotType = SlotType.LeftWeapon;
            view.rightItem.slotType = SlotType.RightWeapon;
            view.utility0Item.slotType = SlotType.Utility1;
            view.utility1Item.slotType = SlotType.Utility2;
            if (view.cantPromoteError != null)
            {
                GameObject panel = new GameObject("cantPromotePanel");
                panel.transform.SetParent(view.transform, false);
                view.cantPromoteError.transform.SetParent(panel.transform, false);
            }
        }
    }
}
