using System.IO;
using Xunit;

namespace Ops.Tests
{
    public class FiscalTests
    {
        /// <summary>
        /// The Quebec SRM control lists the printers that carry the SRM module (the receipt printer of the sample
        /// data) for an employee with the privilege; confirmed with nothing changed, no printer setting is saved.
        /// </summary>
        [Fact]
        public void QuebecSrmControlListsSrmPrintersAndSavesNothingUnchanged()
        {
            string printed = ShellSession.Run(ShellSession.SignIn + string.Join("\n",
                "QuebecSRMControl",
                "DialogOk",
                "SignOut",
                ""));

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request QuebecSRMControl", printed);
            Assert.Contains("< QuebecSRMControl: OK", printed);
            Assert.DoesNotContain("noQuebecSRMPrinters", printed);
            string log = Path.Combine(ShellSession.Folder, "Output", "Posted.log");
            Assert.DoesNotContain("UpdatePrinterLocalOptionBits", File.Exists(log) ? File.ReadAllText(log) : string.Empty);
        }
    }
}
