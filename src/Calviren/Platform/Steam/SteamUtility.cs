using System.Collections.Generic;
using System.Linq;

namespace Calviren.Platform.Steam
{
    public static class SteamUtility
    {
        private static readonly Dictionary<string, PlatformLanguage> Languages = new Dictionary<string, PlatformLanguage>
        {
            ["arabic"] = PlatformLanguage.Arabic,
            ["bulgarian"] = PlatformLanguage.Bulgarian,
            ["schinese"] = PlatformLanguage.ChineseSimplified,
            ["tchinese"] = PlatformLanguage.ChineseTraditional,
            ["czech"] = PlatformLanguage.Czech,
            ["danish"] = PlatformLanguage.Danish,
            ["dutch"] = PlatformLanguage.Dutch,
            ["english"] = PlatformLanguage.English,
            ["finnish"] = PlatformLanguage.Finnish,
            ["french"] = PlatformLanguage.French,
            ["german"] = PlatformLanguage.German,
            ["greek"] = PlatformLanguage.Greek,
            ["hungarian"] = PlatformLanguage.Hungarian,
            ["indonesian"] = PlatformLanguage.Indonesian,
            ["italian"] = PlatformLanguage.Italian,
            ["japanese"] = PlatformLanguage.Japanese,
            ["koreana"] = PlatformLanguage.Korean,
            ["norwegian"] = PlatformLanguage.Norwegian,
            ["polish"] = PlatformLanguage.Polish,
            ["portuguese"] = PlatformLanguage.Portuguese,
            ["brazilian"] = PlatformLanguage.PortugueseBrazil,
            ["romanian"] = PlatformLanguage.Romanian,
            ["russian"] = PlatformLanguage.Russian,
            ["spanish"] = PlatformLanguage.Spanish,
            ["latam"] = PlatformLanguage.SpanishLatinAmerica,
            ["swedish"] = PlatformLanguage.Swedish,
            ["thai"] = PlatformLanguage.Thai,
            ["turkish"] = PlatformLanguage.Turkish,
            ["ukrainian"] = PlatformLanguage.Ukrainian,
            ["vietnamese"] = PlatformLanguage.Vietnamese
        };

        /// <summary>
        /// Maps Steam's API language code (as "schinese" or "latam") to the platform language;
        /// Unknown for a code not listed.
        /// </summary>
        public static PlatformLanguage SteamAPICodeToPlatformLanguage(string code)
        {
            return Languages.TryGetValue(code, out var language) ? language : PlatformLanguage.Unknown;
        }

        /// <summary>
        /// The rich presence token for a localization key: "#" and the key, with each character
        /// other than an ASCII letter, digit or '_' made '_'. For example "menu.main" gives
        /// "#menu_main".
        /// </summary>
        public static string LocalizationKeyToRichPresenceToken(string key)
        {
            return "#" + new string(key.Select(c => c < 128 && (char.IsLetterOrDigit(c) || c == '_') ? c : '_').ToArray());
        }
    }
}
