/*
 * Reads up to a requested number of bytes from a readable file. It stores the decoded text in a
 * string variable and the count actually read in a result variable.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FReadBfr : OpsFileCommand
    {
        public override void Execute()
        {
            SIM::variable_instance_type bufferVariable = new SIM::variable_instance_type();
            SIM::variable_instance_type actualBytesRead = new SIM::variable_instance_type();
            SIM::value_type actualBytesReadValue = new SIM::value_type();
            string buffer = string.Empty;
            int numBytesToRead = 0;

            // The file number is consumed first, so the operands after it are buffer variable,
            // byte count, result variable.
            int fileNumber = GetFileNumber(SIM::get_value_option_type.CHECK_OPTION, true, false);

            EC.get_next_lstring(ref bufferVariable, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_number(ref numBytesToRead, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_lvalue(ref actualBytesRead, SIM::get_value_option_type.NO_CHECK_OPTION);

            // If the service call fails, the count becomes 0 and the buffer an empty string; the
            // count is assigned before the buffer.
            actualBytesReadValue = new SIM::value_type(ReadFileBuffer(fileNumber, numBytesToRead, out buffer));

            EC.assign_value_to_variable(actualBytesRead, actualBytesReadValue);
            EC.assign_value_to_variable(bufferVariable, new SIM::value_type(buffer));
        }
    }
}
