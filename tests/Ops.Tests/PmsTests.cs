using Xunit;

namespace Ops.Tests
{
    public class PmsTests
    {
        /// <summary>
        /// On an open check the hotel system (PMS link 1) is asked about reference 101: the guest the hotel holds for
        /// it is shown.
        /// </summary>
        [Fact]
        public void PmsInquireShowsTheGuestTheHotelHolds()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck + string.Join("\n",
                "PmsInquire 1", "AsciiData 0 101", "DialogOk", "DialogOk", ""));

            Assert.Contains("? Request AlphaEntry: idTitlePMS, EnterInformation enterReferenceNumber", printed);
            Assert.Contains("101              Anna Smith", printed);
            Assert.Contains("< PmsInquire: OK", printed);
        }
    }
}
