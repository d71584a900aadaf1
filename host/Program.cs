/*
 * Runs the game from a console. Main switches to invariant culture, registers the scenes, loads
 * the scene named by the first argument or "CIScene", runs one frame, and then reads standard
 * input one command per line. Each command is echoed and passed to Run, which advances frames,
 * feeds simulated mouse, key and GUI input, clicks buttons by name or path, or makes one allowed
 * method call; Screen renders what is visible. An exception ends only its own command; the session
 * ends at end of input, on "quit" or on an engine quit request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace JumpWarriorHost
{
    /// <summary>The console start: builds the first scene, then reads commands, one a line, and prints what the game shows.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Making invariant culture the default keeps number text independent of the host's
            // regional settings, such as a comma decimal separator.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            Scenes.Register();
            Engine.LoadScene(args.Length > 0 ? args[0] : "CIScene");
            // One frame runs before any command, so the first command meets a scene that has
            // already been updated once.
            Engine.Frame();

            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with '#' are skipped without echo, so command
                // scripts can hold comments.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    // A false result leaves the loop but still reaches the PlayerPrefs save below.
                    if (!Run(line, Console.Out)) break;
                }
                catch (Exception e)
                {
                    // Only the message is printed, so a bad argument such as "wait abc" ends that
                    // command and not the session.
                    Console.WriteLine("error: " + e.Message);
                }
            }
            // Unity saves PlayerPrefs when the application quits.
            PlayerPrefs.Save();
            return 0;
        }

        /// <summary>Runs one command; false on quit.</summary>
        public static bool Run(string line, TextWriter output)
        {
            // parts[0] must exist, so Run needs a line with at least one non-space character; Main
            // filters out blank lines before calling it.
            string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // arg is everything after the first space, trimmed, so inner spaces survive: "click
            // Menu/Play Button" gives "Menu/Play Button".
            string arg = parts.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
            switch (parts[0])
            {
                case "wait":
                    Engine.RunSeconds(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "screen":
                    output.Write(Screen());
                    break;
                // Input arrives in a frame: what was just shown has started by then.
                case "click":
                    Engine.Frame();
                    Click(arg, output);
                    break;
                case "call":
                    Engine.Frame();
                    // "call" uses the split words instead: parts[1] is the target and the rest are
                    // its arguments, and a missing target throws and is reported by Main.
                    Call(parts[1], parts.Skip(2).ToArray(), output);
                    break;
                case "press":
                    Engine.Frame();
                    Input.Press(KeyCode.Mouse0);
                    // The touch handler is also called directly, but only when a GameUIController
                    // shared instance exists.
                    GameUIController._sharedInstance?.ProcessTouchBegin();
                    break;
                case "release":
                    Engine.Frame();
                    Input.Release(KeyCode.Mouse0);
                    GameUIController._sharedInstance?.ProcessTouchEnd();
                    break;
                case "back":
                    // Escape stays held for exactly one frame and is then released without another
                    // frame.
                    Input.Press(KeyCode.Escape);
                    Engine.Frame();
                    Input.Release(KeyCode.Escape);
                    break;
                case "gui":
                    // The press is set before the frame so that this frame can act on it.
                    GUI.Press(arg);
                    Engine.Frame();
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + parts[0]);
                    break;
            }
            // Run also returns false when the command led the engine to request quit.
            return !Engine.QuitRequested;
        }

        /// <summary>The visible UI: each active, enabled Text with its text, and each active Button.</summary>
        public static string Screen()
        {
            var sb = new System.Text.StringBuilder();
            // Starts from root objects and walks each hierarchy depth first, keeping only objects
            // that are active in the hierarchy.
            var shown = Engine.Objects.Where(g => g.transform.parent == null).SelectMany(g => Hierarchy(g.transform)).Where(t => t.gameObject.activeInHierarchy).ToList();
            // Only the first Text on each object counts, and only when it is enabled and
            // non-empty; line breaks become " | " so each entry stays on one output line.
            foreach (var text in shown.Select(t => t.GetComponents<Text>().FirstOrDefault()).Where(t => t != null && t.enabled && !string.IsNullOrEmpty(t.text)))
                sb.AppendLine("text   " + Engine.PathOf(text.transform) + ": " + text.text.Replace("\n", " | "));
            // Buttons are listed whether or not they are interactable, and non-interactable ones
            // are marked.
            foreach (var button in shown.Select(t => t.GetComponents<Button>().FirstOrDefault()).Where(b => b != null))
                sb.AppendLine("button " + Engine.PathOf(button.transform) + (button.interactable ? "" : " (disabled)"));
            foreach (var title in GUI.LastButtons)
                sb.AppendLine("gui    " + title);
            return sb.ToString();
        }

        // In the order the UI lays them out: each object before its children, siblings in order.
        static IEnumerable<Transform> Hierarchy(Transform t) =>
            new[] { t }.Concat(Enumerable.Range(0, t.childCount).SelectMany(i => Hierarchy(t.GetChild(i))));

        /// <summary>
        /// Matches an active button by exact name or by path suffix, so "Play" finds
        /// ".../Menu/Play"; when several match, the first from Engine.FindAll wins.
        /// </summary>
        public static Button FindButton(string name) =>
            Engine.FindAll<Button>().Where(b => b.gameObject.activeInHierarchy)
                .FirstOrDefault(b => b.name == name || Engine.PathOf(b.transform).EndsWith("/" + name));

        static void Click(string name, TextWriter output)
        {
            Button button = FindButton(name);
            if (button == null) { output.WriteLine("no active button " + name); return; }
            if (!button.interactable) { output.WriteLine("button " + name + " is disabled"); return; }
            button.onClick.Invoke();
        }

        // The window that only a scene's button would open.
        static void Call(string target, string[] args, TextWriter output)
        {
            if (target != "InstantDungeonSelectUIController.SetOnOffInstantDungeonUI") { output.WriteLine("not callable: " + target); return; }
            // Single throws unless exactly one such controller exists, and args[0] must parse as a
            // bool ("true" or "false", in any case).
            Engine.FindAll<InstantDungeonSelectUIController>().Single().SetOnOffInstantDungeonUI(bool.Parse(args[0]));
        }
    }
}
