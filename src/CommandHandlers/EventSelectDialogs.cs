using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.Input;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers {
    /// <summary>
    /// This is a common class containing dialogs in support of events.
    /// </summary>
    class EventSelectDialogs {
        /// <summary>
        /// Contains parameters for the use of events selection dialogs. 'ShowEndedEvents' determines if the
        ///   dialog also shows ended events, and using 'DefaultDaysToShowEndedEvents' determines how far back 
        ///   to start looking for ended events.
        /// </summary>
        internal class SelectParams {
            /// <summary>
            /// This is the constructor.
            /// </summary>
            public SelectParams() {
                // Zero means no event is auto-selected, since SelectEvent only looks for a match
                // when SelectID is greater than zero.
                this.SelectID = 0;
                this.IsEmptyAllowed = false;
                this.IsCheckEvent = false;
                this.ShowEndedEvents = false;
                this.DefaultDaysToShowEndedEvents = 7;
                this.MaxDaysToShowEndedEvents = 60;
                var dt = DateTime.UtcNow;
                dt = dt.Date;
                // Counting today as day one, a default of 7 goes back 6 days, so a UTC date of the
                // 10th gives an earliest date of the 4th.
                this.EarliestDateToShowEndedEvents = dt.AddDays(-(this.DefaultDaysToShowEndedEvents - 1));
            }
            /// <summary>
            /// This returns the ID of the event to auto-select if it is found.
            /// </summary>
            public long SelectID { get; set; }
            /// <summary>
            /// Returns 'True' if the EMPTY selection is allowed.
            /// </summary>
            public bool IsEmptyAllowed { get; set; }
            /// <summary>
            /// Returns 'True' if this is the CHKEV command.
            /// </summary>
            public bool IsCheckEvent { get; set; }
            /// <summary>
            /// Returns 'True' if ended events are to be displayed.
            /// </summary>
            public bool ShowEndedEvents { get; set; }
            /// <summary>
            /// Returns how old the current date is when starting to look for ended events; 1 equals today.
            /// </summary>
            public int DefaultDaysToShowEndedEvents { get; set; }
            /// <summary>
            /// Returns the maximum number of days to allow going back to display ended events.
            /// </summary>
            public int MaxDaysToShowEndedEvents { get; set; }
            /// <summary>
            /// Returns the earliest date to consider as the start date to look for ended events.
            /// </summary>
            public DateTime EarliestDateToShowEndedEvents { get; set; }
        }

        /// <summary>
        /// Uses the user to select the event (if applicable).
        /// Returns failure or other results as applicable as well as the selection data, if any.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="dlgParams"></param>
        /// <param name="selectedEvent"></param>
        /// <returns></returns>
        public static CommandResult SelectEvent(CommandHandlerBase cmd, SelectParams dlgParams, out GroupEventDef selectedEvent) {
            var result                = CommandResult.Failure;
            selectedEvent             = null;
            // get events available
            var PR_result = GroupEventPostingHelper.GetSelectableEvents(cmd.CS.PropertyParm.HierStrucID, cmd.CS.RvcConfig.RevCtrID,
                                    cmd.OP.CurrentLangId, dlgParams.ShowEndedEvents, dlgParams.EarliestDateToShowEndedEvents, out var eventList);
            if (PR_result.IsSuccess) {
                // An ID given by the caller takes priority over every other rule; if it isn't in
                // the list, the result stays Failure and no dialog is shown.
                if ((dlgParams.SelectID > 0) && (eventList.Count >= 1)) {
                    selectedEvent = eventList.Find((def) => { return def.GroupEventDefID == dlgParams.SelectID; });
                    if (selectedEvent != null) {
                        result = CommandResult.Success;
                    }
                } else if (dlgParams.IsCheckEvent && (eventList.Count == 1) && (eventList[0].Status != 2)) {
                    selectedEvent = eventList[0];
                    if (selectedEvent != null) {
                        result = CommandResult.Success;
                    }
                } else if ((eventList.Count >= 1) || dlgParams.IsEmptyAllowed) {
                    var opsRequest = new OpsSelectionRequest();
                    opsRequest.TranslatableTitle    = new TransTextString(OpsText.ETitlesIds.SELECT_EVENT, cmd.OP.Text);
                    if (dlgParams.IsCheckEvent) {
                        opsRequest.TranslatablePrompt   = new TransTextString(OpsText.EPromptsIds.SELECT_CHECKIN_EVENT, cmd.OP.Text);
                    } else {
                        opsRequest.TranslatablePrompt   = new TransTextString(OpsText.EPromptsIds.SELECT_EVENT, cmd.OP.Text);
                    }
                    opsRequest.ShowNumericButtons           = false;
                    opsRequest.DontDoSelectionValidation    = true;
                    if (dlgParams.IsEmptyAllowed) {
                        addEmptyEventSelection(cmd.OP, opsRequest);
                    }
                    foreach (var ge in eventList) {
                        var selectionEntry = new EventSelectionEntry();
                        selectionEntry.Data       = ge;
                        selectionEntry.ID         = ge.GroupEventDefID;
                        selectionEntry.Name       = new FixedString(ge.Name);
                        selectionEntry.Number     = ge.ObjectNumber;
                        selectionEntry.OpsRequest = opsRequest;
                        selectionEntry.EventCode  = ge.EventShortCode;
                        // Status 2 is how this code marks an ended event; the entry then shows a
                        // "(*)" prefix.
                        if (ge.Status == 2) {
                            selectionEntry.IsEndedEvent = true;
                        }
                        opsRequest.Entries.Add(selectionEntry);
                    }
                    opsRequest.OpsContext             = cmd.OP.OpsContext;
                    opsRequest.ShowTranslateButton    = false;
                    bool skipOpen = false;
                    // A single event is filled in as the result without opening the dialog, but
                    // only when EMPTY isn't offered and the event isn't an ended one shown among
                    // ended events.
                    if ((eventList.Count == 1) && !dlgParams.IsEmptyAllowed) {
                        if (!dlgParams.ShowEndedEvents || (eventList[0].Status != 2)) {
                            opsRequest.Success        = true;
                            opsRequest.ResultingSelectedEntry = opsRequest.Entries.First();
                            skipOpen = true;
                        }
                    }
                    if (!skipOpen) {
                        // not skipping OpsRequest, so if required, add selection to retrieve events 
                        //   ended earlier than the currently allowed date range.
                        if (dlgParams.ShowEndedEvents && (eventList.Count > 0)) {
                            addEventSelectOlderEvents(cmd.OP, opsRequest);
                        }
                        // Initialize is called after every entry, including the trailing "ended
                        // earlier" entry, has been added.
                        ((ICommandProcessor)opsRequest).Initialize();
                        cmd.OP.OpenRequest(opsRequest);
                    }
                    if (opsRequest.Success) {
                        if (opsRequest.ResultingSelectedEntry == null) {
                            result = new CommandResult(OpsText.EErrorIds.NO_POST_SELECT);
                        } else if (opsRequest.ResultingSelectedEntry is AdjustLastEndDateEntry) {
                            // get earlier starting date and re-prompt for event selection dialog
                            result = SelectStartDateForEndedEvents(cmd.OP, dlgParams.EarliestDateToShowEndedEvents, dlgParams.MaxDaysToShowEndedEvents, out DateTime newDateToSearch);
                            if (result.IsSuccess) {
                                // The new date is written back into dlgParams, so the caller's
                                // object keeps the wider range after the call returns.
                                dlgParams.EarliestDateToShowEndedEvents = newDateToSearch;
                                result = SelectEvent(cmd, dlgParams, out selectedEvent);
                            }
                        } else {
                            // The EMPTY entry holds a GroupEventDef with ID 0, so choosing it also
                            // succeeds and returns that placeholder.
                            selectedEvent = opsRequest.ResultingSelectedEntry.Data as GroupEventDef;
                            if (selectedEvent != null) {
                                result = CommandResult.Success;
                            }
                        }
                    } else {
                        result = CommandResult.Cancelled;
                    }
                } else {
                    result = new CommandResult(OpsText.EErrorIds.NO_SELECT);
                }
            } else {
                result = new CommandResult(PR_result);
            }
            return result;
        }

        /// <summary>
        /// This uses parameters previously passed by the calling routine and returns results from an
        ///   event detail level selection dialog. If successful, the selected detail ID is provided.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="dlgParams"></param>
        /// <param name="selectedEvent"></param>
        /// <param name="eventDefDtl"></param>
        /// <returns></returns>
        public static CommandResult SelectEventArea(CommandHandlerBase cmd, SelectParams dlgParams, GroupEventDef selectedEvent, out long eventDefDtl) {
            var result          = CommandResult.Failure;
            // Starts as the event's own revenue-center detail, so an event with no areas can still
            // succeed when that ID is positive.
            eventDefDtl         = selectedEvent.RvcDefDtlID;
            var areaList        = getEventAreas(cmd.DS, selectedEvent);
            // The default-area entry is added only when there is a real choice; with a single area
            // that area is used directly.
            if ((areaList.Count > 1) && dlgParams.IsEmptyAllowed) {
                areaList.Insert(0, SelectGroupEventArea.CreateNoDefaultAreaRecord(cmd.OP, selectedEvent));
            }
            if (areaList.Count > 0) {
                // With one area there is nothing to choose, so it is used without opening a dialog
                // and its object number is written onto the event.
                if (areaList.Count == 1) {
                    eventDefDtl = areaList[0].GroupEventDefDtlID;
                    selectedEvent.GroupEventAreaObjNum = areaList[0].ObjectNumber;
                    result      = CommandResult.Success;
                } else {
                    // do event area dialog
                    result = doAreaSelectDialog(cmd.OP, areaList, dlgParams.IsCheckEvent, out SelectGroupEventArea selectedArea);
                    if (result.IsSuccess) {
                        eventDefDtl = selectedArea.GroupEventDefDtlID;
                        selectedEvent.GroupEventAreaObjNum = selectedArea.ObjectNumber;
                    }
                }
            } else if (eventDefDtl > 0) {
                result = CommandResult.Success;
            }
            return result;
        }

        /// <summary>
        /// This creates a GroupEventDef record with preset for the default ID.
        /// </summary>
        /// <returns></returns>
        private static GroupEventDef getEmptyGroupEvent() {
            return new GroupEventDef() { 
                GroupEventDefID = 0,         // default ID
                ObjectNumber    = 0,         // no object number
                RvcDefDtlID     = 0,         // no detail
                EventShortCode  = "0 " };    // non-null short code identifier since used for sorting
        }

        /// <summary>
        /// This is invoked if the EMPTY selection is allowed and the EMPTY item is required to be
        ///   added to the selection dialog.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="opsRequest"></param>
        private static void addEmptyEventSelection(OpsProcessor OP, OpsSelectionRequest opsRequest) {
            var emptyEvent = getEmptyGroupEvent();
            var selectionEntry = new EventSelectionEntry();
            selectionEntry.Data             = emptyEvent;
            selectionEntry.ID               = emptyEvent.GroupEventDefID;       // 0 selects 'EMPTY' event, if any is defined
            selectionEntry.Name             = new TransTextString(OpsText.EConfirmIds.EMPTY, OP.Text);
            selectionEntry.Number           = emptyEvent.ObjectNumber;
            selectionEntry.OpsRequest       = opsRequest;
            selectionEntry.EventCode        = emptyEvent.EventShortCode;
            // always add the EMPTY selection at the top of the list
            opsRequest.Entries.Insert(0, selectionEntry);
        }

        /// <summary>
        /// This is invoked if the operator is watching past events and the current selection dialog
        ///   is being shown. This is added to the end of the current entries so the operator can be
        ///   offered the choice of selecting a starting date in the past to show more older events.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="opsRequest"></param>
        private static void addEventSelectOlderEvents(OpsProcessor OP, OpsSelectionRequest opsRequest) {
            var selectionEntry = new AdjustLastEndDateEntry();
            // item has no actual ID or number, to ensure call back later on so
            //   special type classes are used above for the entry.
            selectionEntry.Data                     = 1;
            selectionEntry.ID                       = 0;
            selectionEntry.Name                     = new TransTextString(OpsText.EPromptsIds.SELECT_GET_EVENTS_ENDED_EARLIER, OP.Text);
            // Number equals the count of entries, so with 5 entries this one gets number 5 and
            // goes at index 5, after all the others.
            selectionEntry.Number                   = opsRequest.Entries.Count;
            selectionEntry.OpsRequest               = opsRequest;
            // always add this selection item at the very end of the list
            //   with a number beyond the end for when it gets sorted.
            opsRequest.Entries.Insert((int)selectionEntry.Number, selectionEntry);
        }

        /// <summary>
        /// This item returns the further qualified list of event area records for specific group event.
        /// </summary>
        /// <param name="DS"></param>
        /// <param name="selectedEvent"></param>
        /// <returns></returns>
        private static List<SelectGroupEventArea> getEventAreas(DataStoreClient DS, GroupEventDef selectedEvent) {
            List<SelectGroupEventArea> areaList = new List<SelectGroupEventArea>();
            if (DS.ReadGroupEventDefByID(new GroupEventDefID(selectedEvent.GroupEventDefID)) is DbGroupEventDef ged) {
                foreach (var detailRec in ged.Detail) {
                    // The area is read here only to skip detail rows whose area record is missing;
                    // CreateAreaRecord reads it again.
                    if (DS.ReadGroupEventAreaByID(new GroupEventAreaID(detailRec.GroupEventAreaID)) is DbGroupEventArea area) {
                        var areaRecord = SelectGroupEventArea.CreateAreaRecord(DS, detailRec);
                        areaList.Add(areaRecord);
                    }
                }
            }
            // Sorted by object number, so the dialog order doesn't depend on the order of the
            // detail rows.
            areaList.Sort();
            return areaList;
        }
        /// <summary>
        /// This class represents one GroupEventArea from the database, along with the detail ID from
        ///   the GroupEventDef object that listed it.
        /// </summary>
        class SelectGroupEventArea : IComparable<SelectGroupEventArea> {
            /// <summary>
            /// The constructor.
            /// </summary>
            /// <param name="area"></param>
            /// <param name="dtlID"></param>
            private SelectGroupEventArea(DbGroupEventArea area, long dtlID) {
                this.GroupEventAreaID     = area.GroupEventAreaID;
                this.HierStrucID          = area.HierStrucID;
                this.ObjectNumber         = area.ObjectNumber;
                this.Name                 = area.Name;
                this.GroupEventDefDtlID   = dtlID;
            }
            /// <summary>
            /// The constructor when an empty entry will be added.
            /// </summary>
            /// <param name="OP"></param>
            /// <param name="eventDef"></param>
            private SelectGroupEventArea(OpsProcessor OP, GroupEventDef eventDef) {
                // Zero IDs mark the default-area entry; its detail ID is the event's own
                // revenue-center detail.
                this.GroupEventAreaID     = new GroupEventAreaID(0);
                this.HierStrucID          = new HierStrucID(0);
                this.ObjectNumber         = 0;
                this.Name                 = new TransTextString(OpsText.EDialogIds.DEFAULT_AREA, OP.Text);
                this.GroupEventDefDtlID   = eventDef.RvcDefDtlID;
            }
            /// <summary>
            /// Returns the DbGroupEventArea record ID.
            /// </summary>
            public GroupEventAreaID GroupEventAreaID { get; private set; }
            /// <summary>
            /// Returns the DbGroupEventArea record's hierarchy site ID.
            /// </summary>
            public HierStrucID HierStrucID { get; private set; }
            /// <summary>
            /// Returns the DbGroupEventArea record's object number.
            /// </summary>
            public int ObjectNumber { get; private set; }
            /// <summary>
            /// Returns the DbGroupEventArea record's name.
            /// </summary>
            public ITranslatableString Name { get; private set; }
            /// <summary>
            /// Returns the DbGroupEventDefDtl record ID.
            /// </summary>
            public long GroupEventDefDtlID { get; private set; }

            /// <summary>
            /// This method reads a DbGroupEventArea record off the database and creates a
            ///   new instance of this class from it.
            /// </summary>
            /// <param name="DS"></param>
            /// <param name="areaDetailRec"></param>
            /// <returns></returns>
            internal static SelectGroupEventArea CreateAreaRecord(DataStoreClient DS, DbGroupEventDefDtl areaDetailRec) {
                if (DS.ReadGroupEventAreaByID(new GroupEventAreaID(areaDetailRec.GroupEventAreaID)) is DbGroupEventArea area) {
                    return new SelectGroupEventArea(area, areaDetailRec.GroupEventDefDtlID);
                }
                return null;
            }

            /// <summary>
            /// This method creates a new instance of this class if the default record is to be added.
            /// </summary>
            /// <param name="OP"></param>
            /// <param name="eventDef"></param>
            /// <returns></returns>
            internal static SelectGroupEventArea CreateNoDefaultAreaRecord(OpsProcessor OP, GroupEventDef eventDef) {
                return new SelectGroupEventArea(OP, eventDef);
            }

            /// <summary>
            /// This method compares two of these objects to see which one comes first from
            ///   an ascending sort perspective.
            /// </summary>
            /// <param name="other"></param>
            /// <returns></returns>
            public int CompareTo(SelectGroupEventArea other) {
                // A null other sorts first, so this instance compares greater.
                if (other == null) {
                    return 1;
                }
                return this.ObjectNumber.CompareTo(other.ObjectNumber);
            }
        }
        /// <summary>
        /// This is invoked if the group event has more than one event detail level, as
        ///   determined by the number of entries in the 'areaList' given to this routine.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="areaList"></param>
        /// <param name="isCheckEvent"></param>
        /// <param name="selectedArea"></param>
        /// <returns></returns>
        private static CommandResult doAreaSelectDialog(OpsProcessor OP, List<SelectGroupEventArea> areaList, bool isCheckEvent, out SelectGroupEventArea selectedArea) {
            var result = CommandResult.Failure;
            selectedArea        = null;
            var opsRequest = new OpsSelectionRequest();
            opsRequest.TranslatableTitle    = new TransTextString(OpsText.ETitlesIds.SELECT_EVENT, OP.Text);
            if (isCheckEvent) {
                opsRequest.TranslatablePrompt   = new TransTextString(OpsText.EPromptsIds.SELECT_CHECKIN_AREA, OP.Text);
            } else {
                opsRequest.TranslatablePrompt   = new TransTextString(OpsText.EPromptsIds.SELECT_EVENT_AREA, OP.Text);
            }
            opsRequest.ShowNumericButtons           = false;
            opsRequest.DontDoSelectionValidation    = true;
            foreach (var areaEntry in areaList) {
                var selectionEntry = new SelectionRequestEntry();
                selectionEntry.Data       = areaEntry;
                // The ID is the detail ID, not the area ID, because the caller needs the detail
                // row.
                selectionEntry.ID         = areaEntry.GroupEventDefDtlID;
                selectionEntry.Name       = areaEntry.Name;
                selectionEntry.Number     = areaEntry.ObjectNumber;
                selectionEntry.OpsRequest = opsRequest;
                opsRequest.Entries.Add(selectionEntry);
            }
            opsRequest.OpsContext             = OP.OpsContext;
            opsRequest.ShowTranslateButton    = false;
            ((ICommandProcessor)opsRequest).Initialize();
            OP.OpenRequest(opsRequest);
            if (opsRequest.Success) {
                if (opsRequest.ResultingSelectedEntry == null) {
                    result = new CommandResult(OpsText.EErrorIds.NO_SELECT_AREA);
                } else {
                    selectedArea = opsRequest.ResultingSelectedEntry.Data as SelectGroupEventArea;
                    if (selectedArea != null) {
                        result = CommandResult.Success;
                    }
                }
            } else {
                result = CommandResult.Cancelled;
            }
            return result;
        }

        /// <summary>
        /// This invokes a dialog to let the operator select a start date supporting events ended earlier
        ///   than today. The date may go back at most 'maxDaysAgo' days.
        /// If the user cancels the dialog or enters a date out of range, the earlier default date is returned.
        /// Always returns success.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="defaultDateValue"></param>
        /// <param name="maxDaysAgo"></param>
        /// <param name="selectedDateValue"></param>
        /// <returns></returns>
        private static CommandResult SelectStartDateForEndedEvents(OpsProcessor OP, DateTime defaultDateValue, int maxDaysAgo, out DateTime selectedDateValue) {
            var result  = CommandResult.Success;
            if (OP.GetEventDateFromUser(OpsText.ETitlesIds.SELECT_EVENT, OpsText.EPromptsIds.SELECT_GET_EVENTS_ENDED_EARLIER, 
                                        defaultDateValue, out selectedDateValue)) {
                // Future dates and dates that are too old show an error and fall back to the
                // default date, but the result is still Success, so the event list is shown again.
                if (selectedDateValue > DateTime.Today) {
                    OP.ShowError(new CommandResult(OpsText.EErrorIds.INVALID_CHECKIN_DATE));
                    selectedDateValue = defaultDateValue;
                    return result;
                }
                // Counting today as day one, a maximum of 60 allows dates back to 59 days before
                // today.
                var searchDate = DateTime.Today.AddDays(-(maxDaysAgo - 1));
                if (selectedDateValue < searchDate) {
                    OP.ShowError(new CommandResult(OpsText.EErrorIds.CHECKIN_DATE_TOO_OLD, 
                                                                searchDate.Date.ToString("d", OP.CurrentCultureInfo.DateTimeFormat)));
                    selectedDateValue = defaultDateValue;
                    return result;
                }
            } else {
                selectedDateValue = defaultDateValue;
            }
            return result;
        }
    }
    /// <summary>
    /// This is a small extension of the base SelectionRequestEntry class. It holds the event
    ///   code for the selection list.
    /// </summary>
    public class EventSelectionEntry : SelectionRequestEntry {
        /// <summary>
        /// This is a regex to parse event short codes and look for the trailing timestamp.
        /// </summary>
        const string REGEX_SHORT_CODE           = "^(?<ShortCode>.*)[|][0-9]+-[0-9]+$";
        /// <summary>
        /// The constructor.
        /// </summary>
        public EventSelectionEntry() {
            this.EventCode      = string.Empty;
            this.IsEndedEvent   = false;
        }
        /// <summary>
        /// Returns the event short code identifier.
        /// </summary>
        public string EventCode { get; set; }
        /// <summary>
        /// Returns if this entry in a selection list is an event that has ended.
        /// </summary>
        public bool IsEndedEvent { get; set; }
        /// <summary>
        /// Overrides the base method, returning the formatted string of the event to handle ended events
        ///   and strip the trailing timestamp from the short code identifier.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            if (this.IsEndedEvent) {
                // Ended events get a "(*)" prefix so the operator can tell them apart from running
                // ones.
                return ("(*)" + EventSelectionEntry.DisplayText(Name.GetString(this.OpsRequest.LanguageId), this.EventCode));
            }
            return EventSelectionEntry.DisplayText(Name.GetString(this.OpsRequest.LanguageId), this.EventCode);
        }
        /// <summary>
        /// This converts a callback selection entry back to the event name and code as required by
        ///   the generic selection dialog.
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="eventShortCode"></param>
        /// <returns></returns>
        public static string DisplayText(string eventName, string eventShortCode) {
            string displayText;
            // A short code such as "ABC|123-456" shows as "ABC"; a code without the trailing
            // "|digits-digits" part is shown unchanged.
            var match = System.Text.RegularExpressions.Regex.Match(eventShortCode, REGEX_SHORT_CODE);
            if (match.Success) {
                displayText = match.Groups["ShortCode"].Value + " - " + eventName;
            } else {
                displayText = eventShortCode + " - " + eventName;
            }
            return displayText;
        }
    }
    /// <summary>
    /// This is a small extension of the base SelectionRequestEntry class. It is the selection entry
    ///   that lets the operator look for events that ended earlier.
    /// </summary>
    public class AdjustLastEndDateEntry : SelectionRequestEntry {
        /// <summary>
        /// Overrides the base method, returning the entry's name.
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            return AdjustLastEndDateEntry.DisplayText(Name.GetString(this.OpsRequest.LanguageId));
        }
        /// <summary>
        /// Returns the display text for the entry.
        /// </summary>
        /// <param name="eventName"></param>
        /// <returns></returns>
        public static string DisplayText(string eventName) {
            return eventName;
        }
    }
}
