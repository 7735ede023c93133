using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.State;

namespace Elmetor.Ops
{
    /// <summary>
    /// The base class for all OPS Command Processors.
    /// The accessors to CheckSession and DataStore are for convenience
    /// </summary>
    class CommandProcessorBase
    {
        /// <summary>
        /// Must be set before any accessor below is used, or they throw on null.
        /// </summary>
        public OpsProcessor OpsProcessor;

        internal CheckSession CS { get { return OP.CheckSession; } } //Convenience accessor
        internal DataStoreClient DS { get { return OP.DataStore; } } //Convenience accessor
        internal OpsProcessor OP { get { return OpsProcessor; } }

        /// <summary>
        /// Makes a dummy command handler initialized with an empty command.
        /// </summary>
        public CommandHandlerBase GetDummyCommandHandler()
        {
            // The handler gets a None command so it can run helper logic without a real initiating
            // command.
            CommandHandlerBase commandHandler = new CommandHandlerBase();
            InitCommandHandler(commandHandler, new OpsCommand(OpsCommandType.None));
            return commandHandler;
        }

        /// <summary>
        /// Called after the command handler is constructed to initialize the command handler properties.
        /// </summary>
        protected void InitCommandHandler(CommandHandlerBase commandHandler,
            OpsCommand    command)
        {
            commandHandler.OpsProcessor    = OP;
            commandHandler.InitiatingCommand  = command;
            commandHandler.CommandProcessor = this;
        }
    }
}
