/*
 * Backs the employee training dialog: it holds a list of employees with a training flag, plus the
 * translated headers, button captions and labels the dialog shows. Grid commands from the dialog
 * arrive as OpsCommand objects. Row selection sets SelectedEmployee, and a change in the Training
 * column writes the new flag onto the matching employee and marks that employee changed.
 * ProcessKeyBoardCommand edits the list's first-name or last-name filter through an on-screen
 * keyboard and mirrors the result into the keyboard buffer of SelectedControl. The employee list
 * starts empty and is replaced through the EmployeeList setter.
 */
using System;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using System.Text;
using Elmetor.Ops;
using Elmetor.PosCore;
using System.Windows.Forms;

namespace Elmetor.Ops
{
    #region Enhancement #230764
    public class OpsEmployeeTrainingRequest : OpsCustomRequest
    {
        #region Private
        /// <summary>
        /// Created empty in the constructor, so the grid handlers can enumerate it before any list
        /// has been assigned.
        /// </summary>
        private TrainingEmployeeInfoList _EmployeeList;
        private TranslatedText _TranslatedText;

        private ITranslatableString _EmployeeNumberHeader;
        private ITranslatableString _LastNameHeader;
        private ITranslatableString _FirstNameHeader;
        private ITranslatableString _RevCtrHeader;
        private ITranslatableString _Cancel;
        private ITranslatableString _Save;
        private ITranslatableString _Clear;
        private ITranslatableString _Filter;
        private ITranslatableString _TotalEmployeesLabel;
        private ITranslatableString _DisplayedLabel;
        private ITranslatableString _SignedInEmployeesLabel;
        private ITranslatableString _TrainingHeader;
        #endregion

        #region Public
        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;
        public bool ShowNextButton { get; set; }
        public bool ShowPrevButton { get; set; }
        /// <summary>
        /// Matched exactly against "FirstName" and "LastName" in ProcessKeyBoardCommand; any other
        /// value opens no keyboard.
        /// </summary>
        public string Sender = string.Empty;

        /// <summary>
        /// _TranslatedText must be set before InitTranslatableContent runs, because every
        /// translatable string is built from it.
        /// </summary>
        public OpsEmployeeTrainingRequest(TranslatedText tt)
            : base("ToggleEmployeeTraining", null, null, null, null)
        {
            RequestType = OpsRequestType.EmployeeTraining;
            ResourceName = "ToggleEmployeeTraining";
            TemplateName = "Request.ToggleEmployeeTraining";
            _EmployeeList = new TrainingEmployeeInfoList();

            _TranslatedText = tt;
            InitTranslatableContent();
        }

        #region Header Strings

        /// <summary>
        /// Each caption is resolved on read with the current LanguageId, so it follows a language
        /// change without being rebuilt.
        /// </summary>
        public string EmployeeNumberHeader
        {
            get { return _EmployeeNumberHeader.GetString(LanguageId); }
        }

        public string LastNameHeader
        {
            get { return _LastNameHeader.GetString(LanguageId); }
        }

        public string FirstNameHeader
        {
            get { return _FirstNameHeader.GetString(LanguageId); }
        }

        public string RevCtrHeader
        {
            get { return _RevCtrHeader.GetString(LanguageId); }
        }

        public string TrainingHeader
        {
            get { return _TrainingHeader.GetString(LanguageId); }
        }

        public string Cancel
        {
            get { return _Cancel.GetString(LanguageId); }
        }

        public string Save
        {
            get { return _Save.GetString(LanguageId); }
        }
        public string Clear
        {
            get { return _Clear.GetString(LanguageId); }
        }
        public string Filter
        {
            get { return _Filter.GetString(LanguageId); }
        }
        public string TotalEmployeesLabel
        {
            get { return _TotalEmployeesLabel.GetString(LanguageId); }
        }
        public string DisplayedLabel
        {
            get { return _DisplayedLabel.GetString(LanguageId); }
        }
        public string SignedInEmployeesLabel
        {
            get { return _SignedInEmployeesLabel.GetString(LanguageId); }
        }

        #endregion
        /// <summary>
        /// Its hash code keys the keyboard buffer in m_keyBuffers; while it is null, the filter
        /// keyboard updates the filter but not any buffer.
        /// </summary>
        public object SelectedControl
        {
            get;
            set;
        }

        /// <summary>
        /// The reference check only skips a redundant assignment. The change notification is raised
        /// either way, so assigning the same instance again still makes bindings re-read the list.
        /// </summary>
        public TrainingEmployeeInfoList EmployeeList
        {
            get
            {
                return _EmployeeList;
            }
            set
            {
                if (!Object.ReferenceEquals(_EmployeeList, value))
                {
                    _EmployeeList = value;
                }
                OnPropertyChanged("EmployeeList");
            }
        }

        /// <summary>
        /// Keeps its previous value when a row-selected command matches no employee.
        /// </summary>
        public TrainingEmployeeInfo SelectedEmployee
        {
            get;
            set;
        }

        /// <summary>
        /// The column headings reuse the select-employee text ids, while the title and the Training
        /// header come from the employee-training ids.
        /// </summary>
        private void InitTranslatableContent()
        {

            // Set the dialog title
            TranslatableTitle = new TransTextString(OpsText.EEmployeeTrainingIds.EmployeeTraining, _TranslatedText);

            // Set the column headings
            _EmployeeNumberHeader = new TransTextString(OpsText.ESelectEmployeeIds.EmpNoHdr, _TranslatedText);
            _LastNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.LastNameHdr, _TranslatedText);
            _FirstNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.FirstNameHdr, _TranslatedText);
            _RevCtrHeader = new TransTextString(OpsText.ESelectEmployeeIds.RvcHdr, _TranslatedText);

            _Cancel = new TransTextString(OpsText.EDialogIds.CancelButtonText, _TranslatedText);
            _Save = new TransTextString(OpsText.EPMCTEXTIds.EMPLOYEE_TRAINING_SAVE_EMPLOYEE_LIST_TEXT, _TranslatedText);
            _Clear = new TransTextString(OpsText.EPMCTEXTIds.EMPLOYEE_TRAINING_BTN_CLEAR_TEXT, _TranslatedText);
            _Filter = new TransTextString(OpsText.EPMCTEXTIds.EMPLOYEE_TRAINING_BTN_FILTER_TEXT, _TranslatedText);
            _TotalEmployeesLabel = new TransTextString(OpsText.ESelectEmployeeIds.EmpTotalLbl, _TranslatedText);
            _DisplayedLabel = new TransTextString(OpsText.ESelectEmployeeIds.EmpDisplayedLbl, _TranslatedText);
            _SignedInEmployeesLabel = new TransTextString(OpsText.ESelectEmployeeIds.EmpSignedInLbl, _TranslatedText);
            _TrainingHeader = new TransTextString(OpsText.EEmployeeTrainingIds.Training, _TranslatedText);
        }
        #region Commands
        /// <summary>
        /// Matches the row by comparing each EmployeeId's string form with Arguments, and the first
        /// match wins. For example, Arguments "1042" selects the employee whose EmployeeId is 1042.
        /// A null Arguments, or no match, leaves SelectedEmployee unchanged.
        /// </summary>
        public void ProcessDataGridRowSelectedCommand(OpsCommand command)
        {
            if (command.Arguments != null)
            {
                foreach (TrainingEmployeeInfo l_EmployeeInfo in EmployeeList)
                {
                    if (Convert.ToString(l_EmployeeInfo.EmployeeId) == command.Arguments)
                    {
                        SelectedEmployee = l_EmployeeInfo;
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Sender carries the row id, Arguments the column id and Data the new cell value. Only the
        /// "Training" column is handled, and Data must be a boxed bool for the cast to succeed.
        /// </summary>
        public void ProcessDataGridChangedCommand(OpsCommand command)
        {
            string RowIdentifier = command.Sender.ToString();
            string ColumnIdentifier = command.Arguments;
            object Value = command.Data;

            if (ColumnIdentifier == "Training")
            {
                if (RowIdentifier != null)
                {
                    foreach (TrainingEmployeeInfo l_EmployeeInfo in EmployeeList)
                    {
                        if (Convert.ToString(l_EmployeeInfo.EmployeeId) == RowIdentifier)
                        {
                            l_EmployeeInfo.TrainingMode = (bool)Value;
                            // Marks the row as edited, so the employees whose flag was toggled can
                            // be told apart from the untouched ones.
                            l_EmployeeInfo.IsChanged = true;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Opens an alpha keyboard seeded with the current filter value, and on success stores the
        /// result in EmployeeList.Filter. Unlike the deposit dialog, no buffer length is set on the
        /// request.
        /// </summary>
        public void ProcessKeyBoardCommand()
        {
            if (this.Sender == "FirstName")
            {
                Elmetor.Ops.Input.AlphaRequest request = new Elmetor.Ops.Input.AlphaRequest();
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEmployeeTrainingIds.ChooseFirstName,
                                OpsText.EEmployeeTrainingIds.FirstName);
                request.InitialValue = EmployeeList.Filter.FirstName;

                // A false result from RunRequest, or a null value, leaves the filter and the
                // buffer unchanged.
                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        EmployeeList.Filter.FirstName = request.Value;
                        // Same lookup-or-create of the control's KeyboardBuffer by hash code as
                        // elsewhere; the text is replaced only when it differs from the new filter
                        // value.
                        if (this.SelectedControl != null)
                        {
                            Int32 hashID = SelectedControl.GetHashCode();
                            Object buffer = m_keyBuffers[hashID];
                            //Create a new buffer and attach it to the hash table.
                            if (buffer == null)
                            {

                                buffer = new Elmetor.Ops.Input.KeyboardBuffer();
                                m_keyBuffers[hashID] = buffer;
                            }

                            this.m_KeyboardBuffer = buffer as Ops.Input.KeyboardBuffer;
                            if (this.m_KeyboardBuffer.Text != EmployeeList.Filter.FirstName)
                            {
                                this.m_KeyboardBuffer.Reset();
                                this.m_KeyboardBuffer.Add(EmployeeList.Filter.FirstName);
                            }
                        }
                    }
                }

            }
            else if (this.Sender == "LastName")
            {
                Elmetor.Ops.Input.AlphaRequest request = new Elmetor.Ops.Input.AlphaRequest();
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEmployeeTrainingIds.ChooseLastName,
                                OpsText.EEmployeeTrainingIds.LastName);
                request.InitialValue = EmployeeList.Filter.LastName;

                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        EmployeeList.Filter.LastName = request.Value;
                        if (this.SelectedControl != null)
                        {
                            Int32 hashID = SelectedControl.GetHashCode();
                            Object buffer = m_keyBuffers[hashID];
                            //Create a new buffer and attach it to the hash table.
                            if (buffer == null)
                            {

                                buffer = new Elmetor.Ops.Input.KeyboardBuffer();
                                m_keyBuffers[hashID] = buffer;
                            }

                            this.m_KeyboardBuffer = buffer as Ops.Input.KeyboardBuffer;
                            if (this.m_KeyboardBuffer.Text != EmployeeList.Filter.LastName)
                            {
                                this.m_KeyboardBuffer.Reset(); 
                                this.m_KeyboardBuffer.Add(EmployeeList.Filter.LastName);
                            }
                        }
                    }
                }
            }
        }      
        #endregion
        #endregion

        /// <summary>
        /// Adds nothing to the base close behaviour.
        /// </summary>
        protected override void CloseCurrentRequest()
        {
            base.CloseCurrentRequest();
        }
    }

    #endregion
}
