/*
 * Loads PNG images embedded in the assembly as sprites and caches them by name, so each name is
 * read from its resource only on its first request. Get checks the shared cache first, falls back
 * to Load on a miss, and stores whatever Load returns, including null. LogResourceNames prints
 * every embedded resource name, which shows the exact strings the names built in Load have to
 * match.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Jotunn.Utils;
using Logger = Jotunn.Logger;

namespace JotunnModStub
{
    internal static class Icons
    {
        private static readonly Dictionary<string, Sprite> cache = new Dictionary<string, Sprite>();

        public static Sprite Get(string name)
        {
            if (cache.TryGetValue(name, out Sprite sprite))
            {
                return sprite;
            }
            Sprite loaded = Load(name);
            if (loaded == null)
            {
                Logger.LogWarning($"Иконка {name} не загрузилась");
            }
            // Null is stored as well, so a missing or broken icon is never retried, and its
            // warnings appear only on the first request.
            cache[name] = loaded;
            return loaded;
        }

        private static Sprite Load(string name)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // For example, "armor/helmet" maps to the resource "GarmeRo.Assets.armor.helmet.png".
            string resource = "GarmeRo.Assets." + name.Replace("/", ".") + ".png";
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            {
                if (stream == null)
                {
                    Logger.LogWarning($"Не нашёл ресурс {resource}");
                    return null;
                }
                byte[] bytes = new byte[stream.Length];
                stream.Read(bytes, 0, bytes.Length);
                Texture2D texture = AssetUtils.LoadImage(bytes);
                if (texture == null)
                {
                    return null;
                }
                // The rectangle covers the whole texture and the pivot sits at its center.
                return Sprite.Create(texture,
                    new Rect(0, 0, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f));
            }
        }

        public static void LogResourceNames()
        {
            string[] names = Assembly.GetExecutingAssembly().GetManifestResourceNames();
            Logger.LogInfo("Встроенные ресурсы: " + string.Join(", ", names));
        }
    }
}
