/*
 * Exposes sixteen tender, void, detail-format, selected-item and check events as typed C# events,
 * each backed by one entry of the shared _EventTable keyed by OpsEventType. Adding a handler first
 * registers a private dispatcher through SubscribeToEvent and then merges the handler into its
 * table entry. Removing a handler drops it from the entry and then calls UnsubscribeFromEvent.
 * When the monitored event fires, the dispatcher reads the entry, casts the incoming
 * EventMonitorArgs to that event's own args type and invokes the combined handlers. It answers
 * Continue when no handler is left. Each preview event uses the same args type as its non-preview
 * partner, and the final tender event also takes OpsTmedEventArgs.
 */
using System;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{

public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
{
    /// <summary>
    /// Custom add and remove accessors replace a compiler-generated backing field, so the handler
    /// list lives in _EventTable under OpsEventType.OpsTmedVoidEvent and is shared with the
    /// dispatcher below.
    /// </summary>
    public event OpsTmedVoidEventDelegate OpsTmedVoidEvent
    {
        add {
            // The base class gets the event type, a fresh wrapper around OnOpsTmedVoidEvent and
            // the caller's handler, so it can route the monitored event back into this class. A
            // new wrapper is built on every add, not once per event type.
            SubscribeToEvent(OpsEventType.OpsTmedVoidEvent, 
                    new EventMonitorDelegate(OnOpsTmedVoidEvent), value);
            // Delegate.Combine with a null entry returns the handler itself, and with an existing
            // list it appends, so handlers run in subscription order. Example: adding A and then B
            // stores the list [A, B].
            _EventTable[OpsEventType.OpsTmedVoidEvent] = 
                    (OpsTmedVoidEventDelegate)Delegate.Combine(
                            (OpsTmedVoidEventDelegate)
                                    _EventTable[OpsEventType.OpsTmedVoidEvent], 
                            value);
        }
        // The table is updated before the base class is told, which is the reverse of the order
        // used in add.
        remove {
            // Delegate.Remove drops the last occurrence of the handler and returns the list
            // unchanged if it is absent. Example: from [A, B], removing B leaves A; removing A as
            // well leaves null, which the dispatcher reads as no handlers.
            _EventTable[OpsEventType.OpsTmedVoidEvent] =
                    (OpsTmedVoidEventDelegate)Delegate.Remove(
                            (OpsTmedVoidEventDelegate)
                                    _EventTable[OpsEventType.OpsTmedVoidEvent], 
                            value);
            // Only the handler is passed here, with no event type, so the registration is
            // identified by the handler alone.
            UnsubscribeFromEvent(value);
        }
    }
    
    /// <summary>
    /// Invoked through the EventMonitorDelegate wrapper built in add; it reads the table at fire
    /// time, so handlers added or removed after registration are honoured.
    /// </summary>
    private EventProcessingInstruction OnOpsTmedVoidEvent(
            Object sender, EventMonitorArgs args)
    {
        // The stored object is cast back to the typed delegate; a null entry casts to null without
        // error.
        OpsTmedVoidEventDelegate handler = (OpsTmedVoidEventDelegate)
                _EventTable[OpsEventType.OpsTmedVoidEvent];
        if (handler != null) {
            // The "as" cast yields null when args is not an OpsTmedEventArgs, so handlers then
            // receive null instead of an exception being thrown. With several handlers, every one
            // runs but only the last one's result is returned: for [A, B], A's answer is discarded
            // and B's decides.
            return handler(sender, args as OpsTmedEventArgs);
        }
        // Reached when the entry is null, for example before any add or after the last handler was
        // removed, so the event proceeds by default.
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Preview counterpart of the tender void event, stored under its own OpsEventType key so its
    /// handler list is kept apart from OpsTmedVoidEvent.
    /// </summary>
    public event OpsTmedVoidPreviewEventDelegate OpsTmedVoidPreviewEvent
    {
        add {
            // Registers OnOpsTmedVoidPreviewEvent with the base class before the handler reaches
            // the table, as for every event in this class.
            SubscribeToEvent(OpsEventType.OpsTmedVoidPreviewEvent, 
                    new EventMonitorDelegate(OnOpsTmedVoidPreviewEvent), value);
            // Appends the handler; a first subscription simply stores it because Combine ignores
            // the null entry.
            _EventTable[OpsEventType.OpsTmedVoidPreviewEvent] = 
                    (OpsTmedVoidPreviewEventDelegate)Delegate.Combine(
                            (OpsTmedVoidPreviewEventDelegate)
                                    _EventTable[OpsEventType.OpsTmedVoidPreviewEvent], 
                            value);
        }
        remove {
            // Removing the only remaining handler sets the entry to null, turning the dispatcher
            // back into a pass-through.
            _EventTable[OpsEventType.OpsTmedVoidPreviewEvent] =
                    (OpsTmedVoidPreviewEventDelegate)Delegate.Remove(
                            (OpsTmedVoidPreviewEventDelegate)
                                    _EventTable[OpsEventType.OpsTmedVoidPreviewEvent], 
                            value);
            // Notifies the base class after the local list no longer holds the handler.
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsTmedVoidPreviewEvent(
            Object sender, EventMonitorArgs args)
    {
        // The entry is read on each call rather than cached, so it reflects the latest adds and
        // removes.
        OpsTmedVoidPreviewEventDelegate handler = (OpsTmedVoidPreviewEventDelegate)
                _EventTable[OpsEventType.OpsTmedVoidPreviewEvent];
        if (handler != null) {
            // Uses the same OpsTmedEventArgs type as the non-preview event, so one handler body
            // can serve both; a mismatched args object arrives as null.
            return handler(sender, args as OpsTmedEventArgs);
        }
        // No subscribers means the preview does not stop processing.
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// The final tender event reuses the tender args type rather than a dedicated one.
    /// </summary>
    public event OpsFinalTenderEventDelegate OpsFinalTenderEvent
    {
        add {
            // A separate wrapper around OnOpsFinalTenderEvent is registered each time a handler is
            // added.
            SubscribeToEvent(OpsEventType.OpsFinalTenderEvent, 
                    new EventMonitorDelegate(OnOpsFinalTenderEvent), value);
            // Keeps the final tender handlers under their own key, separate from the void handlers
            // that take the same args type.
            _EventTable[OpsEventType.OpsFinalTenderEvent] = 
                    (OpsFinalTenderEventDelegate)Delegate.Combine(
                            (OpsFinalTenderEventDelegate)
                                    _EventTable[OpsEventType.OpsFinalTenderEvent], 
                            value);
        }
        remove {
            // Delegate.Remove is a no-op for a handler that was never added, so this line leaves
            // the list as it was.
            _EventTable[OpsEventType.OpsFinalTenderEvent] =
                    (OpsFinalTenderEventDelegate)Delegate.Remove(
                            (OpsFinalTenderEventDelegate)
                                    _EventTable[OpsEventType.OpsFinalTenderEvent], 
                            value);
            // Called even when the removed handler was not found in the table.
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsFinalTenderEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsFinalTenderEventDelegate handler = (OpsFinalTenderEventDelegate)
                _EventTable[OpsEventType.OpsFinalTenderEvent];
        if (handler != null) {
            // Casts to OpsTmedEventArgs; for a multicast list the returned instruction is the last
            // handler's.
            return handler(sender, args as OpsTmedEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Query event whose handlers receive OpsDetailFormatQueryEventArgs and answer with an
    /// EventProcessingInstruction like the others.
    /// </summary>
    public event OpsDetailFormatQueryEventDelegate OpsDetailFormatQueryEvent
    {
        add {
            // Wires OnOpsDetailFormatQueryEvent to the base class's monitoring for this event
            // type.
            SubscribeToEvent(OpsEventType.OpsDetailFormatQueryEvent, 
                    new EventMonitorDelegate(OnOpsDetailFormatQueryEvent), value);
            // Merges the new handler into the detail format query list.
            _EventTable[OpsEventType.OpsDetailFormatQueryEvent] = 
                    (OpsDetailFormatQueryEventDelegate)Delegate.Combine(
                            (OpsDetailFormatQueryEventDelegate)
                                    _EventTable[OpsEventType.OpsDetailFormatQueryEvent], 
                            value);
        }
        remove {
            // Drops the latest occurrence of the handler, so a handler added twice must be removed
            // twice to stop it from running.
            _EventTable[OpsEventType.OpsDetailFormatQueryEvent] =
                    (OpsDetailFormatQueryEventDelegate)Delegate.Remove(
                            (OpsDetailFormatQueryEventDelegate)
                                    _EventTable[OpsEventType.OpsDetailFormatQueryEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsDetailFormatQueryEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsDetailFormatQueryEventDelegate handler = (OpsDetailFormatQueryEventDelegate)
                _EventTable[OpsEventType.OpsDetailFormatQueryEvent];
        if (handler != null) {
            // Handlers get null if the arriving args is not an OpsDetailFormatQueryEventArgs; the
            // last handler's instruction wins.
            return handler(sender, args as OpsDetailFormatQueryEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Raised through the selected-item-changed dispatcher with its own args type.
    /// </summary>
    public event OpsSelectedItemChangedEventDelegate OpsSelectedItemChangedEvent
    {
        add {
            // Registers OnOpsSelectedItemChangedEvent for this event type before the handler is
            // stored.
            SubscribeToEvent(OpsEventType.OpsSelectedItemChangedEvent, 
                    new EventMonitorDelegate(OnOpsSelectedItemChangedEvent), value);
            // Combines into the list read later by OnOpsSelectedItemChangedEvent.
            _EventTable[OpsEventType.OpsSelectedItemChangedEvent] = 
                    (OpsSelectedItemChangedEventDelegate)Delegate.Combine(
                            (OpsSelectedItemChangedEventDelegate)
                                    _EventTable[OpsEventType.OpsSelectedItemChangedEvent], 
                            value);
        }
        remove {
            // An empty list after removal makes the dispatcher return Continue.
            _EventTable[OpsEventType.OpsSelectedItemChangedEvent] =
                    (OpsSelectedItemChangedEventDelegate)Delegate.Remove(
                            (OpsSelectedItemChangedEventDelegate)
                                    _EventTable[OpsEventType.OpsSelectedItemChangedEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsSelectedItemChangedEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsSelectedItemChangedEventDelegate handler = (OpsSelectedItemChangedEventDelegate)
                _EventTable[OpsEventType.OpsSelectedItemChangedEvent];
        if (handler != null) {
            // Casts to OpsSelectedItemChangedEventArgs; only the final handler's return value is
            // passed back.
            return handler(sender, args as OpsSelectedItemChangedEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Query counterpart for the selected item, taking OpsSelectedItemCompleteQueryEventArgs.
    /// </summary>
    public event OpsSelectedItemCompleteQueryEventDelegate OpsSelectedItemCompleteQueryEvent
    {
        add {
            // Connects the monitored event to OnOpsSelectedItemCompleteQueryEvent.
            SubscribeToEvent(OpsEventType.OpsSelectedItemCompleteQueryEvent, 
                    new EventMonitorDelegate(OnOpsSelectedItemCompleteQueryEvent), value);
            // Stores handlers in subscription order under the complete-query key.
            _EventTable[OpsEventType.OpsSelectedItemCompleteQueryEvent] = 
                    (OpsSelectedItemCompleteQueryEventDelegate)Delegate.Combine(
                            (OpsSelectedItemCompleteQueryEventDelegate)
                                    _EventTable[OpsEventType.OpsSelectedItemCompleteQueryEvent], 
                            value);
        }
        remove {
            // Removes the handler from the complete-query list; other keys are untouched.
            _EventTable[OpsEventType.OpsSelectedItemCompleteQueryEvent] =
                    (OpsSelectedItemCompleteQueryEventDelegate)Delegate.Remove(
                            (OpsSelectedItemCompleteQueryEventDelegate)
                                    _EventTable[OpsEventType.OpsSelectedItemCompleteQueryEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsSelectedItemCompleteQueryEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsSelectedItemCompleteQueryEventDelegate handler = (OpsSelectedItemCompleteQueryEventDelegate)
                _EventTable[OpsEventType.OpsSelectedItemCompleteQueryEvent];
        if (handler != null) {
            // A null list is handled above; here every handler runs and the last result is
            // returned.
            return handler(sender, args as OpsSelectedItemCompleteQueryEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Non-preview add-check event; its preview partner below shares OpsAddCheckEventArgs but keeps
    /// a separate handler list.
    /// </summary>
    public event OpsAddCheckEventDelegate OpsAddCheckEvent
    {
        add {
            // Registration uses OpsAddCheckEvent, distinct from the preview key.
            SubscribeToEvent(OpsEventType.OpsAddCheckEvent, 
                    new EventMonitorDelegate(OnOpsAddCheckEvent), value);
            // First subscription stores the handler directly; later ones extend the list.
            _EventTable[OpsEventType.OpsAddCheckEvent] = 
                    (OpsAddCheckEventDelegate)Delegate.Combine(
                            (OpsAddCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsAddCheckEvent], 
                            value);
        }
        remove {
            // Leaves null after the last handler goes, so the dispatcher falls back to Continue.
            _EventTable[OpsEventType.OpsAddCheckEvent] =
                    (OpsAddCheckEventDelegate)Delegate.Remove(
                            (OpsAddCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsAddCheckEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsAddCheckEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsAddCheckEventDelegate handler = (OpsAddCheckEventDelegate)
                _EventTable[OpsEventType.OpsAddCheckEvent];
        if (handler != null) {
            // Handlers receive OpsAddCheckEventArgs, or null when the args object is of another
            // type.
            return handler(sender, args as OpsAddCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Preview of the add-check event; note the delegate name ends in Preview rather than
    /// PreviewEvent.
    /// </summary>
    public event OpsAddCheckEventPreviewDelegate OpsAddCheckEventPreview
    {
        add {
            // Routes the preview through OnOpsAddCheckEventPreview, not through the add-check
            // dispatcher.
            SubscribeToEvent(OpsEventType.OpsAddCheckEventPreview, 
                    new EventMonitorDelegate(OnOpsAddCheckEventPreview), value);
            // Keyed by OpsAddCheckEventPreview, so preview subscribers never run for the plain
            // add-check event.
            _EventTable[OpsEventType.OpsAddCheckEventPreview] = 
                    (OpsAddCheckEventPreviewDelegate)Delegate.Combine(
                            (OpsAddCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsAddCheckEventPreview], 
                            value);
        }
        remove {
            _EventTable[OpsEventType.OpsAddCheckEventPreview] =
                    (OpsAddCheckEventPreviewDelegate)Delegate.Remove(
                            (OpsAddCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsAddCheckEventPreview], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsAddCheckEventPreview(
            Object sender, EventMonitorArgs args)
    {
        OpsAddCheckEventPreviewDelegate handler = (OpsAddCheckEventPreviewDelegate)
                _EventTable[OpsEventType.OpsAddCheckEventPreview];
        if (handler != null) {
            // Same args type as the add-check event; the last handler's instruction is returned.
            return handler(sender, args as OpsAddCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Closed-check adjustment event using OpsAdjustClosedCheckEventArgs.
    /// </summary>
    public event OpsAdjustClosedCheckEventDelegate OpsAdjustClosedCheckEvent
    {
        add {
            // Registers the adjustment dispatcher with the base class.
            SubscribeToEvent(OpsEventType.OpsAdjustClosedCheckEvent, 
                    new EventMonitorDelegate(OnOpsAdjustClosedCheckEvent), value);
            // Appends to the adjustment handler list.
            _EventTable[OpsEventType.OpsAdjustClosedCheckEvent] = 
                    (OpsAdjustClosedCheckEventDelegate)Delegate.Combine(
                            (OpsAdjustClosedCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsAdjustClosedCheckEvent], 
                            value);
        }
        remove {
            // Drops the handler from the adjustment list before unsubscribing.
            _EventTable[OpsEventType.OpsAdjustClosedCheckEvent] =
                    (OpsAdjustClosedCheckEventDelegate)Delegate.Remove(
                            (OpsAdjustClosedCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsAdjustClosedCheckEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsAdjustClosedCheckEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsAdjustClosedCheckEventDelegate handler = (OpsAdjustClosedCheckEventDelegate)
                _EventTable[OpsEventType.OpsAdjustClosedCheckEvent];
        if (handler != null) {
            // The last handler's instruction is returned; earlier ones still run.
            return handler(sender, args as OpsAdjustClosedCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Preview partner of the adjustment event with a separate handler list.
    /// </summary>
    public event OpsAdjustClosedCheckEventPreviewDelegate OpsAdjustClosedCheckEventPreview
    {
        add {
            // A distinct dispatcher keeps preview and non-preview handlers apart.
            SubscribeToEvent(OpsEventType.OpsAdjustClosedCheckEventPreview, 
                    new EventMonitorDelegate(OnOpsAdjustClosedCheckEventPreview), value);
            // Stores handlers under the adjustment preview key.
            _EventTable[OpsEventType.OpsAdjustClosedCheckEventPreview] = 
                    (OpsAdjustClosedCheckEventPreviewDelegate)Delegate.Combine(
                            (OpsAdjustClosedCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsAdjustClosedCheckEventPreview], 
                            value);
        }
        remove {
            _EventTable[OpsEventType.OpsAdjustClosedCheckEventPreview] =
                    (OpsAdjustClosedCheckEventPreviewDelegate)Delegate.Remove(
                            (OpsAdjustClosedCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsAdjustClosedCheckEventPreview], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsAdjustClosedCheckEventPreview(
            Object sender, EventMonitorArgs args)
    {
        OpsAdjustClosedCheckEventPreviewDelegate handler = (OpsAdjustClosedCheckEventPreviewDelegate)
                _EventTable[OpsEventType.OpsAdjustClosedCheckEventPreview];
        if (handler != null) {
            // Shares OpsAdjustClosedCheckEventArgs with the non-preview event.
            return handler(sender, args as OpsAdjustClosedCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Begin-check event taking OpsBeginCheckEventArgs.
    /// </summary>
    public event OpsBeginCheckEventDelegate OpsBeginCheckEvent
    {
        add {
            // Registers OnOpsBeginCheckEvent for this event type.
            SubscribeToEvent(OpsEventType.OpsBeginCheckEvent, 
                    new EventMonitorDelegate(OnOpsBeginCheckEvent), value);
            // Combines into the begin-check list.
            _EventTable[OpsEventType.OpsBeginCheckEvent] = 
                    (OpsBeginCheckEventDelegate)Delegate.Combine(
                            (OpsBeginCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsBeginCheckEvent], 
                            value);
        }
        remove {
            // A handler removed here stops receiving begin-check calls at the next fire, since the
            // dispatcher rereads the table.
            _EventTable[OpsEventType.OpsBeginCheckEvent] =
                    (OpsBeginCheckEventDelegate)Delegate.Remove(
                            (OpsBeginCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsBeginCheckEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsBeginCheckEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsBeginCheckEventDelegate handler = (OpsBeginCheckEventDelegate)
                _EventTable[OpsEventType.OpsBeginCheckEvent];
        if (handler != null) {
            // The last handler's instruction is returned; a wrong args type arrives as null.
            return handler(sender, args as OpsBeginCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Preview partner of the begin-check event with its own handler list.
    /// </summary>
    public event OpsBeginCheckEventPreviewDelegate OpsBeginCheckEventPreview
    {
        add {
            // Connects the preview to its own dispatcher.
            SubscribeToEvent(OpsEventType.OpsBeginCheckEventPreview, 
                    new EventMonitorDelegate(OnOpsBeginCheckEventPreview), value);
            _EventTable[OpsEventType.OpsBeginCheckEventPreview] = 
                    (OpsBeginCheckEventPreviewDelegate)Delegate.Combine(
                            (OpsBeginCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsBeginCheckEventPreview], 
                            value);
        }
        remove {
            _EventTable[OpsEventType.OpsBeginCheckEventPreview] =
                    (OpsBeginCheckEventPreviewDelegate)Delegate.Remove(
                            (OpsBeginCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsBeginCheckEventPreview], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsBeginCheckEventPreview(
            Object sender, EventMonitorArgs args)
    {
        OpsBeginCheckEventPreviewDelegate handler = (OpsBeginCheckEventPreviewDelegate)
                _EventTable[OpsEventType.OpsBeginCheckEventPreview];
        if (handler != null) {
            // Uses OpsBeginCheckEventArgs, the same type as the non-preview event.
            return handler(sender, args as OpsBeginCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Close-check event taking OpsCloseCheckEventArgs.
    /// </summary>
    public event OpsCloseCheckEventDelegate OpsCloseCheckEvent
    {
        add {
            // Registers OnOpsCloseCheckEvent with the base class.
            SubscribeToEvent(OpsEventType.OpsCloseCheckEvent, 
                    new EventMonitorDelegate(OnOpsCloseCheckEvent), value);
            // Appends the handler in subscription order.
            _EventTable[OpsEventType.OpsCloseCheckEvent] = 
                    (OpsCloseCheckEventDelegate)Delegate.Combine(
                            (OpsCloseCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsCloseCheckEvent], 
                            value);
        }
        remove {
            _EventTable[OpsEventType.OpsCloseCheckEvent] =
                    (OpsCloseCheckEventDelegate)Delegate.Remove(
                            (OpsCloseCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsCloseCheckEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsCloseCheckEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsCloseCheckEventDelegate handler = (OpsCloseCheckEventDelegate)
                _EventTable[OpsEventType.OpsCloseCheckEvent];
        if (handler != null) {
            // Each handler runs; the returned instruction comes from the last.
            return handler(sender, args as OpsCloseCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Preview partner of the close-check event.
    /// </summary>
    public event OpsCloseCheckEventPreviewDelegate OpsCloseCheckEventPreview
    {
        add {
            // Registers the close-check preview dispatcher.
            SubscribeToEvent(OpsEventType.OpsCloseCheckEventPreview, 
                    new EventMonitorDelegate(OnOpsCloseCheckEventPreview), value);
            // Preview handlers are kept under their own key.
            _EventTable[OpsEventType.OpsCloseCheckEventPreview] = 
                    (OpsCloseCheckEventPreviewDelegate)Delegate.Combine(
                            (OpsCloseCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsCloseCheckEventPreview], 
                            value);
        }
        remove {
            _EventTable[OpsEventType.OpsCloseCheckEventPreview] =
                    (OpsCloseCheckEventPreviewDelegate)Delegate.Remove(
                            (OpsCloseCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsCloseCheckEventPreview], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsCloseCheckEventPreview(
            Object sender, EventMonitorArgs args)
    {
        OpsCloseCheckEventPreviewDelegate handler = (OpsCloseCheckEventPreviewDelegate)
                _EventTable[OpsEventType.OpsCloseCheckEventPreview];
        if (handler != null) {
            // Shares OpsCloseCheckEventArgs with the non-preview event.
            return handler(sender, args as OpsCloseCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Reprint event for closed checks, taking OpsReprintClosedCheckEventArgs.
    /// </summary>
    public event OpsReprintClosedCheckEventDelegate OpsReprintClosedCheckEvent
    {
        add {
            // Registers OnOpsReprintClosedCheckEvent with the base class.
            SubscribeToEvent(OpsEventType.OpsReprintClosedCheckEvent, 
                    new EventMonitorDelegate(OnOpsReprintClosedCheckEvent), value);
            _EventTable[OpsEventType.OpsReprintClosedCheckEvent] = 
                    (OpsReprintClosedCheckEventDelegate)Delegate.Combine(
                            (OpsReprintClosedCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsReprintClosedCheckEvent], 
                            value);
        }
        remove {
            // Removing the last reprint handler leaves null and restores the default Continue.
            _EventTable[OpsEventType.OpsReprintClosedCheckEvent] =
                    (OpsReprintClosedCheckEventDelegate)Delegate.Remove(
                            (OpsReprintClosedCheckEventDelegate)
                                    _EventTable[OpsEventType.OpsReprintClosedCheckEvent], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsReprintClosedCheckEvent(
            Object sender, EventMonitorArgs args)
    {
        OpsReprintClosedCheckEventDelegate handler = (OpsReprintClosedCheckEventDelegate)
                _EventTable[OpsEventType.OpsReprintClosedCheckEvent];
        if (handler != null) {
            // The last handler's instruction decides; a wrong args type arrives as null.
            return handler(sender, args as OpsReprintClosedCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
    
    /// <summary>
    /// Preview partner of the reprint event, with a separate list.
    /// </summary>
    public event OpsReprintClosedCheckEventPreviewDelegate OpsReprintClosedCheckEventPreview
    {
        add {
            // Registers the reprint preview dispatcher.
            SubscribeToEvent(OpsEventType.OpsReprintClosedCheckEventPreview, 
                    new EventMonitorDelegate(OnOpsReprintClosedCheckEventPreview), value);
            _EventTable[OpsEventType.OpsReprintClosedCheckEventPreview] = 
                    (OpsReprintClosedCheckEventPreviewDelegate)Delegate.Combine(
                            (OpsReprintClosedCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsReprintClosedCheckEventPreview], 
                            value);
        }
        remove {
            _EventTable[OpsEventType.OpsReprintClosedCheckEventPreview] =
                    (OpsReprintClosedCheckEventPreviewDelegate)Delegate.Remove(
                            (OpsReprintClosedCheckEventPreviewDelegate)
                                    _EventTable[OpsEventType.OpsReprintClosedCheckEventPreview], 
                            value);
            UnsubscribeFromEvent(value);
        }
    }
    
    private EventProcessingInstruction OnOpsReprintClosedCheckEventPreview(
            Object sender, EventMonitorArgs args)
    {
        OpsReprintClosedCheckEventPreviewDelegate handler = (OpsReprintClosedCheckEventPreviewDelegate)
                _EventTable[OpsEventType.OpsReprintClosedCheckEventPreview];
        if (handler != null) {
            // Same args type as the reprint event; without handlers the method below answers
            // Continue.
            return handler(sender, args as OpsReprintClosedCheckEventArgs);
        }
        return EventProcessingInstruction.Continue;
    }
}
}
