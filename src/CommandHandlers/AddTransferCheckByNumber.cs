/*
 * Finds a check to transfer by a check number the user enters, searching the workstation's current
 * revenue center. It rejects a transfer of the open check onto itself and any check that has an
 * order method, then passes the matching list to the shared selection step.
 */
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check with the check number selected.
    /// </summary>
    internal class AddTransferCheckByNumber : AddTransferCheck
    {
        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary = null;

            // A zero from the prompt means the user cancelled or entered nothing usable.
            int checkNumber = GetCheckNumber(mTitleId);
            if (checkNumber == 0)
            {
                return CommandResult.Cancelled;
            }

            // The zero argument means the lookup is by check number alone, with no table filter.
            List<CGwCheckSummary> checkList = GetCheckList(OP.CurrentWsRvcId, checkNumber, 0);

            // No matches for the number of the check already open is treated as an attempt to
            // transfer to itself.
            if ((checkList.Count == 0) && (checkNumber == CS.GuestCheck.CheckNumber))
            {
                return new CommandResult(EErrorIds.TransferToSelfNotAllowed);
            }
            else if ((checkList.Count > 0) && (checkList[0].mOrderMethodObjNum > 0))
            {
                DbOrderType orderType = DS.ReadOrderTypeByID(new DbKey.OrdTypeID(checkList[0].mOrderTypeDbId));
                if (TransactionActive)
                {
                    return new CommandResult(EErrorIds.DTOCheckError, orderType.Name.GetText(OP.CurrentLangId));
                }
                else
                {
                    return new CommandResult(EErrorIds.DTOCheckRetrieve, orderType.Name.GetText(OP.CurrentLangId));
                }
            }

            return SelectCheck(ref checkSummary, checkList);
        }
    }
};
