/*
 * Releases a lock on an open file; UnLockFile sends a request only when the file is not local.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FUnLock : OpsFileCommand
    {
        public override void Execute()
        {
            int fileNumber = GetFileNumber(SIM::get_value_option_type.NO_CHECK_OPTION, false, false);

            UnLockFile(fileNumber);
        }
    }
}
