/*
 * Tracks one enum-typed score. Subclasses turn a raw value into points and a medal, and the
 * constructors store the saved value, points and medal. Value starts at 0 and changes only through
 * AddOrSubstractValue, which raises OnScoreChange. IsNewRecord compares the current points,
 * optionally times Multiplier, with the stored points. NorrizaScoreSystem keeps scores in a
 * dictionary keyed by the enum name, and BanInfo is a serializable record of ban state.
 */
using System;

public abstract class NorrizaScore<E> where E : struct, IConvertible, IComparable, IFormattable
{
    public enum MeasureTypeEnum
    {
        TIME,
        DISTANCE,
        UNIT,               // for scores that doesn't require specific measurements.
        NONE
    }

    public enum MedalTypes
    {
        GOLD,
        SILVER,
        BRONZE,
        NONE
    }

    public delegate void ScoreChangeHandler(NorrizaScore<E> _norrizaScore);

    [System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
    private ScoreChangeHandler onScoreChange;

    #region Renamed Accessors
    public event ScoreChangeHandler OnScoreChange
    {
        add
        {
            // Retries until CompareExchange finds the field still holding the snapshot, so a
            // handler added concurrently is not lost; remove below works the same way.
            ScoreChangeHandler Handler = onScoreChange;
            ScoreChangeHandler Comparand;
            do
            {
                Comparand = Handler;
                Handler = System.Threading.Interlocked.CompareExchange(ref onScoreChange, Comparand + value, Comparand);
            } while (Handler != Comparand);
        }
        remove
        {
            ScoreChangeHandler Handler = onScoreChange;
            ScoreChangeHandler Comparand;
            do
            {
                Comparand = Handler;
                Handler = System.Threading.Interlocked.CompareExchange(ref onScoreChange, Comparand - value, Comparand);
            } while (Handler != Comparand);
        }
    }
    #endregion

    protected abstract int CalculateScorePoints(float _value);
    public abstract MedalTypes GetMedal(float _value);

    // get the enum value from the base class
    public E ScoreType { get; private set; }
    public MeasureTypeEnum MeasureType { get; private set; }
    
    public float Value { get; private set; }
    public float OriginalValue { get; private set; }
    public int OriginalPoints { get; private set; }
    public int Multiplier { get; private set; }
    public bool HighestIsBetter { get; private set; }
    public MedalTypes OriginalMedal { get; private set; }

    /// <summary>
    /// Calls the other constructor with 0 points, then replaces them with points computed from the
    /// original value; this virtual call runs before any subclass constructor body.
    /// </summary>
    public NorrizaScore(E _type, MeasureTypeEnum _measureType, float _originalValue, bool _highestIsBetter ) : this(_type, _measureType, _originalValue, 0, _highestIsBetter)
    {
        // overrided in constructor in order to instantiate the score without any previous value.
        OriginalPoints = CalculateScorePoints(_originalValue);
    }
    public NorrizaScore(E _type, MeasureTypeEnum _measureType, float _originalValue, int _originalPoints, bool _highestIsBetter )
    {
        // The struct constraint also admits structs that are not enums, so the enum requirement is
        // checked at run time.
        if( !typeof(E).IsEnum )
        {
            throw new System.ArgumentException( "E must be an enumerated type" );
        }

        ScoreType = _type;
        MeasureType = _measureType;
        OriginalValue = _originalValue;
        OriginalPoints = _originalPoints;
        Value = 0.0f;      // default value to measure changes. No original value stored here as second constructor can receive points as parameter, so value could be equal 0.
        Multiplier = 1;
        HighestIsBetter = _highestIsBetter;

        // GetMedal is abstract too, so the subclass override runs here before the subclass's own
        // constructor body.
        OriginalMedal = GetMedal( OriginalValue );
    }

    #region API
    public void SetMultiplier(int _multiplier)
    {
        // Zero or negative values are ignored, so Multiplier never drops below 1.
        if( _multiplier <= 0 )
        {
            return;
        }
        Multiplier = _multiplier;
    }
    public bool IsNewRecord(bool _affectMultiplier = false)
    {
        bool isNewRecord = false;

        int savedPoints = OriginalPoints;
        int newPoints = GetPoints(_affectMultiplier);

        // Strictly greater, so equal points are no record. Example: with 100 stored points, a
        // current 60 points and a multiplier of 2 gives 120, which counts only when
        // _affectMultiplier is true; the stored points are never multiplied.
        isNewRecord = newPoints > savedPoints;

        return isNewRecord;
    }

    // Special method to increase values that are note computed by the other measures & values content
    // Useful for special talents that doesn't have original currentValue, that could start from no currentValue, because values could be negative.
    public void AddOrSubstractValue(float _quantity)
    {
        // No clamping: Value may go below zero, and the event fires even when _quantity is 0.
        Value += _quantity;

        if(onScoreChange != null)
        {
            onScoreChange(this);
        }
    }

    public int GetPoints(bool _affectMultiplier)
    {
        int points = CalculateScorePoints(Value);
        if(_affectMultiplier)
        {
            points *= Multiplier;
        }

        return points;
    }

    public override string ToString()
    {
        return string.Format("[NorrizaScore: ScoreType={0}, Value={1}, Points={2}, Multiplier=x{3}]", ScoreType, Value, CalculateScorePoints(Value), Multiplier);
    }

    public string GetKey()
    {
        // The enum name is the dictionary key that AddScore and GetScore use.
        return ScoreType.ToString();
    }

    public MedalTypes GetCurrentMedal()
    {
        return GetMedal( Value );
    }
    #endregion
}

public class NorrizaScoreSystem<T> : UnityEngine.MonoBehaviour where T : struct, IConvertible, IComparable, IFormattable
{

    protected System.Collections.Generic.Dictionary<string, NorrizaScore<T>> scores = new System.Collections.Generic.Dictionary<string, NorrizaScore<T>>();

    public NorrizaScore<T> AddScore(NorrizaScore<T> _newScore)
    {
        // A score whose key is already present is not stored, yet it is still returned to the
        // caller.
        if (!scores.ContainsKey(_newScore.GetKey()))
        {
            scores.Add(_newScore.ScoreType.ToString(), _newScore);
        }

        return _newScore;
    }

    public NorrizaScore<T> GetScore(T _type)
    {
        if (scores.ContainsKey(_type.ToString()))
        {
            return scores[_type.ToString()];
        }
        return null;
    }

    public void ResetScores()
    {
        scores.Clear();
    }

    public System.Collections.Generic.Dictionary<string, NorrizaScore<T>> GetScores()
    {
        // Returns the live dictionary, so changes made by callers alter this system's scores.
        return scores;
    }
}


[System.Serializable]
public class BanInfo
{
    public bool banned;
    public BanType banType;
    public BanReason banReason;
    public int banMinutes;
    public System.DateTime banStart;
    public System.TimeSpan remainingTime;
}
