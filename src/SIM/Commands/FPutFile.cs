/*
 * Implements a put-file statement. It reads the local name, then the remote name, then a result
 * variable. It rejects either name if longer than 128 characters and stores PutFile's integer
 * status.
 */
using Elmetor.Ops.SIM;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.SIM.Commands
{
    using SIM = Elmetor.PosCore.Extensibility.SIM;

    internal class FPutFile : OpsFileCommand
    {
        public override void Execute()
        {
            SIM::value_type localFileName = new SIM::value_type();
            SIM::value_type remoteFileName = new SIM::value_type();
            SIM::variable_instance_type result = new SIM::variable_instance_type();

            // The local name comes first here, which is the reverse of the get-file statement's
            // order.
            EC.get_next_string(ref localFileName, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_string(ref remoteFileName, SIM::get_value_option_type.CHECK_OPTION);
            EC.get_next_lvalue(ref result, SIM::get_value_option_type.NO_CHECK_OPTION);

			//+ Bug - 200775
			if(localFileName.Str.Length > 128)
			{
				throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_FILE_NAME_TOO_LONG, EC);
			}

			if(remoteFileName.Str.Length > 128)
			{
				throw new SIM::SimLineException(SIM::SimLineExceptionType.SIM_FILE_NAME_TOO_LONG, EC);
			}
			//+ End of Bug - 200775
            int fileTransferResult = PutFile(localFileName.Str, remoteFileName.Str);
            // Zero means the upload succeeded; otherwise this is the error code PutFile chose,
            // such as -1 when no response body arrived.
            EC.assign_value_to_variable(result, new SIM::value_type(fileTransferResult));
        }
    }
}
