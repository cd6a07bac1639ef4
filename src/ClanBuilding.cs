/*
 * Clan building holding per-level tables and managing timed donation bonuses stored in
 * GameFSM.gameData.clanDonationsBonuses. RegisterDonation finds the parameters row for a resource,
 * builds one BonusData (or one per listed fighter stat), stores them under a key made from
 * resource and bonus type with an expiry in server time, and then refreshes the city entities that
 * type affects. InitializeBuilding prunes entries whose remaining time has run out. Lookups and
 * removal use the same key, and remaining time is always measured against TimeManager's server
 * clock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanBuilding : Building
{
    public const string FAKE_DONATION_BONUS_BUILDING_ID = "ClanDonations";
    /// <summary>
    /// Building id stamped on every BonusData that RegisterDonation creates.
    /// </summary>
    private const string BONUS_DATA_BUILDING_ID = "ClanBuilding";

    /// <summary>
    /// Indexed by building level minus one in GetMaxOfferAllowed.
    /// </summary>
    public int[] orbsActivationCostByLevel;
    /// <summary>
    /// Filled per level from the MAX_CAPACITY column by BuildingConfigurator.
    /// </summary>
    public int[] maxCapacityForLevel;
    public DonationsParameters[] donationsParametersTable;
    public int maxRequestOrbs = 15;

    private bool refreshIsRunning = false;

    [Serializable]
    public class DonationsParameters
    {
        public ResourceTypes associatedResource;
        public BonusTypes bonusType;
        public float[] bonusLevelValues;
        public int bonusDurationInHours;

        public FighterStatSO[] fighterStats;

        public bool AffectsFighter()
        {
            return (bonusType == BonusTypes.FIGHTER_STATS);
        }

        public float GetValueAtLevel(int _donationLevel)
        {
            float value = 0.0f;

            // Out-of-range levels are clamped to the table ends, e.g. with 3 values level 5 reads
            // index 2 and level -1 reads index 0.
            int clampedLevel = Mathf.Clamp(_donationLevel, 0, bonusLevelValues.Length - 1);

            value = bonusLevelValues[clampedLevel];

            return value;
        }

        public string GenerateFakeIdForBonusData()
        {
            // Uses the enum names, e.g. WOOD and PRODUCTION give "WOOD_PRODUCTION". Every
            // registration for the same parameters row therefore shares one key, which
            // IsDonationActive and RemoveDonation rely on.
            string result = string.Format("{0}_{1}", associatedResource, bonusType);
            return result;
        }

    }




    public bool IsPlayerPartOfAClan()
    {
        return true;
    }

    public int GetMaxOfferAllowed()
    {
        return orbsActivationCostByLevel[GetLevel()-1];
    }

    /// <summary>
    /// Takes a zero-based index directly, while the overload below converts the building level with
    /// minus one.
    /// </summary>
    public int GetMaxCapacity(int _currentLevel)
    {
        return maxCapacityForLevel[_currentLevel];
    }

    public int GetMaxCapacity()
    {
        return maxCapacityForLevel[GetLevel()-1];
    }

    public override void InitializeBuilding(BuildingData _buildingData)
    {
        base.InitializeBuilding(_buildingData);

        if (GameFSM.gameData.HasSomeDonationActive() == true)
        {
            // Entries whose remaining seconds are zero or negative are removed from the shared
            // list.
            for (int i = 0; i < GameFSM.gameData.clanDonationsBonuses.Count; ++i)
            {
                BonusData bonusData = GameFSM.gameData.clanDonationsBonuses[i];

                float remainingSeconds = (float)GetBonusRemainingSeconds(bonusData);
                if (remainingSeconds <= 0.0f)
                {
                    GameFSM.gameData.clanDonationsBonuses.RemoveAt(i);
                    // RemoveAt shifts the next entry into slot i. Stepping i back makes it checked
                    // too; for example, when entries 0 and 1 have both expired, both get removed.
                    --i;
                }
            }
        }
    }

    public bool IsSomeDonationActive()
    {
        bool result = GameFSM.gameData.HasSomeDonationActive();

        return result;

    }

    /// <summary>
    /// The result depends only on whether an entry exists under the key. _timeLeftInSeconds is
    /// computed separately and can be zero or negative for an entry that has not been pruned yet.
    /// </summary>
    public bool IsDonationActive(ResourceTypes _resourceType, DateTime _dateTimeNow, out float _timeLeftInSeconds)
    {
        bool result = false;
        _timeLeftInSeconds = 0;

        DonationsParameters donationsParameters = SearchDonationParameters(_resourceType);

        if (donationsParameters != null)
        {
            string fakeId = donationsParameters.GenerateFakeIdForBonusData();
            BonusData bonusData = GameFSM.gameData.GetDonationBonusData(fakeId);

            if (bonusData != null)
            {
                result = true;
                _timeLeftInSeconds = (float)GetBonusRemainingSeconds(bonusData);
            }
        }

        return result;
    }

    public BonusData GetFirstActiveDonation()
    {
        BonusData result = null;

        if (IsSomeDonationActive() == false)
        { 
            return result;
        }

        // Returns the entry at the head of the list when gameData reports an active donation,
        // otherwise null.
        result = GameFSM.gameData.clanDonationsBonuses[0];

        return result;
    }

    public void RegisterDonation(ResourceTypes _resourceType, int _donationLevel)
    {
        DonationsParameters donationsParameters = SearchDonationParameters(_resourceType);
        // A resource with no parameters row registers nothing and triggers no refresh.
        if (donationsParameters == null)
        {
            return;
        }

        BonusData[] bonusDatas = null;

        // Non-fighter bonuses get a single BonusData with no fighter id. Fighter-stat bonuses get
        // one BonusData per FighterStatSO, each using the asset name as its fighter id.
        if (donationsParameters.AffectsFighter() == false)
        {
            BonusData bonusData = new BonusData(BONUS_DATA_BUILDING_ID, donationsParameters.bonusType, _donationLevel, null);
            bonusDatas = new BonusData[]{ bonusData };
        }
        else
        {
            int fightersLength = donationsParameters.fighterStats.Length;
            bonusDatas = new BonusData[fightersLength];
            for (int i = 0; i < fightersLength; ++i)
            {
                string fighterId = donationsParameters.fighterStats[i].name;
                BonusData bonusData = new BonusData(BONUS_DATA_BUILDING_ID, donationsParameters.bonusType, _donationLevel, fighterId);
                bonusDatas[i] = bonusData;
            }
        }

        DateTime serverTimeNow = TimeManager.Instance.GetServerTime();
        // All entries of one registration share this expiry, e.g. a 24-hour duration registered at
        // 10:00 server time expires at 10:00 the next day.
        DateTime exirationDate = serverTimeNow.AddHours(donationsParameters.bonusDurationInHours);
        {
            // The clamped table value for the donation level applies to every entry added below.
            float valueAtLevel = donationsParameters.GetValueAtLevel(_donationLevel);
            for (int i = 0; i < bonusDatas.Length; ++i)
            {
                BonusData bData = bonusDatas[i];
                string fakeId = donationsParameters.GenerateFakeIdForBonusData();
                GameFSM.gameData.AddDonationsBonus(bData, fakeId, valueAtLevel, donationsParameters.associatedResource, exirationDate);
            }
        }

        // Runs after the bonuses are stored, so the refreshed entities can see the new values.
        RefreshCityAfterDonationRegister(donationsParameters);
    }

    public void RemoveDonation(string _bonusId)
    {
        BonusData bonusData = GameFSM.gameData.GetDonationBonusData(_bonusId);

        if (bonusData != null)
        {
            GameFSM.gameData.RemoveDonation(_bonusId);

            // On removal, only fighter-stat bonuses trigger a refresh here; production and
            // healing/training entities are not refreshed by this method.
            if (bonusData.bonusType == BonusTypes.FIGHTER_STATS)
            {
                foreach (CityFighter currentFighter in CityManager.Instance.fighterEntities)
                {
                    currentFighter.RefreshStats();
                }
            }
        }
    }

    public DonationsParameters SearchDonationParameters(ResourceTypes _resourceTypes)
    {
        DonationsParameters result = null;

        for (int i = 0; i < donationsParametersTable.Length; ++i)
        {
            if (donationsParametersTable[i].associatedResource == _resourceTypes)
            {
                result = donationsParametersTable[i];
                break;
            }
        }

        return result;
    }

    public float GetDonationBonusValue(ResourceTypes _resourceType, int _donationLevel)
    {
        float result = 0.0f;

        DonationsParameters donationPerameters = SearchDonationParameters(_resourceType);
        if (donationPerameters != null)
        {
            result = donationPerameters.GetValueAtLevel(_donationLevel);
        }

        return result;
    }

    /// <summary>
    /// Refreshes by bonus type: fighter stats refresh every city fighter, production refreshes
    /// every ProductionBuilding, and healing/training time refreshes every Infirmary and
    /// TrainingBuilding. Any other type refreshes nothing.
    /// </summary>
    private void RefreshCityAfterDonationRegister(DonationsParameters _donationParamaters)
    {
        if (_donationParamaters.bonusType == BonusTypes.FIGHTER_STATS)
        {
            foreach (CityFighter currentFighter in CityManager.Instance.fighterEntities)
            {
                currentFighter.RefreshStats();
            }
        }
        else if (_donationParamaters.bonusType == BonusTypes.PRODUCTION)
        {
            List<ProductionBuilding> productionList = CityManager.Instance.GetEntitiesOfType<ProductionBuilding>();
            for (int i = 0; i < productionList.Count; ++i)
            {
                productionList[i].RefreshActions();
            }
        }
        else if (_donationParamaters.bonusType == BonusTypes.HEALING_TRAINING_TIME)
        {
            List<Infirmary> healingCenterList = CityManager.Instance.GetEntitiesOfType<Infirmary>();
            for (int i = 0; i < healingCenterList.Count; ++i)
            {
                healingCenterList[i].RefreshActions();
            }
            List<TrainingBuilding> trainingCenterList = CityManager.Instance.GetEntitiesOfType<TrainingBuilding>();
            for (int i = 0; i < trainingCenterList.Count; ++i)
            {
                trainingCenterList[i].RefreshActions();
            }
        }
    }

    public double GetBonusRemainingSeconds(BonusData _bonusData)
    {
        double result = 0;

        // Remaining time is measured against the server time used when registering. A negative
        // result means the bonus has expired.
        result = (_bonusData.expirationDate - TimeManager.Instance.GetServerTime()).TotalSeconds;

        return result;
    }
}
