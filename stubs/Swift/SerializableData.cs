// Working replacement for the Swift framework's SerializableData: one Sync method both writes and reads.
using System;
using System.Collections.Generic;
using System.IO;

namespace Swift
{
    // Layout of one object: int length of its body (-1 for a null object), then the fields in Sync order.
    // A reader that reaches the end of the body keeps the defaults of the remaining fields, so fields
    // appended to Sync later still load from older data.
    public abstract class SerializableData
    {
        private WriteBuffer w;
        private RingBuffer r;
        private int mark; // writing: where the length goes; reading: where the body ends

        protected bool IsWrite => w != null;
        protected WriteBuffer W => w;
        protected RingBuffer R => r;

        protected abstract void Sync();

        internal void SyncWith(WriteBuffer wb, RingBuffer rb)
        {
            w = wb;
            r = rb;
            try
            {
                Sync();
            }
            finally
            {
                w = null;
                r = null;
            }
        }

        protected void BeginSync()
        {
            if (w == null && r == null) throw new InvalidOperationException("Sync outside a buffer");
            if (IsWrite)
            {
                mark = W.Position;
                W.Write(0);
            }
            else
            {
                int len = R.ReadInt();
                if (len < 0 || R.Position + len > R.Length) throw new InvalidDataException("bad object length " + len);
                mark = R.Position + len;
            }
        }

        protected void EndSync()
        {
            if (IsWrite)
            {
                W.Patch(mark, W.Position - mark - 4);
            }
            else
            {
                if (R.Position > mark) throw new InvalidDataException("object read past its end");
                R.Position = mark; // skips fields written by a newer Sync
            }
        }

        private void Val<T>(ref T v)
        {
            if (IsWrite) W.WriteAny(typeof(T), v);
            else if (R.Position < mark) v = (T)R.ReadAny(typeof(T));
        }

        protected void SyncBool(ref bool v) => Val(ref v);
        protected void SyncInt(ref int v) => Val(ref v);
        protected void SyncFloat(ref float v) => Val(ref v);
        protected void SyncEnum<E>(ref E v) where E : struct, Enum => Val(ref v);
        protected void SyncListInt(ref List<int> v) => Val(ref v);
        protected void SyncArrayObj<T>(ref T[] v) where T : SerializableData, new() => Val(ref v);
        // Keys and values may be ints, bools, floats, strings, enums, SerializableData, arrays, lists or
        // dictionaries of those (e.g. Dictionary<int, List<SkillNodeSaveData>>); null values survive.
        protected void SyncDictIObj<K, V>(ref Dictionary<K, V> v) => Val(ref v);
    }
}
