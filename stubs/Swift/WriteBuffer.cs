// Working replacement for the Swift framework's WriteBuffer: little-endian binary writer for SerializableData.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Swift
{
    public class WriteBuffer
    {
        private readonly MemoryStream ms = new MemoryStream();
        private readonly BinaryWriter bw;

        public WriteBuffer()
        {
            bw = new BinaryWriter(ms);
        }

        /// <summary>
        /// Exactly the bytes written so far.
        /// </summary>
        public byte[] Data => ms.ToArray();

        public void Write(int v) => bw.Write(v);
        public void Write(bool v) => bw.Write(v);
        public void Write(float v) => bw.Write(v);

        /// <summary>
        /// int byte count (-1 for null), then UTF-8 bytes.
        /// </summary>
        public void Write(string v)
        {
            if (v == null)
            {
                bw.Write(-1);
                return;
            }
            var bytes = Encoding.UTF8.GetBytes(v);
            bw.Write(bytes.Length);
            bw.Write(bytes);
        }

        public void Write(SerializableData v)
        {
            bw.Write(v == null ? -1 : 0);
            v?.SyncWith(this, null);
        }

        /// <summary>
        /// Arrays, lists and dictionaries: int count (-1 for null), then the items (keys before values).
        /// </summary>
        internal void WriteAny(Type t, object v)
        {
            if (t == typeof(int)) Write((int)v);
            else if (t == typeof(bool)) Write((bool)v);
            else if (t == typeof(float)) Write((float)v);
            else if (t == typeof(string)) Write((string)v);
            else if (t.IsEnum) Write(Convert.ToInt32(v));
            else if (typeof(SerializableData).IsAssignableFrom(t)) Write((SerializableData)v);
            else if (v == null) Write(-1);
            else if (v is IDictionary d)
            {
                var g = t.GetGenericArguments();
                Write(d.Count);
                foreach (DictionaryEntry e in d)
                {
                    WriteAny(g[0], e.Key);
                    WriteAny(g[1], e.Value);
                }
            }
            else if (v is IList l && (t.IsArray || t.IsGenericType))
            {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                Write(l.Count);
                foreach (var e in l)
                {
                    WriteAny(et, e);
                }
            }
            else throw new NotSupportedException("cannot serialize " + t);
        }
    }
}
