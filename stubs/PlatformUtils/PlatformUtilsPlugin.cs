// Stand-in for the native platform-utils plug-in behind the game's PlatformUtilsManager (the device's storage query):
// the free bytes of the drive holding a path, read from this machine. Stand-in-only: reportedFreeBytes, when set, is
// what the device reports instead (a test's full device); EngineLoop.Reset clears it.
using System.IO;
using UnityEngine;

public static class PlatformUtilsPlugin
{
    public static long? reportedFreeBytes;

    static PlatformUtilsPlugin()
    {
        EngineLoop.OnReset += () => reportedFreeBytes = null;
    }

    public static long GetAvailableBytes(string _path)
    {
        if (reportedFreeBytes.HasValue)
        {
            return reportedFreeBytes.Value;
        }
        if (string.IsNullOrEmpty(_path))
        {
            _path = Directory.GetCurrentDirectory();
        }
        return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(_path))).AvailableFreeSpace;
    }
}
