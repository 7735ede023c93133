/*
 * Reads one line from a readable file into a string variable; ReadFile also passes the same text
 * to isl_split_line.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FReadLn : OpsFileCommand
    {
        public override void Execute()
        {
            SIM::variable_instance_type text = new SIM::variable_instance_type();
            int fileNumber;
            string fileLine = string.Empty;

            fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, true, false);
            EC.get_next_lstring(ref text, SIM::get_value_option_type.NO_CHECK_OPTION);
            ReadFile(fileNumber, out fileLine);

            // When nothing could be read, the variable receives an empty string.
            EC.assign_value_to_variable(text, new SIM::value_type(fileLine));
        }
    }
}
