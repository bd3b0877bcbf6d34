// Stand-in for BepInEx (it can't be had here): config definitions, descriptions and entries.
using System;
using System.Collections.Generic;

namespace BepInEx.Configuration
{
    /// <summary>Section and key of one setting; equal when both are equal.</summary>
    public sealed class ConfigDefinition : IEquatable<ConfigDefinition>
    {
        public string Section { get; }
        public string Key { get; }

        /// <summary>
        /// This stub accepts any section and key, null included; BepInEx's ConfigDefinition throws
        /// for a null name, for surrounding whitespace and for characters its file format can't
        /// hold, such as = or square brackets.
        /// </summary>
        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }

        public bool Equals(ConfigDefinition other) => other is not null && Section == other.Section && Key == other.Key;
        public override bool Equals(object obj) => Equals(obj as ConfigDefinition);
        public override int GetHashCode() => HashCode.Combine(Section, Key);
        public override string ToString() => Section + "." + Key;
    }

    /// <summary>Help text, allowed values and free-form tags of a setting.</summary>
    public class ConfigDescription
    {
        public static ConfigDescription Empty { get; } = new ConfigDescription("");

        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
        public object[] Tags { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
        {
            Description = description ?? "";
            AcceptableValues = acceptableValues;
            Tags = tags ?? new object[0];
        }
    }

    /// <summary>Raised by ConfigFile after a setting's value changed.</summary>
    public sealed class SettingChangedEventArgs : EventArgs
    {
        public ConfigEntryBase ChangedSetting { get; }
        public SettingChangedEventArgs(ConfigEntryBase changedSetting) => ChangedSetting = changedSetting;
    }

    /// <summary>One bound setting, without its value type.</summary>
    public abstract class ConfigEntryBase
    {
        public ConfigFile ConfigFile { get; }
        public ConfigDefinition Definition { get; }
        public ConfigDescription Description { get; }
        public Type SettingType { get; }
        public object DefaultValue { get; }
        public abstract object BoxedValue { get; set; }

        protected internal ConfigEntryBase(ConfigFile configFile, ConfigDefinition definition, Type settingType,
            object defaultValue, ConfigDescription description)
        {
            ConfigFile = configFile;
            Definition = definition;
            SettingType = settingType;
            DefaultValue = defaultValue;
            Description = description ?? ConfigDescription.Empty;
        }

        public string GetSerializedValue() => TypeConverter.Serialize(BoxedValue, SettingType);

        /// <summary>Parses and sets the value; text that can't be parsed is ignored.</summary>
        public void SetSerializedValue(string value)
        {
            // Text that fails to parse is dropped silently here, while BepInEx also logs a warning
            // naming the setting.
            if (TypeConverter.TryParse(value, SettingType, out var parsed)) BoxedValue = parsed;
        }

        internal object Clamp(object value) =>
            Description.AcceptableValues != null ? Description.AcceptableValues.Clamp(value) : value;
    }

    /// <summary>A bound setting of type T.</summary>
    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        /// <summary>Raised (sender = this entry) after Value really changed.</summary>
        public event EventHandler SettingChanged;

        internal ConfigEntry(ConfigFile configFile, ConfigDefinition definition, T defaultValue,
            ConfigDescription description, T initialValue)
            : base(configFile, definition, typeof(T), defaultValue, description) => value = (T)Clamp(initialValue);

        public T Value
        {
            get => value;
            set
            {
                T clamped = (T)Clamp(value);
                if (EqualityComparer<T>.Default.Equals(clamped, this.value)) return;
                this.value = clamped;
                ConfigFile.OnEntryChanged(this);
                SettingChanged?.Invoke(this, EventArgs.Empty);
                ConfigFile.RaiseSettingChanged(this);
            }
        }

        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }
}
