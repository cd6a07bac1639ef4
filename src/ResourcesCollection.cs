/*
 * Pairs a resource type of value type T with an integer quantity, and offers static helpers over
 * single entries or arrays: building a string-keyed dictionary, checking that no quantity is
 * negative, and zeroing positive quantities in place.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ResourcesCollection<T> where T : struct, IConvertible
{
    public T type;
    public int quantity;

    #region CONSTRUCTORS
    public ResourcesCollection() { }

    public ResourcesCollection(T _type, int _quantity)
    {
        type = _type;
        quantity = _quantity;
    }
    #endregion

    #region STATIC METHODS
    /// <summary>
    /// Keys come from type.ToString(), so two entries of the same type make Dictionary.Add throw an
    /// ArgumentException.
    /// </summary>
    public static Dictionary<string, int> ToDictionary(ResourcesCollection<T>[] _resources)
    {
        Dictionary<string, int> dic = new Dictionary<string, int>();

        foreach(var res in _resources)
        {
            dic.Add(res.type.ToString(), res.quantity);
        }

        return dic;
    }

    /// <summary>
    /// Zero counts as positive here: only a quantity below 0 returns false, and an empty array
    /// returns true.
    /// </summary>
    public static bool AllPositives(ResourcesCollection<T>[] _resources)
    {
        foreach (var res in _resources)
        {
            if (res.quantity < 0)
                return false;
        }

        return true;
    }

    public static bool AllPositives(ResourcesCollection<T> _resources)
    {
        return _resources.quantity >= 0;
    }

    /// <summary>
    /// Entries are class instances, so setting quantity inside the loop changes the caller's
    /// objects; zero and negative quantities are kept.
    /// </summary>
    public static void CleanPositives(ResourcesCollection<T>[] _resources)
    {
        foreach (var res in _resources)
        {
            if (res.quantity > 0)
                res.quantity = 0;
        }
    }

    public static void CleanPositives(ResourcesCollection<T> _resource)
    {
        if(_resource.quantity > 0)
            _resource.quantity = 0;
    }
    #endregion
}
