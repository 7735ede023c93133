/*
 * Defines selectors that narrow a set of cash-management receptacles down to the ones an operator
 * may pick. Each concrete selector fixes a receptacle type in its constructor and supplies three
 * message ids: one for when nothing matches, one for choosing among several, and one for
 * confirming a single match. Filter decides for each receptacle detail whether it stays a
 * candidate. The base class only stores the processor, type, state and title. Subclasses narrow
 * Filter by safe balance, by till lock state, or by matching one receptacle id.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
namespace Elmetor.CashManagement {
    using Elmetor.Ops;
    using Elmetor.Ops.CashManagement;
    using Elmetor.Ops.OpsText;
    using Elmetor.PosCore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.Text;
    internal abstract class BaseReceptacleSelector {
        internal abstract Elmetor.Ops.OpsText.EErrorIds NoneAvailable { get; }
        internal abstract Elmetor.Ops.OpsText.EPromptsIds MultiSelectPromptID { get; }
        internal abstract Elmetor.Ops.OpsText.EConfirmIds SingleSelectionDialogID { get; }
        /// <summary>
        /// Returns whether the given receptacle remains a candidate. The plain type selectors
        /// accept every receptacle, and the derived selectors below narrow the choice.
        /// </summary>
        internal abstract bool Filter(CGwReceptacleDetail receptacleDetail);
        /// <summary>
        /// Virtual, but its value is set only by the base constructor from operationTitleID.
        /// </summary>
        internal virtual Elmetor.Ops.OpsText.ETitlesIds TitleID { get; private set; }
        internal CMReceptacleState ReceptacleState { get; private set; }
        internal CMReceptacleType ReceptacleType { get; private set; }
        internal Elmetor.Ops.OpsProcessor OP { get; private set; }
        internal BaseReceptacleSelector(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleType receptacleType, 
                    CMReceptacleState state, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) {
            ReceptacleState = state;
            ReceptacleType = receptacleType;
            this.OP = OP;
            TitleID = operationTitleID;
        }
    }
    internal class BankDepositSelector : BaseReceptacleSelector {
        internal BankDepositSelector(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleState state, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, CMReceptacleType.BankDeposit, state, operationTitleID) {
        }
        internal override Elmetor.Ops.OpsText.EErrorIds NoneAvailable {
            get {
                return Elmetor.Ops.OpsText.EErrorIds.ERrMsgNoAvailBankDeposits;
            }
        }
        internal override Elmetor.Ops.OpsText.EPromptsIds MultiSelectPromptID {
            get {
                return Elmetor.Ops.OpsText.EPromptsIds.ERptSelectBankDeposit;
            }
        }
        internal override Elmetor.Ops.OpsText.EConfirmIds SingleSelectionDialogID {
            get {
                return Elmetor.Ops.OpsText.EConfirmIds.EConfirmCMBankDepositSelection;
            }
        }
        /// <summary>
        /// Accepts every bank deposit receptacle; SelectBankDepositById narrows this to a single
        /// id.
        /// </summary>
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            return true;
        }
    }
    /// <summary>
    /// Uses the BankDeposit receptacle type, like BankDepositSelector, but reports its own
    /// deposit-receptacle error, prompt and confirmation ids.
    /// </summary>
    internal class DepositableReceptacleSelector : BaseReceptacleSelector {
        internal DepositableReceptacleSelector(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleState state, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, CMReceptacleType.BankDeposit, state, operationTitleID) {
        }
        internal override Elmetor.Ops.OpsText.EErrorIds NoneAvailable {
            get {
                return Elmetor.Ops.OpsText.EErrorIds.ERrMsgNoAvailDepositReceptacles;
            }
        }
        internal override Elmetor.Ops.OpsText.EConfirmIds SingleSelectionDialogID {
            get {
                return Elmetor.Ops.OpsText.EConfirmIds.EConfirmCMDepositReceptacleSelection;
            }
        }
        internal override Elmetor.Ops.OpsText.EPromptsIds MultiSelectPromptID {
            get {
                return Elmetor.Ops.OpsText.EPromptsIds.ERptSelectDepositReceptacle;
            }
        }
        /// <summary>
        /// Accepts every receptacle of the BankDeposit type.
        /// </summary>
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            return true;
        }
    }
    internal class SafeSelector : BaseReceptacleSelector {
        internal SafeSelector(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleState state, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, CMReceptacleType.Safe, state, operationTitleID) {
        }
        internal override Elmetor.Ops.OpsText.EErrorIds NoneAvailable {
            get {
                return Elmetor.Ops.OpsText.EErrorIds.ERrMsgNoAvailSafes;
            }
        }
        internal override Elmetor.Ops.OpsText.EPromptsIds MultiSelectPromptID {
            get {
                return Elmetor.Ops.OpsText.EPromptsIds.ERptSelectSafe;
            }
        }
        internal override Elmetor.Ops.OpsText.EConfirmIds SingleSelectionDialogID {
            get {
                return Elmetor.Ops.OpsText.EConfirmIds.EConfirmCMSafeSelection;
            }
        }
        /// <summary>
        /// Accepts every safe; SelectSafeWithSufficentFunds and SelectSafeById override this to
        /// narrow the choice.
        /// </summary>
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            return true;
        }
    }
    internal class TillSelector : BaseReceptacleSelector {
        internal TillSelector(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleState state, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, CMReceptacleType.Till, state, operationTitleID) {
        }
        internal override Elmetor.Ops.OpsText.EErrorIds NoneAvailable {
            get {
                return Elmetor.Ops.OpsText.EErrorIds.ERrMsgNoAvailTills;
            }
        }
        internal override Elmetor.Ops.OpsText.EPromptsIds MultiSelectPromptID {
            get {
                return Elmetor.Ops.OpsText.EPromptsIds.ERptSelectTill;
            }
        }
        internal override Elmetor.Ops.OpsText.EConfirmIds SingleSelectionDialogID {
            get {
                return Elmetor.Ops.OpsText.EConfirmIds.EConfirmCMTillSelection;
            }
        }
        /// <summary>
        /// Accepts every till; SelectUnassignedTill overrides this to drop locked tills.
        /// </summary>
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            return true;
        }
    }
    /// <summary>
    /// Keeps the Safe type and the safe prompt and confirmation ids from SafeSelector, replacing
    /// only the none-available error and the filter.
    /// </summary>
    internal class SelectSafeWithSufficentFunds : SafeSelector {
        internal decimal MinimumAmount { get; private set; }
        internal DbCmItem CmClass { get; private set; }
        internal override Elmetor.Ops.OpsText.EErrorIds NoneAvailable {
            get {
                return Elmetor.Ops.OpsText.EErrorIds.EErrCMNoSafewithSufficentFunds;
            }
        }
        internal SelectSafeWithSufficentFunds(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleState state, 
                    DbCmItem cmClass, 
                    decimal minimumAmount, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, state, operationTitleID) {
            MinimumAmount = minimumAmount;
            CmClass = cmClass;
        }
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            // The balance starts at zero and is filled by whichever helper call runs below.
            decimal balance = 0.0M;
            // With no cash management class, the safe's overall cash balance is tested. With a
            // class, only the balance for that class's CmItemID is tested.
            if (CmClass == null) {
                // A failed balance lookup excludes the safe instead of treating its balance as
                // zero.
                if (Elmetor.Ops.CashManagement.ReceptacleHelper.GetReceptacleCashBalance(OP, CMReceptacleType.Safe, false, receptacleDetail, out balance).IsFailed) {
                    return false;
                }
            } else if (Elmetor.Ops.CashManagement.ReceptacleHelper.GetReceptacleBalance(CMReceptacleType.Safe, false, receptacleDetail.mGuid, CmClass.CmItemID, this.OP, ref balance).IsFailed) {
                return false;
            }
            // The comparison is inclusive: with MinimumAmount 100.00, a safe holding exactly
            // 100.00 passes and one holding 99.99 does not.
            return balance >= MinimumAmount;
        }
    }
    /// <summary>
    /// A till selector that offers only tills the assignment lookup reports as unlocked.
    /// </summary>
    internal class SelectUnassignedTill : TillSelector {
        internal SelectUnassignedTill(
                    Elmetor.Ops.OpsProcessor OP, 
                    CMReceptacleState state, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, state, operationTitleID) {
        }
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            bool isLocked;
            long workStationID;
            // A till is dropped when the assignment lookup fails or reports it locked. The
            // workstation id that comes back is not consulted, so an unlocked till passes whether
            // or not it has a workstation.
            if (Elmetor.Ops.CashManagement.ReceptacleHelper.GetReceptacleAssignedWorkstationDetails(receptacleDetail.mGuid, OP, out isLocked, out workStationID).IsFailed || isLocked) {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Matches one safe by its receptacle id; the state is passed as Unknown because matching
    /// relies only on the id.
    /// </summary>
    internal class SelectSafeById : SafeSelector {
        private DbCmReceptacle dbReceptacle;
        internal SelectSafeById(
                    Elmetor.Ops.OpsProcessor OP, 
                    DbCmReceptacle receptacle, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, CMReceptacleState.Unknown, operationTitleID) {
            this.dbReceptacle = receptacle;
        }
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            // With no receptacle to match, every candidate is rejected, so nothing is offered.
            if (this.dbReceptacle == null) {
                return false;
            }
            // A candidate passes only when its mReceptacleID equals the stored receptacle's
            // CmReceptacleID value.
            return (receptacleDetail.mReceptacleID == this.dbReceptacle.CmReceptacleID.Value);
        }
    }
    /// <summary>
    /// Matches one bank deposit receptacle by its receptacle id; the state is passed as Unknown.
    /// </summary>
    internal class SelectBankDepositById : BankDepositSelector {
        private DbCmReceptacle dbReceptacle;
        internal SelectBankDepositById(
                    Elmetor.Ops.OpsProcessor OP, 
                    DbCmReceptacle receptacle, 
                    Elmetor.Ops.OpsText.ETitlesIds operationTitleID) : 
                base(OP, CMReceptacleState.Unknown, operationTitleID) {
            this.dbReceptacle = receptacle;
        }
        internal override bool Filter(CGwReceptacleDetail receptacleDetail) {
            // Requires a non-null receptacle whose CmReceptacleID has a value; only the candidate
            // with that mReceptacleID passes.
            return (receptacleDetail.mReceptacleID == this.dbReceptacle.CmReceptacleID.Value);
        }
    }
}
