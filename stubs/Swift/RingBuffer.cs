// Working replacement for the Swift framework's RingBuffer: reads back what a WriteBuffer wrote.
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Swift
{
    public class RingBuffer
    {
        private readonly MemoryStream ms;
        private readonly BinaryReader br;

        public RingBuffer(byte[] data)
        {
            ms = new MemoryStream(data, false);
            br = new BinaryReader(ms);
        }

        internal int Position => (int)ms.Position;

        internal int Length => (int)ms.Length;

        public int ReadInt() => br.ReadInt32();
        public bool ReadBool() => br.ReadBoolean();
        public float ReadFloat() => br.ReadSingle();

        public string ReadString()
        {
            int n = ReadInt();
            if (n == -1) return null;
            if (n < 0 || n > Length - Position) throw new InvalidDataException("bad string length " + n);
            return Encoding.UTF8.GetString(br.ReadBytes(n));
        }

        public T Read<T>() where T : SerializableData, new() => (T)ReadData(typeof(T));

        private SerializableData ReadData(Type t)
        {
            if (ReadInt() == -1) return null;
            var d = (SerializableData)Activator.CreateInstance(t, true);
            d.SyncWith(null, this);
            return d;
        }

        internal object ReadAny(Type t)
        {
            if (t == typeof(int)) return ReadInt();
            if (t == typeof(bool)) return ReadBool();
            if (t == typeof(float)) return ReadFloat();
            if (t == typeof(string)) return ReadString();
            if (t.IsEnum) return Enum.ToObject(t, ReadInt());
            if (typeof(SerializableData).IsAssignableFrom(t)) return ReadData(t);
            int n = ReadInt();
            if (n == -1) return null;
            if (n < 0 || n > Length - Position) throw new InvalidDataException("bad count " + n);
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var a = Array.CreateInstance(et, n);
                for (int i = 0; i < n; i++)
                {
                    a.SetValue(ReadAny(et), i);
                }
                return a;
            }
            var g = t.GetGenericArguments();
            var c = Activator.CreateInstance(t);
            if (c is IDictionary d)
            {
                for (int i = 0; i < n; i++)
                {
                    var k = ReadAny(g[0]);
                    d[k] = ReadAny(g[1]);
                }
            }
            else if (c is IList l)
            {
                for (int i = 0; i < n; i++)
                {
                    l.Add(ReadAny(g[0]));
                }
            }
            else throw new NotSupportedException("cannot deserialize " + t);
            return c;
        }
    }
}
