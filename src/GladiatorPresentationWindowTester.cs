/*
 * Debug buttons drawn with immediate-mode GUI roll a random fighter from the configured statue, HQ
 * level and type list, then reopen the presentation window with it. Any window already open is
 * closed first, so each press shows a new roll.
 */
using System.Collections.Generic;
using UnityEngine;

public class GladiatorPresentationWindowTester : MonoBehaviour {
    public StatueSO fighterStatue;
    public bool showOff = false;

    public int hqLevel = 99;
    public List<FighterTypes> typesToInclude = new List<FighterTypes>();

    void OnGUI() {
        if (GUI.Button(new Rect(300, 0, 150, 75), "Complete")) {
            if (CityHud.Instance.gladiatorPresentationWindow.IsOpened) {
                CityHud.Instance.gladiatorPresentationWindow.Close(true);
            }
            FighterData currentFighter = FighterManager.Instance.GetRandomStatueFighter(fighterStatue, hqLevel, typesToInclude);
            // The second argument is the show-off flag: false for this button, true for the other
            // one.
            CityHud.Instance.OpenGladiatorPresentationWindow(currentFighter, false, fighterStatue, true);
        }

        if (GUI.Button(new Rect(450, 0, 150, 75), "Show off")) {
            if (CityHud.Instance.gladiatorPresentationWindow.IsOpened) {
                CityHud.Instance.gladiatorPresentationWindow.Close(true);
            }
            FighterData currentFighter = FighterManager.Instance.GetRandomStatueFighter(fighterStatue, hqLevel, typesToInclude);
            CityHud.Instance.OpenGladiatorPresentationWindow(currentFighter, true, fighterStatue, true);
        }
    }
}
