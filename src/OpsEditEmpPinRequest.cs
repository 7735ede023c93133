/*
 * Drives an employee PIN entry dialog. Keystrokes go to a masked keyboard buffer whose displayed
 * text is copied into EntryArea, while UnMaskedEntryArea returns the raw buffer text. StuffBuffer
 * can prefill the buffer, and ProcessCommand feeds keys to it and closes the request on OK or
 * cancel. The labels are translatable strings, resolved in the current language each time they are
 * read.
 */
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    public class OpsEditEmpPinRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// ProcessCommand sets this to true at the start of every call and to false only on
        /// DialogCancel, so callers read it after the request closes.
        /// </summary>
        public bool DialogResult;

        private EmployeeInfo _Employee;

        private TranslatedText _TranslatedText;
        private ITranslatableString _DialogTitle;
        private ITranslatableString _EmployeeLabel;
        private ITranslatableString _PinLabel;

        /// <summary>
        /// Because this is a public field, writing it directly skips the null check and the change
        /// notification in DecimalSeparator.
        /// </summary>
        public string _decimalSeparator = ".";

        protected KeyboardBuffer m_KeyboardBuffer = new KeyboardBuffer();
        /// <summary>
        /// True while a stuffed value should be discarded on the next keyboard command;
        /// ProcessCommand clears it after the first such key.
        /// </summary>
        private bool m_resetOnFirstKey;

        public OpsEditEmpPinRequest(TranslatedText tt)
        {
            this.RequestType = OpsRequestType.EmployeeEditPin;
            this.ResourceName = "EditEmployeePin";
            this.TemplateName = "Request.EmployeePin";

            this.m_KeyboardBuffer.KeyboardMasked = true; 
            
            this._TranslatedText = tt;

            // This call must come after _TranslatedText is assigned, because each TransTextString
            // is built from it.
            this.InitTranslatableContent();
        }

        public string EntryArea { get; set; }
        public string UnMaskedEntryArea { get { return m_KeyboardBuffer.Text; } } 
        public string Title { get { return _DialogTitle.GetString(this.LanguageId); } }
        public string EmployeeLabel { get { return _EmployeeLabel.GetString(this.LanguageId); } }
        public string PinLabel { get { return _PinLabel.GetString(this.LanguageId); } }

		public EmployeeInfo Employee
		{
			get { return _Employee; }
			set
			{
				if (!ReferenceEquals(_Employee, value))
				{
					_Employee = value;
				}
				// The notification is raised on every set, even when the same reference is
				// assigned again.
				OnPropertyChanged("Employee");
			}
		}

		public string DecimalSeparator
		{
			get
			{
				return _decimalSeparator;
			}
			set
			{
				// A null separator is ignored, so Initialize keeps "." when the context reports no
				// separator.
				if (value != null)
				{
					_decimalSeparator = value;
					OnPropertyChanged("DecimalSeparator");
				}
			}
		}

		public void Initialize()
		{
			this.DecimalSeparator = this.OpsContext.CurrentDecimalSeparator;
		}

		public void Shutdown()
		{
		}
		#region state properties

		internal void StuffBuffer(ref string value)
		{
			StuffBuffer(ref value, true);
		}

		/// <summary>
		/// Example: stuffing "1234" with ResetAfterFirstKey set to true shows it in EntryArea, and
		/// the first key pressed then empties the buffer before that key is applied. A blank value
		/// leaves the buffer empty but changes neither EntryArea nor the reset flag.
		/// </summary>
		internal void StuffBuffer(ref string value, bool ResetAfterFirstKey)
		{
			m_KeyboardBuffer.Reset();
			if (!StringUtils.IsBlank(value))
			{
				m_KeyboardBuffer.Add(value);
				// mimic what the editfield sees when a keystroke is processed
				this.EntryArea = m_KeyboardBuffer.DisplayedText;
				this.OnPropertyChanged("EntryArea");

				// indicate what we want to do with the first key press
				m_resetOnFirstKey = ResetAfterFirstKey;
			}
		}

		public CommandResult ProcessCommand(OpsCommand command)
		{
			DialogResult = true;
			CommandResult result = CommandResult.Success;

			if (m_KeyboardBuffer.IsKeyboardCommand(command, true))
			{
				if (m_resetOnFirstKey)
				{
					// blow away the KeyboardBuffer because this is our initial key press on the keyboard
					m_resetOnFirstKey = false;
					m_KeyboardBuffer.Reset();
				}

				m_KeyboardBuffer.ProcessCommand(command);

				// Mimic what EditField expects to happen for display of entry data.
				this.EntryArea = m_KeyboardBuffer.DisplayedText;
				this.OnPropertyChanged("EntryArea");

				return CommandResult.Success;
			}

			if (command.Command == OpsCommandType.DialogCancel)
			{
				DialogResult = false;
				result = CommandResult.Cancelled;
				OpsContext.CloseCurrentRequest();
			}
			else if (command.Command == OpsCommandType.DialogOk)
			{
				DialogResult = true;
				// OK reports Success; DialogResult also tells OK from cancel.
				result = CommandResult.Success;
				OpsContext.CloseCurrentRequest();
			}
			else
			{
				// Any other command goes to the base handler, and the method still returns
				// Success.
				HandleCommonCommands(command);
			}

			return result;
		}

		#endregion

		private void InitTranslatableContent()
		{
			this._DialogTitle = new TransTextString(OpsText.EPMCTEXTIds.EmployeePIN, this._TranslatedText);
			this._EmployeeLabel = new TransTextString(OpsText.EPMCTEXTIds.EmployeePINEmployee, this._TranslatedText);
			this._PinLabel = new TransTextString(OpsText.EPMCTEXTIds.EmployeePINPin, this._TranslatedText);
		}
	}
}
