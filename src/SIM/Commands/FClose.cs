/*
 * Reads a one-based file number without option checking, then closes that table slot and frees it
 * for reuse.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FClose : OpsFileCommand
    {
        public override void Execute()
        {
            int fileNumber = GetFileNumber(SIM::get_value_option_type.NO_CHECK_OPTION, false, false);

            CloseFile(fileNumber);
        }
    }
}
