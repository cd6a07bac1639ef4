using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Device queries of the boot checks.
/// </summary>
public static class PlatformUtilsManager
{
    /// <summary>
    /// Free bytes on the drive holding the game's data folder.
    /// </summary>
    public static ulong GetFileSystemFreeSpace()
    {
        string path = Application.persistentDataPath;
        if (string.IsNullOrEmpty(path))
        {
            path = Directory.GetCurrentDirectory();
        }
        DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
        return (ulong)drive.AvailableFreeSpace;
    }
}
