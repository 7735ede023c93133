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

        /// <summary>
        /// Two checks are begun in the Bar (revenue center 2) at its tables 21 and 22, which the Dining Room has not, and
        /// service totalled. In the Dining Room the check on table 21 is transferred by its table number in the Bar (the
        /// command's index, 1, names the Bar), and the check on table 22 is added, by the center picked at the prompt, to
        /// a check begun there.
        /// </summary>
        [Fact]
        public void BarChecksAreTransferredAndAddedByTheirTableNumber()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "TransactionRvcIndex 2", "BeginCheckByTable 0 21", "DialogOk", "MenuItem 102", "TenderMedia 3",
                "TransactionRvcIndex 2", "BeginCheckByTable 0 22", "DialogOk", "MenuItem 103", "TenderMedia 3",
                "AddTransferCheckByTableRvcIndex 1", "AsciiData 0 21", "DialogOk", "DialogOk", "TenderMedia 3",
                "BeginCheck", "DialogOk", "AddTransferCheckByTableRvcPrompt", "ClearKey", "AsciiData 0 1", "DialogOk",
                "AsciiData 0 22", "DialogOk", "DialogOk", "TenderMedia 3", "SignOut", ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("DiningTableNotFound", printed);
            Assert.Contains("[posting] PostTransferCheck check 1", printed);
            Assert.Contains("[posting] PostAddCheck check 3", printed);
            Assert.Contains("[posting] CloseAddFromCheck check 2", printed);
        }
    }
}
