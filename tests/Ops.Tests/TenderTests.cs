using System;
using Xunit;

namespace Ops.Tests
{
    public class TenderTests
    {
        private const string SignInAndOrder =
            ShellSession.SignInAndBeginCheck +
            "MenuItem 101\nMenuItem 102\n";

        /// <summary>
        /// Pays the 12.25 check with 20.00 in cash: the receipt shows the 7.75 change and the
        /// check is posted paid with the 12.25 applied, not the 20.00 tendered.
        /// </summary>
        [Fact]
        public void CashOverTheTotalGivesChange()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "SignOut\n");

            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[printer Receipt Printer] Cash 20.00", printed);
            Assert.Contains("[printer Receipt Printer] Change due 7.75", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// Signed in at revenue center 2 (Bar), fries and a soda are ordered and paid with 10.00 in cash: the
        /// receipt shows the 4.57 change (the Bar's cash tender) and the check is posted under revenue center 2.
        /// </summary>
        [Fact]
        public void BarSellsAndGivesChangeInCash()
        {
            string printed = ShellSession.Run(
                "AsciiData 0 1111\nSignInRvcPrompt\nClearKey\nAsciiData 0 2\nDialogOk\nBeginCheck\nDialogOk\n" +
                "MenuItem 102\nMenuItem 103\nAsciiData 0 10.00\nPayment 1 Cash:Cash\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("< Payment: OK", printed);
            Assert.Contains("[printer Receipt Printer] Change due 4.57", printed);
            Assert.Contains("\"rvcDbId\": 2,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Converts 10.00 euros (at 0.80 euro to the dollar) and tenders them on the euro cash
        /// tender: 12.50 is tendered, 0.25 is given back and the check is posted paid.
        /// </summary>
        [Fact]
        public void ForeignCurrencyIsConvertedAndTendered()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "AsciiData 0 10.00\nCurrency 1\nDialogOk\n" +
                "Payment 6 Cash:Cash\n" +
                "SignOut\n");

            foreach (string command in new[] { "Currency", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request CurrencyConversion", printed);
            Assert.Contains("[printer Receipt Printer] Euro Cash 12.50", printed);
            Assert.Contains("[printer Receipt Printer]   Euro 10.00", printed);
            Assert.Contains("[printer Receipt Printer] Change due 0.25", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// Pays 5.00 euros (6.25) on the euro cash tender, then 10.00 in cash: only the euro tender is converted,
        /// the cash is tendered as 10.00 and 4.00 is given back.
        /// </summary>
        [Fact]
        public void CashAfterAForeignCurrencyPaymentIsNotConverted()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "CurrencyPrompt 1\nAsciiData 0 5.00\nDialogOk\nDialogOk\nPayment 6 Cash:Cash\n" +
                "AsciiData 0 10.00\nPayment 1 Cash:Cash\n");

            Assert.Contains("[printer Receipt Printer] Euro Cash 6.25", printed);
            Assert.Contains("[printer Receipt Printer] Cash 10.00", printed);
            Assert.Contains("[printer Receipt Printer] Change due 4.00", printed);
        }

        /// <summary>
        /// On an open check: a cooler rental ordered, a deposit applied for it with the guest's name, address and
        /// phone (each typed through the field's keyboard), and the check paid.
        /// </summary>
        private const string DepositForACoolerRental =
            "MenuItem 106\n" +
            "ApplyDeposit\n" +
            "PopupAlphaNumericKeyboard 0 @FirstName\nAsciiData 0 Ada\nDialogOk\n" +
            "PopupAlphaNumericKeyboard 0 @LastName\nAsciiData 0 Byron\nDialogOk\n" +
            "PopupAlphaNumericKeyboard 0 @Address\nAsciiData 0 1 Main Street\nDialogOk\n" +
            "PopupNumericKeyboard 0 @Phone\nAsciiData 0 05551234\nDialogOk\n" +
            "DialogOk\n" +
            "AsciiData 0 25.00\nPayment 1 Cash:Cash\n";

        /// <summary>
        /// Orders a cooler rental, applies a deposit for it with the guest's name, address and phone
        /// (each typed through the field's keyboard) and pays the check: the deposit is posted with
        /// the check, the phone as typed (its leading zero kept), and found again by its id
        /// (iteration 1, month, day, check 1), and its chit prints the guest and the 25.00 held.
        /// </summary>
        [Fact]
        public void DepositAppliedForARentalIsPostedAndFoundAgain()
        {
            DateTime today = DateTime.Now;
            long depositId = 10000000000L + today.Month * 100000000L + today.Day * 1000000L + 1;
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                DepositForACoolerRental +
                "ShowDeposit 0 " + depositId + "\nPrintDeposit\n" +
                // leave the deposit page without saving it
                "DialogCancel\nDialogCancel\n" +
                "SignOut\n");

            foreach (string command in new[] { "ApplyDeposit", "Payment", "ShowDeposit", "PrintDeposit", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked Operations.Deposit.RefundDeposit", printed);
            Assert.Contains("[printer chit] 1 ada byron 25.00 0.00", printed.ToLowerInvariant());
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 25.00,", posted);
            // the phone is kept as typed, with its leading zero
            Assert.Contains("mPhoneNumber1\\\":\\\"05551234\\\"", posted);
        }

        /// <summary>
        /// Pays the check on the card tender: the card number is asked for, the card payment
        /// stand-in authorises the amount against it and the check is posted paid.
        /// </summary>
        [Fact]
        public void CardPaymentIsAuthorisedAndClosesTheCheck()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "AsciiData 0 12.25\nPayment 2 Credit:Card\n" +
                "AsciiData 0 4111111111111111\nDialogOk\n" +
                "SignOut\n");

            Assert.Contains("< Payment: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("[payment] card ************1111 authorised 12.25 code ", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// Authorises the card for the check only (the authorisation is kept on the check as its
        /// voucher), then finalises it with the card tender: the authorised amount is settled under
        /// the same code and the check is posted paid.
        /// </summary>
        [Fact]
        public void CreditAuthorisationIsFinalisedAsThePayment()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "AsciiData 0 12.25\nPayment 2 Credit:Card CreditAuthOnly\n" +
                "AsciiData 0 4111111111111111\nDialogOk\n" +
                "CreditFinal 2\n" +
                "SignOut\n");

            foreach (string command in new[] { "Payment", "CreditFinal", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            System.Text.RegularExpressions.Match authorised = System.Text.RegularExpressions.Regex.Match(printed, @"\[payment\] card \*+1111 authorised 12\.25 code (\d+)");
            Assert.True(authorised.Success);
            Assert.Contains("[payment] card ************1111 finalised 12.25 code " + authorised.Groups[1].Value, printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// A deposit is applied to check 1 and paid; on the deposit search its id (eleven digits) is
        /// typed into the check number field: the search answers that there is no such deposit, and
        /// the check number 1 then finds the deposit.
        /// </summary>
        [Fact]
        public void DepositSearchByACheckNumberTooLongFindsNoneThenFindsTheCheck()
        {
            DateTime today = DateTime.Now;
            long depositId = 10000000000L + today.Month * 100000000L + today.Day * 1000000L + 1;
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                DepositForACoolerRental +
                "ShowDeposit\n" +
                "@DepositList.Filter.CheckNumber " + depositId + "\nOperationCommand\nDialogOk\n@DepositList.FilteredCount\n" +
                "@DepositList.Filter.CheckNumber 1\nOperationCommand\n@DepositList.FilteredCount\n" +
                "DialogCancel\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("? Request Exception", printed);
            Assert.Contains("? Request Error: ERR_PMS_NO_DEPOSIT", printed);
            Assert.Contains("= DepositList.FilteredCount: 0", printed);
            Assert.Contains("= DepositList.FilteredCount: 1", printed);
        }
    }
}
