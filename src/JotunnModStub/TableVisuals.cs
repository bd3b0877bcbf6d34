/*
 * Shows upgrade materials on the bench. Once a second, TableVisuals reads the station level. When
 * the level changes, it throws away its holder object and rebuilds it from every slot whose Level
 * is at or below the current level. For each slot it builds a render-only copy of a prefab from
 * its level-0 mesh renderers and copies its particle and light children, skipping any with
 * network, collider or physics components. It then scales the copy so its largest side equals Size
 * and clones it Count times, either in a ring (Bunch) or in a stack of two per floor.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace JotunnModStub
{
    /// <summary>
    /// One display entry; Position and Rotation are in the bench's local space.
    /// </summary>
    internal class TableItemSlot
    {
        /// <summary>
        /// Lowest station level at which this entry appears.
        /// </summary>
        public int Level;
        public string Item;          // что ставим; если в ObjectDB его нет, префаб ищется в ZNetScene
        /// <summary>
        /// AddItem is given Source when it is set, otherwise Item.
        /// </summary>
        public string Source;        // имя префаба, у которого берём модель вместо Item
        public Vector3 Position;
        public Vector3 Rotation;     // углы Эйлера в градусах
        public float Size;           // нужный размер в метрах — модель подгоняется под него
        public bool Bunch;           // модель уже кучка (стебли чертополоха) — копии раскладываем по кругу, а не стопкой
        public int Count = 1;        // сколько штук на верстаке разбросать
    }

    // Показывает на верстаке выложенные материалы: за каждый взятый уровень кладёт на верстак
    // модель предмета. Модели, частицы и свет берутся из готовых префабов — поэтому слитки и трофей
    // выглядят как настоящие
    internal class TableVisuals : MonoBehaviour
    {
        /// <summary>
        /// Seconds between level checks.
        /// </summary>
        private const float CheckInterval = 1f;

        // где что лежит и под каким углом — трофей кладём «лицом к зрителю»
        private static readonly TableItemSlot[] Items =
        {
            new TableItemSlot { Level = 2, Item = "Thistle", Source = "Pickable_Thistle", Bunch = true,
                Position = new Vector3(-1f, 1.16f, 0.15f), Size = 0.675f, Count = 6 },
            new TableItemSlot { Level = 3, Item = "Iron",
                Position = new Vector3(-0.26f, 1.02f, 0.32f), Size = 0.3f, Count = 8 },
            new TableItemSlot { Level = 4, Item = "TrophyWolf",
                Position = new Vector3(0.55f, 1.05f, 0.3f), Rotation = new Vector3(10f, 75f, 1f), Size = 0.605f },
            new TableItemSlot { Level = 5, Item = "BlackMetal",
                Position = new Vector3(0.16f, 1.02f, 0.32f), Size = 0.3f, Count = 8 },
            new TableItemSlot { Level = 6, Item = "Eitr",
                Position = new Vector3(-0.18f, 0.85f, -0.35f), Size = 0.2f, Count = 2 },
            new TableItemSlot { Level = 7, Item = "FlametalNew",
                Position = new Vector3(-0.98f, 1.16f, -0.15f), Size = 0.3f, Count = 6 },
        };

        /// <summary>
        /// Cached in Awake; without a valid view the level is not read.
        /// </summary>
        private ZNetView nview;
        /// <summary>
        /// Parent of all shown items, so a rebuild only has to destroy this one object.
        /// </summary>
        private GameObject holder;
        /// <summary>
        /// Starts at -1 so the first level read triggers a rebuild.
        /// </summary>
        private int shownLevel = -1;
        /// <summary>
        /// Starts at zero, so the first Update checks at once.
        /// </summary>
        private float timer;

        private void Awake()
        {
            nview = GetComponent<ZNetView>();
        }

        private void Update()
        {
            // Limits level reads to one per CheckInterval.
            timer -= Time.deltaTime;
            if (timer > 0f) return;
            timer = CheckInterval;

            // The timer is already reset, so a failed check is retried a second later.
            if (nview == null || !nview.IsValid() || ObjectDB.instance == null) return;
            CraftingStation station = GetComponent<CraftingStation>();
            if (station == null) return;

            int level = StationLevel.Get(station);
            if (level != shownLevel) Rebuild(level);
        }

        private void Rebuild(int level)
        {
            shownLevel = level;
            // Object.Destroy takes effect at the end of the frame; the new holder is built now.
            // Rebuilding everything also handles a lower level by simply showing fewer items.
            if (holder != null) Object.Destroy(holder);
            holder = new GameObject("valbedex_upgrade_items");
            // Keeping local space at zero means slot positions are relative to the bench.
            holder.transform.SetParent(transform, false);

            // Slots start at level 2, so a level-1 bench shows nothing.
            foreach (TableItemSlot slot in Items)
                if (slot.Level <= level)
                    AddItem(slot.Source ?? slot.Item, slot.Position,
                        Quaternion.Euler(slot.Rotation), slot.Size, slot.Count, slot.Bunch);
        }

        private void AddItem(string itemName, Vector3 point, Quaternion rotation, float size, int count, bool bunch)
        {
            // Item database first; world prefabs such as "Pickable_Thistle" are only found in
            // ZNetScene.
            GameObject prefab = ObjectDB.instance.GetItemPrefab(itemName);
            if (prefab == null && ZNetScene.instance != null)
                prefab = ZNetScene.instance.GetPrefab(itemName);
            if (prefab == null)
            {
                Jotunn.Logger.LogWarning($"Предмет для верстака не найден: {itemName}");
                return;
            }

            GameObject statue = new GameObject(itemName);
            statue.transform.SetParent(holder.transform, false);
            int meshes = 0;
            // модели берём со всех основных рендереров префаба (MeshRenderer и SkinnedMeshRenderer).
            // Дальние LOD-уровни не берём, иначе модели наложатся друг на друга
            foreach (Renderer child in ModelRenderers(prefab))
            {
                // A skinned mesh is drawn here by a plain MeshRenderer, so it appears unskinned.
                Mesh mesh = (child as SkinnedMeshRenderer)?.sharedMesh;
                if (mesh == null && child is MeshRenderer)
                    mesh = child.GetComponent<MeshFilter>()?.sharedMesh;
                if (mesh == null) continue;

                Transform from = prefab.transform;
                Transform to = child.transform;

                // Takes the bench's layer so the copy renders like the bench.
                GameObject piece = new GameObject(to.name) { layer = gameObject.layer };
                piece.transform.SetParent(statue.transform, false);
                // положение, поворот и масштаб берём относительно корня префаба
                piece.transform.localPosition = from.InverseTransformPoint(to.position);
                piece.transform.localRotation = Quaternion.Inverse(from.rotation) * to.rotation;
                piece.transform.localScale = Divide(to.lossyScale, from.lossyScale);

                piece.AddComponent<MeshFilter>().sharedMesh = mesh;
                MeshRenderer renderer = piece.AddComponent<MeshRenderer>();
                // Materials are shared with the prefab, not copied.
                renderer.sharedMaterials = child.sharedMaterials;
                meshes++;
            }

            // Drops the empty statue so nothing invisible is stacked.
            if (meshes == 0)
            {
                Jotunn.Logger.LogWarning($"У предмета {itemName} нет ни одной модели — на верстак не ставлю");
                Object.Destroy(statue);
                return;
            }

            // Effects are attached before cloning, so every clone carries them; FixLights then
            // trims the clones' lights.
            CopyEffects(prefab, statue);

            if (bunch)
            {
                PlaceBunch(statue, point, rotation, size, count);
                return;
            }

            PlaceStack(statue, point, rotation, size, count);
        }

        // частицы и свет префаба ставим на модель; частицы масштабируются вместе с иерархией
        private static void CopyEffects(GameObject prefab, GameObject model)
        {
            Transform root = prefab.transform;
            // скопированные объекты: их дети уже пришли вместе с ними
            List<Transform> copied = new List<Transform>();
            // Inactive objects are listed too; ActiveInPrefab filters them below.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                GameObject src = t.gameObject;
                if (src.GetComponent<ParticleSystem>() == null
                    && src.GetComponent<Light>() == null)
                    continue;
                // Skips effects switched off anywhere in their chain up to the root.
                if (!ActiveInPrefab(t, root))
                    continue;
                // объекты с ZNetView, коллайдером или физикой не копируем
                if (src.GetComponentInChildren<ZNetView>(true) != null
                    || src.GetComponentInChildren<Collider>(true) != null
                    || src.GetComponentInChildren<Rigidbody>(true) != null)
                    continue;
                // Instantiate has already brought this object along with a copied ancestor, so
                // copying it again would duplicate it.
                if (copied.Exists(c => t.IsChildOf(c)))
                    continue;

                AppendEffect(t, src);
                copied.Add(t);
            }

            void AppendEffect(Transform t, GameObject src)
            {
                // Parented with worldPositionStays false, so the local values set next are used as
                // given.
                GameObject effect = Object.Instantiate(src, model.transform, false);
                effect.name = t.name;
                effect.transform.localPosition = root.InverseTransformPoint(t.position);
                effect.transform.localRotation = Quaternion.Inverse(root.rotation) * t.rotation;
                effect.transform.localScale = Divide(t.lossyScale, root.lossyScale);
                foreach (ParticleSystem ps in effect.GetComponentsInChildren<ParticleSystem>(true))
                {
                    ParticleSystem.MainModule main = ps.main;
                    // Hierarchy mode makes particles follow the scale later set on the statue.
                    main.scalingMode = ParticleSystemScalingMode.Hierarchy;
                }
            }
        }

        // свет оставляем только у первой копии и подгоняем его дальность под масштаб: много источников
        // в одном месте лишь нагрузили бы расчёт освещения
        private static void FixLights(GameObject piece, int index, float scale)
        {
            // Clones after the first lose their lights and the flicker and LOD helpers that drive
            // them.
            if (index > 0)
            {
                foreach (LightFlicker lightFlicker in piece.GetComponentsInChildren<LightFlicker>(true))
                    Object.Destroy(lightFlicker);
                foreach (LightLod lightLod in piece.GetComponentsInChildren<LightLod>(true))
                    Object.Destroy(lightLod);
            }
            foreach (Light light in piece.GetComponentsInChildren<Light>(true))
            {
                // The first copy keeps its light, with range scaled to the model: a scale of 0.5
                // halves it.
                if (index > 0) Object.Destroy(light);
                else light.range *= scale;
            }
        }

        // модель уже кучка — копии раскладываем по кругу, каждую наклоняем и поворачиваем иначе,
        // чтобы они не повторяли друг друга
        private void PlaceBunch(GameObject model, Vector3 point, Quaternion rotation, float size, int count)
        {
            // Scale maps the largest side of the placed bounds to size; for example, extent 1.35
            // and size 0.675 give 0.5. Below 0.001 the scale stays 1.
            Bounds logicalBounds = LocalBounds(model, rotation);
            float extent = Mathf.Max(logicalBounds.size.x, Mathf.Max(logicalBounds.size.y, logicalBounds.size.z));
            float scale = extent > 0.001f ? size / extent : 1f;

            // Bottom centre of the bounds: subtracting it seats each copy's base on point.
            Vector3 center = new Vector3(logicalBounds.center.x, logicalBounds.min.y, logicalBounds.center.z);

            for (int i = 0; i < count; i++)
            {
                // The first copy reuses the built model; others are clones under the same holder.
                GameObject piece = i == 0 ? model : Object.Instantiate(model, holder.transform);

                // Copies are spread evenly around the circle; for 6 copies the angles are 0, 60,
                // …, 300. Each leans 12° outward and is yawed by 1.7 times its angle. A single
                // copy gets no lean.
                float angle = 360f * i / count;
                Vector3 outward = Quaternion.Euler(0f, angle, 0f) * Vector3.forward;
                Quaternion tilt = (count > 1 ? Quaternion.AngleAxis(12f, Vector3.Cross(Vector3.up, outward)) : Quaternion.identity)
                    * Quaternion.Euler(0f, angle * 1.7f, 0f);

                // Sizes cycle 100%, 90%, 80% by index, so neighbours differ.
                float pieceScale = scale * (1f - 0.10f * (i % 3));
                // Copies sit 4% of size from the centre; at 0.675 that is 0.027 m.
                Vector3 spread = count > 1 ? outward * (0.04f * size) : Vector3.zero;

                piece.transform.localRotation = tilt * rotation;
                piece.transform.localScale = Vector3.one * pieceScale;
                FixLights(piece, i, pieceScale);
                // Subtracting the tilted, scaled base centre keeps each copy's base at point plus
                // spread, whatever its tilt.
                piece.transform.localPosition = point + spread - tilt * (center * pieceScale);
            }
        }

        // копии кладём стопкой по две в ряд, каждый следующий этаж повёрнут на 90°
        private void PlaceStack(GameObject model, Vector3 point, Quaternion rotation, float size, int count)
        {
            Bounds logicalBounds = LocalBounds(model, rotation);
            float extent = Mathf.Max(logicalBounds.size.x, Mathf.Max(logicalBounds.size.y, logicalBounds.size.z));
            float scale = extent > 0.001f ? size / extent : 1f;

            // Unlike the bunch, these values are already scaled; extents holds full side lengths,
            // not half sizes.
            Vector3 center = new Vector3(logicalBounds.center.x, logicalBounds.min.y, logicalBounds.center.z) * scale;
            Vector3 extents = logicalBounds.size * scale;
            // Pairs sit side by side along the narrower horizontal side, lineWidth apart.
            bool wide = extents.x <= extents.z;
            float lineWidth = wide ? extents.x : extents.z;

            for (int i = 0; i < count; i++)
            {
                GameObject piece = i == 0 ? model : Object.Instantiate(model, holder.transform);

                // Two per floor; for 8 copies, floors 0 to 3, with floors 1 and 3 turned 90°. For
                // 3 copies, the last floor holds one copy, centred.
                int floor = i / 2;
                int onFloor = Mathf.Min(2, count - floor * 2);
                bool turned = floor % 2 == 1;
                Quaternion turn = turned ? Quaternion.Euler(0f, 90f, 0f) : Quaternion.identity;
                // A turned floor rotates the model, so the side-by-side axis swaps with it.
                Vector3 along = (wide != turned) ? Vector3.right : Vector3.forward;
                // Offsets of ±half a width put the two centres one width apart, so they touch.
                float side = onFloor == 1 ? 0f : ((i % 2 == 0 ? -1f : 1f) * 0.5f) * lineWidth;

                piece.transform.localRotation = turn * rotation;
                piece.transform.localScale = Vector3.one * scale;
                FixLights(piece, i, scale);
                // Each floor rises by the scaled height; subtracting the turned base centre seats
                // it like the bunch.
                piece.transform.localPosition = point + along * side + Vector3.up * (floor * extents.y) - turn * center;
            }
        }

        // все включённые и активные MeshRenderer и SkinnedMeshRenderer префаба, кроме дальних уровней детализации
        private static List<Renderer> ModelRenderers(GameObject prefab)
        {
            List<Renderer> result = new List<Renderer>();

            HashSet<Renderer> lodRenderers = new HashSet<Renderer>();
            foreach (LODGroup group in prefab.GetComponentsInChildren<LODGroup>(true))
            {
                // Level 0 is kept; renderers of levels 1 and up are excluded.
                LOD[] levels = group.GetLODs();
                for (int i = 1; i < levels.Length; i++)
                    foreach (Renderer r in levels[i].renderers)
                        if (r != null) lodRenderers.Add(r);
            }

            foreach (Renderer r in prefab.GetComponentsInChildren<Renderer>(true))
            {
                if (!(r is MeshRenderer) && !(r is SkinnedMeshRenderer)) continue;
                if (lodRenderers.Contains(r)) continue;
                if (!r.enabled) continue;
                if (!ActiveInPrefab(r.transform, prefab.transform)) continue;
                result.Add(r);
            }

            return result;
        }

        // объект отключён, если он, или кто-то его выше до самого префаба, выключен
        private static bool ActiveInPrefab(Transform t, Transform root)
        {
            // Walks up to and including root; true only if every object on the way is active
            // itself.
            while (t != null)
            {
                if (!t.gameObject.activeSelf) return false;
                if (t == root) break;
                t = t.parent;
            }
            return true;
        }

        // габариты предмета уже в той ориентации, в которой мы его кладём (углы куба перебираем по его коробке)
        private static Bounds LocalBounds(GameObject model, Quaternion rotation)
        {
            // Tracks the first point so the default Bounds at the origin is not swallowed into the
            // result.
            Bounds bounds = new Bounds();
            bool first = true;
            foreach (MeshFilter filter in model.GetComponentsInChildren<MeshFilter>())
            {
                Bounds mesh = filter.sharedMesh.bounds;
                Transform t = filter.transform;
                // Bits 0–2 of i choose the minus or plus side on x, y and z, giving the eight box
                // corners.
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = mesh.center + Vector3.Scale(mesh.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    // Uses only the filter's local transform, which is enough for the mesh pieces,
                    // since they are direct children of the statue.
                    Vector3 p = rotation * (t.localPosition + t.localRotation * Vector3.Scale(t.localScale, corner));
                    if (first)
                    {
                        bounds = new Bounds(p, Vector3.zero);
                        first = false;
                    }
                    else
                    {
                        bounds.Encapsulate(p);
                    }
                }
            }
            return bounds;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            // Divides component by component, used to turn world scales into scales relative to
            // the prefab root.
            return new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
        }
    }
}
