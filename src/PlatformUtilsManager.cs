using UnityEngine;

/// <summary>
/// Device queries of the boot checks, answered by the native platform plug-in.
/// </summary>
public static class PlatformUtilsManager
{
    /// <summary>
    /// Free bytes on the device's storage holding the game's data folder.
    /// </summary>
    public static ulong GetFileSystemFreeSpace()
    {
        return (ulong)PlatformUtilsPlugin.GetAvailableBytes(Application.persistentDataPath);
    }
}
