/*
 * Base request for custom dialogs. It sends every input command through one ProcessCommand that
 * checks each kind of input in turn. AsciiData focus markers and SetCurrentControl choose which
 * KeyboardBuffer is active, keeping one buffer per textbox id or per control hash code. Keystrokes
 * go to that buffer and are mirrored into EntryArea. Mag-card data is passed to Data when Data
 * implements IAcceptsData. OK/Enter and Cancel close the request through CloseCurrentRequest after
 * the OkToClose and OkToCancel hooks agree. When Data reports a change to MonitorPropertyName,
 * DataPropertyName is rebound. An unrecognised command with no typed text is requeued, and the
 * dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.Input;
using Elmetor.Payment;
using Elmetor.CommandModule;
using System.ComponentModel;
using System.Reflection;
using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops
{
    public class OpsCustomRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// Holds one KeyboardBuffer per textbox id string and per control hash code, so switching
        /// between fields keeps each field's typed text.
        /// </summary>
        protected Hashtable m_keyBuffers;
        /// <summary>
        /// This limit is applied as KeyboardMaxCount only when a buffer is chosen through
        /// SetCurrentControl(object, string).
        /// </summary>
        private int MaxCustomRequestLength = 600;

        public ITranslatableString TranslatableTitle;
        public ITranslatableString TranslatablePrompt;

        protected MagStripeReaderData m_MagStripeData;

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get
            {
                if (TranslatableTitle != null)
                {
                    // Resolved in the request's LanguageId each time the property is read. When no
                    // translatable title is set, the result is an empty string.
                    return TranslatableTitle.GetString(LanguageId);
                }
                return "";
            }
        }

        /// <summary>
        /// Prompt
        /// </summary>
        public string Prompt
        {
            get
            {
                if (TranslatablePrompt != null)
                {
                    return TranslatablePrompt.GetString(LanguageId);
                }
                return "";
            }
        }

        /// <summary>
        /// Monitor Property Name
        /// </summary>
        public string MonitorPropertyName { get; set; }

        /// <summary>
        /// Old school. Can be 0 to None
        /// </summary>
        public object UIData { get; set; }

        /// <summary>
        /// Set on OK or Enter to the active buffer's ResultText. It is null when no buffer is
        /// active.
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// The Keyboard buffer.
        /// </summary>
        public KeyboardBuffer m_KeyboardBuffer = new KeyboardBuffer();

        /// <summary>
        /// Hash code of the control whose buffer is active. It is 0 when no control is selected, or
        /// when the buffer was chosen by textbox id.
        /// </summary>
        private int m_hashCode;
        /// <summary>
        /// Id of the textbox whose buffer is active. It is null when the buffer was chosen by
        /// control, or when the selection was cleared.
        /// </summary>
        private string m_textboxId;
        /// <summary>
        /// Optional callback that receives the command as its sender for AsciiData input. If the
        /// callback sets command.Data, the command counts as handled.
        /// </summary>
        private EventHandler m_onAsciiInput;

        /// <summary>
        /// Custom Request constructor
        /// </summary>
        /// <param name="resourceName"></param>
        /// <param name="uiData"></param>
        /// <param name="data"></param>
        /// <param name="propertyName"></param>
        /// <param name="onAsciiInput"></param>
        public OpsCustomRequest(string resourceName, object uiData, object data, string propertyName, EventHandler onAsciiInput = null)
        {
            ResourceName = resourceName;
            UIData = uiData;
            Data = data;
            DataPropertyName = propertyName;
            m_onAsciiInput = onAsciiInput;
            // Every instance starts as Custom; derived constructors overwrite RequestType after
            // this base constructor returns.
            RequestType = OpsRequestType.Custom;
            // The subscription lets MonitorPropertyName changes rebind DataPropertyName.
            // CloseCurrentRequest removes the same handler again.
            if (Data != null && Data is INotifyPropertyChanged)
                ((INotifyPropertyChanged)Data).PropertyChanged += new PropertyChangedEventHandler(OpsCustomRequest_PropertyChanged);
            m_keyBuffers = new Hashtable();
        }


        /// <summary>
        /// OpsCustomRequest_PropertyChanged
        /// The templates bind to special known addresses, depending on the request type, (Ex: Request.JobCodes for a JobCode List)
        /// This is fine for most of the simple requests, but more advanced ones, will need to change the the binding. For instance, a Slider request, might want
        /// to randomly select from a list of questions - and just bind to the Request.Question and not Data.X. By setting a MonitorPropertyName, 
        /// we can bind the DataPropertyName, to the string value of that property, that way we still have the advantag of the binding and data override setting
        /// in the Reqeuest template, but still provide the flexibility needed by more complex requests.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpsCustomRequest_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Data != null)
            {
                // Rebinding happens only when the changed property is the monitored one and
                // returns a string. Example: with MonitorPropertyName "Question" and Data.Question
                // returning "Q3", DataPropertyName becomes "Data.Q3". A missing property, a null
                // value or a non-string value leaves the binding as it was.
                if (e.PropertyName == this.MonitorPropertyName)
                {
                    PropertyInfo pi = Data.GetType().GetProperty(MonitorPropertyName);
                    if (pi != null)
                    {
                        object value = pi.GetValue(Data, null);
                        if (value != null && value is string)
                            DataPropertyName = "Data." + (string)value;
                    }
                }
            }
        }
        /// <summary>
        /// The custom request text entry area. Most request will bind to this to show the reqested text.
        /// </summary>
        public string EntryArea { get; set; }


        /// <summary>
        /// Success indicator, if ok, was pressed.
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// The control that this request will handle.
        /// </summary>
        public object Control { get; set; }

        /// <summary>
        /// ProcessingCommand indicates if the custom request is processing a command.
        /// </summary>
        public bool ProcessingCommand { get; set; }

        /// <summary>
        /// Chooses the buffer for a textbox id, creating an empty one on first use. A repeated id
        /// does nothing, so its text survives. Unlike the control overload, it neither sets
        /// KeyboardMaxCount nor seeds any text. Zeroing m_hashCode makes the next control-based
        /// call re-select.
        /// </summary>
        private void SetCurrentControl(string textboxId)
        {
            if (m_textboxId != textboxId)
            {
                object control = m_keyBuffers[textboxId];
                if (control == null)
                {
                    control = new KeyboardBuffer();
                    m_keyBuffers[textboxId] = control;
                }
                m_KeyboardBuffer = control as KeyboardBuffer;
                m_textboxId = textboxId;
                m_hashCode = 0;
            }
        }

        /// <summary>
        /// Chooses the buffer for a control by its GetHashCode. Calling again with the same control
        /// does nothing. A null control clears the active buffer, so keyboard commands then fall
        /// through to the other branches of ProcessCommand.
        /// </summary>
        public void SetCurrentControl(object control, string text)
        {
            if (control != null)
            {
                int code = control.GetHashCode();
                if (m_hashCode != code)
                {
                    object keyboardBuffer = m_keyBuffers[code];
                    if (keyboardBuffer == null)
                    {
                        keyboardBuffer = new KeyboardBuffer();
                        m_keyBuffers[code] = keyboardBuffer;
                    }

                    m_KeyboardBuffer = keyboardBuffer as KeyboardBuffer;

                    // The length limit is reapplied on every switch, so buffers created earlier
                    // get it as well.
                    m_KeyboardBuffer.KeyboardMaxCount = MaxCustomRequestLength;

                    // If the control's text differs from the buffer, the buffer is reset and
                    // reseeded with that text, keeping the two in step. Example: a buffer holding
                    // "ab" for a control now showing "abc" is rebuilt as "abc".
                    if (m_KeyboardBuffer.Text != text)
                    {
                        m_KeyboardBuffer.Reset();
                        m_KeyboardBuffer.Add(text);
                    }
                    m_hashCode = code;
                    // Clearing the id means the next focus marker always re-selects, even if it
                    // names the textbox that was last active.
                    m_textboxId = null;
                }
            }
            else
            {
                m_KeyboardBuffer = null;
                m_hashCode = 0;
                m_textboxId = null;
            }

        }

        protected virtual void KeyboardChanged()
        {
            // Derived requests may override this to react to typing. The base version only
            // refreshes the EntryArea binding.
            OnPropertyChanged("EntryArea");
        }

        public event EventHandler TabDown;
        public event EventHandler TabUp;
        /// <summary>
        /// Raised once by CloseCurrentRequest, after which all its handlers are dropped.
        /// </summary>
        public event EventHandler Closing;

        protected virtual void DoInitialize()
        {
        }

        #region ICommandProcessor Members

        void ICommandProcessor.Initialize()
        {
            // Derived requests that re-implement ICommandProcessor with their own empty Initialize
            // skip this call.
            DoInitialize();
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Every non-timer command raises this notification, so bindings on ProcessingCommand
            // refresh on user input but not on timer ticks.
            if (command.Command != OpsCommandType.Timer)
                OnPropertyChanged("ProcessingCommand");

            // This will allow the command to be overriden by derived classes
            // For example, this is extremely useful for dialogs that need to take Ascii data.
            // such as credit card functions where they don't want the barcode reader to take interupt the dialog
            if (command.Command == OpsCommandType.AsciiData)
            {
                // The marker is matched case-insensitively after trimming, but the untrimmed full
                // text becomes the buffer key, so each distinct focus message gets its own buffer.
                if (command.Text.Trim().ToUpper().Contains("HANDLE_TEXTBOX_ONFOCUS"))
                {
                    // keyboard changed
                    SetCurrentControl(command.Text);
                    return CommandResult.Success;
                }
                else if (m_onAsciiInput != null)
                {
                    // If the callback leaves command.Data null, processing continues with the
                    // keyboard check below.
                    m_onAsciiInput(command, EventArgs.Empty);
                    if (command.Data != null)
                        return CommandResult.Success;
                }
            }

            // Keyboard input is consumed here, before any dialog command is checked. EntryArea
            // then mirrors the buffer's DisplayedText.
            if (m_KeyboardBuffer != null && m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);
                EntryArea = m_KeyboardBuffer.DisplayedText;
                KeyboardChanged();
                return CommandResult.Success;
            }

            if (command.Command == OpsCommandType.MagCard)
            {
                // Swipes are ignored entirely unless Data implements IAcceptsData.
                if (Data is IAcceptsData)
                {
                    if (command.Data is MagStripeReaderData)
                    {
                        IAcceptsData accepts = Data as IAcceptsData;
                        accepts.SetData(command.Data as MagStripeReaderData);
                        //check for valid card number
                        if (accepts.Validate())
                        {
                            // A card that passes Validate closes the dialog with Success set.
                            Success = true;
                            CloseCurrentRequest();
                        }
                        else if (!(Data as ElectronicPaymentBase).AccountNumberValid)
                            OpsContext.OpsProcessor.ShowError("Invalid Credit Card Number.");
                        else
                            OnPropertyChanged("ProcessingCommand");
                    }
                    else if (command.Data is MagStripeReaderError)
                    {
                        // A failed swipe reports that the allowed read attempts are used up; any
                        // other reader error asks for a reswipe.
                        if ((command.Data as MagStripeReaderError).IsFailedSwipe())
                            OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.INVALID_READ_ATEMPTS_EXCEEDED);
                        else
                            OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.INVALID_READ_PLEASE_RESWIPE);
                    }
                }
            }
            else if (command.Command == OpsCommandType.Scanner)
            {
                ScannerReaderData scanData = command.Data as ScannerReaderData;
                if (scanData != null)
                {
                    // The barcode text replaces EntryArea directly; the keyboard buffer and Result
                    // are left untouched.
                    EntryArea = scanData.BarcodeString;
                    OnPropertyChanged("EntryArea");
                }
            }
            else if (command.Command == OpsCommandType.DialogOk || command.Command == OpsCommandType.EnterKey)
            {
                // Result is captured before OkToClose, so an override can inspect it. If the
                // override returns false, the dialog stays open with Result still set.
                Result = m_KeyboardBuffer != null ? m_KeyboardBuffer.ResultText : null;
                if (OkToClose())
                {
                    Success = true;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                // Cancel can be vetoed by OkToCancel; if it returns false, nothing changes.
                if (OkToCancel())
                {
                    Success = false;
                    CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.TabUp)
            {
                if (TabUp != null)
                    TabUp(Control, EventArgs.Empty);
            }
            else if (command.Command == OpsCommandType.TabDown)
            {
                if (TabDown != null)
                    TabDown(Control, EventArgs.Empty);
            }
            else if (command.Command == OpsCommandType.ClearKey ||
                command.Command == OpsCommandType.LocalActivity ||
                command.Command == OpsCommandType.DialogEnd ||
                command.Command == OpsCommandType.DialogHome)
            {
                // do nothing
            }
            else if (command.Command == OpsCommandType.PopupAlphaNumericKeyboard)
            {
                // Each keyboard popup is handled by checking the concrete request type; request
                // types not listed here ignore the command.
                if (this is OpsEmployeeTrainingRequest)
                {
                    (this as OpsEmployeeTrainingRequest).ProcessKeyBoardCommand();
                }
                else if (this is OpsApplyDepositRequest)
                {
                    (this as OpsApplyDepositRequest).ProcessKeyBoardCommand();
                }
                else if (this is OpsEditDepositRequest)
                {
                    (this as OpsEditDepositRequest).ProcessKeyBoardCommand();
                }
            }
            else if (command.Command == OpsCommandType.PopupNumericKeyboard)
            {
                if (this is OpsApplyDepositRequest)
                {
                    (this as OpsApplyDepositRequest).ProcessKeyBoardCommand();
                }
                else if (this is OpsEditDepositRequest)
                {
                    (this as OpsEditDepositRequest).ProcessKeyBoardCommand();
                }
            }
            else if (command.Command == OpsCommandType.DataGridRowSelected)
            {
                // Only the two listed request types handle row selection; all others ignore it.
                if (this is OpsEmployeeTrainingRequest)
                {
                    (this as OpsEmployeeTrainingRequest).ProcessDataGridRowSelectedCommand(command);
                }
                else if (this is OpsOrderDeviceRequest)
                {
                    (this as OpsOrderDeviceRequest).ProcessDataGridRowSelectedCommand(command);
                }
            }
            else if (command.Command == OpsCommandType.DataGridChanged)
            {
                if (this is OpsEmployeeTrainingRequest)
                {
                    (this as OpsEmployeeTrainingRequest).ProcessDataGridChangedCommand(command);
                }
            }
            else
            {
                // For card module data, the command text chooses the lookup, and any other text
                // does nothing.
                if (command.Command == OpsCommandType.OperationCommand && Data is MagneticStripeCardModuleData)
                {
                    MagneticStripeCardModuleData mscData = Data as MagneticStripeCardModuleData;
                    switch (command.Text)
                    {
                        case "LookupByGuestName":
                            mscData.GuestNameLookup(mscData);
                            break;
                        case "LookupByPhoneNumber":
                            mscData.PhoneNumberLookup(mscData);
                            break;
                    }
                }
                else if (m_KeyboardBuffer != null && m_KeyboardBuffer.Text != "")
                {
                    // When the buffer holds text, unknown commands go to HandleCommonCommands and
                    // the dialog stays open, so the typed text is not lost.
                    HandleCommonCommands(command);
                }
                else
                {
                    // With no typed text, the command is handed back to the processor queue and
                    // the dialog closes. Timers are excluded, so a timer tick never closes the
                    // dialog.
                    if (command.Command != OpsCommandType.Timer)
                    {
                        OpsContext.OpsProcessor.QueueCommand(command);
                        CloseCurrentRequest();
                    }
                }
            }
            // Every branch returns Success, including vetoed closes and ignored commands.
            return CommandResult.Success;
        }

        /// <summary>
        /// Override to block OK or Enter; returning false keeps the dialog open with Success
        /// unchanged.
        /// </summary>
        protected virtual bool OkToClose()
        {
            return true;
        }

        protected virtual bool OkToCancel()
        {
            return true;
        }

        /// <summary>
        /// Unsubscribes from Data first, so no rebinding happens after close. It then raises
        /// Closing and clears it, so handlers run once, closes through OpsContext, and finally
        /// drops Control.
        /// </summary>
        protected virtual void CloseCurrentRequest()
        {
            if (Data != null && Data is INotifyPropertyChanged)
                ((INotifyPropertyChanged)Data).PropertyChanged -= new PropertyChangedEventHandler(OpsCustomRequest_PropertyChanged);

            if (Closing != null)
                Closing(this, EventArgs.Empty);

            Closing = null;
            OpsContext.CloseCurrentRequest();

            Control = null;
        }


        #endregion
    }
}
