/*
 * Base for dialog requests that collect typed or device input into a keyboard buffer. Entry ends
 * in one of three ways. A confirm key copies the buffer's ResultText into Result. A mag card,
 * scanner or fingerprint read stores the device data, leaves Result empty and sets Success. A
 * cancel sets Success false. Text can be prefilled with StuffBuffer; the first keystroke then
 * clears it, and an amount prefill also caps MaxLength at the amount's length until that
 * keystroke. The subclasses below only choose resources and buffer options in their constructors.
 */
using System;
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using SimphonyUtilities.CPCPlatform;


namespace Elmetor.Ops
{
    public abstract class OpsEntryRequest : OpsRequest, ICommandProcessor
    {
        public ITranslatableString TranslatableTitle;
        public ITranslatableString TranslatablePrompt;
        /// <summary>
        /// Device results are kept here and exposed through read-only properties; each stays null
        /// unless that kind of device ended the entry.
        /// </summary>
        protected MagStripeReaderData m_MagStripeData;
        ScannerReaderData m_ScannerData;
        protected FingerPrintData m_FingerPrintReaderData;

        /// <summary>
        /// Set by StuffBuffer; while true, the next keyboard command empties the buffer before the
        /// key is applied, so typing replaces the prefilled text.
        /// </summary>
        bool m_resetOnFirstKey;

        /// <summary>
        /// The maximum length in effect before a formatted amount was prefilled, restored when the
        /// first key clears the prefilled text.
        /// </summary>
        int? m_maxCountBeforeAmount;

        public string Title
        {
            get
            {
                // Title and Prompt return an empty string when no translatable text is assigned.
                if (TranslatableTitle == null) return "";
                else return TranslatableTitle.GetString(this.LanguageId);
            }
        }

        public String Prompt
        {
            get
            {
                if (TranslatablePrompt == null) return "";
                else return TranslatablePrompt.GetString(this.LanguageId);
            }
        }

        /// <summary>
        /// EntryArea is the text shown to the user and may differ from Result, which comes from the
        /// buffer's ResultText on confirm.
        /// </summary>
        public String EntryArea { get; set; }

        public Boolean Success { get; set; }

        public String Result { get; set; }

        public MagStripeReaderData MagStripeData
        {
            get
            {
                return m_MagStripeData;
            }
        }

        public ScannerReaderData ScannerData
        {
            get
            {
                return m_ScannerData;
            }
        }

        public FingerPrintData FingerPrintData
        {
            get
            {
                return m_FingerPrintReaderData;
            }
        }

        /// <summary>
        /// IsPassword and MaxLength read and write the keyboard buffer directly.
        /// </summary>
        public Boolean IsPassword
        {
            get
            {
                return m_KeyboardBuffer.KeyboardMasked;
            }
            set
            {
                m_KeyboardBuffer.KeyboardMasked = value;
            }
        }

        public Int32 MaxLength
        {
            get
            {
                return m_KeyboardBuffer.KeyboardMaxCount;
            }
            set
            {
                m_KeyboardBuffer.KeyboardMaxCount = value;
            }
        }

        public Boolean AllowMagCard { get; set; }

        public Boolean AllowElmetorEmployeeCard { get; set; }

        public Boolean AllowBarcode { get; set; }

        public Boolean AllowFingerPrintReader { get; set; }

        public Boolean AllowManualEntry { get; set; }

        public Boolean MaxEntryArea { get; set; }
        /// <summary>
        /// OnProcessCommand reads this property to choose how PATT keys are rendered.
        /// </summary>
        public RequestEntryType EntryType { get; set; }


        internal void StuffBuffer(String value)
        {
            this.StuffBuffer(value, true);
        }

        /// <summary>
        /// The buffer is always reset. With null it stays empty but EntryArea and its change notice
        /// are left as they were, and the first-key flag is still set.
        /// </summary>
        internal void StuffBuffer(String value, Boolean ResetAfterFirstKey)
        {
            m_KeyboardBuffer.Reset();
            if (value != null)
            {
                m_KeyboardBuffer.Add(value);
                this.EntryArea = m_KeyboardBuffer.DisplayedText;
                this.OnPropertyChanged("EntryArea");
            }
            m_resetOnFirstKey = ResetAfterFirstKey;
        }

        /// <summary>
        /// Clearing the saved length means a pending first-key reset will not later replace this
        /// explicitly chosen length.
        /// </summary>
        internal void SetBufferLength(int bufferLength)
        {
            m_KeyboardBuffer.KeyboardMaxCount = bufferLength;
            m_maxCountBeforeAmount = null;
        }
        internal void SetDisplayedFormat(string value)
        {
            m_KeyboardBuffer.DisplayedFormat = value;
        }

        /// <summary>
        /// Example: with a maximum of 20 and an amount formatted as 12.50, the maximum becomes 5
        /// and the buffer holds that text; the first key clears it and restores 20.
        /// </summary>
        internal void StuffBufferWithFormatedAmount(decimal value)
        {
            String formatedValue = this.OpsContext.ConvertToBaseCurrencyString(value);
            // The length is saved only when nothing is saved yet, so repeated prefills still
            // restore the length from before the first one.
            if (m_maxCountBeforeAmount == null)
            {
                m_maxCountBeforeAmount = m_KeyboardBuffer.KeyboardMaxCount;
            }
            m_KeyboardBuffer.KeyboardMaxCount = formatedValue.Length;
            this.StuffBuffer(formatedValue, true);
        }

        /// <summary>
        /// Stays "." until Initialize copies the context's separator; null assignments are ignored
        /// and raise no change notice.
        /// </summary>
        public string _decimalSeparator = ".";
        public string DecimalSeparator
        {
            get
            {
                return _decimalSeparator;
            }
            set
            {
                if (value != null)
                {
                    _decimalSeparator = value;
                    this.OnPropertyChanged("DecimalSeparator");
                }
            }
        }

        /// <summary>
        /// Created at field initialisation so that subclass constructors can configure the buffer
        /// before any command arrives.
        /// </summary>
        protected Elmetor.Ops.Input.KeyboardBuffer m_KeyboardBuffer = new Elmetor.Ops.Input.KeyboardBuffer();
        protected OpsEntryRequest() { }

        #region ICommandProcessor members
        void ICommandProcessor.Initialize()
        {            
            // Copies the context's decimal separator when the request is initialised.
            DecimalSeparator = this.OpsContext.CurrentDecimalSeparator;
        }

        void ICommandProcessor.Shutdown() { }

        /// <summary>
        /// Keyboard commands are tested first, then device reads, then confirm and cancel; anything
        /// left goes to HandleCommonCommands.
        /// </summary>
        protected virtual CommandResult OnProcessCommand(OpsCommand command)
        {
            if (m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                // First-key reset: drops the prefilled text and restores any length saved by
                // StuffBufferWithFormatedAmount, once only.
                if (m_resetOnFirstKey)
                {
                    m_resetOnFirstKey = false;
                    m_KeyboardBuffer.Reset();
                    if (m_maxCountBeforeAmount != null)
                    {
                        m_KeyboardBuffer.KeyboardMaxCount = m_maxCountBeforeAmount.Value;
                        m_maxCountBeforeAmount = null;
                    }
                }

                m_KeyboardBuffer.IsDefaultKeyboard = this.OpsContext.DefaultKeyboardState;
                m_KeyboardBuffer.ProcessCommand(command);

                // The PATT argument is compared without regard to case, and it makes EntryArea a
                // rebuilt rendering instead of the buffer's displayed text.
                if (command.Arguments != null && command.Arguments.ToUpper() == "PATT")
                {
                    // With a one-character buffer the key's own text is shown, converted through
                    // ConvertNumerals.
                    if (m_KeyboardBuffer.KeyboardMaxCount == 1)
                    {
                        this.EntryArea = this.OpsContext.OpsProcessor.ConvertNumerals(command.Text);
                    }
                    else if (EntryType == RequestEntryType.Numeric)
                    {
                        this.EntryArea = this.OpsContext.OpsProcessor.ConvertNumerals(m_KeyboardBuffer.DisplayedText);
                    }
                    else if (EntryType == RequestEntryType.Decimal)
                    {                        
                        // Strips thousand separators and replaces the context's decimal separator
                        // with "." before parsing.
                        String numericString = m_KeyboardBuffer.DisplayedText.Replace(this.OpsContext.CurrentThousandSeparator, String.Empty);
                        numericString = numericString.Replace(this.OpsContext.CurrentDecimalSeparator, ".");

                        // The divisor comes from the currency formatting of 1.0 with the separator
                        // removed; for example, "1.00" gives 100.
                        int baseCurrencyDecimalPlaces = Int32.Parse(this.OpsContext.ConvertToBaseCurrencyString(1.0M).Replace(this.OpsContext.CurrentDecimalSeparator, String.Empty));
                        // Prefixing "0" lets an empty entry parse as zero. Example: typed digits
                        // 1234 with a divisor of 100 give 12.34, which is then formatted as
                        // currency.
                        this.EntryArea = this.OpsContext.OpsProcessor.ConvertNumerals(this.OpsContext.ConvertToBaseCurrencyString(Decimal.Parse("0" + numericString) / baseCurrencyDecimalPlaces));
                    }
                }
                else
                {
                    this.EntryArea = m_KeyboardBuffer.DisplayedText;
                }

                this.OnPropertyChanged("EntryArea");
            }
            else if (command.Command == OpsCommandType.MagCard)
            {
                // When Data implements IAcceptsData, the card goes to it for validation; otherwise
                // the swipe itself completes the entry.
                if (this.Data is IAcceptsData)
                {
                    if (command.Data is MagStripeReaderData)
                    {
                        IAcceptsData iAcceptsData = this.Data as IAcceptsData;
                        // Only for data whose ToString starts with "SVC:SVC" in any case, Track2
                        // is replaced by the extracted raw track bytes decoded as ASCII.
                        if (iAcceptsData != null && iAcceptsData.ToString().StartsWith("SVC:SVC", StringComparison.OrdinalIgnoreCase))
                        {
                            MagStripeReaderData magStripeData = command.Data as MagStripeReaderData;
                            if (magStripeData != null && magStripeData.Track2Data != null)
                            {
                                byte[] tempByteArray = CreditCardConverterUtils.ExtractTrack2RawData(magStripeData.Track2Data);
                                if (tempByteArray != null)
                                {
                                    magStripeData.Track2Data = new SafeByteArray(System.Text.Encoding.ASCII.GetString(tempByteArray, 0, tempByteArray.Length));
                                }
                            }
                        }

                        // The same MagStripeReaderData object, including any Track2 replacement,
                        // is handed to the accepting data.
                        iAcceptsData.SetData((command.Data as MagStripeReaderData));
                        // A failed validation keeps the request open and raises a
                        // ProcessingCommand change notice instead.
                        if (iAcceptsData.Validate()) 
                        {
                            Success = true;
                            this.OpsContext.CloseCurrentRequest();
                        }
                        else
                        {
                            this.OnPropertyChanged("ProcessingCommand");
                        }
                    }
                    else if (command.Data is MagStripeReaderError)
                    {
                        // A failed swipe gives the InvalidSwipe error and any other reader error
                        // gives DeviceError; in both cases the request stays open.
                        if ((command.Data as MagStripeReaderError).IsFailedSwipe())
                        {
                            this.OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.InvalidSwipe);
                        }
                        else
                        {
                            this.OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.DeviceError);
                        }
                    }
                }
                else
                {
                    // Without accepting data, only MagStripeReaderData ends the entry; a reader
                    // error in this branch is ignored.
                    m_MagStripeData = command.Data as MagStripeReaderData;
                    if (m_MagStripeData != null)
                    {
                        Result = String.Empty;  // back compatability: result will be empty if mag reader was used
                        Success = true;
                        this.OpsContext.CloseCurrentRequest();
                    }
                }
            }
            else if (command.Command == OpsCommandType.Scanner)
            {
                // Any Scanner command carrying ScannerReaderData closes the request, leaving
                // Result empty just as a card swipe does.
                m_ScannerData = command.Data as ScannerReaderData;
                if (m_ScannerData != null)
                {
                    Result = String.Empty;
                    Success = true;
                    this.OpsContext.CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.FingerPrintReaderCommand)
            {
                // Fingerprint reads follow the same pattern: data stored, Result empty, Success
                // set, request closed.
                m_FingerPrintReaderData = command.Data as FingerPrintData;
                if (m_FingerPrintReaderData != null)
                {
                    Result = String.Empty;
                    Success = true;
                    this.OpsContext.CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogOk || command.Command == OpsCommandType.EnterKey)
            {
                // DialogOk and EnterKey both confirm the entry with the buffer's ResultText.
                Result = m_KeyboardBuffer.ResultText;
                Success = true;
                this.OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                // Cancel leaves Result unchanged and marks the entry unsuccessful.
                Success = false;
                this.OpsContext.CloseCurrentRequest();
            }
            else HandleCommonCommands(command);
            return CommandResult.Success;
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // The explicit interface method forwards to the virtual method, so derived requests
            // can override processing.
            return OnProcessCommand(command);
        }
        #endregion

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}, {2}", RequestType, Title, Prompt);
        }
    }

    public class OpsKeyboardEntryRequest : OpsEntryRequest, ICommandProcessor
    {
        /// <summary>
        /// Allows non-numeric keys; the request type used is TimeCard.
        /// </summary>
        public OpsKeyboardEntryRequest()
        {
            m_KeyboardBuffer.KeyboardNumericOnly = false;
            RequestType = OpsRequestType.TimeCard;
            ResourceName = "KeyboardEntryDialog";
            TemplateName = "Request.KeyboardEntry";
        }
    }

    public class OpsNumericEntryRequest : OpsEntryRequest
    {
        /// <summary>
        /// This nested enum and the EntryType property below are separate from the inherited
        /// EntryType property, which is the one OnProcessCommand reads.
        /// </summary>
        public enum RequestEntryType
        {
            Integer,
            Decimal,
            Percent
        }
        public OpsNumericEntryRequest()
        {
            RequestType = OpsRequestType.NumericEntry;
            ResourceName = "NumericEntryDialog";
            if (OpsProcessor.IsHandheldStatic && SimphonyEnvironment.CPCPlatform.TargetPlatform != ETargetPlatform.Handheld2120_Itorix)
            {
                ResourceName = "HHTDialogs.HHTNumericEntryDialog";
            }
            TemplateName = "Request.NumericEntry";
        }

        public RequestEntryType EntryType { get; set; }
    }

    public class OpsPopupNumericEntryRequest : OpsEntryRequest
    {
        public String CurrencySeparator
        {
            get;
            set;
        }

        public Boolean DecimalVisibile
        {
            get;
            set;
        }

        /// <summary>
        /// The PATT dialog keeps the buffer's default maximum, while the plain popup caps entry at
        /// 20 characters.
        /// </summary>
        public OpsPopupNumericEntryRequest(bool isPATTNumericEntryDialog)
        {
            RequestType = OpsRequestType.PopupNumericEntry;
            if (isPATTNumericEntryDialog)
            {
                ResourceName = "PATTNumericEntryDialog";
            }
            else
            {
                ResourceName = "PopupNumericEntryDialog";
                m_KeyboardBuffer.KeyboardMaxCount = 20;
            }

            if (OpsProcessor.IsHandheldStatic && SimphonyEnvironment.CPCPlatform.TargetPlatform != ETargetPlatform.Handheld2120_Itorix)
            {
                // The handheld prefix is added to whichever name was chosen, for example
                // HHTDialogs.HHTPATTNumericEntryDialog.
                ResourceName = "HHTDialogs.HHT" + ResourceName;
            }
            TemplateName = "Request.PopupNumericEntry";
        }
    }

    public class OpsPopupAlphaNumericEntryRequest : OpsEntryRequest
    {
        public OpsPopupAlphaNumericEntryRequest(bool CapsLockBitCheck)
        {
            // This alphanumeric popup uses the PopupNumericEntry request type and caps entry at 30
            // characters.
            RequestType = OpsRequestType.PopupNumericEntry;
            m_KeyboardBuffer.CapsLockBit = CapsLockBitCheck;
            ResourceName = "PopupAlphaNumericEntryDialog";
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTPopupAlphaNumericEntryDialog";
            }
            TemplateName = "Request.PopupAlphaNumericEntry";
            m_KeyboardBuffer.KeyboardMaxCount = 30;
        }
    }

    public class OpsAlphaEntryRequest : OpsEntryRequest, ICommandProcessor
    {
        public OpsAlphaEntryRequest(bool CapsLockBitCheck)
        {
            m_KeyboardBuffer.CapsLockBit = CapsLockBitCheck;
            m_KeyboardBuffer.KeyboardNumericOnly = false;
            RequestType = OpsRequestType.AlphaEntry;
            ResourceName = "AlphaEntryDialog";
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTAlphaEntryDialog";
            }
            TemplateName = "Request.AlphaEntry";
        }
    }

    public class OpsSysKbdRequest : OpsEntryRequest, ICommandProcessor
    {
        public OpsSysKbdRequest(bool CapsLockBitCheck, OpsContext opsContext)
        {
            m_KeyboardBuffer.CapsLockBit = CapsLockBitCheck;
            m_KeyboardBuffer.KeyboardNumericOnly = false;
            RequestType = OpsRequestType.SysKbdEntry;
            ResourceName = "SysKbdDialog";
            // Unlike the other entry requests, this one receives its context through the
            // constructor.
            this.OpsContext = opsContext;
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTSysKbdDialog";
            }
            TemplateName = "Request.SysKbdRequest";
        }

        public bool IsPasswordType
        {
            get
            {
                return IsPassword;
            }
        }
    }

    public class OpsSysKbdRequestPassWd : OpsEntryRequest, ICommandProcessor
    {
        /// <summary>
        /// Configured like OpsSysKbdRequest but without a context argument, and on handhelds it
        /// uses the HHT alpha entry dialog.
        /// </summary>
        public OpsSysKbdRequestPassWd(bool CapsLockBitCheck)
        {
            m_KeyboardBuffer.CapsLockBit = CapsLockBitCheck;
            m_KeyboardBuffer.KeyboardNumericOnly = false;
            RequestType = OpsRequestType.SysKbdEntry;
            ResourceName = "SysKbdDialog";
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTAlphaEntryDialog";
            }
            TemplateName = "Request.SysKbdRequest";
        }

    }

    public class OpsFormattedEntryRequest : OpsEntryRequest, ICommandProcessor
    {
        /// <summary>
        /// Note fields allow up to 250 characters and set no template unless on a handheld. A
        /// non-empty UIElement becomes the resource, and the given data is bound through
        /// Data.EntryArea.
        /// </summary>
        public OpsFormattedEntryRequest(bool isNoteField, string UIElement, object data)
        {
            m_KeyboardBuffer.KeyboardNumericOnly = false;
            RequestType = OpsRequestType.AlphaEntry;

            if (isNoteField)
            {
                m_KeyboardBuffer.KeyboardMaxCount = 250;
                if (String.IsNullOrEmpty(UIElement))
                {
                    ResourceName = "AlphaEntryNotesDialog";
                }
                else
                {
                    DataPropertyName = "Data.EntryArea";
                    Data = data;
                    ResourceName = UIElement;
                }
            }
            else
            {
                ResourceName = "AlphaEntryDialog";
                TemplateName = "Request.AlphaEntry";
            }
            // On handhelds this overrides the resource and template chosen above, including a
            // caller-supplied UIElement.
            if (OpsProcessor.IsHandheldStatic)
            {
                ResourceName = "HHTDialogs.HHTAlphaEntryDialog";
                TemplateName = "Request.AlphaEntry";
            }
        }
    }

}
