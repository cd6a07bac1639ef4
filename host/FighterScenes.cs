// The start: what the City's gladiator windows hold beyond the generic placeholders: the fighter window's stat labels
// hold a number (its detail view reads the last shown value back from them); the FighterManager prefab's hiring cost
// of a gladiator by rarity (hard coins).
using System;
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
            Scenes.values["FighterManager"]["fighterCostsByRarity"] = () => new Scenes.Json(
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

        /// <summary>The stat labels of the fighter window prefab start at "0", as the window prefab holds them.</summary>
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
        }
    }
}
