/*
 * Drives the refund or forfeit of a single deposit picked from a filtered deposit list. It lets
 * the operator page through the list, choose a status, and set a refund amount and notes. The
 * constructor loads the starting deposit and registers the dialog in OperationData under
 * RefundDepositKey. HandleCommand routes the dialog buttons: paging and Cancel first offer to save
 * a changed status, and OK runs ValidateData and then Save. Save copies the chosen values into the
 * deposit record and passes that record to ReturnDepositSupport, which does the check work.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Documents;

using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Input;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Handles the refund or forfeit of a deposit
    /// </summary>
    internal class ReturnDepositDialog : BaseOperations
    {
        /// <summary>
        /// The deposit being edited; SetDepositInfo replaces it as the operator pages, and Save
        /// writes into its DepositDetail record.
        /// </summary>
        private DepositInfo m_DepositInfo;
        /// <summary>
        /// Position of the shown deposit in m_FilteredDepositList; paging moves it, and Print reads
        /// the list entry at this index.
        /// </summary>
        private int m_SelectedIndex;
        /// <summary>
        /// Starts at the list count minus one and drops by one on every Save; the Next and Prev
        /// buttons stay disabled once it reaches zero.
        /// </summary>
        private int m_DepositCount;

        /// <summary>
        /// Working refund amount; GetDepositStatus and SetRefundAmount replace it whenever the
        /// chosen status changes.
        /// </summary>
        private Amount m_RefundAmount;
        private string m_RefundNotes;

        private DateTime m_RefundDate;
        /// <summary>
        /// Set from outside; ProcessKeyBoardCommand opens the note keyboard only when this equals
        /// "RefundNotes".
        /// </summary>
        public string Sender = string.Empty;

        private VirtualDepositInfoList m_FilteredDepositList;

        /// <summary>
        /// Status that Save stores and the button properties test; it can differ from the list
        /// selection, because partial forfeit is stored as forfeit.
        /// </summary>
        private CGwDepositStatus m_RefundStatus;
        private ObservableCollection<OpsSelectionEntry> m_DepositStatusList;
        /// <summary>
        /// Integer value of the status chosen in DepositStatusList, matching the entry ids built in
        /// SetDisplayOption.
        /// </summary>
        private int m_SelectedRefundStatus;

        /// <summary>
        /// Key in OperationData under which the dialog stores itself.
        /// </summary>
        public static string RefundDepositKey = "RefundDepositData";

        #region Initialization

        /// <summary>
        /// The display options must exist before SetDepositInfo sets SelectedRefundStatus, whose
        /// setter reads the status list values.
        /// </summary>
        public ReturnDepositDialog(int selectedIndex, OpsProcessor op, DepositInfo depositInfo,
            VirtualDepositInfoList depositList)
        {
            m_SelectedIndex = selectedIndex;
            m_FilteredDepositList = depositList;
            m_DepositInfo = depositInfo;
            OpsProcessor = op;
            // Example: a list of 4 deposits starts the count at 3, so three saves are possible
            // before the paging buttons turn off.
            m_DepositCount = m_FilteredDepositList.Count - 1;
            
            SetDisplayOption();
            // With the selected index in range, this replaces the passed depositInfo with a fresh
            // one built from the list entry.
            SetDepositInfo();

            if (op.CheckTransactionIsActive)
            {
                OpsLogger.LogLightFlow(
                    () => string.Format("Showing deposits when check {0} active with {1} parent items", CS.GuestCheck.CheckNumber, CS.GuestCheck.Detail.Count));
            }
            else
            {
                OpsLogger.LogLightFlow(
                    () => "Showing deposits when no check active");
            }

            // SAVE THIS DIALOG AS OVERALL DATA!!!
            if (OperationData == null)
            {
                OperationData = new Dictionary<string, object>();
            }
            // Dictionary.Add throws if the key is already present, so OperationData can hold only
            // one dialog under this key.
            OperationData.Add(RefundDepositKey, this);
        }

        #endregion Initialization

        #region Properties

        public DepositInfo DepositInfo
        {
            get { return m_DepositInfo; }
            set
            {
                m_DepositInfo = value;
                OnPropertyChanged("DepositInfo");
            }
        }
        public override string SystemTemplate
        {
            get
            {
                // Handheld terminals get their own layout template.
                return OP.IsHandheldTerminal ? "Operations.Deposit.HHT.RefundDeposit" : "Operations.Deposit.RefundDeposit";
            }
        }
        public String RefundAmount
        {
            get
            {
                return m_RefundAmount.CurrencyString;
            }
            set
            {
                // Convert.ToDecimal parses with the current culture and throws on text that is not
                // a number.
                m_RefundAmount = new Amount(Convert.ToDecimal(value), OP.OpsContext.CurrentCurrencyDp,OP.OpsNumberFormatInfo);
                FormatRefundAmount();
                OnPropertyChanged("RefundAmount");
            }
        }
        public String RefundNotes
        {
            get { return m_RefundNotes; }
            set
            {
                m_RefundNotes = value;
                OnPropertyChanged("RefundNotes");
            }
        }
        public DateTime RefundDate
        {
            get { return m_RefundDate; }
            set
            {
                m_RefundDate = value;
                OnPropertyChanged("RefundDate");
            }
        }
        public CGwDepositStatus RefundStatus
        {
            get { return m_RefundStatus; }
            set
            {
                m_RefundStatus = value;
                OnPropertyChanged("RefundStatus");
                // Every flag derived from the status is raised again, so the bound buttons and
                // fields refresh together.
                OnPropertyChanged("IsRefunded");
                OnPropertyChanged("EnableApplyButton");
                OnPropertyChanged("EnableNextButton");
                OnPropertyChanged("EnablePrevButton");
                OnPropertyChanged("RefundNotes");
                OnPropertyChanged("RefundAmount");
            }
        }
        public int SelectedRefundStatus
        {
            get { return m_SelectedRefundStatus; }
            set
            {
                // Setting the same value again does nothing, so no amount prompt reappears when
                // the status is unchanged.
                if (m_SelectedRefundStatus != value)
                {
                    m_SelectedRefundStatus = value;
                    // GetDepositStatus runs first and SetRefundAmount then overwrites the amount
                    // for the refund, forfeit and partial forfeit choices.
                    GetDepositStatus();
                    SetRefundAmount();
                    OnPropertyChanged("SelectedRefundStatus");
                    OnPropertyChanged("IsRefunded");
                    OnPropertyChanged("EnableApplyButton");
                    OnPropertyChanged("EnableNextButton");
                    OnPropertyChanged("EnablePrevButton");
                    OnPropertyChanged("RefundNotes");
                    OnPropertyChanged("RefundAmount");
                }
            }
        }
        /// <summary>
        /// True for refund and forfeit; partial forfeit also counts, because GetDepositStatus
        /// stores it as forfeit.
        /// </summary>
        public bool IsRefunded
        {
            get
            {
                return (m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND
                        || m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT);
            }
        }
        /// <summary>
        /// Apply is allowed for open, refund and forfeit (partial forfeit included); it stays off
        /// for undefined.
        /// </summary>
        public bool EnableApplyButton
        {
            get
            {
                return (m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND
                        || m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT
                        || m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_OPEN);
            }
        }
        public bool EnableNextButton
        {
            get
            {
                // Example: with 5 entries and index 3, Next is enabled while deposits remain to
                // save; at index 4 it is off.
                return (m_SelectedIndex < m_FilteredDepositList.Count - 1 && m_DepositCount > 0);
            }
        }
        public bool EnablePrevButton
        {
            get
            {
                return (m_SelectedIndex > 0 && m_DepositCount > 0);
            }
        }
        public ObservableCollection<OpsSelectionEntry> DepositStatusList
        {
            get { return m_DepositStatusList; }
            set { m_DepositStatusList = value; }
        }
        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EEditDepositsIds.Deposits, OP.CurrentLangId);
            }
        }

        #endregion Properties

        /// <summary>
        /// Sets the amount for the chosen status: a full refund takes the whole deposit amount,
        /// while forfeit and partial forfeit prompt the operator.
        /// </summary>
        private void SetRefundAmount()
        {
            if(m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND)
            {
                m_RefundAmount = new Amount(m_DepositInfo.DepositDetail.Data.mDepositAmount, OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
                return;
            }

            if (m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT)
            {
                bool complete = false;
                AmountRequest Req = new AmountRequest();
                Req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.RefundAmount, OpsText.EEditDepositsIds.DollarSign, OpsContext.CurrentCurrencyDp);
                // The prompt repeats until the operator enters an amount no larger than the
                // deposit or cancels; a cancel keeps whatever value the request holds.
                while (!complete)
                {
                    if (OpsContext.OpsProcessor.RunRequest(Req))
                    {
                        // Example: for a 250 deposit, 300 is rejected and the value reset to 0, so
                        // the prompt comes back.
                        if (Req.Value > m_DepositInfo.DepositDetail.Data.mDepositAmount)
                        {
                            OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.InvalidAmount);
                            Req.Value = 0;
                        }
                        else complete = true;
                    }
                    else complete = true;
                }
                m_RefundAmount = new Amount(Req.Value, OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
                return;
            }
            if (m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_PARTIAL_FORFEIT)
            {
                bool complete = false;
                PercentRequest Req = new PercentRequest();
                Req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.RefundPercentage, OpsText.EEditDepositsIds.PartialForfeitStatus);
                while (!complete)
                {
                    if (OpsContext.OpsProcessor.RunRequest(Req))
                    {
                        // Percentages above 100 are rejected and the prompt repeats; a cancel
                        // leaves the request value as it is.
                        if (Req.Value > 100)
                        {
                            OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.InvalidPercentage);
                            Req.Value = 0;
                        }
                        else complete = true;
                    }
                    else complete = true;
                }
                // The percentage applies to the deposit amount; example: 40 percent of 250 gives
                // 100, which is then formatted to the currency's decimal places.
                decimal amount = (m_DepositInfo.DepositDetail.Data.mDepositAmount * Req.Value) / 100;
                m_RefundAmount = new Amount(amount, OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);

            }
        }
        /// <summary>
        /// Rebuilds the amount with the current currency decimals and number format after the
        /// RefundAmount setter parses it.
        /// </summary>
        private void FormatRefundAmount()
        {
            m_RefundAmount = new Amount(m_RefundAmount.Value, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            return;
        }

        /// <summary>
        /// Assign the previous entry information to the dialog and show the information.
        /// </summary>
        private void PreviousDeposit()
        {
            if (m_FilteredDepositList != null && m_SelectedIndex > 0)
            {
                // The index moves first, and SetDepositInfo reads it to load the entry.
                m_SelectedIndex--;
                // SetDepositInfo fails for entries already settled, so paging recurses past them;
                // if none remain before, the index returns to the deposit still shown.
                if (!SetDepositInfo())
                {
                    int skipped = m_SelectedIndex;
                    PreviousDeposit();
                    if (m_SelectedIndex == skipped)
                        m_SelectedIndex++;
                    return;
                }
            }
        }
        /// <summary>
        /// Assign the next entry information to the dialog and show the information.
        /// </summary>
        private void NextDeposit()
        {
            if (m_FilteredDepositList != null && m_SelectedIndex < m_FilteredDepositList.Count - 1)
            {
                m_SelectedIndex++;
                if (!SetDepositInfo())
                {
                    // Example: from index 1 with entries 2 and 3 already settled, recursion
                    // reaches the end of the list, and each level then steps back until the index
                    // is 1 again.
                    int skipped = m_SelectedIndex;
                    NextDeposit();
                    if (m_SelectedIndex == skipped)
                        m_SelectedIndex--;
                    return;
                }
            }
        }

        /// <summary>
        /// Sets the deposit information with the index
        /// </summary>
        private bool SetDepositInfo()
        {
            if (OP != null && m_FilteredDepositList != null &&
                m_SelectedIndex >= 0 && m_SelectedIndex < m_FilteredDepositList.Count)
            {
                DbDepositDetail tempDepDetail = m_FilteredDepositList.GetSelectedDepositDef(m_SelectedIndex);
                // Only deposits still undefined are loaded, as a new DepositInfo built from the
                // entry's deposit id.
                if (tempDepDetail != null && tempDepDetail.Data.mStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_UNDEFINED)
                {
                    DepositInfo = new DepositInfo(tempDepDetail.Data.mDepositId, OP.OpsContext, OP.DataStore, OP.CurrentLangId);
                }
                else 
                {
                    if (tempDepDetail != null && tempDepDetail.Data.mStatus != CGwDepositStatus.TGW_DEPOSIT_STATUS_UNDEFINED)
                    {
                        return false;
                    }
                }
            }

            if (m_DepositInfo != null)
            {
                // Assigning through the properties raises change notifications; the amount goes in
                // as text and is parsed back in the RefundAmount setter.
                RefundAmount = new Amount(m_DepositInfo.DepositDetail.Data.mRefundAmount, OP.OpsContext.CurrentCurrencyDp,OP.OpsNumberFormatInfo).CurrencyString;
                RefundNotes = m_DepositInfo.DepositDetail.Data.mReturnNotes;
                RefundStatus = m_DepositInfo.DepositDetail.Data.mStatus;
                // Done after RefundStatus; if the status value differs, this setter resets the
                // amount and may prompt, following GetDepositStatus and SetRefundAmount.
                SelectedRefundStatus = (int)m_DepositInfo.DepositDetail.Data.mStatus;
                RefundDate = m_DepositInfo.DepositDetail.Data.mReturnDateTimeUtc;
            }
            return true;
        }
        /// <summary>
        /// Maps the selected list value to the stored status and resets the amount; undefined also
        /// clears the notes.
        /// </summary>
        private void GetDepositStatus()
        {
            if(m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_UNDEFINED)
            {
                m_RefundStatus = CGwDepositStatus.TGW_DEPOSIT_STATUS_UNDEFINED;
                m_RefundNotes = string.Empty;
                m_RefundAmount = new Amount(0m, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            }
            else if(m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_OPEN)
            {
                m_RefundStatus = CGwDepositStatus.TGW_DEPOSIT_STATUS_OPEN;
                m_RefundAmount = new Amount(0m, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            }
            else if(m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND)
            {
                m_RefundStatus = CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND;
                // The stored refund amount is used only when the working amount is zero, so an
                // amount already entered survives the switch to refund.
                if(m_RefundAmount.Value == 0M)
                    m_RefundAmount = new Amount((m_DepositInfo.DepositDetail.Data.mRefundAmount), OP.OpsContext.CurrentCurrencyDp,OP.OpsNumberFormatInfo);
            }
            else if (m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT)
            {
                m_RefundStatus = CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT;
                m_RefundAmount = new Amount(0m, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            }
            else if (m_SelectedRefundStatus == (int)CGwDepositStatus.TGW_DEPOSIT_STATUS_PARTIAL_FORFEIT)
            {
                // Partial forfeit is stored with the forfeit status; only the amount prompt that
                // follows tells the two apart.
                m_RefundStatus = CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT;
                m_RefundAmount = new Amount(0m, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            }

        }

        #region Overrides

        /// <summary>
        /// Handles the ReturnDepositDialog Commands
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Every branch except OK ends at the final return and reports success.
            CommandResult result = CommandResult.Success;

            switch (command.Command)
            {
                case OpsCommandType.DialogPrev:
                    CheckToSave();
                    PreviousDeposit();
                    break;
                case OpsCommandType.DialogNext:
                    CheckToSave();
                    NextDeposit();
                    break;
                case OpsCommandType.DialogOk:
                    // A validation failure returns at once and leaves the dialog open so the
                    // operator can correct it.
                    result = ValidateData();
                    if (result.IsFailed)
                        return result;
                    result = Save();
                    if (result.IsSuccess)
                    {
                        ClosePage();
                        return result;
                    }
                    // If the save fails, the error is shown and the dialog still closes, with
                    // Cancelled as the result.
                    OP.ShowError(result);
                    ClosePage();
                    return CommandResult.Cancelled;
                case OpsCommandType.DialogCancel:
                    // Cancel still offers to save a changed status before closing.
                    CheckToSave();
                    ClosePage();
                    break;
                case OpsCommandType.PopupAlphaNumericKeyboard:
                    ProcessKeyBoardCommand();
                    break;
                case OpsCommandType.PrintDeposit:
                    Print();
                    break;
                case OpsCommandType.DialogWaitForInput:
                    break;
                case OpsCommandType.DialogNo:
                    break;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Opens an alphanumeric keyboard preloaded with the current notes, limited to 100
        /// characters; a null value leaves the notes unchanged.
        /// </summary>
        public void ProcessKeyBoardCommand()
        {
            AlphaRequest Req = new AlphaRequest();
            Req.ResetAfterFirstKey = false;

            if (Sender == "RefundNotes")
            {
                Req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.RefundNote, OpsText.EEditDepositsIds.NoteFilter);
                Req.InitialValue = RefundNotes;
                Req.BufferLength = 100;
                if (OpsContext.OpsProcessor.RunRequest(Req))
                {
                    if (Req.Value != null)
                        RefundNotes = Req.Value;
                }
            }
        }

        /// <summary>
        /// Checks are made in order: a status must be chosen and a deposit loaded, the refund may
        /// not exceed the deposit in absolute value, and a forfeit needs a non-zero amount.
        /// </summary>
        private CommandResult ValidateData()
        {
            // Error if refund amount is greater than the deposit amount
            if (m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_UNDEFINED||
                DepositInfo == null)
            {
                return new CommandResult(OpsText.EErrorIds.InvalidStatus);
            }
            else if (Math.Abs(m_RefundAmount.Value) > Math.Abs(DepositInfo.DepositDetail.Data.mDepositAmount))
            {
                // Example: a 250 refund against a 200 deposit fails here, and the message includes
                // the deposit amount.
                return new CommandResult(OpsText.EErrorIds.RefundTooLarge, OP.CurrencyToString(DepositInfo.DepositDetail.Data.mDepositAmount));
            }
            else if (m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT && m_RefundAmount.Value == 0m)
            {
                // A partial forfeit of 0 percent ends here as well, because it is stored as
                // forfeit with a zero amount.
                return new CommandResult(OpsText.EErrorIds.ForfeitNoAmount);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Refunds or forfeits the deposit and updates it
        /// </summary>
        /// <returns>Success or an error code.</returns>
        private CommandResult Save()
        {
            if (DepositInfo != null)
            {
                // Set the information for the refund and returned date
                DepositInfo.DepositDetail.Data.mRefundAmount = Convert.ToDecimal(m_RefundAmount.CurrencyString);
                // The refund amount above is parsed back from the formatted currency string, so it
                // keeps whatever rounding that formatting applied.
                DepositInfo.DepositDetail.Data.mReturnNotes = m_RefundNotes;
                DepositInfo.DepositDetail.Data.mStatus = m_RefundStatus;

                if (m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND ||
                    m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT||
                    m_RefundStatus == CGwDepositStatus.TGW_DEPOSIT_STATUS_OPEN)
                {
                    // The dialog keeps local time, while the record gets UTC.
                    m_RefundDate = DateTime.Now;
                    DepositInfo.DepositDetail.Data.mReturnDateTimeUtc = DateTime.UtcNow;
                }

                // refund or forfeit it and update database
                ReturnDepositSupport refund = new ReturnDepositSupport(OpsProcessor, GetDummyCommandHandler());
                // A new support object per save captures whether a check transaction is active at
                // this moment.
                CommandResult result = refund.RefundOrForfeitDeposit(DepositInfo.DepositDetail);
                // The count drops before the result is checked, so a failed attempt also reduces
                // it.
                m_DepositCount--;
                if (result.IsFailed) { return result; }
            }

            return CommandResult.Success;
        }

        private void CheckToSave()
        {
            // Prompts only when the chosen status differs from the stored one; edits to notes or
            // amount alone do not count.
            if (IsDirty() && OP.AskQuestion(OpsText.EEditDepositsIds.SaveTheDeposit))
            {
                CommandResult result = Save();
                if (result.IsFailed)
                    OP.ShowError(result);
            }
        }

        private bool IsDirty()
        {
            // Compares against the status in the loaded record, which Save overwrites, so a saved
            // deposit no longer reads as dirty.
            if (m_DepositInfo != null && m_DepositInfo.DepositDetail.Data.mStatus != m_RefundStatus)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the display options
        /// </summary>
        private void SetDisplayOption()
        {
            // Five entries whose ids are the status enum values cast to long, so
            // SelectedRefundStatus can be compared with the enum directly.
            m_DepositStatusList = new ObservableCollection<OpsSelectionEntry>();
            m_DepositStatusList.Add(new OpsSelectionEntry((long)CGwDepositStatus.TGW_DEPOSIT_STATUS_UNDEFINED, OP.GetOpsText(OpsText.EEditDepositsIds.UndefinedStatus)));
            m_DepositStatusList.Add(new OpsSelectionEntry((long)CGwDepositStatus.TGW_DEPOSIT_STATUS_OPEN, OP.GetOpsText(OpsText.EEditDepositsIds.OpenStatus)));
            m_DepositStatusList.Add(new OpsSelectionEntry((long)CGwDepositStatus.TGW_DEPOSIT_STATUS_REFUND, OP.GetOpsText(OpsText.EEditDepositsIds.FullRefundStatus)));
            m_DepositStatusList.Add(new OpsSelectionEntry((long)CGwDepositStatus.TGW_DEPOSIT_STATUS_FORFEIT, OP.GetOpsText(OpsText.EEditDepositsIds.FullForfeitStatus)));
            m_DepositStatusList.Add(new OpsSelectionEntry((long)CGwDepositStatus.TGW_DEPOSIT_STATUS_PARTIAL_FORFEIT, OP.GetOpsText(OpsText.EEditDepositsIds.PartialForfeitStatus)));
        }

        /// <summary>
        /// Prints the current Deposit Record
        /// </summary>
        private void Print()
        {
            var depositsDbInfo = new List<DbDepositDetail>();

            // Prints the list entry at the index of the shown deposit.
            if (m_SelectedIndex >= 0 && m_FilteredDepositList != null)
            {
                // Prints the list entry at the current index, not the edited DepositInfo, so
                // values not yet saved do not appear.
                var depDef = m_FilteredDepositList.GetSelectedDepositDef(m_SelectedIndex);
                if (depDef != null)
                {
                    depositsDbInfo.Add(depDef);
                }
            }
            if (depositsDbInfo.Count > 0)
            {
                DepositsPrinting.Print(OP.CheckSession, depositsDbInfo);
            }
        }
        #endregion Overrides
    }
}
