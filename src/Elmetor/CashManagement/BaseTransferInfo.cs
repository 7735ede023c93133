/*
 * Holds the parameters of one cash-management transfer between a source and a target receptacle.
 * The processor, both receptacle details and the cash management class are fixed at construction,
 * while amount, reference, reasons and transfer type are set afterwards through their setters.
 * Virtual properties supply the prompt, action, journal, confirmation and transaction ids of a
 * plain transfer, and a subclass can override them to describe a different operation. Receptacle
 * display names are looked up on every read rather than stored.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
namespace Elmetor.CashManagement {
    using Elmetor.Ops;
    using Elmetor.Ops.CashManagement;
    using Elmetor.Ops.OpsText;
    using Elmetor.PosCore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Text;
    internal abstract class BaseTransferInfo {
        protected Elmetor.Ops.OpsText.EActionIds mActionID;
        internal Elmetor.Ops.OpsProcessor OP { get; private set; }
        internal CGwReceptacleDetail SourceReceptacleDetail { get; private set; }
        internal CGwReceptacleDetail TargetReceptacleDetail { get; private set; }
        internal virtual Elmetor.Ops.OpsText.EPromptsIds PromptId {
            get {
                return Elmetor.Ops.OpsText.EPromptsIds.EPrmCMTransferAmount;
            }
        }
        internal virtual Elmetor.Ops.OpsText.EActionIds ActionId {
            get {
                return Elmetor.Ops.OpsText.EActionIds.eUTLTransfer;
            }
        }
        internal virtual Elmetor.Ops.PosCoreText.EJournalIds JournalId {
            get {
                return Elmetor.Ops.PosCoreText.EJournalIds.EjrnCMTransfer;
            }
        }
        internal virtual JournalType JournalType {
            get {
                return JournalType.CashManagementTransfer;
            }
        }
        internal virtual Elmetor.Ops.OpsText.EConfirmIds ConfirmationMessageId {
            get {
                return Elmetor.Ops.OpsText.EConfirmIds.EConfirmCMTransfer;
            }
        }
        internal virtual CMTransactionType TransactionType {
            get {
                return CMTransactionType.Transfer;
            }
        }
        /// <summary>
        /// Defaults to true; a subclass that overrides it to false can skip asking for a reason.
        /// </summary>
        internal virtual bool RequiresReason {
            get {
                return true;
            }
        }
        internal Descriptor Reason { get; set; }
        internal DbCmItem CashManagmentClass { get; private set; }
        internal Descriptor ReasonDescriptor { get; set; }
        internal CMTransferType TransferType { get; set; }
        internal decimal Amount { get; set; }
        internal string Reference { get; set; }
        /// <summary>
        /// Recomputed through ReceptacleHelper on every read, using the same fixed flag pair as
        /// TargetName, so it follows the stored receptacle detail and processor.
        /// </summary>
        internal Elmetor.PosCore.Text.ITranslatableString SourceName {
            get {
                return Elmetor.Ops.CashManagement.ReceptacleHelper.GetReceptacleName(SourceReceptacleDetail, OP, true, false);
            }
        }
        internal Elmetor.PosCore.Text.ITranslatableString TargetName {
            get {
                return Elmetor.Ops.CashManagement.ReceptacleHelper.GetReceptacleName(TargetReceptacleDetail, OP, true, false);
            }
        }
        internal BaseTransferInfo(
                    Elmetor.Ops.OpsProcessor OP, 
                    CGwReceptacleDetail sourceReceptacleDetail, 
                    CGwReceptacleDetail targetReceptacleDetail, 
                    DbCmItem cashManagementClass) {
            this.OP = OP;
            this.SourceReceptacleDetail = sourceReceptacleDetail;
            this.TargetReceptacleDetail = targetReceptacleDetail;
            this.CashManagmentClass = cashManagementClass;
            // ReasonDescriptor starts as an empty Descriptor so readers never see null, while
            // Reason stays null until it is assigned.
            ReasonDescriptor = new Descriptor();
        }
        /// <summary>
        /// The base accepts any amount, including zero or negative values. The amount is not stored
        /// into Amount, and subclasses override this to reject amounts.
        /// </summary>
        internal virtual CommandResult Validate(decimal amount) {
            return CommandResult.Success;
        }
        /// <summary>
        /// True only when both receptacles were supplied; the cash management class may still be
        /// null.
        /// </summary>
        internal virtual bool IsValid {
            get {
                return TargetReceptacleDetail != null && SourceReceptacleDetail != null;
            }
        }
    }
}
