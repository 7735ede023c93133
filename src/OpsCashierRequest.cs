/*
 * Lists cashiers, lets the operator pick one by grid row and, on OK, moves that cashier to the
 * next shift number in its revenue center. Commands arrive through
 * ICommandProcessor.ProcessCommand and are dispatched in OnProcessCommand. Keyboard commands go to
 * the current keyboard buffer, OK and Cancel run OkToClose or OkToCancel and then OnOk or
 * OnCancel, and row selection matches the cashier id text. Remaining commands go to common
 * handling or are forwarded to the main processor. OnOk returns false, so OK posts the update and
 * leaves the dialog open; the virtual members let subclasses replace text, OK and Cancel handling,
 * and dispatch.
 */
using System.Data;

using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// Cashier Request
    /// </summary>
    public class OpsCashierRequest : OpsCustomRequest, ICommandProcessor
    {
        #region Protected Data
        /// <summary>
        /// Starts as an empty list in the constructor and can be replaced through CashierList.
        /// </summary>
        protected CashierInfoList _CashierList;
        protected TranslatedText _TranslatedText;
        protected ITranslatableString _CashierNumberHeader;
        protected ITranslatableString _CashierNameHeader;
        protected ITranslatableString _RevCtrHeader;
        protected ITranslatableString _ShiftHeader;
        protected ITranslatableString _Done;
        protected ITranslatableString _Edit;
        protected ITranslatableString _Clear;
        protected ITranslatableString _Filter;
        protected ITranslatableString _TotalCashiersLabel;
        protected ITranslatableString _DisplayedLabel;
        #endregion

        #region Public Data
        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;
        #endregion

        #region Constructor
        /// <summary>
        /// OpsCashierRequest
        /// </summary>
        public OpsCashierRequest(TranslatedText tt)
            : base("SelectCashier", default(Glyph), null, null, null)
        {
            RequestType = OpsRequestType.Cashier;
            TemplateName = "Request.Cashier";
            _CashierList = new CashierInfoList();
            _TranslatedText = tt;
            InitTranslatableContent();
        }
        #endregion

        #region Properties
        public CashierInfo SelectedCashier { get; set; }
        public CashierInfoList CashierList
        {
            get 
            {  
                return _CashierList;
            }
            set
            {
                // The notification is raised even when the same instance is assigned again, so
                // re-assigning the list forces bound views to refresh.
                if (_CashierList != value)
                {
                    _CashierList = value;
                }
                OnPropertyChanged("CashierList");
            }
        }
        public bool ShowNextButton { get; set; }
        public bool ShowPrevButton { get; set; }
        public string CashierNumberHeader
        {
            get { return _CashierNumberHeader.GetString(LanguageId); }
        }
        public string CashierNameHeader
        {
            get { return _CashierNameHeader.GetString(LanguageId); }
        }
        public string RevCtrHeader
        {
            get { return _RevCtrHeader.GetString(LanguageId); }
        }
        public string ShiftHeader
        {
            get { return _ShiftHeader.GetString(LanguageId); }
        }
        public string Done
        {
            get { return _Done.GetString(LanguageId); }
        }
        public string Edit
        {
            get { return _Edit.GetString(LanguageId); }
        }
        public string Clear
        {
            get { return _Clear.GetString(LanguageId); }
        }
        public string Filter
        {
            get { return _Filter.GetString(LanguageId); }
        }
        public string TotalCashiersLabel
        {
            get { return _TotalCashiersLabel.GetString(LanguageId); }
        }
        public string DisplayedLabel
        {
            get { return _DisplayedLabel.GetString(LanguageId); }
        }
        
        /// <summary>
        /// Name of the focused control; the value "CashierName" makes typed characters rebuild the
        /// buffer from the list filter in OnProcessCommand.
        /// </summary>
        public string SelectedControls { get; set; }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The number and revenue-center headers and the displayed label reuse employee-selection
        /// text ids; a subclass override replaces all of these assignments.
        /// </summary>
        protected virtual void InitTranslatableContent()
        {
            TranslatableTitle = new TransTextString(OpsText.ESelectCashierIds.SELECT_CASHIER, _TranslatedText);
            _CashierNumberHeader = new TransTextString(OpsText.ESelectEmployeeIds.COL_EMPLOYEENO, _TranslatedText);
            _CashierNameHeader = new TransTextString(OpsText.ESelectCashierIds.COL_CASHIERNAME, _TranslatedText);
            _RevCtrHeader = new TransTextString(OpsText.ESelectEmployeeIds.COL_REVCENTER, _TranslatedText);
            _ShiftHeader = new TransTextString(OpsText.ESelectCashierIds.COL_SHIFT, _TranslatedText);
            _Done = new TransTextString(OpsText.EPMCTEXTIds.DONE, _TranslatedText);
            _Edit = new TransTextString(OpsText.ESelectCashierIds.EDIT, _TranslatedText);
            _Clear = new TransTextString(OpsText.EPMCTEXTIds.CLEAR, _TranslatedText);
            _Filter = new TransTextString(OpsText.EPMCTEXTIds.FILTER, _TranslatedText);
            _DisplayedLabel = new TransTextString(OpsText.ESelectEmployeeIds.LBL_DISPLAYED, _TranslatedText);
            _TotalCashiersLabel = new TransTextString(OpsText.ESelectCashierIds.LBL_TOTAL_CASHIERS, _TranslatedText);
        }

        /// <summary>
        /// OnOk
        /// </summary>
        protected virtual bool OnOk()
        {
            // Nothing is posted unless a cashier is selected and has a definition.
            if (SelectedCashier != null && SelectedCashier.m_cashierDef != null)
            {
                State.CheckSession checksession = OpsContext.OpsProcessor.CheckSession;

                Elmetor.PosCore.Common.Classes.ShiftInfo shiftinfo = SelectedCashier.GetShiftInfo();
                if (shiftinfo == null)
                {
                    // A cashier without shift information gets a new default ShiftInfo, so the
                    // update below is still posted.
                    shiftinfo = new Elmetor.PosCore.Common.Classes.ShiftInfo();
                }
                shiftinfo.RevCtrID = SelectedCashier.RevenueCenter.RevenueCenterID;
                // Advances to the next shift, for example 3 becomes 4, before posting.
                shiftinfo.ShiftNumber++;

                // On failure an error is shown and the list is left as it was; on success
                // UpdateSelected refreshes the selected entry.
                if(Elmetor.Ops.Posting.Update.UpdateCashierShift(OpsContext.OpsProcessor, SelectedCashier.m_cashierDef, shiftinfo).IsFailed)
                {
                    OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.CANNOT_SET_SHIFT);
                }
                else
                {
                    _CashierList.UpdateSelected();
                }
            }
            // Returns false on every path, so OnProcessCommand never closes the request after OK
            // and the operator can go on selecting cashiers.
            return false;
        }

        /// <summary>
        /// OnCancel
        /// </summary>
        protected virtual bool OnCancel()
        {
            // Returning true lets Cancel close the request with Success set to false.
            return true;
        }

        #endregion

        #region ICommandProcessor Interface

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        /// <summary>
        /// Delegates to OnProcessCommand.
        /// </summary>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Routes through a protected virtual method so subclasses can change dispatch without
            // reimplementing the interface.
            return OnProcessCommand(command);
        }

        #endregion

        #region ICommandProcessor Implementation

        /// <summary>
        /// OnProcessCommand
        /// </summary>
        protected virtual CommandResult OnProcessCommand(OpsCommand command)
        {
            if (command.Command != OpsCommandType.Timer) // Timer command causes barcode reader to be closed
                OnPropertyChanged("ProcessingCommand");

            // Keyboard commands are checked first, so a key the buffer accepts never reaches the
            // OK, Cancel or row-selection branches below.
            if (m_KeyboardBuffer != null && m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);
                if (command.Command == OpsCommandType.AsciiData && SelectedControls != null)
                {
                    // With the name column focused, the buffer is rebuilt as the current filter
                    // name plus the typed text; a filter of "Jo" and a typed "h" gives "Joh".
                    if (SelectedControls == "CashierName" && CashierList != null && CashierList.Filter != null)
                    {
                        m_KeyboardBuffer.Reset();
                        m_KeyboardBuffer.Add(CashierList.Filter.Name + command.Text);
                    }
                }
                // The entry area shows the buffer's displayed text and is announced for every
                // keyboard command handled here.
                EntryArea = m_KeyboardBuffer.DisplayedText;
                OnPropertyChanged("EntryArea");
                return CommandResult.Success;
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                // If closing is refused the dialog stays open, and the status popup is ended only
                // after the check passes.
                if (!OkToClose())
                {
                    return CommandResult.Success;
                }
                OpsContext.OpsProcessor.EndStatusPopup(null);

                if (OnOk())
                {
                    Success = true;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                if (!OkToCancel())
                {
                    return CommandResult.Success;
                }
                OpsContext.OpsProcessor.EndStatusPopup(null);

                if (OnCancel())
                {
                    Success = false;
                    CloseCurrentRequest();
                }
            }
            else if(command.Command == OpsCommandType.DataGridRowSelected)
            {
                // The first cashier whose id text equals the arguments becomes selected; with no
                // match or null arguments the previous selection stays.
                if (command.Arguments != null)
                {
                    foreach (CashierInfo cashier in CashierList)
                    {
                        if (cashier.CashierId.ToString() == command.Arguments)
                        {
                            SelectedCashier = cashier;
                            break;
                        }
                    }
                }
            }
            else if (command.Command != OpsCommandType.ClearKey && command.Command != OpsCommandType.LocalActivity)
            {
                // just handle common keyboard commands of the derived dialog didn't
                if (m_KeyboardBuffer != null)
                {
                    // With a keyboard buffer present, other commands go to the shared handler and
                    // the request stays open.
                    HandleCommonCommands(command);
                }
                else if (command.Command != OpsCommandType.Timer)
                {
                    OpsContext.OpsProcessor.QueueCommand(command); // forward this command to ops main
                    CloseCurrentRequest();
                }
            }

            return CommandResult.Success;
        }
        #endregion
    }
}
