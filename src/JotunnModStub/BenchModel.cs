/*
 * Replaces the visible mesh of a crafting-bench prefab with a model from an asset bundle embedded
 * in the plugin assembly. Apply hides the renderers of the prefab's WearNTear stages and
 * instantiates the bundle model as a child on the same layer. When a Valheim material is supplied,
 * it rebuilds each renderer's materials through WithValheimShader, so the model uses the game's
 * shader with the bundle's base texture. A missing bundle or model only logs a warning and leaves
 * the prefab untouched.
 */
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace JotunnModStub
{
    // Своя модель верстака из архива ресурсов вместо ванильной.
    internal static class BenchModel
    {
        private const string BundleName = "valbedex_bench";
        private const string ModelName = "valbedex_bench_model";

        private static readonly int MainTex = Shader.PropertyToID("_MainTex");
        private static readonly int ColorId = Shader.PropertyToID("_Color");

        public static void Apply(GameObject prefab, Material material)
        {
            AssetBundle bundle = Jotunn.Utils.AssetUtils.LoadAssetBundleFromResources(
                BundleName, Assembly.GetExecutingAssembly());
            if (bundle == null) { Jotunn.Logger.LogWarning("Модель верстака: не загрузился архив " + BundleName); return; }

            GameObject source = bundle.LoadAsset<GameObject>(ModelName);
            if (source == null) { Jotunn.Logger.LogWarning("Модель верстака: в архиве нет " + ModelName); return; }

            // родные модели скрываются, слой берём у них
            WearNTear wnt = prefab.GetComponent<WearNTear>();
            int layer = prefab.layer;
            if (wnt != null)
            {
                // The layer comes from the "new" stage when it exists, otherwise from the prefab
                // root.
                if (wnt.m_new != null) layer = wnt.m_new.layer;
                foreach (GameObject stage in new[] { wnt.m_new, wnt.m_worn, wnt.m_broken })
                {
                    if (stage == null) continue;
                    // Renderers are disabled rather than removed, so the stage objects and their
                    // other components stay in place. The true argument includes inactive
                    // children.
                    foreach (Renderer r in stage.GetComponentsInChildren<Renderer>(true)) r.enabled = false;
                }
            }

            // With worldPositionStays false, the model is placed relative to the prefab's
            // transform.
            GameObject clone = Object.Instantiate(source, prefab.transform, false);
            clone.name = ModelName;

            // вся модель — на слое ванильной
            foreach (Transform t in clone.GetComponentsInChildren<Transform>(true))
                t.gameObject.layer = layer;

            // текстуры из архива переносятся на материалы с шейдером Valheim
            int count = 0;
            foreach (Renderer r in clone.GetComponentsInChildren<Renderer>(true))
            {
                // With no material given, the bundle's own materials are kept as they are.
                if (material != null)
                {
                    Material[] mats = r.sharedMaterials;
                    for (int i = 0; i < mats.Length; i++) mats[i] = WithValheimShader(material, mats[i]);
                    // The edited array is assigned back as a whole, because sharedMaterials hands
                    // out an array, and changing its elements alone does not update the renderer.
                    r.sharedMaterials = mats;
                }
                // count counts renderers, not materials.
                count++;
            }

            Jotunn.Logger.LogInfo("Модель верстака из архива подключена: частей " + count
                + ", шейдер " + (material != null ? material.shader.name : "из архива"));
        }

        // Копия материала Valheim, у которой осталась только основная текстура из архива
        private static Material WithValheimShader(Material valheim, Material fromBundle)
        {
            Texture texture = fromBundle != null && fromBundle.HasProperty(MainTex) ? fromBundle.GetTexture(MainTex) : null;
            // Without a main texture the Valheim material itself is returned, not a copy, so
            // several renderers can share it.
            if (texture == null) return valheim;

            Material clone = new Material(valheim) { name = "valbedex_bench (" + texture.name + ")" };
            // Every other texture slot is cleared so textures of the Valheim material do not
            // combine with the bundle texture. The colour is set to white so the texture is not
            // tinted.
            foreach (string name in clone.GetTexturePropertyNames())
                if (name != "_MainTex") clone.SetTexture(name, null);
            clone.SetTexture(MainTex, texture);
            if (clone.HasProperty(ColorId)) clone.SetColor(ColorId, Color.white);

            Jotunn.Logger.LogInfo("Модель верстака: текстура " + texture.name + " ("
                + texture.width + "x" + texture.height + ") на шейдере " + clone.shader.name + "; "
                + "убраны текстуры: " + string.Join(", ", System.Array.FindAll(clone.GetTexturePropertyNames(), p => p != "_MainTex")));
            return clone;
        }
    }
}
