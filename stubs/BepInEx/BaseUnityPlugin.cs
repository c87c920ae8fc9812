/*
 * Stand-in for BepInEx's plugin model: the BepInPlugin attribute that names a plugin, and
 * BaseUnityPlugin, the MonoBehaviour a plugin derives from. The base class reads the attribute of
 * the concrete class to make the plugin's log source and its config file,
 * BepInEx/config/<guid>.cfg under the working directory.
 */
using System;
using System.IO;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    /// <summary>
    /// Marks a class as a BepInEx plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>Unique id of the plugin.</summary>
        public string GUID { get; }
        /// <summary>Display name.</summary>
        public string Name { get; }

        /// <summary>Names a plugin; the version is not needed here.</summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    /// <summary>
    /// Base class of plugins that BepInEx loads.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>The plugin's config file.</summary>
        protected ConfigFile Config { get; }

        /// <summary>The plugin's log source.</summary>
        protected ManualLogSource Logger { get; }

        /// <summary>Makes the log source and config file from the plugin's attribute.</summary>
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config", info.GUID + ".cfg"), true);
        }
    }
}
