// Stand-in for Unity's TextAsset: holds a text file's bytes; text decodes them as UTF-8 (a byte-order mark is skipped).
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string _text) { this.m_bytes = Encoding.UTF8.GetBytes(_text ?? ""); }
        internal TextAsset(byte[] _bytes) { this.m_bytes = _bytes ?? new byte[0]; }
        public byte[] bytes { get { return (byte[])this.m_bytes.Clone(); } }
        public string text
        {
            get
            {
                int start = this.m_bytes.Length >= 3 && this.m_bytes[0] == 0xEF && this.m_bytes[1] == 0xBB && this.m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(this.m_bytes, start, this.m_bytes.Length - start);
            }
        }
        public override string ToString() { return this.text; }
    }
}
