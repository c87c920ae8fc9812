/*
 * Stand-in for BepInEx's config files: ConfigFile binds settings by section and key, and
 * ConfigEntry holds one setting's value. A setting takes the value already saved in the file when
 * there is one that parses, else its default. The file is rewritten, with its sections, each
 * description as a comment and "key = value" lines, whenever a setting is bound or changed.
 * Settings read from the file that nothing has bound yet are written back as they were.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace BepInEx.Configuration
{
    /// <summary>
    /// A config file of sections and key = value settings.
    /// </summary>
    public class ConfigFile
    {
        private readonly string _path;
        private readonly List<Setting> _settings = new List<Setting>();

        private class Setting
        {
            public string Section;
            public string Key;
            public string Description;
            public Func<string> Text;
        }

        /// <summary>Opens the file at path, reading the settings it already holds.</summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            _path = configPath;
            if (File.Exists(_path))
            {
                string section = "";
                foreach (string rawLine in File.ReadAllLines(_path))
                {
                    string line = rawLine.Trim();
                    int equals = line.IndexOf('=');
                    if (line.StartsWith("[") && line.EndsWith("]"))
                        section = line.Substring(1, line.Length - 2);
                    else if (!line.StartsWith("#") && equals > 0)
                    {
                        string value = line.Substring(equals + 1).Trim();
                        _settings.Add(new Setting { Section = section, Key = line.Substring(0, equals).Trim(), Text = () => value });
                    }
                }
            }
            if (saveOnInit)
                Save();
        }

        /// <summary>
        /// Binds a setting: its saved value if the file holds one that parses, else the default.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            T value = defaultValue;
            Setting setting = _settings.Find(s => s.Section == section && s.Key == key);
            if (setting == null)
            {
                setting = new Setting { Section = section, Key = key };
                _settings.Add(setting);
            }
            else
            {
                try
                {
                    string text = setting.Text();
                    value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), text, true)
                        : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception ex) when (ex is ArgumentException || ex is FormatException)
                {
                    // A saved value that does not parse gives way to the default.
                }
            }

            var entry = new ConfigEntry<T>(this, value);
            setting.Description = description;
            setting.Text = () => entry.Value.ToString();
            Save();
            return entry;
        }

        /// <summary>Writes every setting to the file.</summary>
        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            var text = new StringBuilder();
            foreach (string section in _settings.Select(s => s.Section).Distinct())
            {
                text.AppendLine($"[{section}]");
                foreach (Setting setting in _settings.Where(s => s.Section == section))
                {
                    text.AppendLine();
                    if (setting.Description != null)
                        text.AppendLine("## " + setting.Description);
                    text.AppendLine($"{setting.Key} = {setting.Text()}");
                }
                text.AppendLine();
            }
            File.WriteAllText(_path, text.ToString());
        }
    }

    /// <summary>
    /// One bound setting.
    /// </summary>
    public class ConfigEntry<T>
    {
        private readonly ConfigFile _file;
        private T _value;

        internal ConfigEntry(ConfigFile file, T value)
        {
            _file = file;
            _value = value;
        }

        /// <summary>The setting's value; setting it saves the file.</summary>
        public T Value
        {
            get => _value;
            set
            {
                _value = value;
                _file.Save();
            }
        }
    }
}
