using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Deterministic random numbers for combat, one stream per seed id. Each stream is seeded at the
/// start of a combat with the match seed, so a replay of the same snapshot draws the same values.
/// </summary>
public static class CombatRandom
{
    private static Dictionary<string, uint> streams = new Dictionary<string, uint>();

    public static void SetSeed(string _seedId, uint _seed, string _caller)
    {
        // The id is mixed in so that streams sharing the match seed do not draw the same values.
        uint state = _seed ^ StableHash(_seedId);
        streams[_seedId] = state == 0 ? 0x9E3779B9u : state;
    }

    /// <summary>
    /// Integer in [min, max), like UnityEngine.Random.Range; min when the range is empty.
    /// </summary>
    public static int Range(string _seedId, int _min, int _max, string _caller)
    {
        if (_max <= _min)
        {
            return _min;
        }
        uint range = (uint)(_max - _min);
        return _min + (int)(Next(_seedId) % range);
    }

    /// <summary>
    /// Float in [min, max].
    /// </summary>
    public static float Range(string _seedId, float _min, float _max, string _caller)
    {
        float t = Next(_seedId) / (float)uint.MaxValue;
        return _min + (_max - _min) * t;
    }

    /// <summary>
    /// Xorshift32 step of the stream. A stream never seeded starts from a value derived from its id.
    /// </summary>
    private static uint Next(string _seedId)
    {
        uint state;
        if (!streams.TryGetValue(_seedId, out state))
        {
            state = StableHash(_seedId);
        }
        state ^= state << 13;
        state ^= state >> 17;
        state ^= state << 5;
        streams[_seedId] = state;
        return state;
    }

    private static uint StableHash(string _text)
    {
        uint hash = 2166136261u;
        if (_text != null)
        {
            foreach (char c in _text)
            {
                hash = (hash ^ c) * 16777619u;
            }
        }
        return hash == 0 ? 1u : hash;
    }
}
