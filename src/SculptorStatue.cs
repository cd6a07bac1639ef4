using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A statue paid with orbs. Once built it gives a bonus whose size is rolled from
/// POSSIBLE_VALUES_COUNT values between minBonus and maxBonus (weighted by weightsCurve); a global
/// bonus helps the whole city, a local one the buildings within its area.
/// </summary>
public class SculptorStatue : Building
{
    public static readonly int POSSIBLE_VALUES_COUNT = 5;

    public SculptorStatueTaskProperty statueTaskProperty;
    public OrbManager.OrbColor orbColor;
    public OrbManager.OrbSize orbSize;
    public BonusTypes bonusType;
    public bool bonusIsGlobal;
    public bool additiveBonus;

    [Tooltip("Chance weight of each possible value, from the lowest to the highest")]
    public AnimationCurve weightsCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
    public float minChance;
    public float maxChance = 1f;

    public float minBonus;
    public float maxBonus;

    [Tooltip("Cells the local bonus reaches beyond the statue on every side")]
    public int bonusRadius = 2;

    private readonly List<Building> affectedBuildings = new List<Building>();

    public override FENLAREXResourcesCollection[] GetLevelCosts(int _level)
    {
        return this.statueTaskProperty.resourcesCosts;
    }

    /// <summary>
    /// Pays the orbs and resources and starts the statue's construction.
    /// </summary>
    public void UpgradeBuilding()
    {
        OrbManager.Instance.Substract(this.statueTaskProperty.orbCost);
        FENLAREXResourcesManager.Instance.TrySubstract(this.statueTaskProperty.resourcesCosts, this.transform);
        this.StartUpgradeTask(this.statueTaskProperty.timeInSeconds, this.statueTaskProperty, false);
    }

    public float GetValueForIndex(int _index)
    {
        float t = (float)_index / (float)(POSSIBLE_VALUES_COUNT - 1);
        return Mathf.Lerp(this.minBonus, this.maxBonus, t);
    }

    private BonusData GetBonusData()
    {
        return GameFSM.gameData.GetStatueBonusData(this.GetId());
    }

    public float GetBonusValue()
    {
        BonusData bonus = this.GetBonusData();
        return (bonus != null) ? bonus.value : 0f;
    }

    public string GetStatueRandomProperty()
    {
        BonusData bonus = this.GetBonusData();
        return (bonus != null) ? bonus.randomProperty : null;
    }

    public Color GetStatueRGBColor()
    {
        return OrbManager.Instance.orbsDefinition.GetRgbColor(this.orbColor, this.orbSize);
    }

    /// <summary>
    /// The orbs the player gets back when claiming the statue.
    /// </summary>
    public OrbCollection GetClaimOrbs()
    {
        return this.statueTaskProperty.orbCost;
    }

    /// <summary>
    /// Size in cells of the area a local bonus reaches, centred on the statue.
    /// </summary>
    public Vector2 GetIntersectionSize()
    {
        return new Vector2(this.xSize + 2 * this.bonusRadius, this.ySize + 2 * this.bonusRadius);
    }

    /// <summary>
    /// Gives the orbs back and removes the statue and its bonus from the city.
    /// </summary>
    public void ClaimStatue()
    {
        OrbManager.Instance.Add(this.GetClaimOrbs());
        EventTracker.Instance.AddOrbs(this.GetClaimOrbs(), EventTracker.ResourcesEventsTypes.City, "ClaimStatue");
        this.ClearAffectedBuildings();
        GameFSM.gameData.RemoveSculptorStatueBonus(this.GetId());
        CityManager.Instance.DeleteBuilding(this, false);
        CityManager.Instance.RefreshAllStatues();
        if (this.bonusType == BonusTypes.FIGHTER_STATS)
        {
            foreach (CityFighter fighter in CityManager.Instance.fighterEntities)
            {
                fighter.RefreshStats();
            }
        }
        SaveGameManager.Instance.SaveGameSoftWithUpload("Claim Statue");
    }

    /// <summary>
    /// Works out which buildings the local bonus reaches now, registers it on them and drops it
    /// from those it left; while the statue is dragged their bonus labels are shown.
    /// </summary>
    public void RefreshBonus()
    {
        BonusData bonus = this.GetBonusData();
        bool showLabels = this.IsMoving();
        if (this.bonusIsGlobal || bonus == null || this.GetLevel() == 0)
        {
            this.ClearAffectedBuildings();
            return;
        }

        float cell = CityManager.Instance.GridManager.squareSize;
        Vector2 area = this.GetIntersectionSize() * cell;
        Rect statueRect = new Rect(this.transform.position.x - area.x * 0.5f, this.transform.position.z - area.y * 0.5f, area.x, area.y);

        foreach (Building b in CityManager.Instance.buildingsInsideCity)
        {
            if (b == null || b == this || b.category == BuildingCategories.SCULPTOR_STATUE)
            {
                continue;
            }
            Rect buildingRect = new Rect(b.transform.position.x - b.xSize * cell * 0.5f, b.transform.position.z - b.ySize * cell * 0.5f, b.xSize * cell, b.ySize * cell);
            bool inside = statueRect.Overlaps(buildingRect);
            if (inside)
            {
                if (!this.affectedBuildings.Contains(b))
                {
                    this.affectedBuildings.Add(b);
                }
                b.RegisterStatueBonus(this, bonus);
            }
            else if (this.affectedBuildings.Remove(b))
            {
                b.UnregisterStatueBonus(bonus.bonusId);
            }
            if (CityHud.Instance != null)
            {
                CityHud.Instance.ToggleBonusLabels(this, b, inside && showLabels);
            }
        }
    }

    private void ClearAffectedBuildings()
    {
        BonusData bonus = this.GetBonusData();
        foreach (Building b in this.affectedBuildings)
        {
            if (b != null && bonus != null)
            {
                b.UnregisterStatueBonus(bonus.bonusId);
            }
            if (b != null && CityHud.Instance != null)
            {
                CityHud.Instance.ToggleBonusLabels(this, b, false);
            }
        }
        this.affectedBuildings.Clear();
    }
}
