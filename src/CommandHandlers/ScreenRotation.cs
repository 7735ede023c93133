/*
 * Toggles the screen's auto-rotation setting through RegistryUtils, at any time, with or without
 * an employee or transaction. The command succeeds when the toggle returns true and fails
 * otherwise. The result is logged.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Windows.Forms;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Printing;
using System.Security.Cryptography;
using SimphonyUtilities.Common;
using Elmetor.Ops.Reports;

namespace Elmetor.Ops.CommandHandlers
{
    class ScreenRotation : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }
        protected override CommandResult AllowCommand()
        {
           return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // The log is started before the toggle and ended with its result.
            CLogger AutoRotationLockUnlocklog = new CLogger("AutoRotationLockUnlock");
            CommandResult result = ScreenRotationLock();
            AutoRotationLockUnlocklog.End(result);
            return result;
        }
        protected CommandResult ScreenRotationLock()
        {
            CommandResult result = CommandResult.Success;
            // Only the toggle's boolean decides the result; false becomes CommandResult.Failure
            // with no specific error id.
            bool autoRotationState = RegistryUtils.toggleScreenRotation();
            if (autoRotationState)
            {
                return result;
            }
            else
            {
                return result = CommandResult.Failure;
            }
        }

    }
}   
