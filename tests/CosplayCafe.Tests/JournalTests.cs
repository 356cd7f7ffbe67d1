/*
 * Drives the game through GameRun command scripts and checks what the journal shows as screen
 * text. It covers the pause page and quit prompt on the title and in play, the glossary and
 * profile tabs, and the settings that are kept across a restart and act in play. Title writes the
 * global journal file before calling ToTitle, so the seeded terms, profiles and highscores are
 * already on disk when the pages are opened. Shown and Dialogue pull labelled quoted values back
 * out of the screen text, and most assertions compare against them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using MideLix.CosplayCafe.Sequences.Events;
using MideLix.CosplayCafe.Singletons;
using MideLix.CosplayCafe.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>The journal with its pause page, glossary, profiles and settings.</summary>
    public class JournalTests
    {
        /// <summary>The game (a new one when none is given) up to the title, on a CaffiesJournal.dat holding these values (lists as "a b").</summary>
        static GameRun Title(GameRun game = null, params (string key, object value)[] journal)
        {
            // A new GameRun is made only when none is passed; the Restart result of an earlier run
            // can be passed in to continue on that run's saves.
            game ??= new GameRun();
            if (journal.Length > 0)
            {
                // Each string value is split on spaces into a list, so "term_cosplay term_kawaii"
                // is saved as two items; other values are saved as given. An is_globaldata entry
                // of true is put first.
                GameRun.Save("CaffiesJournal.dat", journal.Select(v => (v.key, v.value is string list ? list.Split(' ').ToList() : v.value))
                    .Prepend(("is_globaldata", true)).ToArray());
            }
            game.ToTitle();
            return game;
        }

        /// <summary>
        /// Returns the quoted value of every line, in screen order, that starts (after spaces) with
        /// the name and a colon. The name is a regex, so an alternation such as "(?:Term
        /// Name|Letter Text)" collects both labels interleaved. Multiline makes ^ match at each
        /// line start, and the greedy (.*) runs to the last quote on the line.
        /// </summary>
        static string[] Shown(string screen, string name) =>
            Regex.Matches(screen, "^ *" + name + ": \"(.*)\"", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// Single throws unless exactly one Dialogue line is on screen, so callers must be at a
        /// point where the text box shows.
        /// </summary>
        static string Dialogue(GameRun game) => Shown(game.Screen(), "Dialogue").Single();

        [Fact]
        public void JournalOpensOnTheTitleAndInTheGameWhereTimeStandsStill()
        {
            // The seeded highscores are expected back on the pause page with a dollar sign
            // appended.
            using var game = Title(null, ("highscore_money_earned", 640), ("highscore_money_final", 700));
            // On the title, UICancel opens the journal on its pause page, where Return To Title is
            // listed but disabled.
            string pause = game.Do("press UICancel", "wait 1", "screen");
            Assert.Contains("Money Earned Highscore: \"640$\"", pause);
            Assert.Contains("Money Final Highscore: \"700$\"", pause);
            Assert.Contains("[Return To Title] (disabled)", pause);
            Assert.Contains("Quit Text: \"Do you really want to quit the game?\"", game.Do("click Quit Game", "wait 0.5", "screen"));
            // The settings tab replaces the pause page instead of showing beside it, and a further
            // UICancel closes the whole journal.
            string settings = game.Do("click Cancel Quit", "click Settings Tab", "screen");
            Assert.Contains("Settings Title", settings);
            Assert.DoesNotContain("Pause Title", settings);
            Assert.DoesNotContain("Journal Menu", game.Do("press UICancel", "wait 1", "screen"));

            // The journal is opened while a line is being typed. The dialogue text must stay the
            // same for two seconds while it is open.
            game.Do("click Play", "click New Game", "until Text Box", "wait 0.3", "click Journal Button");
            string typed = Dialogue(game);
            game.Do("wait 2");
            Assert.Equal(typed, Dialogue(game));
            // In play the quit prompt has its own text, and Return To Title has no "(disabled)"
            // suffix before the newline.
            Assert.Contains("Quit Text: \"Do you really want to quit? The café saves at the start of each day.\"", game.Do("click Quit Game", "wait 0.5", "screen"));
            Assert.Contains("[Return To Title]\n", game.Screen());
            game.Do("click Cancel Quit", "press UICancel", "wait 0.5");
            // Typing resumes where it stopped: the old text is a prefix of the new, longer one.
            Assert.StartsWith(typed, Dialogue(game));
            Assert.NotEqual(typed, Dialogue(game));
            // Return To Title must reach the Play button within 10 seconds, otherwise the output
            // holds "? timed out".
            Assert.DoesNotContain("? timed out", game.Do("click Journal Button", "click Return To Title", "until Play 10", "wait 1"));
            // Confirming the quit on the title ends the run, reported as [quit].
            Assert.Contains("[quit]", game.Do("press UICancel", "click Quit Game", "wait 0.5", "click Confirm Quit"));
        }

        [Fact]
        public void GlossaryFollowsTheOrderOfTheTextsHidesUnknownTermsAndCompletesWithItsStar()
        {
            // Two of the three terms are unlocked. Term(Clone) 3 selects the locked one.
            using var game = Title(null, ("terms_unlocked", "term_cosplay term_kawaii"));
            string shown = game.Do("click Journal Button", "click Glossary Tab", "click Term(Clone) 3", "screen");
            // Terms follow the reference order, with a letter heading before each. The locked term
            // keeps its letter S, but its name shows as ???.
            Assert.Equal(new[] { "Cosplay", "C", "Kawaii", "K", "???", "S" }, Shown(shown, "(?:Term Name|Letter Text)"));
            // 2 of 3 is 66.7%, shown rounded as 67%. The star stays hidden below full completion.
            Assert.Contains("Glossary Completion: \"Completion • 2/3 (67%)\"", shown);
            Assert.Contains("Term Info: \"You haven't learned this term yet.\"", shown);
            Assert.Contains("Category Icon <unknown>", shown);
            Assert.DoesNotContain("Glossary Star", shown);

            // Learned while the journal is closed: opening it again counts it
            game.Do("press UICancel", "wait 1");
            // The term is unlocked through GlobalManager while the journal is closed. The next
            // opening must rebuild the list with all three names.
            GlobalManager.Instance.UnlockTerm(Content.Reference.terms.Find(t => t.key == "term_speedrun"));
            string complete = game.Do("click Journal Button", "click Glossary Tab", "screen");
            // Only Term Name lines are read here, so the letter headings are left out.
            Assert.Equal(new[] { "Cosplay", "Kawaii", "Speedrun" }, Shown(complete, "Term Name"));
            Assert.Contains("Glossary Completion: \"Completion • 3/3 (100%)\"", complete);
            Assert.Contains("Glossary Star <star>", complete);
            // Selecting the third term fills its title, its group, that group's icon and its text.
            string chosen = game.Do("click Term(Clone) 3", "screen");
            Assert.Contains("Term Title: \"Speedrun\"", chosen);
            Assert.Contains("Term Category: \"Gamers\"", chosen);
            Assert.Contains("Category Icon <group_gamers_icon>", chosen);
            Assert.Contains("Term Info: \"Playing a game from start to finish as fast as possible, often with tricks and shortcuts.\"", chosen);
        }

        [Fact]
        public void ProfilesShowPhotosPagesAndTheCGOnceUnlocked()
        {
            // Only Kai's main profile is seeded. A blank Character is then added to the reference
            // list before the tab opens, and the pages below are still expected to render as
            // usual.
            using var first = Title(null, ("profiles_unlocked", "profile_kai_main"));
            Content.Reference.characters.Add(ScriptableObject.CreateInstance<Data.Character>());
            string kai = first.Do("click Journal Button", "click Profiles Tab", "screen");
            Assert.Contains("Group Name: \"Gamers\"", kai);
            Assert.Contains("Character Name: \"Kai\"", kai);
            Assert.Contains("Profile Info: \"Kai is a speedrunner", kai);
            // The first page's button is disabled while it is shown. With only the main profile,
            // there is no CG button and no Buns Buns Star.
            Assert.Contains("[Page 1] (disabled)", kai);
            Assert.DoesNotContain("CG Button", kai);
            Assert.DoesNotContain("Buns Buns Star", kai);
            // Next Page moves to the Anime Fans group. Its photo opens a customer not yet met: the
            // name is ???, the group is still given and Main Profile is disabled.
            string anime = first.Do("click Next Page", "click Photo(Clone)", "screen");
            Assert.Contains("Group Name: \"Anime Fans\"", anime);
            Assert.Contains("Photo Name: \"???\"", anime);
            Assert.Contains("Character Name: \"???\"", anime);
            Assert.Contains("Character Group: \"Anime Fans\"", anime);
            Assert.Contains("[Main Profile] (disabled)", anime);
            Assert.Contains("Profile Info: \"You haven't met this customer yet.", anime);

            // The restarted run is reseeded with Kai's second page and his CG. Kai now counts as
            // complete, giving 1 of 2 characters: the character star shows, but the tab's star
            // does not.
            using var game = Title(first.Restart(), ("profiles_unlocked", "profile_kai_main profile_kai_1"), ("cg_unlocked", "cg_kai"));
            string shown = game.Do("click Journal Button", "click Profiles Tab", "screen");
            Assert.Contains("Profiles Completion: \"Completion • 1/2 (50%)\"", shown);
            Assert.DoesNotContain("Profiles Star", shown);
            Assert.Contains("Buns Buns Star <star>", shown);
            // Page 1 holds the second profile text.
            Assert.Contains("Profile Info: \"Kai beat his personal best", game.Do("click Page 1", "screen"));
            // Hovering the CG button shows the CG's title, clicking opens the viewer on it, and
            // Close CG removes the viewer.
            Assert.Contains("CG Label: \"Kai's Record Run\"", game.Do("hover CG Button", "screen"));
            Assert.Contains("CG Viewer <cg_kai>", game.Do("click CG Button", "screen"));
            Assert.DoesNotContain("CG Viewer", game.Do("click Close CG", "screen"));
        }

        [Fact]
        public void ProfilesPageBothWaysAndCountTheCompleteCharacters()
        {
            // Kai with both pages and his CG, plus Mina with her main profile, makes both
            // characters complete: 2/2 and the tab's star.
            using var game = Title(null, ("profiles_unlocked", "profile_kai_main profile_kai_1 profile_mina_main"), ("cg_unlocked", "cg_kai"));
            string all = game.Do("click Journal Button", "click Profiles Tab", "screen");
            Assert.Contains("Profiles Completion: \"Completion • 2/2 (100%)\"", all);
            Assert.Contains("Profiles Star <star>", all);
            // With two groups, Previous Page from Gamers goes round to Anime Fans, and two Next
            // Page clicks come back to it.
            string back = game.Do("click Previous Page", "screen");
            Assert.Contains("Group Name: \"Anime Fans\"", back);
            Assert.Contains("Photo Name: \"Mina\"", back);
            Assert.Contains("Buns Buns Star <star>", back);
            Assert.Contains("Group Name: \"Gamers\"", game.Do("click Next Page", "screen"));
            Assert.Contains("Group Name: \"Anime Fans\"", game.Do("click Next Page", "screen"));
        }

        [Fact]
        public void SettingsShowWhatTheySetAndAreKeptAfterARestart()
        {
            using var first = Title();
            // Sounds are read before and after the changes; the later read must list the bus
            // volumes set by the sliders.
            first.Do("click Journal Button", "click Settings Tab", "sounds");
            // Resolution option 0 and the four toggles. Each toggle flips from its default:
            // Fullscreen, Show CG and Screenshaking go off and Autospeed goes on, as the kept
            // state below confirms.
            string set = first.Do("choose Resolution 0", "click Fullscreen", "click Show CG", "click Screenshaking", "click Autospeed",
                "slide Music Volume 0.5", "slide SFX Volume 0.3", "slide Voice Volume 0.2", "sounds", "screen");
            Assert.Contains("volume bus:/Music 0.5", set);
            Assert.Contains("volume bus:/SFX 0.3", set);
            Assert.Contains("volume bus:/SFX Voice 0.2", set);
            // Resolution option 0 is 1280x720, and it is applied to Unity's Screen at once,
            // together with Fullscreen turned off.
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));

            // After a restart on the same saves, the music volume is back before the journal is
            // opened.
            using var game = Title(first.Restart());
            Assert.Contains("volume bus:/Music 0.5", game.Do("sounds"));
            string kept = game.Do("click Journal Button", "click Settings Tab", "screen");
            // The SFX and voice volumes display as whole percentages, 0.3 as "30" and 0.2 as "20",
            // while a slider reads 0.5.
            foreach (string shown in new[] { "Dropdown ▾ 1280x720", "[ ] Fullscreen", "[ ] Show CG", "[ ] Screenshaking", "[x] Autospeed",
                "Slider = 0.5", "Value: \"30\"", "Value: \"20\"" })
            {
                Assert.Contains(shown, kept);
            }
            // A ticked toggle has a Checkmark line right after it, with the on sprite. An unticked
            // toggle has no Checkmark line.
            Assert.Matches(@"\[x\] Autospeed\n *Checkmark <check_on>", kept);
            Assert.DoesNotMatch(@"\[ \] Fullscreen\n *Checkmark", kept);
            Assert.False(GlobalManager.Instance.Settings.showCG || GlobalManager.Instance.Settings.screenshakingAllowed);
            Assert.True(GlobalManager.Instance.Settings.speedUpSales);
        }

        [Fact]
        public void ShowCGAndScreenshakeActInPlay()
        {
            using var game = Title();
            game.Do("click Play", "until Text Box", "wait 0.5");
            // The camera's resting local position, compared after each shake.
            Transform camera = Object.FindObjectOfType<CameraController>().transform;
            Vector3 rest = camera.localPosition;
            // A CG event is built in code with the first reference CG and run straight against the
            // SequenceManager, so no story step has to reach it.
            DisplayCGEvent cg = ScriptableObject.CreateInstance<DisplayCGEvent>();
            cg.CG = Content.Reference.CG[0];

            // Both settings are turned off in the journal before the shake and the CG: the camera
            // must stay at rest and no CG image may appear.
            game.Do("press UICancel", "click Settings Tab", "click Show CG", "click Screenshaking", "press UICancel", "wait 1");
            Object.FindObjectOfType<CameraController>().ShakeCamera(1f, 10f);
            game.Do("wait 0.2");
            Assert.Equal(rest, camera.localPosition);
            cg.ExecuteEvent(Object.FindObjectOfType<SequenceManager>());
            Assert.DoesNotContain("CG Image", game.Do("wait 0.5", "screen"));

            // The same two clicks turn both settings back on. Now the shake moves the camera and
            // the CG shows.
            game.Do("press UICancel", "click Settings Tab", "click Show CG", "click Screenshaking", "press UICancel", "wait 1");
            Object.FindObjectOfType<CameraController>().ShakeCamera(1f, 10f);
            game.Do("wait 0.2");
            Assert.NotEqual(rest, camera.localPosition);
            cg.ExecuteEvent(Object.FindObjectOfType<SequenceManager>());
            Assert.Contains("CG Image <cg_kai>", game.Do("wait 0.5", "screen"));
        }

        [Fact]
        public void TextSpeedStepsFromSlowToInstant()
        {
            using var game = Title();
            // Text speed step 1 is named Slow. Play starts at that speed, and the typed length is
            // sampled after each half-second at each faster step.
            Assert.Contains("Speed Name: \"Slow\"", game.Do("press UICancel", "click Settings Tab", "slide Text Speed 1", "screen"));
            game.Do("press UICancel", "wait 1", "click Play", "until Text Box", "wait 0.5");
            var typed = new List<int> { Dialogue(game).Length };
            foreach (var (step, name) in new[] { (2, "Normal"), (3, "Fast"), (4, "Instant") })
            {
                Assert.Contains("Speed Name: \"" + name + "\"", game.Do("press UICancel", "click Settings Tab", "slide Text Speed " + step, "screen"));
                game.Do("press UICancel", "wait 0.5");
                typed.Add(Dialogue(game).Length);
            }
            // Typing must speed up, so each gap between samples exceeds the one before. For
            // example, lengths 5, 15 and 40 pass, because 10 > 5 and 25 > 10. On failure, the
            // message lists all the lengths.
            Assert.True(typed[1] - typed[0] > typed[0] && typed[2] - typed[1] > typed[1] - typed[0], string.Join(" ", typed));
            // At Instant, the whole line is shown.
            Assert.Equal("Good morning, and welcome to the Whipped and Steamy Cosplay Café!", Dialogue(game));
        }

        [Fact]
        public void LanguageChangeUpdatesTheTextsShownAtThatMoment()
        {
            using var game = Title();
            game.Do("click Play", "until Text Box", "press UICancel", "click Settings Tab");
            // The dropdown is found by its path under GlobalManager's object, and options are
            // chosen by their text rather than by a fixed index.
            Dropdown languages = GlobalManager.Instance.transform.Find("Journal Canvas/Journal Menu/Pages/Settings/Settings Content/Active Language/Dropdown").GetComponent<Dropdown>();
            // The change updates the open journal's own labels at once.
            string spanish = game.Do("choose Active Language " + languages.options.FindIndex(o => o.text == "Español"), "screen");
            Assert.Contains("Settings Title: \"Ajustes\"", spanish);
            Assert.Contains("Label: \"Diario\"", spanish);
            game.Do("press UICancel", "wait 3");
            // The line in the text box is shown again in Spanish, and the choice is stored in
            // PlayerPrefs under Language as "es".
            Assert.Equal("¡Buenos días, y bienvenidos al Whipped and Steamy Cosplay Café!", Dialogue(game));
            Assert.Equal("es", UnityEngine.PlayerPrefs.GetString("Language"));

            // While a line types, before the one attached to it
            game.Do("press UISubmit", "wait 4", "press UISubmit", "wait 4", "press UISubmit", "wait 0.3", "press UICancel", "click Settings Tab");
            // Back in English, the dialogue reached after closing must be the English text.
            game.Do("choose Active Language " + languages.options.FindIndex(o => o.text == "English"), "press UICancel", "wait 4");
            Assert.Equal("Every morning, I pick the coffee, the snacks and the decorations. Then the customers come, and maybe someone special, too!", Dialogue(game));
        }
    }
}
