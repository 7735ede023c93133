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
    }
}
