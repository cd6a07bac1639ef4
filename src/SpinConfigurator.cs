/*
 * Asset holding the spin rounds, indexed by SpinController's round number.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpinConfigurator : ScriptableObject
{
    public List<SpinRound> rounds;

}
