/*
 * Gets a table number from the user and offers the current revenue center's checks at that table
 * for selection. It refuses when the active transaction is itself a delivery or takeout check.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Transfer the current check with the selected table number and all of its associated checks.
    /// </summary>
    internal class AddTransferCheckByTable : AddTransferCheck
    {
        protected override CommandResult GetCheck(out CGwCheckSummary checkSummary)
        {
            checkSummary = null;
            // The refusal names the open check's order type in the current language.
            if (TransactionActive && CS.GuestCheck.IsDTOCheck)
            {
                DbOrderType orderType = DS.ReadOrderTypeByID(CS.GuestCheck.OrderTypeID);
                return new CommandResult(EErrorIds.DTOCheckError, orderType.Name.GetText(OP.CurrentLangId));
            }

            int table;
            if (GetTableNumber(out table, mTitleId, EPromptsIds.SelectTable) == false)
            {
                return CommandResult.Cancelled;
            }
            // Table zero is treated like a declined prompt.
            if (table == 0)
            {
                return CommandResult.Cancelled;
            }

            // A check number of zero leaves the search to the table number alone.
            return SelectCheck(ref checkSummary, GetCheckList(OP.CurrentWsRvcId, 0, table));
        }
    }
};
