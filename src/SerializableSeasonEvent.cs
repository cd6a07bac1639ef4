using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// A season event as the server defines it: a themed event lasting several days, with its own
/// arena and city and map buildings, a daily set of combats drawn with its seed, its merchant
/// (keys and two chests), its spin minigame and the rewards its matches add. Assets are named by
/// Resources paths and loaded by ConfigureAssets; dates are strings read by ConfigureDates.
/// </summary>
[Serializable]
public class SerializableSeasonEvent : CollectionEntry
{
    public enum CustomPrefabType
    {
        CityPrefab,
        CombatPrefab
    }

    /// <summary>
    /// One combat mode that can be drawn for a day, with its weight.
    /// </summary>
    [Serializable]
    public class AvailableCombat
    {
        public float weight = 1f;
        public string combatModePath;
        [NonSerialized]
        public CombatModeSO combatMode;
    }

    [Serializable]
    public class SeasonCombatsConfig
    {
        public AvailableCombat[] availableCombats = new AvailableCombat[0];
    }

    public string theme;
    public string titleKey;
    public string descriptionKey;
    public string imgUrl;
    public string developerNotes;
    public string previewDateString;
    public string startDateString;
    public string endDateString;
    public DateTime previewDate;
    public DateTime expiredDate;
    public int fixedSeed;

    public string scenario;
    /// <summary>
    /// The effort of a day's combats (a random combat counts 1, a round 0.5).
    /// </summary>
    public int dailyCombats;
    public SeasonCombatsConfig SeasonCombats = new SeasonCombatsConfig();
    public string startTablePath;
    public string fighterPresetsPath;
    public string fighterSkinsPath;
    public string[] fighterNames = new string[0];
    public FENLAREXResourcesCollection[] extraFixedRewardsSeasonEventMatches = new FENLAREXResourcesCollection[0];
    public FENLAREXResourcesCollection[] extraFixedRewardsAllMatches = new FENLAREXResourcesCollection[0];

    public string themeCityButtonPrefabPath;
    public string themeWorldMapPrefabPath;
    public string cityPrefabPath;
    public string combatPrefabPath;
    public string itemsIconWindowPath;
    public string shielIconWindowPath;
    public string singlePlayerEventWindowItemsNameKey;
    public string[] themeWeaponsPaths = new string[0];
    public string spinConfiguratorPath;

    public FENLAREXResourcesCollection[] smallChestOpenCost = new FENLAREXResourcesCollection[0];
    public FENLAREXResourcesCollection[] smallChestResourcesToBuy = new FENLAREXResourcesCollection[0];
    public string smallChestPath;
    public ChestReward.ChestRewardInfo smallChestContent = new ChestReward.ChestRewardInfo();
    public FENLAREXResourcesCollection[] specialChestOpenCost = new FENLAREXResourcesCollection[0];
    public FENLAREXResourcesCollection[] specialChestResourcesToBuy = new FENLAREXResourcesCollection[0];
    public string specialChestPath;
    public ChestReward.ChestRewardInfo specialChestContent = new ChestReward.ChestRewardInfo();

    [NonSerialized]
    public SpinConfigurator SpinConfiguratorSO;
    [NonSerialized]
    private SkinConfigScriptableObject[] skins = new SkinConfigScriptableObject[0];
    [NonSerialized]
    private DateTime startDate;
    [NonSerialized]
    private DateTime endDate;

    public DateTime EndDateTime
    {
        get { return this.endDate; }
    }

    public string GetId()
    {
        return this.id;
    }

    /// <summary>
    /// Reads the date strings; false when one is not a date or the event ends before it starts.
    /// </summary>
    public bool ConfigureDates()
    {
        bool ok = TryParseDate(this.previewDateString, out this.previewDate);
        ok &= TryParseDate(this.startDateString, out this.startDate);
        ok &= TryParseDate(this.endDateString, out this.endDate);
        this.expiredDate = this.endDate;
        return ok && this.startDate <= this.endDate;
    }

    /// <summary>
    /// Loads the combat modes, skins and spin configuration; false when a combat mode is missing.
    /// </summary>
    public bool ConfigureAssets()
    {
        bool ok = this.SeasonCombats != null && this.SeasonCombats.availableCombats.Length > 0;
        if (ok)
        {
            foreach (AvailableCombat combat in this.SeasonCombats.availableCombats)
            {
                combat.combatMode = Resources.Load<CombatModeSO>(combat.combatModePath);
                ok &= combat.combatMode != null;
            }
        }
        this.skins = string.IsNullOrEmpty(this.fighterSkinsPath) ? new SkinConfigScriptableObject[0] : Resources.LoadAll<SkinConfigScriptableObject>(this.fighterSkinsPath);
        this.SpinConfiguratorSO = string.IsNullOrEmpty(this.spinConfiguratorPath) ? null : Resources.Load<SpinConfigurator>(this.spinConfiguratorPath);
        return ok;
    }

    public bool CanBePreviewed()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        return now >= this.previewDate && now < this.startDate;
    }

    public bool HasStarted()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        return now >= this.startDate && now < this.endDate;
    }

    public bool HasFinished()
    {
        return TimeManager.Instance.GetServerTime() >= this.endDate;
    }

    /// <summary>
    /// Days since the start (0 on the first day and before it).
    /// </summary>
    public int GetCurrentDayIndex()
    {
        double days = (TimeManager.Instance.GetServerTime() - this.startDate).TotalDays;
        return days > 0 ? (int)Math.Floor(days) : 0;
    }

    /// <summary>
    /// Seconds until the next day of the event, when the daily combats are drawn again.
    /// </summary>
    public double GetCurrentTimeLeftToResetDailyCombats()
    {
        DateTime nextDay = this.startDate.AddDays(this.GetCurrentDayIndex() + 1);
        return Math.Max(0, (nextDay - TimeManager.Instance.GetServerTime()).TotalSeconds);
    }

    /// <summary>
    /// A skin of the event's skins folder, drawn from Unity's (seeded) random; null with none.
    /// </summary>
    public SkinConfigScriptableObject GetRandomSkinConfig()
    {
        return this.skins.Length > 0 ? this.skins[UnityEngine.Random.Range(0, this.skins.Length)] : null;
    }

    /// <summary>
    /// A localised name of the event's list, drawn from Unity's (seeded) random; null with none.
    /// </summary>
    public string GetRandomFighterName()
    {
        return this.fighterNames.Length > 0 ? RebornLocalization.Get(this.fighterNames[UnityEngine.Random.Range(0, this.fighterNames.Length)]) : null;
    }

    public string[] GetThemeWeaponsPaths()
    {
        return this.themeWeaponsPaths;
    }

    public GameObject LoadSeasonCustomPrefab(CustomPrefabType _type)
    {
        string path = _type == CustomPrefabType.CityPrefab ? this.cityPrefabPath : this.combatPrefabPath;
        return string.IsNullOrEmpty(path) ? null : Resources.Load<GameObject>(path);
    }

    public FENLAREXResourcesCollection[] GetSmallChestOpenCost()
    {
        return this.smallChestOpenCost;
    }

    public FENLAREXResourcesCollection[] GetSmallChestResourcesToBuy()
    {
        return this.smallChestResourcesToBuy;
    }

    public string GetSmallChestPath()
    {
        return this.smallChestPath;
    }

    public ChestReward.ChestRewardInfo GetSmallChestContent()
    {
        return this.smallChestContent;
    }

    public FENLAREXResourcesCollection[] GetSpecialChestOpenCost()
    {
        return this.specialChestOpenCost;
    }

    public FENLAREXResourcesCollection[] GetSpecialChestResourcesToBuy()
    {
        return this.specialChestResourcesToBuy;
    }

    public string GetSpecialChestPath()
    {
        return this.specialChestPath;
    }

    public ChestReward.ChestRewardInfo GetSpecialChestContent()
    {
        return this.specialChestContent;
    }

    private static bool TryParseDate(string _date, out DateTime _result)
    {
        bool ok = DateTime.TryParse(_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out _result);
        if (!ok)
        {
            _result = DateTime.MinValue;
        }
        return ok;
    }
}
