/*
 * Writes a string, cut to a requested character count, to a writable file. It stores the count
 * that WriteFile reports in a result variable.
 */
using Elmetor.Ops.SIM;
using System.Text;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FWriteBfr : OpsFileCommand
    {
        public override void Execute()
        {
            SIM::value_type data = new SIM::value_type();
            SIM::variable_instance_type actualBytesWritten = new SIM::variable_instance_type();
            SIM::value_type actualBytesWrittenValue;

            int fileNumber;
            int bytesToWrite = 0;
            StringBuilder sb = new StringBuilder();

            fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, false, true);

            EC.get_next_string(ref data, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_number(ref bytesToWrite, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_lvalue(ref actualBytesWritten, SIM::get_value_option_type.NO_CHECK_OPTION);

            // The cut counts characters: "abcdef" with 4 writes "abcd" plus a newline. A count
            // larger than the text writes the whole text.
            if (data.Str.Length >= bytesToWrite)
            {
                sb.AppendLine(data.Str.Substring(0, bytesToWrite));
            }
            else
            {
                sb.AppendLine(data.Str);
            }

            // WriteFile encodes before writing, so the reported count includes the appended
            // newline and, for Unicode files, two bytes per character.
            actualBytesWrittenValue = new SIM::value_type(WriteFile(fileNumber, sb.ToString()));

            EC.assign_value_to_variable(actualBytesWritten, actualBytesWrittenValue);
        }
    }
}
