/*
 * Plays days with special customers to check which sequence a customer brings, what each sequence
 * unlocks and saves, how requests and the fourteen-day endings play out, and how clicks and holds
 * move a conversation on. Set and Get reach the game variables through GameManager, and Customer
 * forces which customer group comes before it starts a day, so each test first shapes the
 * variables and then plays. Probe is added as a component to record peaks that a single screen
 * could miss. Several tests change shared content or settings objects in place before playing.
 */
using System;
using System.IO;
using System.Reflection;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Sequences;
using MideLix.CosplayCafe.Sequences.Events;
using MideLix.CosplayCafe.Singletons;
using MideLix.CosplayCafe.Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>The special customers and their sequences, the days and the endings.</summary>
    public class SequenceTests
    {
        /// <summary>Keeps, frame by frame, the fullest hold timer of the cursor and the farthest shake of the camera.</summary>
        private class Probe : MonoBehaviour
        {
            /// <summary>
            /// Both start at 0 and only grow, so each holds the largest value seen since the probe
            /// was added.
            /// </summary>
            public float timer, shake;

            /// <summary>
            /// Taking the maximum each frame keeps the peak even after the timer empties or the
            /// camera settles. Shake is the sum of the absolute x and y offsets from the camera's
            /// local origin, so an offset of (0.1, -0.2) counts as 0.3.
            /// </summary>
            private void Update()
            {
                timer = Math.Max(timer, GlobalManager.Instance.transform.Find("Cursor/Cursor Timer").GetComponent<Image>().fillAmount);
                Vector3 camera = FindObjectOfType<CameraController>().transform.localPosition;
                shake = Math.Max(shake, Math.Abs(camera.x) + Math.Abs(camera.y));
            }
        }

        /// <summary>
        /// The first two characters of the reference content; the tests pair group 0 with Kai and
        /// group 1 with Mina.
        /// </summary>
        private static Character Kai => Content.Reference.characters[0];
        private static Character Mina => Content.Reference.characters[1];

        /// <summary>
        /// Thin wrappers through which tests read and write game variables, such as relationships,
        /// interest and days, on the running GameManager.
        /// </summary>
        private static float Get(Variable variable) => GameManager.Instance.GetVariableValue(variable);

        private static void Set(Variable variable, float value) => GameManager.Instance.SetVariableValue(variable, value);

        /// <summary>From a management day to the special customer of the one group left interested.</summary>
        private static string Customer(GameRun game, int group)
        {
            // Gives the chosen group an interest of 40 and the other two 0, so that group decides
            // the day's customer, and group 2 yields the uninterested sequence. The day is then
            // started, and the screen is returned after the first dialogue has shown for three
            // seconds.
            for (int i = 0; i < 3; i++)
            {
                Set(Content.Reference.groups[i].interestVariable, i == group ? 40 : 0);
            }
            return game.Do("click Start Day", "wait 5", "until Continue", "click Continue", "until Dialogue", "wait 3", "screen");
        }

        [Fact]
        public void KaisFirstVisitHidesHisNameUnlocksATermAndAdvancesTheRelationship()
        {
            using var game = GameRun.AtFirstDay();
            game.Do("sounds");
            // Kai's relationship starts at 1, so group 0 brings his first visit with his name
            // still hidden as ???. That visit sets the music's phase to 1 and plays his voice,
            // recorded ten times.
            string first = Customer(game, 0);
            Assert.Contains("Dialogue: \"Hey. Is this the cosplay café? Huh, nice place.\"", first);
            Assert.Contains("Right Name Box <namebox_kai>\n      Name: \"???\"", first);
            string sounds = game.Do("sounds");
            Assert.Contains("parameter Phase=1 event:/Music/Gamers", sounds);
            Assert.Contains("play event:/Voices/Kai x10", sounds);

            // Through plays the rest of the day. The visit raises the relationship from 1 to 2,
            // stamps only the first slot, unlocks the first term and Kai's profile, and the next
            // day follows.
            string shown = game.Through();
            Assert.Contains("Notification Body: \"Speedrun\"", shown);
            Assert.Contains("Dialogue: \"He seems nice. I hope he comes back.\" #284A74", shown);
            Assert.Contains("Relationship Text: \"Relationship up!\"", shown);
            Assert.Contains("Stamp 1 <stamp>", shown);
            Assert.DoesNotContain("Stamp 2", shown);
            Assert.Contains("Notification Body: \"Kai's profile\"", shown);
            Assert.Equal(2, Get(Kai.relationshipVariable));
            Assert.True(GlobalManager.Instance.ContainsTerm(Content.Reference.terms[0]));
            Assert.Contains("Day: \"Day 2\"", game.Screen());
        }

        [Fact]
        public void TheNextDayIsSavedAndDayFourteenEndsWellIntoEndlessMode()
        {
            using var game = GameRun.AtFirstDay();
            // After one day, the story save holds var_days 1 (Day 2 on screen) and the active
            // management event.
            Customer(game, 2);
            game.Through();
            Assert.Contains("Day: \"Day 2\"", game.Screen());
            GameData saved = SaveDataManager.LoadData("HotCoffee.dat");
            Assert.Equal(1f, saved.ReturnValue<float>("var_days"));
            Assert.True(saved.Contains("active_managementevent"));

            // Day 14 with 300 earned meets the good ending's threshold, which the ending test
            // places between 299 and 300. The 300 earned also becomes the journal's money
            // highscore.
            Set(Content.Days, 14);
            Set(Content.TotalMoneyEarned, 300);
            string ending = Customer(game, 2) + game.Through();
            Assert.Contains("Dialogue: \"Caffie! It's been fourteen days, and the café made it!\"", ending);
            Assert.Contains("[Yes]", ending);
            Assert.Contains("Notification Title: \"New record!\"", ending);
            Assert.Equal(300, SaveDataManager.LoadData("CaffiesJournal.dat").ReturnValue<int>("highscore_money_earned"));

            // Choosing Yes goes on into endless mode: BigChug.dat is written, the endless flag is
            // set and the count goes on to Day 15.
            game.Do("click Yes", "until Start Day", "wait 5");
            Assert.True(File.Exists(Path.Combine(game.SaveFolder, "BigChug.dat")));
            Assert.True(GameManager.Instance.GetFlagValue(Content.EndlessFlag));
            Assert.Contains("Day: \"Day 15\"", game.Screen());
        }

        [Fact]
        public void TheSequenceFollowsTheRelationshipThenThePostSequencesAndUninterestedBringsItsOwn()
        {
            using var game = GameRun.AtFirstDay();
            // A line of a character that the sequence has not registered, then one of a character that it has
            var uninterested = (ConversationEvent)Content.UninterestedSequence.events[0];
            var kai1 = (ConversationEvent)Kai.relationshipSequences[0].events[0];
            uninterested.messages.AddRange(new[] { kai1.messages[0], kai1.messages[1] });
            game.Do("sounds");
            string shown = Customer(game, 2);
            // The appended lines must play inside the uninterested day without an exception, and
            // that day starts no music.
            Assert.Matches("Dialogue: \"Nobody special came in today.*\" #284A74", shown);
            Assert.DoesNotContain("start event:/Music/", game.Do("sounds"));
            string lines = game.Through();
            Assert.DoesNotContain("[exception]", lines);
            Assert.Contains("Dialogue: \"Hey. Is this the cosplay café? Huh, nice place.\"", lines);
            Assert.Contains("Dialogue: \"Welcome! I'm Caffie, the owner. What can I get you?\"", lines);
            Assert.Contains("Day: \"Day 2\"", lines);

            SequenceManager manager = GameManager.Instance.SequenceManager;
            // activeSequence is private, so reflection reads it to learn which sequence
            // PickCharacterSequence chose without playing it.
            FieldInfo active = typeof(SequenceManager).GetField("activeSequence", BindingFlags.NonPublic | BindingFlags.Instance);

            // Sets the same group interests as Customer plus one relationship value, then returns
            // the name of the picked sequence.
            string Picked(int group, Character character, float relationship)
            {
                for (int i = 0; i < 3; i++)
                {
                    Set(Content.Reference.groups[i].interestVariable, i == group ? 40 : 0);
                }
                Set(character.relationshipVariable, relationship);
                manager.PickCharacterSequence();
                return ((Sequence)active.GetValue(manager)).name;
            }

            // Kai's relationship picks his sequence: 0 gives Uninterested, 1 Kai 1, 2 Kai
            // Practice, 4 Kai 2, 5 Kai 3, and 6, the complete level, Kai Post. Mina's levels 2 and
            // 5 give Mina 2 and Mina Post. With group 2 interested, Kai's level does not change
            // the result.
            Assert.Equal("Uninterested", Picked(0, Kai, 0));
            Assert.Equal("Kai 1", Picked(0, Kai, 1));
            Assert.Equal("Kai Practice", Picked(0, Kai, 2));
            Assert.Equal("Kai 2", Picked(0, Kai, 4));
            Assert.Equal("Kai 3", Picked(0, Kai, 5));
            Assert.Equal("Kai Post", Picked(0, Kai, 6));
            Assert.Equal("Mina 2", Picked(1, Mina, 2));
            Assert.Equal("Mina Post", Picked(1, Mina, 5));
            Assert.Equal("Uninterested", Picked(2, Kai, 1));
        }

        [Fact]
        public void KaisRequestStartsWithItsDialogThenBranchesToWaitingAndToThanksWithThePoster()
        {
            using var game = GameRun.AtFirstDay();
            // The probe records the camera shake of the thanks scene near the end of this test.
            Probe probe = new GameObject("Probe").AddComponent<Probe>();
            // With CGs off and the CG event set to advance on its own, the sequence passes its CG
            // without input. With a text speed of 0, no Kai voice is expected.
            GlobalManager.Instance.Settings.showCG = false;
            ((DisplayCGEvent)Kai.relationshipSequences[3].events[1]).advanceOver = true;
            GlobalManager.Instance.Settings.textSpeed = 0f;
            // Relationship 4 picks Kai 2, whose request asks for the Retro Poster to be equipped
            // as a decoration.
            Set(Kai.relationshipVariable, 4);
            game.Do("sounds");
            string kai2 = Customer(game, 0) + game.Through();
            Assert.DoesNotContain("[exception]", kai2);
            Assert.DoesNotContain("Voices/Kai", game.Do("sounds"));
            Assert.DoesNotContain("CG Image", kai2);
            Assert.Contains("Notification Body: \"Kai's Record Run\"", kai2);
            Assert.Contains("Dialog Text: \"Kai would love a Retro Poster in the café. Equip it as a decoration before he comes back.\"", kai2);
            Assert.DoesNotContain("Divisor Line", kai2);
            Request request = Content.Reference.requests[0];
            Assert.Contains(request, GameManager.Instance.requests);

            // Hovering the requested item shows the required mark and its text, and clicking the
            // grid itself then leaves it without equipping anything.
            game.Do("click Decoration Slot", "wait 0.5", "hover Item Button(Clone)", "wait 0.5");
            string grid = game.Screen();
            Assert.Contains("Required <required>", grid);
            Assert.Contains("Required Text: \"Kai asked for this!\"", grid);
            game.Do("leave Item Button(Clone)", "click Selection Grid(Clone)", "wait 0.5");

            // Without the poster, Kai's next visit waits: the relationship goes to 5 and the
            // request stays open.
            string waiting = Customer(game, 0) + game.Through();
            Assert.Contains("Dialogue: \"No poster yet, huh? That's okay, I can wait.\"", waiting);
            Assert.Equal(5, Get(Kai.relationshipVariable));
            Assert.Contains(request, GameManager.Instance.requests);

            // Clicking the item button twice equips the poster before his next visit.
            game.Do("click Decoration Slot", "wait 0.5", "click Item Button(Clone)", "wait 0.5", "click Item Button(Clone)", "wait 0.5");
            Assert.Contains("Dialogue: \"Whoa, is that a retro poster? You actually put it up!\"", Customer(game, 0));
            float money = Get(Content.Money);
            // Four presses move through the thanks lines to the relationship card. There
            // relationship 6 is complete, the fifth stamp shows, 50 money is paid and the request
            // is gone, and the probe shows that the camera shook on the way.
            for (int i = 0; i < 4; i++)
            {
                game.Do("press UISubmit", "wait 1");
            }
            string card = game.Do("wait 2", "screen");
            Assert.Contains("Relationship Text: \"Relationship complete!\"", card);
            Assert.Contains("Stamp 5 <stamp>", card);
            Assert.True(probe.shake > 0);
            Assert.Equal(money + 50, Get(Content.Money));
            Assert.Equal(6, Get(Kai.relationshipVariable));
            Assert.DoesNotContain(request, GameManager.Instance.requests);
        }

        [Fact]
        public void TheEndingFollowsTheMoneyEarnedAndTheBadOneReturnsToTheTitle()
        {
            using var game = GameRun.AtFirstDay();
            // The good ending's condition flips exactly between 299 and 300 money earned.
            Set(Content.TotalMoneyEarned, 299);
            Assert.False(Content.GoodEnding.CheckIfValidEvent());
            Set(Content.TotalMoneyEarned, 300);
            Assert.True(Content.GoodEnding.CheckIfValidEvent());

            // With 299 earned at day 14, the bad ending plays and fades out, and the title's
            // highscore then shows the 299 earned.
            Set(Content.TotalMoneyEarned, 299);
            Set(Content.Days, 14);
            string ending = Customer(game, 2) + game.Do("press UISubmit", "wait 4", "screen") + game.Through();
            Assert.Contains("Dialogue: \"Fourteen days are over...\"", ending);
            Assert.Contains("Fade <fade> (Fade Out)", ending);
            Assert.Contains("Money Earned Highscore: \"299$\"", game.Do("until Play", "wait 1", "screen"));
        }

        [Fact]
        public void AClickCompletesTheMessageTheNextGoesOnQuickClicksExplainAndHoldingFastForwards()
        {
            using var game = new GameRun();
            game.ToTitle();
            // Two screens taken 0.1 seconds apart catch the message while it types, with one more
            // character, the space, between them.
            string typing = game.Do("click Play", "until Dialogue", "wait 0.4", "screen", "wait 0.1", "screen");
            Assert.Contains("Dialogue: \"Good morning,\"", typing);
            Assert.Contains("Dialogue: \"Good morning, \"", typing);
            // A short hold completes the message at once and shows the next indicator, and a press
            // then moves on to the next message.
            string skipped = game.Do("hold UISubmit 0.1", "screen");
            Assert.Contains("Dialogue: \"Good morning, and welcome to the Whipped and Steamy Cosplay Café!\"\n", skipped);
            Assert.Contains("Next Indicator", skipped);
            Assert.Contains("Dialogue: \"Well", game.Do("press UISubmit", "wait 0.2", "screen"));

            // Four quick presses in a row bring up the hint to hold instead.
            string clicks = game.Do("press UISubmit", "press UISubmit", "press UISubmit", "press UISubmit", "screen");
            Assert.Contains("Fast Forward Info: \"Hold to fast-forward the conversation.\"", clicks);

            // Holding for three seconds fills the hold timer completely, which the probe's maximum
            // records, and fast-forwards to the dialog with OK.
            Probe probe = new GameObject("Probe").AddComponent<Probe>();
            game.Do("wait 3", "sounds");
            game.Do("hold UISubmit 3", "wait 2");
            Assert.Equal(1f, probe.timer);
            Assert.Contains("[OK]", game.Screen());
        }

        [Fact]
        public void ASecondClickWhileADialogClosesOrThePhaseChangesDoesNothing()
        {
            using var game = new GameRun();
            game.ToTitle();
            game.ToIntroDialog();
            // The second OK and the second Continue come while a dialog closes or the phase
            // changes, and must do nothing. The second Continue is reported as covered by the
            // Transition Canvas, and only one Caffie body ends up on screen.
            string shown = game.Do("click OK", "click OK", "until Start Day", "wait 5", "click Start Day", "until Continue", "click Continue", "wait 0.3", "click Continue", "wait 4");
            Assert.DoesNotContain("[exception]", shown);
            Assert.Contains("? Continue is covered by Transition Canvas", shown);
            Assert.Single(System.Text.RegularExpressions.Regex.Matches(game.Screen(), "Body <caffie_body>"));
        }
    }
}
