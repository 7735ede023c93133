using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Runs the start with the README's example: sign in, begin a check, order two items, pay
        /// in cash, sign out; the start shows no error and logs no exception, every command succeeds and the
        /// closed check is posted from workstation 1.
        /// </summary>
        [Fact]
        public void ExampleSessionClosesAndPostsACheck()
        {
            string example = Path.Combine(ShellSession.Folder, "..", "..", "..", "..", "..", "stubs", "Shell", "example.txt");
            string printed = ShellSession.Run(File.ReadAllText(example));

            foreach (string command in new[] { "SignIn", "BeginCheck", "MenuItem", "Payment", "SignOut" })
            {
                Assert.Contains("< " + command + ": OK", printed);
            }
            Assert.DoesNotContain("? Request Error", printed);
            Assert.DoesNotContain("Exception", printed);
            ShellSession.AssertAllSucceeded(printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("\"Payment\": 12.25,", posted);
            Assert.Contains("\"WorkstationID\": 1,", posted);
        }

        /// <summary>
        /// Sam Server (2222) signs in by the test swipe of an employee card (the card's number on track 2) and by a
        /// finger placed on the reader (matching the template enrolled for Sam), then rings and pays a check.
        /// </summary>
        [Fact]
        public void EmployeeSignsInByTestSwipeAndByFingerprint()
        {
            string printed = ShellSession.Run(
                "MagCardTest 0 |;E2222=?|\nSignOut\n" +
                "FingerPrintReaderCommand 0 FingerPrintData{\"fingerFeature\":{\"data\":\"U0FNMg==\"}}\n" +
                "BeginCheck\nDialogOk\nMenuItem 102\nAsciiData 0 5.00\nPayment 1 Cash:Cash\nSignOut\n");

            Assert.Contains("< MagCardTest: OK", printed);
            Assert.Contains("< FingerPrintReaderCommand: OK", printed);
            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("\"EmployeeID\": 2,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Casey Cook (4) holds only an old-format fingerprint template: signing in with it asks for the finger to be
        /// enrolled again (four scans, no further finger). After a restart Casey signs in with the new template and
        /// pays a check.
        /// </summary>
        [Fact]
        public void FingerprintEnrolledAgainIsKeptOverARestart()
        {
            const string newFinger = "FingerPrintReaderCommand 0 FingerPrintData{\"fingerFeature\":{\"data\":\"Q0FTNQ==\"}}\n";
            string enrolled = ShellSession.Run(
                "FingerPrintReaderCommand 0 FingerPrintData{\"fingerFeature\":{\"data\":\"Q0FTNA==\"}}\nDialogOk\nDialogOk\n" +
                newFinger + newFinger + newFinger + newFinger + "DialogCancel\nSignOut\n");
            string printed = ShellSession.RunOnLastOutput(
                newFinger + "BeginCheck\nDialogOk\nMenuItem 102\nAsciiData 0 5.00\nPayment 1 Cash:Cash\nSignOut\n");

            Assert.Contains("? Request Error: Reset_CFP", enrolled);
            Assert.Contains("< FingerPrintReaderCommand: OK", enrolled);
            Assert.Contains("< FingerPrintReaderCommand: OK", printed);
            Assert.Contains("< Payment: OK", printed);
            Assert.Contains("\"EmployeeID\": 4,", ShellSession.PostedChecks());
        }

        /// <summary>
        /// Sam Server, put in training by the manager, signs in to the training pages (no home page error) and the
        /// check Sam pays is posted as a training check (its status carries the training bit, 0x02).
        /// </summary>
        [Fact]
        public void TrainingEmployeeUsesTrainingPagesAndPostsTrainingChecks()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "EmployeeTraining\nDataGridChanged 0 @2 Training True\nDialogOk\nSignOut\n" +
                "AsciiData 0 2222\nSignIn\nBeginCheck\nDialogOk\nMenuItem 102\nAsciiData 0 5.00\nPayment 1 Cash:Cash\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.DoesNotContain("Unable to find valid home page", printed);
            Assert.Contains("\"Status\": \"Bg==\",", ShellSession.PostedChecks());
        }

        /// <summary>
        /// A key hands its text and its arguments ("text|arguments"): the intended payment method key (arguments only,
        /// 1: pay at desk) sets the method on a delivery order, which is posted with it (3), and the course key sets
        /// course 1 on table 2 (the table in its text, the course in its arguments), which is posted for the table.
        /// </summary>
        [Fact]
        public void KeysHandTheirTextAndArguments()
        {
            string printed = ShellSession.Run(ShellSession.SignIn +
                "DTOUpdateCustomerData 0 5550123;Ada;Lovelace;;;10115;Berlin;Main Street 1;;BE;DE\nOrderType 3\nBeginCheck\nDialogOk\n" +
                "MenuItem 101\nAsciiData 0 9.25\nIntendedPaymentMethod 0 |1\nConfirmOrder\nDiningTableCourseNum 0 2|1\nSignOut\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("\"IntendedPaymentMethod\": 3,", ShellSession.PostedChecks());
            Assert.Contains("MsgCGwUpdateDiningTableCourseNum\tCGwUpdateDiningTableCourseNumReq\t{\"mCourseNum\":1,\"mDiningTableDbId\":2,", ShellSession.PostingLog());
        }
    }
}
