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
        public readonly string Home = Path.Combine(Path.GetTempPath(), "fg-test-" + Guid.NewGuid().ToString("N"));
        public string Out = "", Err = "";

        public Game(Dictionary<string, string> prefs = null)
        {
            Directory.CreateDirectory(PrefsDir);
            if (prefs != null)
                File.WriteAllLines(Path.Combine(PrefsDir, "PlayerPrefs.txt"),
                    prefs.Select(p => p.Key + "\t" + (p.Value.StartsWith("s:") ? "s\t" + p.Value.Substring(2) : "i\t" + p.Value)));
        }

        string PrefsDir => Path.Combine(Home, ".config/unity3d/PribeZa/FruitGarden");

        public string Run(params string[] commands)
        {
            var psi = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Player.dll") + "\"")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
                WorkingDirectory = AppContext.BaseDirectory
            };
            psi.Environment["HOME"] = Home;
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            p.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            p.StandardInput.Close();
            Out = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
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

        public int Pref(string key, int def = 0) => Prefs().TryGetValue(key, out var v) ? int.Parse(v) : def;

        // The errors the game printed (exceptions and Debug.LogError), for "without an error".
        public string[] Errors => Err.Split('\n').Where(l => Regex.IsMatch(l, "Exception|Error")).ToArray();
    }
}
