// Stand-in for BepInEx (it can't be had here): a config file with bound entries, read and written in BepInEx's layout.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    /// <summary>Settings of one .cfg file. Values in the file wait as strings until they are bound.</summary>
    public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        private readonly List<ConfigEntryBase> entries = new();
        private readonly Dictionary<ConfigDefinition, ConfigEntryBase> byDefinition = new();
        // File values no entry is bound to, in file order; Bind takes them.
        private readonly Dictionary<ConfigDefinition, string> orphans = new();

        public string ConfigFilePath { get; }
        public bool SaveOnConfigSet { get; set; } = true;
        public BepInPlugin OwnerMetadata { get; }

        /// <summary>Raised (sender = this file) after any entry's value really changed.</summary>
        public event EventHandler<SettingChangedEventArgs> SettingChanged;

        public ConfigFile(string configPath, bool saveOnInit) : this(configPath, saveOnInit, null) { }
        public ConfigFile(string configPath, bool saveOnInit, BepInPlugin ownerMetadata)
        {
            ConfigFilePath = Path.GetFullPath(configPath);
            OwnerMetadata = ownerMetadata;
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            foreach (var pair in ReadFile()) orphans[pair.Key] = pair.Value;
            // In this stub a true saveOnInit rewrites the file even when it already exists.
            // BepInEx itself only reloads an existing file and saves on init only when there is
            // none.
            if (saveOnInit) Save();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description));

        /// <summary>Returns the entry for section+key, making it on the first call from the file's value or the default.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null)
        {
            var definition = new ConfigDefinition(section, key);
            if (byDefinition.TryGetValue(definition, out var existing)) return (ConfigEntry<T>)existing;

            var description = configDescription ?? ConfigDescription.Empty;

            T initial = defaultValue;
            if (orphans.TryGetValue(definition, out var text) && TypeConverter.TryParse(text, typeof(T), out var parsed))
                initial = (T)parsed;
            orphans.Remove(definition);

            var entry = new ConfigEntry<T>(this, definition, defaultValue, description, initial);
            entries.Add(entry);
            byDefinition.Add(definition, entry);
            // This stub saves on every first Bind whatever SaveOnConfigSet is. BepInEx saves there
            // only when SaveOnConfigSet is true.
            Save();
            return entry;
        }

        public ConfigEntryBase this[string section, string key] =>
            byDefinition.TryGetValue(new ConfigDefinition(section, key), out var entry)
                ? entry : throw new KeyNotFoundException($"No setting {section}.{key} is bound");

        public bool ContainsKey(ConfigDefinition key) => key != null && byDefinition.ContainsKey(key);
        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator() =>
            entries.Select(e => new KeyValuePair<ConfigDefinition, ConfigEntryBase>(e.Definition, e)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>Writes the header, then each section (by name) with its entries in bind order and its orphans.</summary>
        public void Save()
        {
            var sb = new StringBuilder();
            if (OwnerMetadata != null)
            {
                sb.AppendLine($"## Settings file was created by plugin {OwnerMetadata.Name} v{OwnerMetadata.Version}")
                  .AppendLine($"## Plugin GUID: {OwnerMetadata.GUID}").AppendLine();
            }

            var bound = entries.ToLookup(e => e.Definition.Section);
            var loose = orphans.ToLookup(o => o.Key.Section);
            foreach (var section in bound.Select(g => g.Key).Union(loose.Select(g => g.Key)).OrderBy(s => s, StringComparer.Ordinal))
            {
                sb.AppendLine("[" + section + "]");
                foreach (var e in bound[section])
                {
                    sb.AppendLine();
                    if (e.Description.Description.Length > 0)
                        foreach (var line in e.Description.Description.Split('\n'))
                            sb.AppendLine("## " + line.TrimEnd('\r'));
                    sb.AppendLine("# Setting type: " + e.SettingType.Name);
                    sb.AppendLine("# Default value: " + TypeConverter.Serialize(e.DefaultValue, e.SettingType));
                    if (e.Description.AcceptableValues != null)
                        sb.AppendLine(e.Description.AcceptableValues.ToDescriptionString());
                    sb.AppendLine(e.Definition.Key + " = " + e.GetSerializedValue());
                }
                foreach (var o in loose[section])
                    sb.AppendLine().AppendLine(o.Key.Key + " = " + o.Value);
                sb.AppendLine();
            }

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, sb.ToString(), new UTF8Encoding(false));
        }

        // Called by ConfigEntry<T>.Value after a real change, before the events.
        internal void OnEntryChanged(ConfigEntryBase entry) { if (SaveOnConfigSet) Save(); }
        internal void RaiseSettingChanged(ConfigEntryBase entry) =>
            SettingChanged?.Invoke(this, new SettingChangedEventArgs(entry));

        // "[Section]" lines and "key = value" lines (split at the first '='); '#' lines and others are skipped.
        private List<KeyValuePair<ConfigDefinition, string>> ReadFile()
        {
            var result = new List<KeyValuePair<ConfigDefinition, string>>();
            if (!File.Exists(ConfigFilePath)) return result;
            string section = "";
            foreach (var raw in File.ReadAllLines(ConfigFilePath))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq < 0) continue;
                var definition = new ConfigDefinition(section, line.Substring(0, eq).Trim());
                result.Add(new KeyValuePair<ConfigDefinition, string>(definition, line.Substring(eq + 1).Trim()));
            }
            return result;
        }
    }
}
