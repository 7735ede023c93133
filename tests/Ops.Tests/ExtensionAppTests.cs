using System.Text.RegularExpressions;
using Elmetor.Ops.Extensibility;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility;
using Xunit;

namespace Ops.Tests
{
    public class ExtensionAppTests
    {
        /// <summary>
        /// The extension application "Events" (src/Data: its SIM script Events.isl) is loaded at
        /// start-up; its handler of the check-begun event shows the new check's number on the
        /// customer display. A key running an application's DLL code calls the named class and
        /// method of the assembly (here the extension logger of the stand-in library).
        /// </summary>
        [Fact]
        public void ApplicationHandlesCheckBegunAndRunsFromAKey()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "MenuItem 101\n" +
                "AsciiData 0 20.00\nPayment 1 Cash:Cash\n" +
                "RunExtensibilityApp 0 type=dll;appname=Events;filename=Stubs.dll;function=ExtensibilityAppLogger;arg=Log\n" +
                "SignOut\n");

            Assert.Contains("loading SIM script [Events.isl]", printed);
            Assert.Matches(new Regex(@"> BeginCheck\r?\n(.*\r?\n)*\[display\] Check \d+\r?\n(.*\r?\n)*< BeginCheck: OK"), printed);
            Assert.Matches(new Regex(@"> RunExtensibilityApp .*\r?\n(.*\r?\n)*\[ext\] \r?\n(.*\r?\n)*< RunExtensibilityApp: OK"), printed);
            ShellSession.AssertAllSucceeded(printed);
        }

        /// <summary>
        /// An application's assembly (this one, holding MenuItemPreviewApp) loaded by a key into "Events": its
        /// menu item preview handler runs when an item is ordered, its menu item void handler when the item is voided.
        /// </summary>
        [Fact]
        public void ApplicationPreviewsAnOrderedItem()
        {
            string printed = ShellSession.Run(
                ShellSession.SignInAndBeginCheck +
                "RunExtensibilityApp 0 type=dll;appname=Events;filename=Ops.Tests.dll;function=MenuItemPreviewApp;arg=ToString\n" +
                "MenuItem 101\nVoid\n");

            Assert.Matches(new Regex(@"> MenuItem 101\r?\n(.*\r?\n)*\[ext\] preview 1\r?\n(.*\r?\n)*< MenuItem: OK"), printed);
            Assert.Matches(new Regex(@"> Void\r?\n(.*\r?\n)*\[ext\] void\r?\n(.*\r?\n)*< Void: OK"), printed);
        }

        /// <summary>
        /// The sample's prompt application (CheckPromptApp of the stand-in library), run from a key, puts a list prompt
        /// on the check ("Inside"); the line is selected and EditPromptDetails answers it with its third entry: the check
        /// prints the line as "Bar" and is posted with the answer.
        /// </summary>
        [Fact]
        public void PromptPutOnTheCheckByAnApplicationIsEdited()
        {
            string printed = ShellSession.Run(ShellSession.SignInAndBeginCheck +
                "RunExtensibilityApp 0 type=dll;appname=Events;filename=Stubs.dll;function=CheckPromptApp;arg=AddPrompt\n" +
                "DetailSelected 1\nEditPromptDetails\nAsciiData 0 2\nDialogOk\nTenderMedia 3\n");

            ShellSession.AssertAllSucceeded(printed);
            Assert.Contains("? Request Selection: Where is the guest seated?", printed);
            Assert.Matches(new Regex(@"Check 1\r?\nBar\r?\n"), printed);
            string posted = ShellSession.PostedChecks();
            Assert.Contains("DisplayName\\\":\\\"Bar", posted);
            Assert.Contains("<returnValue>Bar</returnValue>", posted);
        }
    }

    /// <summary>
    /// An extension application that logs each menu item about to be ordered (its count) and each one voided.
    /// </summary>
    public class MenuItemPreviewApp : OpsExtensibilityApplication
    {
        public MenuItemPreviewApp(IExecutionContext context) : base(context)
        {
            OpsMiPreviewEvent += (sender, args) =>
            {
                Logger.Log("preview " + args.Count);
                return EventProcessingInstruction.ContinueAsIs;
            };
            OpsMiVoidEvent += (sender, args) =>
            {
                Logger.Log("void");
                return EventProcessingInstruction.ContinueAsIs;
            };
        }
    }
}
