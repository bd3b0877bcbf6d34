// Stand-in for the Unity engine (it can't be had here): AssetBundle, read from a plain text form since real bundles can't be made.
//
// Bundle bytes are UTF-8 text, one statement a line; blank lines and lines starting with '#' are skipped:
//   model <name>
//   renderer <childName> <sizeX> <sizeY> <sizeZ> <textureName> <texWidth> <texHeight> [<posX> <posY> <posZ>]
// Each `model` starts a GameObject asset. Each following `renderer` adds a child GameObject at the optional local
// position with a MeshFilter (a Mesh whose bounds are centred at zero with that size) and a MeshRenderer with one
// Material (shader "Standard"): _MainTex is a Texture2D of that name and size, _Color is white.
// Assets live under one inactive holder so they get no messages, like prefabs; callers Instantiate them.
// Anything else (an unknown statement, a bad number, no model at all) makes LoadFromMemory return null.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static GameObject s_Holder;
        readonly List<GameObject> m_Assets = new();

        AssetBundle() { }

        static Transform Holder
        {
            get
            {
                if (!s_Holder)
                {
                    s_Holder = new GameObject("AssetBundle assets");
                    s_Holder.SetActive(false);
                }
                return s_Holder.transform;
            }
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary is null) return null;
            var models = new List<(string name, List<string[]> renderers)>();
            foreach (var raw in Encoding.UTF8.GetString(binary).Split('\n'))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                var tok = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (tok[0] == "model" && tok.Length > 1) models.Add((line.Substring(5).Trim(), new List<string[]>()));
                else if (tok[0] == "renderer" && (tok.Length == 8 || tok.Length == 11) && models.Count > 0
                         && tok.Skip(2).Where((_, i) => i != 3).All(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                         && int.TryParse(tok[6], out _) && int.TryParse(tok[7], out _))
                    models[models.Count - 1].renderers.Add(tok);
                else return null;
            }
            if (models.Count == 0) return null;

            var bundle = new AssetBundle();
            var shader = Shader.Find("Standard");
            foreach (var (name, renderers) in models)
            {
                var go = new GameObject(name);
                go.transform.SetParent(Holder, false);
                foreach (var r in renderers)
                {
                    var child = new GameObject(r[1]);
                    child.transform.SetParent(go.transform, false);
                    if (r.Length == 11) child.transform.localPosition = new Vector3(F(r[8]), F(r[9]), F(r[10]));
                    var mesh = new Mesh { name = r[1], bounds = new Bounds(Vector3.zero, new Vector3(F(r[2]), F(r[3]), F(r[4]))) };
                    child.AddComponent<MeshFilter>().sharedMesh = mesh;
                    var mat = new Material(shader) { name = r[5] };
                    mat.SetTexture("_MainTex", new Texture2D(int.Parse(r[6]), int.Parse(r[7])) { name = r[5] });
                    mat.SetColor("_Color", Color.white);
                    child.AddComponent<MeshRenderer>().sharedMaterial = mat;
                }
                bundle.m_Assets.Add(go);
            }
            return bundle;
        }

        static float F(string s) => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// The asset GameObject of that name (or its component T), null when missing.
        public T LoadAsset<T>(string name) where T : Object
        {
            var go = m_Assets.FirstOrDefault(a => a && string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase));
            if (go is null) return null;
            return go as T ?? (typeof(Component).IsAssignableFrom(typeof(T)) ? go.GetComponent<T>() : null);
        }
    }
}
