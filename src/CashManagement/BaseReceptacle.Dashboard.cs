using System.Collections.Generic;
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;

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
    }
}
