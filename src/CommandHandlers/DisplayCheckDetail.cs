/*
 * Opens the check detail display as a stackable request, usable with no employee and no
 * transaction. The display receives the role privileges of the authorizing employee, which falls
 * back to the session's employee when none has been set. If neither exists, the display is pushed
 * without a privilege set.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Text;

using Elmetor.Ops;
using Elmetor.Ops.Operations;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    internal class DisplayCheckDetail : CommandHandlerBase
    {
        /// <summary>
        /// Never assigned elsewhere in this handler, so it is null on the first run and afterwards
        /// keeps the session employee for later runs of the same instance.
        /// </summary>
        private DbEmployee authEmpDef;

        protected override bool AllowedWithNoEmployee()
        {
            return true;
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
            // Bypass the employee check when this function is invoked from a function key.
           if (authEmpDef == null)
           {
               authEmpDef = OP.CheckSession.EmplSession.Employee;
           }

           //Get data from Data Store and collect DbRolePrivilege records as a RolePrivilegeSet
           Operations.Check.DisplayCheckDetail displayCheckDetail = new Operations.Check.DisplayCheckDetail(OP);
           if (authEmpDef != null)
           {
               displayCheckDetail.RolePrivilegeSet =
                   OP.DataStore.ReadRolePrivilegesByEmployee(authEmpDef.EmployeeID);
           }

           OP.PushStackableRequest(displayCheckDetail);

            return CommandResult.Success;
        }
    }
}
