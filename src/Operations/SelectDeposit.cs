/*
 * Drives the deposit search page: it holds a filtered VirtualDepositInfoList, fills its filter
 * from keyboard prompts, and opens a ReturnDepositDialog for the chosen deposit. When built with a
 * deposit id, it fetches that deposit at once. On a hit it opens the dialog directly and
 * suppresses the search dialog; on a miss it reports the error and falls back to a one-year date
 * range. The page registers itself in OperationData under DepositKey and refreshes its list
 * whenever it is reactivated. It clears the processor's deposit details when cancelled or closed,
 * and Print sends the selected deposit or the whole list to the printer.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Operations
{
    class SelectDeposit : BaseOperations
    {
        public object SelectedControl { get; set; }
        public static string DepositKey = "DepositData";
        
        private string m_Description;
        private string m_DepositAmount;
        private VirtualDepositInfoList m_DepositList;
        /// <summary>
        /// A value of -1 means no deposit is selected: Print then prints the whole list, and
        /// GetSelectedDepositAndOpenNewPage opens nothing.
        /// </summary>
        private int m_SelectedIndex = -1;

        /// <summary>
        /// Names the filter field that raised the keyboard command. ProcessKeyBoardCommand matches
        /// it against fixed strings and does nothing for any other value.
        /// </summary>
        public string Sender = string.Empty;
        public bool ShowSearchDialog = true;  // for input dealing when the Ticket # search return nothing

        #region Constructors

        public SelectDeposit(OpsProcessor op, string depositId)
        {
            Initialize(op, depositId);

            #region Datacapture OperationData initialization

            if (OperationData == null)
            {
                OperationData = new Dictionary<string, object>();
            }

            // Dictionary.Add throws if DepositKey is already present in OperationData.
            OperationData.Add(DepositKey, this);

            #endregion
        }
      
        public override void Reactivated()
        {
            base.Reactivated();
            
            // Refreshes the list when the page becomes active again, such as after the return
            // dialog it opened closes, so edited deposits show current data.
            m_DepositList.Refresh();
        }

        #endregion Constructors

        #region Properties

        public override string SystemTemplate
        {
            get
            {
                // Handheld terminals use their own template.
                if (!OP.IsHandheldTerminal)
                {
                    return "Operations.Deposit.SelectDeposit";
                }
                else {
                    return "Operations.Deposit.HHT.SelectDeposit";
                }
            }
        }

        public override string Title
        {
            get
            {
                return OP.Text.GetString(EEditDepositsIds.Deposits, OP.CurrentLangId);
            }
        }

        public string EditButtonText
        {
            get
            {
                return OP.Text.GetString(Elmetor.Ops.OpsText.EPMCTEXTIds.EDIT, OP.CurrentLangId);
            }
        }

        public VirtualDepositInfoList DepositList
        {
            get { return m_DepositList; }
            set { m_DepositList = value; OnPropertyChanged("DepositList"); }
        }

        public int SelectedDepositIndex
        {
            get { return m_SelectedIndex; }
            // Change notification fires only when the value actually changes, and the two string
            // properties below follow the same rule.
            set { if (m_SelectedIndex != value) { m_SelectedIndex = value; OnPropertyChanged("SelectedDepositIndex"); } }
        }

        public string DepositAmount
        {
            get { return m_DepositAmount; }
            set { if (m_DepositAmount != value) { m_DepositAmount = value; OnPropertyChanged("DepositAmount"); } }
        }

        public string Description
        {
            get { return m_Description; }
            set { if (m_Description != value) { m_Description = value; OnPropertyChanged("Description"); } }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Always reports success, and command types not listed here are ignored.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.PopupAlphaNumericKeyboard:
                    ProcessKeyBoardCommand();
                    break;
                
                case OpsCommandType.DialogCancel:
                    OP.m_DepositDetails.Clear();
                    ClosePage();
                    break;
               
                case OpsCommandType.RefundDeposit:
                    // The page is closed first and the return dialog opened after, using the
                    // selection this instance still holds.
                    ClosePage();
                    
                    GetSelectedDepositAndOpenNewPage();
                    break;
                case OpsCommandType.PrintDeposit:           
                    Print();
                    break;
                case OpsCommandType.OperationCommand:     
                    // Re-runs the fetch with whatever filter values are currently set.
                    DepositList.FetchDeposits();
                    break;
            }

            return CommandResult.Success;
		}
		/// <summary>
		/// Uses an alpha prompt for the name and description fields and a numeric prompt for phone,
		/// deposit id and check number. A value reaches the filter only when the prompt run returns
		/// true, and for alpha prompts only when the value is not null.
		/// </summary>
		public void ProcessKeyBoardCommand() {

			AlphaRequest request = new AlphaRequest();

			if (Sender == "FirstName") {
				request.Init(OpsContext.OpsProcessor.Text, EEditDepositsIds.FilterFirstName, EEditDepositsIds.CaptionFirstName);
				if (OpsContext.OpsProcessor.RunRequest(request) && request.Value != null) {
					DepositList.Filter.CustomerFirstName = request.Value;
				}
			}
			else if (Sender == "LastName") {
				request.Init(OpsContext.OpsProcessor.Text, EEditDepositsIds.FilterLastName, EEditDepositsIds.CaptionLastName);
				if (OpsContext.OpsProcessor.RunRequest(request) && request.Value != null) {
					DepositList.Filter.CustomerLastName = request.Value;
				}
			}
			else if (Sender == "Phone") {
				NumericRequest numericRequest = new NumericRequest();
				numericRequest.Init(OpsContext.OpsProcessor.Text, EEditDepositsIds.FilterPhone, EEditDepositsIds.CaptionPhone);
				// Caps numeric entry at fourteen digits, and the value is stored in the filter as
				// its string form.
				numericRequest.Maximum = 99999999999999;
				numericRequest.BufferLength = 14;
				if (OpsContext.OpsProcessor.RunRequest(numericRequest)) {
					DepositList.Filter.CustomerPhone = numericRequest.Value.ToString();
				}
			}
			else if (Sender == "DepositID") {
				NumericRequest numericRequest = new NumericRequest();
				numericRequest.Init(OpsContext.OpsProcessor.Text, EEditDepositsIds.FilterDepositId, EEditDepositsIds.CaptionDepositId);
				numericRequest.Maximum = 99999999999999;
				numericRequest.BufferLength = 14;
				if (OpsContext.OpsProcessor.RunRequest(numericRequest)) {
					DepositList.Filter.DepositId = numericRequest.Value.ToString();
				}
			}
			else if (Sender == "CheckNumber") {
				NumericRequest numericRequest = new NumericRequest();
				numericRequest.Init(OpsContext.OpsProcessor.Text, EEditDepositsIds.FilterCheckNumber, EEditDepositsIds.CaptionCheckNumber);
				numericRequest.Maximum = 99999999999999;
				numericRequest.BufferLength = 14;
				if (OpsContext.OpsProcessor.RunRequest(numericRequest)) {
					DepositList.Filter.CheckNumber = numericRequest.Value.ToString();
				}
			}
			else if (Sender == "Description") {
				request.Init(OpsContext.OpsProcessor.Text, EEditDepositsIds.FilterDescription, EEditDepositsIds.CaptionDescription);
				if (OpsContext.OpsProcessor.RunRequest(request) && request.Value != null) {
					DepositList.Filter.Description = request.Value;
				}

			}
		}

		#endregion Commands

		public event EventHandler Closing;

		public override void Close()
        {
            // Closing subscribers are notified before deposit details are cleared and the base
            // close runs.
            if (Closing != null) Closing(this, EventArgs.Empty);

            OP.m_DepositDetails.Clear();

            base.Close();
        }

        #region Init Methods

        private void Initialize(OpsProcessor op, string depositId)
        {
            this.OpsProcessor = op;

            m_DepositList = new VirtualDepositInfoList(op, this.DS, OpsContext.CurrentLangId);
            m_DepositList.Filter.DepositId = depositId;
            // A non-empty deposit id triggers an immediate lookup with both date bounds set to
            // DateTime.MinValue. Those bounds are replaced by a one-year range if nothing is
            // found.
            if (depositId != null && depositId.Length > 0)
            {
                m_DepositList.Filter.StartDateTime = System.DateTime.MinValue;
                m_DepositList.Filter.EndDateTime = System.DateTime.MinValue;
                m_DepositList.FetchDeposits();

                if (m_DepositList.FilteredCount > 0)
                {
                    // Sets the field directly, so no change notification is raised during
                    // construction, and the first match is the one opened.
                    m_SelectedIndex = 0;

                    GetSelectedDepositAndOpenNewPage();
                    ShowSearchDialog = false;
                    return;
                }

                
                OpsContext.OpsProcessor.ShowError(OpsContext.OpsTranslatedText.GetString(EErrorIds.DepositNotFound));

                // Today.AddDays(1) is midnight at the end of today, so the range runs from a year
                // ago up to the end of today.
                m_DepositList.Filter.StartDateTime = System.DateTime.Today.AddYears(-1);
                m_DepositList.Filter.EndDateTime = System.DateTime.Today.AddDays(1);
            }
        }
        #endregion

        /// <summary>
        /// Requires a selected index, and nothing opens if the list yields no record for it. The
        /// dialog receives the index, the list itself and a DepositInfo built from the record's
        /// deposit id.
        /// </summary>
        public void GetSelectedDepositAndOpenNewPage()
        {
            // carry the selected deposit information from the SelectDeposit page to the ReturnDepositDialog page
            DepositInfo depositInfo = null;
            //open to edit the selected deposit
            if (SelectedDepositIndex >= 0 && DepositList != null)
            {
                DbDepositDetail depositRecord = m_DepositList.GetSelectedDepositDef(m_SelectedIndex);
                if (depositRecord == null)
                {
                    return;
                }
                depositInfo = new DepositInfo(depositRecord.Data.mDepositId, OpsContext, OP.DataStore, OpsContext.CurrentLangId);
                
            }
                  
            // open the ReturnDepositDialog page for the selected deposit
            if (depositInfo != null)
            {
                ReturnDepositDialog returnDeposit = new ReturnDepositDialog(SelectedDepositIndex, OP, depositInfo, DepositList);

                BaseOperations.OpenNewPage(OP, returnDeposit);
            }
        }

        /// <summary>
        /// Returns the text unchanged when it is empty or parses as a whole number from 0 to
        /// 99999999999999 using the processor's number format. Otherwise it shows the parse error
        /// and returns an empty string so the box is cleared.
        /// </summary>
        public string ValidateNumericTextBox(string Value)
        {
            long v = 0;
            CommandResult cr = CommandResult.Success;
            if (Value != string.Empty)
            {
                cr = Utility.ReadLongNumericValue(Value, 0, 99999999999999, ref v, this.OpsContext.OpsProcessor.OpsNumberFormatInfo);
                if (cr.IsFailed)
                {
                    this.OpsContext.OpsProcessor.ShowError(cr);
                    return string.Empty;
                }
            }
            return Value;
        }

        private void Print()
        {
            // Nothing prints for a missing or empty list.
            if (DepositList == null || DepositList.Count == 0)
            {
                return;
            }

            List<DbDepositDetail> deposits = new List<DbDepositDetail>();
            // With a selection only that deposit prints. With none (-1), every deposit in the list
            // prints, skipping any index that yields no record.
            if (SelectedDepositIndex >= 0 && DepositList != null)
            {
                DbDepositDetail deposit = m_DepositList.GetSelectedDepositDef(m_SelectedIndex);
                if (deposit != null)
                {
                    deposits.Add(deposit);
                }
            }
            else {
                for (int i = 0; i < m_DepositList.Count; i++)
                {
                    DbDepositDetail deposit = m_DepositList.GetSelectedDepositDef(i);
                    if (deposit != null)
                    {
                        deposits.Add(deposit);
                    }
                }
            }

            if (deposits.Count > 0) {
                // Printing goes through the processor's current check session.
                DepositsPrinting.Print(OP.CheckSession, deposits);
            }
        }
    }
}
