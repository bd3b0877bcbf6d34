// Stand-in for the Jotunn library (it can't be had here): custom items, pieces, recipes, effects and console commands.
using System;
using Jotunn.Configs;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn.Entities
{
    public class CustomItem
    {
        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }

        // A renamed clone of the vanilla item prefab.
        public CustomItem(string name, string basePrefabName)
        {
            ItemPrefab = PrefabManager.Instance.CreateClonedPrefab(name, basePrefabName);
            ItemDrop = ItemPrefab != null ? ItemPrefab.GetComponent<ItemDrop>() : null;
        }
    }

    public class CustomPiece
    {
        public GameObject PiecePrefab { get; }
        public Piece Piece { get; }
        public PieceConfig Config { get; }

        // A clone of the vanilla piece with the config's name, description and category; its requirements
        // are resolved by name at registration.
        public CustomPiece(string name, string basePieceName, PieceConfig pieceConfig)
        {
            Config = pieceConfig;
            PiecePrefab = PrefabManager.Instance.CreateClonedPrefab(name, basePieceName);
            Piece = PiecePrefab != null ? PiecePrefab.GetComponent<Piece>() : null;
            if (Piece == null) return;
            if (pieceConfig.Name != null) Piece.m_name = pieceConfig.Name;
            if (pieceConfig.Description != null) Piece.m_description = pieceConfig.Description;
            if (Enum.TryParse(pieceConfig.Category, out Piece.PieceCategory category)) Piece.m_category = category;
        }
    }

    public class CustomRecipe
    {
        public Recipe Recipe { get; }
        public RecipeConfig Config { get; }

        // The Recipe object exists at once; its item, station and requirements are resolved by name at registration.
        public CustomRecipe(RecipeConfig recipeConfig)
        {
            Config = recipeConfig;
            Recipe = ScriptableObject.CreateInstance<Recipe>();
            Recipe.name = recipeConfig.Name ?? "Recipe_" + recipeConfig.Item;
        }
    }

    public class CustomStatusEffect
    {
        public StatusEffect StatusEffect { get; }
        public bool FixReference { get; }

        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference)
        {
            StatusEffect = statusEffect;
            FixReference = fixReference;
        }
    }

    public abstract class ConsoleCommand
    {
        public abstract string Name { get; }
        public abstract string Help { get; }
        public virtual bool IsCheat => false;
        public abstract void Run(string[] args);
    }
}
