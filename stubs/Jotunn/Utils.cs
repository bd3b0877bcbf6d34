// Stand-in for the Jotunn library (it can't be had here): asset loading and the network attributes.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Jotunn.Utils
{
    public static class AssetUtils
    {
        // The embedded resource whose name ends with bundleName, null when there is none.
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly)
        {
            string resource = resourceAssembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(bundleName, StringComparison.Ordinal));
            if (resource == null) { Logger.LogError("No embedded asset bundle " + bundleName); return null; }
            using (Stream stream = resourceAssembly.GetManifestResourceStream(resource))
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return AssetBundle.LoadFromMemory(memory.ToArray());
            }
        }

        // A texture sized from the PNG header (IHDR width and height, big-endian); null for other data.
        public static Texture2D LoadImage(byte[] data)
        {
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data == null || data.Length < 24 || !data.Take(8).SequenceEqual(signature)) return null;
            // Only the PNG header is read: no pixel data reaches the texture, and JPEG or other
            // data gives null, unlike Unity's ImageConversion.LoadImage, which decodes PNG or JPEG
            // pixels into the texture.
            return new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
        }

        private static int BigEndian(byte[] data, int offset) =>
            (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
    }

    public enum CompatibilityLevel { NotEnforced, VanillaClientOnly, EveryoneMustHaveMod, ClientMustHaveMod, ServerMustHaveMod, OnlySyncWhenInstalled }

    public enum VersionStrictness { None, Major, Minor, Patch }

    public enum AdminOnlyStrictness { IfOnServer, Always }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }

        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SynchronizationModeAttribute : Attribute
    {
        public AdminOnlyStrictness ShouldBeEnforced { get; }

        public SynchronizationModeAttribute(AdminOnlyStrictness shouldBeEnforced) => ShouldBeEnforced = shouldBeEnforced;
    }
}
