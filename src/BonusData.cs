using System;
using System.Collections.Generic;

/// <summary>
/// A bonus from a sculptor statue or a clan donation: its type, the rolled value index, the value
/// it gives and, for fighter stats, the stat it raises.
/// </summary>
[Serializable]
public class BonusData
{
    /// <summary>
    /// The statue bonuses that reach one building, kept in its BuildingData.
    /// </summary>
    [Serializable]
    public class Group
    {
        public List<BonusData> bonuses = new List<BonusData>();

        public Group()
        {
        }

        public bool Add(BonusData _bonus)
        {
            if (this.bonuses.Exists(x => x.bonusId == _bonus.bonusId))
            {
                return false;
            }
            this.bonuses.Add(_bonus);
            return true;
        }

        public void Remove(string _bonusId)
        {
            this.bonuses.RemoveAll(x => x.bonusId == _bonusId);
        }
    }

    public string bonusId;
    public BonusTypes bonusType;
    public int valueIndex;
    public float value;
    public string fighterId;
    public string randomProperty;
    public DateTime expirationDate;

    public BonusData()
    {
    }

    public BonusData(string _bonusId, BonusTypes _bonusType, int _valueIndex, string _fighterId = null)
    {
        this.bonusId = _bonusId;
        this.bonusType = _bonusType;
        this.valueIndex = _valueIndex;
        this.fighterId = _fighterId;
    }

    /// <summary>
    /// Sets the value the statue gives for the rolled index.
    /// </summary>
    public void RefreshValue(SculptorStatue _statue)
    {
        this.value = _statue.GetValueForIndex(this.valueIndex);
    }
}
