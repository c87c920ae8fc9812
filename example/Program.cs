/*
 * Runs the dorvolin plugin from the command line over the Unity and BepInEx stand-ins. Game does
 * the loader's part: it finds the class marked [BepInPlugin] in the plugin's assembly and adds it
 * to a new GameObject, so its Awake runs as under BepInEx. It then does the game's part: each
 * command read from standard input becomes one frame of the player loop, one second long, and
 * what the frame drew is printed after it. What the plugin logs appears as it is written. quit, or
 * the end of input, destroys the plugin's objects so their OnDestroy runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using UnityEngine;

namespace galdafen.Example
{
    /// <summary>
    /// Reads commands and runs the game until quit or the end of input.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Loads the plugin, draws the first frame, then runs one frame per command.
        /// </summary>
        public static void Main()
        {
            var game = new Game(Console.Out);
            game.Run("wait");
            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                game.Run(line);
            }
            game.Quit();
        }
    }

    /// <summary>
    /// The game and the loader: loads the plugin and turns commands into frames.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// The line printed for a command that is not understood.
        /// </summary>
        public const string Usage = "Commands: key <key> | key ctrl+<key> (also shift+, alt+) | click <button text or text field name> | " +
            "type <text> | move X Y | drag X1 Y1 X2 Y2 | screen W H | wait (or an empty line) | quit";

        private readonly TextWriter _output;
        private int _frame;

        /// <summary>
        /// Loads the plugin as BepInEx does.
        /// </summary>
        public Game(TextWriter output)
        {
            _output = output;
            Type pluginType = typeof(PluginBase).Assembly.GetTypes()
                .First(type => type.GetCustomAttribute<BepInPlugin>() != null);
            new GameObject("BepInEx_Manager").AddComponent(pluginType);
        }

        /// <summary>
        /// Runs one command as one frame (a drag takes three) and prints what each frame drew.
        /// </summary>
        public void Run(string line)
        {
            string command = line.Trim();
            int space = command.IndexOf(' ');
            string name = space < 0 ? command : command.Substring(0, space);
            string argument = space < 0 ? "" : command.Substring(space + 1).Trim();
            float[] numbers = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Select(word => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : float.NaN)
                .ToArray();
            bool twoNumbers = numbers.Length == 2 && !numbers.Any(float.IsNaN);

            if (name == "" || name == "wait")
            {
                Frame();
            }
            else if (name == "key" && TryParseKeys(argument, out KeyCode key, out KeyCode[] modifiers))
            {
                PlayerLoop.PressKey(key, modifiers);
                Frame();
            }
            else if (name == "click" && argument.Length > 0)
            {
                if (PlayerLoop.Click(argument))
                    Frame();
                else
                    _output.WriteLine($"Nothing named '{argument}' was drawn in the last frame");
            }
            else if (name == "type" && argument.Length > 0)
            {
                PlayerLoop.Type(argument);
                Frame();
            }
            else if (name == "move" && twoNumbers)
            {
                PlayerLoop.MoveMouse(numbers[0], numbers[1]);
                Frame();
            }
            else if (name == "screen" && twoNumbers)
            {
                PlayerLoop.SetScreenSize((int)numbers[0], (int)numbers[1]);
                Frame();
            }
            else if (name == "drag" && numbers.Length == 4 && !numbers.Any(float.IsNaN))
            {
                PlayerLoop.MouseDown(numbers[0], numbers[1]);
                Frame();
                PlayerLoop.MoveMouse(numbers[2], numbers[3]);
                Frame();
                PlayerLoop.MouseUp(numbers[2], numbers[3]);
                Frame();
            }
            else
            {
                _output.WriteLine(Usage);
            }
        }

        /// <summary>
        /// Closes the game: every GameObject is destroyed and its components' OnDestroy runs.
        /// </summary>
        public void Quit()
        {
            PlayerLoop.Quit();
        }

        private void Frame()
        {
            _frame++;
            _output.WriteLine($"--- frame {_frame} ---");
            _output.Write(PlayerLoop.RunFrame(1f));
        }

        /// <summary>
        /// Reads "F", "ctrl+F", "ctrl+shift+F" and the like.
        /// </summary>
        private static bool TryParseKeys(string text, out KeyCode key, out KeyCode[] modifiers)
        {
            string[] parts = text.Split('+');
            modifiers = parts.Take(parts.Length - 1).Select(part =>
                part.Equals("ctrl", StringComparison.OrdinalIgnoreCase) ? KeyCode.LeftControl :
                part.Equals("shift", StringComparison.OrdinalIgnoreCase) ? KeyCode.LeftShift :
                part.Equals("alt", StringComparison.OrdinalIgnoreCase) ? KeyCode.LeftAlt : KeyCode.None).ToArray();
            return Enum.TryParse(parts[parts.Length - 1], true, out key) && Enum.IsDefined(key) && key != KeyCode.None
                && !modifiers.Contains(KeyCode.None);
        }
    }
}
