using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class TransferCheckTests
    {
        /// <summary>
        /// Employee 1 begins a check, orders an item and service totals it; employee 2 signs in and
        /// transfers check 1 to themself by its number: the posted check's owner is employee 2.
        /// </summary>
        [Fact]
        public void ServiceTotaledCheckIsTransferredToTheSecondEmployee()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101",
                "TenderMedia 3",
                "SignOut",
                "AsciiData 0 2222",
                "SignIn",
                "AsciiData 0 1",
                "AddTransferCheckByNumber",
                "DialogOk",
                "TenderMedia 3",
                "SignOut",
                ""));

            foreach (string command in new[] { "SignIn", "AddTransferCheckByNumber", "TenderMedia", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[posting] PostTransferCheck check 1", printed);

            string posted = ShellSession.PostedChecks();
            Assert.Single(Regex.Matches(posted, "\"CheckNumber\": 1,"));
            Assert.Contains("\"EmployeeID\": 2,", posted);
            Assert.DoesNotContain("\"EmployeeID\": 1,", posted);
        }

        /// <summary>
        /// A check begun and service totalled in revenue center 1 is transferred from revenue center 2 (Bar): the
        /// transfer prompts for the center to take it from (the first that Bar may take checks from, Dining Room), then
        /// for its number, and posts the transfer: the check is Bar's from then on.
        /// </summary>
        [Fact]
        public void CheckOfRevenueCenterOneIsTransferredFromRevenueCenterTwo()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "MenuItem 101", "TenderMedia 3", "TransactionRvc", "ClearKey", "AsciiData 0 2", "DialogOk",
                "AddTransferCheckByNumberRvcPrompt", "ClearKey", "AsciiData 0 1", "DialogOk", "AsciiData 0 1", "DialogOk", "DialogOk", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Selection: SELECTREV", printed);
            Assert.Contains("< AddTransferCheckByNumberRvcPrompt: OK", printed);
            Assert.Contains("[posting] PostTransferCheck check 1", printed);
            Assert.Contains("\"rvcDbId\": 2,", ShellSession.PostedChecks());
        }
    }
}
