/*
 * Exposes point-of-sale notifications as C# events with custom accessors on the shared
 * OpsExtensibilityApplication partial class. These cover cash drawer open, close, assign and
 * unassign, sim start and exit, workstation up and down, discounts, change, tax and total due,
 * ready, and report generation. Each add accessor registers a per-event dispatcher with the base
 * class through SubscribeToEvent, then merges the caller's handler into the multicast delegate
 * kept in _EventTable under that event's OpsEventType key. Each remove accessor takes the handler
 * out of the table first and then calls UnsubscribeFromEvent. When the base class invokes a
 * dispatcher, it reads the current delegate from _EventTable, narrows the generic EventMonitorArgs
 * to the event's own args type, and returns the handlers' EventProcessingInstruction, or Continue
 * when nothing is stored.
 */
namespace Elmetor.Ops.Extensibility
{
    using System;
    using Elmetor.PosCore.Extensibility;
    using Elmetor.PosCore.Extensibility.Ops;

    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        /// <summary>
        /// Custom add and remove accessors replace the compiler-generated backing field, so
        /// handlers live in the shared _EventTable keyed by OpsEventType rather than in a field of
        /// this class. Every event below repeats this shape with its own key, delegate type and
        /// dispatcher.
        /// </summary>
        public event OpsOpenCashDrawerEventDelegate OpsOpenCashDrawerEvent
        {
            add
            {
                // Registration with the base class comes before the handler is stored, so a
                // dispatch arriving between these two statements would not yet reach the new
                // handler. Each add passes a fresh EventMonitorDelegate wrapping the same
                // dispatcher, together with the caller's handler itself.
                SubscribeToEvent(OpsEventType.OpsOpenCashDrawerEvent, new EventMonitorDelegate(OnOpsOpenCashDrawerEvent), value);
                // Delegate.Combine treats a null current entry as empty, so the first subscriber
                // becomes the whole entry. Adding the same handler twice stores it twice, and it
                // then runs twice on each dispatch; SubscribeToEvent is also called once per add.
                _EventTable[OpsEventType.OpsOpenCashDrawerEvent] = (OpsOpenCashDrawerEventDelegate) Delegate.Combine((OpsOpenCashDrawerEventDelegate) _EventTable[OpsEventType.OpsOpenCashDrawerEvent], value);
            }
            remove
            {
                // Delegate.Remove drops the last occurrence of the handler and returns null once
                // it was the only one left. Removing a handler that was never added leaves the
                // entry unchanged. With A, B, A stored, removing A leaves A, B.
                _EventTable[OpsEventType.OpsOpenCashDrawerEvent] = (OpsOpenCashDrawerEventDelegate) Delegate.Remove((OpsOpenCashDrawerEventDelegate) _EventTable[OpsEventType.OpsOpenCashDrawerEvent], value);
                // The table is updated first, so the dispatcher stops reaching this handler even
                // before the base class drops its registration. UnsubscribeFromEvent gets only the
                // handler, the same object given as the third argument to SubscribeToEvent, and
                // not the event type or the dispatcher.
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Dispatcher handed to the base class in the add accessor. It looks the handlers up at
        /// call time instead of capturing them, so later adds and removes take effect on the next
        /// event.
        /// </summary>
        private EventProcessingInstruction OnOpsOpenCashDrawerEvent(object sender, EventMonitorArgs args)
        {
            OpsOpenCashDrawerEventDelegate handlers = (OpsOpenCashDrawerEventDelegate) _EventTable[OpsEventType.OpsOpenCashDrawerEvent];
            if (handlers != null)
            {
                // Invoking a multicast delegate runs every handler in subscription order but
                // returns only the last handler's result. With handlers A then B stored, the base
                // class gets B's instruction. The as cast yields null instead of throwing when
                // args is not an OpsOpenCashDrawerEventArgs, so a handler may receive null args.
                return handlers(sender, args as OpsOpenCashDrawerEventArgs);
            }
            // Null is what Delegate.Remove leaves after the last unsubscribe, so a fully
            // unsubscribed event falls back to Continue instead of failing on a null delegate
            // call.
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Follows the open-drawer pattern under OpsEventType.OpsCloseCashDrawerEvent. The key used
        /// in add, remove and the dispatcher has to match, or handlers are written to one entry and
        /// read from another.
        /// </summary>
        public event OpsCloseCashDrawerEventDelegate OpsCloseCashDrawerEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsCloseCashDrawerEvent, new EventMonitorDelegate(OnOpsCloseCashDrawerEvent), value);
                _EventTable[OpsEventType.OpsCloseCashDrawerEvent] = (OpsCloseCashDrawerEventDelegate) Delegate.Combine((OpsCloseCashDrawerEventDelegate) _EventTable[OpsEventType.OpsCloseCashDrawerEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsCloseCashDrawerEvent] = (OpsCloseCashDrawerEventDelegate) Delegate.Remove((OpsCloseCashDrawerEventDelegate) _EventTable[OpsEventType.OpsCloseCashDrawerEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Returns the instruction of the last stored close-drawer handler, with args narrowed to
        /// OpsCloseCashDrawerEventArgs or null.
        /// </summary>
        private EventProcessingInstruction OnOpsCloseCashDrawerEvent(object sender, EventMonitorArgs args)
        {
            OpsCloseCashDrawerEventDelegate handlers = (OpsCloseCashDrawerEventDelegate) _EventTable[OpsEventType.OpsCloseCashDrawerEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsCloseCashDrawerEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Assign-drawer subscriptions sit under their own OpsEventType key, so they never share a
        /// delegate list with the open, close or unassign events.
        /// </summary>
        public event OpsAssignCashDrawerEventDelegate OpsAssignCashDrawerEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsAssignCashDrawerEvent, new EventMonitorDelegate(OnOpsAssignCashDrawerEvent), value);
                _EventTable[OpsEventType.OpsAssignCashDrawerEvent] = (OpsAssignCashDrawerEventDelegate) Delegate.Combine((OpsAssignCashDrawerEventDelegate) _EventTable[OpsEventType.OpsAssignCashDrawerEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsAssignCashDrawerEvent] = (OpsAssignCashDrawerEventDelegate) Delegate.Remove((OpsAssignCashDrawerEventDelegate) _EventTable[OpsEventType.OpsAssignCashDrawerEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Nothing here catches exceptions. A handler that throws stops the handlers after it in
        /// the multicast list, and the exception passes out of this dispatcher to the base class.
        /// </summary>
        private EventProcessingInstruction OnOpsAssignCashDrawerEvent(object sender, EventMonitorArgs args)
        {
            OpsAssignCashDrawerEventDelegate handlers = (OpsAssignCashDrawerEventDelegate) _EventTable[OpsEventType.OpsAssignCashDrawerEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsAssignCashDrawerEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Mirrors the assign event under a separate key. A handler subscribed to only one of the
        /// two is reached only by that event's dispatcher.
        /// </summary>
        public event OpsUnassignCashDrawerEventDelegate OpsUnassignCashDrawerEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsUnassignCashDrawerEvent, new EventMonitorDelegate(OnOpsUnassignCashDrawerEvent), value);
                _EventTable[OpsEventType.OpsUnassignCashDrawerEvent] = (OpsUnassignCashDrawerEventDelegate) Delegate.Combine((OpsUnassignCashDrawerEventDelegate) _EventTable[OpsEventType.OpsUnassignCashDrawerEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsUnassignCashDrawerEvent] = (OpsUnassignCashDrawerEventDelegate) Delegate.Remove((OpsUnassignCashDrawerEventDelegate) _EventTable[OpsEventType.OpsUnassignCashDrawerEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Handlers receive OpsUnassignCashDrawerEventArgs, or null when the base class passes args
        /// of another type.
        /// </summary>
        private EventProcessingInstruction OnOpsUnassignCashDrawerEvent(object sender, EventMonitorArgs args)
        {
            OpsUnassignCashDrawerEventDelegate handlers = (OpsUnassignCashDrawerEventDelegate) _EventTable[OpsEventType.OpsUnassignCashDrawerEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsUnassignCashDrawerEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Sim start handlers are stored apart from the exit handlers below, which use the
        /// OpsStopSimEvent key. Subscribing to one does not deliver the other.
        /// </summary>
        public event OpsStartSimEventDelegate OpsStartSimEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsStartSimEvent, new EventMonitorDelegate(OnOpsStartSimEvent), value);
                _EventTable[OpsEventType.OpsStartSimEvent] = (OpsStartSimEventDelegate) Delegate.Combine((OpsStartSimEventDelegate) _EventTable[OpsEventType.OpsStartSimEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsStartSimEvent] = (OpsStartSimEventDelegate) Delegate.Remove((OpsStartSimEventDelegate) _EventTable[OpsEventType.OpsStartSimEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Reads the sim-start entry fresh on each call and returns the last handler's instruction,
        /// or Continue when the entry is null.
        /// </summary>
        private EventProcessingInstruction OnOpsStartSimEvent(object sender, EventMonitorArgs args)
        {
            OpsStartSimEventDelegate handlers = (OpsStartSimEventDelegate) _EventTable[OpsEventType.OpsStartSimEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsStartSimEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Workstation-up handlers are kept under their own key, separate from the workstation-down
        /// event further below.
        /// </summary>
        public event OpsWorkstationUpEventDelegate OpsWorkstationUpEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsWorkstationUpEvent, new EventMonitorDelegate(OnOpsWorkstationUpEvent), value);
                _EventTable[OpsEventType.OpsWorkstationUpEvent] = (OpsWorkstationUpEventDelegate) Delegate.Combine((OpsWorkstationUpEventDelegate) _EventTable[OpsEventType.OpsWorkstationUpEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsWorkstationUpEvent] = (OpsWorkstationUpEventDelegate) Delegate.Remove((OpsWorkstationUpEventDelegate) _EventTable[OpsEventType.OpsWorkstationUpEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Narrows args to OpsWorkstationUpEventArgs; any other args type reaches the handlers as
        /// null.
        /// </summary>
        private EventProcessingInstruction OnOpsWorkstationUpEvent(object sender, EventMonitorArgs args)
        {
            OpsWorkstationUpEventDelegate handlers = (OpsWorkstationUpEventDelegate) _EventTable[OpsEventType.OpsWorkstationUpEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsWorkstationUpEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// The public event is named ExitSim, but add, remove and the dispatcher all use the
        /// OpsEventType.OpsStopSimEvent key. Any code reading this entry from _EventTable has to
        /// use OpsStopSimEvent.
        /// </summary>
        public event OpsExitSimEventDelegate OpsExitSimEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsStopSimEvent, new EventMonitorDelegate(OnOpsExitSimEvent), value);
                _EventTable[OpsEventType.OpsStopSimEvent] = (OpsExitSimEventDelegate) Delegate.Combine((OpsExitSimEventDelegate) _EventTable[OpsEventType.OpsStopSimEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsStopSimEvent] = (OpsExitSimEventDelegate) Delegate.Remove((OpsExitSimEventDelegate) _EventTable[OpsEventType.OpsStopSimEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsExitSimEvent(object sender, EventMonitorArgs args)
        {
            OpsExitSimEventDelegate handlers = (OpsExitSimEventDelegate) _EventTable[OpsEventType.OpsStopSimEvent];
            if (handlers != null)
            {
                // Handlers receive the args as OpsStopSimEventArgs, matching the table key rather
                // than the event's name.
                return handlers(sender, args as OpsStopSimEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Pairs with the workstation-up event but keeps a separate delegate list, so removing a
        /// handler here leaves any up-event subscription in place.
        /// </summary>
        public event OpsWorkstationDownEventDelegate OpsWorkstationDownEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsWorkstationDownEvent, new EventMonitorDelegate(OnOpsWorkstationDownEvent), value);
                _EventTable[OpsEventType.OpsWorkstationDownEvent] = (OpsWorkstationDownEventDelegate) Delegate.Combine((OpsWorkstationDownEventDelegate) _EventTable[OpsEventType.OpsWorkstationDownEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsWorkstationDownEvent] = (OpsWorkstationDownEventDelegate) Delegate.Remove((OpsWorkstationDownEventDelegate) _EventTable[OpsEventType.OpsWorkstationDownEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Returns Continue when no workstation-down handlers remain, otherwise the last handler's
        /// instruction.
        /// </summary>
        private EventProcessingInstruction OnOpsWorkstationDownEvent(object sender, EventMonitorArgs args)
        {
            OpsWorkstationDownEventDelegate handlers = (OpsWorkstationDownEventDelegate) _EventTable[OpsEventType.OpsWorkstationDownEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsWorkstationDownEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Discount-override handlers can answer with an EventProcessingInstruction, which the
        /// dispatcher passes back to the base class.
        /// </summary>
        public event OpsDiscountOverrideEventDelegate OpsDiscountOverrideEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsDiscountOverrideEvent, new EventMonitorDelegate(OnOpsDiscountOverrideEvent), value);
                _EventTable[OpsEventType.OpsDiscountOverrideEvent] = (OpsDiscountOverrideEventDelegate) Delegate.Combine((OpsDiscountOverrideEventDelegate) _EventTable[OpsEventType.OpsDiscountOverrideEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsDiscountOverrideEvent] = (OpsDiscountOverrideEventDelegate) Delegate.Remove((OpsDiscountOverrideEventDelegate) _EventTable[OpsEventType.OpsDiscountOverrideEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Because only the last handler's result comes back, two subscribers returning different
        /// instructions for one override resolve to whichever was added last.
        /// </summary>
        private EventProcessingInstruction OnOpsDiscountOverrideEvent(object sender, EventMonitorArgs args)
        {
            OpsDiscountOverrideEventDelegate handlers = (OpsDiscountOverrideEventDelegate) _EventTable[OpsEventType.OpsDiscountOverrideEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsDiscountOverrideEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Change-due subscriptions use the OpsChangeDueEvent key. Registration and table update
        /// happen in the same order as for the other events.
        /// </summary>
        public event OpsChangeDueEventDelegate OpsChangeDueEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsChangeDueEvent, new EventMonitorDelegate(OnOpsChangeDueEvent), value);
                _EventTable[OpsEventType.OpsChangeDueEvent] = (OpsChangeDueEventDelegate) Delegate.Combine((OpsChangeDueEventDelegate) _EventTable[OpsEventType.OpsChangeDueEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsChangeDueEvent] = (OpsChangeDueEventDelegate) Delegate.Remove((OpsChangeDueEventDelegate) _EventTable[OpsEventType.OpsChangeDueEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Handlers get OpsChangeDueEventArgs, or null if the base class supplies a different args
        /// type.
        /// </summary>
        private EventProcessingInstruction OnOpsChangeDueEvent(object sender, EventMonitorArgs args)
        {
            OpsChangeDueEventDelegate handlers = (OpsChangeDueEventDelegate) _EventTable[OpsEventType.OpsChangeDueEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsChangeDueEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Tax-due follows the shared pattern under OpsEventType.OpsTaxDueEvent.
        /// </summary>
        public event OpsTaxDueEventDelegate OpsTaxDueEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTaxDueEvent, new EventMonitorDelegate(OnOpsTaxDueEvent), value);
                _EventTable[OpsEventType.OpsTaxDueEvent] = (OpsTaxDueEventDelegate) Delegate.Combine((OpsTaxDueEventDelegate) _EventTable[OpsEventType.OpsTaxDueEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsTaxDueEvent] = (OpsTaxDueEventDelegate) Delegate.Remove((OpsTaxDueEventDelegate) _EventTable[OpsEventType.OpsTaxDueEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Looks the tax-due handlers up on each call; with none stored, the base class receives
        /// Continue.
        /// </summary>
        private EventProcessingInstruction OnOpsTaxDueEvent(object sender, EventMonitorArgs args)
        {
            OpsTaxDueEventDelegate handlers = (OpsTaxDueEventDelegate) _EventTable[OpsEventType.OpsTaxDueEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsTaxDueEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Total-due handlers are stored under their own key, separate from the tax-due and
        /// change-due lists.
        /// </summary>
        public event OpsTotalDueEventDelegate OpsTotalDueEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTotalDueEvent, new EventMonitorDelegate(OnOpsTotalDueEvent), value);
                _EventTable[OpsEventType.OpsTotalDueEvent] = (OpsTotalDueEventDelegate) Delegate.Combine((OpsTotalDueEventDelegate) _EventTable[OpsEventType.OpsTotalDueEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsTotalDueEvent] = (OpsTotalDueEventDelegate) Delegate.Remove((OpsTotalDueEventDelegate) _EventTable[OpsEventType.OpsTotalDueEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Returns the last total-due handler's instruction, with args narrowed to
        /// OpsTotalDueEventArgs.
        /// </summary>
        private EventProcessingInstruction OnOpsTotalDueEvent(object sender, EventMonitorArgs args)
        {
            OpsTotalDueEventDelegate handlers = (OpsTotalDueEventDelegate) _EventTable[OpsEventType.OpsTotalDueEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsTotalDueEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Ready handlers follow the same subscribe-then-store and remove-then-unsubscribe order as
        /// every other event here.
        /// </summary>
        public event OpsReadyEventDelegate OpsReadyEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsReadyEvent, new EventMonitorDelegate(OnOpsReadyEvent), value);
                _EventTable[OpsEventType.OpsReadyEvent] = (OpsReadyEventDelegate) Delegate.Combine((OpsReadyEventDelegate) _EventTable[OpsEventType.OpsReadyEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsReadyEvent] = (OpsReadyEventDelegate) Delegate.Remove((OpsReadyEventDelegate) _EventTable[OpsEventType.OpsReadyEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Delivers OpsReadyEventArgs, or null for any other args type, and returns Continue when
        /// the entry is empty.
        /// </summary>
        private EventProcessingInstruction OnOpsReadyEvent(object sender, EventMonitorArgs args)
        {
            OpsReadyEventDelegate handlers = (OpsReadyEventDelegate) _EventTable[OpsEventType.OpsReadyEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsReadyEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Automatic-discount subscriptions are kept apart from the discount-override list, so each
        /// discount path reaches only its own handlers.
        /// </summary>
        public event OpsAutomaticDiscountEventDelegate OpsAutomaticDiscountEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsAutomaticDiscountEvent, new EventMonitorDelegate(OnOpsAutomaticDiscountEvent), value);
                _EventTable[OpsEventType.OpsAutomaticDiscountEvent] = (OpsAutomaticDiscountEventDelegate) Delegate.Combine((OpsAutomaticDiscountEventDelegate) _EventTable[OpsEventType.OpsAutomaticDiscountEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsAutomaticDiscountEvent] = (OpsAutomaticDiscountEventDelegate) Delegate.Remove((OpsAutomaticDiscountEventDelegate) _EventTable[OpsEventType.OpsAutomaticDiscountEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// As with the other dispatchers, a throwing handler skips the handlers after it and
        /// surfaces the exception to the base class.
        /// </summary>
        private EventProcessingInstruction OnOpsAutomaticDiscountEvent(object sender, EventMonitorArgs args)
        {
            OpsAutomaticDiscountEventDelegate handlers = (OpsAutomaticDiscountEventDelegate) _EventTable[OpsEventType.OpsAutomaticDiscountEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsAutomaticDiscountEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Report-generated handlers use the OpsReportGeneratedEvent key, separate from the preview
        /// event that follows.
        /// </summary>
        public event OpsReportGeneratedEventDelegate OpsReportGeneratedEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsReportGeneratedEvent, new EventMonitorDelegate(OnOpsReportGeneratedEvent), value);
                _EventTable[OpsEventType.OpsReportGeneratedEvent] = (OpsReportGeneratedEventDelegate) Delegate.Combine((OpsReportGeneratedEventDelegate) _EventTable[OpsEventType.OpsReportGeneratedEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsReportGeneratedEvent] = (OpsReportGeneratedEventDelegate) Delegate.Remove((OpsReportGeneratedEventDelegate) _EventTable[OpsEventType.OpsReportGeneratedEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Narrows args to OpsReportGeneratedEventArgs and returns the last handler's instruction,
        /// or Continue when none are stored.
        /// </summary>
        private EventProcessingInstruction OnOpsReportGeneratedEvent(object sender, EventMonitorArgs args)
        {
            OpsReportGeneratedEventDelegate handlers = (OpsReportGeneratedEventDelegate) _EventTable[OpsEventType.OpsReportGeneratedEvent];
            if (handlers != null)
            {
                return handlers(sender, args as OpsReportGeneratedEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// Preview handlers are kept under their own OpsReportGeneratedPreviewEvent key, separate
        /// from OpsReportGeneratedEvent, although both dispatchers hand their handlers the same
        /// args type.
        /// </summary>
        public event OpsReportGeneratedPreviewEventDelegate OpsReportGeneratedPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsReportGeneratedPreviewEvent, new EventMonitorDelegate(OnOpsReportGeneratedPreviewEvent), value);
                _EventTable[OpsEventType.OpsReportGeneratedPreviewEvent] = (OpsReportGeneratedPreviewEventDelegate) Delegate.Combine((OpsReportGeneratedPreviewEventDelegate) _EventTable[OpsEventType.OpsReportGeneratedPreviewEvent], value);
            }
            remove
            {
                _EventTable[OpsEventType.OpsReportGeneratedPreviewEvent] = (OpsReportGeneratedPreviewEventDelegate) Delegate.Remove((OpsReportGeneratedPreviewEventDelegate) _EventTable[OpsEventType.OpsReportGeneratedPreviewEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsReportGeneratedPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsReportGeneratedPreviewEventDelegate handlers = (OpsReportGeneratedPreviewEventDelegate) _EventTable[OpsEventType.OpsReportGeneratedPreviewEvent];
            if (handlers != null)
            {
                // Args are narrowed to OpsReportGeneratedEventArgs, the same type the
                // report-generated dispatcher uses. If the base class passes any other args type
                // here, the handlers receive null.
                return handlers(sender, args as OpsReportGeneratedEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }
    }
}
