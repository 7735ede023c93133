/*
 * Assigns a till to a cash drawer, signing an employee in first when nobody is signed in.
 * AllowCommand rejects, in order, HTML displays, a failed shared check, stations with zero
 * drawers, undocked tablets and stations where CashDrawers reports no drawer free for a till.
 * RunCommand signs in if needed, rechecks the privilege and reads an optional drawer number from
 * the command arguments. It then calls AssignTillToCashDrawer, and on any later failure signs out
 * an employee that it signed in itself.
 */
using System.Text;
using Elmetor.Ops.Hardware;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops.CommandHandlers
{
    internal class AssignTillToCashDrawer : CashManagementBaseHandler
    {
        protected override TransactionPrivileges TransPrivilege
        {
            get { return TransactionPrivileges.Cm_AssignTillToCashDrawer; }
        }

        protected override EAuthorizationIds AuthorizationId
        {
            get { return EAuthorizationIds.AssignTillToCashDrawer; }
        }

        /// <summary>
        /// Returning true lets the command start with no employee, which is why RunCommand may sign
        /// one in.
        /// </summary>
        protected override bool AllowedWithNoEmployee()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            if (OP.OpsContext.GetDisplayType() == DisplayType.HTML)
            {
                return new CommandResult(EErrorIds.ActionNotAllowed_CO2);
            }

            CommandResult result = AllowCashManagementOperation(true);
            if (result.IsFailed)
            {
                return result;
            }

            if (CS.UwsDef.CashDrawers == 0)
            {
                return new CommandResult(EErrorIds.CashDrawersNotConfigured);
            }

            if (OP.MStation.IsUndockedTablet)
            {
                return new CommandResult(EErrorIds.UndockedTabletActionNotAllowed);
            }

            if (!CashDrawers.DrawerAvailableForTill(OP))
            {
                return new CommandResult(EErrorIds.UnitTillAlreadyAssigned);
            }

            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CommandResult result = CommandResult.Success;
            // Recorded before any sign-in so that only a session opened by this command is closed
            // on failure.
            bool wasSignedIn = CS.EmplSession.EmployeeSignedIn;
            if (!wasSignedIn)
            {
                // If the sign-in itself fails, the command returns at once and there is nothing to
                // sign out.
                result = DoSignIn(string.Empty);
                if (result.IsFailed)
                {
                    return result;
                }

                // The privilege check runs only after sign-in, when there is an employee to check,
                // and a denial becomes Cancelled.
                if (!OP.CheckEmployeeTransAuth(TransPrivilege, AuthorizationId))
                {
                    result = CommandResult.Cancelled;
                }
            }

            if (result.IsSuccess)
            {
                CMLogger.LightLog(() => "Assign Till To Cash Drawer");
                int argument = 0;
                // For example, Arguments "2" gives drawer 2, null or empty text keeps 0, and
                // non-empty text that CF.TryParse rejects also ends as 0.
                if (((this.InitiatingCommand.Arguments != null) && !string.IsNullOrEmpty(this.InitiatingCommand.Arguments)) && (!CF.TryParse(this.InitiatingCommand.Arguments, out argument)))
                {
                    argument = 0;
                }

                TillReceptacle myReceptacle = new TillReceptacle(OP, ETitlesIds.CMCountSheet);
                result = myReceptacle.AssignTillToCashDrawer(argument);

                if (result.IsFailed)
                {
                    CMLogger.LightLog(() => string.Format("Assign Till To Cash Drawer failed: {0}",
                        result.Format().GetString(OP.TransactionState.Languages.DefaultLangID)));
                }
            }

            // Both an authorization denial and a failed assignment reach this point; an employee
            // who was already signed in stays signed in.
            if (result.IsFailed)
            {
                if (!wasSignedIn)
                {
                    DoSignOut();
                }
            }

            return result;
        }
    }
}
