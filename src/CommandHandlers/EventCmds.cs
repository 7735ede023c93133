using System.Collections.Generic;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Input;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.CommandHandlers;

/// <summary>
/// Command handler for the EventEnd command
/// </summary>
internal class EventEndCmd : CommandHandlerBase
{
    /// <summary>
    /// Gets whether specified command is allowed with no open check.
    /// </summary>
    /// <returns></returns>
    protected override bool AllowedWithNoTransaction()
    {
        // Allow this command when no open check.
        return true;
    }

    /// <summary>
    /// Gets whether specified command is allowed with no employee signed in.
    /// NOTE: DO NOT CHECK PRIVILEGE FLAG HERE, since this method is 
    /// also required to be TRUE for auto-Device Authentication case.
    /// </summary>
    /// <returns></returns>
    protected override bool AllowedWithNoEmployee()
    {
        // Auto-triggered means a positive command number with a GroupEventDef as data; only then
        // may it run with no employee.
        if (IsAutoTriggered())
        {
            //Auto-Device Authentication can trigger End Event command with no employee signed in.
            //We have to relax AllowCommand() check by allowing EventEndCmd available with NoEmployee 
            //until to escape from the parent's handling, then we can test further state change here.
            return true;
        }
        else
        {
            return base.AllowedWithNoEmployee();
        }
    }

    /// <summary>
    /// Gets whether specified command is allowed with no POS Operator signed in.
    /// NOTE: DO NOT CHECK PRIVILEGE FLAG HERE, since this method is 
    /// also required to be TRUE for auto-Device Authentication case.
    /// </summary>
    /// <returns></returns>
    protected override bool AllowedWithNoOperator()
    {
        //Stadium Event begin/end command (PMC or Touch or Auto-Device Authentication)
        //can use EventEnd command with no POS Operator signed in.
        return true;
    }

    /// <summary>
    /// Tests if the command can run.  Only called when needed i.e., for regular commands and if this class sets (via ContextFilterMethod) 
    /// to AllowedWhenCmdContextFilter otherwise.
    /// </summary>
    /// <returns>Result should be CommandResult.Success if the command state is valid</returns>
    protected override CommandResult AllowCommand()
    {
        CommandResult rslt = CommandResult.Success;

        // Employee, online and reporting checks apply only to a manual end; an auto-triggered end
        // skips them all.
        if (IsAutoTriggered() == false)
        {
            rslt = TestState(TestEmployeeSignedIn | TestOnline);

            if (rslt.IsSuccess && OP.TransactionState.PropertyParm.General.EnableEventsReporting == false)
            {
                //NG17 disallow the command and cancel when 'Enable Events & Capacity Reporting' is set to No in PMC
                rslt = new CommandResult(EErrorIds.EventsCapacityDisabled);
            }
        }

        return rslt;
    }

    /// <summary>
    /// Displays the EventEnd Selection dialog.
    /// </summary>
    /// <returns>The result of running the command</returns>
    protected override CommandResult RunCommand()
    {
        CommandResult rslt = CommandResult.Cancelled;

        //Default: Authenticated employee is the end event authorizer.
        DbKey.EmployeeID authorizingEmployeeId = OP.EmplSession != null ? OP.EmplSession.EmployeeId : DbKey.EmployeeID.NotDefined;

        if (IsAutoTriggered() == false)
        {
            // Without the role privilege another employee must authorize; that employee becomes
            // the authorizer recorded in the journal.
            if (OP.EmplSession.RolePrivileges.EndStadiumEvent == false)
            {
                //No active role has this permission, give authorization other employee
                if (OP.CheckEmployeeTransAuth(TransactionPrivileges.EndStadiumEvent, EAuthorizationIds.EndStadiumEvent, OP.EmplSession.Employee.EmplGroup, OP.EmplSession.RolePrivileges, false, out authorizingEmployeeId) == false)
                {
                    //NG17 Authorization of Ending Event Log:
                    //if the Event Ending log by authorization of other employee is enabled,
                    //"alterEmployeeID" info is sent in the field of the event ending log.
                    //this authorization request is for "PMC-only" Event ending mode because
                    //touch version just passes the initiating employee without authorization.
                    return CommandResult.Cancelled;
                }
            }
        }

        // A positive command number names the event directly, whether or not it came from auto
        // authentication; isAuto is recomputed for posting.
        if (InitiatingCommand.Number > 0)
        {
            //Event selection is already processed for auto-Device Authentication case.
            bool isAuto = IsAutoTriggered();
            //Process Event posting.
            rslt = DoEndEvent(InitiatingCommand.Number, isAuto, authorizingEmployeeId);
        }
        else
        {
            GroupEventDef selectedEvent;
            rslt = SelectEvent(out selectedEvent);
            if (rslt.IsSuccess)
            {
                //Process Event posting.
                rslt = DoEndEvent(selectedEvent.GroupEventDefID, false, authorizingEmployeeId);
            }
        }
        return rslt;
    }

    /// <summary>
    /// Determine current execution is initiated by auto-Device Authentication or not.
    /// </summary>
    /// <returns>true if auto</returns>
    private bool IsAutoTriggered()
    {
        bool retBool = false;

        //Check if triggered as auto-DevAuth
        //which also passes specified employee id for override.
        if (InitiatingCommand.Number > 0)
        {
            // A positive number with other data is a manual end of a named event, not an auto end.
            retBool = InitiatingCommand.Data is GroupEventDef;
        }

        return retBool;
    }

    /// <summary>
    /// Display dialog for selection of an event.
    /// </summary>
    /// <param name="selectedEvent"></param>
    /// <returns></returns>
    private CommandResult SelectEvent(out GroupEventDef selectedEvent)
    {
        CommandResult rslt = CommandResult.Failure;

        List<GroupEventDef> startedEvents;
        PosCoreResult dbRslt = GroupEventPostingHelper.GetEndableEvents(CS.PropertyParm.HierStrucID, (int)CS.RvcConfig.RevCtrID, OP.CurrentLangId, OP, out startedEvents);
        selectedEvent = null;

        // With no endable events, or a failed read, the dialog is never shown.
        if (dbRslt.IsSuccess && startedEvents.Count >= 1)
        {
            OpsSelectionRequest request = new OpsSelectionRequest();
            request.TranslatableTitle = new TransTextString(ETitlesIds.EventSelectionTitle, OP.Text);
            request.TranslatablePrompt = new TransTextString(EPromptsIds.EventSelectionPrompt, OP.Text);
            // The selection is validated after the dialog returns, so an empty result maps to
            // NoEventDefined.
            request.DontDoSelectionValidation = true;
            request.ShowNumericButtons = false;

            foreach (GroupEventDef eventDef in startedEvents)
            {
                EventSelectionEntry entry = new EventSelectionEntry();
                entry.Data = eventDef;
                entry.ID = eventDef.GroupEventDefID;
                entry.Name = new FixedString(eventDef.Name);
                entry.Number = eventDef.ObjectNumber;
                entry.OpsRequest = request;

                //Apply Event Shortcode at Event Selection for End Event.
                entry.EventCode = eventDef.EventShortCode;

                request.Entries.Add(entry);
            }
            request.OpsContext = OP.OpsContext;            
            request.ShowTranslateButton = false;
            ((ICommandProcessor)request).Initialize();

            OP.OpenRequest(request);
            if (request.Success)
            {
                if (request.ResultingSelectedEntry == null)
                {
                    //No event is selected.
                    rslt = new CommandResult(EErrorIds.NoEventDefined);
                }
                else
                {
                    selectedEvent = request.ResultingSelectedEntry.Data as GroupEventDef;
                    // An entry whose data is not a GroupEventDef leaves the result as Failure.
                    if (selectedEvent != null)
                    {
                        rslt = CommandResult.Success;
                    }
                }
            }
            else
            {
                rslt = CommandResult.Cancelled;
            }
        }
        else
        {
            //No started event is available to end.
            rslt = new CommandResult(EErrorIds.NoEventToEnd);
        }
        return rslt;
    }

    /// <summary>
    /// End an event.
    /// </summary>
    /// <param name="eventDefId"></param>
    /// <param name="isAuto"></param>
    /// <param name="authorizingEmployeeId"></param>
    private CommandResult DoEndEvent(long eventDefId, bool isAuto, DbKey.EmployeeID authorizingEmployeeId)
    {
        CommandResult rslt = CommandResult.Cancelled;

        // Ending an event requires being online; offline it fails with the event selection error.
        if (OP.OfflineState.IsOfflineState == false)
        {
            //Publish Event of EndEvent command
            OpsEventsEndEventArgs eventArgs = new OpsEventsEndEventArgs(eventDefId);

            eventArgs.SetPreviewEvent();
            // Plug-ins may veto the end during the preview; a veto leaves the result Cancelled.
            if (OP.RaisePreviewEvents(eventArgs))
            {
                DbGroupEventDef eventDef = DS.ReadGroupEventDefByID(new DbKey.GroupEventDefID(eventDefId));
                if (eventDef != null)
                {
                    bool askBeforeProceed = true;

                    // Auto ends skip confirmation; manual ends warn specifically when open checks
                    // still reference the event.
                    if (isAuto == false)
                    {
                        //Ask confirmation to end the event.
                        string displayText = EventSelectionEntry.DisplayText(eventDef.Name.GetText(OP.CurrentLangId), eventDef.EventCode);

                        int count = 0;
                        PosCoreResult dbRslt = PostingInterface.GetOpenCheckCountEvents(null, OP.TransactionState.PostingInterface, new DbKey.GroupEventDefID(eventDefId), out count);
                        if (dbRslt.IsSuccess && count > 0)
                        {
                            askBeforeProceed = OP.AskQuestion(EPromptsIds.WarningOpenCheckWithEvent, displayText);
                        }
                        else
                        {
                            askBeforeProceed = OP.AskQuestion(EPromptsIds.EventEndingConfirm, displayText);
                        }
                    }

                    if (askBeforeProceed)
                    {
                        long newGroupEventDefId = 0;

                        int nextObjectNumber = 0;
                        // A zero next ID means no follow-on event, and the next object number
                        // stays 0.
                        if (eventDef.NextGroupEventDefID != 0)
                        {
                            DbGroupEventDef nextGroupEventDef = DS.ReadGroupEventDefByID(new DbKey.GroupEventDefID(eventDef.NextGroupEventDefID));
                            if (nextGroupEventDef != null)
                            {
                                nextObjectNumber = nextGroupEventDef.ObjectNumber;
                            }
                        }
                        rslt = GroupEventPostingHelper.RequestEventEnd(OP, eventDefId, eventDef.NextGroupEventDefID, eventDef.HierStrucID, eventDef.ObjectNumber, nextObjectNumber, isAuto, out newGroupEventDefId);

                        // The final event is raised only after a successful post, mirroring the
                        // earlier preview.
                        if (rslt.IsSuccess == true)
                        {
                            //Publish Event of EndEvent command
                            eventArgs.SetEvent();
                            OP.RaiseEvents(eventArgs);

                            // Journal entries are written only for manual ends; a follow-on event
                            // that was started is logged with the signed-in employee as owner.
                            if (!isAuto)
                            {
                                //Journal
                                //To keep double authentication but record a log
                                //if an employee inherits the existing event at EventSelect as the owner.
                                OP.Journal.LogEventEnd(eventDef, DS.ReadEmployeeByID(authorizingEmployeeId));

                                if (newGroupEventDefId != 0)
                                {
                                    DbGroupEventDef newGroupEventDef = DS.ReadGroupEventDefByID(new DbKey.GroupEventDefID(newGroupEventDefId));
                                    if (newGroupEventDef != null)
                                    {
                                        OP.Journal.LogEventStart(newGroupEventDef, OP.EmplSession.Employee);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A failure caused by going offline during the post is reported as the
                            // offline error.
                            if (OP.OfflineState.IsOfflineState == true)
                            {
                                rslt = new CommandResult(EErrorIds.OfflineNotAllowEventSelection);
                            }
                        }
                    }
                }
            }
        }
        else
        {
            rslt = new CommandResult(EErrorIds.OfflineNotAllowEventSelection);
        }

        // Auto-triggered failures are logged and turned into Success, so no error reaches the
        // user.
        if (isAuto && rslt.IsFailed)
        {
            OpsLogger.LogAlwaysError(string.Format("Auto end event failed, ID={0}; ({1})", eventDefId, rslt.ToLogString()));
            rslt = CommandResult.Success;
        }
        return rslt;
    }
}


/// <summary>
/// Command handler for the EventSelect command
/// </summary>
internal class EventSelectCmd : CommandHandlerBase
{
    /// <summary>
    /// Gets whether specified command is allowed with no employee signed in.
    /// </summary>
    /// <returns></returns>
    protected override bool AllowedWithNoEmployee()
    {
        // Require employee for attribution of sales
        return false;
    }

    /// <summary>
    /// Gets whether specified command is allowed with no POS Operator signed in.
    /// </summary>
    /// <returns></returns>
    protected override bool AllowedWithNoOperator()
    {
        // Require POS Operator
        return false;
    }

    /// <summary>
    /// Gets whether specified command is allowed with no open check.
    /// </summary>
    /// <returns></returns>
    protected override bool AllowedWithNoTransaction()
    {
        // Allow this command when no transaction.
        return true;
    }

    /// <summary>
    /// Tests if the command can run.  Only called when needed i.e., for regular commands and if this class sets (via ContextFilterMethod) 
    /// to AllowedWhenCmdContextFilter otherwise.
    /// </summary>
    /// <returns>Result should be CommandResult.Success if the command state is valid</returns>
    protected override CommandResult AllowCommand()
    {
        CommandResult rslt = TestState(TestEmployeeSignedIn);

        if (rslt.IsSuccess && OP.TransactionState.PropertyParm.General.EnableEventsReporting == false)
        {
            //NG17 disallow the command and cancel when 'Enable Events & Capacity Reporting' is set to No in PMC
            rslt = new CommandResult(EErrorIds.EventsCapacityDisabled);
        }

        return rslt;
    }

    /// <summary>
    /// Displays the Event Selection dialog.
    /// </summary>
    /// <returns>The result of running the command</returns>
    protected override CommandResult RunCommand()
    {
        CommandResult rslt = CommandResult.Cancelled;

        //Default: Authenticated employee is the select event authorizer.
        DbKey.EmployeeID authorizingEmployeeId = OP.EmplSession.EmployeeId;

        // Without the privilege another employee must authorize, and that employee is journalled
        // as the authorizer.
        if (OP.EmplSession.RolePrivileges.SelectStadiumEvent == false)
        {
            //No active role has this permission, give authorization other employee
            if (OP.CheckEmployeeTransAuth(TransactionPrivileges.SelectStadiumEvent, EAuthorizationIds.SelectStadiumEvent, OP.EmplSession.Employee.EmplGroup, OP.EmplSession.RolePrivileges, false, out authorizingEmployeeId) == false)
            {
                //NG17 Authorization of Selecting Event Log:
                //if the Event selecting log by authorization of other employee is enabled,
                //"alterEmployeeID" info is sent in the field of the event selecting log.
                return CommandResult.Cancelled;
            }
        }

        // A positive number selects that event detail directly; -1 clears the selection by passing
        // 0.
        if (InitiatingCommand.Number > 0)
        {
            rslt = DoSelectEvent(InitiatingCommand.Number, authorizingEmployeeId);
        }
        else if (InitiatingCommand.Number == -1)
        {
            rslt = DoSelectEvent(0, authorizingEmployeeId);
        }
        else
        {
            GroupEventDef selectedEvent;
            rslt = SelectEvent(out selectedEvent);
            if (rslt.IsSuccess && selectedEvent != null)
            {
                long eventDefDtl = 0;
                // A zero or negative ID from the dialog means no event was chosen, so the
                // selection is cleared.
                if (selectedEvent.GroupEventDefID > 0)
                {
                    // IsSelectAreaByCheckRequired always returns false here, so the area dialog
                    // path is the one taken.
                    if (IsSelectAreaByCheckRequired() == false)
                    {
                        //Event status change by Guest Check
                        rslt = SelectEventArea(selectedEvent, out eventDefDtl);
                        if (rslt.IsSuccess)
                        {
                            rslt = DoSelectEvent(eventDefDtl, authorizingEmployeeId);
                        }
                    }
                    else
                    {
                        //Event status change by Data Scan
                        eventDefDtl = selectedEvent.RvcDefDtlID;
                        rslt = DoSelectEvent(eventDefDtl, authorizingEmployeeId);
                    }
                }
                else
                {
                    //No event specified
                    rslt = DoSelectEvent(0, authorizingEmployeeId);
                }
            }
        }
        return rslt;
    }


    /// <summary>
    /// Display dialog for selection of an event.
    /// </summary>
    /// <param name="selectedEvent"></param>
    /// <returns></returns>
    private CommandResult SelectEvent(out GroupEventDef selectedEvent)
    {
        CommandResult rslt = CommandResult.Failure;
        EventSelectDialogs.SelectParams options = new EventSelectDialogs.SelectParams(); ;

        //NG17 Event/Capacity Control
        options.IsEmptyAllowed = IsEmptyEventSelectionValid();

        rslt = EventSelectDialogs.SelectEvent(this, options, out selectedEvent);

        return rslt;
    }

    /// <summary>
    /// Display dialog for selection of an event area.
    /// </summary>
    /// <param name="selectedEvent"></param>
    /// <param name="eventDefDtl"></param>
    /// <returns></returns>
    private CommandResult SelectEventArea(GroupEventDef selectedEvent, out long eventDefDtl)
    {
        CommandResult rslt = CommandResult.Failure;
        EventSelectDialogs.SelectParams options = new EventSelectDialogs.SelectParams(); ;
        options.IsEmptyAllowed = IsNoDefaultAreaValid();

        rslt = EventSelectDialogs.SelectEventArea(this, options, selectedEvent, out eventDefDtl);

        return rslt;
    }

    /// <summary>
    /// Start selected event.
    /// </summary>
    /// <param name="eventDefDtlId">Event Def Dtl. Id</param>
    /// <param name="authorizingEmployeeId"></param>
    /// <returns></returns>
    private CommandResult DoSelectEvent(long eventDefDtlId, DbKey.EmployeeID authorizingEmployeeId)
    {
        CommandResult rslt = CommandResult.NoMessage;

        OpsEventsSelectEventArgs eventArgs = CreateEventArgs(eventDefDtlId);

        eventArgs.SetPreviewEvent();
        // A plug-in veto in preview leaves the result as NoMessage with nothing changed.
        if (OP.RaisePreviewEvents(eventArgs))
        {
            rslt = GroupEventPostingHelper.RequestSelectEvent(OP, eventDefDtlId);
            if (rslt.IsSuccess)
            {
                // The operator file is reloaded before the cached operator gets the new detail ID,
                // so the reload cannot overwrite it.
                DbOperator.ReloadFile(DS);
                OP.EmplSession.Operator.GroupEventDefDtlID = eventDefDtlId;

                //Publish Event of selectEvent command
                eventArgs.SetEvent();
                OP.RaiseEvents(eventArgs);

                if (eventDefDtlId != 0)
                {
                    // A non-zero ID is assumed to resolve to a detail; a null detail would throw
                    // here.
                    DbGroupEventDefDtl eventDefDtl = DS.ReadGroupEventDefDtlByID(new DbKey.GroupEventDefDtlID(eventDefDtlId));
                    DbGroupEventDef eventDef = DS.ReadGroupEventDefByID(new DbKey.GroupEventDefID(eventDefDtl.GroupEventDefID));
                    DbGroupEventArea eventArea = DS.ReadGroupEventAreaByID(new DbKey.GroupEventAreaID(eventDefDtl.GroupEventAreaID));
                    OP.Journal.LogEventDefault(eventDef, DS.ReadEmployeeByID(authorizingEmployeeId), eventArea);
                }
                else
                {
                    OP.Journal.LogEventDefault(null, DS.ReadEmployeeByID(authorizingEmployeeId), null);
                }
            }
        }
        return rslt;
    }

    /// <summary>
    /// Create Event Arguments
    /// </summary>
    /// <param name="eventDefDtlId">Event Def Dtl. Id</param>
    /// <returns></returns>
    private OpsEventsSelectEventArgs CreateEventArgs(long eventDefDtlId)
    {
        OpsEventsSelectEventArgs eventArgs;

        // An unknown or zero detail ID yields args for event 0, meaning no event.
        DbGroupEventDefDtl eventDefDtl = DS.ReadGroupEventDefDtlByID(new DbKey.GroupEventDefDtlID(eventDefDtlId));
        if (eventDefDtl != null)
        {
            eventArgs = new OpsEventsSelectEventArgs(eventDefDtl.GroupEventDefID, OP.EmplSession.Operator.OperatorID);
        }
        else
        {
            eventArgs = new OpsEventsSelectEventArgs(0, OP.EmplSession.Operator.OperatorID);
        }

        return eventArgs;
    }

    /// <summary>
    /// NG17 Event/Capacity Control
    /// Check if SMC property to prohibit no selection of event is ON.
    /// </summary>
    /// <returns>if event selection is valid</returns>
    private bool IsEmptyEventSelectionValid()
    {
        bool returnValue = true;

        // Emptiness is refused only when the mandatory rule is on and the role lacks the override.
        if ((OP.TransactionState.RvcParm.Confirm.CheckEventAssociationMandatoryWhenStadiumEventEnabled == true)
            && (OP.EmplSession.RolePrivileges.AuthOverrideMandatoryEventRule == false))
        {
            returnValue = false;
        }

        return returnValue;
    }

    /// <summary>
    /// NG19 No Default Area Support
    /// Check if event area selection of no event is allowed.
    /// </summary>
    /// <returns>if event selection is valid</returns>
    private bool IsNoDefaultAreaValid()
    {
        bool returnValue = false;

        // No-area selection needs both the property option and the role privilege.
        if ((OP.TransactionState.PropertyParm.General.EnableNoDefaultAreaSelectionForOperatorDefaultArea == true)
          && (OP.EmplSession.RolePrivileges.AllowSelectionNoDefaultArea == true))
        {
            returnValue = true;
        }

        return returnValue;
    }

    /// <summary>
    /// NG17 Event/Capacity Control
    /// Check if Guest Count and Event are handles by same option via SMC configuration.
    /// </summary>
    /// <returns>if Guest Count and Event are handles by same option</returns>
    private bool IsSelectAreaByCheckRequired()
    {
        //No implementation for SB.
        return false;
    }
}
