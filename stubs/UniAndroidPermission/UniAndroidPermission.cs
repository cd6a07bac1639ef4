// Stand-in for the UniAndroidPermission plug-in: a device that grants every permission asked.
using System;
using UnityEngine;

public enum AndroidPermission
{
    ACCESS_FINE_LOCATION,
    NET_WIFI_STATE
}

public class UniAndroidPermission : MonoBehaviour
{
    public static bool IsPermitted(AndroidPermission _permission)
    {
        return true;
    }

    /// <summary>The player allows: the allow callback runs.</summary>
    public static void RequestPremission(AndroidPermission _permission, Action _onAllow, Action _onDeny)
    {
        if (_onAllow != null)
        {
            _onAllow();
        }
    }
}

namespace UniAndroidPermissionPlugin
{
    /// <summary>The plug-in's namespace, which the game imports; nothing in it is called.</summary>
    internal static class PluginNamespace
    {
    }
}
