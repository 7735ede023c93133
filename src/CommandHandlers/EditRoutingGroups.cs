/*
 * Opens the routing-group editing page for a signed-in employee, with or without a transaction.
 * Start is public and static so other code can open the page with only an OpsProcessor; RunCommand
 * reports Success even when Start returns early on a refused privilege.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Operations.EditRoutingGroups;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    class EditRoutingGroups : CommandHandlerBase
    {
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn);
        }

        protected override CommandResult RunCommand()
        {            
            Start(OP);
            return CommandResult.Success;
        }

        public static void Start(OpsProcessor OP)
        {
            // Only the EditRoutingGroup PMC privilege is requested; on refusal no page is opened.
            if (!OP.CheckEmployeePmcPriv(new[] { PmcPrivileges.EditRoutingGroup }, OpsText.EAuthorizationIds.PMC_EDIT_KDS_SEND_LOC))
            {
                return;
            }

            Operations.EditRoutingGroups.EditRoutingGroups home = new Operations.EditRoutingGroups.EditRoutingGroups();
            BaseOperations.OpenNewPage(OP, home);            
        }
    }
}
