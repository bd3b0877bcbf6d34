// Stand-in for the game Valheim (it can't be had here): the game start, the console and the localization.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class Game : MonoBehaviour
{
    public static int m_worldLevel;

    // The game's start as the host sees it: the vanilla content, ZNetScene, ObjectDB, the local player,
    // the crafting panel and the console.
    public static void StartWorld()
    {
        VanillaContent content = VanillaContent.Load();
        var main = new GameObject("_GameMain");
        main.SetActive(false);
        main.AddComponent<Game>();
        main.AddComponent<MessageHud>();
        main.AddComponent<ZNetScene>().m_prefabs.AddRange(content.Prefabs);
        ObjectDB db = main.AddComponent<ObjectDB>();
        db.m_items.AddRange(content.Items);
        db.m_recipes.AddRange(content.Recipes);
        db.m_StatusEffects.AddRange(content.StatusEffects);
        main.SetActive(true);
        SpawnPlayer();
        new GameObject("InventoryGui", typeof(RectTransform)).AddComponent<InventoryGui>();
        new GameObject("Console").AddComponent<Console>();
    }

    public static Player SpawnPlayer() => new GameObject("Player").AddComponent<Player>();
}

public class Localization
{
    private static Localization s_instance;
    public static Localization instance => s_instance ??= new Localization();

    private readonly Dictionary<string, Dictionary<string, string>> m_words = new Dictionary<string, Dictionary<string, string>>();
    private string m_language = "English";

    public void SetLanguage(string language) => m_language = language;

    public void AddWord(string language, string key, string text)
    {
        if (!m_words.TryGetValue(language, out var words)) m_words[language] = words = new Dictionary<string, string>();
        words[key] = text;
    }

    // Each $key becomes the current language's text, else the English one; unknown keys stay.
    public string Localize(string text) =>
        text == null ? null : Regex.Replace(text, @"\$(\w+)", m => Translate(m_language, m.Groups[1].Value) ?? Translate("English", m.Groups[1].Value) ?? m.Value);

    private string Translate(string language, string key) =>
        m_words.TryGetValue(language, out var words) && words.TryGetValue(key, out string text) ? text : null;
}

public class Terminal : MonoBehaviour
{
    public class ConsoleEventArgs
    {
        public string[] Args;
        public string FullLine;
        public Terminal Context;
    }

    public class ConsoleCommand
    {
        public string Command;
        public string Description;
        public bool IsCheat;
        public Action<ConsoleEventArgs> action;

        public ConsoleCommand(string command, string description, Action<ConsoleEventArgs> action, bool isCheat = false)
        {
            Command = command;
            Description = description;
            IsCheat = isCheat;
            this.action = action;
            commands[command.ToLowerInvariant()] = this;
        }
    }

    public static readonly Dictionary<string, ConsoleCommand> commands = new Dictionary<string, ConsoleCommand>();
    public static bool m_cheat;
    // Every line printed, oldest first.
    public readonly List<string> m_output = new List<string>();

    static Terminal()
    {
        new ConsoleCommand("devcommands", "toggles cheats", args => { m_cheat = !m_cheat; args.Context.Print("Dev commands: " + m_cheat); });
        new ConsoleCommand("nocost", "no build or craft cost", args =>
        {
            if (Player.m_localPlayer == null) return;
            Player.m_localPlayer.SetNoPlacementCost(!Player.m_localPlayer.NoCostCheat());
            args.Context.Print("No placement cost: " + Player.m_localPlayer.NoCostCheat());
        }, isCheat: true);
    }

    // Runs a typed line: the first word names the command; cheat commands need devcommands first.
    public void TryRunCommand(string text)
    {
        string[] args = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0) return;
        if (!commands.TryGetValue(args[0].ToLowerInvariant(), out ConsoleCommand command)) { Print("Unknown command: " + args[0]); return; }
        if (command.IsCheat && !m_cheat) { Print("Cheats are not enabled: type devcommands first"); return; }
        command.action(new ConsoleEventArgs { Args = args, FullLine = text, Context = this });
    }

    public void Print(string text) => m_output.Add(text);
}

public class Console : Terminal
{
    public static Console instance;

    private void Awake() => instance = this;
}
