/*
 * Returns the closed checks for this workstation's revenue center that match a filter taken from
 * the command's data. A default filter is used when the data is not a CheckFilterParameters, and
 * voided checks are included.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.TotalsPosting;
using System.Collections.Generic;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Gets the filtered closed checks for the current rvc.
    /// </summary>
    internal class GetClosedCheckList : ClosedCheckBase
    {
        #region Overrides - CommandHandlerBase

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CheckFilterParameters request = null;

            if (InitiatingCommand.Data is CheckFilterParameters)
            {
                request = InitiatingCommand.Data as CheckFilterParameters;
            }

            if (request == null)
            {
                request = new CheckFilterParameters();
            }

            List<CGwCheckTotal> checkTotals;

            CommandResult cmdResult = GetFilteredCheckTotals(request, out checkTotals);
            // The list replaces the filter in the command's data, and a failed read is still
            // reported as Success, so the outcome travels only through that data.
            InitiatingCommand.Data = checkTotals;

            if (cmdResult != CommandResult.Success)
            {
                cmdResult = CommandResult.Success;
            }

            return cmdResult;
        }
        #endregion

        #region Abstract Functions

        /// <summary>
        /// No privilege gate or clock-in check applies here, since this handler never calls
        /// PreCheck.
        /// </summary>
        protected override bool CheckPrivilege()
        {
            return true;
        }

        protected override ETitlesIds GetTitle()
        {
            return ETitlesIds.CLOSED_CHECK;
        }
        #endregion
    }
}
