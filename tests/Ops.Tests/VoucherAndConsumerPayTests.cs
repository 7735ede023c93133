using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Ops.Tests
{
    public class VoucherAndConsumerPayTests
    {
        private const string SignInAndOrder =
            ShellSession.SignInAndBeginCheck +
            "MenuItem 101\nMenuItem 102\n";

        /// <summary>
        /// Authorises the card for the 12.25 check: its voucher prints on the voucher printer; the
        /// voucher is reprinted (the manager holds the restricted privilege) and the authorisation
        /// is then finalised, which closes the check.
        /// </summary>
        [Fact]
        public void CreditCardVoucherPrintsAndIsReprinted()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "AsciiData 0 12.25\nPayment 2 Credit:Card CreditAuthOnly\n" +
                "AsciiData 0 4111111111111111\nDialogOk\n" +
                "CreditVoucherReprint\n" +
                "CreditFinal 2\n" +
                "SignOut\n");

            foreach (string command in new[] { "Payment", "CreditVoucherReprint", "CreditFinal", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            string voucher = File.ReadAllText(Path.Combine(ShellSession.Folder, "Printers", "Voucher.txt"));
            Assert.Equal(2, Regex.Matches(voucher, @"Card \*{12}1111\r?\n\r?\n12\.25\r?\n\d{6}").Count);
            Assert.Contains("[payment] card ************1111 finalised 12.25 code ", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }

        /// <summary>
        /// The guest pays the 12.25 check on the consumer pay pages: check review, e-mail, the card
        /// method, a card swiped on the reader (the tender found by the card's preamble), the
        /// signature; the card is authorised for the swiped number and the check is posted paid.
        /// </summary>
        [Fact]
        public void ConsumerPayWithASwipedCardClosesTheCheck()
        {
            string printed = ShellSession.Run(SignInAndOrder +
                "ConsumerPay 1 {\"PayTypes\":[{\"IsEnabled\":true,\"PayMethod\":\"PremTender\",\"CommandText\":\"Credit:Card\"}," +
                "{\"IsEnabled\":true,\"PayMethod\":\"RoomCharge\",\"CommandText\":\"Pms:Room\"},{},{},{}]}\n" +
                "OperationCommand 0 @InitialCheck NextPage\n" +
                "OperationCommand 0 @EmailRequest NextPage ada@example.com\n" +
                "OperationCommand 0 TenderMedia1\n" +
                "MagCard 0 %B4111111111111111^GUEST/ADA^2812101?|;4111111111111111=2812101?\n" +
                "OperationCommand 0 @SignatureCapture NextPage data:image/png;base64," +
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGNgAAAAAgABSK+kcQAAAABJRU5ErkJggg==\n" +
                "SignOut\n");

            foreach (string command in new[] { "ConsumerPay", "MagCard", "OperationCommand", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("= stacked ConsumerPay.Controls.ConsumerPayUI", printed);
            Assert.Contains("[payment] card ************1111 authorised 12.25 code ", printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Due\": 0.00,", posted);
            Assert.Contains("\"Payment\": 12.25,", posted);
        }
    }
}
