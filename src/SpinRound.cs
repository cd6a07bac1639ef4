/*
 * Serializable data for one wheel round: its prize list and whether it is a special round.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SpinRound
{
    public bool isSpecialRound = false;
    public List<SpinPrize> prizes;
    
}
