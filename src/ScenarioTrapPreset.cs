using System;
using Settworks.Hexagons;
using UnityEngine;

/// <summary>
/// A layout of traps for an arena: which cells get which trap. Presets are assets under
/// Resources/TrapPresets, chosen by name in the match snapshot and placed when the combat loads.
/// </summary>
public class ScenarioTrapPreset : ScriptableObject
{
    public static readonly string RESOURCES_FOLDER = "TrapPresets/";

    [Serializable]
    public class TrapPlacement
    {
        public int q;
        public int r;
        public TrapController trapPrefab;
        public bool canStay = true;
    }

    public TrapPlacement[] traps = new TrapPlacement[0];

    /// <summary>
    /// Places the traps of the named preset on the combat grid; no name, no traps.
    /// </summary>
    public static void LoadPreset(string _presetName)
    {
        if (string.IsNullOrEmpty(_presetName))
        {
            return;
        }

        ScenarioTrapPreset preset = Resources.Load<ScenarioTrapPreset>(RESOURCES_FOLDER + _presetName);
        if (preset == null)
        {
            Debug.LogWarning("[ScenarioTrapPreset] preset not found: " + _presetName);
            return;
        }

        FENLAREXGrid grid = CombatManager.Instance != null && CombatManager.Instance.Grid != null ? CombatManager.Instance.Grid : FindObjectOfType<FENLAREXGrid>();
        foreach (TrapPlacement placement in preset.traps)
        {
            HexCoord hex = new HexCoord(placement.q, placement.r);
            if (placement.trapPrefab == null || !grid.IsInsideGrid(hex))
            {
                continue;
            }
            FENLAREXGridCell cell = grid.GetCell(hex);
            TrapController trap = Instantiate(placement.trapPrefab, hex.Position3D(), Quaternion.identity);
            cell.AssignTrap(trap, placement.canStay);
        }
    }
}
