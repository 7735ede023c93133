/*
 * Moves an open file to a position taken from the statement, either directly for a local file or
 * through the file service.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FSeek : OpsFileCommand
    {
        public override void Execute()
        {
            int position = 0;

            int fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, false, false);
            EC.get_next_number(ref position, SIM::get_value_option_type.NO_CHECK_OPTION);

            SeekFile(fileNumber, position);
        }
    }
}
