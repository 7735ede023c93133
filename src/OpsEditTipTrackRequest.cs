/*
 * Backs a dialog for reviewing and reassigning tracked tips. The caller fills TipData,
 * OperatorRecords and AllTipTrackOperators. EmployeeList shows only the operators that have tips
 * transferred from them. EmployeeTipList expands the selected employee's tips into rows, each
 * carrying its TipTrackData in Tag. EditEmployee moves the selected tip to another operator
 * through TipSupport.PostTransfer. EditTipTotal reverses the old posting and posts a new total.
 * Both raise the "Employee" change event so the view re-reads both lists. Keyboard input is routed
 * into name filters, and other commands either close the dialog or are requeued.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;
using Elmetor.PosCore;

using System.Windows.Forms;

using ELMETOR.ElmetorFingerPrintDeviceSupport;
using DPUruNet;
using Elmetor.Ops;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    class OpsEditTipTrackRequest : OpsCustomRequest, ICommandProcessor
    {
        /// <summary>
        /// Property-change names raised by this request. The view listens for these to refresh the
        /// selected employee, the tip data and the employee list.
        /// </summary>
        public static readonly string SelectedEmployeeEvent = "SelEmployee";
        public static readonly string TipChangedEvent = "Tip";
        public static readonly string EmpListChangedEvent = "Employee";

        /// <summary>
        /// Performs the actual postings (transfer, reversal, totals). It is supplied by the
        /// constructor and shared with the tip edit dialog title formatter.
        /// </summary>
        Operations.TipSupport _tipSupportCommandHandler;
        protected EmployeeInfo _selectedEmployee;
        EmployeeInfo _selectedTip;
        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;
        protected EmployeeInfoList _EmployeeList = new EmployeeInfoList();
        protected List<TipTrackData> _tipData = new List<TipTrackData>();
        protected List<EmployeeInfo> _operatorRecords = new List<EmployeeInfo>();
        protected List<EmployeeInfo> _allTipTrackOperators = new List<EmployeeInfo>();
        protected List<EmployeeInfo> _employeeTipList = new List<EmployeeInfo>();
        // Ops External Text replacement strings
        protected TranslatedText _TranslatedText;
        protected ITranslatableString _EmployeeNumberHeader;
        protected ITranslatableString _LastNameHeader;
        protected ITranslatableString _FirstNameHeader;
        protected ITranslatableString _Done;
        protected ITranslatableString _Edit;
        protected ITranslatableString _Clear;
        protected ITranslatableString _Filter;
        protected ITranslatableString _TotalEmployeesLabel;

        protected ITranslatableString _tipsListName;
        protected ITranslatableString _tipAmtName;
        protected ITranslatableString _changeEmployee;
        protected ITranslatableString _editTotal;

        public OpsEditTipTrackRequest(TranslatedText tt, Elmetor.Ops.Operations.TipSupport ts)
            : base("EditTipTrackTip", null, null, null, null)
        {
            RequestType = OpsRequestType.Employee;
            TemplateName = "Request.Employee";
            _TranslatedText = tt;
            _tipSupportCommandHandler = ts;

            InitTranslatableContent();
        }

        /// <summary>
        /// The setter raises SelectedEmployeeEvent even when the same employee is assigned again,
        /// so reselecting a row still makes the view re-read EmployeeTipList.
        /// </summary>
        public EmployeeInfo SelectedEmployee
        {
            get { return _selectedEmployee; }
            set
            {
                if (_selectedEmployee != value)
                {
                    _selectedEmployee = value;
                }
                OnPropertyChanged(OpsEditTipTrackRequest.SelectedEmployeeEvent);
            }
        }

        /// <summary>
        /// Raises "TipSelected" on every assignment so that bindings to TipSelected re-evaluate.
        /// This includes the reset to null done by EmployeeTipList.
        /// </summary>
        public EmployeeInfo SelectedTip
        {
            get { return _selectedTip; }
            set
            {
                _selectedTip = value;
                OnPropertyChanged("TipSelected");
            }
        }

        /// <summary>
        /// Rebuilt on every read into the same list instance. It keeps each operator whose
        /// EmployeeId matches the XferFromEmployeeId of at least one tip. For example, operators 5,
        /// 7 and 9 with tips from 5 and 9 give a list of 5 and 9. A duplicated operator record
        /// appears twice.
        /// </summary>
        public EmployeeInfoList EmployeeList
        {
            get
            {
                _EmployeeList.Clear();
                OperatorRecords.Where(op => TipData.Any(item => item.XferFromEmployeeId == op.EmployeeId)).ToList().ForEach(empl =>
                {
                    _EmployeeList.Add(empl);
                });

                return _EmployeeList;

            }
            set
            {
                OnPropertyChanged(OpsEditTipTrackRequest.EmpListChangedEvent);
            }

        }

        public List<TipTrackData> TipData
        {
            get { return _tipData; }
            set { _tipData = value; }
        }

        public List<EmployeeInfo> OperatorRecords
        {
            get { return _operatorRecords; }
            set { _operatorRecords = value; }
        }

        public List<EmployeeInfo> AllTipTrackOperators
        {
            get { return _allTipTrackOperators; }
            set { _allTipTrackOperators = value; }
        }

        /// <summary>
        /// Rebuilt on every read, and reading it clears SelectedTip, so any tip selection is lost
        /// whenever the view refreshes this list. It is empty when no employee is selected.
        /// </summary>
        public List<EmployeeInfo> EmployeeTipList
        {
            get
            {
                _employeeTipList.Clear();
                SelectedTip = null;
                if (_selectedEmployee != null)
                {
                    // One row per tip transferred from the selected employee. The row's employee
                    // comes from the tip's TransEmplDbId. Tips whose employee record can't be read
                    // are left out.
                    foreach (TipTrackData tip in TipData.Where(tip => tip.XferFromEmployeeId == _selectedEmployee.EmployeeId))
                    {
                        DbEmployee empl = OpsContext.OpsProcessor.DataStore.ReadEmployeeByID(new Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(tip.TransEmplDbId));
                        if (empl != null)
                        {
                            EmployeeInfo info = new EmployeeInfo(empl, OpsContext.OpsProcessor);
                            // The amount is stored as display text. The numeric TipTrackData is
                            // kept in Tag, and EditEmployee and EditTipTotal read it from there.
                            info.TipAmount = OpsContext.OpsProcessor.CurrencyToString(tip.TipTotal);
                            info.Tag = tip;
                            _employeeTipList.Add(info);
                        }
                    }
                }
                return _employeeTipList;
            }
        }

        /// <summary>
        /// Reassigns the selected tip. It opens an employee picker, asks for confirmation with the
        /// tip amount and the new employee's full name, then posts the transfer. Any cancel, empty
        /// pick or declined question returns without posting.
        /// </summary>
        public void EditEmployee()
        {
            if (SelectedTip == null)
            {
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.No_Tip_Selected);
                return;
            }
            CLogger logger = new CLogger("Get Employee");
            OpsEmployeeOkCancelRequest request = new OpsEmployeeOkCancelRequest(_TranslatedText);
            // The picker lists every tip-track operator except the tip's current employee, so a
            // tip can't be transferred to the person who already holds it.
            AllTipTrackOperators.Where(item => item.EmployeeId != SelectedTip.EmployeeId).ToList().ForEach(oper => request.EmployeeList.Add(oper));
            OpsContext.OpsProcessor.RunRequest(logger, request);
            if (!request.Success || request.SelectedEmployee == null)
                return;
            // Loads the definition into m_emplDef. The FullName and EmployeeID used below come
            // from it, and a null definition stops the transfer.
            request.SelectedEmployee.GetEmployeeInfo();
            var empl = request.SelectedEmployee.m_emplDef;
            if (empl == null)
                return;

            object[] parms = new object[] { SelectedTip.TipAmount, empl.FullName };

            if (!OpsContext.OpsProcessor.AskQuestion( new TranslatableFormatter(OpsText.ETipEditDialogIds.AssignTip, OpsContext.OpsProcessor.Text, parms)))
                return;

            _tipSupportCommandHandler.PostTransfer(SelectedTip.Tag as TipTrackData, empl.EmployeeID);
            OnPropertyChanged(OpsEditTipTrackRequest.EmpListChangedEvent);
        }




        public bool TipSelected
        {
            get
            {
                return (SelectedTip != null) ? true : false;
            }
        }


        /// <summary>
        /// Lets the user enter a new total for the selected tip. Nothing is posted when the dialog
        /// is cancelled or the value is unchanged, but the list-changed event is still raised after
        /// a valid entry.
        /// </summary>
        public void EditTipTotal()
        {
            if (SelectedTip == null)
            {
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.No_Tip_Selected);
                return;
            }

            TipTrackData tip = (TipTrackData)SelectedTip.Tag;
            OpsTipEditRequest tipRequest = new OpsTipEditRequest(OpsContext.OpsProcessor, _tipSupportCommandHandler.FormatTipTrackData(tip));
            if (!ValidatedTipEntry(tipRequest))
                return;

            // Order matters. ReversePosting receives the tip while TipTotal still holds the old
            // amount, together with the new value. Only after that is TipTotal overwritten and the
            // new totals posted.
            if (tipRequest.NewTipValue != tip.TipTotal)
            { 
               _tipSupportCommandHandler.ReversePosting(tip, tipRequest.NewTipValue, true);
               tip.TipTotal = tipRequest.NewTipValue;
              _tipSupportCommandHandler.PostTipTotals(tip);
            }
            OnPropertyChanged(OpsEditTipTrackRequest.EmpListChangedEvent);
        }


        /// <summary>
        /// Loops until the user enters an acceptable value or cancels. A cancel makes it return
        /// false. An out-of-range entry shows a message and reopens the same dialog instead of
        /// failing.
        /// </summary>
        bool ValidatedTipEntry(OpsTipEditRequest oRequest)
        {
            for (;;)
            {
                if (!OpsContext.OpsProcessor.RunRequest(oRequest))
                    return false;
                // NewTipValue is an absolute value, and an unparsable entry becomes 0, so this
                // branch in practice catches a zero or unreadable amount.
                if (oRequest.NewTipValue <= 0)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.Tip_Track_Negative_Value);
                    continue;
                }
                // The upper bound is inclusive. For example, 999999999.99 is accepted, while
                // 1000000000.00 shows Value_Out_Of_Range and the dialog runs again.
                if (oRequest.NewTipValue > (Decimal)999999999.99)
                {
                    OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.Value_Out_Of_Range);
                    continue;
                }
                break;
            }

            return true;
        }

        public string EmployeeNumberHeader
        {
            get
            {
                return _EmployeeNumberHeader.GetString(LanguageId);
            }
        }


        public string LastNameHeader
        {
            get
            {
                return _LastNameHeader.GetString(LanguageId);
            }
        }


        public string FirstNameHeader
        {
            get
            {
                return _FirstNameHeader.GetString(LanguageId);
            }
        }


        public string Done
        {
            get
            {
                return _Done.GetString(LanguageId);
            }
        }


        public string Edit
        {
            get
            {
                return _Edit.GetString(LanguageId);
            }
        }


        public string Clear
        {
            get
            {
                return _Clear.GetString(LanguageId);
            }
        }


        public string Filter
        {
            get
            {
                return _Filter.GetString(LanguageId);
            }
        }


        /// <summary>
        /// Set by the view to the name of the focused filter field. OnProcessCommand compares it
        /// with "FirstName" and "LastName".
        /// </summary>
        public string SelectedControls
        {
            get;
            set;
        }

        public string TipsListName
        {
            get { return _tipsListName.GetString(LanguageId); }
        }


        public string TipAmount
        {
            get { return _tipAmtName.GetString(LanguageId); }
        }

        public string ChangeEmployee
        {
            get { return _changeEmployee.GetString(LanguageId); }
        }

        public string EditTotal
        {
            get { return _editTotal.GetString(LanguageId); }
        }

        // Initialize All External Text
        protected virtual void InitTranslatableContent()
        {
            TranslatableTitle = new TransTextString(OpsText.ESelectEmployeeIds.Employee_Title, _TranslatedText);
            _EmployeeNumberHeader = new TransTextString(OpsText.ESelectEmployeeIds.Clock_hash, _TranslatedText);
            _LastNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.Last_Op, _TranslatedText);
            _FirstNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.First_Op, _TranslatedText);
            _Done = new TransTextString(OpsText.EPMCTEXTIds.SCRN_OK_BUTTON, _TranslatedText);
            _Edit = new TransTextString(OpsText.EPMCTEXTIds.SCRN_MODIFY_BUTTON, _TranslatedText);
            _Clear = new TransTextString(OpsText.EPMCTEXTIds.SCRN_CLEAR_BUTTON, _TranslatedText);
            _Filter = new TransTextString(OpsText.EPMCTEXTIds.SCRN_FILTER_BUTTON, _TranslatedText);
            _tipsListName = new TransTextString(OpsText.ETipEditDialogIds.Title, _TranslatedText);
            _tipAmtName = new TransTextString(OpsText.ETipEditDialogIds.AmountTitle,_TranslatedText);
            _changeEmployee = new TransTextString(OpsText.ETipEditDialogIds.ChangeEmployee, _TranslatedText);
            _editTotal = new TransTextString(OpsText.ETipEditDialogIds.EditTitle, _TranslatedText);
        }

        //Called when Ok button is pressed.  Return true if successful.
        protected virtual bool OnOk()
        {
            return true;
        }

        //Called when cancel button pressed.  Return true if successful.
        protected virtual bool OnCancel()
        {
            return true;
        }

        #region ICommandProcessor Members

        /// <summary>
        /// Both lifecycle hooks are empty. All command handling goes through ProcessCommand.
        /// </summary>
        void ICommandProcessor.Initialize()
        {
        }
        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            return OnProcessCommand(command);
        }
        #endregion

        //Called when a command is received from the PosProcessor.
        protected virtual CommandResult OnProcessCommand(OpsCommand command)
        {
            // Timer ticks are excluded so that periodic timer traffic doesn't raise
            // "ProcessingCommand" changes.
            if (command.Command != OpsCommandType.Timer)
            {
                OnPropertyChanged("ProcessingCommand");
            }

            // Keyboard commands are consumed here and always return Success. Only the commands
            // that fail IsKeyboardCommand reach the dialog-control branches below.
            if ((m_KeyboardBuffer != null) && m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);
                if (command.Command == OpsCommandType.AsciiData)
                {
                    if (SelectedControls != null)
                    {
                        // For typed characters in a name filter, the buffer is replaced with the
                        // current filter text plus the new character. For example, a first-name
                        // filter "Jo" plus "h" leaves "Joh" in the entry area. Each EmployeeList
                        // read here rebuilds the list.
                        if (SelectedControls == "FirstName")
                        {
                            if (EmployeeList != null && EmployeeList.Filter != null)
                            {
                                m_KeyboardBuffer.Reset();
                                m_KeyboardBuffer.Add(EmployeeList.Filter.FirstName + command.Text);
                            }
                        }
                        else if (SelectedControls == "LastName")
                        {
                            if (EmployeeList != null && EmployeeList.Filter != null)
                            {
                                m_KeyboardBuffer.Reset();
                                m_KeyboardBuffer.Add(EmployeeList.Filter.LastName + command.Text);
                            }
                        }

                    }
                }

                EntryArea = m_KeyboardBuffer.DisplayedText;
                OnPropertyChanged("EntryArea");
                return CommandResult.Success;
            }
            else if (command.Command != OpsCommandType.MagCard)
            {
                if (command.Command == OpsCommandType.DialogOk)
                {
                    // Success must be set before CloseCurrentRequest so the caller sees an
                    // accepted dialog.
                    Success = true;
                    CloseCurrentRequest();
                }
                else if (command.Command == OpsCommandType.ClearKey
                    || command.Command == OpsCommandType.LocalActivity)
                {
                    //Ops really shouldn't process this common command since it most likely
                    //means that we should be handling something else; however there is some
                    //code that does this and it's too late to change it.
                }
                else if (m_KeyboardBuffer != null)
                {
                    HandleCommonCommands(command);
                }
                else
                {
                    // With no keyboard buffer, an unrecognised non-timer command is handed back to
                    // the processor queue and this request closes, so the command is handled by
                    // whatever runs next.
                    if (command.Command != OpsCommandType.Timer)
                    {
                        OpsContext.OpsProcessor.QueueCommand(command);
                        CloseCurrentRequest();
                    }
                }
            }

            return CommandResult.Success;
        }
    }
}
