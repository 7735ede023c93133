/*
 * Backs the apply-deposit dialog: it holds the customer, description, notes and amount fields the
 * dialog binds to, together with translated column headers. Setters raise property-change
 * notifications, and the four required fields and the amount also raise IsEntryValid, so the
 * dialog's validity refreshes as the user types. ProcessKeyBoardCommand opens an on-screen alpha
 * or numeric keyboard for the field named in Sender and writes the result back through the
 * property setter. SetBuffer then copies that value into the keyboard buffer kept for
 * SelectedControl. OkToClose runs the final checks before the dialog may close: required fields
 * first, then the upper limit, then a positive amount.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsEditDepositRequest : OpsCustomRequest
    {
        #region Private
        /// <summary>
        /// Text source handed to every TransTextString built in InitTranslatableContent; it is set
        /// in the constructor before that call, so the headers never see it unset.
        /// </summary>
        private TranslatedText _TranslatedText;

        /// <summary>
        /// Header strings are kept untranslated and resolved on each read against the request's
        /// current LanguageId, so a language change shows up the next time a binding reads them.
        /// </summary>
        private ITranslatableString _LastNameHeader;
        private ITranslatableString _FirstNameHeader;
        private ITranslatableString _AddressHeader;
        private ITranslatableString _PhoneHeader;
        private ITranslatableString _AltPhoneHeader;
        private ITranslatableString _DescriptionHeader;
        private ITranslatableString _DepositAmountHeader;
        private ITranslatableString _NotesHeader;
        private ITranslatableString _DateHeader;

        /// <summary>
        /// Backing fields for the bound customer properties; they start null, and IsEntryValid
        /// treats null the same as empty.
        /// </summary>
        private string _CustomerFirstName;
        private string _CustomerLastName;
        private string _CustomerAddress1;
        private string _CustomerPhone;
        private string _CustomerAltPhone;
        private string _Description;
        private Amount _DepositAmount;
        private string _Notes;
        /// <summary>
        /// Stored as a plain string; its setter raises no change notification, so bindings do not
        /// refresh when it is assigned.
        /// </summary>
        private string _DepositDate;

        #endregion

        #region Public

        /// <summary>
        /// Names the field whose keyboard is wanted; ProcessKeyBoardCommand matches it exactly
        /// against "FirstName", "LastName", "Address", "Description", "Notes", "Phone" and
        /// "AltPhone", and any other value does nothing.
        /// </summary>
        public string Sender = string.Empty;

        /// <summary>
        /// The order matters: _TranslatedText must be assigned before InitTranslatableContent, and
        /// the header getters would throw on null fields if read before that call.
        /// </summary>
        public OpsEditDepositRequest(TranslatedText tt)
            : base("ApplyDepositDialog", null, null, null, null)
        {
            RequestType = OpsRequestType.EditDeposit;
            ResourceName = "ApplyDepositDialog";
            TemplateName = "Request.ApplyDeposit";

            _TranslatedText = tt;
            InitTranslatableContent();
        }

        #region Header Strings

        /// <summary>
        /// Each header getter resolves its string at read time with the current LanguageId rather
        /// than caching a translated value.
        /// </summary>
        public string LastNameHeader
        {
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

        public string DepositDateHeader
        {
            get { return _DateHeader.GetString(LanguageId); }
        }

        public string DepositDate
        {
            get { return _DepositDate; }
            set
            {
                _DepositDate = value;
            }
        }

        #endregion
        /// <summary>
        /// The control whose hash code keys its keyboard buffer in m_keyBuffers; while it is null,
        /// SetBuffer and the buffer step of ValidateNumericTextBox are skipped.
        /// </summary>
        public object SelectedControl
        {
            get;
            set;
        }


        /// <summary>
        /// Builds the dialog title and one translatable string per column header, all from the
        /// edit-deposits text ids and the shared _TranslatedText.
        /// </summary>
        private void InitTranslatableContent()
        {
            // Set the dialog title
            TranslatableTitle = new TransTextString(OpsText.EEditDepositsIds.ApplyDepositDialogTitle, _TranslatedText);


            _LastNameHeader = new TransTextString(OpsText.EEditDepositsIds.LastName, _TranslatedText);
            _FirstNameHeader = new TransTextString(OpsText.EEditDepositsIds.FirstName, _TranslatedText);
            _AddressHeader = new TransTextString(OpsText.EEditDepositsIds.Address, _TranslatedText);
            _PhoneHeader = new TransTextString(OpsText.EEditDepositsIds.Phone, _TranslatedText);
            _AltPhoneHeader = new TransTextString(OpsText.EEditDepositsIds.AltPhone, _TranslatedText);
            _DescriptionHeader = new TransTextString(OpsText.EEditDepositsIds.Description, _TranslatedText);
            _DepositAmountHeader = new TransTextString(OpsText.EEditDepositsIds.DepositAmount, _TranslatedText);
            _NotesHeader = new TransTextString(OpsText.EEditDepositsIds.Notes, _TranslatedText);
            _DateHeader = new TransTextString(OpsText.EEditDepositsIds.TransactionDate, _TranslatedText);
        }

        /// <summary>
        /// Required fields are first name, last name, phone and address, plus a non-zero amount;
        /// alternate phone, description and notes are optional. A null DepositAmount counts as
        /// not valid.
        /// </summary>
        public bool IsEntryValid
        {
            get
            {
                //check for all mandatory fields and Amount is not zero
                return (!string.IsNullOrEmpty(CustomerFirstName) && !string.IsNullOrEmpty(CustomerLastName) && !string.IsNullOrEmpty(CustomerPhone) && !string.IsNullOrEmpty(CustomerAddress1) && DepositAmount != null && DepositAmount.Value != 0);
            }
        }

        /// <summary>
        /// The setters of the four required fields (first name, last name, address, phone) also
        /// raise IsEntryValid, because that property depends on them.
        /// </summary>
        public string CustomerFirstName
        {
            get
            {
                return _CustomerFirstName;
            }
            set
            {
                _CustomerFirstName = value;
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
        /// <summary>
        /// Optional fields raise only their own name, since IsEntryValid does not read them.
        /// </summary>
        public string CustomerAltPhone
        {
            get
            {
                return _CustomerAltPhone;
            }
            set
            {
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
                // This setter also raises DepositAmountString and IsEntryValid, so their bindings
                // refresh when only the amount changes.
                _DepositAmount = value;
                OnPropertyChanged("DepositAmount");
                OnPropertyChanged("DepositAmountString");
                OnPropertyChanged("IsEntryValid");
            }
        }

        /// <summary>
        /// Returns an empty string while no amount is set, so a binding never reads CurrencyString
        /// from a null Amount.
        /// </summary>
        public string DepositAmountString
        {
            get
            {
                if (_DepositAmount == null)
                    return string.Empty;
                else
                    return _DepositAmount.CurrencyString;
            }
        }

        public string DisplayDepositDate
        {
            get
            {
                return string.Empty;
            }
        }

        #region Commands
        /// <summary>
        /// Dispatches on Sender. Names get a 40-character alpha keyboard; address, description and
        /// notes get 100 characters; the phones get a 14-digit numeric keyboard. On a successful
        /// run the value goes through the property setter, which raises notifications, and
        /// SetBuffer then mirrors it into the selected control's buffer.
        /// </summary>
        public void ProcessKeyBoardCommand()
        {
            Elmetor.Ops.Input.AlphaRequest request = new Elmetor.Ops.Input.AlphaRequest();
            // Set once on the shared alpha request; the phone branches build their own
            // NumericRequest and do not get this setting.
            request.ResetAfterFirstKey = false;

            if (this.Sender == "FirstName")
            {
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitleFirstName,
                                OpsText.EEditDepositsIds.FirstName);
                request.InitialValue = this.CustomerFirstName;
                request.BufferLength = 40;

                // If RunRequest returns false, or the keyboard yields a null value, the field and
                // its buffer are left as they were.
                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        this.CustomerFirstName = request.Value;
                        this.SetBuffer(this.CustomerFirstName);
                    }
                }
            }
            else if (this.Sender == "LastName")
            {
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitleLastName,
                                OpsText.EEditDepositsIds.LastName);
                request.InitialValue = this.CustomerLastName;
                request.BufferLength = 40;

                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        this.CustomerLastName = request.Value;
                        this.SetBuffer(this.CustomerLastName);
                    }
                }
            }
            else if (this.Sender == "Address")
            {
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitleAddress,
                                OpsText.EEditDepositsIds.Address);
                request.InitialValue = this.CustomerAddress1;
                request.BufferLength = 100;

                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        this.CustomerAddress1 = request.Value;
                        this.SetBuffer(this.CustomerAddress1);
                    }
                }
            }
            else if (this.Sender == "Description")
            {
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitleDescription,
                                OpsText.EEditDepositsIds.Description);
                request.InitialValue = this.Description;
                request.BufferLength = 100;

                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        this.Description = request.Value;
                        this.SetBuffer(this.Description);
                    }
                }
            }
            else if (this.Sender == "Notes")
            {
                request.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitleNotes,
                                OpsText.EEditDepositsIds.Notes);
                request.InitialValue = this.Notes;
                request.BufferLength = 100;

                if (this.OpsContext.OpsProcessor.RunRequest(request))
                {
                    if (request.Value != null)
                    {
                        this.Notes = request.Value;
                        this.SetBuffer(this.Notes);
                    }
                }
            }
            else if (this.Sender == "Phone")
            {
                // Phone input uses a numeric keyboard, but the result is stored from its Text so
                // the property stays a string.
                Elmetor.Ops.Input.NumericRequest l_numReq = new Elmetor.Ops.Input.NumericRequest();
                l_numReq.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitlePhone,
                                OpsText.EEditDepositsIds.Phone);
                // Fourteen nines, the largest value that fits the 14-digit BufferLength set below.
                l_numReq.Maximum = 99999999999999; //14 chars
                // Convert.ToInt64 returns 0 for a null string, so an empty or null phone starts
                // the keyboard at 0, while "5551234" starts it at 5551234. Any stored phone must
                // hold only digits here, because Convert.ToInt64 throws FormatException otherwise.
                l_numReq.InitialValue = Convert.ToInt64(this.CustomerPhone == string.Empty ? null : this.CustomerPhone);
                l_numReq.BufferLength = 14;

                if (this.OpsContext.OpsProcessor.RunRequest(l_numReq))
                {
                    // A result of 0 is treated as no entry, so the stored phone is left unchanged
                    // and cannot be cleared from this keyboard. The phone is kept as typed (Text),
                    // so its leading zeros stay.
                    if (l_numReq.Value != 0)
                    {
                        this.CustomerPhone = l_numReq.Text;
                        this.SetBuffer(this.CustomerPhone);
                    }
                }
            }
            else if (this.Sender == "AltPhone")
            {
                // The alternate phone follows the same rules as the main phone, including the
                // 14-digit limit and a zero result being ignored, and it reuses the phone title
                // and prompt ids.
                Elmetor.Ops.Input.NumericRequest l_numReq = new Elmetor.Ops.Input.NumericRequest();
                l_numReq.Init(this.OpsContext.OpsProcessor.Text,
                                OpsText.EEditDepositsIds.EditDepositsKeyboardTitlePhone,
                                OpsText.EEditDepositsIds.Phone);
                l_numReq.Maximum = 99999999999999; //14 chars
                l_numReq.InitialValue = Convert.ToInt64(this.CustomerAltPhone == string.Empty ? null : this.CustomerAltPhone);
                l_numReq.BufferLength = 14;

                if (this.OpsContext.OpsProcessor.RunRequest(l_numReq))
                {
                    if (l_numReq.Value != 0)
                    {
                        this.CustomerAltPhone = l_numReq.Text;
                        this.SetBuffer(this.CustomerAltPhone);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the buffer for SelectedControl by its hash code and creates and stores a new
        /// KeyboardBuffer when the lookup returns null. It then makes that buffer the current
        /// m_KeyboardBuffer and replaces its text only when the text differs, so a buffer already
        /// holding the value is not reset.
        /// </summary>
        public void SetBuffer(string value)
        {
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
                if (this.m_KeyboardBuffer.Text != value)
                {
                    this.m_KeyboardBuffer.Reset();
                    this.m_KeyboardBuffer.Add(value);
                }
            }
        }

        /// <summary>
        /// Same lookup-or-create as SetBuffer, but keyed by the given control, which must be
        /// non-null because its GetHashCode is called. It also leaves that control's buffer as the
        /// current m_KeyboardBuffer while setting its maximum key count.
        /// </summary>
        public void SetBufferSize(Object control, int bufferSize)
        {
            Int32 hashID = control.GetHashCode();
            Object buffer = m_keyBuffers[hashID];

            //Create a new buffer and attach it to the hash table.
            if (buffer == null)
            {
                buffer = new Ops.Input.KeyboardBuffer();
                m_keyBuffers[hashID] = buffer;
            }

            this.m_KeyboardBuffer = buffer as Ops.Input.KeyboardBuffer;
            this.m_KeyboardBuffer.KeyboardMaxCount = bufferSize;
        }


        /// <summary>
        /// Parses Value as a long in the range 0 to 99999999999999 using the processor's number
        /// format. On failure it shows the error, and when Value is non-empty and a control is
        /// selected it refills that control's buffer with Value minus its last character and
        /// returns the buffer text. For example, "123a" shows an error and returns "123". Otherwise
        /// Value comes back unchanged, including on a failure with no selected control. Value must
        /// not be null, because its Length is read.
        /// </summary>
        public string ValidateNumericTextBox(string Value)
        {
            long numValue = 0;
            bool l_needToResend = false;
            CommandResult result = CommandResult.Success;

            // Read the value
            result = Utility.ReadLongNumericValue(Value, 0, 99999999999999, ref numValue, OpsContext.OpsProcessor.OpsNumberFormatInfo);

            // Validation failed? Show the error.
            if (result.IsFailed)
            {
                OpsContext.OpsProcessor.ShowError(result);
                l_needToResend = true;
            }

            if (Value.Length > 0 && this.SelectedControl != null && l_needToResend)
            {
                Int32 hashID = SelectedControl.GetHashCode();
                Object buffer = m_keyBuffers[hashID];

                //Create a new buffer and attach it to the hash table.
                if (buffer == null)
                {
                    buffer = new Ops.Input.KeyboardBuffer();
                    m_keyBuffers[hashID] = buffer;
                }

                this.m_KeyboardBuffer = buffer as Ops.Input.KeyboardBuffer;
                this.m_KeyboardBuffer.Reset();
                this.m_KeyboardBuffer.Add(Value.Remove(Value.Length - 1, 1));

                return this.m_KeyboardBuffer.Text;
            }
            else
            {
                return Value;
            }
        }
        #endregion
        #endregion


        #region Overrides

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each showing its own error:
        /// required fields and a non-null, non-zero amount first, then the upper limit, then a
        /// positive amount.
        /// </summary>
        protected override bool OkToClose()
        {
            //enter only 6 digits
            decimal DepositLimit = 999999;

            // Lists each missing required header on its own line. If only the amount is null or
            // zero, nothing is appended and the error is shown with an empty list.
            if (!IsEntryValid)
            {
                StringBuilder ErrString = new StringBuilder();

                if (string.IsNullOrEmpty(CustomerFirstName))
                {
                    ErrString.Append(Environment.NewLine + FirstNameHeader);
                }
                if (string.IsNullOrEmpty(CustomerLastName))
                {
                    ErrString.Append(Environment.NewLine + LastNameHeader);
                }
                if (string.IsNullOrEmpty(CustomerAddress1))
                {
                    ErrString.Append(Environment.NewLine + AddressHeader);
                }
                if (string.IsNullOrEmpty(CustomerPhone))
                {
                    ErrString.Append(Environment.NewLine + PhoneHeader);
                }

                // Display the error
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.MissingDepositInfo, new object[] { ErrString.ToString() });
                
                // Return false to let the user try again
                return false;
            }

            // Reached only when IsEntryValid holds, so _DepositAmount is non-null and non-zero
            // here. For example, 1000000 exceeds 999999 and is rejected, while 999999 itself
            // passes.
            if (_DepositAmount.Value > DepositLimit)
            {
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.AmountExceedsLimit, new object[] { DepositLimit });

                // Return false to let the user try again
                return false;
            }
            // Zero was already excluded by IsEntryValid, so in practice this rejects negative
            // amounts such as -5.
            if (_DepositAmount.Value <= 0)
            {
                OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.EntryMustBeGreaterThen0);

                // Return false to let the user try again
                return false;
            }

            return true;
        }
        #endregion
    }
}
