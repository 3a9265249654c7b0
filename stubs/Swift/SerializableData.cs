// Working replacement for the Swift framework's SerializableData: one Sync method both writes and reads.
using System;
using System.Collections.Generic;

namespace Swift
{
    /// <summary>
    /// Layout of one object: int 0 (-1 for a null object, see WriteBuffer.Write), then the fields in Sync order.
    /// </summary>
    public abstract class SerializableData
    {
        private WriteBuffer w;
        private RingBuffer r;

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
        }

        protected void EndSync()
        {
        }

        private void Val<T>(ref T v)
        {
            if (IsWrite) W.WriteAny(typeof(T), v);
            else v = (T)R.ReadAny(typeof(T));
        }

        protected void SyncBool(ref bool v) => Val(ref v);
        protected void SyncInt(ref int v) => Val(ref v);
        protected void SyncFloat(ref float v) => Val(ref v);
        protected void SyncEnum<E>(ref E v) where E : struct, Enum => Val(ref v);
        protected void SyncListInt(ref List<int> v) => Val(ref v);
        protected void SyncArrayObj<T>(ref T[] v) where T : SerializableData, new() => Val(ref v);
        /// <summary>
        /// Keys and values may be ints, bools, floats, strings, enums, SerializableData, arrays, lists or
        /// dictionaries of those (e.g. Dictionary&lt;int, List&lt;SkillNodeSaveData&gt;&gt;); null values survive.
        /// </summary>
        protected void SyncDictIObj<K, V>(ref Dictionary<K, V> v) => Val(ref v);
    }
}
