/*
 * Registers embedded JSON translation files for a fixed list of languages with Jotunn's custom
 * localization, and offers a text lookup through the game's own localization instance.
 */
using System.IO;
using System.Reflection;
using Jotunn.Managers;
using Logger = Jotunn.Logger;

namespace JotunnModStub
{
    internal static class Translations
    {
        /// <summary>
        /// Each name is both a segment of the resource path and the language key given to
        /// AddJsonFile, so it must match both.
        /// </summary>
        private static readonly string[] Languages = { "English", "Russian", "German" };

        public static void Load()
        {
            var localization = LocalizationManager.Instance.GetLocalization();
            Assembly assembly = Assembly.GetExecutingAssembly();
            foreach (string lang in Languages)
            {
                // Each language reads its own embedded file, for example
                // "GarmeRo.Translations.German.strings.json", and the same name is passed on as
                // the language.
                string resource = "GarmeRo.Translations." + lang + ".strings.json";
                using (Stream stream = assembly.GetManifestResourceStream(resource))
                {
                    if (stream == null)
                    {
                        Logger.LogWarning($"Не нашёл перевод {resource}");
                        // A missing file is logged and skipped, and the remaining languages still
                        // load.
                        continue;
                    }
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The whole file is read into one string and passed on as JSON text.
                        localization.AddJsonFile(lang, reader.ReadToEnd());
                    }
                }
            }
        }

        /// <summary>
        /// Локализует ключ через встроенную локализацию игры.
        /// </summary>
        public static string Get(string text)
        {
            return Localization.instance.Localize(text);
        }
    }
}
