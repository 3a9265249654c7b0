/*
 * Holds the player's persistent profile: per-character records, unlock lists for organs,
 * difficulties, endless difficulties and modes, discovered skill nodes, fun-mode bans, and audio,
 * display and effect settings. One shared instance is installed with SetData and read everywhere
 * through GetData. Init fills a brand-new profile from the character CSV and the OS culture, while
 * Sync writes or reads every field in one fixed order behind a version string. Each Unlock method
 * returns true only on the first unlock, and the Is* queries combine the saved lists with CSV
 * flags. SetAlphaData precomputes per-node effect colours from a player's skill brains, and
 * GetAlpha serves them.
 */
using Swift;
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Dradavio
{
    public class GameData : SerializableData
    {
        /// <summary>
        /// Written as the first value of the save and compared on load; a file whose first string
        /// differs is rejected with an exception, so changing this string makes every existing save
        /// unreadable.
        /// </summary>
        public const string VERSION = "Archetto";

        /// <summary>
        /// Set only through SetData; GetData returns null until then.
        /// </summary>
        private static GameData Instance;

        #region Serialized
        /// <summary>
        /// Sync writes and reads each of these fields at a fixed position, so a new field needs a
        /// Sync call appended at the end.
        /// </summary>
        private bool FunModeUnlocked = false;
        private bool DailyChallengeUnlocked = false;
        public bool Punished = false;
        public GameLanguage GameLanguage;
        public GameResolution Resolution;
        public bool MouseMove = false;
        public TrainHPOption TrainHPOption = TrainHPOption.VHight;
        public TrainFrequencyOption TrainFrequencyOption;
        public GameFps GameFps;
        public bool LabelFirst = false;
        #endregion

        /// <summary>
        /// Keyed by character id. Init and Sync give every character in the CSV an entry, so
        /// UnlockCharacter and the reserve methods can index it directly.
        /// </summary>
        private Dictionary<int, CharacterData> CharacterDic = new Dictionary<int, CharacterData>();
        private List<int> OrganUnlocked = new List<int>();
        private List<int> DifficultyUnlocked = new List<int>();
        private List<int> EndlessDifficultyUnlocked = new List<int>();
        /// <summary>
        /// Holds achievement ids, one per granted reserve point; its count, not its contents,
        /// limits how many skill nodes can be reserved.
        /// </summary>
        private List<int> EndlessReservePoints = new List<int>();
        private List<int> SkillNodeDiscovered = new List<int>();
        private List<int> FunModeBannedTriggers = new List<int>();
        private List<int> FunModeBannedEffectors = new List<int>();
        /// <summary>
        /// Triggers followed by effectors, rebuilt only by SetFunModeBannedOrgans.
        /// </summary>
        private List<int> FunModeAllBannedOrgans = new List<int>();

        public bool InfoDetail = true;
        public float MusicVolume = 0.5f;
        /// <summary>
        /// Converts the 0..1 volume back to the 0..10 step the settings use, truncating: 0.5 gives
        /// 5.
        /// </summary>
        public int MusicVolume10 => (int)(MusicVolume * 10);
        public float SEVolume = 0.5f;
        public int SEVolume10 => (int)(SEVolume * 10);
        /// <summary>
        /// Sync reads and writes this field directly, so a loaded value skips the clamping setter.
        /// </summary>
        private float effectAlpha = 1;
        public int EAVolume10 => (int)(EffectAlpha * 10);
        public float EffectAlpha
        {
            get => effectAlpha;
            // Clamps to 0..1 before storing, so 1.4 becomes 1 and -0.2 becomes 0, then rebuilds
            // EffectColor so the two stay in step.
            set
            {
                effectAlpha = value;
                effectAlpha = effectAlpha > 1 ? 1 : effectAlpha;
                effectAlpha = effectAlpha < 0 ? 0 : effectAlpha;
                EffectColor = new Color(1, 1, 1, effectAlpha);
            }
        }

        /// <summary>
        /// Built lazily from effectAlpha on first read, so a value loaded into effectAlpha by Sync
        /// is picked up as long as EffectColor was not read earlier.
        /// </summary>
        private Color? effectColor;
        public Color EffectColor
        {
            get
            {
                if (effectColor == null) effectColor = new Color(1, 1, 1, effectAlpha);
                return effectColor.Value;
            }
            set
            {
                effectColor = value;
            }
        }
        public bool AutoEffectAlpha = true;
        public bool ShowDamage = true;

        /// <summary>
        /// Cache filled by SetAlphaData and read by GetAlpha; entries are keyed by node instance.
        /// </summary>
        class AlphaData
        { 
            public float MaxEffect = float.MaxValue;
            public Dictionary<SkillNode, Color> nodeAlpha = new Dictionary<SkillNode, Color>();
        }
        private AlphaData m_Alpha = new AlphaData();

        public GameData()
        {
        }

        /// <summary>
        /// Used for a brand-new profile: creates a default record for each CSV character and picks
        /// the language from the installed UI culture.
        /// </summary>
        public void Init()
        {
            foreach (var kv in CsvManager.Instance.GetCsvCharacters())
            {
                var csv = kv.Value;
                CharacterDic[csv.id] = new CharacterData(csv);
            }

            // Only exact culture names match: zh-HK maps to Traditional Chinese, while en-GB or
            // pt-BR fall through to English.
            var currentCulture = CultureInfo.InstalledUICulture.Name;
            switch (currentCulture)
            {
                case "zh-CN":
                    GameLanguage = GameLanguage.Chinese_Simplified;
                    break;
                case "zh-TW":
                case "zh-HK":
                case "zh-MO":
                case "zh-SG":
                    GameLanguage = GameLanguage.Chinese_Traditional;
                    break;
                case "de-DE":
                    GameLanguage = GameLanguage.Germany;
                    break;
                case "ja-JP":
                    GameLanguage = GameLanguage.Japanese;
                    break;
                case "ru-RU":
                    GameLanguage = GameLanguage.Russian;
                    break;
                case "es-ES":
                    GameLanguage = GameLanguage.Spanish;
                    break;
                case "pt-PT":
                    GameLanguage = GameLanguage.Portuguese;
                    break;
                default:
                    GameLanguage = GameLanguage.English;
                    break;
            }
        }

        /// <summary>
        /// GameDataManager installs the active profile here after loading or creating one.
        /// </summary>
        public static void SetData(GameData data) => Instance = data;

        public static GameData GetData() => Instance;

        /// <summary>
        /// insure the order
        /// </summary>
        protected override void Sync()
        {
            // The same method serves writing and reading, chosen by IsWrite, so the sequence of
            // Sync calls below is the file layout; reordering, removing or inserting calls in the
            // middle breaks existing saves.
            BeginSync();

            // On read, a mismatching version throws before any field is read; GameDataManager.Load
            // catches this and starts a fresh profile.
            if (IsWrite) W.Write(VERSION);
            else if (R.ReadString() != VERSION) throw new Exception("Game data not compatible");

            SyncDictIObj(ref CharacterDic);

            // Runs in both directions; after loading it adds default records for characters
            // present in the CSV but absent from the save.
            foreach (var kv in CsvManager.Instance.GetCsvCharacters())
            {
                var csv = kv.Value;
                var character = csv.id;
                if (!CharacterDic.ContainsKey(character))
                {
                    CharacterDic.Add(character, new CharacterData(csv));
                }
            }

            SyncBool(ref Punished);
            SyncBool(ref InfoDetail);
            SyncEnum(ref GameLanguage);
            SyncFloat(ref MusicVolume);
            SyncFloat(ref SEVolume);
            SyncEnum(ref Resolution);
            SyncListInt(ref OrganUnlocked);
            SyncListInt(ref DifficultyUnlocked);
            SyncListInt(ref SkillNodeDiscovered);
            SyncFloat(ref effectAlpha);
            SyncEnum(ref TrainHPOption);
            SyncEnum(ref TrainFrequencyOption);
            SyncListInt(ref EndlessDifficultyUnlocked);
            SyncListInt(ref EndlessReservePoints);
            SyncBool(ref FunModeUnlocked);
            SyncListInt(ref FunModeBannedTriggers);
            SyncListInt(ref FunModeBannedEffectors);
            SyncListInt(ref FunModeAllBannedOrgans);
            SyncBool(ref DailyChallengeUnlocked);
            SyncBool(ref MouseMove);
            SyncBool(ref AutoEffectAlpha);
            SyncEnum(ref GameFps);
            SyncBool(ref ShowDamage);
            SyncBool(ref LabelFirst);

            EndSync();
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public CharacterData GetCharacterData(int character)
        {
            CharacterDic.TryGetValue(character, out var characterData);
            return characterData;
        }

        /// <summary>
        /// Indexes the dictionary directly, so the id must exist in CharacterDic; returns false
        /// when the character was already unlocked.
        /// </summary>
        public bool UnlockCharacter(int character)
        {
            if (CharacterDic[character].Unlocked)
            {
                return false;
            }
            CharacterDic[character].Unlocked = true;
            return true;
        }

        /// <summary>
        /// A character counts as unlocked when its CSV row marks it unlocked by default, or when
        /// its saved record has been unlocked.
        /// </summary>
        public bool IsCharacterUnlocked(int character) => CsvManager.Instance.GetCsvCharacter(character).unlock || (CharacterDic.ContainsKey(character) && CharacterDic[character].Unlocked);

        public bool UnlockOrgan(int organ)
        {
            if (OrganUnlocked.Contains(organ))
            {
                return false;
            }
            OrganUnlocked.Add(organ);
            return true;
        }

        /// <summary>
        /// Organs not flagged need_unlock in the CSV count as unlocked without any entry in
        /// OrganUnlocked.
        /// </summary>
        public bool IsOrganUnlocked(int organ) => !CsvManager.Instance.GetCsvWeightSkillOrgan(organ).need_unlock || OrganUnlocked.Contains(organ);

        public bool UnlockDifficulty(int id)
        {
            if (DifficultyUnlocked.Contains(id))
            {
                return false;
            }
            DifficultyUnlocked.Add(id);
            return true;
        }
        /// <summary>
        /// Same rule as organs: difficulties without need_unlock are always available.
        /// </summary>
        public bool IsDifficultyUnlocked(int id) => !CsvManager.Instance.GetCsvDifficulty(id).need_unlock || DifficultyUnlocked.Contains(id);

        public bool UnlockEndlessDifficulty(int id)
        {
            if (EndlessDifficultyUnlocked.Contains(id))
            {
                return false;
            }
            EndlessDifficultyUnlocked.Add(id);
            return true;
        }
        /// <summary>
        /// No CSV default here: an endless difficulty is available only after
        /// UnlockEndlessDifficulty.
        /// </summary>
        public bool IsEndlessDifficultyUnlocked(int id) => EndlessDifficultyUnlocked.Contains(id);


        /// <summary>
        /// Discovery is keyed by basic id; IsNodeDiscovered is a membership test on the same list.
        /// </summary>
        public void DiscoverNode(int basicid)
        {
            SkillNodeDiscovered.AddWithoutDuplicated(basicid);
        }
        public bool IsNodeDiscovered(int basicid) => SkillNodeDiscovered.Contains(basicid);

        /// <summary>
        /// Keeps the highest difficulty a character has cleared by comparing enum values; a later
        /// clear on a lower difficulty leaves ClearMax unchanged, and unknown characters are
        /// ignored.
        /// </summary>
        public void Clear(int characterID, Difficulty d)
        {
            var data = GetCharacterData(characterID);
            if (data == null) return;
            if (!data.Cleared)
            {
                data.Cleared = true;
                data.ClearMax = d;
            }
            else
            {
                if (d > data.ClearMax)
                {
                    data.ClearMax = d;
                }
            }
        }

        public void ReserveSkillNode(Player player, List<SkillNode> es)
        {
            // Reserved nodes are capped by the number of reserve points: with 2 points, a list of
            // 3 nodes is reported and nothing is stored.
            if (es.Count > EndlessReservePoints.Count)
            {
                BugReporter.Instance.FrameEndToReport("reserve count overflow");
                return;
            }
            var charID = player.CharacterID;
            var data = GetCharacterData(charID);
            // Replaces any earlier reserve for this character at the player's current difficulty,
            // keeping only id, seed and level count per node. The character id must exist in
            // CharacterDic.
            data.ReserveDic[(int)player.PlayerGameData.Difficulty] = es.Select(n => SkillNodeSaveData.CreateReserveByNode(n)).ToList();
        }

        /// <summary>
        /// One-shot retrieval: the stored list is returned once and its slot set to null, so a
        /// second call for the same character and difficulty returns null. The character id must
        /// exist in CharacterDic.
        /// </summary>
        public List<SkillNodeSaveData> TakeReserve(int chararcterID, int difficulty)
        {
            var data = GetCharacterData(chararcterID);
            if (data.ReserveDic.TryGetValue(difficulty, out var result))
            {
                if (result == null) return null;
                data.ReserveDic[difficulty] = null;
                return result;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// Each achievement id adds at most one point; GetEndlessReservePoints reports how many
        /// have been added.
        /// </summary>
        public bool AddEndlessReservePointByAchivement(int achievementID)
        {
            if (EndlessReservePoints.Contains(achievementID))
            {
                return false;
            }
            EndlessReservePoints.Add(achievementID);
            return true;
        }

        public bool IsFunModeUnlocked() => FunModeUnlocked;

        public bool UnlockFunMode()
        {
            if (FunModeUnlocked)
            {
                return false;
            }
            FunModeUnlocked = true;
            return true;
        }

        public int GetEndlessReservePoints() => EndlessReservePoints.Count;

        public List<int> GetFunModeTriggers() => FunModeBannedTriggers;
        public List<int> GetFunModeEffectors() => FunModeBannedEffectors;
        public List<int> GetFunModeAllBannedOrgans() => FunModeAllBannedOrgans;

        /// <summary>
        /// Stores the passed list objects themselves and builds the combined list as triggers
        /// followed by effectors; an id present in both appears twice there.
        /// </summary>
        public void SetFunModeBannedOrgans(List<int> trigger, List<int> effector)
        {
            FunModeBannedTriggers = trigger;
            FunModeBannedEffectors = effector;
            FunModeAllBannedOrgans = new List<int>();
            FunModeAllBannedOrgans.AddRange(trigger);
            FunModeAllBannedOrgans.AddRange(effector);
        }

        public bool IsDailyChallengeUnlocked() => DailyChallengeUnlocked;

        public bool UnlockDailyChallenge()
        {
            if (DailyChallengeUnlocked)
            {
                return false;
            }
            DailyChallengeUnlocked = true;
            return true;
        }

        /// <summary>
        /// Gives each effect node an alpha proportional to its parent's DamageEffectcale, relative
        /// to the largest value across all brains: values 20 and 80 give alphas 0.25 and 1. Earlier
        /// entries are cleared first, so nodes from a previous call fall back to Color.clear.
        /// </summary>
        public void SetAlphaData(Player p)
        {
            m_Alpha.MaxEffect = float.MaxValue;
            m_Alpha.nodeAlpha.Clear();
            float max = float.MinValue;
            Dictionary<SkillNode, float> dic = new Dictionary<SkillNode, float>();
            p.Brains.ForEach((brain) =>
            {
                brain.ForeachNodeFromParent(node =>
                {
                    if (!(node is SkillEffectNode)) return;
                    var damage = node.ParentNode.DamageEffectcale;
                    dic[node] = damage;
                    max = damage > max ? damage : max;
                }, false);
            });

            // When no effect node was found, or none has a positive value, max becomes
            // float.MaxValue, so every alpha is close to zero instead of dividing by zero or a
            // negative number.
            max = max > 0 ? max : float.MaxValue;
            foreach (var kv in dic)
            {
                m_Alpha.nodeAlpha[kv.Key] = new Color(1, 1, 1, kv.Value / max);
            }
        }
        /// <summary>
        /// In automatic mode the colour comes from the SetAlphaData cache; nodes absent from it,
        /// and a null node (logged with a stack trace), are fully transparent. Otherwise every node
        /// shares the manual EffectColor.
        /// </summary>
        public Color GetAlpha(SkillNode node)
        {
            if (AutoEffectAlpha)
            {
                if (node == null)
                {
                    var stack = new System.Diagnostics.StackTrace();
                    Debug.Log($"not node info.\n{stack}");
                    return Color.clear;
                }
                if (m_Alpha.nodeAlpha.TryGetValue(node, out var c))
                {
                    return c;
                }
                else
                {
                    return Color.clear;
                }
            }
            else
            {
                return EffectColor;
            }
        }
    }
}
