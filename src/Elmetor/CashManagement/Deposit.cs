/*
 * Defines cash-management transfer kinds as BaseTransferInfo subclasses, each supplying the fixed
 * identifiers a shared cash-management command reads: prompt, action, journal text and journal
 * type, confirmation message and transaction type, plus amount validation and whether a reason is
 * required. Each constructor passes the source and target receptacle details and the
 * cash-management item to the base, and most also store the action ID they were given. No Validate
 * override shown here rejects an amount.
 */
using Elmetor.Ops;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using OpsText = Elmetor.Ops.OpsText;
using PosCoreText = Elmetor.Ops.PosCoreText;

namespace Elmetor.CashManagement
{
    /// <summary>
    ///     This is the generic information that applies to most Ops commands
    ///     CashMgmtInfo - is more specific to CM commands such as Pull, Deposit, CashIn and Out
    /// </summary>
    internal class TransferInfo : BaseTransferInfo
    {
        /// <summary>
        /// The caller supplies the action ID, so this one class serves more than one action while
        /// keeping the transfer journal and confirmation.
        /// </summary>
        internal TransferInfo(OpsProcessor OP
                            , CGwReceptacleDetail remoteSourceReceptacleDetail
                            , CGwReceptacleDetail localReceptacleDetail
                            , DbCmItem cashManagementClass
                            , OpsText.EActionIds actionId)
            : base(OP, remoteSourceReceptacleDetail, localReceptacleDetail, cashManagementClass)
        {
            // Stored so that ActionId returns the value given here.
            mActionID = actionId;
        }

        internal override OpsText.EPromptsIds PromptId
        {
            get { return OpsText.EPromptsIds.TransactWithWho; }
        }

        internal override OpsText.EActionIds ActionId
        {
            get { return mActionID; }
        }

        internal override PosCoreText.EJournalIds JournalId
        {
            get { return PosCoreText.EJournalIds.CashManagementTransfer; }
        }

        internal override JournalType JournalType
        {
            get { return JournalType.CashManagementTransfer; }
        }

        internal override OpsText.EConfirmIds ConfirmationMessageId
        {
            get { return OpsText.EConfirmIds.CONFIRM_TRANSFER; }
        }

        internal override CMTransactionType TransactionType
        {
            get { return CMTransactionType.CMTransfer; }
        }

        /// <summary>
        /// Accepts any amount, including zero or negative values.
        /// </summary>
        internal override CommandResult Validate(decimal amount)
        {
            return CommandResult.Success;
        }

        internal override bool RequiresReason
        {
            // A plain transfer always asks for a reason, unlike deposits and cash pull transfers.
            get { return true; }
        }
    }

    /// <summary>
    /// The only kind in this file with a fixed action, Deposit, so its constructor takes no action
    /// ID.
    /// </summary>
    internal class DepositInfo : BaseTransferInfo
    {
        /// <summary>
        /// Sets nothing beyond the base, so TransferType keeps whatever the base assigns.
        /// </summary>
        internal DepositInfo(OpsProcessor OP
                           , CGwReceptacleDetail sourceReceptacleDetail
                           , CGwReceptacleDetail targetReceptacleDtl
                           , DbCmItem cashManagementClass)
            : base(OP, sourceReceptacleDetail, targetReceptacleDtl, cashManagementClass)
        {
        }

        internal override OpsText.EPromptsIds PromptId
        {
            get { return OpsText.EPromptsIds.TransactWithWho; }
        }

        internal override OpsText.EActionIds ActionId
        {
            get { return OpsText.EActionIds.Deposit; }
        }

        internal override PosCoreText.EJournalIds JournalId
        {
            get { return PosCoreText.EJournalIds.CashManagementDeposit; }
        }

        internal override JournalType JournalType
        {
            get { return JournalType.CashManagementDeposit; }
        }

        internal override OpsText.EConfirmIds ConfirmationMessageId
        {
            get { return OpsText.EConfirmIds.CONFIRM_DEPOSIT; }
        }

        internal override CMTransactionType TransactionType
        {
            get { return CMTransactionType.CMDeposit; }
        }

        /// <summary>
        /// Accepts any amount, including zero or negative values.
        /// </summary>
        internal override CommandResult Validate(decimal amount)
        {
            return CommandResult.Success;
        }

        internal override bool RequiresReason
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Like TransferInfo it takes the action ID from the caller, but it journals a cash pull
    /// transfer slip and never asks for a reason.
    /// </summary>
    internal class CashPullTransferInfo : BaseTransferInfo
    {
        internal CashPullTransferInfo(OpsProcessor OP
                                    , CGwReceptacleDetail sourceReceptacleDetail
                                    , CGwReceptacleDetail targetReceptacleDtl
                                    , DbCmItem cashManagementClass
                                    , OpsText.EActionIds actionId)
            : base(OP, sourceReceptacleDetail, targetReceptacleDtl, cashManagementClass)
        {
            mActionID = actionId;
            // Marks the transfer as a pull; the plain transfer and deposit constructors leave this
            // to the base.
            TransferType = CMTransferType.Pull;
        }

        internal override OpsText.EPromptsIds PromptId
        {
            get { return OpsText.EPromptsIds.TransactWithWho; }
        }

        internal override OpsText.EActionIds ActionId
        {
            get { return mActionID; }
        }

        internal override PosCoreText.EJournalIds JournalId
        {
            get { return PosCoreText.EJournalIds.CashManagementCashPullTransferSlip; }
        }

        internal override JournalType JournalType
        {
            get { return JournalType.CashManagementCashPullTransferSlip; }
        }

        internal override OpsText.EConfirmIds ConfirmationMessageId
        {
            get { return OpsText.EConfirmIds.CONFIRM_TRANSFER; }
        }

        internal override CMTransactionType TransactionType
        {
            get { return CMTransactionType.CMCashPullTransfer; }
        }

        internal override CommandResult Validate(decimal amount)
        {
            return CommandResult.Success;
        }

        internal override bool RequiresReason
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Adjusts a starting amount; the caller passes both the action ID and the reason descriptor.
    /// </summary>
    internal class AdjustStartingAmountTransferInfo : BaseTransferInfo
    {
        internal AdjustStartingAmountTransferInfo(OpsProcessor OP
                                                , CGwReceptacleDetail sourceReceptacleDetail
                                                , CGwReceptacleDetail targetReceptacleDtl
                                                , DbCmItem cashManagementClass
                                                , OpsText.EActionIds actionId
                                                , Descriptor reason)
            : base(OP, sourceReceptacleDetail, targetReceptacleDtl, cashManagementClass)
        {
            mActionID = actionId;
            // Marks the transfer as a starting-amount adjustment.
            TransferType = CMTransferType.AdjustStartingAmount;
            // The reason arrives with the constructor call, so it is already set when
            // RequiresReason is consulted.
            Reason = reason;
        }

        internal override OpsText.EPromptsIds PromptId
        {
            get { return OpsText.EPromptsIds.TransactWithWho; }
        }

        internal override OpsText.EActionIds ActionId
        {
            get { return mActionID; }
        }

        internal override PosCoreText.EJournalIds JournalId
        {
            get { return PosCoreText.EJournalIds.StandIOUInfo; }
        }

        internal override JournalType JournalType
        {
            get { return JournalType.CashManagementAdjustStartingAmountSlip; }
        }

        internal override OpsText.EConfirmIds ConfirmationMessageId
        {
            get { return OpsText.EConfirmIds.CONFIRM_TRANSFER; }
        }

        internal override CMTransactionType TransactionType
        {
            get { return CMTransactionType.CMAdjustStartingAmount; }
        }

        internal override CommandResult Validate(decimal amount)
        {
            return CommandResult.Success;
        }

        internal override bool RequiresReason
        {
            // Read from the current transaction state on every access, so a change to the RvcParm
            // cash-management setting takes effect at once.
            get { return OP.TransactionState.RvcParm.CmParameter.RequireReasonOnAdjustStartingAmount; }
        }
    }
}
