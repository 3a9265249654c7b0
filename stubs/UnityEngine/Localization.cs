// Stand-in for Unity's Localization package (locales and the selected locale): the Unity engine is not on these machines.
using System;
using System.Collections.Generic;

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

        static LocalizationSettings()
        {
            foreach (string code in new[] { "zh-Hans", "zh-Hant", "en", "de", "ja", "ru", "es", "pt" })
                locales.Locales.Add(Locale.CreateLocale(code));
            selected = locales.GetLocale(new LocaleIdentifier("en"));
        }

        public static ILocalesProvider AvailableLocales => locales;

        public static Locale SelectedLocale
        {
            get => selected;
            set => selected = value;
        }
    }
}
