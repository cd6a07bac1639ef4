using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Local save file of one data type: a file under Application.persistentDataPath in the format of
/// the given ConversionMode (see FENLAREXSerializator). The last loaded or overwritten object is
/// kept in LoadedSaveGame.
/// </summary>
public class LocalSaveGame<T> where T : class, new()
{
    private const string EXTENSION = ".sav";

    public static T LoadedSaveGame { get; private set; }

    private static string fileName;

    /// <summary>
    /// Loads the file (the already loaded object unless _ignoreAlreadyLoaded); a missing or
    /// unreadable file gives a fresh object.
    /// </summary>
    public static T Load(string _fileName, ConversionMode _mode, bool _ignoreAlreadyLoaded)
    {
        if (LoadedSaveGame != null && !_ignoreAlreadyLoaded && fileName == _fileName)
        {
            return LoadedSaveGame;
        }

        fileName = _fileName;
        T result = null;
        string path = GetPath(_fileName);
        if (File.Exists(path))
        {
            bool success;
            result = FENLAREXSerializator<T>.TryToDeserialize(File.ReadAllBytes(path), out success, _mode);
            if (!success)
            {
                // An older file may be in another mode.
                result = FENLAREXSerializator<T>.TryToDeserialize(File.ReadAllBytes(path), out success, ConversionMode.None);
            }
            if (!success)
            {
                Debug.LogError("[LocalSaveGame] Could not read " + path);
            }
        }

        if (result == null)
        {
            result = new T();
        }
        LoadedSaveGame = result;
        return result;
    }

    /// <summary>
    /// Replaces the kept object (null forgets it, so the next Load reads the file again).
    /// </summary>
    public static T OverwriteData(T _data)
    {
        LoadedSaveGame = _data;
        return _data;
    }

    /// <summary>
    /// Writes _data (kept from now on) to the file; the write goes through a temporary file so a
    /// failed write leaves the old save.
    /// </summary>
    public static void Save(string _fileName, T _data, ConversionMode _mode)
    {
        if (_data == null)
        {
            return;
        }
        fileName = _fileName;
        LoadedSaveGame = _data;

        byte[] bytes = FENLAREXSerializator<T>.SerializeToBytes(_data, _mode);
        string path = GetPath(_fileName);
        string tempPath = path + ".tmp";
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(tempPath, bytes);
        File.Copy(tempPath, path, true);
        File.Delete(tempPath);
    }

    private static string GetPath(string _fileName)
    {
        return Path.Combine(Application.persistentDataPath, _fileName + EXTENSION);
    }
}
