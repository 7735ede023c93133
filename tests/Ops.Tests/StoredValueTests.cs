using Xunit;

namespace Ops.Tests
{
    public class StoredValueTests
    {
        /// <summary>
        /// Issues gift card 5000123 with 25.00, reloads it with 10.00, redeems 12.25 from it to pay
        /// a burger and fries (the check closes, posted paid with that amount) and asks its balance:
        /// the local stored value host keeps 22.75 on the card.
        /// </summary>
        [Fact]
        public void IssueReloadRedeemAndBalance()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "StoredValueFunctions 1 SV:IssueCard\nAsciiData 0 5000123\nDialogOk\nAsciiData 0 25.00\nDialogOk\n" +
                "StoredValueFunctions 1 SV:ReloadCard\nAsciiData 0 5000123\nDialogOk\nAsciiData 0 10.00\nDialogOk\n" +
                "MenuItem 101\nMenuItem 102\n" +
                "StoredValueFunctions 1 SV:RedeemCard\nAsciiData 0 5000123\nDialogOk\nAsciiData 0 12.25\nDialogOk\n" +
                "StoredValueFunctions 1 SV:BalanceInquiry\nAsciiData 0 5000123\nDialogOk\n" +
                "SignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("card 5000123 amount 25.00: balance 25.00", printed);
            Assert.Contains("card 5000123 amount 10.00: balance 35.00", printed);
            Assert.Contains("card 5000123 amount 12.25: balance 22.75", printed);
            Assert.Contains("card 5000123 amount 0: balance 22.75", printed);
            Assert.Contains("[kds] CheckClosed", printed);
            Assert.Contains("< SignOut: OK", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);

            // The host keeps the card for the next start.
            printed = ShellSession.RunOnLastOutput(ShellSession.SignIn + "StoredValueFunctions 1 SV:BalanceInquiry\nAsciiData 0 5000123\nDialogOk\nSignOut\n");
            Assert.Contains("card 5000123 amount 0: balance 22.75", printed);
        }

        /// <summary>A redeem from a card never issued, then one past the balance of card 5000123, each show the module's error.</summary>
        [Fact]
        public void UnknownCardAndRedeemPastBalanceShowTheModuleError()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "StoredValueFunctions 1 SV:RedeemCard\nAsciiData 0 999\nDialogOk\nAsciiData 0 5.00\nDialogOk\nDialogOk\n" +
                "StoredValueFunctions 1 SV:IssueCard\nAsciiData 0 5000123\nDialogOk\nAsciiData 0 2.00\nDialogOk\n" +
                "StoredValueFunctions 1 SV:RedeemCard\nAsciiData 0 5000123\nDialogOk\nAsciiData 0 5.00\nDialogOk\nDialogOk\n");

            Assert.Contains("? Request Error: Card 999 is not issued", printed);
            Assert.Contains("? Request Error: Balance 2.00 is less than 5.00", printed);
        }
    }
}
