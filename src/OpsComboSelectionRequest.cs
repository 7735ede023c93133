/*
 * Lets the user pick one combo entry and shows the component items and savings that belong to it.
 * Each ComboMealItemsList row carries the number of the entry it belongs to. Setting SelectedEntry
 * filters the unrefined item and savings lists down to the rows with that number and raises change
 * notifications for the filtered lists. OK stores the selection in ResultingSelectedEntry and
 * closes the request. Cancel closes with Success false, and other commands go to the common
 * handler, with a language change also rebuilding Entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// Holds one display line: a label, its amount text, and the number of the combo entry the line
    /// belongs to.
    /// </summary>
    public class ComboMealItemsList
    {
        private string Name;
        private string Amount;
        private long Number;

        public ComboMealItemsList(string name, string amount, long number)
        {
            Name = name;
            Amount = amount;
            Number = number;
        }

        public string ItemName { get { return Name; } set { Name = value; } }
        public string ItemAmount { get { return Amount; } set { Amount = value; } }
        public long ItemNumber { get { return Number; } set { Number = value; } }

        /// <summary>
        /// Builds a fixed 39-character line: the name is padded or cut to 27 characters, then the
        /// amount fills 12 characters. For example, "Fries" and "1.50" give "Fries" plus 22 spaces,
        /// then 8 spaces and "1.50".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 27; i++)
            {
                if (ItemName.Length > i)
                {
                    sb.Append(ItemName[i]);
                }
                else
                {
                    sb.Append(' ');
                }
            }
            // Shorter amounts are right-aligned with leading spaces. Amounts of 12 characters or
            // more keep only their first 12.
            if (ItemAmount.Length < 12)
            {
                sb.Append(' ', 12 - ItemAmount.Length);
                sb.Append(ItemAmount);
            }
            else
            {
                sb.Append(ItemAmount.Substring(0, 12));
            }
            return sb.ToString();
        }

    }

    public class OpsComboSelectionRequest : OpsRequest, ICommandProcessor, INotifyPropertyChanged
    {
        #region Constants
        const int REQ_NOT_DEFINED = 1;
        #endregion

        #region Constructor
        public OpsComboSelectionRequest()
        {
            RequestType = OpsRequestType.ComboSelection;
            Entries = new List<SelectionRequestEntry>();
            ResourceName = "ComboSelectionDialog";
            TemplateName = @"Request.ComboSelection";
        }
        #endregion

        #region Properties

        #region Read/Write
        public string EntryArea { get; set; }
        #endregion

        #region Write Only
        public List<SelectionRequestEntry> Entries { get; set; }
        /// <summary>
        /// Both unrefined lists must be assigned before a non-null SelectedEntry is set, because
        /// the filter methods iterate them.
        /// </summary>
        public List<ComboMealItemsList> UnRefinedComboMealItemsList { get; set; }
        public List<ComboMealItemsList> ComboMealItems { get; set; }
        public List<ComboMealItemsList> UnRefinedSavingsList { get; set; }
        public List<ComboMealItemsList> Savings { get; set; }
        #endregion

        #region Read Only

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
        public string MenuItemHeader
        {
            get
            {
                if (TranslatableMenuItemHeader != null)
                {
                    return TranslatableMenuItemHeader.GetString(LanguageId);
                }
                return "";
            }
        }

        #endregion
        #endregion

        #region Member variables
        #region Public
        private KeyboardBuffer m_KeyboardBuffer = new KeyboardBuffer();
        public ITranslatableString TranslatableTitle;
        public ITranslatableString TranslatablePrompt;
        public ITranslatableString TranslatableMenuItemHeader;
        public bool Success { get; set; }
        /// <summary>
        /// Each assignment rebuilds ComboMealItems and Savings for the new entry before announcing
        /// the selection change. Assigning null leaves both lists empty.
        /// </summary>
        public SelectionRequestEntry SelectedEntry 
        { 
            get { return m_SelectedEntry; } 
            set 
            { 
                m_SelectedEntry = value;
                UpdateMenuItems();  
                UpdateSavings();
                OnPropertyChanged("SelectedEntry");
            } 
        }
        public SelectionRequestEntry ResultingSelectedEntry;
        #endregion

        #region Internal
        #endregion
        #region Private
        private SelectionRequestEntry m_SelectedEntry;
        /// <summary>
        /// The entry number that PreSelectFirstEntry looks for.
        /// </summary>
        int firstItem = 1;
        #endregion
        #endregion

        /// <summary>
        /// Builds a new list on every call instead of clearing the old one, and keeps only the rows
        /// whose ItemNumber equals the selected entry's Number.
        /// </summary>
        private void UpdateMenuItems()
        {
            ComboMealItems = new List<ComboMealItemsList>();
            if (m_SelectedEntry != null)
            {
                foreach (ComboMealItemsList item in UnRefinedComboMealItemsList)    //itterates through every single item in the list and repopulates this request based on
                {                                                                   //the information of the item being sent to that resource
                    if (m_SelectedEntry.Number == item.ItemNumber)
                    {
                        ComboMealItems.Add(item);
                    }
                }
            }
            OnPropertyChanged("ComboMealItems");
        }
        private void UpdateSavings()
        {
            Savings = new List<ComboMealItemsList>();    //new instance of the list...

            if (m_SelectedEntry != null)        //if we actually have an entry that's been selected...
            {
                foreach (ComboMealItemsList item in UnRefinedSavingsList)   //itterate through the list of all potential savings amount
                {
                    if (m_SelectedEntry.Number == item.ItemNumber)
                    {
                        Savings.Add(item);  //save it to this selection rquest to be sent to the resource
                    }
                }
            }
            OnPropertyChanged("Savings");   //say to the resouce that there's a change to this selection request
        }

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.DialogOk)
            {
                // Without a selection, an error is shown, the keyboard buffer is cleared and
                // EntryArea is refreshed to the emptied text. The request stays open.
                if (SelectedEntry == null)
                {
                    OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.MustSelectOne);
                    m_KeyboardBuffer.Reset();
                    KeyboardChanged();
                }
                else
                {
                    ResultingSelectedEntry = SelectedEntry;
                    Success = true;
                    OpsContext.CloseCurrentRequest();
                }
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                Success = false;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                HandleCommonCommands(command);
                // After a language change, Entries is replaced with a new list holding the same
                // entries. The new reference and notification cause the entries' text to be read
                // again.
                if (command.Command == OpsCommandType.NextLanguage)
                {
                    UpdateEntries();
                }
            }
            return CommandResult.Success;
        }

        private void KeyboardChanged()
        {
            EntryArea = m_KeyboardBuffer.DisplayedText;
            OnPropertyChanged("EntryArea");
        }

        private void UpdateEntries()
        {
            List<SelectionRequestEntry> oldEntries = Entries;
            Entries = new List<SelectionRequestEntry>();
            foreach (SelectionRequestEntry oldEntry in oldEntries)
            {
                Entries.Add(oldEntry);
            }

            OnPropertyChanged("Entries");
        }

        /// <summary>
        /// Returns the first entry with the given number, or null if none has it.
        /// </summary>
        private SelectionRequestEntry FindEntry(int number)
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

        public override string ToAutoTestRaisingString()
        {
            return String.Format("Request {0}: {1}", RequestType, Prompt);
        }
        
        /// <summary>
        /// Selects the entry numbered firstItem only when nothing is selected yet. The entry is
        /// also marked IsSelected so its display shows it as chosen.
        /// </summary>
        public void PreSelectFirstEntry()
        {
            if (SelectedEntry == null)
            {
                SelectedEntry = FindEntry(firstItem);
                if (SelectedEntry != null)
                {
                    SelectedEntry.IsSelected = true;
                }
            }
        }
    }
}
