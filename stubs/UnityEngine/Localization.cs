// Stand-in for Unity's Localization package (locales, the selected locale, the string table and the localized
// string component): the Unity engine is not on these machines.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.VisualBasic.FileIO;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier : IEquatable<LocaleIdentifier>
    {
        public LocaleIdentifier(string code)
        {
            Code = code;
        }

        public string Code { get; }

        public bool Equals(LocaleIdentifier other) => string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is LocaleIdentifier o && Equals(o);

        public override int GetHashCode() => Code == null ? 0 : Code.ToLowerInvariant().GetHashCode();

        public static bool operator ==(LocaleIdentifier a, LocaleIdentifier b) => a.Equals(b);

        public static bool operator !=(LocaleIdentifier a, LocaleIdentifier b) => !a.Equals(b);

        public override string ToString() => Code;
    }

    public class Locale
    {
        public LocaleIdentifier Identifier { get; set; }

        public static Locale CreateLocale(string code) => new Locale { Identifier = new LocaleIdentifier(code) };

        public override string ToString() => Identifier.Code;
    }
}

namespace UnityEngine.Localization.Settings
{
    public interface ILocalesProvider
    {
        Locale GetLocale(LocaleIdentifier id);
    }

    public class LocalesProvider : ILocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();

        public Locale GetLocale(LocaleIdentifier id) => Locales.Find(l => l.Identifier == id);
    }

    public class LocalizationSettings
    {
        private static readonly LocalesProvider locales = new LocalesProvider();
        private static Locale selected;

        /// <summary>
        /// The stub always offers these eight locales and starts on "en", whereas Unity reads the
        /// available locales and the starting locale from the project's localization settings.
        /// </summary>
        static LocalizationSettings()
        {
            foreach (string code in new[] { "zh-Hans", "zh-Hant", "en", "de", "ja", "ru", "es", "pt" })
            {
                locales.Locales.Add(Locale.CreateLocale(code));
            }
            selected = locales.GetLocale(new LocaleIdentifier("en"));
        }

        public static ILocalesProvider AvailableLocales => locales;

        public static event Action<Locale> SelectedLocaleChanged;

        public static Locale SelectedLocale
        {
            get => selected;
            set
            {
                if (selected == value) return;
                selected = value;
                SelectedLocaleChanged?.Invoke(value);
            }
        }
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>
    /// The localized string component: while enabled, keeps its object's Text at the key's entry in
    /// Resources/Localization.csv (key, then one column per locale code) for the selected locale; a key
    /// missing from the table, or an empty cell, shows the key itself
    /// </summary>
    public class LocalizeStringEvent : Behaviour
    {
        static Dictionary<string, string[]> table;
        static string[] header;

        [SerializeField] internal string key = "";

        internal override void EngineEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += Refresh;
            Refresh(LocalizationSettings.SelectedLocale);
        }

        internal override void EngineDisable() => LocalizationSettings.SelectedLocaleChanged -= Refresh;

        /// <summary>
        /// Unity's component raises its update-string event with text from a string table
        /// reference. This stub writes the looked-up text straight into a Text on the same object,
        /// and does nothing when there is none.
        /// </summary>
        internal void Refresh(Locale locale)
        {
            var text = GetComponent<UI.Text>();
            if (text != null) text.text = Lookup(key, locale?.Identifier.Code);
        }

        static string Lookup(string key, string code)
        {
            if (table == null)
            {
                table = new Dictionary<string, string[]>();
                using var p = new TextFieldParser(Path.Combine(EngineHost.ResourcesRoot, "Localization.csv")) { HasFieldsEnclosedInQuotes = true, TrimWhiteSpace = false };
                p.SetDelimiters(",");
                header = p.ReadFields();
                while (!p.EndOfData)
                {
                    var row = p.ReadFields();
                    table[row[0]] = row;
                }
            }
            int col = Array.IndexOf(header, code);
            return table.TryGetValue(key, out var r) && col > 0 && col < r.Length && r[col].Length > 0 ? r[col] : key;
        }
    }
}
