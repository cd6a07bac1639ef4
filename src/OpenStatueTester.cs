/*
 * Debug tool: pressing the on-screen STATUES button draws rolls random statue fighters for the set
 * statue and HQ level from four fixed fighter types, then logs how many times each type came up.
 */
using System.Collections.Generic;
using UnityEngine;

public class OpenStatueTester : MonoBehaviour
{
    public StatueSO statue;
    public int hqLevel = 99;
    public int rolls = 1000;

    void OnGUI()
    {
        if (GUILayout.Button("STATUES"))
        {
            Dictionary<FighterTypes, int> occurences = new Dictionary<FighterTypes, int>();
            for (int i = 0; i < rolls; i++)
            {
                FighterData fighter = FighterManager.Instance.GetRandomStatueFighter(statue, hqLevel,
                    new List<FighterTypes>
                    {
                        FighterTypes.TWO_HANDED,
                        FighterTypes.SWORD_SHIELD,
                        FighterTypes.SPEAR,
                        FighterTypes.DUAL_WEAPON
                    });
                // A type is added with zero the first time it is drawn, so types never drawn are
                // not logged at all.
                if (!occurences.ContainsKey(fighter.type))
                {
                    occurences.Add(fighter.type, 0);
                }

                occurences[fighter.type]++;
            }

            foreach (KeyValuePair<FighterTypes, int> occurence in occurences)
            {
                Debug.Log(occurence.Key + ": " + occurence.Value);
            }
        }
    }
}
