/*
 * A keyboard-driven selection request that filters its entry list on every keystroke and closes
 * with the chosen entry on OK. Keystrokes update the keyboard buffer. DoSearch then rebuilds
 * Entries from the entries whose number or name contains the typed text, keeping their original
 * order. OK takes the selected entry or the one whose number was typed, Cancel closes with Success
 * false, and other commands go to the shared handler.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.Input;
using System.ComponentModel.Composition;

namespace Elmetor.Ops.OpsRequests
{
    [RequestDescription("SimpleInputRequest", "NluSearchRequest")]
    public class OpsNluSearchRequest : OpsSearchRequest
    {
        protected override CommandResult ProcessCommand(OpsCommand command)
        {
            if (m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);
                KeyboardChanged();
                if (command.Command == OpsCommandType.Backspace ||
                    command.Command == OpsCommandType.ClearKey)
                {
                    // A shorter text can match more entries, so the previous results are discarded
                    // and the next search runs over the whole m_SelectionList.
                    Entries = null;
                }

                SelectedEntry = null;
                var searchText = m_KeyboardBuffer.Text;
                if (searchText != null && searchText.Length > 0 && m_SelectionList != null)
                {
                    DoSearch(searchText);
                }
                else
                {
                    Entries = m_SelectionList;
                }

                OnPropertyChanged("Entries");
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                int val;
                var renter_entry = int.TryParse(m_KeyboardBuffer.Text, out val);
                if (SelectedEntry == null && renter_entry)
                {
                    // With no selection from the list, a numeric text such as "25" is looked up as
                    // entry number 25.
                    SelectedEntry = FindEntry(val);
                }

                // If there is neither a multi-selection nor a single entry, an error is shown and
                // the request stays open; otherwise it closes successfully.
                if (SelectedEntries.Count == 0)
                {
                    if (SelectedEntry == null)
                    {
                        OpsContext.OpsProcessor.ShowError(OpsText.EErrorIds.SelectEntryAborted);
                    }
                    else
                    {
                        ResultingSelectedEntry = SelectedEntry;
                        Success = true;
                        OpsContext.CloseCurrentRequest();
                    }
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
                Success = false; // User chose not to continue with the operation
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                HandleCommonCommands(command);
                if (command.Command == OpsCommandType.NextLanguage)
                {
                    UpdateEntries();
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Searches for the desired SelectionRequestEntry
        /// based on Number and Name
        /// </summary>
        /// <param name="searchText"></param>
        private void DoSearch(String searchText)
        {
            var searchQuery = new List<SelectionRequestEntry>();

            // Results narrow as the user types: the search runs over the current Entries when
            // there are any, and over the full list only when Entries is null or empty.
            searchQuery = Entries == null || Entries.Count == 0 ? m_SelectionList : Entries;
            Entries = new List<SelectionRequestEntry>();
            //Parse textbox input to see if a number or letter is entered 
            long integer;
            // Text that parses as a long selects a number search; anything else, such as "ab1", is
            // a name search.
            var searchByNumberEnabled = Int64.TryParse(searchText, out integer);

            if (searchQuery != null && searchQuery.Count > 0)
            {
                if (searchByNumberEnabled)
                {
                    //Search By Number
                    foreach (var entry in searchQuery)
                    {
                        // This tests containment, not equality: typing "5" lists entries 5, 15 and
                        // 52 in list order, with no exact match moved to the front.
                        if (entry.Number.ToString().Contains(integer.ToString()))
                        {
                            Entries.Add(entry);
                        }
                    }
                }
                else
                {
                    //Search By Name
                    var searchText_lower = searchText.ToLower();
                    foreach (var entry in searchQuery)
                    {
                        // The typed text is lowercased and searched for anywhere inside
                        // CompareName.
                        if (entry.CompareName.IndexOf(searchText_lower) >= 0)
                        {
                            Entries.Add(entry);
                        }
                    }
                }
            }
        }
    }
}
