/*
 * Runs a dialog that moves employees between two lists: a pool of candidates and the employees
 * marked available for delivery. Commands arrive through ICommandProcessor.ProcessCommand, which
 * passes them to OnProcessCommand. A DataGridRowSelected command picks an employee by matching the
 * row id, and the add or remove command then moves that employee to the other list and raises
 * change notifications so both grids rebuild from their row-list properties. Keyboard input goes
 * to m_KeyboardBuffer, and DialogOk or DialogCancel close the request through the OnOk and
 * OnCancel hooks. Captions are built once in the constructor and resolved for the current
 * LanguageId each time they are read.
 */
using System.Collections.Generic;
using Elmetor.PosCore.Text;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common.Classes;
using System.Threading;
using Elmetor.CashManagement;

namespace Elmetor.Ops
{
    public class OpsDeliveryEmpAvailabilityRequest : OpsCustomRequest, ICommandProcessor
    {

        #region Declaration of member variables

        /// <summary>
        /// Pool of employees not yet marked available; an employee leaves it when added to the
        /// available list and comes back at index 0 when removed from there.
        /// </summary>
        protected EmployeeInfoList employeeList;
        /// <summary>
        /// Employees marked available for delivery; new entries are inserted at index 0, so the
        /// most recent move appears first.
        /// </summary>
        protected EmployeeInfoList employeeAvailableList;

        /// <summary>
        /// Text source handed to every TransTextString in InitTranslatableContent, so it has to be
        /// assigned before that method runs.
        /// </summary>
        protected TranslatedText translatedText;
        protected ITranslatableString employeeNumberHeader;
        protected ITranslatableString lastNameHeader;
        protected ITranslatableString firstNameHeader;
        protected ITranslatableString revCtrHeader;
        protected ITranslatableString edit;
        protected ITranslatableString clear;
        protected ITranslatableString filter;
        protected ITranslatableString totalEmployeesLabel;
        protected ITranslatableString displayedLabel;
        protected ITranslatableString availableLabel;
        protected ITranslatableString add;
        protected ITranslatableString remove;
        protected ITranslatableString save;
        protected ITranslatableString cancel;

        public bool DialogResult;
        public bool NextPage;
        public bool PrevPage;

        #endregion

        /// <summary>
        /// Set only by a DataGridRowSelected command matching a row in EmployeeList; that selection
        /// also nulls SelectedEmployeeToRemove, so a selection never leaves both set at once.
        /// </summary>
        public EmployeeInfo SelectedEmployee { get; set; }
        /// <summary>
        /// Set only when the selected row id is not in EmployeeList but is in
        /// employeeAvailableList; it is cleared again after a successful remove.
        /// </summary>
        public EmployeeInfo SelectedEmployeeToRemove { get; set; }

        /// <summary>
        /// tt is stored before InitTranslatableContent is called because every caption object takes
        /// translatedText. Since that method is virtual, an override runs before a derived class's
        /// constructor body has run.
        /// </summary>
        public OpsDeliveryEmpAvailabilityRequest(TranslatedText tt)
            : base("DeliveryEmployeeAvailability", null, null, null, null)
        {
            RequestType = OpsRequestType.EmployeeAvailablility;

            // View is always Employee
            TemplateName = "Request.Employee";

            // Both lists start empty, so the Count checks and the grid-row getters work before a
            // caller assigns real lists.
            employeeList = new EmployeeInfoList();
            employeeAvailableList = new EmployeeInfoList();
            translatedText = tt;

            // initialize the translatable content
            InitTranslatableContent();
        }

        /// <summary>
        /// The guards run in order, and each one shows a message and returns Cancelled:
        /// closed-check edit, reopened check, no selection, empty pool. Example: with 3 employees
        /// in the pool and one selected, the pool drops to 2 and the available list gains that
        /// employee at the top.
        /// </summary>
        public virtual CommandResult AddSelectedEmployeeToAvailableList()
        {
            //Validate Check Status During Check Edit
            if (this.OpsContext.OpsProcessor.CheckSession != null && this.OpsContext.OpsProcessor.CheckSession.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.CHECK_OPERATION_NOT_PERMITTED_AFTER_CHK_CLOSE);
                return CommandResult.Cancelled;
            }

            if (this.OpsContext.OpsProcessor.CheckSession != null && this.OpsContext.OpsProcessor.CheckSession.GuestCheck.ReopenedFromCheckNum > 0)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.MULTIPLE_TRANSACTION_ON_REOPEN_CHECK_NOT_ALLOWED);
                return CommandResult.Cancelled;
            }

            // The null check comes before the empty-pool check, so an empty pool with nothing
            // selected reports the no-selection message.
            if (SelectedEmployee == null)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.AVAILABLE_EMPLOYEE_ADDED_FOR_DELIVERY);
                return CommandResult.Cancelled;
            }

            else if (employeeList.Count == 0)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.EMPLOYEE_NOT_AVAILABLE_TO_SELECT);
                return CommandResult.Cancelled;
            }


            if (SelectedEmployee != null)
            {
                // Insert comes before Remove, and both act on the same object reference taken from
                // EmployeeList during row selection.
                employeeAvailableList.Insert(0, SelectedEmployee);
                employeeList.Remove(SelectedEmployee);

                // Both lists changed, so both are passed through the same post-move call.
                employeeList.RenderingUIListAfterEmployeeAddedRemovedAsAvailable();
                employeeAvailableList.RenderingUIListAfterEmployeeAddedRemovedAsAvailable();

                // Raising the row-list names makes bindings re-read the getters, which build new
                // row lists from the current contents.
                OnPropertyChanged("EmployeeAvailableDataGridList");
                OnPropertyChanged("EmployeeDataGridList");

                // Without this reset, a second Add command with no new row selection would insert
                // the same employee into the available list again, while the Remove on the pool
                // would find nothing.
                SelectedEmployee = null;
            }

            return CommandResult.Success;

        }


        /// <summary>
        /// This mirrors AddSelectedEmployeeToAvailableList, with the same two check-state guards
        /// first, then the null-selection check, then the empty-available-list check; each failure
        /// shows a message and returns Cancelled.
        /// </summary>
        public virtual CommandResult RemoveSelectedEmpFromAvailableList()
        {
            //Validate Check Status During Check Edit
            if (this.OpsContext.OpsProcessor.CheckSession != null && this.OpsContext.OpsProcessor.CheckSession.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.CHECK_OPERATION_NOT_PERMITTED_AFTER_CHK_CLOSE);
                return CommandResult.Cancelled;
            }

            if (this.OpsContext.OpsProcessor.CheckSession != null && this.OpsContext.OpsProcessor.CheckSession.GuestCheck.ReopenedFromCheckNum > 0)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.MULTIPLE_TRANSACTION_ON_REOPEN_CHECK_NOT_ALLOWED);
                return CommandResult.Cancelled;
            }


            if (SelectedEmployeeToRemove == null)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.EMPLOYEE_REMOVED_FROM_AVAILABLE_LIST);
                return CommandResult.Cancelled;
            }

            else if (employeeAvailableList.Count == 0)
            {
                this.OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.EMPLOYEE_NOT_ADDED_TO_REMOVE);
                return CommandResult.Cancelled;
            }

            if (SelectedEmployeeToRemove != null)
            {
                // The removed employee goes back to the top of the pool grid.
                employeeList.Insert(0, SelectedEmployeeToRemove);
                employeeAvailableList.Remove(SelectedEmployeeToRemove);

                employeeList.RenderingUIListAfterEmployeeAddedRemovedAsAvailable();
                employeeAvailableList.RenderingUIListAfterEmployeeAddedRemovedAsAvailable();

                OnPropertyChanged("EmployeeAvailableDataGridList");
                OnPropertyChanged("EmployeeDataGridList");

                // This is cleared so that a repeated Remove command with no new selection stops at
                // the null check instead of inserting a duplicate into the pool.
                SelectedEmployeeToRemove = null;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// The setter raises EmployeeList even when the same reference is assigned, but it does not
        /// raise EmployeeDataGridList.
        /// </summary>
        public EmployeeInfoList EmployeeList
        {
            get { return employeeList; }
            set
            {
                if (employeeList != value)
                {
                    employeeList = value;
                }
                OnPropertyChanged("EmployeeList");
            }

        }

        public bool ShowNextButton { get; set; }
        public bool ShowPrevButton { get; set; }

        public CGwReceptacleDetail ReceptacleDetail { get; set; }

        public string EmployeeNumberHeader
        {
            // Each read calls GetString with the current LanguageId, so a language change shows on
            // the next read without rebuilding the caption objects.
            get { return employeeNumberHeader.GetString(LanguageId); }
        }
        public string LastNameHeader
        {
            get { return lastNameHeader.GetString(LanguageId); }
        }
        public string FirstNameHeader
        {
            get { return firstNameHeader.GetString(LanguageId); }
        }
        public string RevCtrHeader
        {
            get { return revCtrHeader.GetString(LanguageId); }
        }
        public string Edit
        {
            get { return edit.GetString(LanguageId); }
        }
        public string Clear
        {
            get { return clear.GetString(LanguageId); }
        }
        public string Filter
        {
            get { return filter.GetString(LanguageId); }
        }
        public string TotalEmployeesLabel
        {
            get { return totalEmployeesLabel.GetString(LanguageId); }
        }
        public string DisplayedLabel
        {
            get { return displayedLabel.GetString(LanguageId); }
        }
        /// <summary>
        /// Compared with "FirstName" and "LastName" in OnProcessCommand to choose which filter
        /// field typed characters are appended to.
        /// </summary>
        public string SelectedControls { get; set; }

        public string AvailableNameLabel
        {
            get { return availableLabel.GetString(LanguageId); }
        }

        //Delivery
        public string Add
        {
            get { return add.GetString(LanguageId); }
        }
        public string Remove
        {
            get { return remove.GetString(LanguageId); }
        }
        public string Save
        {
            get { return save.GetString(LanguageId); }
        }
        public string Cancel
        {
            get { return cancel.GetString(LanguageId); }
        }

        public EmployeeInfoList EmployeeAvailableList
        {
            get { return employeeAvailableList; }
            // Unlike the EmployeeList setter, this one assigns and raises the notification with no
            // reference comparison.
            set { employeeAvailableList = value; OnPropertyChanged("EmployeeAvailableList"); }
        }

        /// <summary>
        /// Builds a new row list on every read. Each row id is EmployeeId as a string, and the
        /// DataGridRowSelected handler matches command.Arguments against that id. Example:
        /// EmployeeId 42 gives id "42", with columns for number, last name and first name in that
        /// order.
        /// </summary>
        public List<DataGridRow> EmployeeAvailableDataGridList
        {
            get
            {
                List<DataGridRow> employeeList = new List<DataGridRow>();

                foreach (EmployeeInfo emp in EmployeeAvailableList)
                {
                    DataGridRow dgr = new DataGridRow();

                    dgr.id = emp.EmployeeId.ToString();
                    dgr.columns.Add(emp.EmployeeNumber);
                    dgr.columns.Add(emp.LastName);
                    dgr.columns.Add(emp.FirstName);

                    employeeList.Add(dgr);
                }

                return employeeList;
            }
        }

        /// <summary>
        /// Same row layout as EmployeeAvailableDataGridList, taken from the pool, so a row id from
        /// either grid can be looked up in both lists.
        /// </summary>
        public List<DataGridRow> EmployeeDataGridList
        {
            get
            {
                List<DataGridRow> employeeList = new List<DataGridRow>();

                foreach (EmployeeInfo emp in EmployeeList)
                {
                    DataGridRow dgr = new DataGridRow();

                    dgr.id = emp.EmployeeId.ToString();
                    dgr.columns.Add(emp.EmployeeNumber);
                    dgr.columns.Add(emp.LastName);
                    dgr.columns.Add(emp.FirstName);

                    employeeList.Add(dgr);
                }

                return employeeList;
            }
        }

        /// <summary>
        /// Creates one TransTextString per caption; the string getters dereference these fields, so
        /// each one has to be set here before any binding reads them.
        /// </summary>
        protected virtual void InitTranslatableContent()
        {
            TranslatableTitle = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.OPS_SPECIALDIALOGUE_EMPLOYEE_AVAILABILITY, translatedText);
            employeeNumberHeader = new TransTextString(OpsText.ESelectEmployeeIds.EMPLOYEE_NUMBER, translatedText);
            lastNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.LAST_NAME, translatedText);
            firstNameHeader = new TransTextString(OpsText.ESelectEmployeeIds.FIRST_NAME, translatedText);
            revCtrHeader = new TransTextString(OpsText.ESelectEmployeeIds.REV_CTR, translatedText);
            edit = new TransTextString(OpsText.EPMCTEXTIds.OPS_PMC_EDIT, translatedText);
            clear = new TransTextString(OpsText.EPMCTEXTIds.OPS_PMC_CLEAR, translatedText);
            filter = new TransTextString(OpsText.EPMCTEXTIds.OPS_PMC_FILTER, translatedText);
            totalEmployeesLabel = new TransTextString(OpsText.ESelectEmployeeIds.TOTAL_EMPLOYEES, translatedText);
            displayedLabel = new TransTextString(OpsText.ESelectEmployeeIds.DISPLAYED, translatedText);
            availableLabel = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.OPS_SPECIALDIALOGUE_AVAILABLE, translatedText);
            add = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.OPS_SPECIALDIALOGUE_ADD, translatedText);
            remove = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.OPS_SPECIALDIALOGUE_REMOVE, translatedText);
            save = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.OPS_SPECIALDIALOGUE_BUTTON_SAVE, translatedText);
            cancel = new TransTextString(OpsText.ESPECIALDIALOGUETEXTIds.OPS_SPECIALDIALOGUE_BUTTON_CANCEL, translatedText);
        }

        /// <summary>
        /// A false return keeps the dialog open: Success is not set and the request is not closed,
        /// although the status popup has already been ended.
        /// </summary>
        protected virtual bool OnOk()
        {
            return true;
        }

        protected virtual bool OnCancel()
        {
            return true;
        }

        #region member function: ICommandProcessor
        void ICommandProcessor.Initialize()
        {
            // Do nothing
        }
        void ICommandProcessor.Shutdown()
        {
            // Do nothing
        }
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            return OnProcessCommand(command);
        }
        #endregion

        /// <summary>
        /// Always returns Success, including when an add or remove was cancelled; those outcomes
        /// reach the user only through the messages shown by those methods.
        /// </summary>
        protected virtual CommandResult OnProcessCommand(OpsCommand command)
        {
            // Timer ticks are left out so they do not raise ProcessingCommand on every tick.
            if (command.Command != OpsCommandType.Timer)
                OnPropertyChanged("ProcessingCommand");

            // Keyboard commands go to the buffer first; only other commands reach the dialog and
            // list handling in the else branch.
            if (m_KeyboardBuffer != null &&
                m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);

                // For typed characters while a name filter field is selected, the buffer is
                // rebuilt as the filter's stored value plus the new text. Example:
                // Filter.FirstName "Jo" and typed "h" give "Joh".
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

                // EntryArea mirrors the buffer's displayed text after each keyboard command,
                // including after the filter rebuild above.
                EntryArea = m_KeyboardBuffer.DisplayedText;
                OnPropertyChanged("EntryArea");
            }
            else
            {
                if (command.Command == OpsCommandType.MagCard)
                {
                    // Card swipes are ignored while this request is active
                }
                else if (command.Command == OpsCommandType.DialogOk)
                {
                    // If OkToClose refuses, the dialog stays open and the command still counts as
                    // handled.
                    if (!OkToClose())
                        return CommandResult.Success;

                    OpsContext.OpsProcessor.EndStatusPopup(null);
                    if (OnOk())
                    {
                        Success = true;
                        CloseCurrentRequest();
                    }
                }
                else if (command.Command == OpsCommandType.DialogCancel)
                {
                    // The cancel path matches the OK path, except that Success is set to false
                    // before closing.
                    if (!OkToCancel())
                        return CommandResult.Success;

                    OpsContext.OpsProcessor.EndStatusPopup(null);
                    if (OnCancel())
                    {
                        Success = false;
                        CloseCurrentRequest();
                    }
                }
                else if (command.Command == OpsCommandType.AddDeliveryEmployee)
                {
                    // The CommandResult is discarded, so a refused add leaves the request open
                    // with only the error message shown.
                    AddSelectedEmployeeToAvailableList();
                }
                else if (command.Command == OpsCommandType.RemoveDeliveryEmployee)
                {
                    RemoveSelectedEmpFromAvailableList();
                }

                else if (command.Command == OpsCommandType.DataGridRowSelected)
                {
                    // The pool is searched first, then the available list. If command.Arguments
                    // matches neither list, both selections keep their previous values.
                    bool isEmpAvailableToAdd = false;

                    if (command.Arguments != null)
                    {
                        foreach (EmployeeInfo emp in EmployeeList)
                        {
                            if (emp.EmployeeId.ToString() == command.Arguments)
                            {
                                SelectedEmployee = emp;
                                SelectedEmployeeToRemove = null;

                                isEmpAvailableToAdd = true;

                                break;
                            }
                        }

                        if (!isEmpAvailableToAdd)
                        {
                            foreach (EmployeeInfo emp in employeeAvailableList)
                            {
                                if (emp.EmployeeId.ToString() == command.Arguments)
                                {
                                    SelectedEmployeeToRemove = emp;
                                    SelectedEmployee = null;
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (command.Command != OpsCommandType.ClearKey && command.Command != OpsCommandType.LocalActivity)
                {
                    if (m_KeyboardBuffer != null)
                        HandleCommonCommands(command);
                    else if (command.Command != OpsCommandType.Timer)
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
