/*
 * Writes one string expression and a newline to a file opened for writing; the byte count that
 * WriteFile returns is not used.
 */
using Elmetor.Ops.SIM;
using System.Text;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FWriteLn : OpsFileCommand
    {
        public override void Execute()
        {
            StringBuilder sb = new StringBuilder();
            SIM::value_type text = new SIM::value_type();

            int fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, false, true);

            EC.get_next_string(ref text, SIM::get_value_option_type.NO_CHECK_OPTION);
            sb.AppendLine(text.Str);

            WriteFile(fileNumber, sb.ToString());
        }
    }
}
