/*
 * Starts a group event, either for an event ID carried by the initiating command or for one the
 * operator picks from the list of startable events. The permission overrides relax the employee
 * rule only when IsAutoTriggered holds, which needs both a positive command number and a
 * GroupEventDef as the command's data. For a manual run, RunCommand first checks the role
 * privilege or asks for transaction authorization. SelectEvent then shows a selection dialog.
 * DoStartEvent raises a preview event, asks the operator to confirm, requests the start, raises
 * the final event and writes a journal entry. Failures of an automatic start are logged and then
 * reported as success.
 */
using System;
using System.Linq;
using Elmetor.PosCore.Common;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.Ops.Input;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.CommandHandlers {
    /// <summary>
    /// This command starts an event. From 1.8 it can be sent over DataInput kiosk. In that case the InitiatingCommand.Number
    /// will have a valid event def ID.
    /// </summary>
    internal class EventStartCmd : CommandHandlerBase {
        /// <summary>
        /// Overridden method.
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction() {
            return true;
        }
        /// <summary>
        /// Overridden method.
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee() {
            // An automatic trigger needs no signed-in employee; a manual run falls back to the
            // base rule.
            if (IsAutoTriggered()) {
                return true;
            }
            return base.AllowedWithNoEmployee();
        }
        /// <summary>
        /// Overridden method.
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoOperator() {
            return true;
        }
        /// <summary>
        /// Overridden method.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand() {
            var result = CommandResult.Success;
            // Automatic runs skip every check here. Manual runs need a signed-in employee and an
            // online terminal, and only if that state test passes is the property's
            // events-reporting switch checked.
            if (!IsAutoTriggered()) {
                result = TestState(TestEmployeeSignedIn | TestOnline);
                if (result.IsSuccess && !OP.TransactionState.PropertyParm.General.EnableEventsReporting) {
                    result = new CommandResult(OpsText.EErrorIds.EVENTS_REPORTING_DISABLED);
                }
            }
            return result;
        }
        /// <summary>
        /// Overridden method.
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand() {
            CommandResult result = CommandResult.Cancelled;
            // Defaults to the signed-in employee. It is replaced by the authorizing employee when
            // the check below asks for authorization, and DoStartEvent later uses it for the
            // journal entry.
            var authorizingEmployee = OP.EmplSession.EmployeeId;
            if (!IsAutoTriggered()) {
                // Without the StartStadiumEvent role privilege the operator must get transaction
                // authorization; if that fails, the command is cancelled before any event is
                // looked up.
                if (!OP.EmplSession.RolePrivileges.StartStadiumEvent) {
                    if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.STARTEVENT, OpsText.EAuthorizationIds.AUTH_EVENT_START,
                            OP.EmplSession.Employee.EmplGroup, OP.EmplSession.RolePrivileges, false, out authorizingEmployee)) {
                        return CommandResult.Cancelled;
                    }
                }
            }

            // A positive number names the event directly, so no dialog is shown. It counts as
            // automatic only when Data is a GroupEventDef, so a positive number without one still
            // gets the confirmation question and a journal entry.
            if (InitiatingCommand.Number > 0) {
                bool isAuto = IsAutoTriggered();
                result = DoStartEvent(InitiatingCommand.Number, isAuto, authorizingEmployee);
            } else {
                // An event picked from the dialog is always a manual start, so isAuto is passed as
                // false.
                result = SelectEvent(out GroupEventDef selectedEvent);
                if (result.IsSuccess) {
                    result = DoStartEvent(selectedEvent.GroupEventDefID, false, authorizingEmployee);
                }
            }
            return result;
        }
        /// <summary>
        /// This returns 'True' if the command was auto-triggered. Currently only true if triggered from Data Input kiosk.
        /// </summary>
        /// <returns></returns>
        private bool IsAutoTriggered() {
            bool isAuto = false;
            // Both conditions are required: a number of 0 is never automatic, even if Data holds a
            // GroupEventDef.
            if (InitiatingCommand.Number > 0) {
                isAuto = InitiatingCommand.Data is GroupEventDef;
            }
            return isAuto;
        }
        /// <summary>
        /// Lets the operator select one of the startable events.
        /// </summary>
        /// <param name="selectedEvent"></param>
        /// <returns></returns>
        private CommandResult SelectEvent(out GroupEventDef selectedEvent) {
            CommandResult result        = CommandResult.Failure;
            var PR = GroupEventPostingHelper.GetStartableEvents(CS.PropertyParm.HierStrucID, CS.RvcConfig.RevCtrID, OP.CurrentLangId, OP,
                                                                out var eventList);
            selectedEvent               = null;
            // A failed lookup and an empty list both lead to NO_STARTABLE_EVENTS, so the operator
            // sees the same error in either case.
            if (PR.IsSuccess && (eventList.Count >= 1)) {
                var opsRequest = new OpsSelectionRequest();
                opsRequest.TranslatableTitle    = new TransTextString(OpsText.ETitlesIds.START_EVENT, OP.Text);
                opsRequest.TranslatablePrompt   = new TransTextString(OpsText.EPromptsIds.SELECT_STARTING_EVENT, OP.Text);
                opsRequest.ShowNumericButtons   = false;
                opsRequest.DontDoSelectionValidation = true;
                foreach (var ge in eventList) {
                    var selectionEntry = new EventSelectionEntry();
                    selectionEntry.Data         = ge;
                    selectionEntry.ID           = ge.GroupEventDefID;
                    selectionEntry.Name         = new FixedString(ge.Name);
                    selectionEntry.Number       = ge.ObjectNumber;
                    selectionEntry.OpsRequest   = opsRequest;
                    selectionEntry.EventCode    = ge.EventShortCode;
                    opsRequest.Entries.Add(selectionEntry);
                }
                opsRequest.OpsContext           = OP.OpsContext;
                opsRequest.ShowTranslateButton  = false;
                ((ICommandProcessor)opsRequest).Initialize();
                OP.OpenRequest(opsRequest);
                // A successful dialog with no selected entry gives NO_EVENT_START_SELECT, and an
                // unsuccessful dialog counts as a cancel. An entry whose Data is not a
                // GroupEventDef leaves the result at Failure.
                if (opsRequest.Success) {
                    if (opsRequest.ResultingSelectedEntry == null) {
                        result = new CommandResult(OpsText.EErrorIds.NO_EVENT_START_SELECT);
                    } else {
                        selectedEvent = opsRequest.ResultingSelectedEntry.Data as GroupEventDef;
                        if (selectedEvent != null) {
                            result = CommandResult.Success;
                        }
                    }
                } else {
                    result = CommandResult.Cancelled;
                }
            } else {
                result = new CommandResult(OpsText.EErrorIds.NO_STARTABLE_EVENTS);
            }
            return result;
        }
        /// <summary>
        /// Starts the event only while the terminal is online. The result stays Cancelled if a
        /// preview handler declines, if the definition record cannot be read, or if the operator
        /// answers no. On success the same args are raised again as the final event, and only
        /// manual starts are journaled with the authorizing employee.
        /// </summary>
        private CommandResult DoStartEvent(long eventDefId, bool isAuto, DbKey.EmployeeID authorizingEmployeeId) {
            CommandResult result    = CommandResult.Cancelled;
            if (!OP.OfflineState.IsOfflineState) {
                var previewEventArgs    = new OpsEventsStartEventArgs(eventDefId);
                previewEventArgs.SetPreviewEvent();
                // A false return from the preview event stops the start before any record is read,
                // and the result stays Cancelled.
                if (OP.RaisePreviewEvents(previewEventArgs)) {
                    bool doConfirm = true;
                    if (DS.ReadGroupEventDefByID(new GroupEventDefID(eventDefId)) is DbGroupEventDef gedRec) {
                        if (!isAuto) {
                            // human operator is trying this, confirm it's desired
                            var name    = EventSelectionEntry.DisplayText(gedRec.Name.GetText(OP.CurrentLangId), gedRec.EventCode);
                            doConfirm   = OP.AskQuestion(OpsText.EPromptsIds.CONFIRM_GROUP_EVENT_START, name);
                        }
                        if (doConfirm) {
                            result = GroupEventPostingHelper.RequestEventStart(OP, eventDefId, gedRec.HierStrucID, gedRec.ObjectNumber, isAuto);
                            if (result.IsSuccess) {
                                // The same args object is switched from preview to final and
                                // raised again, so handlers of both events see the same event ID.
                                previewEventArgs.SetEvent();
                                OP.RaiseEvents(previewEventArgs);
                                if (!isAuto) {
                                    OP.Journal.LogEventStart(gedRec, DS.ReadEmployeeByID(authorizingEmployeeId));
                                }
                            } else if (OP.OfflineState.IsOfflineState) {
                                result = new CommandResult(OpsText.EErrorIds.GO_ONLINE_TO_START_EVENT);
                            }
                        }
                    }
                }
            } else {
                result = new CommandResult(OpsText.EErrorIds.GO_ONLINE_TO_START_EVENT);
            }
            // A failed automatic start is written to the log with its ID and result text, and is
            // then returned as Success.
            if (isAuto && result.IsFailed) {
                OpsLogger.LogAlwaysError(String.Format("Auto start event failed, ID={0}; ({1})", eventDefId, result.ToLogString()));
                result = CommandResult.Success;
            }
            return result;
        }
    }
}
