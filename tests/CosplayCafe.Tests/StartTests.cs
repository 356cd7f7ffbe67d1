using System.Collections.Generic;
using System.IO;
using MideLix.CosplayCafe.Singletons;
using MideLix.Shipyard.Security;
using UnityEngine;
using Xunit;

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>The launch, the game check with the adult warning, and the title screen.</summary>
    public class StartTests
    {
        [Fact]
        public void LaunchGoesFromThePreloaderToTheDisclaimerWithSettingsAndLanguageLoaded()
        {
            using var first = new GameRun();
            first.ToTitle();
            // The language is stored in PlayerPrefs before the restart, so the new run must load
            // the es settings at once and label Play Jugar.
            PlayerPrefs.SetString("Language", "es");

            using var game = first.Restart();
            // A restart begins in the Preloader, which must hand over to the Disclaimer within
            // half a second with the language and music volume already loaded.
            Assert.Equal("Preloader", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            game.Do("wait 0.5");
            Assert.Equal("Disclaimer", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Equal("es", MideLix.Localization.LocalizationManager.Instance.loadedLocalization);
            Assert.Contains("volume bus:/Music 1", game.Do("sounds"));
            Assert.Contains("Label: \"Jugar\"", game.Do("until Play", "wait 1", "screen"));
        }

        [Fact]
        public void AdultWarningShowsOnceAndAnotherVersionOffersTheUpdate()
        {
            using var first = new GameRun();
            // A fresh run shows the adult warning, and once it is confirmed it is not shown again
            // after a restart.
            string shown = first.Do("until Adult Warning 5", "wait 0.1", "screen");
            Assert.Contains("[Confirm Adult]", shown);
            Assert.Contains("[Play]", first.Do("click Confirm Adult", "until Play", "wait 1", "screen"));

            string endpoint = Path.Combine(first.Home, "check.json");
            // Version 99 is not this build's, so the restarted run offers an update with Continue
            // but no Quit, then goes on to the title.
            File.WriteAllText(endpoint, "{\"version\": 99, \"playtesting\": false, \"hosts\": []}");
            using var game = first.Restart("file://" + endpoint);
            string dialog = game.Do("until Dialogs 5", "wait 0.5", "screen");
            Assert.Contains("Check Header: \"Update available\"", dialog);
            Assert.DoesNotContain("[Quit]", dialog);
            Assert.DoesNotContain("Adult Warning", game.Do("click Continue", "wait 0.2", "screen"));
            Assert.DoesNotContain("? timed out", game.Do("until Play 5"));
        }

        [Fact]
        public void GameCheckAnswersEachBuildAndEndpoint()
        {
            using var game = new GameRun();
            game.ToTitle();
            GameCheck check = Object.FindObjectOfType<GameCheck>();
            string same = Path.Combine(game.Home, "same.json");
            File.WriteAllText(same, "{\"version\": " + check.gameCheckInfo.gameVersion + ", \"playtesting\": false, \"hosts\": []}");
            string other = Path.Combine(game.Home, "other.json");
            File.WriteAllText(other, "{\"version\": 1, \"playtesting\": true, \"hosts\": []}");

            CheckResult Check(string endpoint, bool playtesting)
            {
                // -1 is no CheckResult, so it stays if the callback never answers and the
                // assertion fails.
                CheckResult answer = (CheckResult)(-1);
                // Only the endpoint and the playtesting flag change between calls, and the build's
                // own version is kept.
                check.gameCheckInfo = new GameCheckInfo { gameVersion = check.gameCheckInfo.gameVersion, isPlaytesting = playtesting, endpoint = endpoint };
                check.PerformGameCheck((result, isPlaytesting) => answer = result);
                // The short wait lets the check read the file and call back.
                game.Do("wait 0.1");
                return answer;
            }

            // A non-playtest build answers OK with no endpoint, with a matching version and with a
            // missing file, but VersionMismatch when the versions differ. A playtest build needs
            // an endpoint, and an endpoint whose playtesting flag is false gives
            // PlaytestingDisabled.
            Assert.Equal(CheckResult.OK, Check(null, false));
            Assert.Equal(CheckResult.OK, Check("file://" + same, false));
            Assert.Equal(CheckResult.VersionMismatch, Check("file://" + other, false));
            Assert.Equal(CheckResult.OK, Check("file://" + Path.Combine(game.Home, "missing.json"), false));
            Assert.Equal(CheckResult.PlaytestingNoEndpoint, Check(null, true));
            Assert.Equal(CheckResult.PlaytestingDisabled, Check("file://" + same, true));

            // The check screen of a playtest build without an endpoint offers no way on
            Object.FindObjectOfType<GlobalManager>().ChangeScene("Disclaimer");
            game.Do("until Game Check", "wait 0.1");
            // The callback is called directly to show the screen for a playtest build without an
            // endpoint.
            Object.FindObjectOfType<Menus.GameCheckMenu>().CallbackOnCheck(CheckResult.PlaytestingNoEndpoint, true);
            string screen = game.Do("wait 1.5", "screen");
            Assert.DoesNotContain("[Continue]", screen);
            Assert.Contains("[Quit]", screen);
            Assert.Contains("[open url]", game.Do("click Website"));
            Assert.Contains("[quit]", game.Do("click Quit"));
        }

        [Fact]
        public void TitlePlayStartsAtOnceWithoutSavesAndOffersTheSavesWithThem()
        {
            using var first = new GameRun();
            first.ToTitle();
            // With no saves, Play starts the game at once and shows no saves dialog.
            Assert.Contains("[open url] http", first.Do("click Website"));
            Assert.DoesNotContain("? timed out", first.Do("click Play", "until Text Box 10"));
            Assert.DoesNotContain("Saves Dialog", first.Screen());

            // The restarted run reads these saves: the journal's highscores appear on the title,
            // and the story save shows var_days 2 as Day 3 with 150 money. With no endless save,
            // the dialog shows the endless explanation and no Continue Endless.
            GameRun.Save("HotCoffee.dat", ("var_days", 2f), ("var_money", 150f), ("flag_isendless", false));
            GameRun.Save("CaffiesJournal.dat", ("is_globaldata", true), ("highscore_money_earned", 640), ("highscore_money_final", 700));

            using var game = first.Restart();
            string title = game.ToTitle() + game.Screen();
            Assert.Contains("Money Earned Highscore: \"640$\"", title);
            Assert.Contains("Money Final Highscore: \"700$\"", title);
            string dialog = game.Do("click Play", "wait 0.5", "screen");
            Assert.Contains("Day: \"Day 3\"", dialog);
            Assert.Contains("Money: \"Money 150$\"", dialog);
            Assert.Contains("[Continue Story]", dialog);
            Assert.Contains("Endless Explanation", dialog);
            Assert.DoesNotContain("[Continue Endless]", dialog);
            Assert.DoesNotContain("[Continue Story]", game.Do("click Close", "wait 1", "screen"));
            Assert.Contains("[quit]", game.Do("click Quit"));
        }
    }
}
