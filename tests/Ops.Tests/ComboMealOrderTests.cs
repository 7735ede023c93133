using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class ComboMealOrderTests
    {
        /// <summary>
        /// Orders the burger meal (combo 1 on menu item 105): its main (the burger, with its
        /// default cheese) and its default sides (fries, soda) are ordered with it at the side
        /// price, which the sample data leaves at 0.00, so the check is the meal's 12.00 and the
        /// cheese's 0.75; the 12.75 paid in cash closes it.
        /// </summary>
        [Fact]
        public void ComboMealOrdersItsMainAndDefaultSidesAtTheMealPrice()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 105\n" +
                "AsciiData 0 12.75\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            foreach (string line in new[] { "Burger Meal 12.00", "  Burger 0.00", "  Cheese 0.75", "  Fries 0.00", "  Soda 0.00" })
            {
                Assert.Contains("[printer Receipt Printer] " + line, printed);
            }
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 12.75,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.75,", posted);
        }

        /// <summary>
        /// Orders a burger, fries and a soda one by one, then auto combo (the one meal they make is
        /// chosen): they become the burger meal at its 12.00 with the cheese's 0.75, and the 12.75
        /// paid in cash closes the check.
        /// </summary>
        [Fact]
        public void AutoComboGathersItemsOrderedAloneIntoTheMeal()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\nMenuItem 102\nMenuItem 103\n" +
                "AutoCombo\nDialogOk\n" +
                "AsciiData 0 12.75\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "AutoCombo", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request ComboSelection: WHICH_COMBO_MEAL", printed);
            foreach (string line in new[] { "Burger Meal 12.00", "  Burger 0.00", "  Cheese 0.75", "  Fries 0.00", "  Soda 0.00" })
            {
                Assert.Contains("[printer Receipt Printer] " + line, printed);
            }
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"SubTotal\": 12.75,", posted);
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.75,", posted);
        }

        /// <summary>
        /// The burger meal is ordered and uncomboed: its burger (with the cheese), fries and soda stay on the check as
        /// items of their own at their own prices, 14.50 with the soda's 0.18 tax.
        /// </summary>
        [Fact]
        public void UncomboedMealLeavesItsItemsAtTheirOwnPrices()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 105\nUnCombo\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< UnCombo: OK", printed);
            Assert.DoesNotContain("Burger Meal", printed.Substring(printed.IndexOf("< UnCombo")));
            Assert.Contains("\"SubTotal\": 14.50,", ShellSession.PostedChecks());
            Assert.Contains("\"Due\": 14.68,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// In a burger meal, the soda side is selected and substituted by a soda: the meal keeps one soda, and its
        /// 12.75 paid in cash closes the check.
        /// </summary>
        [Fact]
        public void SubstitutedSideTakesTheSidesPlace()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 105\nDetailSelected 5\nSubstitute\nMenuItem 103\nAsciiData 0 12.75\nPayment 1 Cash:Cash\n");

            Assert.DoesNotContain("? Request Exception", printed);
            Assert.Contains("< Payment: OK", printed);
            Assert.Single(Regex.Matches(printed, "\\[printer Receipt Printer\\]   Soda 0.00"));
        }

        /// <summary>
        /// The burger meal is ordered and sized up (ComboSize 2): its fries, the side that can be resized, go to the
        /// large size and cost 1.00 in the meal, so the check is 13.75.
        /// </summary>
        [Fact]
        public void ComboSizeResizesTheMealsSide()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 105\nComboSize 2\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< ComboSize: OK", printed);
            Assert.Contains("  Fries 1.00", printed);
            Assert.Contains("\"SubTotal\": 13.75,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The size is chosen before the burger meal is ordered (ComboOrderSize 2): the meal is ordered large, its fries
        /// at the large side's 1.00, so the check is 13.75.
        /// </summary>
        [Fact]
        public void ComboOrderSizeOrdersTheMealAtThatSize()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "ComboOrderSize 2\nMenuItem 105\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("  Fries 1.00", printed);
            Assert.Contains("\"SubTotal\": 13.75,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The kids meal waits for its side (fries or soda); an alternate side is asked for and the cookie, of the
        /// side group's alternate group, goes into the meal as its side, where it costs nothing: the check is the meal's
        /// 7.00 with the burger's cheese, 7.75.
        /// </summary>
        [Fact]
        public void AlternateSideFromTheAlternateGroupGoesIntoTheMeal()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + "MenuItem 110\nComboAlternateSide\nMenuItem 107\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("  Cookie 0.00", printed);
            Assert.Contains("\"SubTotal\": 7.75,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Two burger meals are ordered as two meals; with bulk order on, the two are one meal line of quantity 2.
        /// </summary>
        [Fact]
        public void BulkOrderOrdersTheMealsAsOneLine()
        {
            string apart = ShellSession.Run(ShellSession.SignInAndBeginCheck + "AsciiData 0 2\nMenuItem 105\nTenderMedia 3\n");
            string bulk = ShellSession.Run(ShellSession.SignInAndBeginCheck + "ComboBulkOrder\nAsciiData 0 2\nMenuItem 105\nTenderMedia 3\n");

            Assert.Equal(2, Regex.Matches(apart, "\nBurger Meal 12.00").Count);
            Assert.Contains("\n2 Burger Meal 24.00", bulk);
            ShellSession.AssertAllSucceeded(bulk);
        }

        /// <summary>
        /// The burger meal is service totalled, the check picked up and a second meal ordered; UnComboAll, which the
        /// sample's extension data turns on, breaks both meals into their items at their own prices.
        /// </summary>
        [Fact]
        public void UnComboAllBreaksEveryMealOfTheCheck()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 105\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\nMenuItem 105\nUnComboAll\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< UnComboAll: OK", printed);
            Assert.DoesNotContain("Burger Meal", printed.Substring(printed.IndexOf("< UnComboAll")));
            Assert.Contains("\"SubTotal\": 29.00,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// The burger meal is service totalled and the check picked up with nothing new ordered; UnComboAll breaks the
        /// meal of the earlier round into its items at their own prices.
        /// </summary>
        [Fact]
        public void UnComboAllBreaksAMealOfAnEarlierRound()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "MenuItem 105\nTenderMedia 3\nPickUpCheckByNumber 0 1\nDialogOk\nUnComboAll\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Burger Meal", printed.Substring(printed.IndexOf("< UnComboAll")));
            Assert.Contains("\"SubTotal\": 14.50,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// With meal choices shown on auto combo, the burger meal kept out of the choices and the kids meal open to auto
        /// combo (a copy of the sample), a burger, fries and a soda are auto comboed: the one meal offered, the kids
        /// meal, is the one ordered, at its 7.00 with the cheese's 0.75 and the soda's own 2.25.
        /// </summary>
        [Fact]
        public void AutoComboOrdersTheMealPickedAmongTheMealsOffered()
        {
            string combos = Path.Combine(ShellSession.Folder, "Data", "DbCombo.json");
            string parameters = Path.Combine(ShellSession.Folder, "Data", "DbRevenueCenterParameter.json");
            string originalCombos = File.ReadAllText(combos);
            string originalParameters = File.ReadAllText(parameters);
            try
            {
                File.WriteAllText(combos, originalCombos.Replace("\"Priority\": 1,", "\"Priority\": 1, \"ExcludeFromComboMealChoices\": true,")
                    .Replace(", \"NoAutoCombo\": true", ""));
                File.WriteAllText(parameters, originalParameters.Replace("\"General\": { \"Name\": \"Dining Room\",",
                    "\"General\": { \"ShowAutoComboMealChoices\": true, \"Name\": \"Dining Room\","));
                string printed = ShellSession.Run(
                    ShellSession.SignInAndBeginCheck +
                    "MenuItem 101\nMenuItem 102\nMenuItem 103\n" +
                    "AutoCombo\nDialogOk\nTenderMedia 3\n");

                ShellSession.AssertAllSucceeded(printed);
                Assert.Contains("? Request ComboSelection: WHICH_COMBO_MEAL", printed);
                Assert.Contains("\nKids Meal 7.00", printed);
                Assert.DoesNotContain("Burger Meal", printed);
                Assert.Contains("\"SubTotal\": 10.00,", ShellSession.PostedChecks());
            }
            finally
            {
                File.WriteAllText(combos, originalCombos);
                File.WriteAllText(parameters, originalParameters);
            }
        }
    }
}
