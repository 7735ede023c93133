using System.Collections.Generic;
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Operations on several receptacles chosen on the cash management dashboard. Each receptacle
    /// runs through the same deposit and close steps as a single one, without the selection list.
    /// </summary>
    internal abstract partial class BaseReceptacle
    {
        /// <summary>
        /// When set, DepositFunds and Deactivate work on this session instead of asking for one.
        /// </summary>
        protected CGwReceptacleDetail mPreselectedReceptacle;

        /// <summary>
        /// Deposits the funds of each receptacle in turn; the first failure stops the rest.
        /// </summary>
        internal CommandResult DepositMultipleReceptacleFunds(List<CGwReceptacleDetail> receptacles)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.DepositMultipleReceptacleFunds()");
            CommandResult result = CommandResult.Success;
            foreach (CGwReceptacleDetail receptacle in receptacles)
            {
                mPreselectedReceptacle = receptacle;
                try
                {
                    result = DepositFunds();
                }
                finally
                {
                    mPreselectedReceptacle = null;
                }
                if (result.IsFailed)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Deposits the funds of each receptacle and then closes it; the first failure stops the
        /// rest.
        /// </summary>
        internal CommandResult DepositFundsAndCloseReceptacle(List<CGwReceptacleDetail> receptacles)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.DepositFundsAndCloseReceptacle()");
            CommandResult result = CommandResult.Success;
            foreach (CGwReceptacleDetail receptacle in receptacles)
            {
                mPreselectedReceptacle = receptacle;
                try
                {
                    result = DepositFunds();
                    // The close checks the session's balances as the deposit left them, not as the dashboard read them.
                    if (result.IsSuccess)
                        result = ReceptacleHelper.ReadReceptacleDetailFromDatabase(mReceptacleType, OpParameters.ServerBankOfflineSupported,
                            receptacle.mGuid, 0, mOP, false, out mPreselectedReceptacle);
                    if (result.IsSuccess)
                        result = Deactivate(EActionIds.Close);
                }
                finally
                {
                    mPreselectedReceptacle = null;
                }
                if (result.IsFailed)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Shows the detail of each receptacle chosen on the dashboard in turn: its name, status,
        /// expected, counted and over/short amounts, then the transactions of its session.
        /// Closing a detail screen without a choice stops the rest.
        /// </summary>
        internal CommandResult DisplayReceptacelDetail(List<DashboardReceptacleDetail> receptacles)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.DisplayReceptacelDetail()");
            foreach (DashboardReceptacleDetail receptacle in receptacles)
            {
                IList<CGwICMTransactionDetail> transactions;
                CommandResult result = ReceptacleHelper.GetTransactionDetails(receptacle.Guid, mReceptacleType, CMTransactionType.UnKnown, mOP, out transactions);
                // A session without transactions still shows its amounts.
                if (result.IsFailed && result.Id != EErrorIds.EeiCmNoTransactions)
                    return result;

                Input.SelectionRequest detailView = new Input.SelectionRequest();
                detailView.Init(mOP.Text, OpParameters.TitleId);
                // The selection dialog reads a prompt: the receptacle's name.
                detailView.Prompt = new FixedString(receptacle.ReceptacleName);
                int lineNumber = 1;
                foreach (string line in new[] { receptacle.ReceptacleName, receptacle.EmployeeName, receptacle.Status, receptacle.Workstation,
                                                receptacle.ExpectedAmount, receptacle.CountedAmount, receptacle.OverShort })
                {
                    detailView.AddIfNotBlank(lineNumber++, new FixedString(line), mOP.TransactionState.Languages.DefaultLangID);
                }
                foreach (CGwICMTransactionDetail transaction in transactions)
                {
                    detailView.Add(lineNumber++, ReceptacleHelper.GetTransactionName(transaction, mOP));
                }
                if (!mOP.RunRequest(detailView))
                    return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }
    }
}
