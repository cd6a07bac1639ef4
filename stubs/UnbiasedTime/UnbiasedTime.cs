// Stand-in for the UnbiasedTime plug-in component: the machine clock (there is no separate
// tamper-proof device clock here).
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
    public DateTime UtcNow()
    {
        return DateTime.UtcNow;
    }
}
