using System;
using System.IO;
using UnityEngine;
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

        public GameRun(string home = null, string endpoint = null, string seed = "7")
        {
            Home = home ?? Directory.CreateTempSubdirectory("cafe").FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Home);
            Environment.SetEnvironmentVariable("GAMECHECK_ENDPOINT", endpoint);
            Environment.SetEnvironmentVariable("UNITY_RANDOM_SEED", seed);
            Engine.Output = output;
            Program.Boot();
            Engine.Begin("Preloader");
        }

        public string Home { get; }

        public string SaveFolder => Application.persistentDataPath;

        /// <summary>Runs the commands and gives what they printed.</summary>
        public string Do(params string[] commands)
        {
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
            string shown = Do("until Adult Warning 5");
            if (!shown.Contains("? timed out"))
            {
                shown += Do("click Confirm Adult");
            }
            return shown + Do("until Play", "wait 1");
        }

        /// <summary>From the title, a new story game up to the first management day.</summary>
        public string ToFirstDay()
        {
            string shown = Do("click Play", "until Text Box");
            for (int i = 0; i < 20 && !Screen().Contains("[OK]"); i++)
            {
                shown += Do("press UISubmit", "wait 0.5");
            }
            return shown + Do("click OK", "until Start Day", "wait 4");
        }

        /// <summary>Writes a save file of these values, as the game saves it.</summary>
        public static MideLix.CosplayCafe.Singletons.GameData Save(string file, params (string key, object value)[] values)
        {
            var data = MideLix.CosplayCafe.Singletons.SaveDataManager.CreateNewData();
            foreach (var (key, value) in values)
            {
                data.SetValue(key, value);
            }
            MideLix.CosplayCafe.Singletons.SaveDataManager.SaveData(data, file);
            return data;
        }

        public void Dispose()
        {
            Engine.End();
            Environment.SetEnvironmentVariable("GAMECHECK_ENDPOINT", null);
        }
    }
}
