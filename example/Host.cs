// The host's part: BepInEx loads Jotunn and the plugin, the game starts, frames run, typed lines go to the game console.
using System.IO;
using System.Reflection;
using BepInEx.Bootstrap;
using UnityEngine;

namespace Example
{
    public static class Host
    {
        // Loads the plugins the way BepInEx does, from the config folder given, then starts the game world.
        public static void Start(string configFolder)
        {
            Assembly mod = Assembly.LoadFrom(Path.Combine(System.AppContext.BaseDirectory, "GarmeRo.dll"));
            Chainloader.Start(configFolder, typeof(Jotunn.Main).Assembly, mod);
            Game.StartWorld();
            FrameRunner.Step();
        }

        // Runs one console line, then a frame; returns what the console printed for it.
        public static string[] Type(string line)
        {
            int before = global::Console.instance.m_output.Count;
            global::Console.instance.TryRunCommand(line);
            FrameRunner.Step();
            return global::Console.instance.m_output.GetRange(before, global::Console.instance.m_output.Count - before).ToArray();
        }

        // The game closes: the plugins' manager object goes, so they unpatch.
        public static void Stop() => Object.Destroy(Chainloader.ManagerObject);
    }
}
