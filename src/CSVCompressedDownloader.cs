using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;

/// <summary>
/// Data tables shipped as compressed CSV (GZip of UTF-8 text): each bundle has a copy in
/// Resources (by its name), may be downloaded from its url into the data folder, and is read as
/// first column -> remaining columns (the header row included, under its first cell).
/// </summary>
[Serializable]
public class CSVCompressedDownloader
{
    [Serializable]
    public class FileBundle
    {
        public string name;
        public string url;
    }

    public List<FileBundle> fileBundles = new List<FileBundle>();

    /// <summary>
    /// The table of bundle _index as shipped in Resources.
    /// </summary>
    public Dictionary<string, string[]> GetDefaultFile(int _index)
    {
        if (_index < 0 || _index >= this.fileBundles.Count)
        {
            return new Dictionary<string, string[]>();
        }
        return ParseDefault(this.fileBundles[_index]);
    }

    /// <summary>
    /// Downloads every bundle with a url (adding _urlSuffix), stores it and hands its table to
    /// _onLoaded; a bundle that fails or has no url is read from the filesystem instead.
    /// </summary>
    public IEnumerator DownloadAll(Action<Dictionary<string, string[]>, string> _onLoaded, string _urlSuffix)
    {
        foreach (FileBundle bundle in this.fileBundles)
        {
            if (string.IsNullOrEmpty(bundle.url))
            {
                this.LoadFromFilesystem(bundle, _onLoaded);
                continue;
            }

            WWW www = new WWW(bundle.url + _urlSuffix);
            yield return www;

            Dictionary<string, string[]> table = null;
            if (string.IsNullOrEmpty(www.error) && www.bytes != null)
            {
                table = TryParse(www.bytes);
                if (table != null)
                {
                    File.WriteAllBytes(GetLocalPath(bundle), www.bytes);
                }
            }

            if (table != null)
            {
                _onLoaded(table, bundle.name);
            }
            else
            {
                this.LoadFromFilesystem(bundle, _onLoaded);
            }
        }
    }

    /// <summary>
    /// The last downloaded copy of the bundle, or the shipped one.
    /// </summary>
    public void LoadFromFilesystem(FileBundle _bundle, Action<Dictionary<string, string[]>, string> _onLoaded)
    {
        Dictionary<string, string[]> table = null;
        string path = GetLocalPath(_bundle);
        if (File.Exists(path))
        {
            table = TryParse(File.ReadAllBytes(path));
        }
        if (table == null)
        {
            table = ParseDefault(_bundle);
        }
        _onLoaded(table, _bundle.name);
    }

    private static string GetLocalPath(FileBundle _bundle)
    {
        return Path.Combine(Application.persistentDataPath, _bundle.name + ".csv.gz");
    }

    private static Dictionary<string, string[]> ParseDefault(FileBundle _bundle)
    {
        TextAsset asset = Resources.Load<TextAsset>(_bundle.name);
        Dictionary<string, string[]> table = asset != null ? TryParse(asset.bytes) : null;
        return table ?? new Dictionary<string, string[]>();
    }

    private static Dictionary<string, string[]> TryParse(byte[] _compressed)
    {
        try
        {
            using (MemoryStream input = new MemoryStream(_compressed))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
            {
                return ParseCsv(reader.ReadToEnd());
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("[CSVCompressedDownloader] Unreadable table: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// CSV with quoted fields ("" for a quote; commas and line breaks allowed inside quotes).
    /// </summary>
    private static Dictionary<string, string[]> ParseCsv(string _text)
    {
        Dictionary<string, string[]> table = new Dictionary<string, string[]>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;

        for (int i = 0; i <= _text.Length; i++)
        {
            char c = i < _text.Length ? _text[i] : '\n';
            if (quoted)
            {
                if (c == '"' && i + 1 < _text.Length && _text[i + 1] == '"')
                {
                    field.Append('"');
                    i++;
                }
                else if (c == '"')
                {
                    quoted = false;
                }
                else
                {
                    field.Append(c);
                }
            }
            else if (c == '"')
            {
                quoted = true;
            }
            else if (c == ',')
            {
                row.Add(field.ToString());
                field.Length = 0;
            }
            else if (c == '\n')
            {
                row.Add(field.ToString().TrimEnd('\r'));
                field.Length = 0;
                if (row.Count > 0 && !string.IsNullOrEmpty(row[0]))
                {
                    table[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
                }
                row.Clear();
            }
            else
            {
                field.Append(c);
            }
        }
        return table;
    }
}
