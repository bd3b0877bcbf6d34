/*
 * Reads one strings.json for each listed language from the assembly's embedded resources and adds
 * it to Jotunn's localization under that language name. A missing file only logs a warning, and
 * the other languages still load.
 */
using System.IO;
using System.Reflection;
using Jotunn.Managers;
using Logger = Jotunn.Logger;

namespace TalveBex
{
    // Переводы лежат внутри плагина как встроенные ресурсы (Embedded Resource) —
    // значит, плагин остаётся одним-единственным файлом .dll.
    // Файлы лежат в папке Translations.
    internal static class Translations
    {
        private static readonly string[] Languages = { "English", "Russian", "German" };

        public static void Load()
        {
            var localization = LocalizationManager.Instance.GetLocalization();
            Assembly mod = Assembly.GetExecutingAssembly();
            string name = mod.GetName().Name;

            foreach (string lang in Languages)
            {
                // The English file, for example, is expected at the assembly name followed by
                // ".Translations.English.strings.json".
                string resource = name + ".Translations." + lang + ".strings.json";
                using (Stream stream = mod.GetManifestResourceStream(resource))
                {
                    if (stream == null) { Logger.LogWarning("Не нашёл перевод " + resource); continue; }
                    using (var reader = new StreamReader(stream)) localization.AddJsonFile(lang, reader.ReadToEnd());
                }
            }
        }

        /// <summary>
        /// Resolves $-keys through the game's Localization instance.
        /// </summary>
        public static string Get(string text) => Localization.instance.Localize(text);
    }
}
