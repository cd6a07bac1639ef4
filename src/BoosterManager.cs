/*
 * Stores the running boosters as a list saved as JSON in PlayerPrefs under one key. The list is
 * loaded in Awake and written back whenever it changes. Expiry is checked lazily against
 * TimeManager's server time, in every query. Activating a type replaces its running booster, so
 * each type appears at most once. After saving, activation raises OnBoosterActive with the type.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Keeps the running boosters (one per BoosterType) with their end times, on the server clock,
/// saved in PlayerPrefs so they survive a restart.
/// </summary>
public class BoosterManager : MonoBehaviour
{
    private const string SAVE_KEY = "ACTIVE_BOOSTERS";

    /// <summary>
    /// Static, so listeners can subscribe before the manager exists.
    /// </summary>
    public static event Action<BoosterType> OnBoosterActive;

    public static BoosterManager Instance { get; private set; }

    [Serializable]
    private class ActiveBooster
    {
        /// <summary>
        /// The stored path, not the prefab, is what persists; GetActiveBoosters turns it back into
        /// a prefab.
        /// </summary>
        public string prefabPath;
        public BoosterType boosterType;
        public DateTime endTime;
    }

    private List<ActiveBooster> activeBoosters;

    private void Awake()
    {
        // The last manager to wake becomes Instance; OnDestroy clears it only if it is still this
        // one.
        Instance = this;
        this.Load();
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Load()
    {
        this.activeBoosters = null;
        string json = PlayerPrefs.GetString(SAVE_KEY, string.Empty);
        if (!string.IsNullOrEmpty(json))
        {
            this.activeBoosters = JsonConvert.DeserializeObject<List<ActiveBooster>>(json);
        }
        // An empty key, or JSON that reads as null, leaves an empty list, so the other methods
        // never see null.
        if (this.activeBoosters == null)
        {
            this.activeBoosters = new List<ActiveBooster>();
        }
    }

    private void Save()
    {
        PlayerPrefs.SetString(SAVE_KEY, JsonConvert.SerializeObject(this.activeBoosters));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Drops the boosters whose time is over.
    /// </summary>
    private void RemoveExpired()
    {
        DateTime now = TimeManager.Instance.GetServerTime();
        // A booster ends when the server time reaches endTime. PlayerPrefs is written only when
        // something was actually dropped.
        if (this.activeBoosters.RemoveAll(x => x.endTime <= now) > 0)
        {
            this.Save();
        }
    }

    /// <summary>
    /// Starts the booster for its duration from now, replacing a running one of the same type.
    /// </summary>
    public void ActivateBooster(ConsumableBoosterPrefab _booster)
    {
        ConsumableBoosterPrefab.ConsumableBooster definition = _booster.GetBoosterItemDefinition();
        // Removing the old entry of the type first means a new activation restarts the timer from
        // now; it does not add to the time left.
        this.activeBoosters.RemoveAll(x => x.boosterType == definition.boosterType);

        ActiveBooster active = new ActiveBooster();
        active.prefabPath = _booster.infoPrefabPath;
        active.boosterType = definition.boosterType;
        // For example, a one-hour duration activated at 10:00 server time ends at 11:00;
        // CheckIfBoostersAreActive returns false from then on.
        active.endTime = TimeManager.Instance.GetServerTime().Add(definition.GetDuration());
        this.activeBoosters.Add(active);
        // Saved before listeners are told, so the saved list already holds the new booster when
        // they run.
        this.Save();

        if (OnBoosterActive != null)
        {
            OnBoosterActive(definition.boosterType);
        }
    }

    public bool CheckIfBoostersAreActive(BoosterType _type)
    {
        this.RemoveExpired();
        return this.activeBoosters.Exists(x => x.boosterType == _type);
    }

    /// <summary>
    /// The prefabs of the running boosters.
    /// </summary>
    public List<ConsumableBoosterPrefab> GetActiveBoosters()
    {
        this.RemoveExpired();
        List<ConsumableBoosterPrefab> result = new List<ConsumableBoosterPrefab>();
        foreach (ActiveBooster active in this.activeBoosters)
        {
            // Entries whose prefab path no longer resolves are left out of the result but stay in
            // the saved list until they expire.
            ConsumableBoosterPrefab prefab = FENLAREXConsumableItemManager.Instance.GetConsumablePrefab<ConsumableBoosterPrefab>(active.prefabPath);
            if (prefab != null)
            {
                result.Add(prefab);
            }
        }
        return result;
    }
}
