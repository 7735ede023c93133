
/*
 * Switches the OCB device using the initiating command's arguments. The command needs a signed-in
 * employee but no transaction, and AllowCommand always succeeds. RunCommand passes
 * InitiatingCommand.Arguments to DeviceManager.SwitchOCBDevice and turns a CommandResultException
 * into that exception's CmdResult.
 */
namespace Elmetor.Ops.CommandHandlers
{
    internal class SwitchOCB : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }
        protected override CommandResult RunCommand()
        {
            CommandResult result = CommandResult.Success;
            // Only CommandResultException is caught, so its CmdResult becomes the command's
            // result. Any other exception type propagates out of RunCommand.
            try
            {
                // This device manager method throws an exception on faiure, which will be caught here
                OP.DeviceManager.SwitchOCBDevice(InitiatingCommand.Arguments);
            }
            catch (CommandResultException Ex)
            {
                result = Ex.CmdResult;
            }
            return result;
        }
    }
}
