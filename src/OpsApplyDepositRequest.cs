/*
 * Collects the customer details and amount for a deposit in a dialog that renders through the
 * "Request.ApplyDeposit" template. Each field setter raises its own change notification, and the
 * setters of the four required customer fields also raise one for IsEntryValid so bound controls
 * can re-evaluate it. ProcessKeyBoardCommand reads the Sender string to pick which field to edit.
 * It runs an alphanumeric or numeric entry dialog through OpsContext.OpsProcessor, stores the
 * result and copies it into the keyboard buffer of SelectedControl through SetBuffer. OkToClose
 * shows an error and refuses when required fields are empty or the amount is out of range.
 */
using System;
using System.Diagnostics;

using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// A request for accepting deposit
    /// </summary>
    public class OpsApplyDepositRequest : OpsCustomRequest
    {
        /// <summary>
        /// Text source passed to every TransTextString built in InitTranslatableContent; the header
        /// fields below are created once and resolved again for LanguageId on each property read.
        /// </summary>
        private TranslatedText _TranslatedText;
        private ITranslatableString _LastNameHeader;
        private ITranslatableString _FirstNameHeader;
        private ITranslatableString _AddressHeader;
        private ITranslatableString _PhoneHeader;
        private ITranslatableString _AltPhoneHeader;
        private ITranslatableString _DescriptionHeader;
        private ITranslatableString _DepositAmountHeader;
        private ITranslatableString _NotesHeader;

        private string _CustomerFirstName;
        private string _CustomerLastName;
        private string _CustomerAddress1;
        private string _CustomerPhone;
        private string _CustomerAltPhone;
        private string _Description;
        /// <summary>
        /// Names the field that the next ProcessKeyBoardCommand call edits, matched
        /// case-sensitively against "FirstName", "LastName", "Address", "Description", "Notes",
        /// "Phone" and "AltPhone"; any other value, including the empty default, edits nothing.
        /// </summary>
        public string Sender = string.Empty;
        /// <summary>
        /// Null until assigned; IsEntryValid counts null as invalid and DepositAmountString turns
        /// it into an empty string.
        /// </summary>
        private Amount _DepositAmount;
        string _Notes;

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tt"></param>
        public OpsApplyDepositRequest(TranslatedText tt)
            : base("ApplyDepositDialog", default(Glyph), null, null, null)
        {
            // InitTranslatableContent runs last because it needs _TranslatedText; every header
            // property dereferences a field that only that method assigns.
            RequestType = OpsRequestType.ApplyDeposit;
            ResourceName = "ApplyDepositDialog";
            TemplateName = "Request.ApplyDeposit";
            _TranslatedText = tt;
            InitTranslatableContent();
        }
        #endregion

        #region Public Properties

        public string LastNameHeader
        {
            // Resolved on each read rather than cached, so a change of LanguageId shows the new
            // language without rebuilding the header objects.
            get { return _LastNameHeader.GetString(LanguageId); }
        }

        public string FirstNameHeader
        {
            get { return _FirstNameHeader.GetString(LanguageId); }
        }
      
        public string AddressHeader
        {
            get { return _AddressHeader.GetString(LanguageId); }
        }

        public string PhoneHeader
        {
            get { return _PhoneHeader.GetString(LanguageId); }
        }

        public string AltPhoneHeader
        {
            get { return _AltPhoneHeader.GetString(LanguageId); }
        }

        public string DescriptionHeader
        {
            get { return _DescriptionHeader.GetString(LanguageId); }
        }

        public string AmountHeader
        {
            get { return _DepositAmountHeader.GetString(LanguageId); }
        }

        public string NotesHeader
        {
            get { return _NotesHeader.GetString(LanguageId); }
        }

        /// <summary>
        /// Selected Control
        /// </summary>
        public object SelectedControl { get; set; }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the title and one header per column from the deposit text ids; adding a column
        /// needs a field here as well as a property, or its getter throws on a null field.
        /// </summary>
        private void InitTranslatableContent()
        {
            TranslatableTitle = new TransTextString(OpsText.EEditDepositsIds.HEADER_ADD_DEP, _TranslatedText);
            _LastNameHeader = new TransTextString(OpsText.EEditDepositsIds.COL_LAST_NAME, _TranslatedText);
            _FirstNameHeader = new TransTextString(OpsText.EEditDepositsIds.COL_FIRST_NAME, _TranslatedText);
            _AddressHeader = new TransTextString(OpsText.EEditDepositsIds.COL_ADDRESS, _TranslatedText);
            _PhoneHeader = new TransTextString(OpsText.EEditDepositsIds.COL_PHONE, _TranslatedText);
            _AltPhoneHeader = new TransTextString(OpsText.EEditDepositsIds.COL_ALT_PHONE, _TranslatedText);
            _DescriptionHeader = new TransTextString(OpsText.EEditDepositsIds.COL_DESCRIPTION, _TranslatedText);
            _DepositAmountHeader = new TransTextString(OpsText.EEditDepositsIds.COL_DEP_AMT, _TranslatedText);
            _NotesHeader = new TransTextString(OpsText.EEditDepositsIds.COL_NOTES, _TranslatedText);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Determine if the entry is valid
        /// </summary>
        public bool IsEntryValid
        {
            // The four required customer fields must be non-empty and the amount set and non-zero;
            // an amount that has not been set yet counts as invalid.
            get { return (!String.IsNullOrEmpty(CustomerFirstName) && !String.IsNullOrEmpty(CustomerLastName)
                        && !String.IsNullOrEmpty(CustomerPhone) && !String.IsNullOrEmpty(CustomerAddress1) && DepositAmount != null && DepositAmount.Value != 0); }
        }

        public string CustomerFirstName
        {
            get 
            {
                return _CustomerFirstName; 
            }
            // IsEntryValid is raised as well because first name is one of its four required
            // fields; last name, address and phone do the same.
            set 
            { _CustomerFirstName = value;
            OnPropertyChanged("CustomerFirstName");
            OnPropertyChanged("IsEntryValid");
            }
        }

        public string CustomerLastName
        {
            get
            {
                return _CustomerLastName;
            }
            set
            {
                _CustomerLastName = value;
                OnPropertyChanged("CustomerLastName");
                OnPropertyChanged("IsEntryValid");
            }
        }

        public string CustomerAddress1
        {
            get
            {
                return _CustomerAddress1;
            }
            set
            {
                _CustomerAddress1 = value;
                OnPropertyChanged("CustomerAddress1");
                OnPropertyChanged("IsEntryValid");
            }
        }

        public string CustomerPhone
        {
            get
            {
                return _CustomerPhone;
            }
            set
            {
                _CustomerPhone = value;
                OnPropertyChanged("CustomerPhone");
                OnPropertyChanged("IsEntryValid");
            }
        }

        public string CustomerAltPhone
        {
            get
            {
                return _CustomerAltPhone;
            }
            set
            {
                // Alternate phone is optional, so only its own notification is raised and validity
                // is not re-evaluated.
                _CustomerAltPhone = value;
                OnPropertyChanged("CustomerAltPhone");
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }

        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
                OnPropertyChanged("Notes");
            }
        }

        public Amount DepositAmount
        {
            get
            {
                return _DepositAmount;
            }
            set
            {
                // Only DepositAmount is announced here; IsEntryValid and DepositAmountString are
                // not raised by this setter, so bindings to them refresh only when something else
                // raises them.
                _DepositAmount = value;
                OnPropertyChanged("DepositAmount");
            }
        }
        public string DepositAmountString
        {
            get
            {
                if (_DepositAmount == null)
                {
                    return string.Empty;
                }
                // Formatted by the Amount itself, so the display follows its currency formatting
                // rather than a format chosen here.
                return _DepositAmount.CurrencyString;
            }
        }
        public string DisplayDepositDate
        {
            get
            {
                // A fixed CSS declaration for the template, so the deposit-date element is always
                // hidden in this dialog.
                return "display:none";
            }
        }

        /// <summary>
        /// Process keyboard 
        /// </summary>
        public void ProcessKeyBoardCommand()
        {
            // One alphanumeric dialog is built up front for the five text branches; the two phone
            // branches build a NumericRequest of their own instead.
            AlphaRequest _dialog = new AlphaRequest();
            _dialog.ResetAfterFirstKey = false;

            // Each branch prefills the dialog with the current value, so the operator edits the
            // existing text rather than retyping it.
            if (Sender == "FirstName")
            {
                _dialog.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_FIRST_NAME,
                                                        OpsText.EEditDepositsIds.COL_FIRST_NAME);
                _dialog.InitialValue = CustomerFirstName;
                // Names are capped at 40 characters; address, description and notes allow 100.
                _dialog.BufferLength = 40;

                // The field changes only when the dialog succeeds and returns a value, so a
                // cancelled entry leaves both the property and the keyboard buffer as they were.
                if (OpsContext.OpsProcessor.RunRequest(_dialog) && _dialog.Value != null)
                {
                    CustomerFirstName = _dialog.Value;
                    // Keeps the on-screen buffer of the selected control in step with the property
                    // just set; with no SelectedControl this does nothing.
                    SetBuffer(CustomerFirstName);
                }
            }
            else if (Sender == "LastName")
            {
                _dialog.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_LAST_NAME,
                                                        OpsText.EEditDepositsIds.COL_LAST_NAME);
                _dialog.InitialValue = CustomerLastName;
                _dialog.BufferLength = 40;

                if (OpsContext.OpsProcessor.RunRequest(_dialog) && _dialog.Value != null)
                {
                    CustomerLastName = _dialog.Value;
                    SetBuffer(CustomerLastName);
                }
            }
            else if (Sender == "Address")
            {
                _dialog.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_ADDRESS,
                                                        OpsText.EEditDepositsIds.COL_ADDRESS);
                _dialog.InitialValue = CustomerAddress1;
                _dialog.BufferLength = 100;

                if (OpsContext.OpsProcessor.RunRequest(_dialog) && _dialog.Value != null)
                {
                    CustomerAddress1 = _dialog.Value;
                    SetBuffer(CustomerAddress1);
                }
            }
            else if (Sender == "Description")
            {
                _dialog.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_DESCRIPTION,
                                                        OpsText.EEditDepositsIds.COL_DESCRIPTION);
                _dialog.InitialValue = this.Description;
                _dialog.BufferLength = 100;

                if (OpsContext.OpsProcessor.RunRequest(_dialog) && _dialog.Value != null)
                {
                    this.Description = _dialog.Value;
                    SetBuffer(Description);
                }
            }
            else if (Sender == "Notes")
            {
                _dialog.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_NOTES,
                                                        OpsText.EEditDepositsIds.COL_NOTES);
                _dialog.InitialValue = this.Notes;
                _dialog.BufferLength = 100;

                if (OpsContext.OpsProcessor.RunRequest(_dialog) && _dialog.Value != null)
                {
                    this.Notes = _dialog.Value;
                    SetBuffer(Notes);
                }
            }
            else if (Sender == "Phone")
            {
                NumericRequest _dialog2 = new NumericRequest();
                _dialog2.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_PHONE,
                                                        OpsText.EEditDepositsIds.COL_PHONE);

                // Fourteen nines, matching BufferLength 14 and the upper bound in
                // ValidateNumericTextBox.
                _dialog2.Maximum = 99999999999999;
                // Empty text becomes null because Convert.ToInt64 returns 0 for a null string but
                // throws FormatException for ""; for example "" gives 0 and "5551234" gives
                // 5551234.
                _dialog2.InitialValue = Convert.ToInt64((this.CustomerPhone == string.Empty) ? null : this.CustomerPhone);
                _dialog2.BufferLength = 14;
                // A value of 0 counts as no entry, so cancelling or entering 0 keeps the previous
                // phone number.
                if (OpsContext.OpsProcessor.RunRequest(_dialog2) && _dialog2.Value != 0)
                {
                    // Stored as typed (Text), so leading zeros typed by the user are kept.
                    CustomerPhone = _dialog2.Text;
                    SetBuffer(CustomerPhone);
                }
            }
            else if (Sender == "AltPhone")
            {
                NumericRequest _dialog2 = new NumericRequest();
                _dialog2.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ENTER_PHONE,
                                                        OpsText.EEditDepositsIds.COL_PHONE);

                _dialog2.Maximum = 99999999999999;
                // Uses the same prompt and header text ids as the main phone branch and follows
                // the same empty-to-zero and zero-means-unchanged rules.
                _dialog2.InitialValue = Convert.ToInt64((this.CustomerAltPhone == string.Empty) ? null : this.CustomerAltPhone);
                _dialog2.BufferLength = 14;
                if (OpsContext.OpsProcessor.RunRequest(_dialog2) && _dialog2.Value != 0)
                {
                    CustomerAltPhone = _dialog2.Text;
                    SetBuffer(CustomerAltPhone);
                }
            }
        }

        /// <summary>
        /// Set tyhis buffer
        /// </summary>
        /// <param name="value"></param>
        public void SetBuffer(string value)
        {
            // create default command processing buffer
            if (SelectedControl != null)
            {
                // Buffers live in m_keyBuffers keyed by the control's hash code, are created on
                // first use, and the one found becomes the current m_KeyboardBuffer.
                int controlHashCode = SelectedControl.GetHashCode();
                object keyBufferAsObject = m_keyBuffers[controlHashCode];

                if (keyBufferAsObject == null)
                {
                    keyBufferAsObject = new KeyboardBuffer();
                    m_keyBuffers[controlHashCode] = keyBufferAsObject;
                }
                m_KeyboardBuffer = keyBufferAsObject as KeyboardBuffer;
                // The buffer is rewritten only when its text differs, so a value that already
                // matches leaves the buffer untouched.
                if (m_KeyboardBuffer.Text != value)
                {
                    m_KeyboardBuffer.Reset();
                    m_KeyboardBuffer.Add(value);
                }
            }
        }
        /// <summary>
        /// Looks up or creates the control's buffer the same way SetBuffer does, then caps its key
        /// count; it also makes that buffer current, and a null control throws on GetHashCode.
        /// </summary>
        public void SetBufferSize(object control, int bufferSize)
        {
            int controlHashCode = control.GetHashCode();
            object keyBufferAsObject = m_keyBuffers[controlHashCode];

            if (keyBufferAsObject == null)
            {
                keyBufferAsObject = new KeyboardBuffer();
                m_keyBuffers[controlHashCode] = keyBufferAsObject;
            }
            m_KeyboardBuffer = keyBufferAsObject as KeyboardBuffer;
            m_KeyboardBuffer.KeyboardMaxCount = bufferSize;
        }

        /// <summary>
        /// Validate Numerical key board buffer
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public string ValidateNumericTextBox(string Value)
        {
            // Parses Value as a long from 0 to 99999999999999 using the processor's number format;
            // the parsed number in test is not returned.
            long test = 0;
            bool MsgShown = false;

            CommandResult cr = CommandResult.Success; 
            cr = Utility.ReadLongNumericValue(Value, 0, 99999999999999, ref test, OpsContext.OpsProcessor.OpsNumberFormatInfo);
            
            if (cr.IsFailed)
            {
                OpsContext.OpsProcessor.ShowError(cr);
                MsgShown = true;
            }

            // The buffer is cleared and "" returned only when parsing failed, Value is non-empty
            // and a control is selected; for example "12a" with a selected control shows the error
            // and returns "", while the same input with no control shows the error and returns
            // "12a" unchanged.
            if (Value.Length > 0 && SelectedControl != null && MsgShown)
            {
                int controlHashCode = SelectedControl.GetHashCode();
                object keyBufferAsObject = m_keyBuffers[controlHashCode];

                if (keyBufferAsObject == null)
                {
                    keyBufferAsObject = new KeyboardBuffer();
                    m_keyBuffers[controlHashCode] = keyBufferAsObject;
                }
                m_KeyboardBuffer = keyBufferAsObject as KeyboardBuffer;
                m_KeyboardBuffer.Reset();
                return string.Empty;
            }
            return Value;
        }

        /// <summary>
        /// Determine if okay to close
        /// </summary>
        /// <returns></returns>
        protected override bool OkToClose()
        {
            // Upper limit for a deposit; 999999 passes and 1000000 is refused.
            decimal maxAmt = 999999;

            // Builds a newline-separated list of the headers of the empty required fields; if only
            // the amount made the entry invalid, the list is empty and the same mandatory-field
            // error is still shown.
            if (!IsEntryValid)
            {
                System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

                if (string.IsNullOrEmpty(CustomerFirstName))
                {
                    strBuilder.Append(Environment.NewLine + FirstNameHeader);
                }
                if (string.IsNullOrEmpty(CustomerLastName))
                {
                    strBuilder.Append(Environment.NewLine + LastNameHeader);
                }
                if (string.IsNullOrEmpty(CustomerAddress1))
                {
                    strBuilder.Append(Environment.NewLine + AddressHeader);
                }
                if (string.IsNullOrEmpty(CustomerPhone))
                {
                    strBuilder.Append(Environment.NewLine + PhoneHeader);
                }
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.MANDATORY_CUST_FIELD, strBuilder.ToString());
                return false;
            }
            // _DepositAmount cannot be null here because IsEntryValid passed, which also rejected
            // zero.
            if (_DepositAmount.Value > maxAmt)
            {
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.REQ_EMP_AMT_LESS_MAX, maxAmt);
                return false;
            }
            // Zero was already refused by IsEntryValid, so in practice this catches negative
            // amounts such as -5.
            if (_DepositAmount.Value <= 0)
            {
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.REQ_EMP_AMT_GT_ZERO);
                return false;
            }
            return true;
        }
        #endregion
    }
}
