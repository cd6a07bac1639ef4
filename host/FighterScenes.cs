// The start: what the City's gladiator windows hold beyond the generic placeholders: the fighter window's stat labels
// hold a number (its detail view reads the last shown value back from them); the FighterManager prefab's hiring cost
// of a gladiator by rarity (hard coins), its class unlocks, level unlocks and the skills each class may learn (data in
// Resources/Fighters and Resources/LootTables).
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

        /// <summary>The stat labels of the fighter window prefab start at "0", as the window prefab holds them; the
        /// promote error label sits in its own panel (the view shows or hides the label's parent).</summary>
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
            if (view.cantPromoteError != null)
            {
                GameObject panel = new GameObject("cantPromotePanel");
                panel.transform.SetParent(view.transform, false);
                view.cantPromoteError.transform.SetParent(panel.transform, false);
            }
        }
    }
}
