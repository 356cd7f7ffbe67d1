/*
 * Plays and restarts the game through GameRun to check that story, endless and journal saves are
 * written, read back, exported, imported and migrated from older forms, and that the variables
 * overlay and the cursor, sound and animation helpers react. GameRun.Save writes a save file from
 * name and value pairs, Do runs a list of steps and returns their output, and Restart starts a new
 * run that sees the saves of the one before. A test can therefore write saves in one run and check
 * them in the next. The saved day variable is shown one higher, so var_days 3 appears as Day 4.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using MideLix.CosplayCafe.Singletons;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>Saves and their loading, save files, the variables overlay and the helpers.</summary>
    public class SaveTests
    {
        /// <summary>Back to the title, which reads the saves again.</summary>
        static string Title(GameRun game)
        {
            // The two-second wait lets the title load and read the save files before the caller
            // clicks anything. The wait's output is returned so callers can join it with the
            // output of later steps.
            GlobalManager.Instance.ChangeScene("Title");
            return game.Do("wait 2");
        }

        /// <summary>
        /// Keeps, in order, the lines of a screen whose trimmed text starts with any of the names,
        /// joined by newlines, so two screens can be compared on those lines alone. Kept lines keep
        /// their indentation: with the name Day:, a screen of two lines, indented Day: "Day 6" and
        /// Money, gives only the indented Day line. With no names the result is empty.
        /// </summary>
        static string Lines(string screen, params string[] names)
        {
            return string.Join("\n", screen.Split('\n').Where(l => names.Any(n => l.Trim().StartsWith(n))));
        }

        [Fact]
        public void JournalUnlocksAreSavedAndLoadedAtTheTitle()
        {
            // Whatever the first run's day unlocked has to come back from the saved journal, as
            // the second run plays nothing before opening it.
            using var first = GameRun.AtFirstDay("1");
            first.PlayDay();
            using var game = first.Restart();
            game.ToTitle();
            string glossary = game.Do("click Journal Button", "wait 1", "click Glossary Tab", "wait 0.5", "screen");
            Assert.Contains("Term Name: \"Speedrun\"", glossary);
            Assert.Contains("1/3", glossary);
            Assert.Contains("Photo Name: \"Kai\"", game.Do("click Profiles Tab", "wait 0.5", "screen"));
        }

        [Fact]
        public void ContinuingTheStoryRestoresTheSavedDay()
        {
            using var first = GameRun.AtFirstDay("3");
            // Settings and an equipped decoration are changed before the days are played, so the
            // saved state differs from a fresh start in more than the day number.
            first.Do("click Journal Button", "wait 1", "click Settings Tab", "click Autospeed", "slide Text Speed 4", "press UICancel", "wait 1");
            // The item button is clicked twice, as in the request test, to equip the Retro Poster
            // that the Retro Poster(Clone) line checks later.
            first.Do("click Decoration Slot", "wait 1", "click Item Button(Clone) 1", "click Item Button(Clone) 1", "wait 1");
            // Five days played from day 1 end on Day 6, which the loaded screen must show.
            for (int day = 0; day < 5; day++)
            {
                first.PlayDay();
            }
            string saved = first.Screen();
            string overlay = first.Do("key I", "screen").Split("GUI:")[1];
            Assert.Contains("Kai Relationship: 5", overlay);

            using var game = first.Restart();
            game.ToTitle();
            // Continue Story must load the saved day directly, so no Text Box, which a fresh start
            // shows, may appear.
            string loaded = game.Do("click Play", "wait 1", "click Continue Story", "until Start Day 30", "wait 5", "screen");
            Assert.DoesNotContain("Text Box", loaded);
            string[] shown = { "Day:", "Money Value:", "Event Name:", "Item Name:", "Retro Poster(Clone)" };
            // Comparing just these lines checks the day, money, event, items and placed poster
            // while leaving the rest of each screen aside.
            Assert.Equal(Lines(saved, shown), Lines(loaded, shown));
            Assert.Contains("Day: \"Day 6\"", loaded);
            Assert.Equal(overlay, game.Do("key I", "screen").Split("GUI:")[1]);
            string grid = game.Do("key I", "click Decoration Slot", "wait 1", "screen");
            // The equipped mark and the required mark in the grid show that the equipped item and
            // the open request came back from the save.
            Assert.Contains("Equipped <equipped>", grid);
            Assert.Contains("Required <required>", grid);
            Assert.DoesNotContain("[exception]", loaded + grid);
        }

        [Fact]
        public void ASaveOfAnotherKindShowsTheWrongSaveDialog()
        {
            using var game = new GameRun();
            game.ToTitle();
            var story = new (string, object)[] { ("flag_intro", true), ("flag_isendless", false) };
            var endless = new (string, object)[] { ("flag_intro", true), ("flag_isendless", true), ("var_days", 20f) };
            var journal = new (string, object)[] { ("is_globaldata", true) };

            // Each case writes a story file and an endless file, then clicks a button, and only
            // data of the kind that button expects may load. Journal data (is_globaldata) counts
            // as the wrong kind too. Of the five cases only the last continues, the one with story
            // data in the story file and endless data in the endless file, and its var_days of 20
            // shows as Day 21.
            foreach (var (storyFile, endlessFile, button, wrong) in new[]
            {
                (endless, endless, "Continue Story", true),
                (journal, endless, "Continue Story", true),
                (story, story, "Continue Endless", true),
                (story, journal, "Continue Endless", true),
                (story, endless, "Continue Endless", false)
            })
            {
                // Both files are overwritten on every pass and Title makes the title read them
                // again, so no case sees the saves of the case before.
                GameRun.Save("HotCoffee.dat", storyFile);
                GameRun.Save("BigChug.dat", endlessFile);
                string shown = Title(game) + game.Do("click Play", "wait 1", "click " + button, "until Game Manager 10", "wait 5", "screen");
                Assert.Equal(wrong, shown.Contains("Wrong Save Text: \"This save file is of another kind.\""));
                Assert.Equal(!wrong, shown.Contains("Day: \"Day 21\""));
            }
        }

        [Fact]
        public void SavesAreExportedDeletedAndImported()
        {
            using var game = new GameRun();
            game.ToTitle();
            GameRun.Save("HotCoffee.dat", ("flag_intro", true), ("flag_isendless", false), ("var_days", 3f));
            GameRun.Save("CaffiesJournal.dat", ("is_globaldata", true), ("terms_unlocked", new List<string> { "term_kawaii" }));
            // The .wag export is a zip archive that holds the save files under their own names.
            string wag = Path.Combine(game.Home, "saves.wag");
            // The file step gives the path that the next Export Saves or Import Saves click works
            // on.
            game.Do("click Journal Button", "wait 1", "click Settings Tab", "file " + wag, "click Export Saves");
            using (ZipFile zip = ZipFile.Read(wag))
            {
                // Entry order is not fixed, so the names are sorted before comparing.
                Assert.Equal(new[] { "CaffiesJournal.dat", "HotCoffee.dat" }, zip.EntryFileNames.OrderBy(n => n));
            }

            // Deleting returns to the Disclaimer and leaves no file matching *.dat*, backups
            // included. With no saves left, Play then starts a new game at once, with a Text Box
            // shown within ten seconds.
            game.Do("click Delete Saves", "wait 1");
            Assert.Equal("Disclaimer", SceneManager.GetActiveScene().name);
            Assert.Empty(Directory.GetFiles(game.SaveFolder, "*.dat*"));
            Assert.DoesNotContain("? timed out", game.Do("until Play 30", "wait 1", "click Play", "until Text Box 10"));

            // The wait for Play covers the return to the title after the import. The imported
            // story save's var_days of 3 then shows as Day 4.
            game.Do("click Journal Button", "wait 1", "click Settings Tab", "click Import Saves", "wait 3", "until Play 30", "wait 1");
            Assert.Contains("Day: \"Day 4\"", game.Do("click Play", "wait 1", "screen"));
            // Only the story save is stamped with flag_isimporteddata, and the journal save is
            // left without the key.
            Assert.True(SaveDataManager.LoadData("HotCoffee.dat").ReturnValue<bool>("flag_isimporteddata"));
            Assert.False(SaveDataManager.LoadData("CaffiesJournal.dat").Contains("flag_isimporteddata"));

            // The game check's screen offers the export too
            string endpoint = Path.Combine(game.Home, "check.json");
            // A version of 99 differs from the build's own, so the restarted run stops at the
            // update screen, which must offer the export as well.
            File.WriteAllText(endpoint, "{\"version\": 99, \"playtesting\": false, \"hosts\": []}");
            using var check = game.Restart("file://" + endpoint);
            string other = Path.Combine(game.Home, "check.wag");
            Assert.Contains("[Export Saves]", check.Do("until Dialogs 5", "wait 1", "screen"));
            check.Do("file " + other, "click Export Saves");
            Assert.True(File.Exists(other));
        }

        [Fact]
        public void ImportKeepsBackupsAndSkipsEntriesOutsideTheSaveFolder()
        {
            using var game = new GameRun();
            game.ToTitle();
            // The archive holds a copy of this day-1 save and an entry whose path climbs out of
            // the save folder.
            GameRun.Save("HotCoffee.dat", ("flag_isendless", false), ("var_days", 1f));
            string wag = Path.Combine(game.Home, "import.wag");
            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("HotCoffee.dat", File.ReadAllBytes(Path.Combine(game.SaveFolder, "HotCoffee.dat")));
                zip.AddEntry("../outside.dat", new byte[] { 1 });
                zip.Save(wag);
            }
            // The live saves are then moved to day 7 and given an endless file, so it can be told
            // what the import replaces and what it backs up.
            GameRun.Save("HotCoffee.dat", ("flag_isendless", false), ("var_days", 7f));
            GameRun.Save("BigChug.dat", ("flag_isendless", true));

            // A file that is no archive leaves the saves as they were
            string bad = Path.Combine(game.Home, "bad.wag");
            // Plain text does not open as an archive. The import must end without an exception and
            // leave the day-7 save and the endless file in place.
            File.WriteAllText(bad, "not an archive");
            Assert.DoesNotContain("[exception]", game.Do("click Journal Button", "wait 1", "click Settings Tab", "file " + bad, "click Import Saves", "wait 1"));
            Assert.Equal(7f, SaveDataManager.LoadData("HotCoffee.dat").ReturnValue<float>("var_days"));
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "BigChug.dat")));

            // The real import skips the climbing entry with a warning and writes nothing beside
            // the save folder. The day-1 copy replaces the save, the day-7 save survives as
            // HotCoffee.dat.bak, and BigChug.dat, which the archive lacks, is left only as
            // BigChug.dat.bak.
            string log = game.Do("file " + wag, "click Import Saves", "wait 3");
            Assert.Contains("[warning] Skipping archive entry outside the save folder: ../outside.dat", log);
            Assert.False(File.Exists(Path.Combine(game.SaveFolder, "..", "outside.dat")));
            Assert.Equal(1f, SaveDataManager.LoadData("HotCoffee.dat").ReturnValue<float>("var_days"));
            Assert.Equal(7f, SaveDataManager.LoadData("HotCoffee.dat.bak").ReturnValue<float>("var_days"));
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "BigChug.dat.bak")));
            Assert.False(File.Exists(Path.Combine(game.SaveFolder, "BigChug.dat")));
        }

        [Fact]
        public void LegacySavesAreConvertedWithTheirListsAndStampedAsImported()
        {
            using var game = new GameRun();
            game.ToTitle();
            // Legacy data keeps every value as a string, with lists and maps as JSON text. Loading
            // must turn the item list back into a List<string> and mark the data as imported.
            var legacy = new GameData { storedData = new Dictionary<string, string>
            {
                ["flag_intro"] = "true",
                ["flag_isendless"] = "false",
                ["var_money"] = "75.0",
                ["items_unlocked"] = "[\"item_retroposter\"]",
                ["item_slot_association"] = "{\"slot_decoration\":\"item_retroposter\"}"
            } };
            SaveDataManager.SaveData(legacy, "HotCoffee.dat");

            GameData converted = SaveDataManager.LoadData("HotCoffee.dat");
            Assert.Equal(new List<string> { "item_retroposter" }, converted.ReturnValue<List<string>>("items_unlocked"));
            Assert.True(converted.ReturnValue<bool>("flag_isimporteddata"));

            // The converted save must still play: the 75.0 money shows as 75$, and the JSON slot
            // map places the Retro Poster.
            string shown = Title(game) + game.Do("click Play", "wait 1", "click Continue Story", "until Start Day 30", "wait 5", "screen");
            Assert.Contains("Money Value: \"75$\"", shown);
            Assert.Contains("Item Name: \"Retro Poster\"", shown);
        }

        [Fact]
        public void SavesInTheOldFolderAreCopiedOnlyWhenThereIsNone()
        {
            using var first = new GameRun();
            first.ToTitle();
            // The old folder sits beside the save folder under the name Cosplay Cafe. The save is
            // written normally and then moved there, which leaves the current folder empty.
            string old = Path.Combine(Directory.GetParent(first.SaveFolder).FullName, "Cosplay Cafe");
            Directory.CreateDirectory(old);
            GameRun.Save("HotCoffee.dat", ("flag_isendless", false), ("var_days", 5f));
            File.Move(Path.Combine(first.SaveFolder, "HotCoffee.dat"), Path.Combine(old, "HotCoffee.dat"));

            // With no save in the current folder, the restart copies the old one, and its var_days
            // 5 shows as Day 6.
            using var second = first.Restart();
            Assert.Contains("Day: \"Day 6\"", second.ToTitle() + second.Do("click Play", "wait 1", "screen"));
            // A day-8 save now exists in the current folder, so the next restart must keep it (Day
            // 9) and not copy the old day-5 save over it.
            GameRun.Save("HotCoffee.dat", ("flag_isendless", false), ("var_days", 8f));

            using var third = second.Restart();
            Assert.Contains("Day: \"Day 9\"", third.ToTitle() + third.Do("click Play", "wait 1", "screen"));
        }

        [Fact]
        public void TheIKeyShowsAndHidesTheVariables()
        {
            using var game = GameRun.AtFirstDay();
            string shown = game.Do("key I", "screen");
            Assert.Contains("GUI: Money: 100", shown);
            Assert.Contains("Customers: 8 (8)", shown);
            Assert.Contains("Kai Relationship: 1", shown);
            Assert.DoesNotContain("GUI:", game.Do("key I", "screen"));
        }

        [Fact]
        public void HelpersPlaySoundsMoveTheCursorAndAnimate()
        {
            using var game = new GameRun();
            game.ToTitle();
            // Each sounds step lists the sounds played since the previous one, so this first step
            // clears what loading the title played.
            game.Do("sounds");
            Assert.Contains("Cursor <cursor_hover>", game.Do("hover Play", "screen"));
            Assert.EndsWith("sounds\nplay event:/UI/Hover", game.Do("sounds").Trim());
            // A right click on Website plays no sound, so the output ends with the echoed step
            // itself.
            Assert.EndsWith("> sounds", game.Do("click Website right", "sounds").Trim());
            Assert.Contains("Cursor <cursor>", game.Do("leave Play", "screen"));
            Assert.Contains("play event:/UI/Click", game.Do("click Website", "sounds"));

            // The hold timer fills while the text is held, and empties when let go
            Assert.Contains("Window <window_rainy>", game.Do("click Play", "until Text Box", "wait 1", "screen"));
            // After 1.2 seconds of holding, the timer reads 0.5, and letting go resets it. The
            // trailing newline makes sure the fill is exactly 0 and not a longer number that
            // begins with 0.
            Assert.Contains("Cursor Timer <cursor_timer> fill 0.5", game.Do("hold UISubmit", "wait 1.2", "screen"));
            Assert.Contains("Cursor Timer <cursor_timer> fill 0\n", game.Do("release UISubmit", "screen"));

            // A background prop: the hover cursor, its click clip and the sound that the clip calls
            string plant = game.Do("hover Plant", "click Plant", "screen");
            // (Click) names the clip playing on the plant, and that clip in turn calls the rustle
            // sound.
            Assert.Contains("Plant <plant> (Click)", plant);
            Assert.Contains("Cursor <cursor_hover>", plant);
            Assert.Contains("play event:/SFX/Plant Rustle", game.Do("sounds"));

            // The journal's blur fades in, and out with its close clip, which then hides the journal
            Assert.Contains("{_Radius=2.67}", game.Do("leave Plant", "click Journal Button", "wait 0.2", "screen"));
            Assert.Contains("{_Radius=10}", game.Do("wait 1", "screen"));
            Assert.Contains("(Close) {_Radius=5.78}", game.Do("press UICancel", "wait 0.3", "screen"));
            Assert.DoesNotContain("Journal Menu", game.Do("wait 1", "screen"));
        }
    }
}
