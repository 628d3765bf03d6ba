// Stand-in for UnityEngine's TextAsset: text and raw bytes of a text/binary asset.
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? "");
        }

        // For bundles and the host: an asset holding these bytes.
        internal static TextAsset FromBytes(byte[] bytes, string name)
        {
            var t = new TextAsset();
            t.m_Bytes = bytes ?? new byte[0];
            t.name = name ?? "";
            return t;
        }

        public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }

        // UTF-8, a leading byte-order mark dropped.
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public override string ToString() { return text; }
    }
}
