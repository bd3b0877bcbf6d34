/*
 * Loads PNG images embedded in the plugin assembly as sprites and caches them by name. The
 * resource name is the assembly name, then ".Assets.", then the requested name with slashes turned
 * into dots, then ".png".
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Jotunn.Utils;
using UnityEngine;
using Logger = Jotunn.Logger;

namespace TalveBex
{
    // Картинки из папки Assets/<имя папки>/<что за вещь>.png лежат внутри плагина
    // как встроенные ресурсы (Embedded Resource) — значок сам едет вместе с модом.
    // Например, Icons.Get("Mage/Cap") загрузит Assets/Mage/Cap.png
    internal static class Icons
    {
        private static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        public static Sprite Get(string name)
        {
            if (cache.TryGetValue(name, out var found)) return found;

            Sprite sprite = Load(name);
            if (sprite == null) Logger.LogWarning("Иконка " + name + " не загрузилась");

            // Failed loads are cached as null too, so a missing icon warns once and is not
            // retried.
            cache[name] = sprite;
            return sprite;
        }

        private static Sprite Load(string name)
        {
            Assembly mod = Assembly.GetExecutingAssembly();
            string resource = mod.GetName().Name + ".Assets." + name.Replace("/", ".") + ".png";

            using (Stream stream = mod.GetManifestResourceStream(resource))
            {
                if (stream == null) { Logger.LogWarning("Не нашёл ресурс " + resource); return null; }

                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);

                Texture2D texture = AssetUtils.LoadImage(data);
                if (texture == null) return null;

                // The sprite covers the whole texture, with its pivot at the centre.
                return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }

        // показывает, какие картинки вообще вшиты в плагин — для отладки
        public static void LogResourceNames()
        {
            // Lists every manifest resource in the assembly, not only images.
            string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            Logger.LogInfo("Встроенные ресурсы: " + string.Join(", ", names));
        }
    }
}
