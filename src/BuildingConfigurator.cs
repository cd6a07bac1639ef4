/*
 * Fills a building's per-level configuration from parsed CSV tables in which each column header
 * maps to one cell string per level row. ApplyConfig first sets the HQ-level limits from the
 * optional allowed table. It then takes the level count from the "LVL" column, allocates the level
 * arrays of the Building's task property and of the first specialised component found, and walks
 * the rows filling upgrade costs and type-specific values. GetInt, GetFloat and GetString read
 * single cells and turn a missing column or a short column into an empty string or 0 instead of an
 * exception. Both dictionaries must be assigned before ApplyConfig is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;

/// <summary>
/// ApplyConfig reads Building and its buildTaskProperty without a null check, so the Building
/// component this attribute requires must be present.
/// </summary>
[RequireComponent(typeof(Building))]
public class BuildingConfigurator : MonoBehaviour
{
    /// <summary>
    /// Main table: each column header maps to its cells, and row i holds the values for the level
    /// stored at index i. The length of its "LVL" column decides how many levels are built.
    /// </summary>
    public Dictionary<string, string[]> csvDictionary;
    /// <summary>
    /// Optional table holding an "HQ LVL" column plus one column per building, named by the prefab
    /// name in upper case. When null, maxAllowedForHQLevel is left as it was.
    /// </summary>
    public Dictionary<string, string[]> csvDictionaryAllowed;

    public void ApplyConfig()
    {
        // Each lookup returns null when the component is absent. The else-if chains below act on
        // the first non-null match in a fixed order, so only one specialised component gets
        // configured.
        Building building = GetComponent<Building>();
        Armory armory = GetComponent<Armory>();
        Storehouse attackStorehouse = GetComponent<Storehouse>();
        Caravan caravan = GetComponent<Caravan>();
        Forge forge = GetComponent<Forge>();
        GladiatorResidence cityResidence = GetComponent<GladiatorResidence>();
        Warehouse warehouse = GetComponent<Warehouse>();
        Infirmary healingCenter = GetComponent<Infirmary>();
        ProductionBuilding productionBuilding = GetComponent<ProductionBuilding>();
        CityResidence wallsBuilding = GetComponent<CityResidence>();
        Sculptor ornamentsBuilding = GetComponent<Sculptor>();
        TrainingBuilding armoryTrainingRoom = GetComponent<TrainingBuilding>();
        ClanBuilding clanBuilding = GetComponent<ClanBuilding>();
        // This is a cast of the task property, not a component, so it stays null unless the
        // property is a HeadquaterTaskProperty.
        HeadquaterTaskProperty headquarters = building.buildTaskProperty as HeadquaterTaskProperty;

        //Set Processed Task Properties
        if (csvDictionaryAllowed != null)
        {
            // One entry is made per "HQ LVL" row, and each is read from the column named after the
            // prefab, e.g. a prefab "Forge" reads column "FORGE". A missing column gives 0 for
            // every entry, and no error flag is passed.
            building.buildTaskProperty.maxAllowedForHQLevel = new int[csvDictionaryAllowed["HQ LVL"].Length];
            for (int i = 0; i < building.buildTaskProperty.maxAllowedForHQLevel.Length; ++i)
                building.buildTaskProperty.maxAllowedForHQLevel[i] = GetInt(csvDictionaryAllowed, "MaxAllowed", building.GetOriginalPrefabName().ToUpper(), i, false);
        }

        // The dictionary indexer throws if the table has no "LVL" column, so every main table
        // needs one.
        int numLevels = csvDictionary["LVL"].Length;
        
        BuildingTaskProperty taskProperty = building.buildTaskProperty;
        // A new array replaces any earlier one, so calling ApplyConfig again rebuilds all levels
        // from the tables.
        taskProperty.levels = new BuildingTaskProperty.BuildingTaskPropertyLevels[numLevels];

        //Create Specific Fields
        if (productionBuilding != null)
        {
            // Arrays are sized here and filled in the loop below. The loop tests the same
            // components, so the two chains must stay in step or the loop writes into an array
            // that was never allocated.
            productionBuilding.productionLevels = new ProductionBuilding.ProductionBuildingLevel[numLevels];
        }
        else if (warehouse != null)
        {
            warehouse.storageLevels = new Warehouse.WarehouseLevels[numLevels];
        }
        else if (armory != null)
        {
            armory.maxItemsAllowed = new int[numLevels];
        }
        else if (attackStorehouse != null)
        {
            attackStorehouse.maxItemsAllowed = new int[numLevels];
        }
        else if (healingCenter != null)
        {
            healingCenter.maxGladiatorsHealing = new int[numLevels];
            healingCenter.timeFactor = new float[numLevels];
        }
        else if (cityResidence != null)
        {
            cityResidence.maxGladiatorsAllowed = new int[numLevels];
        }
        else if (wallsBuilding != null)
        {
            wallsBuilding.buildTimeModLevels = new float[numLevels];
        }
        else if (caravan != null)
        {
            caravan.travelDistanceLevels = new int[numLevels];
        }
        else if (forge != null)
        {
            forge.maxWeaponForgeMetalevel = new int[numLevels];
            forge.legendaryForgeAvailable = new bool[numLevels];
        }
        else if (ornamentsBuilding != null)
        {
            ornamentsBuilding.maxStatuesAllowed = new int[numLevels];
        }
        else if (armoryTrainingRoom != null)
        {
            armoryTrainingRoom.maxGladiators = new int[numLevels];
            armoryTrainingRoom.maxGladiatorLevelLevels = new int[numLevels];
            armoryTrainingRoom.timeFactor = new float[numLevels];
            // timeFactor gets 1 at every level here, and the loop below never writes it.
            for (int i = 0; i < armoryTrainingRoom.timeFactor.Length; ++i)
            {
                armoryTrainingRoom.timeFactor[i] = 1;
            }
        }
        else if (clanBuilding != null)
        {
            clanBuilding.maxCapacityForLevel = new int[numLevels];
        }
        else if (headquarters != null)
        {
            headquarters.neededCityLevels = new int[numLevels];
        }

        // i is the zero-based row, so the level stored at index 0 comes from the first table row.
        for (int i = 0; i < numLevels; ++i)
        {
            //Create Building Task Properties
            BuildingTaskProperty.BuildingTaskPropertyLevels currentTaskProperty = new BuildingTaskProperty.BuildingTaskPropertyLevels();
            // Missing columns or cells come back as 0, so a table without COST_IRON gives an iron
            // cost of 0 at every level.
            currentTaskProperty.hqLevel = GetInt(csvDictionary, name, "HQ_LVL", i, false);
            currentTaskProperty.xpGain = GetInt(csvDictionary, name, "XP_GAIN", i, true);
            currentTaskProperty.time = GetInt(csvDictionary, name, "UPGRADE_TIME", i, true);

            FENLAREXResourcesCollection woodCost = new FENLAREXResourcesCollection();
            FENLAREXResourcesCollection stoneCost = new FENLAREXResourcesCollection();
            FENLAREXResourcesCollection ironCost = new FENLAREXResourcesCollection();
            FENLAREXResourcesCollection goldCost = new FENLAREXResourcesCollection();
            
            woodCost.type = ResourceTypes.WOOD;
            woodCost.quantity = GetInt(csvDictionary, name, "COST_WOOD", i, false);
            stoneCost.type = ResourceTypes.STONE;
            stoneCost.quantity = GetInt(csvDictionary, name, "COST_STONE", i, false);
            ironCost.type = ResourceTypes.IRON;
            ironCost.quantity = GetInt(csvDictionary, name, "COST_IRON", i, false);
            goldCost.type = ResourceTypes.GOLD;
            goldCost.quantity = GetInt(csvDictionary, name, "COST_GOLD", i, false);

            // Costs are stored in a fixed order: wood, stone, iron, gold.
            currentTaskProperty.resources = new FENLAREXResourcesCollection[4];
            currentTaskProperty.resources[0] = woodCost;
            currentTaskProperty.resources[1] = stoneCost;
            currentTaskProperty.resources[2] = ironCost;
            currentTaskProperty.resources[3] = goldCost;
            taskProperty.levels[i] = currentTaskProperty;

            //Create Production Values
            if (productionBuilding != null)
            {
                string resourceName = string.Empty;

                // The produced resource is the first CAPACITY_ column found, checked in the order
                // WOOD, IRON, STONE, GOLD. If none is present, resourceName stays empty, the
                // lookups below ask for "CAPACITY_" and "PRODUCTION_", and both give 0.
                if (csvDictionary.ContainsKey("CAPACITY_WOOD"))
                {
                    productionBuilding.resource = ResourceTypes.WOOD;
                    resourceName = "WOOD";
                }
                else if (csvDictionary.ContainsKey("CAPACITY_IRON"))
                {
                    productionBuilding.resource = ResourceTypes.IRON;
                    resourceName = "IRON";
                }
                else if (csvDictionary.ContainsKey("CAPACITY_STONE"))
                {
                    productionBuilding.resource = ResourceTypes.STONE;
                    resourceName = "STONE";
                }
                else if (csvDictionary.ContainsKey("CAPACITY_GOLD"))
                {
                    productionBuilding.resource = ResourceTypes.GOLD;
                    resourceName = "GOLD";
                }

                productionBuilding.productionLevels[i] = new ProductionBuilding.ProductionBuildingLevel();
                productionBuilding.productionLevels[i].maxCapacity = GetInt(csvDictionary, name, "CAPACITY_" + resourceName, i);
                // The table value is per hour and the field is per second, e.g. 7200 in the table
                // gives 2.0.
                productionBuilding.productionLevels[i].ratioPerSecond = GetFloat(csvDictionary, name, "PRODUCTION_" + resourceName, i) / 3600.0f;
            }
            else if (warehouse != null)
            {
                // Capacities use the same four-slot order as the costs, and any missing CAPACITY_
                // column gives 0 for that resource.
                warehouse.storageLevels[i] = new Warehouse.WarehouseLevels();
                
                FENLAREXResourcesCollection woodCap = null;
                FENLAREXResourcesCollection stoneCap = null;
                FENLAREXResourcesCollection ironCap = null;
                FENLAREXResourcesCollection goldCap = null;
                
                woodCap = new FENLAREXResourcesCollection();
                woodCap.type = ResourceTypes.WOOD;
                woodCap.quantity = GetInt(csvDictionary, name, "CAPACITY_WOOD", i, false);
                stoneCap = new FENLAREXResourcesCollection();
                stoneCap.type = ResourceTypes.STONE;
                stoneCap.quantity = GetInt(csvDictionary, name, "CAPACITY_STONE", i, false);
                ironCap = new FENLAREXResourcesCollection();
                ironCap.type = ResourceTypes.IRON;
                ironCap.quantity = GetInt(csvDictionary, name, "CAPACITY_IRON", i, false);
                goldCap = new FENLAREXResourcesCollection();
                goldCap.type = ResourceTypes.GOLD;
                goldCap.quantity = GetInt(csvDictionary, name, "CAPACITY_GOLD", i, false);

                warehouse.storageLevels[i].resources = new FENLAREXResourcesCollection[4];
                warehouse.storageLevels[i].resources[0] = woodCap;
                warehouse.storageLevels[i].resources[1] = stoneCap;
                warehouse.storageLevels[i].resources[2] = ironCap;
                warehouse.storageLevels[i].resources[3] = goldCap;
            }
            else if (armory != null)
            {
                armory.maxItemsAllowed[i] = GetInt(csvDictionary, name, "MAX_ITEMS", i, true);
            }
            else if (attackStorehouse != null)
            {
                attackStorehouse.maxItemsAllowed[i] = GetInt(csvDictionary, name, "MAX_ITEMS", i, true);
            }
            else if (healingCenter != null)
            {
                healingCenter.maxGladiatorsHealing[i] = GetInt(csvDictionary, name, "MAX_HEALING_FIGHTERS", i, true);
                healingCenter.timeFactor[i] = GetFloat(csvDictionary, name, "HEALING_TIME_MULTIPLIER", i, true);
            }
            else if (cityResidence != null)
            {
                cityResidence.maxGladiatorsAllowed[i] = GetInt(csvDictionary, name, "MAX_GLADIATORS", i, true);
            }
            else if (wallsBuilding != null)
            {
                wallsBuilding.buildTimeModLevels[i] = GetFloat(csvDictionary, name, "MOD_BUILD_TIME_GLOBAL", i, true);
            }
            else if (caravan != null)
            {
                caravan.travelDistanceLevels[i] = GetInt(csvDictionary, name, "TRAVEL_DISTANCE", i, true);
            }
            else if (forge != null)
            {
                forge.maxWeaponForgeMetalevel[i] = GetInt(csvDictionary, name, "MAX_WEAPON_METALEVEL", i, true);
                string legendaryForge = GetString(csvDictionary, name, "CAN_LEGENDARY_FORGE", i, true);
                bool canLegendaryForge = false;
                // Only the exact uppercase string "YES" enables it. "Yes", "yes", an empty cell or
                // a missing column all give false.
                if (legendaryForge == "YES")
                    canLegendaryForge = true;
                forge.legendaryForgeAvailable[i] = canLegendaryForge;
            }
            else if (ornamentsBuilding != null)
            {
                ornamentsBuilding.maxStatuesAllowed[i] = GetInt(csvDictionary, name, "MAX_ORNAMENTS", i, true);
            }
            else if (armoryTrainingRoom != null)
            {
                // The gladiator count is fixed at 1 per level and is not read from the table.
                armoryTrainingRoom.maxGladiators[i] = 1;
                armoryTrainingRoom.maxGladiatorLevelLevels[i] = GetInt(csvDictionary, name, "MAX_GLADIATOR_LVL", i, true);
            }
            else if (headquarters != null)
            {
                headquarters.neededCityLevels[i] = GetInt(csvDictionary, name, "LVL_NEEDED", i, true);
            }
            else if (clanBuilding != null)
            {
                clanBuilding.maxCapacityForLevel[i] = GetInt(csvDictionary, name, "MAX_CAPACITY", i, true);
            }
        }
    }

    /// <summary>
    /// An empty cell gives 0. A cell that fails to parse also gives 0, because int.TryParse writes
    /// 0 to its out value on failure, e.g. "12.5" reads as 0.
    /// </summary>
    int GetInt(Dictionary<string, string[]> _csv, string _name, string _key, int _index, bool _showError = true)
    {
        int value = 0;
        string cell = GetString(_csv, _name, _key, _index, _showError);
        if (!string.IsNullOrEmpty(cell))
        {
            if (!int.TryParse(cell, out value) && _showError)
            {
            }
        }
        return value;
    }

    /// <summary>
    /// Returns 0.0 for an empty or unparsable cell, the same way GetInt does.
    /// </summary>
    float GetFloat(Dictionary<string, string[]> _csv, string _name, string _key, int _index, bool _showError = true)
    {
        float value = 0.0f;
        string cell = GetString(_csv, _name, _key, _index, _showError);
        if (!string.IsNullOrEmpty(cell))
        {
            // Commas become dots so that a decimal comma in the table still parses. Parsing uses
            // the invariant culture.
            cell = cell.Replace(',','.');
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
            // separator. After the replace, "1,5" reads as 1.5, and "1,500" becomes "1.500" and
            // also reads as 1.5.
            if (!float.TryParse(cell, NumberStyles.Float, CultureInfo.InvariantCulture, out value) && _showError)
            {
            }
        }
        return value;
    }

    /// <summary>
    /// Gives an empty string for a missing column or for an index past the end of the column. For
    /// example, a column with 3 cells read for 5 levels gives empty values, and so 0 through GetInt
    /// and GetFloat, for the last two levels.
    /// </summary>
    string GetString(Dictionary<string, string[]> _csv, string _name, string _key, int _index, bool _showError = true)
    {
        if (!_csv.ContainsKey(_key))
        {
            if (_showError)
            {
            }

            return string.Empty;
        }

        if (_index >= _csv[_key].Length)
        {
            return string.Empty;
        }

        return _csv[_key][_index];
    }

}
