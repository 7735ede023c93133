using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.Void;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    /*
     * Derived from CancelOrder
     * Command Class:			    CommandClasses.CancelOrderNoPrompt
	 * Command Handler Class:       CommandHandlers.CancelOrderNoPrompt
     * Database Table:              none
     * Database Set Procedure:      none
     * Database Read Procedure:     none
	 */

    class CancelOrderNoPrompt : CancelOrder
    {
        /// <summary>
        /// Cancels without prompts or sign-out and always takes the full void path. The flags must
        /// be set before base.RunCommand reads them.
        /// </summary>
        protected override CommandResult RunCommand()
        {          
            SetNoPrompt(true);
            SetSignOut(false);
            SetUnseatGuest(true);

            return base.RunCommand();
        }
    }
}
