// Stand-in for the UnbiasedTime plug-in component: the machine clock (there is no separate
// tamper-proof device clock here), plus the time the host lets pass (its wait command).
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
    /// <summary>Time added to the machine clock: seconds the host has let pass.</summary>
    public static TimeSpan offset = TimeSpan.Zero;

    public DateTime UtcNow()
    {
        return DateTime.UtcNow + offset;
    }
}
