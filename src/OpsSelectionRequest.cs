/*
 * Numbered pick list. Digits typed into a numeric-only KeyboardBuffer select the entry whose
 * Number equals the typed value. Choosing an entry directly works the other way, writing that
 * entry's number back into the buffer. m_SettingInternally stops this write-back while a keystroke
 * is being processed. OK returns the selection, Cancel closes without one, and handhelds load a
 * different dialog resource.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using Elmetor.Ops.Input;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops
{
    /// <summary>
    /// OpsSelectionRequest
    /// </summary>
    public class OpsSelectionRequest : OpsRequest, ICommandProcessor, INotifyPropertyChanged
    {
        /// <summary>
        /// True while ProcessCommand sets SelectedEntry from typed digits, so the setter does not
        /// reset the buffer the user is typing into.
        /// </summary>
        protected bool m_SettingInternally;
        public bool ShowNumericButtons = true;
        public ITranslatableString TranslatableTitle;
        public ITranslatableString TranslatablePrompt;
        public SelectionRequestEntry ResultingSelectedEntry;
        private SelectionRequestEntry m_SelectedEntry;
        /// <summary>
        /// Stays "." until Initialize copies the context's current separator.
        /// </summary>
        public string _decimalSeparator = ".";

        /// <summary>
        /// The Keyboard buffer.
        /// </summary>
        protected KeyboardBuffer m_KeyboardBuffer = new KeyboardBuffer();

        /// <summary>
        /// constructor
        /// </summary>
        public OpsSelectionRequest()
        {
            // Numeric only, because the typed value is parsed as an entry number.
            m_KeyboardBuffer.KeyboardNumericOnly = true;
            this.RequestType = OpsRequestType.Selection;
            this.Entries = new List<SelectionRequestEntry>();
            this.ResourceName = "SelectionDialog";
            // If this is a handheld
            if (OpsProcessor.IsHandheldStatic)
            {
                // Handheld devices use a separate dialog resource; the template name is the same
                // either way.
                this.ResourceName = "HHTDialogs.HHTSelectionDialog";
            }
            this.TemplateName = "Request.Selection";            
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get
            {
                if (TranslatableTitle != null)
                {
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
        /// EntryArea
        /// </summary>
        public string EntryArea { get; set; }

        /// <summary>
        /// Entries
        /// </summary>
        public List<SelectionRequestEntry> Entries { get; set; }

        /// <summary>
        /// Success
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// When true, OK with no selection closes with Success set and a null result, instead of
        /// showing an error.
        /// </summary>
        internal bool DontDoSelectionValidation { get; set; }

        /// <summary>
        /// The PosCore.DataStore.ConfigurationManager.UIConfiguration.DoubleHeightSelectionItems to pass along.
        /// </summary>
        internal bool DoubleHeightSelectionItems { get; set; }

        /// <summary>
        /// Selected Entry
        /// </summary>
        public SelectionRequestEntry SelectedEntry
        {
            get
            {
                return m_SelectedEntry;
            }
            set
            {
                m_SelectedEntry = value;
                OnPropertyChanged("SelectedEntry");

                // A selection made from outside, such as picking a row, replaces the buffer with
                // that entry's number. Example: choosing entry 12 makes the buffer "12" and
                // EntryArea shows it. A null selection leaves the buffer empty.
                if (!m_SettingInternally)
                {
                    m_KeyboardBuffer.Reset();
                    if (m_SelectedEntry != null)
                    {
                        // Add back the number, but not updating.
                        m_KeyboardBuffer.Add(m_SelectedEntry.Number.ToString());
                    }
                    this.KeyboardChanged();
                }
            }
        }

        // Handheld, tablet.
        public bool ShowNumericKeyPad
        {
            get
            {
                // On handhelds the keypad is hidden unless the platform is a TPro tablet;
                // everywhere else ShowNumericButtons decides.
                if (OpsProcessor.IsHandheldStatic && SimphonyEnvironment.CPCPlatform.TargetPlatform != ETargetPlatform.TproTablet)
                {
                    return false;
                }
                return ShowNumericButtons;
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
                // A null value is ignored, so the separator keeps its last value.
                if (value != null)
                {
                    _decimalSeparator = value;
                    this.OnPropertyChanged("DecimalSeparator");
                }
            }
        }

        #region ICommandProcessor members

        void ICommandProcessor.Initialize()
        {

            // Copies the separator from the context each time the request starts.
            this.DecimalSeparator = this.OpsContext.CurrentDecimalSeparator;
        }

        void ICommandProcessor.Shutdown()
        {
        }


        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (this.m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);

                this.KeyboardChanged();

                // if there's more than one,... disable otherwise it would fire to many times
                this.m_SettingInternally = true;
                // The selection is cleared first, so text that matches no entry leaves nothing
                // selected. Example: with entries 1 and 12, typing "1" selects 1, then "2" gives
                // "12" and selects 12, and "123" selects nothing.
                this.SelectedEntry = null;
                int newNumber = 0;
                if (CF.TryParse(m_KeyboardBuffer.Text, out newNumber))
                {
                    SelectionRequestEntry entry = FindEntry(newNumber);
                    if (entry != null)
                    {
                        this.SelectedEntry = entry;
                    }
                }

                // Reset here so later direct selections write their number back into the buffer
                // again.
                this.m_SettingInternally = false;
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                if (this.SelectedEntry == null)
                {
                    // Did they provide in numeric?
                    if (!this.DontDoSelectionValidation)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.INVALID_SELECTION);
                        // After an invalid OK the buffer is cleared, so the user starts typing the
                        // number from scratch.
                        m_KeyboardBuffer.Reset();
                        this.KeyboardChanged();
                    }
                    else // use the computer value.
                    {
                        // ResultingSelectedEntry is null in this branch; only Success tells the
                        // caller that OK was pressed.
                        ResultingSelectedEntry = SelectedEntry;
                        Success = true;
                        this.OpsContext.CloseCurrentRequest();
                    }
                }
                else
                {
                    ResultingSelectedEntry = SelectedEntry;
                    Success = true;
                    this.OpsContext.CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                Success = false;
                this.OpsContext.CloseCurrentRequest();
            }
            else
            {
                HandleCommonCommands(command);
                // Handle next language by refreshing the entries.
                if (command.Command == OpsCommandType.NextLanguage)
                {
                    // Rebuilding Entries after a language switch lets bound views redraw the
                    // translated names.
                    UpdateEntries();
                }
            }
            return CommandResult.Success;
        }

        private void UpdateEntries()
        {
            // Copies the same entries into a new list instance and raises the change for Entries.
            List<SelectionRequestEntry> oldEntries = this.Entries;
            this.Entries = new List<SelectionRequestEntry>();
            foreach (SelectionRequestEntry entry in oldEntries)
            {
                this.Entries.Add(entry);
            }
            OnPropertyChanged("Entries");
        }

        #endregion ICommandProcessor Members

        /// <summary>
        /// Returns the first entry in Entries whose Number equals the parsed value, or null when
        /// none matches.
        /// </summary>
        protected SelectionRequestEntry FindEntry(int number)
        {
            foreach (SelectionRequestEntry entry in Entries)
            {
                if (entry.Number == number)
                {
                    return entry;
                }
            }
            return null;
        }

        protected void KeyboardChanged()
        {
            // EntryArea shows the buffer's DisplayedText, not its raw Text.
            this.EntryArea = m_KeyboardBuffer.DisplayedText;
            OnPropertyChanged("EntryArea");
        }

        /// <summary>
        /// ToAutoTestRaisingString
        /// </summary>
        /// <returns></returns>
        public override string ToAutoTestRaisingString()
        {
            return string.Format("Request {0}: {1}", RequestType, Prompt);
        }
    }
}
