/*
 * Stand-in for BepInEx 5: the plug-in attributes, a named log that prints to the console, a
 * config file under BepInEx/config in the working folder, and the list of installed plug-ins,
 * which the host fills.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    /// <summary>
    /// Marks another plug-in this one works with; nothing here orders loading by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            SoftDependency
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags)
        {
        }
    }

    public class PluginInfo
    {
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Bootstrap
{
    public static class Chainloader
    {
        /// <summary>
        /// Installed plug-ins by GUID.
        /// </summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new Dictionary<string, PluginInfo>();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName)
        {
            this.sourceName = sourceName;
        }

        public void LogInfo(object data)
        {
            Console.WriteLine($"[Info   : {sourceName}] {data}");
        }
    }
}

namespace BepInEx.Configuration
{
    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T minValue;
        private readonly T maxValue;

        /// <summary>
        /// This stub accepts any pair; BepInEx throws an ArgumentException unless minValue is lower
        /// than maxValue.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
        }

        public override object Clamp(object value)
        {
            if (minValue.CompareTo(value) > 0)
                return minValue;
            if (maxValue.CompareTo(value) < 0)
                return maxValue;
            return value;
        }
    }

    public class ConfigDescription
    {
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }

        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }
    }

    public abstract class ConfigEntryBase
    {
        public string Section;
        public string Key;
        public ConfigDescription Description;
        public abstract object BoxedValue { get; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile file;
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T value, ConfigDescription description)
        {
            this.file = file;
            Section = section;
            Key = key;
            Description = description;
            this.value = Clamp(value);
        }

        public override object BoxedValue => value;

        /// <summary>
        /// Held to the acceptable range; a new value is saved to the file at once.
        /// </summary>
        public T Value
        {
            get => value;
            // Every set saves here, even to the same value, and no SettingChanged event is raised;
            // BepInEx skips an unchanged value and raises that event otherwise.
            set
            {
                this.value = Clamp(value);
                file.Save();
            }
        }

        private T Clamp(T raw)
        {
            return Description.AcceptableValues == null ? raw : (T)Description.AcceptableValues.Clamp(raw);
        }
    }

    /// <summary>
    /// Reads `[Section]` and `Key = Value` lines when the file exists, and writes every bound
    /// entry back whenever an entry is bound or set.
    /// </summary>
    public class ConfigFile
    {
        private readonly string path;
        private readonly Dictionary<(string, string), string> saved = new Dictionary<(string, string), string>();
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();

        public ConfigFile(string path)
        {
            this.path = path;
            if (!File.Exists(path))
                return;
            string section = "";
            foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
            {
                int split = line.IndexOf('=');
                if (line.StartsWith("["))
                    section = line.Trim('[', ']');
                else if (split > 0 && !line.StartsWith("#"))
                    saved[(section, line.Substring(0, split).Trim())] = line.Substring(split + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// Binding a section and key again adds a second entry here, and text that does not convert
        /// throws; BepInEx returns the entry already bound and, with a warning, keeps the default
        /// for text it cannot parse.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            T value = defaultValue;
            if (saved.TryGetValue((section, key), out var text))
                value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            var entry = new ConfigEntry<T>(this, section, key, value, description);
            entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>
        /// Writes only section headers, descriptions and lower-cased values; BepInEx also writes a
        /// file header and each setting's type, default and range.
        /// </summary>
        internal void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using var writer = new StreamWriter(path);
            foreach (var group in entries.GroupBy(e => e.Section))
            {
                writer.WriteLine($"[{group.Key}]");
                foreach (var entry in group)
                {
                    writer.WriteLine();
                    writer.WriteLine("## " + entry.Description.Description.Replace("\n", "\n## "));
                    writer.WriteLine($"{entry.Key} = {Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture).ToLowerInvariant()}");
                }
                writer.WriteLine();
            }
        }
    }
}
