/*
 * Plays the first day's management phase through GameRun and calls the game's managers directly.
 * It checks buying and equipping, the day's sales and breakdown, novelty and interest modifiers,
 * and event assignment. The UI checks read values back from the screen text. The rule checks set
 * GameManager variables, call PurchaseItem, StartDay or the BreakdownCanvas updates themselves,
 * and read the results from variables or BreakdownRow texts. The starting money here is 100:
 * buying the 50 poster leaves 50 before the day's profit, and the 60 latte leaves 40.
 */
using System.Linq;
using MideLix.CosplayCafe.Data;
using MideLix.CosplayCafe.Helpers;
using MideLix.CosplayCafe.Management;
using MideLix.CosplayCafe.Singletons;
using MideLix.Pools;
using UnityEngine;
using Xunit;

namespace MideLix.CosplayCafe.Tests
{
    /// <summary>The management phase, the day's sales and the breakdown, then the rules they rest on.</summary>
    public class ManagementTests
    {
        /// <summary>Today's values on the screen, by row: gamers, anime fans, uninterested, total.</summary>
        static int[][] TodayRows(string screen)
        {
            // Takes every " Today: "N" value in screen order and groups them in fives: customers,
            // coffee, snacks, tips, total profit. Only the leading digits are parsed, so "20$"
            // gives 20; for example, 20 values give four rows.
            return System.Text.RegularExpressions.Regex.Matches(screen, " Today: \"(\\d+)").Select(m => int.Parse(m.Groups[1].Value)).Chunk(5).ToArray();
        }

        /// <summary>
        /// Finds the first reference item with that asset name, or null if none has it.
        /// </summary>
        static Item ItemNamed(string name) => GlobalManager.Instance.reference.items.Find(x => x.name == name);

        /// <summary>
        /// The gamers row is taken by child index 1 under Rows, so reordering the rows changes
        /// which row is read.
        /// </summary>
        static BreakdownRow GamersRow() => GameManager.Instance.ManagementPhase.transform.Find("Breakdown Canvas/Rows").GetChild(1).GetComponent<BreakdownRow>();

        [Fact]
        public void ManagementBuysEquipsRefusesUnequipsAndShowsItsTooltips()
        {
            using var game = GameRun.AtFirstDay();
            game.Do("sounds");

            // Buying the Matcha Latte for 60 out of 100 leaves 40 and plays the purchase sound.
            string shown = game.Do("click Coffee Slot", "wait 0.2", "click Item Button(Clone) 2", "wait 0.2", "screen", "sounds");
            Assert.Contains("Money Value: \"40$\"", shown);
            Assert.Contains("play event:/SFX/Purchase", shown);
            // A second click on the owned item equips it. Hovering its market icon shows the anime
            // fans' circle filled halfway, with the interest as 50% in green.
            shown = game.Do("click Item Button(Clone) 2", "wait 0.2", "hover Market Icon(Clone) 2", "wait 0.1", "screen", "leave Market Icon(Clone) 2");
            Assert.Contains("Item Name: \"Matcha Latte\"", shown);
            Assert.Contains("<group_anime_circle> fill 0.5", shown);
            Assert.Contains("Interest: \"Interest: 50%\" #00BE16", shown);

            // The Anime Figure costs 80: refused
            shown = game.Do("click Decoration Slot", "wait 0.2", "click Item Button(Clone) 2", "wait 0.2", "screen", "sounds");
            // The money stays at 40, and no purchase sound plays.
            Assert.Contains("Price Text: \"80$\"", shown);
            Assert.Contains("Money Value: \"40$\"", shown);
            Assert.DoesNotContain("Purchase", shown);

            // The snack can be taken off; the coffee grid has no unequip button
            game.Do("click Selection Grid(Clone)", "click Snack Slot", "wait 0.2", "click Unequip Button(Clone)", "wait 0.2");
            // After the unequip, Cookies is gone from the screen and the coffee grid offers no
            // Unequip. The first coffee's tooltip gives its sell price with a x1.00 multiplier.
            shown = game.Do("click Coffee Slot", "wait 0.2", "hover Item Button(Clone) 1", "wait 0.1", "screen", "leave Item Button(Clone) 1");
            Assert.DoesNotContain("Cookies", shown);
            Assert.DoesNotContain("Unequip", shown);
            Assert.Contains("Sell Price: \"Sells for 4$ (x1.00)\"", shown);

            game.Do("click Selection Grid(Clone)");
            // The Money and Slots Zone tooltips each show while hovered; Help opens a dialog that
            // Close Help removes.
            shown = game.Do("hover Money", "wait 0.1", "screen", "leave Money", "hover Slots Zone", "wait 0.1", "screen", "leave Slots Zone");
            Assert.Contains("Money Label: \"Money earned\"", shown);
            Assert.Contains("Help Title: \"Slots\"", shown);
            Assert.Contains("Help Dialog Title", game.Do("click Help", "wait 0.5", "screen"));
            Assert.DoesNotContain("Help Dialog Title", game.Do("click Close Help", "wait 1", "screen"));
        }

        [Fact]
        public void StartDaySellsByTheEquippedItemsAndAddsTheProfitToTheMoney()
        {
            using var game = GameRun.AtFirstDay();

            // The Retro Poster (50) doubles the snacks' price
            string shown = game.Do("click Decoration Slot", "wait 0.2", "click Item Button(Clone) 1", "wait 0.2", "click Item Button(Clone) 1", "wait 0.2", "screen");
            Assert.Contains("Modified Price: \"x2.00\" #00BE16", shown);
            // With the auto speed-up setting, the breakdown runs fast
            game.Do("click Journal Button", "wait 1", "click Settings Tab", "click Autospeed", "press UICancel", "wait 1", "sounds");
            // The Fast Forward sound marks the sped-up breakdown.
            string sales = game.Do("click Start Day", "wait 5", "sounds", "until Continue 6", "screen");
            Assert.Contains("play event:/SFX/Fast Forward", sales);
            int[][] rows = TodayRows(sales);

            for (int group = 0; group < 2; group++)
            {
                // With snacks doubled, each customer of the first two groups brings 4 in coffee, 4
                // in snacks and 1 in tips, 9 in all. For example, 3 customers give 3, 12, 12, 3,
                // 27.
                int customers = rows[group][0];
                Assert.Equal(new[] { customers, 4 * customers, 4 * customers, customers, 9 * customers }, rows[group]);
            }
            // Uninterested customers are counted but buy nothing.
            Assert.Equal(new[] { rows[2][0], 0, 0, 0, 0 }, rows[2]);
            for (int column = 0; column < 5; column++)
            {
                // Each column of the total row is the sum of the three group rows.
                Assert.Equal(rows[0][column] + rows[1][column] + rows[2][column], rows[3][column]);
            }
            GameManager gameManager = GameManager.Instance;
            // The 100 start less the 50 poster leaves 50, plus the day's profit. The lifetime
            // earned counter gets the profit alone.
            Assert.Equal(50 + rows[3][4], gameManager.GetVariableValue(gameManager.moneyVariable));
            Assert.Equal(rows[3][4], gameManager.GetVariableValue(gameManager.totalMoneyEarned));

            // Kept the next day, the poster loses a novelty star
            game.Do("click Continue");
            game.Through();
            Assert.Contains("Novelty Star(Clone) <star_off>", game.Screen());
        }

        [Fact]
        public void BreakdownFillsRowByRowRunsFastAndShowsYesterdayAfterARestart()
        {
            using var game = GameRun.AtFirstDay();
            // After nine seconds, only the gamers row has filled, with no total row or Continue
            // yet.
            string early = game.Do("click Start Day", "wait 9", "screen");
            Assert.Contains("Group: \"Gamers\"", early);
            Assert.DoesNotContain("Group: \"Anime Fans\"", early);
            Assert.DoesNotContain("Group: \"Total\"", early);
            Assert.DoesNotContain("[Continue]", early);
            // Continue must appear within 60 seconds. On the first day there is no yesterday, so
            // the last profit reads 0.
            string end = game.Do("until Continue 60", "wait 1.5", "screen");
            Assert.Contains("Profit Last: \"0$\"", end);
            Assert.Contains("Caffie Sprite <caffie_breakdown> (Celebrating)", end);
            // Day one's total row is kept to compare after the restart.
            int[] dayOne = TodayRows(end)[3];

            // Continue must lead back to the text box within 10 seconds, and the breakdown is
            // gone.
            Assert.DoesNotContain("? timed out", game.Do("click Continue", "until Text Box 10"));
            Assert.DoesNotContain("Sales Day", game.Screen());
            game.Through();
            // On day two the breakdown fills again from the start.
            string dayTwo = game.Do("click Start Day", "wait 1", "screen");
            Assert.DoesNotContain("Group: \"Total\"", dayTwo);
            Assert.DoesNotContain("[Continue]", dayTwo);

            // The restart continues the story from the save up to the day 2 management.
            using var again = game.Restart(seed: "8");
            again.Do("until Play", "wait 1", "click Play", "wait 1", "click Continue Story", "until Start Day 30", "wait 5");
            again.Do("click Start Day", "wait 5", "sounds");
            // Holding UISubmit for 1.5 seconds raises the breakdown to x2 speed without the
            // Autospeed setting.
            Assert.Contains("play event:/SFX/Fast Forward x2", again.Do("hold UISubmit 1.5", "sounds"));
            string shown = again.Do("until Continue 5", "screen");
            Assert.Contains("Sales Day: \"Sales of day 2\"", shown);
            // Only the text from the total row on is searched, so the Last values come from day
            // one's totals.
            shown = shown.Substring(shown.IndexOf("Group: \"Total\""));
            Assert.Contains($"Customers Last: \"{dayOne[0]}\"", shown);
            Assert.Contains($"Profit Last: \"{dayOne[4]}$\"", shown);
        }

        [Fact]
        public void APurchaseNeedsTheMoneyAndADayDrawsByTheDaysInterestWithItsEvent()
        {
            using var game = GameRun.AtFirstDay();
            GameManager gameManager = GameManager.Instance;

            // At 59 the 60 latte is refused and nothing changes. At exactly 60 it goes through:
            // money drops to 0, the spent total grows by 60 and the item is unlocked.
            gameManager.SetVariableValue(gameManager.moneyVariable, 59);
            Assert.False(gameManager.PurchaseItem(ItemNamed("Matcha Latte")));
            gameManager.SetVariableValue(gameManager.moneyVariable, 60);
            Assert.True(gameManager.PurchaseItem(ItemNamed("Matcha Latte")));
            Assert.Equal(0, gameManager.GetVariableValue(gameManager.moneyVariable));
            Assert.Equal(60, gameManager.GetVariableValue(gameManager.totalMoneySpent));
            Assert.Contains(ItemNamed("Matcha Latte"), gameManager.unlockedItems);

            // No interest but the poster's: every customer is a gamer; a rainy day takes 3 of the 8
            gameManager.potentialGroups.ForEach(group => gameManager.SetVariableValue(group.interestVariable, 0));
            gameManager.SetVariableValue(gameManager.customerFluctuationVariable, 0);
            gameManager.equippedItems.Find(x => x.slot.name == "Decoration Slot").item = ItemNamed("Retro Poster");
            // Management event 0 is assigned before StartDay, so it acts on this day's draw.
            gameManager.ManagementPhase.AssignManagementEvent(GlobalManager.Instance.reference.managementEvents[0]);
            gameManager.ManagementPhase.StartDay();

            BreakdownRow gamers = GamersRow();
            // 5 gamers, each at 4 coffee, 4 snacks (doubled) and 1 tip, give 20, 20, 5 and a total
            // of 45. This is added to the 0 left after the purchase.
            Assert.Equal(new[] { "5", "20$", "20$", "5$", "45$" },
                new[] { gamers.customersToday.text, gamers.coffeeSalesToday.text, gamers.snackSalesToday.text, gamers.tipsToday.text, gamers.totalProfitToday.text });
            Assert.Equal(45, gameManager.GetVariableValue(gameManager.moneyVariable));
        }

        [Fact]
        public void NoveltyRunsOutThenTheUninterestedModifierAppliesInstead()
        {
            using var game = GameRun.AtFirstDay();
            GameManager gameManager = GameManager.Instance;
            ManagementPhase phase = gameManager.ManagementPhase;
            Item poster = ItemNamed("Retro Poster");
            Variable novelty = poster.type.noveltyVariable;
            Group gamersGroup = gameManager.potentialGroups[0], uninterested = gameManager.potentialGroups[2];
            gameManager.equippedItems.Find(x => x.slot.name == "Decoration Slot").item = poster;

            // Newly equipped: full novelty, less one
            gameManager.SetVariableValue(novelty, 0);
            phase.StartDay();
            // A newly equipped item gets its full novelty less one, here 2. The poster lifts the
            // gamers' temporary interest to 55.
            Assert.Equal(2, gameManager.GetVariableValue(novelty));
            Assert.Equal(55, gameManager.GetVariableValue(gamersGroup.interestVariable, true));

            // Kept: one less each day; at zero, the uninterested get interested instead
            phase.previousEquipped.Add(poster);
            gameManager.SetVariableValue(novelty, 1);
            phase.StartDay();
            // Novelty drops from 1 to 0, and the uninterested get 20 temporary interest instead.
            Assert.Equal(0, gameManager.GetVariableValue(novelty));
            Assert.Equal(20, gameManager.GetVariableValue(uninterested.interestVariable, true));
            // At zero, novelty stays 0 rather than going negative. Gamers read 40, the
            // uninterested 30, and the variable of the poster's second modifier reads 1 in its
            // temporary value.
            phase.StartDay();
            Assert.Equal(0, gameManager.GetVariableValue(novelty));
            Assert.Equal(40, gameManager.GetVariableValue(gamersGroup.interestVariable, true));
            Assert.Equal(30, gameManager.GetVariableValue(uninterested.interestVariable, true));
            Assert.Equal(1, gameManager.GetVariableValue(poster.variableModifiers[1].variable, true));
        }

        [Fact]
        public void BreakdownShowsZerosOnTheFirstDayThenColoursByComparison()
        {
            using var game = GameRun.AtFirstDay();
            BreakdownCanvas breakdown = GameManager.Instance.ManagementPhase.BreakdownCanvas;
            BreakdownRow row = GamersRow();
            // Follows one day's update order: the previous Today values move to Last first, then
            // each group row and the total row are filled from the same SalesData.
            void Day(SalesData sales)
            {
                breakdown.UpdateLastSalesValues();
                GameManager.Instance.potentialGroups.ForEach(group => breakdown.UpdateRowValues(group, sales));
                breakdown.UpdateTotalRow(sales);
            }

            // On the first day, Last shows zeros and Today keeps the standard colour, with nothing
            // to compare against.
            Day(new SalesData { customerCount = 3, coffeeSales = 12, snackSales = 6, totalProfit = 21 });
            Assert.Equal(new[] { "0", "0$" }, new[] { row.customersLast.text, row.totalProfitLast.text });
            Assert.Equal(ColorReference.standard, row.coffeeSalesToday.color);

            // Compared with 3, 12, 6: equal customers stay standard, coffee going up from 12 to 16
            // turns green and snacks going down from 6 to 2 turn red.
            Day(new SalesData { customerCount = 3, coffeeSales = 16, snackSales = 2, totalProfit = 21 });
            Assert.Equal(new[] { "3", "12$", "21$" }, new[] { row.customersLast.text, row.coffeeSalesLast.text, row.totalProfitLast.text });
            Assert.Equal(ColorReference.standard, row.customersToday.color);
            Assert.Equal(ColorReference.green, row.coffeeSalesToday.color);
            Assert.Equal(ColorReference.red, row.snackSalesToday.color);
        }

        [Fact]
        public void AnEventWhoseConditionsFailIsNotAssigned()
        {
            using var game = GameRun.AtFirstDay();
            GameManager gameManager = GameManager.Instance;
            ManagementEvent convention = GlobalManager.Instance.reference.managementEvents.Find(x => x.name == "Convention");
            // A pool holding only Convention, so any draw that is made picks it.
            PoolTable onlyConvention = new PoolTable();
            onlyConvention.AddVariable(new PoolVariable(convention, 1));
            gameManager.ManagementPhase.managementEventsTable.poolTable = onlyConvention;

            // On day 2 no event is assigned; on day 3 Convention is, and its name reaches the
            // screen.
            gameManager.SetVariableValue(gameManager.daysVariable, 2);
            // The coroutine is started, and the assignment is checked right after, before any
            // wait.
            gameManager.StartCoroutine(gameManager.TransitionToManagement());
            Assert.Null(gameManager.ManagementPhase.activeManagementEvent);
            gameManager.SetVariableValue(gameManager.daysVariable, 3);
            gameManager.StartCoroutine(gameManager.TransitionToManagement());
            Assert.Equal(convention, gameManager.ManagementPhase.activeManagementEvent);
            Assert.Contains("Event Name: \"Convention\"", game.Do("wait 5", "screen"));
        }
    }
}
