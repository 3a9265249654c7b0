using System.Collections.Generic;

namespace Dradavio
{
    /// <summary>
    /// "key".Localize(): the key's text in the current language, from Resources/Localization.csv
    /// (key, then one column per locale code). Unknown keys and empty cells give the key itself.
    /// </summary>
    public static class CsvLocalizeMiscExt
    {
        private static Dictionary<string, List<string>> table;
        private static Dictionary<string, int> columns;

        public static string Localize(this string key)
        {
            if (string.IsNullOrEmpty(key)) return key ?? "";
            if (table == null) Load();
            if (!table.TryGetValue(key, out var row)) return key;
            var data = GameData.GetData();
            var code = data != null && GameDataManager.LanguageCode.TryGetValue(data.GameLanguage, out var id) ? id.Code : "zh-Hans";
            if (columns.TryGetValue(code, out var col) && col < row.Count && row[col].Length > 0) return row[col];
            return key;
        }

        private static void Load()
        {
            table = new Dictionary<string, List<string>>();
            columns = new Dictionary<string, int>();
            var lines = CsvManager.ReadLines("Localization");
            if (lines.Count == 0) return;
            for (int i = 1; i < lines[0].Count; i++)
            {
                columns[lines[0][i].Trim()] = i;
            }
            for (int l = 1; l < lines.Count; l++)
            {
                table[lines[l][0]] = lines[l];
            }
        }
    }
}
