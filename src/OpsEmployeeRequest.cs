/*
 * Implements a dialog for choosing an employee from a list, by grid row, keyboard filtering or a
 * magnetic card swipe. Every constructor funnels into SetInitialValues, which stores the text
 * source and builds the employee list before the virtual InitTranslatableContent creates the
 * labels. Commands arrive through ICommandProcessor.ProcessCommand and go to the virtual
 * OnProcessCommand, which subclasses override and fall back to. Ok and Cancel consult OkToClose or
 * OkToCancel and then the OnOk or OnCancel hooks before closing the request with Success set
 * accordingly.
 */
using System.Text;
using System.Xml.Serialization;

using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsEmployeeRequest : OpsCustomRequest, ICommandProcessor
    {
        protected EmployeeInfoList _EmployeeList;
        protected TranslatedText _TranslatedText;
        protected ITranslatableString _EmployeeNumberHeader;
        protected ITranslatableString _LastNameHeader;
        protected ITranslatableString _FirstNameHeader;
        protected ITranslatableString _RevCtrHeader;
        protected ITranslatableString _RevCtrCombo;
        protected ITranslatableString _Done;
        protected ITranslatableString _Edit;
        protected ITranslatableString _Clear;
        protected ITranslatableString _Filter;
        protected ITranslatableString _TotalEmployeesLabel;
        protected ITranslatableString _DisplayedLabel;
        protected ITranslatableString _SignedInEmployeesLabel;

        protected bool _ShowAllAssignedRVC;

        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;

        /// <summary>
        /// Whichever constructor is used, the base request gets the "SelectEmployee" name and null
        /// for its other four arguments; the shorter constructors default isCourier to false, and
        /// the one-argument form also defaults showAllAssignedRVC to true.
        /// </summary>
        public OpsEmployeeRequest(TranslatedText tt, bool showAllAssignedRVC, bool isCourier)
            : base("SelectEmployee", null, null, null, null)
        {
            SetInitialValues(tt, showAllAssignedRVC, isCourier);
        }

        public OpsEmployeeRequest(TranslatedText tt, bool showAllAssignedRVC)
            : base("SelectEmployee", null, null, null, null)
        {
            SetInitialValues(tt, showAllAssignedRVC, false);
        }

        public OpsEmployeeRequest(TranslatedText tt)
            : base("SelectEmployee", null, null, null, null)
        {
            SetInitialValues(tt, true, false);
        }

        private void SetInitialValues(TranslatedText tt, bool showAllAssignedRVC, bool isCourier)
        {
            RequestType = OpsRequestType.Employee;
            TemplateName = "Request.Employee";

            _ShowAllAssignedRVC = showAllAssignedRVC;
            // The list receives the RVC flag as a value at construction, so changing
            // _ShowAllAssignedRVC afterwards does not reach the existing list.
            _EmployeeList = new EmployeeInfoList(_ShowAllAssignedRVC);
            _TranslatedText = tt;

            ShowFingerPrintRead = true;
            IsCourierAssign = isCourier;
            // _TranslatedText must already be assigned here, because this virtual method and any
            // override build every label from it.
            InitTranslatableContent();
        }

        public EmployeeInfo SelectedEmployee { get; set; }

        [XmlIgnore]
        public EmployeeInfoList EmployeeList
        {
            get
            {
                return _EmployeeList;
            }
            set
            {
                if (_EmployeeList != value)
                {
                    _EmployeeList = value;
                }
                // Change notification is raised on every assignment, including when the same list
                // instance is assigned again.
                OnPropertyChanged("EmployeeList");
            }
        }

        public bool ShowNextButton { get; set; }
        public bool ShowPrevButton { get; set; }

        public bool ShowFingerPrintRead { get; set; }

        public string EmployeeNumberHeader { get { return _EmployeeNumberHeader.GetString(LanguageId); } }
        public string LastNameHeader { get { return _LastNameHeader.GetString(LanguageId); } }
        public string FirstNameHeader { get { return _FirstNameHeader.GetString(LanguageId); } }
        public string RevCtrHeader { get { return _RevCtrHeader.GetString(LanguageId); } }
        public string RevCtrCombo { get { return _RevCtrCombo.GetString(LanguageId); } }
        public string Done { get { return _Done.GetString(LanguageId); } }
        public string Edit { get { return _Edit.GetString(LanguageId); } }
        public string Clear { get { return _Clear.GetString(LanguageId); } }
        public string Filter { get { return _Filter.GetString(LanguageId); } }
        public string TotalEmployeesLabel { get { return _TotalEmployeesLabel.GetString(LanguageId); } }
        public string DisplayedLabel { get { return _DisplayedLabel.GetString(LanguageId); } }
        public string SignedInEmployeesLabel { get { return _SignedInEmployeesLabel.GetString(LanguageId); } }


        public string SelectedControls { get; set;}

        public bool IsCourierAssign { get; set; }

        #region ITranslatableContent Members

        protected virtual void InitTranslatableContent()
        {
            TranslatableTitle = new TransTextString(OpsText.ESelectEmployeeIds.Title, _TranslatedText);
            _EmployeeNumberHeader = new TransTextString(OpsText.ESelectEmployeeIds.EmployeeNumberTag, _TranslatedText);
            _LastNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.LastNameTag, _TranslatedText);
            _FirstNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.FirstNameTag, _TranslatedText);
            _RevCtrHeader = new TransTextString(OpsText.ESelectEmployeeIds.RevenueCtrComboTag, _TranslatedText);
            _RevCtrCombo = new TransTextString(OpsText.ESelectEmployeeIds.RevenueCtrComboTag, _TranslatedText);
            _Done = new TransTextString(OpsText.EPMCTEXTIds.DoneKey, _TranslatedText);
            _Edit = new TransTextString(OpsText.EPMCTEXTIds.EditKey, _TranslatedText);
            _Clear = new TransTextString(OpsText.EPMCTEXTIds.ClearKey, _TranslatedText);
            _Filter = new TransTextString(OpsText.EPMCTEXTIds.FilterKey, _TranslatedText);
            _TotalEmployeesLabel = new TransTextString(OpsText.ESelectEmployeeIds.TotalEmployees, _TranslatedText);
            _DisplayedLabel = new TransTextString(OpsText.ESelectEmployeeIds.Displayed, _TranslatedText);
            _SignedInEmployeesLabel = new TransTextString(OpsText.ESelectEmployeeIds.SignedInEmployees, _TranslatedText);
        }

        #endregion


        #region protected virtual methods

        /// <summary>
        /// Hooks for subclasses: returning false from OnOk or OnCancel keeps the dialog open after
        /// the close checks pass.
        /// </summary>
        protected virtual bool OnOk()
        {
            return true;
        }

        protected virtual bool OnCancel()
        {
            return true;
        }

        #endregion

        #region ICommandProcessor Members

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

        protected virtual CommandResult OnProcessCommand(OpsCommand command)
        {
            // Every command except the timer tick announces ProcessingCommand to listeners.
            if (command.Command != OpsCommandType.Timer)
            {
                OnPropertyChanged("ProcessingCommand");
            }

            // Keyboard commands are consumed here and never reach the branches below.
            if (m_KeyboardBuffer != null && m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);
                // For typed characters while a name filter field is focused, the buffer is rebuilt
                // as the filter's current text plus the new character, replacing what the buffer's
                // own processing produced; e.g. a FirstName filter of "Ab" and a typed "c" leave
                // "Abc" in the entry area.
                if (command.Command == OpsCommandType.AsciiData && SelectedControls != null)
                {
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
                EntryArea = m_KeyboardBuffer.DisplayedText;
                OnPropertyChanged("EntryArea");

                return CommandResult.Success;
            }

            // A swipe is only acted on when the request's Data accepts data; otherwise it falls
            // through and is ignored.
            if (command.Command == OpsCommandType.MagCard)
            {
                if (Data is IAcceptsData)
                {
                    if (command.Data is MagStripeReaderData)
                    {
                        IAcceptsData acceptsData = Data as IAcceptsData;
                        acceptsData.SetData(command.Data as MagStripeReaderData);
                        // A valid card closes the request as a success; an invalid one keeps it
                        // open and raises ProcessingCommand again.
                        if (acceptsData.Validate())
                        {
                            Success = true;
                            CloseCurrentRequest();
                        }
                        else
                        {
                            OnPropertyChanged("ProcessingCommand");
                        }
                    }
                    else if (command.Data is MagStripeReaderError)
                    {
                        // Failed swipes and other reader errors show different error messages; the
                        // request stays open either way.
                        if ((command.Data as MagStripeReaderError).IsFailedSwipe())
                        {
                            OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.EmployeeSwipeFailed);
                        }
                        else
                        {
                            OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.EmployeeSwipeUnknown);
                        }
                    }
                }
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                // When OkToClose refuses, the command still reports Success but the dialog stays
                // open and the status popup is left up.
                if (!OkToClose())
                    return CommandResult.Success;
                // The status popup is ended before the OnOk hook runs, whether or not the hook
                // then lets the dialog close.
                OpsContext.OpsProcessor.EndStatusPopup(null);
                if (OnOk())
                {
                    Success = true;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                // Cancel mirrors Ok, except that a closing cancel sets Success to false.
                if (!OkToCancel())
                    return CommandResult.Success;
                OpsContext.OpsProcessor.EndStatusPopup(null);
                if (OnCancel())
                {
                    Success = false;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DataGridRowSelected)
            {
                // Arguments carries the employee id as text, and the list is scanned for the first
                // entry whose id prints the same; e.g. "105" selects the employee with EmployeeId
                // 105. With no match or null arguments the previous selection stays.
                if (command.Arguments != null)
                {
                    foreach (EmployeeInfo item in EmployeeList)
                    {
                        if (item.EmployeeId.ToString() == command.Arguments)
                        {
                            SelectedEmployee = item;
                            break;
                        }
                    }
                }
            }
            else if (command.Command != OpsCommandType.ClearKey && command.Command != OpsCommandType.LocalActivity)
            {
                if (m_KeyboardBuffer != null)
                {
                    HandleCommonCommands(command);
                }
                else if (command.Command != OpsCommandType.Timer)
                {
                    OpsContext.OpsProcessor.QueueCommand(command);
                    CloseCurrentRequest();
                }
            }

            return CommandResult.Success;
        }

        #endregion
    }
}
