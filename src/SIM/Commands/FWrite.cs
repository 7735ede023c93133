/*
 * Builds one line with format_line using the file I/O separator and writes it, with a newline, to
 * a writable file.
 */
using Elmetor.Ops.SIM;
using System.Text;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FWrite : OpsFileCommand
    {
        public override void Execute()
        {
            int fileNumber;
            StringBuilder sb = new StringBuilder();

            fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, false, true);

            // AppendLine adds the platform newline, so each statement writes one complete line.
            sb.AppendLine(EC.format_line(int.MaxValue, Global.FileIoSeparator, true, false));

            WriteFile(fileNumber, sb.ToString());
        }
    }
}
