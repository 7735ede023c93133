/*
 * Runs a SIM input dialog as an entry request. ICommandProcessor.ProcessCommand receives each
 * operator command, feeds keystrokes into the inherited keyboard buffer and copies card-swipe data
 * into window entries. The handler for the current SimCommand mode then decides whether to move
 * the cursor row or close the request. Window entries are kept in a SortedList and drawn through
 * an ISimDialogExecutor, with rows numbered from 1 and m_CurrentRow marking the row that takes
 * typed text. Setting SimCommand switches on the layout flags that decide which areas are drawn
 * and refreshed. CloseRequest drops the executor, so drawing calls made after it draw nothing.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Elmetor.Ops;
using Elmetor.PosCore;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;

using Elmetor.Ops.SIM.Commands;

namespace Elmetor.Ops.SIM.Input
{
    public class OpsSimInputRequest : OpsEntryRequest, INotifyPropertyChanged, ICommandProcessor
    {
        /// <summary>
        /// The 1-based row that holds the cursor and receives keyboard text. 0 means no row is
        /// chosen yet, and DisplayChar and UpdateRow then move it to the first row that has a
        /// value-bearing entry.
        /// </summary>
        private int m_CurrentRow;
        /// <summary>
        /// Backing field for SimCommand. ProcessCommand and ProcessMagCardCommand switch on it to
        /// choose how each command is handled.
        /// </summary>
        private SimCommandType m_SimCommand;

        public OpsSimInputRequest()
        {
            RequestType = OpsRequestType.SimInput;
            Entries = new SortedList<int, WindowEntry>();
            TouchScreenEntries = new List<TouchScreenEntry>();
            m_CurrentRow = 0;

            // Default for SIM commands.
            ResourceName = "SimInputDialog";
            TemplateName = "Request.SimInput";

            // Every layout flag starts off. SetLayout only ever switches flags on, so these
            // defaults are what keep hidden any area that the chosen mode does not name.
            ShowPrompt = false;
            ShowEntryArea = false;
            ShowDisplayArea = false;
            ShowKeyboard = false;
            ShowSaveButton = false;
            ShowCancel = false;
            ShowConfirmEnter = false;
            ShowNavigationButtonPanel = false;
            ShowTouchscreen = false;

            MagStatus = false;
        }

        public void SetKeyBoardMaxCount(int maxCount)
        {
            m_KeyboardBuffer.KeyboardMaxCount = maxCount;
        }

        #region Updated Properties
        /// <summary>
        /// Rows and Columns give the display size used for padding in DisplayChar and UpdateRow.
        /// Rows, less the entry count, also gives the grid height in SetupGrid. TSRows and
        /// TSColumns size the touchscreen.
        /// </summary>
        public int                    Rows { get; set; }
        public int                    Columns { get; set; }
        public int                    TSRows { get; set; }
        public int                    TSColumns { get; set; }
        /// <summary>
        /// The integer key sets the drawing and search order. Each WindowEntry carries its own Row
        /// and Col, so several entries can share a row; the first one by key in a row is the one
        /// drawn with replaceValue true.
        /// </summary>
        public SortedList<int, WindowEntry> Entries       { get; set; }
        public List<TouchScreenEntry> TouchScreenEntries  { get; set; }

        /// <summary>
        /// Recorded before ProcessKeyboardCommand runs, so when a ClearKey is rewritten to
        /// DialogCancel this still holds the original ClearKey.
        /// </summary>
        public OpsCommand LastCommand { get; set; }

        /// <summary>
        /// The drawing target. SetupGrid, SetDisplayGridHeight, DisplayChar and UpdateRow(int)
        /// check it for null before drawing, and CloseRequest sets it to null.
        /// </summary>
        public ISimDialogExecutor SimDialogExecutor { get; set; }

        public SimCommandType SimCommand
        {
            get { return m_SimCommand; }
            set 
            { 
                // The mode's layout is applied at once. SetLayout never clears a flag, so changing
                // mode a second time leaves the earlier mode's flags on as well.
                m_SimCommand = value;
                SetLayout(m_SimCommand);
            }
        }
        /// <summary>
        /// Set to true when a card swipe is taken in the Input, InputKey, DisplayIslTs or
        /// PopUpIslTs modes. After the constructor, nothing here sets it back to false.
        /// </summary>
        public bool MagStatus;
        
        public bool ShowPrompt              { get; set; }
        public bool ShowEntryArea           { get; set; }
        public bool ShowDisplayArea         { get; set; }
        public bool ShowKeyboard            { get; set; }
        public bool ShowSaveButton          { get; set; }
        public bool ShowCancel              { get; set; }
        public bool ShowConfirmEnter        { get; set; }
        public bool ShowNavigationButtonPanel { get; set; }
        public bool ShowTouchscreen         { get; set; }
        public bool ShowDisplayGrid         { get; set; }
        #endregion

        #region ICommandProcessor Members

        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        /// <summary>
        /// Every command passes through three stages in a fixed order: keyboard handling, which may
        /// replace the command, then card-swipe handling, then the handler for the current mode. It
        /// reports Success whatever the handlers did; the dialog's own outcome is carried by the
        /// Success property that CloseRequest sets.
        /// </summary>
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            LastCommand = command;

            // Passed by ref so that a ClearKey on an empty buffer reaches the mode handler below
            // as DialogCancel.
            ProcessKeyboardCommand(ref command);

            // Card data is masked and copied into entries before the mode switch. In WindowEdit
            // and WindowInput a swipe closes the request here, and the same MagCard command still
            // goes on to the mode handler.
            ProcessMagCardCommand(command);

            // A mode with no case here gets only keyboard and card handling.
            switch (m_SimCommand)
            {
                case SimCommandType.Input:
                    ProcessCommandInput(command);
                    break;

                case SimCommandType.InputKey:
                    ProcessCommandInputKey(command);
                    break;

                case SimCommandType.DisplayIslTs:
                    ProcessCommandDisplayIslTs(command);
                    break;

                case SimCommandType.PopUpIslTs:
                    ProcessCommandPopUpIslTs(command);
                    break;

                case SimCommandType.WaitForClear:
                    ProcessCommandWaitForClear(command);
                    break;

                case SimCommandType.WaitForConfirm:
                    ProcessCommandWaitForConfirm(command);
                    break;

                case SimCommandType.WaitForEnter:
                    ProcessCommandWaitForEnter(command);
                    break;

                case SimCommandType.WindowEdit:
                    ProcessCommandWindowEdit(command);
                    break;

                case SimCommandType.WindowEditWithSave:
                    ProcessCommandWindowEditWithSave(command);
                    break;

                case SimCommandType.WindowInput:
                    ProcessCommandWindowInput(command);
                    break;

                case SimCommandType.WindowInputWithSave:
                    ProcessCommandWindowInputWithSave(command);
                    break;
            }
            return CommandResult.Success;
        }
        #endregion

        /// <summary>
        /// Handle Keyboard input.  Don't pass ClearKey events onto the rest of the code unless the keyboard
        /// buffer is empty.  If Clear is pressed when empty, cancel out of the window.
        /// </summary>
        /// <param name="command"></param>
        private void ProcessKeyboardCommand(ref OpsCommand command)
        {
            // Only commands that the buffer recognises as keyboard input are handled; any other
            // command leaves the buffer and the command untouched.
            if (m_KeyboardBuffer.IsKeyboardCommand(command, true) == true)
            {
                // don't pass control onto the rest if clear is pressed in all cases, or if the buffer is empty in some cases
                if (command.Command == OpsCommandType.ClearKey)
                {
                    // In InputKey mode the ClearKey never reaches the buffer, so typed text stays
                    // as it is. ProcessCommandInputKey then closes the request as failed on that
                    // ClearKey.
                    if (m_SimCommand == SimCommandType.InputKey)
                    {
                        return; // don't pass this onto the rest of the code
                    }
                    else
                    {
                        // if buffer is empty, treat the clear command as a cancel
                        if (m_KeyboardBuffer.Text != null && m_KeyboardBuffer.Text.Length == 0)
                        {
                            // A null Text does not count as empty, so in that case the ClearKey is
                            // passed on to the buffer. With Text "" in WindowEdit the swap makes
                            // the request close as failed. In WaitForEnter the resulting
                            // DialogCancel is ignored.
                            command = new OpsCommand(OpsCommandType.DialogCancel);
                            return;
                        }
                    }
                }

                m_KeyboardBuffer.ProcessCommand(command);

                // Update Value for row
                if (m_KeyboardBuffer.Text != null)
                {
                    // The typed text goes into the first value-bearing entry on the cursor row, in
                    // key order. Label entries on that row, and any later value entry sharing the
                    // row, are left alone.
                    foreach (WindowEntry entry in Entries.Values)
                    {
                        if (entry.Row == m_CurrentRow && entry.HasValue == true)
                        {
                            entry.Value = m_KeyboardBuffer.Text;
                            break;
                        }
                    }
                }
                // Redraws only the cursor row, not the whole grid, and refreshes the EntryArea and
                // Prompt bindings.
                KeyboardChanged(false);
            }
        }

        private void ProcessMagCardCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.MagCard)
            {
                // Stored in a field because MaskIslTrackData reads it and writes into it. When
                // Data is not MagStripeReaderData the field becomes null and the swipe is ignored.
                m_MagStripeData = command.Data as MagStripeReaderData;
                if (m_MagStripeData == null)
                {
                    return;
                }

                // Masking runs first and writes into the same track arrays, so every
                // GetMagcardData call below reads the masked data.
                MaskIslTrackData();

                switch (m_SimCommand)
                {
                    case SimCommandType.Input:
                    case SimCommandType.InputKey:
                    case SimCommandType.DisplayIslTs:
                    case SimCommandType.PopUpIslTs:
                        {
                            MagStatus = true;
                            // The swipe fills the cursor row's value entry. If that row has no
                            // value entry, nothing is filled and nothing is redrawn, though
                            // MagStatus has already been set.
                            WindowEntry entry = GetCurrentWindowEntry();
                            if (entry != null)
                            {
                                // An unlinked entry takes the card data for itself. Otherwise the
                                // linked entries are filled in key order, each in its own
                                // IoFormat.
                                if (entry.MagLink == SimMagLinkType.None)
                                {
                                    entry.Value = OpsWindowCommand.GetMagcardData(entry.IoFormat, m_MagStripeData);
                                }
                                else
                                {
                                    foreach (WindowEntry curEntry in Entries.Values)
                                    {
                                        // By C# precedence this reads Track2 || (Track1 &&
                                        // HasValue). Track2 entries are filled whatever their
                                        // HasValue is; Track1 entries are filled only when they
                                        // hold a value.
                                        if (curEntry.MagLink == SimMagLinkType.Track2 ||
                                            curEntry.MagLink == SimMagLinkType.Track1 && curEntry.HasValue == true)
                                        {
                                            curEntry.Value = OpsWindowCommand.GetMagcardData(curEntry.IoFormat, m_MagStripeData);
                                        }
                                        else if (curEntry.MagLink == SimMagLinkType.All && curEntry.HasValue == true)
                                        {
                                            curEntry.Value = OpsWindowCommand.GetMagcardData(curEntry.IoFormat, m_MagStripeData);
                                            // An All-linked value entry is filled and ends the
                                            // loop, so linked entries after it by key keep their
                                            // old values.
                                            break;
                                        }
                                    }
                                }
                                // Several rows may have changed, so the whole grid is redrawn
                                // rather than only the cursor row.
                                KeyboardChanged(true);
                            }
                        }
                        break;
                    case SimCommandType.WindowEdit:
                    case SimCommandType.WindowInput:
                        {
                            // In these two modes the swipe ends the dialog as successful without
                            // copying card data into any entry.
                            CloseRequest(true);
                        }
                        break;
                }
            }
        }

        private void ProcessScannerCommand(OpsCommand command)
        {
            // Barcodes go into EntryArea only while the entry area is shown. They are not written
            // into any window entry or into the keyboard buffer.
            ScannerReaderData scannerData = command.Data as ScannerReaderData;
            if (scannerData != null && ShowEntryArea == true)
            {
                EntryArea = scannerData.BarcodeString;
                OnPropertyChanged("EntryArea");
            }
        }

        private void ProcessCommandInput(OpsCommand command)
        {
            // OK, Next and Save all end the dialog as successful, and Cancel ends it as failed.
            // Prev, Home and End only move the cursor row, and anything else goes to
            // HandleCommonCommands.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                case OpsCommandType.Save:
                    CloseRequest(true);
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.DialogPrev:
                    SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;
                
                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                case OpsCommandType.Scanner:
                    ProcessScannerCommand(command);
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandInputKey(OpsCommand command)
        {
            // The mode waits for a single key. Enter, OK, Save, Exit and every navigation command
            // close the request as successful, and Clear or Cancel close it as failed. Other
            // commands, apart from scanner input, are dropped without reaching
            // HandleCommonCommands.
            switch (command.Command)
            {
                case OpsCommandType.EnterKey:
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogHome:
                case OpsCommandType.DialogEnd:
                case OpsCommandType.DialogUp:
                case OpsCommandType.DialogDown:
                case OpsCommandType.DialogLeft:
                case OpsCommandType.DialogRight:
                case OpsCommandType.DialogPageUp:
                case OpsCommandType.DialogPageDown:
                case OpsCommandType.DialogExit:
                case OpsCommandType.Save:
                    CloseRequest(true);
                    break;

                case OpsCommandType.ClearKey:
                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.Scanner:
                    ProcessScannerCommand(command);
                    break;
            }
        }

        private void ProcessCommandDisplayIslTs(OpsCommand command)
        {
            // Any command other than Cancel, NextLanguage, Timer and LocalActivity ends the dialog
            // as successful, so the listed OK and navigation cases act the same as the inner
            // default. Cancel closes it as failed.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                case OpsCommandType.DialogPrev:
                case OpsCommandType.DialogUp:
                case OpsCommandType.DialogDown:
                case OpsCommandType.Save:
                    CloseRequest(true);
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                default:
                    // Only these three commands keep the dialog open; they go to
                    // HandleCommonCommands.
                    switch (command.Command)
                    {
                        case OpsCommandType.NextLanguage:
                        case OpsCommandType.Timer:
                        case OpsCommandType.LocalActivity:
                            HandleCommonCommands(command, false);
                            break;
                        default:
                            CloseRequest(true);
                            break;
                    }
                    break;
            }
        }

        private void ProcessCommandPopUpIslTs(OpsCommand command)
        {
            // Same rules as ProcessCommandDisplayIslTs: Cancel fails, NextLanguage, Timer and
            // LocalActivity keep the dialog open, and every other command closes it as successful.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                case OpsCommandType.DialogPrev:
                case OpsCommandType.DialogUp:
                case OpsCommandType.DialogDown:
                case OpsCommandType.Save:
                    CloseRequest(true);
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                default:
                    switch (command.Command)
                    {
                        case OpsCommandType.NextLanguage:
                        case OpsCommandType.Timer:
                        case OpsCommandType.LocalActivity:
                            HandleCommonCommands(command, false);
                            break;
                        default:
                            CloseRequest(true);
                            break;
                    }
                    break;
            }
        }

        private void ProcessCommandWaitForClear(OpsCommand command)
        {
            // Cancel is the answer this mode waits for, so it closes the request as successful. OK
            // and Next only step to the next value row and never close the dialog.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    SetCurrentRow(GetNextRow(m_CurrentRow));
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(true);
                    break;

                case OpsCommandType.DialogPrev:
                    // GetFirstRow resets the keyboard buffer whenever its result differs from
                    // m_CurrentRow, so this comparison alone clears typed text when the cursor is
                    // not on the first row.
                    if (m_CurrentRow != GetFirstRow()) // If this is not the first row
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandWaitForConfirm(OpsCommand command)
        {
            // OK and Next end the dialog as successful and Cancel ends it as failed. Prev on the
            // first row stays where it is instead of closing.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    CloseRequest(true);
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.DialogPrev:
                    if (m_CurrentRow != GetFirstRow()) // If this is not the first row
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandWaitForEnter(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    CloseRequest(true);
                    break;

                case OpsCommandType.DialogCancel:
                    // Cancel is consumed with no action, so this handler closes the dialog only on
                    // OK or Next. A ClearKey on an empty buffer, rewritten to DialogCancel, is
                    // dropped here too.
                    break;
                
                case OpsCommandType.DialogPrev:
                    if (m_CurrentRow != GetFirstRow()) // If this is not the first row
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandWindowEdit(OpsCommand command)
        {
            // The cursor walks forward through value rows, and the dialog ends at either end: OK
            // or Next on the last row closes it as successful, and Prev on the first row closes it
            // as failed.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    // GetLastRow resets the buffer when the cursor is on another row, and
                    // GetNextRow resets it again as the cursor moves.
                    if (m_CurrentRow == GetLastRow()) // If this is the last row
                    {
                        CloseRequest(true);
                    }
                    // With value rows {2,4,7} and the cursor on 4, OK moves to 7. OK on 7 closes
                    // the request, and GetNextRow(7) returns 7; the executor is then null, so this
                    // redraw draws nothing.
                    SetCurrentRow(GetNextRow(m_CurrentRow));
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.DialogPrev:
                    if (m_CurrentRow == GetFirstRow()) // If this is the first row
                    {
                        CloseRequest(false);
                    }
                    else
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandWindowEditWithSave(OpsCommand command)
        {
            // Navigation wraps around, so only Save closes the dialog as successful and Cancel
            // closes it as failed. With value rows {2,4,7}, Next from 7 returns to 2 and Prev from
            // 2 goes to 7.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    if (m_CurrentRow == GetLastRow()) // If this is the last row
                    {
                        SetCurrentRow(GetFirstRow());
                    }
                    else
                    {
                        SetCurrentRow(GetNextRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.DialogPrev:
                    if (m_CurrentRow == GetFirstRow()) // If this is the first row
                    {
                        SetCurrentRow(GetLastRow());
                    }
                    else
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                case OpsCommandType.Save:
                    CloseRequest(true);
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandWindowInput(OpsCommand command)
        {
            // Same rules as ProcessCommandWindowEdit: OK or Next on the last row succeeds, and
            // Prev on the first row fails.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    if (m_CurrentRow == GetLastRow()) // If this is the last row
                    {
                        CloseRequest(true);
                    }
                    SetCurrentRow(GetNextRow(m_CurrentRow));
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.DialogPrev:
                    if (m_CurrentRow == GetFirstRow()) // If this is the first row
                    {
                        CloseRequest(false);
                    }
                    else
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        private void ProcessCommandWindowInputWithSave(OpsCommand command)
        {
            // Same wrap-around rules as ProcessCommandWindowEditWithSave, with only Save closing
            // the dialog as successful.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                case OpsCommandType.DialogNext:
                    if (m_CurrentRow == GetLastRow()) // If this is the last row
                    {
                        SetCurrentRow(GetFirstRow());
                    }
                    else
                    {
                        SetCurrentRow(GetNextRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogCancel:
                    CloseRequest(false);
                    break;

                case OpsCommandType.DialogPrev:
                    if (m_CurrentRow == GetFirstRow()) // If this is the first row
                    {
                        SetCurrentRow(GetLastRow());
                    }
                    else
                    {
                        SetCurrentRow(GetPreviousRow(m_CurrentRow));
                    }
                    break;

                case OpsCommandType.DialogHome:
                    SetCurrentRow(GetFirstRow());
                    break;

                case OpsCommandType.DialogEnd:
                    SetCurrentRow(GetLastRow());
                    break;

                case OpsCommandType.Save:
                    CloseRequest(true);
                    break;

                default:
                    HandleCommonCommands(command, false);
                    break;
            }
        }

        /// <summary>
        /// Sets up the the display grid.  This includes the touch screen and the window entries.
        /// </summary>
        public void SetupGrid()
        {
            if (SimDialogExecutor != null)
            {
                if (ShowDisplayArea == true)
                {
                    // The grid gets the rows that entries do not take: Rows 10 with 3 entries
                    // gives a grid of 7 rows by Columns. The count is of entries, not of distinct
                    // rows.
                    SimDialogExecutor.SetupGrid(Rows - Entries.Values.Count, Columns);
                }
                if (ShowTouchscreen == true)
                {
                    SimDialogExecutor.SetupTouchScreen(TSRows, TSColumns, TouchScreenEntries);
                }
            }
        }

        public void SetDisplayGridHeight(int rows)
        {
            if (SimDialogExecutor != null)
            {
                SimDialogExecutor.SetDisplayGridHeight(rows);
            }
        }

        /// <summary>
        /// Displays characters for window entries.  (DisplayChar)
        /// </summary>
        public void DisplayChar()
        {
            bool dataShown = false;

            // A request with no cursor row first picks the lowest value row, and GetNextRow resets
            // the keyboard buffer as it moves.
            if (m_CurrentRow == 0)
            {
                m_CurrentRow = GetNextRow(0);
            }

            if (SimDialogExecutor != null)
            {
                // Tracks which rows have been drawn. The first entry met on a row, in key order,
                // is sent with replaceValue true, and later entries on that row are sent with
                // false.
                Dictionary<int, bool> rowUpdate = new Dictionary<int, bool>();

                foreach (WindowEntry entry in Entries.Values)
                {
                    // Need to set this up first.
                    if (rowUpdate.ContainsKey(entry.Row) == false)
                    {
                        rowUpdate.Add(entry.Row, true);
                    }
                    else
                    {
                        rowUpdate[entry.Row] = false;
                    }
                    UpdateRow(entry, rowUpdate[entry.Row]);
                    dataShown = true;
                }

                // Padding runs only when at least one entry was drawn and both sizes are positive.
                if (dataShown == true && Rows > 0 && Columns > 0)
                {
                    SimDialogExecutor.PadHeightWidthOfDisplay(Rows, Columns);
                }

                // The height is the number of entries, so each entry counts even when several
                // share a row.
                SetDisplayGridHeight(Entries.Count);
            }
        }

        public void Clear()
        {
            // SetupGrid reads Entries.Count, so it must run before ClearEntries empties the list.
            SetupGrid();
            ClearEntries();
        }

        public void AddWindowEntries(SortedList<int, WindowEntry> list)
        {
            if (list != null)
            {
                foreach (int key in list.Keys)
                {
                    // SortedList.Add throws ArgumentException when a key is already present. A
                    // list that shares a key with Entries fails partway, and the entries added
                    // before the clash stay in Entries.
                    Entries.Add(key, list[key]);
                }
            }
        }

        public void AddTouchScreenEntries(List<TouchScreenEntry> list)
        {
            if (list != null)
            {
                foreach (TouchScreenEntry entry in list)
                {
                    // Entries are appended in the given order, and no check for duplicates is
                    // made.
                    TouchScreenEntries.Add(entry);
                }
            }
        }

        /// <summary>
        /// Clears the Entries collection.
        /// </summary>
        public void ClearEntries()
        {
            // A new list replaces the old one instead of emptying it, so any code still holding
            // the previous Entries reference keeps its entries.
            Entries = new SortedList<int, WindowEntry>();
        }

        /// <summary>
        /// Sets the template layout based on the type of SIM command.
        /// </summary>
        public void SetLayout(SimCommandType simCommand)
        {
            // Each case only switches flags on; flags for areas the mode does not name keep their
            // current value. A mode with no case here changes nothing.
            switch (simCommand)
            {
                case SimCommandType.Input:
                    ShowPrompt = true;
                    ShowEntryArea = true;
                    ShowKeyboard = true;
                    ShowDisplayArea = true;
                    break;

                case SimCommandType.InputKey:
                    ShowPrompt = true;
                    ShowEntryArea = true;
                    ShowKeyboard = true;
                    ShowTouchscreen = true;
                    ShowDisplayArea = true;
                    break;

                case SimCommandType.WindowEdit:
                case SimCommandType.WindowInput:
                    ShowPrompt = true;
                    ShowDisplayArea = true;
                    ShowKeyboard = true;
                    ShowNavigationButtonPanel = true;
                    break;

                case SimCommandType.WindowEditWithSave:
                case SimCommandType.WindowInputWithSave:
                    ShowPrompt = true;
                    ShowDisplayArea = true;
                    ShowKeyboard = true;
                    ShowNavigationButtonPanel = true;
                    ShowSaveButton = true;
                    break;

                case SimCommandType.DisplayIslTs:
                case SimCommandType.PopUpIslTs:
                    ShowPrompt = true;
                    ShowEntryArea = true;
                    ShowTouchscreen = true;
                    ShowDisplayArea = true;
                    break;

                case SimCommandType.WaitForClear:
                    ShowPrompt = true;
                    ShowDisplayArea = true;
                    ShowCancel = true;
                    ShowTouchscreen = true;
                    break;

                case SimCommandType.WaitForConfirm:
                case SimCommandType.WaitForEnter:
                    ShowPrompt = true;
                    ShowDisplayArea = true;
                    ShowConfirmEnter = true;
                    ShowTouchscreen = true;
                    break;

                default:

                    break;
            }
        }

        /// <summary>
        /// Closes the SIM request.  Set Result based on the status.
        /// </summary>
        /// <param name="status"></param>
        public void CloseRequest(bool status)
        {
            // The executor is dropped first, so later redraw calls, such as the SetCurrentRow that
            // follows a close in the window modes, draw nothing. Success records the outcome
            // before the context closes the request.
            SimDialogExecutor = null;
            Success = status;

            this.OpsContext.CloseCurrentRequest();
        }

        #region Private Members
        private void KeyboardChanged(bool updateAllRows)
        {
            // When updateAllRows is true the whole grid is redrawn through DisplayChar; otherwise
            // only the cursor row is redrawn.
            if (ShowDisplayArea == true)
            {
                if(updateAllRows)
                {
                    DisplayChar();
                }
                else
                {
                    UpdateRow(m_CurrentRow);
                }
            }

            if (ShowEntryArea == true)
            {
                // EntryArea shows the buffer's DisplayedText, read separately from the Text that
                // is copied into entries.
                EntryArea = m_KeyboardBuffer.DisplayedText;
                OnPropertyChanged("EntryArea");
            }

            if (ShowPrompt == true)
            {
                OnPropertyChanged("Prompt");
            }
        }

        private int GetNextRow(int row)
        {
            // Each of the four row finders rebuilds the sorted set of distinct rows that hold a
            // value-bearing entry, so the cursor never lands on a label-only row.
            SortedList<int, int> rowList = new SortedList<int, int>();
            foreach (WindowEntry entry in Entries.Values)
            {
                if (entry.HasValue == true && rowList.ContainsKey(entry.Row) == false)
                {
                    rowList.Add(entry.Row, entry.Row);
                }
            }

            // Returns the first row above row and resets the keyboard buffer for the move. With
            // value rows {2,4,7}, GetNextRow(4) gives 7, while GetNextRow(7), or any higher row,
            // returns its input unchanged with no reset.
            foreach (int rowEntry in rowList.Values)
            {
                if (rowEntry > row)
                {
                    if (rowEntry != row) // About to change rows
                    {
                        m_KeyboardBuffer.Reset();
                    }
                    return rowEntry;
                }
            }

            return row;
        }

        private int GetPreviousRow(int row)
        {
            SortedList<int, int> rowList = new SortedList<int, int>();
            foreach (WindowEntry entry in Entries.Values)
            {
                if (entry.HasValue == true && rowList.ContainsKey(entry.Row) == false)
                {
                    rowList.Add(entry.Row, entry.Row);
                }
            }

            // Keeps the last row seen below row and returns it once a row at or above row is
            // reached. With {2,4,7}, row 4 gives 2 with a reset and row 2 gives 2 with no reset.
            // Row 9 runs past every row and returns 9 unchanged, as does any row when there are no
            // value rows.
            int lastRow = row;
            foreach (int rowEntry in rowList.Values)
            {
                if (rowEntry >= row)
                {
                    if (lastRow != row) // About to change rows
                    {
                        m_KeyboardBuffer.Reset();
                    }

                    return lastRow;
                }
                lastRow = rowEntry;
            }

            return row;
        }

        private int GetFirstRow()
        {
            // Returns the smallest value row, or 0 when there is none. The buffer is reset
            // whenever the result differs from m_CurrentRow, even when the caller only compares
            // it.
            int row = 0;
            SortedList<int, int> rowList = new SortedList<int, int>();
            foreach (WindowEntry entry in Entries.Values)
            {
                if (entry.HasValue == true && rowList.ContainsKey(entry.Row) == false)
                {
                    rowList.Add(entry.Row, entry.Row);
                }
            }

            foreach (int rowEntry in rowList.Values)
            {
                row = rowEntry;
                break;
            }

            if (row != m_CurrentRow)
            {
                m_KeyboardBuffer.Reset();
            }

            return row;
        }

        private int GetLastRow()
        {
            // Returns the largest value row, or 0 when there is none, with the same buffer-reset
            // rule as GetFirstRow.
            int row = 0;
            SortedList<int, int> rowList = new SortedList<int, int>();
            foreach (WindowEntry entry in Entries.Values)
            {
                if (entry.HasValue == true && rowList.ContainsKey(entry.Row) == false)
                {
                    rowList.Add(entry.Row, entry.Row);
                }
            }

            foreach(int rowEntry in rowList.Values)
            {
                row = rowEntry;
            }

            if (row != m_CurrentRow)
            {
                m_KeyboardBuffer.Reset();
            }

            return row;
        }

        private WindowEntry GetCurrentWindowEntry()
        {
            // Returns the first value-bearing entry on the cursor row by key order, or null when
            // that row has none.
            foreach (WindowEntry entry in Entries.Values)
            {
                if (entry.Row == m_CurrentRow && entry.HasValue == true)
                {
                    return entry;
                }
            }
            return null;
        }

        private static string[] knownCardPreambles = new string[] { "34", "35", "36", "37", "4", "6011", "644", "65" };
        /// <summary>
        /// Prefixes from both tables are compared as text against the start of the account. Each
        /// range bounds the prefix inclusively and also requires the account to have exactly Count
        /// characters.
        /// </summary>
        private static CardPreambleRange[] ranges = new CardPreambleRange[2] { new CardPreambleRange("51", "55", 16), new CardPreambleRange("62212600", "62292599", 16) };

        /// <summary>
        /// Works on m_MagStripeData in place. It takes the account and the field that follows it
        /// from track 2 when that track parses, otherwise from track 1. It checks that the account
        /// fits the prefix rules and that the field begins with a valid four-digit value, and only
        /// then overwrites the rest of that field with '0' on each valid track. Any failed check
        /// returns without changing anything.
        /// </summary>
        private void MaskIslTrackData()
        {
            // Likely credit card numbers: start with 34, 35, 36, 37, 4  lengths 13 or 16, 51-55 16 or 62212600 - 62292599

            string t1_acct      = string.Empty;
            int t1_acct_len     = 0;
            string t1_expiry    = string.Empty;
            int t1_expiry_len   = 0;
            string track_string = string.Empty;

            if (m_MagStripeData == null)
            {
                return;
            }

            // With neither track valid there is nothing to examine.
            if (m_MagStripeData.Track1Valid == false && m_MagStripeData.Track2Valid == false)
            {
                return;
            }

            if (m_MagStripeData.Track1Valid == true)
            {
                // A valid track 1 must start with 'B', or with '%' followed by 'B'; otherwise
                // nothing is masked, even when track 2 is valid.
                if (m_MagStripeData.Track1Data[0] != 'B')
                {
                    if (m_MagStripeData.Track1Data[0] != '%' || m_MagStripeData.Track1Data[1] != 'B')
                    {
                        return;
                    }
                }
            }

            // TrackDataOffsets supplies a start and length for the account and for the following
            // field of each track, plus a valid flag per track. Both tracks are parsed because the
            // masking below writes to every valid track.
            TrackDataOffsets offsetData = new TrackDataOffsets();
            offsetData.ParseTrack1(m_MagStripeData.Track1Data);
            offsetData.ParseTrack2(m_MagStripeData.Track2Data);

            // ISL test data includes an overlapping expiry data. Assume longest which means t2 if valid
            if (offsetData.t2Valid == true)
            {
                // Track 2 is preferred whenever it parses, and its account is used exactly as
                // sliced. SafeByteArrayToString yields one char per byte, so the parsed offsets
                // work as string indexes.
                track_string = SafeByteArrayToString(m_MagStripeData.Track2Data);
                t1_acct = track_string.Substring(offsetData.t2AcctStart, offsetData.t2AcctLength);
                t1_acct_len = offsetData.t2AcctLength;
                t1_expiry = track_string.Substring(offsetData.t2OtherStart, offsetData.t2OtherLength);
                t1_expiry_len = offsetData.t2OtherLength;
            }
            else if (offsetData.t1Valid == true)
            {
                // get t1 account
                track_string = SafeByteArrayToString(m_MagStripeData.Track1Data);
                t1_acct = track_string.Substring(offsetData.t1AcctStart, offsetData.t1AcctLength);
                t1_acct_len = offsetData.t1AcctLength;
                // The track 1 account is trimmed, its inner spaces are removed and its length is
                // taken again; "12 34" becomes "1234" with length 4.
                t1_acct = t1_acct.Trim();
                string[] splitA = t1_acct.Split(new[] { ' ' });
                System.Text.StringBuilder accountBuilder = new System.Text.StringBuilder();
                for (int i = 0; i < splitA.Length; i++)
                {
                    accountBuilder.Append(splitA[i]);
                }
                t1_acct = accountBuilder.ToString();
                t1_acct_len = t1_acct.Length;

                // get t1 expiry
                t1_expiry = track_string.Substring(offsetData.t1OtherStart, offsetData.t1OtherLength);
                t1_expiry_len = offsetData.t1OtherLength;
            }
            else
            {
                // Neither track parsed, so nothing is masked.
                return;
            }

            // at this point, we know we have an account number to work with in t1_acct, 
            // one or more lengths (t1,t2), and the expiry in t1_expiry
            // check if the account number has one of our known preambles and is the right length

            if (t1_acct_len < 13)
            {
                // Accounts shorter than 13 characters are never masked.
                return;
            }

            bool fPreambleMatch = false;

            // Any listed prefix is enough here, with no length rule beyond the 13-character
            // minimum.
            for (int x = 0; x < knownCardPreambles.Length; x++)
            {
                int iPreambleLen = knownCardPreambles[x].Length;
                if (t1_acct_len >= iPreambleLen)
                {
                    if (knownCardPreambles[x] == t1_acct.Substring(0, iPreambleLen))
                    {
                        fPreambleMatch = true;
                        break; // exit for loop
                    }
                }
            }

            if (fPreambleMatch == false)
            {
                // The account length must equal the range's Count, and its leading characters, cut
                // to the length of each bound, must sort between Start and End. A 16-character
                // account beginning "53" gives "53" ≥ "51" and "53" ≤ "55", so it matches the
                // first range.
                for (int iRanges = 0; iRanges < ranges.Length; iRanges++)
                {
                    if (t1_acct_len == ranges[iRanges].Count)
                    {
                        if (String.Compare(t1_acct.Substring(0, ranges[iRanges].Start.Length), ranges[iRanges].Start) >= 0
                            && String.Compare(t1_acct.Substring(0, ranges[iRanges].End.Length), ranges[iRanges].End) <= 0)
                        {
                            fPreambleMatch = true;
                            break; // exit for
                        }
                    }
                }
            }

            if (fPreambleMatch == false)
            {
                return; // no need to parse any further
            }

            // check we're all numbers for the card account
            for (int x = 0; x < t1_acct_len; x++)
            {
                // Every account character must be a digit from 0 to 9.
                if (t1_acct[x] < '0' || t1_acct[x] > '9')
                {
                    return; // bad format
                }
            }

            // check we have at least 4 for expiry length
            if (t1_expiry_len < 4)
            {
                // The field must have at least four characters, and its first four must all be
                // digits.
                return;
            }

            // check 4 digits all numeric for expiry date
            for (int x = 0; x < 4; x++)
            {
                if (t1_expiry[x] < '0' || t1_expiry[x] > '9')
                {
                    return;
                }
            }

            // check expiry date format of 2-digit month first
            int dExpYear = 1000*(t1_expiry[2]-48) + 100*(t1_expiry[3]-48) + 10*(t1_expiry[0]-48) + (t1_expiry[1]-48);
            // Characters 2 and 3 of the field become the thousands and hundreds and characters 0
            // and 1 the tens and units, so the value falls within 100 to 1299 only when characters
            // 2 and 3 read 01 to 12. "2512" gives 1225 and passes, while "2513" gives 1325 and
            // stops the masking.
            if (dExpYear < 100 || dExpYear > 1299)
            {
                return;
            }

            // we now know only the expiry date needs to be masked

            if (offsetData.t1Valid == true)
            {
                // Characters from index 4 to the end of the field are overwritten with '0' in the
                // track's byte array, and the first four are kept. The GetMagcardData calls in
                // ProcessMagCardCommand then read these arrays.
                for (int i = 4; i < offsetData.t1OtherLength; i++)
                {
                    m_MagStripeData.Track1Data[offsetData.t1OtherStart + i] = (byte)'0';
                }
            }

            // Every valid track is masked, even though the checks above used only one of them.
            if (offsetData.t2Valid == true)
            {
                for (int i = 4; i < offsetData.t2OtherLength; i++)
                {
                    m_MagStripeData.Track2Data[offsetData.t2OtherStart + i] = (byte)'0';
                }
            }
        }

        private static string SafeByteArrayToString(SafeByteArray safeByteArray)
        {
            // Each byte becomes one char with no text decoding, so string index i matches byte i
            // and the TrackDataOffsets values apply to both.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < safeByteArray.Length; i++)
            {
                sb.Append((char)safeByteArray[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Updates a single row
        /// </summary>
        private void UpdateRow(int row)
        {
            if (SimDialogExecutor != null)
            {
                // A request with no cursor row first picks the lowest value row, which also resets
                // the keyboard buffer.
                if (m_CurrentRow == 0)
                {
                    m_CurrentRow = GetNextRow(0);
                }

                bool replaceValue = true; // Flag to replace value text for the first entry in the row

                // Only entries on the given row are redrawn, in key order, so the first of them
                // replaces the row's text and the rest are added to it.
                foreach (WindowEntry entry in Entries.Values)
                {
                    if (entry.Row == row)
                    {
                        UpdateRow(entry, replaceValue);
                        replaceValue = false;
                    }
                }

                // The display is padded to Rows by Columns after each single-row redraw, as
                // DisplayChar does after a full redraw.
                if (Rows > 0 && Columns > 0)
                {
                    SimDialogExecutor.PadHeightWidthOfDisplay(Rows, Columns);
                }
            }
        }

        /// <summary>
        /// Updates a single entry of a row
        /// </summary>
        private void UpdateRow(WindowEntry entry, bool replaceValue)
        {
            // Entries on the cursor row are drawn with the cursor. A value entry draws its Value,
            // skipped when it is null, and on the cursor row also sets the prompt text. A label
            // entry draws its Prompt, passing Inverse in the cursor argument. Positions go to
            // 0-based form, so an entry at Row 3, Col 5 is drawn at (2, 4).
            bool fCursor = entry.Row == m_CurrentRow;

            if (entry.HasValue == true)
            {
                // Send text to display
                if (entry.Value != null)
                {
                    SimDialogExecutor.PutText(entry.Value, entry.Row - 1, entry.Col - 1, replaceValue, fCursor);
                }

                // Display Current Prompt
                if (fCursor == true)
                {
                    TranslatablePrompt = new FixedString(entry.Prompt);
                }
            }
            else
            {
                SimDialogExecutor.PutText(entry.Prompt, entry.Row - 1, entry.Col - 1, replaceValue, entry.Inverse);
            }
        }

        // Set current row and pass to Update Row
        private void SetCurrentRow(int row)
        {
            // The old row is redrawn after m_CurrentRow changes so that its entries lose the
            // cursor, and KeyboardChanged then draws the new row with it. Moving from 2 to 4
            // redraws row 2 without the cursor, then row 4 with it.
            int tmpRow = m_CurrentRow;
            m_CurrentRow = row;
            UpdateRow(tmpRow);
            KeyboardChanged(false);
        }
        #endregion
    }
}
