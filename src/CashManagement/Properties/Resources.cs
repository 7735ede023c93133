using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CashManagement.Properties.Resources
{
    /// <summary>
    /// Titles of the cash management screens kept with the cash management resources; each is
    /// the title id (<see cref="ETitlesIds"/>) the screen is shown with.
    /// </summary>
    public enum ResourceIndex
    {
        TitleCashManagementReceptacleDetail = ETitlesIds.CASH_MANAGEMENT_RECEPTACLE_DETAIL_SCREEN,
        TitleCashManagementTipDeclare = ETitlesIds.DeclareTip
    }
}
