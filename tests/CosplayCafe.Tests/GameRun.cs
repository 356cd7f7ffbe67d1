using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using MideLix.CosplayCafe.Singletons;
using MideLix.CosplayCafe.Start;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>
    /// The game from its start, in a save folder of its own, played with the console's typed commands.
    /// </summary>
    public sealed class GameRun : IDisposable
    {
        private readonly StringWriter output = new StringWriter();
        private readonly string seed;
        private bool disposed;

        /// <summary>
        /// Each run gets its own temporary Home unless one is passed in, so runs do not share
        /// saves. Restart passes the old Home to reopen the same saves.
        /// </summary>
        public GameRun(string home = null, string endpoint = null, string seed = "7")
        {
            this.seed = seed;
            Home = home ?? Directory.CreateTempSubdirectory("cafe").FullName;
            // The config folder is pointed at Home so that a run started again on the same Home
            // reads the saves written before.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            // A null endpoint removes the variable, so no run inherits the endpoint of an earlier
            // one.
            Environment.SetEnvironmentVariable("GAMECHECK_ENDPOINT", endpoint);
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
            // The output is set before Boot so that the boot's own messages are captured as well.
            Engine.Output = output;
            Program.Boot();
            Engine.Begin("Preloader");
        }

        public string Home { get; }

        public string SaveFolder => Application.persistentDataPath;

        /// <summary>Runs the commands and gives what they printed.</summary>
        public string Do(params string[] commands)
        {
            // Only what these commands print is returned. Everything before this offset belongs to
            // earlier calls.
            int start = output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                Engine.Command(command);
            }
            return output.ToString().Substring(start);
        }

        public string Screen() => Do("screen");

        /// <summary>From the start to the title: the disclaimer, and the adult warning when it shows.</summary>
        public string ToTitle()
        {
            // When the adult warning never shows, the wait prints "? timed out" and there is
            // nothing to confirm.
            string shown = Do("until Adult Warning 5");
            if (!shown.Contains("? timed out"))
            {
                shown += Do("click Confirm Adult");
            }
            return shown + Do("until Play", "wait 1");
        }

        /// <summary>From the title, a new story game up to the intro's dialog.</summary>
        public string ToIntroDialog()
        {
            string shown = Do("click Play", "until Text Box");
            // At most 20 submits, stopping once the dialog's OK button is on screen.
            for (int i = 0; i < 20 && !Screen().Contains("[OK]"); i++)
            {
                shown += Do("press UISubmit", "wait 0.5");
            }
            return shown;
        }

        /// <summary>From the title, a new story game up to the first management day.</summary>
        public string ToFirstDay()
        {
            return ToIntroDialog() + Do("click OK", "until Start Day", "wait 4");
        }

        /// <summary>A new story game up to its first management day.</summary>
        public static GameRun AtFirstDay(string seed = "7")
        {
            var game = new GameRun(seed: seed);
            game.ToTitle();
            game.ToFirstDay();
            return game;
        }

        /// <summary>Quits, then starts the game again on the same save folder.</summary>
        public GameRun Restart(string endpoint = null, string seed = null)
        {
            // The game quits before Engine.End, so whatever it writes at quit is on disk for the
            // next run.
            Do("quit");
            Dispose();
            return new GameRun(Home, endpoint, seed ?? this.seed);
        }

        /// <summary>Reads and clicks on through the special customer until the next day, an ending's offer or the title.</summary>
        public string Through()
        {
            string shown = "";
            for (int i = 0; i < 40; i++)
            {
                string screen = Screen();
                shown += screen;
                // && binds tighter than ||, so Start Day only counts when no text box is shown.
                // Yes or Play end the loop on their own.
                if (screen.Contains("[Start Day]") && !screen.Contains("Text Box") || screen.Contains("[Yes]") || screen.Contains("[Play]"))
                {
                    return shown + Do("wait 5");
                }
                // Next is tried first, then CG Close, then OK. With none of them on screen, a
                // submit moves the text on.
                string button = new[] { "Next", "CG Close", "OK" }.FirstOrDefault(b => screen.Contains("[" + b + "]"));
                shown += Do(button == null ? "press UISubmit" : "click " + button, "wait 1.5");
            }
            return shown;
        }

        /// <summary>From management, a day: the sales, the breakdown and the special customer, up to the next day.</summary>
        public string PlayDay()
        {
            return Do("click Start Day", "until Continue 90", "wait 1", "click Continue", "until Text Box 30") + Through();
        }

        /// <summary>Writes a save file of these values, of this version, as the game saves it.</summary>
        public static GameData Save(string file, params (string key, object value)[] values)
        {
            var data = new GameData { storedData = new Dictionary<string, string>() };
            // The version is stored first, so the file reads as a save of the current version.
            data.SetValue("game_version", Scenes.GameVersion);
            foreach (var (key, value) in values)
            {
                data.SetValue(key, value);
            }
            SaveDataManager.SaveData(data, file);
            return data;
        }

        public void Dispose()
        {
            // Restart disposes a run that a using block disposes again; the second call does
            // nothing.
            if (disposed)
            {
                return;
            }
            disposed = true;
            Engine.End();
            Environment.SetEnvironmentVariable("GAMECHECK_ENDPOINT", null);
        }
    }
}
