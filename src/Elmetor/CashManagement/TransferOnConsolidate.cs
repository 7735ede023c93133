/*
 * Describes the transfer made on consolidation: it reuses the transfer-on-close journal ID but
 * reports its own transaction type, and takes every other setting from BaseTransferInfo.
 */
using Elmetor.Ops;
using Elmetor.PosCore.DataStore.DbRecords;
using OpsText = Elmetor.Ops.OpsText;
using PosCoreText = Elmetor.Ops.PosCoreText;

namespace Elmetor.CashManagement
{
    internal class TransferOnConsolidate : BaseTransferInfo
    {
        internal TransferOnConsolidate(OpsProcessor OP
            , CGwReceptacleDetail remoteSourceReceptacleDetail
            , CGwReceptacleDetail localReceptacleDetail
            , DbCmItem cashManagementClass
            , OpsText.EActionIds actionId)
            : base(OP, remoteSourceReceptacleDetail, localReceptacleDetail, cashManagementClass)
        {
        }

        internal override PosCoreText.EJournalIds JournalId
        {
            get { return PosCoreText.EJournalIds.CashManagementAutoTransferOnClose; }
        }

        /// <summary>
        /// This transaction type is the only shown member that tells it apart from
        /// TransferOnCloseInfo.
        /// </summary>
        internal override CMTransactionType TransactionType
        {
            get { return CMTransactionType.CMTransferOnConsolidate; }
        }
    }
}
