/*
 * A keyboard-driven selection request that filters a list of entries as the user types, and closes
 * with the chosen entry on OK. Each keystroke goes to the keyboard buffer. DoSearch then narrows
 * Entries by number when the text parses as an integer, and by name otherwise, putting exact
 * matches ahead of partial ones. OK resolves the selection, falling back to the typed number.
 * Cancel closes with Success false, and all other commands go to the shared handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Elmetor.Ops.Input;


namespace Elmetor.Ops.OpsRequests
{
    [RequestDescription("SimpleInputRequest", "EnhancedNluSearchRequest")]
    public class OpsEnhancedNluSearchRequest : OpsSearchRequest
    {
        /// <summary>
        /// Every branch returns Success, so a refused OK is reported only through the error
        /// message.
        /// </summary>
        protected override CommandResult ProcessCommand(OpsCommand command)
        {
            if (m_KeyboardBuffer.IsKeyboardCommand(command, true))
            {
                m_KeyboardBuffer.ProcessCommand(command);
                KeyboardChanged();
                if (command.Command == OpsCommandType.Backspace ||
                    command.Command == OpsCommandType.ClearKey)
                {
                    // Deleting or clearing characters can widen the match set, so the narrowed
                    // list is dropped here. DoSearch then starts again from the full
                    // m_SelectionList instead of filtering the previous results.
                    Entries = null;
                }

                // Any earlier selection is discarded because the list it came from is about to be
                // replaced.
                SelectedEntry = null;
                var searchText = m_KeyboardBuffer.Text;
                if (searchText != null && searchText.Length > 0 && m_SelectionList != null)
                {
                    DoSearch(searchText);
                }
                else
                {
                    // With no text, or no source list, the full list is shown again unfiltered.
                    Entries = m_SelectionList;
                }

                OnPropertyChanged("Entries");
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                int val;
                // If nothing was picked from the list, text that parses as an int is taken as an
                // entry number; for example, typing 12 and pressing OK looks up 12 through
                // FindEntry.
                var renter_entry = int.TryParse(m_KeyboardBuffer.Text, out val);
                if (SelectedEntry == null && renter_entry)
                {
                    SelectedEntry = FindEntry(val);
                }

                // The error is shown only when SelectedEntries is empty and no single entry was
                // resolved; the request then stays open.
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

            // Typing refines the existing filter: while Entries still holds results, a longer text
            // is matched only against them. For example, "1" followed by "12" searches only the
            // entries that already contained 1.
            searchQuery = Entries == null || Entries.Count == 0 ? m_SelectionList : Entries;
            Entries = new List<SelectionRequestEntry>();
            //Parse textbox input to see if a number or letter is entered 
            long integer;
            // The parsed value is turned back into text for comparison, so leading zeros are lost:
            // typing "007" is searched as "7".
            var searchByNumberEnabled = Int64.TryParse(searchText, out integer);

            if (searchQuery != null && searchQuery.Count > 0)
            {
                SelectionRequestEntry First_entry = null;
                var exactMatches = new List<SelectionRequestEntry>();

                if (searchByNumberEnabled)
                {
                    //Search By Number
                    foreach (var entry in searchQuery)
                    {
                        // Example: typing "12" puts entry 12 first and also lists 112 and 120. If
                        // several entries share the number, all of them are listed first.
                        if (entry.Number.ToString() == integer.ToString())
                        {
                            // Used only to tell whether any exact match was found; the matches
                            // themselves are gathered in exactMatches.
                            First_entry = entry;
                            exactMatches.Add(entry);
                        }
                        else
                        {
                            if (entry.Number.ToString().Contains(integer.ToString()))
                            {
                                Entries.Add(entry);
                            }
                        }
                    }
                }
                else
                {
                    //Search By Name
                    var searchText_lower = searchText.ToLower();

                    foreach (var entry in searchQuery)
                    {
                        // The typed text is lowercased first, so an exact match needs CompareName
                        // to equal that lowercased text character for character.
                        if (entry.CompareName.ToString() == searchText_lower)
                        {
                            First_entry = entry;
                            exactMatches.Add(entry);
                        }
                        else
                        {
                            if (entry.CompareName.IndexOf(searchText_lower) >= 0)
                            {
                                Entries.Add(entry);
                            }
                        }
                    }
                }

                // The exact matches are excluded from the loop's additions, so inserting them here does
                // not create a duplicate.
                if (First_entry != null)
                {
                    Entries.InsertRange(0, exactMatches);
                }
            }
        }
    }
}
