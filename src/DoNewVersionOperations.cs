using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Version checks of the boot: compares version strings ("v.1.4", "1.4.2": the numbers in order)
/// and brings a save written by an older version up to the running one.
/// </summary>
public class DoNewVersionOperations : MonoBehaviour
{
    /// <summary>
    /// True when the save was written by an older (or unknown) version; its version is then
    /// updated so the save is written again.
    /// </summary>
    public bool UpdateVersion(string _newVersion, string _savedVersion)
    {
        if (!string.IsNullOrEmpty(_savedVersion) && !this.IsVersionGreater(_newVersion, _savedVersion))
        {
            return false;
        }

        Debug.Log(string.Format("[DoNewVersionOperations] Save from {0} updated to {1}", _savedVersion ?? "none", _newVersion));
        if (GameFSM.gameData != null)
        {
            GameFSM.gameData.gameVersion = _newVersion;
        }
        return true;
    }

    /// <summary>
    /// True when _version1 is later than _version2; a missing part counts as 0 and an empty
    /// version as the oldest.
    /// </summary>
    public bool IsVersionGreater(string _version1, string _version2)
    {
        List<int> a = ParseVersion(_version1);
        List<int> b = ParseVersion(_version2);
        int length = Math.Max(a.Count, b.Count);
        for (int i = 0; i < length; i++)
        {
            int partA = i < a.Count ? a[i] : 0;
            int partB = i < b.Count ? b[i] : 0;
            if (partA != partB)
            {
                return partA > partB;
            }
        }
        return false;
    }

    private static List<int> ParseVersion(string _version)
    {
        List<int> parts = new List<int>();
        if (string.IsNullOrEmpty(_version))
        {
            return parts;
        }
        foreach (string token in _version.Split('.', '-', '_', ' '))
        {
            string digits = string.Empty;
            foreach (char c in token)
            {
                if (char.IsDigit(c))
                {
                    digits += c;
                }
            }
            if (digits.Length > 0)
            {
                parts.Add(int.Parse(digits));
            }
        }
        return parts;
    }
}
