/*
 * Loads the game's CSV tables from Resources and serves keyed lookups on them. Load reads each
 * table through ReadTable, which gets cell rows from ReadLines and SplitLine, maps header names to
 * reflection setters and converts each cell with Parse. ById or a custom loop then keys the rows,
 * where a repeated key keeps the last row. Lookups give null for an unknown key or a table not yet
 * loaded, and a cell that fails to parse throws out of ReadTable and Load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Dradavio
{
    /// <summary>
    /// Reads the CSV tables under Resources/Csv (header row of field names) into the Csv* row classes.
    /// </summary>
    public class CsvManager : Swift.Component
    {
        /// <summary>
        /// Resolved through GameCore on every access; null whenever GameCore.I is null.
        /// </summary>
        public static CsvManager Instance => GameCore.I?.Get<CsvManager>();

        private Dictionary<int, CsvCharacter> characters;
        private Dictionary<int, CsvDifficulty> difficultys;
        private Dictionary<int, CsvAchievement> achievements;
        private Dictionary<int, CsvLevel> levels;
        private Dictionary<int, CsvActor> actors;
        private Dictionary<int, CsvActorBuff> actorBuffs;
        private Dictionary<string, CsvActorEffect> actorEffects;
        private Dictionary<int, CsvSkillNode> skillNodes;
        private Dictionary<int, CsvSkillNodeEffect> skillNodeEffects;
        private Dictionary<int, CsvWeightSkillOrgan> weightSkillOrgans;
        private Dictionary<int, CsvPotion> potions;

        public override void Init()
        {
            base.Init();
            // Tables load during Init, so lookups work as soon as the component is initialised.
            Load();
        }

        /// <summary>
        /// Each call builds every dictionary afresh, replacing the old ones, so calling it again
        /// reloads all tables.
        /// </summary>
        public void Load()
        {
            characters = ById<CsvCharacter>("Character", r => r.id);
            difficultys = ById<CsvDifficulty>("Difficulty", r => r.id);
            achievements = ById<CsvAchievement>("Achievement", r => r.id);
            levels = ById<CsvLevel>("Level", r => r.id);
            actors = ById<CsvActor>("Actor", r => r.id);
            actorBuffs = ById<CsvActorBuff>("ActorBuff", r => r.id);
            // Effects are keyed by their name column, which ById cannot do since it needs an int
            // key; a repeated name keeps the last row.
            actorEffects = new Dictionary<string, CsvActorEffect>();
            foreach (var r in ReadTable<CsvActorEffect>("Csv/ActorEffect"))
            {
                actorEffects[r.name] = r;
            }
            skillNodes = ById<CsvSkillNode>("SkillNode", r => r.id);
            skillNodeEffects = ById<CsvSkillNodeEffect>("SkillNodeEffect", r => r.id);
            weightSkillOrgans = ById<CsvWeightSkillOrgan>("WeightSkillOrgan", r => r.id);
            // Potions are keyed by the tid column rather than id.
            potions = ById<CsvPotion>("Potion", r => r.tid);
        }

        /// <summary>
        /// A null table, as before Load, or a null key gives null instead of throwing; for int keys
        /// the null check never applies.
        /// </summary>
        private static T Find<K, T>(Dictionary<K, T> dic, K key) where T : class
        {
            if (dic == null || key == null) return null;
            dic.TryGetValue(key, out var v);
            return v;
        }

        public Dictionary<int, CsvCharacter> GetCsvCharacters() => characters;
        public CsvCharacter GetCsvCharacter(int id) => Find(characters, id);
        public Dictionary<int, CsvDifficulty> GetCsvDifficultys() => difficultys;
        public CsvDifficulty GetCsvDifficulty(int id) => Find(difficultys, id);
        public CsvAchievement GetCsvAchievement(int id) => Find(achievements, id);
        public Dictionary<int, CsvAchievement> GetCsvAchievements() => achievements;
        public Dictionary<int, CsvLevel> GetCsvLevels() => levels;
        public CsvLevel GetCsvLevel(int id) => Find(levels, id);
        public CsvActor GetCsvActor(int id) => Find(actors, id);
        public CsvActorBuff GetCsvActorBuff(int id) => Find(actorBuffs, id);
        public CsvActorEffect GetActorEffect(string name) => Find(actorEffects, name);
        public Dictionary<int, CsvSkillNode> GetCsvSkillNodes() => skillNodes;
        public CsvSkillNode GetCsvSkillNode(int id) => Find(skillNodes, id);
        public CsvSkillNodeEffect GetCsvSkillNodeEffect(int id) => Find(skillNodeEffects, id);
        public CsvWeightSkillOrgan GetCsvWeightSkillOrgan(int id) => Find(weightSkillOrgans, id);
        public CsvPotion GetCsvPotion(int id) => Find(potions, id);

        /// <summary>
        /// The levels of a run of the difficulty in play order (training maps left out).
        /// </summary>
        public List<CsvLevel> GetRunLevels(Difficulty difficulty)
        {
            // Needs levels loaded, since it iterates the table directly; a null table makes the
            // loop throw.
            var list = new List<CsvLevel>();
            foreach (var kv in levels)
            {
                if (kv.Value.map_mode != MapMode.Train && kv.Value.difficulty == difficulty) list.Add(kv.Value);
            }
            // Orders by index ascending: rows with index 3, 1, 2 come back as 1, 2, 3. List.Sort
            // is not stable, so rows sharing an index may come back in any order.
            list.Sort((a, b) => a.index.CompareTo(b.index));
            return list;
        }

        private static Dictionary<int, T> ById<T>(string name, Func<T, int> key) where T : new()
        {
            var dic = new Dictionary<int, T>();
            foreach (var r in ReadTable<T>("Csv/" + name))
            {
                // Writing through the indexer means a later row with the same key overwrites an
                // earlier one; a row with an empty id cell gets key 0.
                dic[key(r)] = r;
            }
            return dic;
        }

        #region Parsing
        /// <summary>
        /// Rows of a table: the header names fields or settable properties of T; unknown columns are skipped.
        /// </summary>
        public static List<T> ReadTable<T>(string path) where T : new()
        {
            var rows = new List<T>();
            var lines = ReadLines(path);
            // A missing or blank asset yields an empty list, not an error.
            if (lines.Count == 0) return rows;
            var header = lines[0];
            // Setters are looked up once per header column and reused for every row; a null setter
            // marks a column with no matching public member.
            var setters = new Action<object, string>[header.Count];
            for (int i = 0; i < header.Count; i++)
            {
                setters[i] = Setter(typeof(T), header[i].Trim());
            }
            for (int l = 1; l < lines.Count; l++)
            {
                var row = new T();
                var cells = lines[l];
                // Short rows leave later members at the values new T() gave them; cells past the
                // last header column are ignored.
                for (int i = 0; i < setters.Length && i < cells.Count; i++)
                {
                    setters[i]?.Invoke(row, cells[i]);
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// The cells of a CSV text asset, blank lines dropped; quoted cells may hold commas and "" quotes.
        /// </summary>
        public static List<List<string>> ReadLines(string path)
        {
            var result = new List<List<string>>();
            // The path is relative to a Resources folder and has no file extension.
            var asset = Resources.Load<TextAsset>(path);
            if (asset == null)
            {
                Debug.LogError("csv not found: " + path);
                return result;
            }
            // Splits on '\n' only, so a quoted cell cannot span lines; trimming '\r' then handles
            // CRLF files.
            foreach (var raw in asset.text.Split('\n'))
            {
                var line = raw.TrimEnd('\r');
                // Empty and whitespace-only lines are skipped, including the empty piece after a
                // final newline.
                if (line.Trim().Length == 0) continue;
                result.Add(SplitLine(line));
            }
            return result;
        }

        /// <summary>
        /// Walks the line one character at a time, with a quoted flag deciding whether a comma ends
        /// a cell; for instance a,"b,""c""",d gives the three cells a, b,"c" and d.
        /// </summary>
        private static List<string> SplitLine(string line)
        {
            var cells = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    // Inside quotes a doubled quote is one literal quote and a single quote ends
                    // the quoted part; a quote in the middle of a cell also starts quoting, so
                    // ab"c,d" becomes the one cell abc,d.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                    else if (c == '"') quoted = false;
                    else sb.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { cells.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(c);
            }
            // The last cell is added after the loop, so n commas give n+1 cells and a trailing
            // comma gives an empty last cell.
            cells.Add(sb.ToString());
            // Drops a UTF-8 byte order mark before the first cell so the first header name still
            // matches its member.
            if (cells.Count > 0 && cells[0].Length > 0 && cells[0][0] == '\uFEFF') cells[0] = cells[0].Substring(1);
            return cells;
        }

        private static Action<object, string> Setter(Type t, string name)
        {
            // Without IgnoreCase the header must match the member name exactly, case included; a
            // public field wins over a property of the same name.
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            var f = t.GetField(name, flags);
            if (f != null) return (o, s) => f.SetValue(o, Parse(f.FieldType, s));
            var p = t.GetProperty(name, flags);
            if (p != null && p.CanWrite) return (o, s) => p.SetValue(o, Parse(p.PropertyType, s));
            // Read-only properties and unknown names return null, so that column is skipped.
            return null;
        }

        /// <summary>
        /// int, float, bool (1/true), string, enum (member name or number), Vector2 "x|y", int lists/arrays "a|b|c".
        /// </summary>
        private static object Parse(Type t, string s)
        {
            // Cells are trimmed first, so surrounding spaces never reach a value.
            s = s.Trim();
            var inv = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return s;
            // Numbers use the invariant culture, so "1.5" needs a dot whatever the system locale;
            // an empty cell gives 0.
            if (t == typeof(int)) return s.Length == 0 ? 0 : int.Parse(s, inv);
            if (t == typeof(float)) return s.Length == 0 ? 0f : float.Parse(s, inv);
            // Only "1" or "true" in any case is true; "0", "yes" or an empty cell give false.
            if (t == typeof(bool)) return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
            // Enum names match without regard to case and Enum.Parse also takes a number string;
            // an empty cell gives the enum's zero value.
            if (t.IsEnum) return s.Length == 0 ? Activator.CreateInstance(t) : Enum.Parse(t, s, true);
            // Collections and Vector2 split on '|', and an empty cell gives no parts.
            var parts = s.Length == 0 ? new string[0] : s.Split('|');
            if (t == typeof(Vector2))
            {
                // Fewer than two parts give Vector2.zero; parts after the second are ignored, so
                // "1|2|3" gives (1, 2).
                return parts.Length < 2 ? Vector2.zero : new Vector2(float.Parse(parts[0], inv), float.Parse(parts[1], inv));
            }
            // Elements are parsed recursively by the element type: "3|5|8" as int[] gives {3, 5,
            // 8}, and "1||2" gives {1, 0, 2} since the empty part parses to 0.
            if (t.IsArray)
            {
                var et = t.GetElementType();
                var arr = Array.CreateInstance(et, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    arr.SetValue(Parse(et, parts[i]), i);
                }
                return arr;
            }
            // Lists follow the same rules as arrays and start as a new empty List<T>.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var et = t.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(t);
                foreach (var part in parts)
                {
                    list.Add(Parse(et, part));
                }
                return list;
            }
            throw new NotSupportedException("csv column type " + t);
        }
        #endregion
    }
}
