// Stand-in for BepInEx (it can't be had here): acceptable value ranges and value <-> text conversion.
using System;
using System.Globalization;

namespace BepInEx.Configuration
{
    /// <summary>Limits the values a setting may take.</summary>
    public abstract class AcceptableValueBase
    {
        public Type ValueType { get; }
        protected AcceptableValueBase(Type valueType) => ValueType = valueType;

        public abstract object Clamp(object value);
        public abstract bool IsValid(object value);
        /// <summary>The comment line written to the config file.</summary>
        public abstract string ToDescriptionString();
    }

    /// <summary>Values from MinValue to MaxValue, both included.</summary>
    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; }
        public T MaxValue { get; }

        public AcceptableValueRange(T minValue, T maxValue) : base(typeof(T))
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public override object Clamp(object value) =>
            MinValue.CompareTo(value) > 0 ? MinValue : MaxValue.CompareTo(value) < 0 ? MaxValue : value;

        public override bool IsValid(object value) => MinValue.CompareTo(value) <= 0 && MaxValue.CompareTo(value) >= 0;

        public override string ToDescriptionString() => "# Acceptable value range: From "
            + TypeConverter.Serialize(MinValue, typeof(T)) + " to " + TypeConverter.Serialize(MaxValue, typeof(T));
    }

    /// <summary>Turns setting values into file text and back, invariant culture.</summary>
    internal static class TypeConverter
    {
        public static string Serialize(object value, Type type) => value switch
        {
            null => "",
            bool b => b ? "true" : "false",
            _ => type.IsEnum ? value.ToString() : Convert.ToString(value, CultureInfo.InvariantCulture),
        };

        public static bool TryParse(string text, Type type, out object value)
        {
            value = null;
            if (text == null) return false;
            var (t, inv) = (text.Trim(), CultureInfo.InvariantCulture);
            try
            {
                // Numbers take no thousands separators, so "0,5" is rejected rather than read as 5.
                value = type == typeof(string) ? text
                    : type.IsEnum ? Enum.Parse(type, t, true)
                    : type == typeof(bool) ? bool.Parse(t)
                    : type == typeof(float) ? float.Parse(t, NumberStyles.Float, inv)
                    : type == typeof(double) ? double.Parse(t, NumberStyles.Float, inv)
                    : type == typeof(decimal) ? decimal.Parse(t, NumberStyles.Float, inv)
                    : Convert.ChangeType(t, type, inv); // int, long
                return true;
            }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is ArgumentException) { return false; }
        }
    }
}
