using System;
using UnityEngine;

/// <summary>
/// A building the city creates at a fixed spot on every load.
/// </summary>
[Serializable]
public class SpecialsBuildingToBuildAutomactlyAtTheBeginning
{
    public Building building;
    public Transform positioToBuild;
}
