/*
 * Describes the automatic transfer made on close: it overrides only the journal ID and takes every
 * other setting from BaseTransferInfo.
 */
using Elmetor.Ops;
using Elmetor.PosCore.DataStore.DbRecords;
using OpsText = Elmetor.Ops.OpsText;
using PosCoreText = Elmetor.Ops.PosCoreText;

namespace Elmetor.CashManagement
{
    internal class TransferOnCloseInfo : BaseTransferInfo
    {
        internal TransferOnCloseInfo(OpsProcessor OP
                                   , CGwReceptacleDetail remoteSourceReceptacleDetail
                                   , CGwReceptacleDetail localReceptacleDetail
                                   , DbCmItem cashManagementClass
                                   , OpsText.EActionIds actionId)
            : base(OP, remoteSourceReceptacleDetail, localReceptacleDetail, cashManagementClass)
        {
        }

        /// <summary>
        /// Shares this journal ID with TransferOnConsolidate, so both are journaled under the same
        /// transfer-on-close text.
        /// </summary>
        internal override PosCoreText.EJournalIds JournalId
        {
            get { return PosCoreText.EJournalIds.CashManagementAutoTransferOnClose; }
        }
    }
}
