// Stand-in for BepInEx, the plug-in loader: the plug-in attribute and base class, its logger, and
// the .cfg file that holds the plug-in's settings, read and written through ini-parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using IniParser;
using IniParser.Model;

namespace BepInEx
{
    /// <summary>
    /// Imitates the BepInEx pieces the plug-in uses; its config file is rewritten whole on every
    /// bind and every change.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) => GUID = guid;

        public string GUID { get; }
    }

    public abstract class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; } = new ManualLogSource();

        protected BaseUnityPlugin()
        {
            string guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.GetFullPath(Path.Combine("BepInEx", "config", guid + ".cfg")));
        }
    }

    public class ManualLogSource
    {
        public void LogWarning(object data) => Console.WriteLine("[Warning] " + data);
    }
}

namespace BepInEx.Configuration
{
    public abstract class ConfigEntryBase(string section, string key, string description)
    {
        internal readonly string Section = section, Key = key, Description = description;
        internal abstract string Text { get; set; }
    }

    public class ConfigEntry<T>(ConfigFile file, string section, string key, T defaultValue, string description)
        : ConfigEntryBase(section, key, description)
    {
        T value = defaultValue;

        public T Value
        {
            get => value;
            // Saves and raises SettingChanged on every set, even of an equal value, whereas
            // BepInEx returns early when the value is unchanged.
            set
            {
                this.value = value;
                file.OnSettingChanged();
            }
        }

        internal override string Text
        {
            get => Convert.ToString(value, CultureInfo.InvariantCulture);
            set => this.value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ConfigFile(string path)
    {
        static readonly FileIniDataParser Parser = new FileIniDataParser();
        readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        IniData stored = File.Exists(path) ? Parser.ReadFile(path) : new IniData();

        public event EventHandler SettingChanged;
        public event EventHandler ConfigReloaded;

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var entry = new ConfigEntry<T>(this, section, key, defaultValue, description);
            Load(entry);
            entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>
        /// Writes file values straight into entries without raising SettingChanged, unlike BepInEx,
        /// which sets each through its value and so raises it for changed ones.
        /// </summary>
        public void Reload()
        {
            stored = Parser.ReadFile(path);
            foreach (ConfigEntryBase entry in entries)
                Load(entry);
            ConfigReloaded?.Invoke(this, EventArgs.Empty);
        }

        internal void OnSettingChanged()
        {
            Save();
            SettingChanged?.Invoke(this, EventArgs.Empty);
        }

        // A key the file holds overrides the entry's current value; a missing key leaves it.
        void Load(ConfigEntryBase entry)
        {
            string text = stored[entry.Section][entry.Key];
            if (text != null)
                entry.Text = text;
        }

        void Save()
        {
            var data = new IniData();
            foreach (ConfigEntryBase entry in entries)
            {
                data[entry.Section][entry.Key] = entry.Text;
                data[entry.Section].GetKeyData(entry.Key).Comments.Add(" " + entry.Description);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            Parser.WriteFile(path, data);
        }
    }
}
