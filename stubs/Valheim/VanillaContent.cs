// Stand-in for the game Valheim (it can't be had here): builds the vanilla prefabs and recipes from vanilla.txt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class VanillaContent
{
    public readonly List<GameObject> Prefabs = new List<GameObject>();
    public readonly List<GameObject> Items = new List<GameObject>();
    public readonly List<Recipe> Recipes = new List<Recipe>();
    public readonly List<StatusEffect> StatusEffects = new List<StatusEffect>();

    // Prefabs live under an inactive holder, so they never get messages.
    private readonly GameObject holder = new GameObject("VanillaPrefabs");
    /// <summary>
    /// The meshes carry bounds but no vertices, so they draw nothing, unlike the game's real
    /// models.
    /// </summary>
    private readonly Mesh itemMesh = new Mesh { name = "item", bounds = new Bounds(Vector3.zero, new Vector3(0.4f, 0.2f, 0.3f)) };
    private readonly Material itemMaterial = new Material(Shader.Find("Custom/Item")) { name = "item_mat" };

    public static VanillaContent Load()
    {
        var content = new VanillaContent();
        content.holder.SetActive(false);
        using (Stream stream = typeof(VanillaContent).Assembly.GetManifestResourceStream("vanilla.txt"))
        using (var reader = new StreamReader(stream))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0 || line[0] == '#') continue;
                string[] f = line.Split('|');
                if (f[0] == "item") content.AddItem(f);
                else if (f[0] == "se") content.AddEffect(f);
                else if (f[0] == "recipe") content.AddRecipe(f);
            }
        }
        content.AddWorldPrefabs();
        return content;
    }

    private GameObject Item(string name) => Items.Find(i => i.name == name);

    private void AddEffect(string[] f)
    {
        var se = ScriptableObject.CreateInstance<SE_Stats>();
        se.name = f[1];
        se.m_name = "$se_" + f[1].ToLowerInvariant() + "_name";
        se.m_tooltip = "$se_" + f[1].ToLowerInvariant() + "_tooltip";
        se.m_maxMaxFallSpeed = 5f;
        Localization.instance.AddWord("English", se.m_name.Substring(1), f[2]);
        Localization.instance.AddWord("English", se.m_tooltip.Substring(1), f[3]);
        StatusEffects.Add(se);
    }

    private void AddItem(string[] f)
    {
        GameObject go = NewPrefab(f[1]);
        go.AddComponent<ZNetView>();
        AddModel(go, "model", itemMesh, itemMaterial);
        ItemDrop.ItemData.SharedData shared = go.AddComponent<ItemDrop>().m_itemData.m_shared;
        shared.m_name = "$item_" + f[1].ToLowerInvariant();
        shared.m_description = shared.m_name + "_description";
        shared.m_itemType = (ItemDrop.ItemData.ItemType)Enum.Parse(typeof(ItemDrop.ItemData.ItemType), f[2]);
        shared.m_maxStackSize = int.Parse(f[4]);
        Localization.instance.AddWord("English", shared.m_name.Substring(1), f[3]);
        foreach (string option in f.Length > 5 ? f[5].Split(',') : new string[0])
        {
            string[] kv = option.Split('=');
            string value = kv.Length > 1 ? kv[1] : "";
            switch (kv[0])
            {
                case "armor": shared.m_armor = Float(value); shared.m_armorPerLevel = 2f; break;
                case "maxq": shared.m_maxQuality = int.Parse(value); break;
                case "eitrregen": shared.m_eitrRegenModifier = Float(value); break;
                case "skill": shared.m_skillType = (Skills.SkillType)Enum.Parse(typeof(Skills.SkillType), value); break;
                case "slash": shared.m_damages.m_slash = Float(value); break;
                case "pierce": shared.m_damages.m_pierce = Float(value); break;
                case "resist":
                    shared.m_damageModifiers.Add(new HitData.DamageModPair
                    {
                        m_type = (HitData.DamageType)Enum.Parse(typeof(HitData.DamageType), value),
                        m_modifier = HitData.DamageModifier.Resistant,
                    });
                    break;
                case "effect": shared.m_equipStatusEffect = StatusEffects.Find(se => se.name == value); break;
                case "light": AddLight(go); break;
            }
        }
        Items.Add(go);
        Prefabs.Add(go);
    }

    private void AddRecipe(string[] f)
    {
        var recipe = ScriptableObject.CreateInstance<Recipe>();
        recipe.name = "Recipe_" + f[1];
        recipe.m_item = Item(f[1]).GetComponent<ItemDrop>();
        recipe.m_craftingStation = Workbench().GetComponent<CraftingStation>();
        recipe.m_minStationLevel = int.Parse(f[2]);
        recipe.m_resources = Requirements(f[3]);
        Recipes.Add(recipe);
    }

    private Piece.Requirement[] Requirements(string text)
    {
        var list = new List<Piece.Requirement>();
        foreach (string part in text.Split(','))
        {
            string[] p = part.Split(':');
            list.Add(new Piece.Requirement
            {
                m_resItem = Item(p[0]).GetComponent<ItemDrop>(),
                m_amount = int.Parse(p[1]),
                m_amountPerLevel = p.Length > 2 ? int.Parse(p[2]) : 0,
                m_recover = true,
            });
        }
        return list.ToArray();
    }

    private GameObject workbench;

    // The workbench: Piece, CraftingStation, ZNetView and WearNTear stages drawn with Workbench_mat.
    private GameObject Workbench()
    {
        if (workbench != null) return workbench;
        workbench = NewPrefab("piece_workbench");
        Piece piece = workbench.AddComponent<Piece>();
        piece.m_name = "$piece_workbench";
        piece.m_category = Piece.PieceCategory.Crafting;
        piece.m_resources = Requirements("Wood:10");
        CraftingStation station = workbench.AddComponent<CraftingStation>();
        station.m_name = "$piece_workbench";
        station.m_craftRequireFire = false;
        station.m_showBasicRecipies = true;
        workbench.AddComponent<ZNetView>();
        var material = new Material(Shader.Find("Custom/Piece")) { name = "Workbench_mat" };
        material.SetColor("_Color", new Color(0.9f, 0.8f, 0.7f, 1f));
        material.SetTexture("_MainTex", new Texture2D(512, 512) { name = "workbench_d" });
        var mesh = new Mesh { name = "workbench", bounds = new Bounds(new Vector3(0f, 0.5f, 0f), new Vector3(2.5f, 1f, 1f)) };
        WearNTear wear = workbench.AddComponent<WearNTear>();
        wear.m_new = AddModel(workbench, "new", mesh, material);
        wear.m_worn = AddModel(workbench, "worn", mesh, material);
        wear.m_broken = AddModel(workbench, "broken", mesh, material);
        wear.m_worn.SetActive(false);
        wear.m_broken.SetActive(false);
        Localization.instance.AddWord("English", "piece_workbench", "Workbench");
        Prefabs.Add(workbench);
        return workbench;
    }

    // The Hammer's piece table and the thistle plant lying in the world.
    private void AddWorldPrefabs()
    {
        GameObject table = NewPrefab("_HammerPieceTable");
        table.AddComponent<PieceTable>().m_pieces.Add(Workbench());
        Item("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = table.GetComponent<PieceTable>();
        Prefabs.Add(table);
        GameObject thistle = NewPrefab("Pickable_Thistle");
        thistle.AddComponent<ZNetView>();
        AddModel(thistle, "model", new Mesh { name = "thistle", bounds = new Bounds(new Vector3(0f, 0.4f, 0f), new Vector3(0.5f, 0.8f, 0.5f)) }, itemMaterial);
        Prefabs.Add(thistle);
    }

    private GameObject NewPrefab(string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(holder.transform, false);
        return go;
    }

    private static GameObject AddModel(GameObject parent, string name, Mesh mesh, Material material)
    {
        var model = new GameObject(name);
        model.transform.SetParent(parent.transform, false);
        model.AddComponent<MeshFilter>().sharedMesh = mesh;
        model.AddComponent<MeshRenderer>().sharedMaterials = new[] { material };
        return model;
    }

    // A glow: a light with a particle system, as refined eitr has.
    private static void AddLight(GameObject parent)
    {
        var fx = new GameObject("fx");
        fx.transform.SetParent(parent.transform, false);
        fx.AddComponent<Light>().range = 2f;
        fx.AddComponent<ParticleSystem>();
        fx.AddComponent<LightFlicker>();
    }

    private static float Float(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
