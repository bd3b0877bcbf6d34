// Stand-in for BepInEx (it can't be had here): the base class of every plugin.
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    /// <summary>A plugin component. Its constructor makes the plugin's own config file.</summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }
        public PluginInfo Info { get; }

        protected BaseUnityPlugin()
        {
            var type = GetType();
            var metadata = type.GetCustomAttribute<BepInPlugin>(false);

            Info = new PluginInfo { Metadata = metadata, Instance = this };
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, metadata.GUID + ".cfg"), false, metadata);
        }
    }
}
