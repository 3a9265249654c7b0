/*
 * Per-character save record, created from a CsvCharacter row or empty for loading, then given
 * clear progress and reserved nodes. Sync passes every field through the base class's Sync helpers
 * in a fixed order.
 */
using System.Collections.Generic;
using Swift;

namespace Dradavio
{
    /// <summary>
    /// Saved progress of one character (inside GameData's CharacterDic).
    /// </summary>
    public class CharacterData : SerializableData
    {
        private int id;
        private bool unlocked;
        private bool cleared;
        private Difficulty clearMax;
        /// <summary>
        /// Reserved nodes per (int)difficulty; a taken reserve stays as a null entry.
        /// </summary>
        private Dictionary<int, List<SkillNodeSaveData>> reserveDic = new Dictionary<int, List<SkillNodeSaveData>>();

        public bool Unlocked { get => unlocked; set => unlocked = value; }
        public bool Cleared { get => cleared; set => cleared = value; }
        public Difficulty ClearMax { get => clearMax; set => clearMax = value; }
        public Dictionary<int, List<SkillNodeSaveData>> ReserveDic => reserveDic;

        /// <summary>
        /// Leaves id 0, both flags false and clearMax at its default, with an empty reserve
        /// dictionary.
        /// </summary>
        public CharacterData()
        {
        }

        /// <summary>
        /// Only id and the starting unlock flag come from the row; cleared and clearMax keep their
        /// defaults.
        /// </summary>
        public CharacterData(CsvCharacter csv)
        {
            id = csv.id;
            unlocked = csv.unlock;
        }

        protected override void Sync()
        {
            BeginSync();
            SyncInt(ref id);
            SyncBool(ref unlocked);
            SyncBool(ref cleared);
            SyncEnum(ref clearMax);
            SyncDictIObj(ref reserveDic);
            // Replaces a null left by syncing with an empty dictionary, so ReserveDic never
            // returns null after Sync.
            if (reserveDic == null) reserveDic = new Dictionary<int, List<SkillNodeSaveData>>();
            EndSync();
        }
    }
}
