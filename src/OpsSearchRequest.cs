/*
 * Search dialog that filters a full list, m_SelectionList, into Entries. An entry matches when its
 * CompareName contains the typed text; OK returns the selected entry. Typed characters go to a
 * KeyboardBuffer that accepts letters. Backspace and Clear drop the current results so the next
 * search starts from the whole list, while other keystrokes narrow the results already shown.
 * SetVirtualList publishes a slice of Entries for lists too large to show at once. Every command
 * returns Success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using Elmetor.Ops.Input;
using System.Linq;

namespace Elmetor.Ops
{
    /// <summary>
    /// OpsSearchRequest
    /// </summary>
    public class OpsSearchRequest : OpsRequest, ICommandProcessor, INotifyPropertyChanged
    {
        public ITranslatableString TranslatableTitle;

        public ITranslatableString TranslatablePrompt;

        /// <summary>
        /// The SelectionRequestEntry is none virtualized search Request.
        /// </summary>
        public SelectionRequestEntry ResultingSelectedEntry;
        private SelectionRequestEntry m_SelectedEntry;

        /// <summary>
        /// Selected Entries
        /// </summary>
        public Dictionary<int, SelectionRequestEntry> SelectedEntries { get; set; } = new Dictionary<int, SelectionRequestEntry>();

        /// <summary>
        /// The Keyboard buffer.
        /// </summary>
        protected KeyboardBuffer m_KeyboardBuffer = new KeyboardBuffer();

        /// <summary>
        /// OpsSearchRequest
        /// </summary>
        public OpsSearchRequest()
        {
            // Turned off so letters as well as digits can be typed into the search text.
            m_KeyboardBuffer.KeyboardNumericOnly = false;
            this.RequestType = OpsRequestType.Search;
            // Both lists start empty. DoSearch reads m_SelectionList whenever Entries is empty, so
            // searching finds nothing until one of them is filled.
            this.Entries = new List<SelectionRequestEntry>();
            this.m_SelectionList = new List<SelectionRequestEntry>();
            this.ResourceName = "SearchDialog";
            this.TemplateName = "Request.Search";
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
        /// The list of virtual enttries
        /// </summary>
        public List<SelectionRequestEntry> VirtualEntries { get; set; }

        /// <summary>
        /// m_SelectionList
        /// </summary>
        public List<SelectionRequestEntry> m_SelectionList { get; set; }

        /// <summary>
        /// Success
        /// </summary>
        public bool Success { get; set; }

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
                this.OnPropertyChanged("SelectedEntry");
            }
        }

        #region ICommandProcessor members

        /// <summary>
        /// Initialize
        /// </summary>
        void ICommandProcessor.Initialize()
        {
        }

        /// <summary>
        /// Shut down
        /// </summary>
        void ICommandProcessor.Shutdown()
        {

        }

        /// <summary>
        /// Set the virtual list - For searching large amounts of items, you have to set the Source List instead of the virtual ones
        /// </summary>
        /// <param name="index"></param>
        /// <param name="rowCount"></param>
        public void SetVirtualList(int index, int rowCount)
        {
            // Clamps the window to the end of Entries. Example: with 10 entries, index 8 and
            // rowCount 5 gives rowCount 2, so entries 8 and 9. A null Entries, or an index at or
            // past the count, yields an empty list.
            if (Entries != null &&
                index < Entries.Count)
            {
                if (index + rowCount > Entries.Count)
                    rowCount = Entries.Count - index;

                VirtualEntries = Entries.Skip(index).Take(rowCount).ToList();
            }
            else
                VirtualEntries = new List<SelectionRequestEntry>();

            // Raised in both cases, so the view always receives the new slice.
            OnPropertyChanged("VirtualEntries");
        }

        /// <summary>
        /// Process Command
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Forwards to the protected virtual method so derived search requests can override
            // command handling.
            return ProcessCommand(command);
        }

        /// <summary>
        /// ProcessCommand
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        protected virtual CommandResult ProcessCommand(OpsCommand command)
        {
            if (this.m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);

                this.KeyboardChanged();

                if (command.Command == OpsCommandType.Backspace ||
                    command.Command == OpsCommandType.ClearKey)
                {
                    // Clearing Entries makes DoSearch start again from m_SelectionList, so
                    // deleting a character widens the results instead of searching only the
                    // narrower ones.
                    Entries = null;
                }

                // Any keystroke clears the current selection, so OK after typing needs a fresh
                // pick.
                this.SelectedEntry = null;
                string newEntryEdit = this.m_KeyboardBuffer.Text;
                if (newEntryEdit != null &&
                    newEntryEdit.Length > 0 &&
                    m_SelectionList != null)
                {
                    // Example: if Entries holds the matches for "ca", typing "t" searches "cat"
                    // only within those matches.
                    this.DoSearch(newEntryEdit);
                }
                else
                {
                    // Empty text shows the full list; the same list instance is assigned, not a
                    // copy.
                    this.Entries = m_SelectionList;
                }

                OnPropertyChanged("Entries");
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                if (this.SelectedEntry == null)
                {
                    // OK with nothing selected shows an error and keeps the dialog open.
                    OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.INVALID_SELECTION);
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
            else if (command.Command == OpsCommandType.AddItem)
            {
                // AddItem records a result but never closes the dialog. With no single selection,
                // a non-empty SelectedEntries still sets Success while ResultingSelectedEntry is
                // left null.
                if (this.SelectedEntry != null)
                {
                    if (SelectedEntry == null)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.INVALID_SELECTION);
                    }
                    else
                    {
                        ResultingSelectedEntry = SelectedEntry;
                        Success = true;
                    }
                }
                else
                {
                    if (SelectedEntries.Count == 0)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.INVALID_SELECTION);
                    }
                    else
                    {
                        ResultingSelectedEntry = SelectedEntry;
                        Success = true;
                    }
                }
            }
            else
            {
                HandleCommonCommands(command);
                // Handle next language by refreshing the entries.
                if (command.Command == OpsCommandType.NextLanguage)
                {
                    // Rebuilding Entries after a language switch makes bound views redraw the
                    // entries' names.
                    UpdateEntries();
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Update the entries.
        /// </summary>
        protected void UpdateEntries()
        {
            // The same entries are copied into a new list, and that new instance replaces the old
            // one before the change is raised.
            List<SelectionRequestEntry> oldEntries = this.Entries;
            this.Entries = new List<SelectionRequestEntry>();
            foreach (SelectionRequestEntry entry in oldEntries)
            {
                this.Entries.Add(entry);
            }
            OnPropertyChanged("Entries");
        }

        #endregion ICommandProcessor Members

        protected void KeyboardChanged()
        {
            // EntryArea mirrors what the buffer displays, which can differ from its raw Text.
            this.EntryArea = m_KeyboardBuffer.DisplayedText;
            OnPropertyChanged("EntryArea");
        }

        /// <summary>
        /// Searches the current Entries when it holds any entries; otherwise it searches
        /// m_SelectionList.
        /// </summary>
        private void DoSearch(string searchText)
        {
            List<SelectionRequestEntry> fromList = new List<SelectionRequestEntry>();
            fromList = this.Entries == null || this.Entries.Count == 0 ? m_SelectionList : Entries;

            // Entries is replaced with a fresh list before matching, so a search with no match
            // leaves an empty list, not null.
            this.Entries = new List<SelectionRequestEntry>();

            if (fromList != null &&
                fromList.Count > 0)
            {
                // Only the search text is lowercased. CompareName is compared as stored using
                // IndexOf, so a match depends on CompareName's own casing.
                string lowerString = searchText.ToLower();

                foreach (SelectionRequestEntry entry in fromList)
                {
                    if (entry.CompareName.IndexOf(lowerString) >= 0)
                    {
                        this.Entries.Add(entry);
                    }
                }
            }
        }


        /// <summary>
        /// ToAutoTestRaisingString
        /// </summary>
        /// <returns></returns>
        public override string ToAutoTestRaisingString()
        {
            return string.Format("Request {0}: {1}", RequestType, Prompt);
        }

        /// <summary>
        /// Linear scan that returns the first entry in Entries with this Number, or null when none
        /// matches.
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
    }
}
