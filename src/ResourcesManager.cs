/*
 * Keeps a count and a capacity for each value of a resource enum, along with a parallel map of
 * scrambled counters. It also converts amounts or durations to hard coins through piecewise step
 * curves. A subclass supplies the options table, Awake publishes the instance, and Initialize must
 * run once with the saved counts and capacities before any adds or spends. TryAdd clamps to
 * capacity, and TrySubstract spends only when the balance covers the cost; when either applies a
 * change, it updates the count dictionary and the scrambled counter and reports through
 * OnResourcesModified. When GameFSM.useScrambledData is set, reads come from the scrambled
 * counters instead of the dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Backup of the default resources values
/// </summary>
[System.Serializable]
public class ResourcesIcons<T> where T : struct, System.IConvertible
{
    public T type;
    public Sprite sprite;
    public Color color;
    /// <summary>
    /// A path under a Resources folder, without its extension, as Resources.Load expects.
    /// </summary>
    public string pathToIconPackTexture;
    /// <summary>
    /// Returns null both when the path is empty and when Resources.Load finds no Texture2D there,
    /// so callers need only a null check.
    /// </summary>
    public Texture2D LoadResourcePackTexture()
    {
        if (string.IsNullOrEmpty(pathToIconPackTexture))
            return null;

        Texture2D tex = Resources.Load<Texture2D>(pathToIconPackTexture);
        if (tex == null)
            return null;
        return tex;
    }
}

/// <summary>
/// Backup of the default resources values
/// </summary>
[System.Serializable]
public class ResourcesOptions<T> where T : struct, System.IConvertible
{
    public T type;
    public int initialCapacity;
    /// <summary>
    /// The curve that ConvertToHardCoin uses for this resource type; it must be set for any type
    /// passed there.
    /// </summary>
    public ResourcesHCStepEquation hardCoinConversion;
    public AudioClip sound;

    public bool isConvertible;
}

[Serializable]
public class ResourcesHCStepEquation
{
    /// <summary>
    /// One point of the curve: xValue is the input threshold and gems is the output at it. Steps
    /// must be in ascending order of xValue for the scan in GetValue to work.
    /// </summary>
    [Serializable]
    public class Step
    {
        public float xValue;
        public float gems;
    }

    public Step[] steps;

    /// <summary>
    /// Maps an input onto the piecewise curve. Below the first step it returns that step's gems as
    /// a flat value; between two steps it interpolates linearly and floors; past the last step it
    /// scales in proportion to the last point and rounds. Example with steps (10,1) and (60,5): an
    /// input of 5 gives 1, 35 gives (35-10)/(50/4)+1 = 3, and 120 gives 120/60*5 = 10.
    /// </summary>
    public int GetValue(float _xValue)
    {
        // With no steps it returns the fixed 9999. A single (1,1) step is treated as the identity
        // and truncates the input, so 7.9 gives 7.
        if (steps == null || steps.Length == 0)
            return 9999;
        else if (steps.Length == 1 && steps[0].xValue == 1f && steps[0].gems == 1f)
            return (int)_xValue;

        // An input of zero costs 0 whatever the steps are; this is checked only after the two
        // special cases above.
        if (_xValue != 0)
        {
            //If the value is less than the first hard coin step,
            // returns the value of that fixed step.
            if (_xValue < steps[0].xValue)
            {
                return (int)steps[0].gems;
            }

            //We increase before and verify if the actual value is less than this one. If it is, we need to do a linear regression between these two points of the graphic
            // and obtain the exact value for the XValue.
            for (int a = 1; a < steps.Length; a++)
            {
                if (_xValue < steps[a].xValue)
                {
                    // The interpolation is written as a slope of x per gem, so dividing the x
                    // distance past the lower step by that slope gives the gems added on top of
                    // the lower step.
                    float f = ((_xValue - steps[a - 1].xValue) / ((steps[a].xValue - steps[a - 1].xValue) / (steps[a].gems - steps[a - 1].gems))) + steps[a - 1].gems;
                    return Mathf.FloorToInt(f);
                }
            }

            //If it doesn't found any step that is bigger than the actual xValue,
            // it means that the x value is ver big, so we converts it with the latest formula.
            float res = _xValue / steps[steps.Length - 1].xValue * steps[steps.Length - 1].gems;
            // Rounds here, unlike the interpolated branch, which floors.
            return Mathf.RoundToInt(res);
        }
        return 0;
    }
}

public abstract class ResourcesManager<T> : MonoBehaviour where T : struct, System.IConvertible
{
    /// <summary>
    /// Listeners get the old and new quantity, plus the transform that caused the change, which may
    /// be null.
    /// </summary>
    public delegate void ResourceModifyHandler(T _resource, int _oldQuantity, int _newQuantity, Transform _source);
    /// <summary>
    /// _needed receives the negative difference from GetResourceDiff: for example, -30 when 50 is
    /// held and 80 is spent.
    /// </summary>
    public delegate void NoResourcesHandler(T _resource, int _needed);

    /// <summary>
    /// Raised by SetResource on every count write, and by ModifyMaxCapacities with equal old and
    /// new values to signal a capacity change.
    /// </summary>
    public event ResourceModifyHandler OnResourcesModified;
    /// <summary>
    /// Raised only by a spend that falls short; nothing is changed in that case.
    /// </summary>
    public event NoResourcesHandler NoResourcesEvent;

    /// <summary>
    /// Set by Awake and cleared by OnDestroy; with several instances, the last one awakened wins.
    /// </summary>
    public static ResourcesManager<T> Instance { get; private set; }
    /// <summary>
    /// Guards Initialize, so that later calls are ignored.
    /// </summary>
    public bool Initialized { get; private set; }
    //--------------------------------------

    //--------------------------------------
    //Getters & Setters --------------------
    private Utils.CryptedData<Dictionary<string, int>> quantities = new Utils.CryptedData<Dictionary<string, int>>(new Dictionary<string, int>());    //Share data here
    /// <summary>
    /// Keyed by enum name; a missing key or a value of 0 means no cap (see GetMaxCapacity). Stays
    /// null until Initialize or OverwriteCapacities supplies it.
    /// </summary>
    private Dictionary<string, int> capacities;

    /// <summary>
    /// Holds the spends recorded by the current public TrySubstract call. It is cleared at the
    /// start of each call and keeps only spends that went through.
    /// </summary>
    public List<ResourcesCollection<T>> LastPayment { get; private set; }

    // Store Hard coins according to earned until a transaction or an offer window appears, and then store hard coins and reset LastPayment
    private bool registerPaymentFlag = true;
    //--------------------------------------

    //--------------------------------------
    //Skipping Time with Hard Coins ---------
    public ResourcesHCStepEquation skipTimeCost;
    /// <summary>
    /// skipTimeCost above and this field are the duration-to-hard-coin curves read by
    /// ConvertToHardCoin(float) and by ConvertToHardCoinForChests, respectively.
    /// </summary>
    public ResourcesHCStepEquation skipTimeCostForChests;

    /// <summary>
    /// A second copy of each count, keyed by resource name. TryAdd and TrySubstract keep it in step
    /// with the dictionary, reads switch to it when GameFSM.useScrambledData is set, and
    /// GetScrambledInt creates entries on demand.
    /// </summary>
    private Dictionary<string, ScrambledInt> scrambledData = new Dictionary<string, ScrambledInt>();

    //--------------------------------------

    protected ResourcesManager() : base()
    {
    }

    /// <summary>
    /// Supplied by the subclass and scanned by GetResourceOption on every lookup.
    /// </summary>
    protected abstract ResourcesOptions<T>[] GetResourceOptions();

    /// <summary>
    /// LastPayment is created here, so TrySubstract cannot run before Awake. DontDestroyOnLoad
    /// keeps the manager and its counts across scene loads.
    /// </summary>
    protected virtual void Awake()
    {
        Instance = this;
        LastPayment = new List<ResourcesCollection<T>>();
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Runs only once; later calls return early. A null resource map is replaced by an empty one,
    /// and then every name of T missing from it is added with 0, so each type has a key afterward.
    /// Capacities are taken as given, even when null.
    /// </summary>
    public virtual void Initialize(Dictionary<string, int> _resources, Dictionary<string, int> _capacities)
    {
        if (Initialized)
        {
            return;
        }

        quantities.StoredValue = _resources;

        capacities = _capacities;

        if (GetQuantities() == null)
        {
            quantities.StoredValue = new Dictionary<string, int>();
        }

        string[] names = Enum.GetNames(typeof(T));
        Dictionary<string, int> quants = GetQuantities();
        foreach (string res in names)
        {
            if (!quants.ContainsKey(res))
            {
                quants.Add(res, 0);
            }
        }
        // Writes the filled map back through the setter.
        SetQuantities(quants);

        Initialized = true;
    }

    /// <summary>
    /// Replaces the counts wholesale, without checking Initialized and without filling in missing
    /// names; scrambled counters are left untouched.
    /// </summary>
    public void OverwriteResources(Dictionary<string, int> _resources)
    {
        quantities.StoredValue = _resources;
    }

    /// <summary>
    /// Fills keys missing from _data with counters seeded from _fallback, then adopts _data itself
    /// as the live map, so the caller's dictionary is the one changed from then on. Keys that
    /// appear only in _data are kept.
    /// </summary>
    public void OverwriteScrambledData(Dictionary<string, ScrambledInt> _data, Dictionary<string, int> _fallback)
    {
        foreach (string key in _fallback.Keys)
        {
            if (!_data.ContainsKey(key))
            {
                _data[key] = new ScrambledInt(_fallback[key]);
            }
        }
        scrambledData = _data;
    }

    public void OverwriteCapacities(Dictionary<string, int> _capacities)
    {
        capacities = _capacities;
    }

    // Getters ------------------------------
    public Dictionary<string, int> GetQuantities(bool _safe = true)
    {
        if (_safe)
        {
            return quantities.StoredValue;
        }
        else
        {
            return quantities.CachedValue;
        }
    }

    public void SetQuantities(Dictionary<string, int> _quantities)
    {
        quantities.StoredValue = _quantities;
    }
    //--------------------------------------

    // Reset --------------------------------
    public void Reset()
    {
        Dictionary<string, int> quant = GetQuantities();
        quant.Clear();
        SetQuantities(quant);
        capacities.Clear();
        ResetAllScrambledInts();
    }

    /// <summary>
    /// Goes through SetResource, so listeners see the drop to 0; the scrambled counter is zeroed
    /// only if it already exists.
    /// </summary>
    public void Reset(T _resource)
    {
        SetResource(_resource, 0, null);
        if (HasScrambledInt(_resource))
        {
            GetScrambledInt(_resource).Assign(0);
        }
    }
    //--------------------------------------

    //Modify Methods -----------------------
    private void AddSkippingCapacity(T _resource, int _quantity, Transform _source = null)
    {
        SetResource(_resource, _quantity, _source);
    }

    /// <summary>
    /// Tries to add the resource in the total amount of resource (considering the max capacity)
    /// </summary>
    /// <param name="_resource">T Resource name</param>
    /// <param name="_quantityToAdd">int Amount to add</param>
    /// <param name="_source"></param>
    /// <param name="_isPayment"></param>
    /// <returns>
    /// Returns the quantity that were added.
    /// 
    /// If the total amount exceedes the cap, returns the actual quantity added.
    /// </returns>
    public int TryAdd(T _resource, int _quantityToAdd, Transform _source = null, bool _isPayment = false, bool _safeMode = true)
    {
        if (_quantityToAdd < 0)
            return 0;

        if (_quantityToAdd == 0)
            return 0;

        int qCurrent = GetResource(_resource);
        int qNew = qCurrent + _quantityToAdd;

        int aAdded = _quantityToAdd;

        if (_safeMode)
        {
            int maxC = GetMaxCapacity(_resource);
            // Clamps to the room that is left: with 90 held, a cap of 100 and 30 added, qNew is
            // 120, so aAdded is 30 - 20 = 10 and the total becomes 100.
            aAdded = (qNew <= maxC) ? _quantityToAdd : (_quantityToAdd - (qNew - maxC));
            if (aAdded > 0)
                AddSkippingCapacity(_resource, aAdded + qCurrent, _source);
        }
        else
        {
            AddSkippingCapacity(_resource, aAdded + qCurrent, _source);
        }

        // scrambledData receives what was added: nothing when the balance is already over its cap
        // (a negative clamped amount would lower it).
        if (HasScrambledInt(_resource))
        {
            GetScrambledInt(_resource).Add(Mathf.Max(0, aAdded));
        }
        else
        {
            SetScrambledInt(_resource, Mathf.Max(0, aAdded));
        }

        // The savings hook receives the requested amount rather than the clamped aAdded, and only
        // for types whose name contains HARD_COIN. HardCoinsSavingsController.Instance is read on
        // every non-zero add, so it must exist.
        if (HardCoinsSavingsController.Instance.AddSavingsWhenEarn() && _resource.ToString().Contains("HARD_COIN") && _isPayment == false)
        {
            HardCoinsSavingsController.Instance.AddHardCoins(_quantityToAdd);  //only if the transaction is not an inGame transaction. this prevents the user from getting more coins for overflowing coins
        }

        return aAdded;
    }

    /// <summary>
    /// Spends the absolute value of _quantity. If the balance covers it, the count drops to the
    /// difference, the scrambled counter drops by the amount, and the spend is logged in
    /// LastPayment while registerPaymentFlag is set; otherwise NoResourcesEvent fires and nothing
    /// changes. It returns the difference either way: 50 held and 80 spent returns -30.
    /// </summary>
    private int TrySubstract(T _resource, int _quantity, Transform _source = null)
    {
        _quantity = Mathf.Abs(_quantity);


        int diff = GetResourceDiff(_resource, _quantity);
        if (diff < 0)
        {
            if (NoResourcesEvent != null)
                NoResourcesEvent.Invoke(_resource, diff);
        }
        else
        {
            SetResource(_resource, diff, _source);

            if (HasScrambledInt(_resource))
            {
                GetScrambledInt(_resource).Subtract(_quantity);
            }
            else
            {
                // Without an existing counter, the new balance is stored directly instead of being
                // subtracted.
                SetScrambledInt(_resource, diff);
            }

            if (registerPaymentFlag)
            {
                LastPayment.Add(new ResourcesCollection<T>(_resource, _quantity));
            }
        }

        // The spend savings hook runs only when the spend went through.
        if (diff >= 0 && HardCoinsSavingsController.Instance.AddSavingsWhenSpend() && _resource.ToString().Contains("HARD_COIN"))
        {
            HardCoinsSavingsController.Instance.AddHardCoins(_quantity);
        }

        return diff;
    }

    /// <summary>
    /// Items are spent one after another and each is checked on its own, so an item that falls
    /// short leaves the earlier spends in place. The returned array holds each item's difference,
    /// in the same order as the input.
    /// </summary>
    public ResourcesCollection<T>[] TrySubstract(ResourcesCollection<T>[] _resources, Transform _source = null)
    {
        ResourcesCollection<T>[] result = new ResourcesCollection<T>[_resources.Length];

        int i = 0;
        // Turning the flag on and clearing LastPayment first makes LastPayment hold just this
        // call's spends; the flag is turned off again before returning.
        registerPaymentFlag = true;
        LastPayment.Clear();

        foreach (ResourcesCollection<T> res in _resources)
        {
            int diff = TrySubstract(res.type, res.quantity, _source);

            result[i] = new ResourcesCollection<T>(res.type, diff);
            i++;
        }

        registerPaymentFlag = false;

        return result;
    }

    public ResourcesCollection<T> TrySubstract(ResourcesCollection<T> _resource, Transform _source = null)
    {
        // Null input returns null without touching LastPayment.
        if (_resource == null)
        {
            return null;
        }
        ResourcesCollection<T> result = new ResourcesCollection<T>();
        registerPaymentFlag = true;
        LastPayment.Clear();

        int diff = TrySubstract(_resource.type, _resource.quantity, _source);

        result = new ResourcesCollection<T>(_resource.type, diff);
        registerPaymentFlag = false;

        return result;
    }
    //--------------------------------------

    // Getters ------------------------------
    /// <summary>
    /// Gets the current amount of resource
    /// </summary>
    /// <param name="_resource">string Resource name</param>
    /// <returns>Returns the actual quantity</returns>
    public int GetResource(T _resource, bool _safe = true)
    {
        if (GameFSM.useScrambledData)
        {
            if (HasScrambledInt(_resource))
            {
                return GetScrambledInt(_resource).GetUnsafeValue();
            }
            else
            {
                return 0;
            }
        }

        string resourceStr = _resource.ToString();
        Dictionary<string, int> quants = GetQuantities(_safe);
        if (quants != null && quants.ContainsKey(resourceStr))
        {
            return quants[resourceStr];
        }
        return 0;
    }

    public Dictionary<string, int> GetAllResources(bool _safe = true)
    {
        return GetQuantities(_safe);
    }

    public Dictionary<string, ScrambledInt> GetScrambledData()
    {
        return scrambledData;
    }

    /// <summary>
    /// Gets the maximum available capacity of a resource
    /// </summary>
    /// <param name="_resource">string Resource name</param>
    /// <returns>Returns the capacity</returns>
    public int GetMaxCapacity(T _resource)
    {
        int capacity = 0;
        string resourceStr = _resource.ToString();

        if (capacities != null && capacities.ContainsKey(resourceStr))
        {
            capacity = capacities[resourceStr];
            if (capacity == 0)
            {
                capacity = int.MaxValue;
            }
        }
        else
        {
            capacity = int.MaxValue;
        }
        return capacity;
    }

    /// <summary>
    /// Adds to the existing caps instead of replacing them. With a previous entry, the change is
    /// the difference: previous 20 and new 50 raises the cap by 30. Without one, the full amount is
    /// added. Entries with a quantity of 0 are skipped. Each key must already exist in capacities,
    /// and _previousCapacities, when given, must be aligned by index and at least as long as
    /// _newCapacities.
    /// </summary>
    public void ModifyMaxCapacities(ResourcesCollection<T>[] _newCapacities, ResourcesCollection<T>[] _previousCapacities = null)
    {
        for (int i = 0; i < _newCapacities.Length; i++)
        {
            ResourcesCollection<T> item = _newCapacities[i];
            ResourcesCollection<T> previousItem = null;
            if (_previousCapacities != null)
            {
                previousItem = _previousCapacities[i];
            }

            if (item.quantity != 0)
            {
                if (previousItem != null)
                {
                    capacities[item.type.ToString()] += (item.quantity - previousItem.quantity);
                }
                else
                {
                    capacities[item.type.ToString()] += item.quantity;
                }
                //Notify the Resource Bar that the maximum of this Resource changed (if it's in the screen).
                if (OnResourcesModified != null)
                {
                    // Passes the same count as both old and new, with this manager's transform as
                    // the source.
                    OnResourcesModified.Invoke(item.type, GetResource(item.type), GetResource(item.type), transform);
                }
            }
        }
    }
    //--------------------------------------

    // Checkers -----------------------------
    public bool HasEnoughResource(T _resource, int _quantity)
    {
        return GetResourceDiff(_resource, _quantity) >= 0;
    }

    public bool HasEnoughResource(string _resource, int _quantity)
    {
        return GetResourceDiff(_resource, _quantity) >= 0;
    }

    /// <summary>
    /// Returns false as soon as any item's difference is negative; an empty array gives true.
    /// </summary>
    public bool HasEnoughResources(ResourcesCollection<T>[] _resources)
    {
        bool res = true;
        foreach (ResourcesCollection<T> value in GetResourcesDiff(_resources))
        {
            if (value.quantity < 0)
            {
                res = false;
                break;
            }
        }
        return res;
    }

    /// <summary>
    /// Keys must be names of T, since GetResourcesDiff parses each one.
    /// </summary>
    public bool HasEnoughResources(Dictionary<string, int> _resources)
    {
        bool res = true;
        foreach (ResourcesCollection<T> value in GetResourcesDiff(_resources))
        {
            if (value.quantity < 0)
            {
                res = false;
                break;
            }
        }
        return res;
    }
    //--------------------------------------

    // Analyzers ----------------------------
    public float GetCapacityDiff(T _resource, int _quantityToAdd)
    {
        int qCurrent = GetResource(_resource);

        float diff = GetMaxCapacity(_resource) - (qCurrent + _quantityToAdd);
        return diff;
    }

    public int GetResourceDiff(T _resource, int _quantity)
    {
        return GetResourceDiff(_resource.ToString(), _quantity);
    }

    /// <summary>
    /// A negative request returns int.MaxValue, so it always counts as affordable. When scrambled
    /// data is in use and the resource has a counter, the counter is read. Otherwise the dictionary
    /// is read, so a resource without a counter still uses its dictionary count here, unlike in
    /// GetResource.
    /// </summary>
    public int GetResourceDiff(string _resource, int _quantity)
    {
        if (_quantity < 0)
        {
            return int.MaxValue;
        }
        if (GameFSM.useScrambledData && HasScrambledInt(_resource))
        {
            int res = GetScrambledInt(_resource).GetUnsafeValue() - _quantity;
            return res;
        }
        else
        {
            // A resource with no entry is held at 0, so any positive amount falls short.
            int res = -_quantity;
            if (GetQuantities() != null && GetQuantities().ContainsKey(_resource))
            {
                res = GetQuantities()[_resource] - _quantity;
            }
            return res;
        }
    }

    public ResourcesCollection<T>[] GetResourcesDiff(ResourcesCollection<T>[] _resources)
    {
        ResourcesCollection<T>[] diffs = new ResourcesCollection<T>[_resources.Length];
        for (int i = 0; i < _resources.Length; i++)
        {
            ResourcesCollection<T> resource = _resources[i];
            int diff = GetResourceDiff(resource.type, resource.quantity);
            ResourcesCollection<T> newResource = new ResourcesCollection<T>(resource.type, diff);
            diffs[i] = newResource;
        }
        return diffs;
    }

    public ResourcesCollection<T> GetResourcesDiff(ResourcesCollection<T> _resources)
    {

        int diff = GetResourceDiff(_resources.type, _resources.quantity);
        return new ResourcesCollection<T>(_resources.type, diff);

    }
    /// <summary>
    /// Enum.Parse throws for any key that is not a name of T; the output order follows the
    /// dictionary's enumeration.
    /// </summary>
    public ResourcesCollection<T>[] GetResourcesDiff(Dictionary<string, int> _resources)
    {
        ResourcesCollection<T>[] diffs = new ResourcesCollection<T>[_resources.Count];
        int i = 0;
        foreach (KeyValuePair<string, int> item in _resources)
        {
            int diff = GetResourceDiff(item.Key, item.Value);
            T type = (T)Enum.Parse(typeof(T), item.Key);
            ResourcesCollection<T> newResource = new ResourcesCollection<T>(type, diff);
            diffs[i] = newResource;
            i++;
        }
        return diffs;
    }
    //--------------------------------------

    // Private Utils ------------------------
    private void SetResource(T _resource, int _quantity, Transform _source)
    {
        if (GetQuantities() == null)
        {
            return;
        }

        Dictionary<string, int> quants = GetQuantities();

        string resourceStr = _resource.ToString();
        if (!quants.ContainsKey(resourceStr))
        {
            quants.Add(resourceStr, 0);
        }
        int oldQuantity = quants[resourceStr];
        quants[resourceStr] = _quantity;
        SetQuantities(quants);

        if (OnResourcesModified != null)
        {
            OnResourcesModified.Invoke(_resource, oldQuantity, _quantity, _source);
        }

    }
    //--------------------------------------

    public void ResetAllScrambledInts()
    {
        string[] names = Enum.GetNames(typeof(ResourceTypes));
        if (names != null && names.Length > 0)
        {
            for (int i = 0; i < names.Length; i++)
            {
                if (HasScrambledInt(names[i]))
                {
                    GetScrambledInt(names[i]).Assign(0);
                }
            }
        }
    }

    public bool HasScrambledInt(string _resourceStr)
    {
        return scrambledData.ContainsKey(_resourceStr);
    }

    public bool HasScrambledInt(T _resource)
    {
        return scrambledData.ContainsKey(_resource.ToString());
    }

    public ScrambledInt GetScrambledInt(T _resource)
    {
        return GetScrambledInt(_resource.ToString());
    }

    /// <summary>
    /// Never returns null. A missing or null entry is created, seeded from the stored dictionary
    /// count when there is one and from 0 otherwise, and saved into the map, so HasScrambledInt
    /// returns true afterward. For example, a name with no counter but a stored count of 40 gets a
    /// new counter holding 40. Requires quantities.StoredValue to be non-null.
    /// </summary>
    public ScrambledInt GetScrambledInt(string _resourceStr)
    {
        ScrambledInt data = null;

        if (scrambledData.ContainsKey(_resourceStr))
        {
            data = scrambledData[_resourceStr];
        }
        else
        {
            data = null;
        }

        if (data == null && quantities.StoredValue.ContainsKey(_resourceStr))
        {
            data = new ScrambledInt(quantities.StoredValue[_resourceStr]);
            scrambledData[_resourceStr] = data;
        }

        if (data == null)
        {
            data = new ScrambledInt(0);
            scrambledData[_resourceStr] = data;
        }

        return data;
    }

    public void SetScrambledInt(T _keyResource, int _value)
    {
        SetScrambledInt(_keyResource.ToString(), _value);
    }

    /// <summary>
    /// Updates an existing counter in place through Assign rather than replacing the object.
    /// </summary>
    public void SetScrambledInt(string _key, int _value)
    {
        if (scrambledData.ContainsKey(_key))
        {
            scrambledData[_key].Assign(_value);
        }
        else
        {
            scrambledData.Add(_key, new ScrambledInt(_value));
        }
    }

    /// <summary>
    /// Returns the first options entry whose type equals _type, or null when none matches.
    /// </summary>
    public ResourcesOptions<T> GetResourceOption(T _type)
    {
        ResourcesOptions<T> opt = null;
        foreach (ResourcesOptions<T> o in GetResourceOptions())
        {
            if (o.type.Equals(_type))
            {
                opt = o;
                break;
            }
        }
        return opt;
    }

    /// <summary>
    /// Sums the per-item conversions and skips zero quantities. Each item is converted on its own
    /// curve, so the total is not the curve applied to a summed amount.
    /// </summary>
    public int ConvertToHardCoin(ResourcesCollection<T>[] _costs)
    {
        int result = 0;

        foreach (ResourcesCollection<T> resource in _costs)
        {
            if (resource.quantity == 0)
                continue;

            int hardCoins = ConvertToHardCoin(resource.type, resource.quantity);
            result += hardCoins;
        }

        return result;
    }

    /// <summary>
    /// Negative amounts convert like positive ones. The type must have an options entry with a
    /// curve, because the entry is read directly.
    /// </summary>
    public int ConvertToHardCoin(T _type, int _quantity)
    {
        _quantity = Mathf.Abs(_quantity);
        // We get the resource Options
        var opt = GetResourceOption(_type);
        return opt.hardCoinConversion.GetValue(_quantity);
    }

    /// <summary>
    /// Converts a duration through skipTimeCost; the seconds go straight into GetValue, so that
    /// curve's xValue is measured in seconds.
    /// </summary>
    public int ConvertToHardCoin(float _timeInSeconds)
    {
        return skipTimeCost.GetValue(_timeInSeconds);
    }

    public int ConvertToHardCoinForChests(float _timeInSeconds)
    {
        return skipTimeCostForChests.GetValue(_timeInSeconds);
    }
}
