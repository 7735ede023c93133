/*
 * Supplies the localized captions, grid headers, status labels and button texts that a cash
 * management dashboard binds to, and tells bound views when they change through
 * INotifyPropertyChanged. The constructor pairs each caption with a text id and the processor's
 * text source. Each getter resolves its text when it is read, using the processor's current
 * language id. Nothing is cached, so after a language switch the views show the new language once
 * Refresh is called. Five counts feed the tab titles: setting a count stores it and notifies only
 * the matching tab title, whose getter formats the count into the translated text.
 */
using Elmetor.PosCore.Text;
using System.ComponentModel;

namespace Elmetor.Ops.CashManagement.Dashboard
{
    public class CashManagementDashboardText : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by every member: the constructor reads its Text source once per caption, and
        /// every getter reads CurrentLangId again on each access, so the language can change after
        /// construction.
        /// </summary>
        private OpsProcessor _opsProcessor;
        /// <summary>
        /// Item counts shown in the tab titles; each starts at 0 until its setter runs, and is used
        /// only as the single argument when formatting its own tab title.
        /// </summary>
        private int _bankDepositCount;
        private int _pettyCashCount;
        private int _safeCount;
        private int _serverBankCount;
        private int _tillCount;
        /// <summary>
        /// These hold a text id bound to a text source, not resolved text; the string for a
        /// language is produced by GetString on each property read.
        /// </summary>
        private ITranslatableString _DashboardTitle;
        private ITranslatableString _BankDepositTabTitle;
        private ITranslatableString _PettyCashTabTitle;
        private ITranslatableString _SafeTabTitle;
        private ITranslatableString _ServerBankTabTitle;
        private ITranslatableString _TillTabTitle;
        /// <summary>
        /// Grid column headers, one per column caption the dashboard grids use.
        /// </summary>
        private ITranslatableString _Adjustments;
        private ITranslatableString _BusinessDate;
        private ITranslatableString _CountedAmount;
        private ITranslatableString _DateOpened;
        private ITranslatableString _DepositName;
        private ITranslatableString _EmployeeName;
        private ITranslatableString _ExpectedAmount;
        private ITranslatableString _FinalAmount;
        private ITranslatableString _OverShort;
        private ITranslatableString _PettyCashName;
        private ITranslatableString _SafeName;
        private ITranslatableString _ServerBankName;
        private ITranslatableString _Status;
        private ITranslatableString _TillCountsValue;
        private ITranslatableString _TillName;
        private ITranslatableString _Workstation;
        /// <summary>
        /// Status words shown in grid cells, including a fallback for an unknown state and a label
        /// for an item with nothing assigned.
        /// </summary>
        private ITranslatableString _ClosedState;
        private ITranslatableString _CountedState;
        private ITranslatableString _DepositedState;
        private ITranslatableString _NotAssigned;
        private ITranslatableString _OpenState;
        private ITranslatableString _SavedCountState;
        private ITranslatableString _UnknownState;
        /// <summary>
        /// Button captions; each pairs with a public property of the same name without the
        /// underscore, apart from the reconcile button, whose text id is named differently.
        /// </summary>
        private ITranslatableString _AddToDepositButton;
        private ITranslatableString _AdjustButton;
        private ITranslatableString _AdjustCountButton;
        private ITranslatableString _CloseButton;
        private ITranslatableString _CountButton;
        private ITranslatableString _DetailButton;
        private ITranslatableString _DepositAndCloseButton;
        private ITranslatableString _ExitButton;
        private ITranslatableString _OpenButton;
        private ITranslatableString _ReconcileButton;

        /// <summary>
        /// Raises PropertyChanged for one property name, or for all properties when the name is
        /// null; with no subscriber attached, nothing is raised.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            // The event field is null until a handler subscribes, so invoking it unchecked would
            // throw NullReferenceException when no view is bound yet.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// OP must be non-null because its Text member is read while every caption is built; it is
        /// also kept for the current language lookups that every getter makes later.
        /// </summary>
        internal CashManagementDashboardText(OpsProcessor OP)
        {
            _opsProcessor = OP;
            _DashboardTitle = new TransTextString(OpsText.EECMDashboardIds.Dashboard, _opsProcessor.Text);
            _BankDepositTabTitle = new TransTextString(OpsText.EECMDashboardTabTitlesIds.BankDepositsTitle, _opsProcessor.Text);
            _PettyCashTabTitle = new TransTextString(OpsText.EECMDashboardTabTitlesIds.PettyCashTitle, _opsProcessor.Text);
            _SafeTabTitle = new TransTextString(OpsText.EECMDashboardTabTitlesIds.SafeTitle, _opsProcessor.Text);
            _ServerBankTabTitle = new TransTextString(OpsText.EECMDashboardTabTitlesIds.ServerBankTitle, _opsProcessor.Text);
            _TillTabTitle = new TransTextString(OpsText.EECMDashboardTabTitlesIds.TillTitle, _opsProcessor.Text);
            _Adjustments = new TransTextString(OpsText.EECMDashboardGridHeadersIds.Adjustments, _opsProcessor.Text);
            // This header takes its id from the report text group instead of the dashboard header
            // group, so editing that shared report text also changes this column caption.
            _BusinessDate = new TransTextString(OpsText.EPmcReportIds.BusinessDate, _opsProcessor.Text);
            _CountedAmount = new TransTextString(OpsText.EECMDashboardGridHeadersIds.CountedAmount, _opsProcessor.Text);
            _DateOpened = new TransTextString(OpsText.EECMDashboardGridHeadersIds.DateOpened, _opsProcessor.Text);
            _DepositName = new TransTextString(OpsText.EECMDashboardGridHeadersIds.DepositName, _opsProcessor.Text);
            _EmployeeName = new TransTextString(OpsText.EECMDashboardGridHeadersIds.EmployeeName, _opsProcessor.Text);
            _ExpectedAmount = new TransTextString(OpsText.EECMDashboardGridHeadersIds.ExpectedAmount, _opsProcessor.Text);
            _FinalAmount = new TransTextString(OpsText.EECMDashboardGridHeadersIds.FinalAmount, _opsProcessor.Text);
            _OverShort = new TransTextString(OpsText.EECMDashboardGridHeadersIds.OverShort, _opsProcessor.Text);
            _PettyCashName = new TransTextString(OpsText.EECMDashboardGridHeadersIds.PettyCashName, _opsProcessor.Text);
            _SafeName = new TransTextString(OpsText.EECMDashboardGridHeadersIds.SafeName, _opsProcessor.Text);
            _ServerBankName = new TransTextString(OpsText.EECMDashboardGridHeadersIds.ServerBankName, _opsProcessor.Text);
            _Status = new TransTextString(OpsText.EECMDashboardGridHeadersIds.Status, _opsProcessor.Text);
            _TillCountsValue = new TransTextString(OpsText.EECMDashboardGridHeadersIds.TillCountsValue, _opsProcessor.Text);
            _TillName = new TransTextString(OpsText.EECMDashboardGridHeadersIds.TillName, _opsProcessor.Text);
            _Workstation = new TransTextString(OpsText.EECMDashboardGridHeadersIds.Workstation, _opsProcessor.Text);
            _ClosedState = new TransTextString(OpsText.EECMDashboardGridContentIds.ClosedState, _opsProcessor.Text);
            _CountedState = new TransTextString(OpsText.EECMDashboardGridContentIds.CountedState, _opsProcessor.Text);
            _DepositedState = new TransTextString(OpsText.EECMDashboardGridContentIds.DepositedState, _opsProcessor.Text);
            _NotAssigned = new TransTextString(OpsText.EECMDashboardGridContentIds.NotAssigned, _opsProcessor.Text);
            _OpenState = new TransTextString(OpsText.EECMDashboardGridContentIds.OpenState, _opsProcessor.Text);
            _SavedCountState = new TransTextString(OpsText.EECMDashboardGridContentIds.SavedCountState, _opsProcessor.Text);
            _UnknownState = new TransTextString(OpsText.EECMDashboardGridContentIds.UnknownState, _opsProcessor.Text);
            _AddToDepositButton = new TransTextString(OpsText.EECMDashboardButtonsIds.AddToDepositButton, _opsProcessor.Text);
            _AdjustButton = new TransTextString(OpsText.EECMDashboardButtonsIds.AdjustButton, _opsProcessor.Text);
            _AdjustCountButton = new TransTextString(OpsText.EECMDashboardButtonsIds.AdjustCountButton, _opsProcessor.Text);
            _CloseButton = new TransTextString(OpsText.EECMDashboardButtonsIds.CloseButton, _opsProcessor.Text);
            _CountButton = new TransTextString(OpsText.EECMDashboardButtonsIds.CountButton, _opsProcessor.Text);
            _DetailButton = new TransTextString(OpsText.EECMDashboardButtonsIds.DetailButton, _opsProcessor.Text);
            _DepositAndCloseButton = new TransTextString(OpsText.EECMDashboardButtonsIds.DepositAndCloseButton, _opsProcessor.Text);
            _ExitButton = new TransTextString(OpsText.EECMDashboardButtonsIds.ExitButton, _opsProcessor.Text);
            _OpenButton = new TransTextString(OpsText.EECMDashboardButtonsIds.OpenButton, _opsProcessor.Text);
            // The field is named for reconcile but points at the ReconciliationButton id, so a
            // search for one name will not find the other.
            _ReconcileButton = new TransTextString(OpsText.EECMDashboardButtonsIds.ReconciliationButton, _opsProcessor.Text);
        }

        /// <summary>
        /// Passing null as the property name means every property has changed, so bound views
        /// re-read all getters and pick up the current CurrentLangId. For example, after the
        /// processor's language changes, the captions stay in the old language until this is
        /// called.
        /// </summary>
        internal void Refresh()
        {
            OnPropertyChanged(null);
        }

        /// <summary>
        /// The setter notifies "BankDepositTabTitle", not "BankDepositCount", because only the
        /// title shows the count; a binding to this count property itself is not told of changes.
        /// Setting the same value again raises nothing. For example, going from 0 to 3 makes the
        /// view re-read the title, which then formats 3 into the translated text.
        /// </summary>
        public int BankDepositCount
        {
            get { return _bankDepositCount; }
            set
            {
                if (_bankDepositCount != value)
                {
                    _bankDepositCount = value;
                    // This literal must match the title property's name exactly; renaming that
                    // property without updating this string stops the tab title from refreshing
                    // when the count changes.
                    OnPropertyChanged("BankDepositTabTitle");
                }
            }
        }

        /// <summary>
        /// Same pattern as BankDepositCount: a change notifies only PettyCashTabTitle, and an equal
        /// value is ignored.
        /// </summary>
        public int PettyCashCount
        {
            get { return _pettyCashCount; }
            set
            {
                if (_pettyCashCount != value)
                {
                    _pettyCashCount = value;
                    OnPropertyChanged("PettyCashTabTitle");
                }
            }
        }

        /// <summary>
        /// A change notifies only SafeTabTitle; a repeated value raises nothing.
        /// </summary>
        public int SafeCount
        {
            get { return _safeCount; }
            set
            {
                if (_safeCount != value)
                {
                    _safeCount = value;
                    OnPropertyChanged("SafeTabTitle");
                }
            }
        }

        /// <summary>
        /// A change notifies only ServerBankTabTitle; a repeated value raises nothing.
        /// </summary>
        public int ServerBankCount
        {
            get { return _serverBankCount; }
            set
            {
                if (_serverBankCount != value)
                {
                    _serverBankCount = value;
                    OnPropertyChanged("ServerBankTabTitle");
                }
            }
        }

        /// <summary>
        /// A change notifies only TillTabTitle; a repeated value raises nothing.
        /// </summary>
        public int TillCount
        {
            get { return _tillCount; }
            set
            {
                if (_tillCount != value)
                {
                    _tillCount = value;
                    OnPropertyChanged("TillTabTitle");
                }
            }
        }

        public string DashboardTitle
        {
            // Resolved on every read in the processor's current language, which is why Refresh is
            // enough to re-translate it without rebuilding this object.
            get { return (_DashboardTitle != null) ? _DashboardTitle.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string BankDepositTabTitle
        {
            // The translated text is used as a composite format string with the count as argument
            // {0}. If the text has no placeholder, the count is simply not shown. If it refers to
            // an index above {0}, string.Format throws FormatException, so translations must use
            // at most {0}.
            get { return (_BankDepositTabTitle != null) ? string.Format(_BankDepositTabTitle.GetString(_opsProcessor.CurrentLangId), _bankDepositCount) : null; }
        }
        public string PettyCashTabTitle
        {
            // Formats the petty cash count into the translated text exactly as the bank deposit
            // title does; the same placeholder rule applies.
            get { return (_PettyCashTabTitle != null) ? string.Format(_PettyCashTabTitle.GetString(_opsProcessor.CurrentLangId), _pettyCashCount) : null; }
        }
        public string SafeTabTitle
        {
            // Formats the safe count into the translated text; the translation may use at most the
            // {0} placeholder.
            get { return (_SafeTabTitle != null) ? string.Format(_SafeTabTitle.GetString(_opsProcessor.CurrentLangId), _safeCount) : null; }
        }
        public string ServerBankTabTitle
        {
            // Formats the server bank count into the translated text; the translation may use at
            // most the {0} placeholder.
            get { return (_ServerBankTabTitle != null) ? string.Format(_ServerBankTabTitle.GetString(_opsProcessor.CurrentLangId), _serverBankCount) : null; }
        }
        public string TillTabTitle
        {
            // Formats the till count into the translated text; the translation may use at most the
            // {0} placeholder.
            get { return (_TillTabTitle != null) ? string.Format(_TillTabTitle.GetString(_opsProcessor.CurrentLangId), _tillCount) : null; }
        }
        public string Adjustments
        {
            // The grid header getters from here on return plain translated text with no
            // formatting, looked up again on each read.
            get { return (_Adjustments != null) ? _Adjustments.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string BusinessDate
        {
            // Shares its text with the report group, so it reads the same as the report's business
            // date caption in every language.
            get { return (_BusinessDate != null) ? _BusinessDate.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string CountedAmount
        {
            get { return (_CountedAmount != null) ? _CountedAmount.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string DateOpened
        {
            get { return (_DateOpened != null) ? _DateOpened.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string DepositName
        {
            get { return (_DepositName != null) ? _DepositName.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string EmployeeName
        {
            get { return (_EmployeeName != null) ? _EmployeeName.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string ExpectedAmount
        {
            get { return (_ExpectedAmount != null) ? _ExpectedAmount.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string FinalAmount
        {
            get { return (_FinalAmount != null) ? _FinalAmount.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string OverShort
        {
            get { return (_OverShort != null) ? _OverShort.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string PettyCashName
        {
            get { return (_PettyCashName != null) ? _PettyCashName.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string SafeName
        {
            get { return (_SafeName != null) ? _SafeName.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string ServerBankName
        {
            get { return (_ServerBankName != null) ? _ServerBankName.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string Status
        {
            get { return (_Status != null) ? _Status.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string TillCountsValue
        {
            get { return (_TillCountsValue != null) ? _TillCountsValue.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string TillName
        {
            get { return (_TillName != null) ? _TillName.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string Workstation
        {
            get { return (_Workstation != null) ? _Workstation.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        /// <summary>
        /// The state label getters below return translated status words for grid cells; which label
        /// a row shows is decided by the caller, not here.
        /// </summary>
        public string ClosedState
        {
            get { return (_ClosedState != null) ? _ClosedState.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string CountedState
        {
            get { return (_CountedState != null) ? _CountedState.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string DepositedState
        {
            get { return (_DepositedState != null) ? _DepositedState.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string NotAssigned
        {
            get { return (_NotAssigned != null) ? _NotAssigned.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string OpenState
        {
            get { return (_OpenState != null) ? _OpenState.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string SavedCountState
        {
            get { return (_SavedCountState != null) ? _SavedCountState.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string UnknownState
        {
            // Fallback wording for a state the grid cannot name; like the others it is looked up
            // in the current language each time it is read.
            get { return (_UnknownState != null) ? _UnknownState.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string AddToDepositButton
        {
            // The button caption getters below follow the same read-time lookup, so button texts
            // switch language on Refresh as well.
            get { return (_AddToDepositButton != null) ? _AddToDepositButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string AdjustButton
        {
            get { return (_AdjustButton != null) ? _AdjustButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string AdjustCountButton
        {
            get { return (_AdjustCountButton != null) ? _AdjustCountButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string CloseButton
        {
            get { return (_CloseButton != null) ? _CloseButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string CountButton
        {
            get { return (_CountButton != null) ? _CountButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string DetailButton
        {
            get { return (_DetailButton != null) ? _DetailButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string DepositAndCloseButton
        {
            get { return (_DepositAndCloseButton != null) ? _DepositAndCloseButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string ExitButton
        {
            get { return (_ExitButton != null) ? _ExitButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string OpenButton
        {
            get { return (_OpenButton != null) ? _OpenButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
        public string ReconcileButton
        {
            // Exposed under the name ReconcileButton but filled from the ReconciliationButton text
            // id set in the constructor.
            get { return (_ReconcileButton != null) ? _ReconcileButton.GetString(_opsProcessor.CurrentLangId) : null; }
        }
    }
}
