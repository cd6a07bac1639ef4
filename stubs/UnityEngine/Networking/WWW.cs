// Stand-in for Unity's WWW, WWWForm and Networking.UnityWebRequest: there is no network here. A request to an
// http(s) URL finishes at once with the error "no network"; a file:// URL (or a plain path) reads the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> fields = new List<KeyValuePair<string, byte[]>>();
        public Dictionary<string, string> headers { get; } = new Dictionary<string, string>();
        public byte[] data
        {
            // Field values are concatenated raw in this stub, with no field names, separators or
            // form encoding; Unity builds a url-encoded or multipart request body.
            get
            {
                List<byte> all = new List<byte>();
                foreach (KeyValuePair<string, byte[]> f in this.fields) all.AddRange(f.Value);
                return all.ToArray();
            }
        }
        public void AddField(string _fieldName, string _value) { this.fields.Add(new KeyValuePair<string, byte[]>(_fieldName, Encoding.UTF8.GetBytes(_value ?? string.Empty))); }
        public void AddField(string _fieldName, int _i) { this.AddField(_fieldName, _i.ToString()); }
        public void AddBinaryData(string _fieldName, byte[] _contents) { this.fields.Add(new KeyValuePair<string, byte[]>(_fieldName, _contents ?? new byte[0])); }
        /// <summary>
        /// The file name and MIME type are ignored in this stub; Unity writes them into the
        /// multipart body.
        /// </summary>
        public void AddBinaryData(string _fieldName, byte[] _contents, string _fileName) { this.AddBinaryData(_fieldName, _contents); }
        public void AddBinaryData(string _fieldName, byte[] _contents, string _fileName, string _mimeType) { this.AddBinaryData(_fieldName, _contents); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        public const string NoNetwork = "no network";

        /// <summary>
        /// The request runs to completion inside the constructor, so isDone is already true on
        /// return; Unity's WWW runs asynchronously.
        /// </summary>
        public WWW(string _url) { this.Fetch(_url); }
        /// <summary>
        /// The form, post data and headers passed to these constructors are ignored here; every
        /// request is fetched as a plain read of the URL.
        /// </summary>
        public WWW(string _url, WWWForm _form) { this.Fetch(_url); }
        public WWW(string _url, byte[] _postData) { this.Fetch(_url); }
        public WWW(string _url, byte[] _postData, Dictionary<string, string> _headers) { this.Fetch(_url); }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public float progress { get { return this.isDone ? 1f : 0f; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(this.bytes); } }
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(this.bytes); return t; } }
        public override bool keepWaiting { get { return !this.isDone; } }

        private void Fetch(string _url)
        {
            this.url = _url;
            string error;
            this.bytes = Fetcher.Read(_url, out error) ?? new byte[0];
            this.error = error;
            this.isDone = true;
        }

        public static string EscapeURL(string _s) { return EscapeURL(_s, Encoding.UTF8); }

        /// <summary>Form-style escaping as Unity does it: spaces become '+', other reserved bytes %xx.</summary>
        public static string EscapeURL(string _s, Encoding _e)
        {
            if (_s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in _e.GetBytes(_s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string _s) { return _s == null ? null : Uri.UnescapeDataString(_s.Replace('+', ' ')); }
        public void Dispose() { }
    }

    internal static class Fetcher
    {
        /// <summary>The file's bytes for file:// URLs and paths; an http(s) URL gets the error "no network".</summary>
        public static byte[] Read(string _url, out string _error)
        {
            _error = null;
            if (string.IsNullOrEmpty(_url)) { _error = "malformed URL"; return null; }
            if (_url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || _url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || _url.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase))
            {
                _error = WWW.NoNetwork;
                return null;
            }
            string path = _url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(_url.Substring(7)) : _url;
            try { return File.ReadAllBytes(path); }
            catch (Exception e) { _error = e.Message; return null; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(this.data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        public UnityWebRequest(string _url) { this.url = _url; }
        public string url { get; set; }
        /// <summary>
        /// This stub always gives a new request a DownloadHandler; Unity's constructor that takes
        /// only a URL attaches none, so downloadHandler is null there.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get { return this.error != null; } }

        public static UnityWebRequest Get(string _uri) { return new UnityWebRequest(_uri); }

        /// <summary>Completes at once: the file's data, or the error "no network" for the network.</summary>
        public AsyncOperation SendWebRequest()
        {
            string error;
            this.downloadHandler.data = Fetcher.Read(this.url, out error) ?? new byte[0];
            this.error = error;
            this.isDone = true;
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        public void Dispose() { }
    }
}
