/*
 * Reads one line from a file not opened write-only and passes it to isl_split_line; the text
 * itself is discarded.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FRead : OpsFileCommand
    {
        public override void Execute()
        {
            int fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, true, false);

            ReadFile(fileNumber);
        }
    }
}
