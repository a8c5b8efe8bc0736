using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace FruitGarden.Tests
{
    // Runs the player the way a person does: a fresh persistent-data folder (HOME), commands on standard input.
    public class Game
    {
        /// <summary>
        /// A new folder per Game, so tests running side by side never share saved prefs.
        /// </summary>
        public readonly string Home = Path.Combine(Path.GetTempPath(), "fg-test-" + Guid.NewGuid().ToString("N"));
        public string Out = "", Err = "";

        /// <summary>
        /// The test output folder; Install replaces it when a test supplies its own level files.
        /// </summary>
        string dir = AppContext.BaseDirectory;

        // From the start screen into level 1: Play opens its gift page (the first play), whose Play deals the board.
        public static readonly string[] Start = { "wait 2", "click Button-Play", "wait 2", "click GiftPage/Frame/buttons/Button-Play", "wait 6" };

        // prefs: PlayerPrefs to start with ("s:" marks a string); levels: level files that replace the shipped ones.
        public Game(Dictionary<string, string> prefs = null, Dictionary<int, string> levels = null)
        {
            Directory.CreateDirectory(PrefsDir);
            // The folder is removed only when the test process exits, so Prefs can still be read
            // after Run returns.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(Home, true);
            if (levels != null)
                dir = Install(levels);
            if (prefs != null)
                File.WriteAllLines(Path.Combine(PrefsDir, "PlayerPrefs.txt"),
                    prefs.Select(p => p.Key + "\t" + (p.Value.StartsWith("s:") ? "s\t" + p.Value.Substring(2) : "i\t" + p.Value)));
        }

        // A copy of the player's folder (links) whose Resources/Levels holds the given level files.
        string Install(Dictionary<int, string> levels)
        {
            var root = Path.Combine(Home, "player");
            var res = Path.Combine(root, "Resources");
            var lv = Path.Combine(res, "Levels");
            Directory.CreateDirectory(lv);
            // Every file except Player.dll is linked rather than copied.
            foreach (var f in Directory.GetFiles(AppContext.BaseDirectory))
                if (f.EndsWith("Player.dll")) File.Copy(f, Path.Combine(root, "Player.dll")); // the host resolves links to the app
                else File.CreateSymbolicLink(Path.Combine(root, Path.GetFileName(f)), f);
            // Levels is left out of the links so that it can be a real folder whose files get
            // replaced.
            foreach (var d in Directory.GetDirectories(Path.Combine(AppContext.BaseDirectory, "Resources")).Where(d => Path.GetFileName(d) != "Levels"))
                Directory.CreateSymbolicLink(Path.Combine(res, Path.GetFileName(d)), d);
            // The shipped levels are copied first so a given level overwrites the file of the same
            // number and the rest stay playable.
            foreach (var f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels")))
                File.Copy(f, Path.Combine(lv, Path.GetFileName(f)));
            foreach (var l in levels)
                File.WriteAllText(Path.Combine(lv, l.Key + ".json"), l.Value);
            return root;
        }

        /// <summary>
        /// Under Home, so setting HOME in Run points the player at these prefs.
        /// </summary>
        string PrefsDir => Path.Combine(Home, ".config/unity3d/PribeZa/FruitGarden");

        public string Run(params string[] commands)
        {
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(dir, "Player.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = dir
            };
            psi.Environment["HOME"] = Home;
            using var p = Process.Start(psi);
            // Both streams are read before any input is written, so a full output pipe cannot
            // block the player while this waits on it.
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            // The trailing quit lets the player exit by itself after the last command.
            p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            p.StandardInput.Close();
            // 180000 ms is three minutes.
            if (!p.WaitForExit(180000))
                p.Kill(true); // a game that hangs fails its test instead of stalling the run
            Out = output.Result;
            Err = err.Result;
            return Out;
        }

        public Dictionary<string, string> Prefs()
        {
            var file = Path.Combine(PrefsDir, "PlayerPrefs.txt");
            return File.Exists(file)
                ? File.ReadAllLines(file).Select(l => l.Split('\t')).Where(a => a.Length == 3).ToDictionary(a => a[0], a => a[2])
                : new Dictionary<string, string>();
        }

        /// <summary>
        /// int.Parse throws on a string pref; def applies only when the key is absent.
        /// </summary>
        public int Pref(string key, int def = 0) => Prefs().TryGetValue(key, out var v) ? int.Parse(v) : def;

        // The output of each `show` (and each "no such object") in order: a block starts at an unindented line.
        // trim: the lines of a block without their indent.
        public static string[] Shows(string output, bool trim = false)
        {
            var blocks = new List<string>();
            // Empty lines are dropped, so line[0] always exists. The output must start with an
            // unindented line, or blocks[^1] has no block to extend.
            foreach (var line in output.Split('\n').Where(l => l.Length > 0))
                if (line[0] != ' ') blocks.Add(line + "\n");
                else blocks[^1] += (trim ? line.Trim() : line) + "\n";
            return blocks.ToArray();
        }

        // The errors the game printed (exceptions and Debug.LogError), for "without an error".
        public string[] Errors => Err.Split('\n').Where(l => Regex.IsMatch(l, "Exception|Error")).ToArray();
    }
}
