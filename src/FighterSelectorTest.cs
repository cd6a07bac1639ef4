/*
 * Fills three UI texts from a FighterData: its name, then its rank and relative level prefixed
 * with "Rk: " and "Lvl: ".
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Core;


public class FighterSelectorTest : MonoBehaviour {

    public Text fighterName;
    public Text rank;
    public Text lvl;


    public void Initialize(FighterData _fighter) {
        fighterName.text = _fighter.name;
        rank.text = "Rk: " + _fighter.GetCurrentRank(true).ToString();
        lvl.text = "Lvl: " + _fighter.GetRelativeLevel(true).ToString();
    }
}
