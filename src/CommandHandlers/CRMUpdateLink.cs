using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// A SeatNum of 0 means the link applies to the whole check, not to one seat.
    /// </summary>
    internal class CRMLinkData
    {
        public short  SeatNum;                   //...ie: 1,2...0=Applies To All
        public long   CRMRecordID;               //...CRM associated record ID
        public string DisplayText;               //...CRM link display name to be used
        public string AccountNumber;             //...CRM Account Number
    }

    /// <summary>
    /// This CommandHandler updates the CRM Link on the check.
    /// </summary>
    internal class CRMUpdateLink : CommandHandlerBase
	{
		protected override bool AllowedWithNoEmployee()
		{
			return false;
		}

		protected override bool AllowedWithNoTransaction()
		{
			return false;
		}

		protected override CommandResult AllowCommand()
		{
			return CommandResult.Success;
		}

		/// <summary>
		/// Takes OpsCommand.Data as CRMLinkData, updates the check's
		/// CRM link from it and re-sorts the check detail.
		/// </summary>
		/// <returns>The result of the command execution</returns>
		protected override CommandResult RunCommand()
        {
            // Any other data type, null included, shows an untranslated error and fails without
            // touching the check.
            if (!(InitiatingCommand.Data is CRMLinkData))
            {
                OP.ShowErrorNoTranslation("Expected data to be CRMLinkData");
                return CommandResult.Failure;
            }
            CRMLinkData crmLinkData = (CRMLinkData)InitiatingCommand.Data;

            //...Build new CRM Link and Update Check Link...
            CRMLink crmLink = new CRMLink();
            crmLink.SeatNum = crmLinkData.SeatNum;
            crmLink.CRMRecordID = crmLinkData.CRMRecordID;
            crmLink.DisplayText = crmLinkData.DisplayText;
            crmLink.AccountNumber = crmLinkData.AccountNumber;

            CS.GuestCheck.UpdateCRMLink(crmLink);
            // Sorts the detail straight away instead of setting DoSortCheckDetail, so the updated
            // link is placed before the command returns.
            CS.SortedDetail.SortCheckDetail(CS.GuestCheck, CS.RvcParm, OP.DataStore, CS.BaseCurrencyDp, CS.MConsolidation, OP.OpsNumberFormatInfo);

            return CommandResult.Success;
        }
	}
}
