/*
 * Lets a signed-in employee open the support page, with or without a transaction;
 * HomePage.LaunchSupportPage receives the initiating command and supplies the result.
 */
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CommandHandlers
{
    class LaunchSupportPage : CommandHandlerBase
    {

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn);
        }

        protected override CommandResult RunCommand()
        {
            return Ops.PMC.HomePage.LaunchSupportPage(OP, InitiatingCommand);            
        }
    }
}
