// Stand-in for BepInEx (it can't be had here): the loader that finds, orders and starts plugins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx.Bootstrap
{
    /// <summary>Loads plugin classes from assemblies onto one manager GameObject.</summary>
    public static class Chainloader
    {
        /// <summary>Loaded plugins by GUID, in load order.</summary>
        public static Dictionary<string, PluginInfo> PluginInfos = new();
        public static List<string> DependencyErrors = new();
        public static GameObject ManagerObject;

        private sealed class Candidate
        {
            public Type Type; public BepInPlugin Metadata; public BepInDependency[] Dependencies;
            public override string ToString() => $"[{Metadata.Name} {Metadata.Version}]";
        }

        /// <summary>Sets the config folder, then loads every plugin class of the assemblies, dependencies first.</summary>
        public static void Start(string configPath, params Assembly[] pluginAssemblies)
        {
            Paths.ConfigPath = Path.GetFullPath(configPath);
            Directory.CreateDirectory(Paths.ConfigPath);
            if (ManagerObject == null) ManagerObject = new GameObject("BepInEx_Manager");

            var found = new List<Candidate>();
            foreach (var assembly in pluginAssemblies ?? new Assembly[0])
                foreach (var type in LoadableTypes(assembly))
                {
                    var metadata = type.GetCustomAttribute<BepInPlugin>(false);
                    if (type.IsAbstract || metadata == null || !typeof(BaseUnityPlugin).IsAssignableFrom(type)) continue;
                    found.Add(new Candidate { Type = type, Metadata = metadata,
                        Dependencies = type.GetCustomAttributes<BepInDependency>(false).ToArray() });
                }

            foreach (var plugin in SortByDependencies(found))
            {
                // Dependencies in this set come earlier, so "loaded" covers them unless they were skipped or failed.
                var missing = plugin.Dependencies
                    .Where(d => (d.Flags & BepInDependency.DependencyFlags.HardDependency) != 0
                                && !PluginInfos.ContainsKey(d.DependencyGUID))
                    .Select(d => d.DependencyGUID).ToList();
                if (missing.Count > 0)
                {
                    string error = $"Could not load {plugin} because it has missing dependencies: {string.Join(", ", missing)}";
                    Debug.LogError(error);
                    DependencyErrors.Add(error);
                    continue;
                }

                Debug.Log($"Loading {plugin}");
                try
                {
                    var instance = (BaseUnityPlugin)ManagerObject.AddComponent(plugin.Type);
                    PluginInfos[plugin.Metadata.GUID] = instance.Info;
                }
                catch (Exception e)
                {
                    while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    Debug.LogError($"Error loading {plugin}: {e}");
                }
            }
        }

        // Depth-first: each plugin is preceded by the plugins it names (hard or soft); input order otherwise.
        // In a cycle one member lands before its dependency and is then skipped as missing it.
        private static List<Candidate> SortByDependencies(List<Candidate> plugins)
        {
            var byGuid = plugins.ToDictionary(p => p.Metadata.GUID);
            var sorted = new List<Candidate>();
            var seen = new HashSet<Candidate>();

            void Visit(Candidate plugin)
            {
                if (!seen.Add(plugin)) return;
                foreach (var dependency in plugin.Dependencies)
                    if (byGuid.TryGetValue(dependency.DependencyGUID, out var target)) Visit(target);
                sorted.Add(plugin);
            }

            foreach (var plugin in plugins) Visit(plugin);
            return sorted;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
