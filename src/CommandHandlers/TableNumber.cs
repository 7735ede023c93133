/*
 * Assigns a dining table to the current guest check. AllowCommand rejects waste mode, a failed
 * state test and a check that already has a table. RunCommand checks authorization and prompts for
 * the table into mDiningTable. It then sends add-table requests through PostTotals.AddTableToCheck
 * until the gateway grants a group or returns a code that stops the loop. On success it writes the
 * group number and the table's ID, number and localized name onto the check.
 * GetTableNumberFromUser has to run before the loop, because the request and the final update both
 * read mDiningTable.
 */
using Elmetor.EGatewayHandlerCommon;
using Elmetor.Ops.Communications;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    internal class TableNumber : CommandHandlerBase
    {
        /// <summary>
        /// Filled by GetTableNumberFromUser; RunCommand reads it after that call succeeds.
        /// </summary>
        private DbDiningTable mDiningTable;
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
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.RecoverWasteUnsuccessful);
            }

            // By C# operator precedence this is (TestCoversOrTableNumber ^ TestTableEntered) |
            // TestTransBegun. A failed state test is returned unchanged.
            CommandResult cmdResult = TestState(TestCoversOrTableNumber ^ TestTableEntered | TestTransBegun);
            if (cmdResult.IsFailed)
                return cmdResult;

            // A nonzero DiningTableID means the check is already tied to a table.
            if (CS.GuestCheck.DiningTableID != 0)
            {
                return new CommandResult(EErrorIds.CheckAlreadyBelongsToTable);
            }

            return CommandResult.Success;
        }
        protected override CommandResult RunCommand()
        {
            if (!OP.CheckEmployeeTransAuth(
                (TransactionPrivileges)61,
                EAuthorizationIds.TableNumberAuthorized))
            {
                return CommandResult.Cancelled;
            }

            CommandResult cmdResult = GetTableNumberFromUser();
            if (cmdResult.IsFailed)
            {
                return cmdResult;
            }

            CGwAddTableToCheckRsp response = new CGwAddTableToCheckRsp();
            // addGroup stays false when only one check per table is configured. Otherwise the
            // employee's MultipleGroups role privilege decides its starting value.
            var addGroup = false;

            if (!CS.RvcParm.Confirm.OnlyOneChkAtTbl)
            {
                addGroup = CS.EmplSession.RolePrivileges.MultipleGroups;
            }

            var done = false;
            // The loop repeats only after CGW_MULTIPLE_GROUP_AVAILABLE with authorization,
            // resending with addGroup true. For example, the first pass with addGroup false gets
            // MULTIPLE_GROUP_AVAILABLE; once the employee is authorized, the second pass gets
            // NO_ERROR with GroupNum 2 and sets done.
            while (!done)
            {
                // compose a request
                CGwAddTableToCheckReq cGwRequest = new CGwAddTableToCheckReq();
                cGwRequest.AllowMultipleGroups = !CS.RvcParm.Confirm.OnlyOneChkAtTbl;
                cGwRequest.DiningTableDbId = (int)mDiningTable.DiningTableID;
                cGwRequest.RvcDbId = (int)CS.RvcConfig.RevCtrID;
                cGwRequest.UseFirstAvailableGroup = CS.RvcParm.General._1stAvailGrpNum;
                cGwRequest.CanCreateMultipleGroups = addGroup;
                // The check's string GUID is converted into the gateway's identifier type for the
                // request.
                cGwRequest.Guid = EGatewayHandlerCommon.ConvertUtils.StringToCGwDruid(CS.GuestCheck.Guid);

                IAppOfflineInfo CapInfo = new AppOfflineInfo(OP);

                // make the call
                OP.SetPromptArea(EPromptsIds.EditRequestInformation);

                // The prompt is set before the call and reset to ready afterwards, whatever the
                // outcome. A failed posting result is wrapped and returned before ReturnCode is
                // read.
                var result = PostTotals.AddTableToCheck(CapInfo, OP.TransactionState.PostingInterface, cGwRequest, out response);

                OP.SetReadyPrompt();

                if (!result.IsSuccess)
                    return new CommandResult(result);

                // what did GCOM say?
                switch (response.ReturnCode)
                {
                    case CGwErrorCode.CGW_NO_ERROR:
                        // NO_ERROR with GroupNum 0 is treated as if no group were available.
                        if (response.GroupNum == 0)
                        {
                            return new CommandResult(PosCore.Common.PosCoreResult.GwErrorToResult(EGatewayHandlerCommon.CGwErrorCode.CGW_NO_GROUP_AVAILABLE));
                        }

                        done = true;
                        break;
                    case CGwErrorCode.CGW_NO_GROUP_AVAILABLE:
                        return new CommandResult(PosCore.Common.PosCoreResult.GwErrorToResult(response.ReturnCode));
                    case CGwErrorCode.CGW_MULTIPLE_GROUP_AVAILABLE:   // the site must have "only one per table" checked and there is already a check there
                        // If the employee is refused, the command is cancelled. If allowed,
                        // addGroup is set so the next request may create another group.
                        if (!OP.CheckEmployeeTransAuth((TransactionPrivileges)30,
                                                        EAuthorizationIds.OnlyOneCheckPerTableOner))
                        {
                            return CommandResult.Cancelled;
                        }
                        else
                        {
                            addGroup = true;
                        }

                        break;
                    // any other value means we should stop trying the assign operation
                    case CGwErrorCode.CGW_DIFFERENT_REVENUE_CENTERS:
                    // CGW_DIFFERENT_REVENUE_CENTERS and any code not listed above end the command
                    // with the converted gateway error.
                    default:
                        return new CommandResult(PosCore.Common.PosCoreResult.GwErrorToResult(response.ReturnCode));
                }
            }

            // update the guest check
            CS.GuestCheck.GroupNum = response.GroupNum;
            // The check is updated only after the loop ends with done set, so a failed assignment
            // leaves the check's table fields untouched. The name is taken in the current
            // language.
            CS.GuestCheck.DiningTableID = mDiningTable.DiningTableID;
            CS.GuestCheck.DiningTableNum = mDiningTable.ObjectNumber;
            CS.GuestCheck.DiningTableName = mDiningTable.Name.GetText(OP.CurrentLangId);

            return CommandResult.Success;
        }
        private CommandResult GetTableNumberFromUser()
        {
            var sequence = 0;
            // The sequence output is not used. A false result from GetTableNumber becomes
            // Cancelled, which RunCommand returns before contacting the gateway.
            if (!GetTableNumber(out sequence, out mDiningTable, ETitlesIds.TableNumberKeyTitle, EPromptsIds.EnterTableNumber))
            {
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }
    }
}
