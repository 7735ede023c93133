/*
 * Exposes one public event per OpsEventType in this group, covering service cancel, extensibility,
 * total, pickup/loan, tender and media events. Subscribers are kept as combined delegates in
 * _EventTable, keyed by the event type. Each add accessor first passes the event type, a private
 * On dispatcher and the new handler to SubscribeToEvent, then folds the handler into the table
 * entry. Each remove accessor takes the handler out of the table and then calls
 * UnsubscribeFromEvent. When a dispatcher runs, it reads the current combined delegate from the
 * table, narrows the incoming EventMonitorArgs to the event's own args type, and returns the
 * subscribers' EventProcessingInstruction, or ContinueProcessing when nothing is stored.
 */
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.Extensibility
{
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {      
        #region Interface

        #region Ops/Service Events
        /// <summary>
        /// Custom accessors keep every subscriber in _EventTable instead of in a compiler-generated
        /// field, so the accessors and the dispatcher share one store per event type; every event
        /// below repeats this pattern with its own key, delegate type and args type.
        /// </summary>
        public event OpsSvcCancelledVoidEventDelegate OpsSvcCancelledVoidEvent
        {
            add
            {
                // The callback handed over here is OnOpsSvcCancelledVoidEvent, not the subscriber.
                // That dispatcher only invokes what is stored in the table, so the next line is
                // what makes value reachable from it.
                SubscribeToEvent(OpsEventType.OpsSvcCancelledVoidEvent, OnOpsSvcCancelledVoidEvent, value);
                // The cast lets + combine delegates. When the stored entry is null, null + value
                // is just value, so the first subscriber becomes the whole entry. For example,
                // after adding A and then B the entry is A+B, and A runs before B.
                _EventTable[OpsEventType.OpsSvcCancelledVoidEvent] = (OpsSvcCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsSvcCancelledVoidEvent] + value;
            }
            remove
            {
                // Subtraction removes the last occurrence of value from the invocation list. A
                // handler that was never added leaves the entry unchanged, and removing the only
                // handler stores null. For example, A+B minus A gives B, and then minus B gives
                // null.
                _EventTable[OpsEventType.OpsSvcCancelledVoidEvent] = (OpsSvcCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsSvcCancelledVoidEvent] - value;
                // Unregistration runs only after the table entry has been reduced, and it receives
                // just the handler, not the event type.
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// The args are downcast with as, so if they are not an OpsSvcEventArgs the subscribers
        /// receive null rather than the call throwing.
        /// </summary>
        private EventProcessingInstruction OnOpsSvcCancelledVoidEvent(object sender, EventMonitorArgs args)
        {
            // The entry is read at dispatch time, so handlers added or removed after the first
            // subscription are reflected in this call.
            OpsSvcCancelledVoidEventDelegate eventMethod = (OpsSvcCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsSvcCancelledVoidEvent];
            if (eventMethod != null)
            {
                // With several subscribers, each one runs in order, but only the last one's
                // instruction comes back from a multicast call; the earlier results are discarded.
                return eventMethod(sender, args as OpsSvcEventArgs);
            }
            // This is the result every dispatcher in this file gives when its table entry is null,
            // for example after every subscriber has been removed.
            return EventProcessingInstruction.ContinueProcessing;
        }
        /// <summary>
        /// The subscribers are stored under OpsEventType.OpsSvcCancelledEvent, apart from the
        /// cancelled-void entry, so each of the two dispatchers calls only its own handlers.
        /// </summary>
        public event OpsSvcCancelledEventDelegate OpsSvcCancelledEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSvcCancelledEvent, OnOpsSvcCancelledEvent, value);
                _EventTable[OpsEventType.OpsSvcCancelledEvent] = (OpsSvcCancelledEventDelegate)_EventTable[OpsEventType.OpsSvcCancelledEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsSvcCancelledEvent] = (OpsSvcCancelledEventDelegate)_EventTable[OpsEventType.OpsSvcCancelledEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Both service cancel dispatchers narrow to OpsSvcEventArgs, but they read different table
        /// entries.
        /// </summary>
        private EventProcessingInstruction OnOpsSvcCancelledEvent(object sender, EventMonitorArgs args)
        {
            OpsSvcCancelledEventDelegate eventMethod = (OpsSvcCancelledEventDelegate)_EventTable[OpsEventType.OpsSvcCancelledEvent];
            if (eventMethod != null)
            {
                // As with every dispatcher here, a mismatched args object reaches the handlers as
                // null.
                return eventMethod(sender, args as OpsSvcEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }
        #endregion Ops/Service Events

        #region Extensibility Events
        /// <summary>
        /// Each event in the extensibility group narrows its args to OpsExtensibilityEventArgs;
        /// only the table key and the delegate type differ between them.
        /// </summary>
        public event OpsExtensibilityEventDelegate OpsExtensibilityEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExtensibilityEvent, OnOpsExtensibilityEvent, value);
                // Because the delegate type in the cast must match what is stored under this key,
                // storing another delegate type under OpsExtensibilityEvent would make this cast
                // throw InvalidCastException.
                _EventTable[OpsEventType.OpsExtensibilityEvent] = (OpsExtensibilityEventDelegate)_EventTable[OpsEventType.OpsExtensibilityEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExtensibilityEvent] = (OpsExtensibilityEventDelegate)_EventTable[OpsEventType.OpsExtensibilityEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Dispatches the entry for OpsEventType.OpsExtensibilityEvent, returning the last
        /// subscriber's instruction or ContinueProcessing.
        /// </summary>
        private EventProcessingInstruction OnOpsExtensibilityEvent(object sender, EventMonitorArgs args)
        {
            OpsExtensibilityEventDelegate eventMethod = (OpsExtensibilityEventDelegate)_EventTable[OpsEventType.OpsExtensibilityEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsExtensibilityEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// Separate from OpsExtensibilityEvent: the preview and non-preview handlers live under
        /// different keys and are reached through different dispatchers.
        /// </summary>
        public event OpsExtensibilityPreviewEventDelegate OpsExtensibilityPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExtensibilityPreviewEvent, OnOpsExtensibilityPreviewEvent, value);
                _EventTable[OpsEventType.OpsExtensibilityPreviewEvent] = (OpsExtensibilityPreviewEventDelegate)_EventTable[OpsEventType.OpsExtensibilityPreviewEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExtensibilityPreviewEvent] = (OpsExtensibilityPreviewEventDelegate)_EventTable[OpsEventType.OpsExtensibilityPreviewEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Reads the preview entry, not the OpsExtensibilityEvent one, even though both pass the
        /// same args type.
        /// </summary>
        private EventProcessingInstruction OnOpsExtensibilityPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsExtensibilityPreviewEventDelegate eventMethod = (OpsExtensibilityPreviewEventDelegate)_EventTable[OpsEventType.OpsExtensibilityPreviewEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsExtensibilityEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// Kept under its own key, so a handler added here is not invoked by
        /// OpsExtensibilityPreviewEvent or OpsExtensibilityVoidEvent.
        /// </summary>
        public event OpsExtensibilityVoidPreviewEventDelegate OpsExtensibilityVoidPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExtensibilityVoidPreviewEvent, OnOpsExtensibilityVoidPreviewEvent, value);
                _EventTable[OpsEventType.OpsExtensibilityVoidPreviewEvent] = (OpsExtensibilityVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsExtensibilityVoidPreviewEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExtensibilityVoidPreviewEvent] = (OpsExtensibilityVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsExtensibilityVoidPreviewEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Same dispatch rule as the other extensibility dispatchers: read the table, narrow to
        /// OpsExtensibilityEventArgs, and return the combined result.
        /// </summary>
        private EventProcessingInstruction OnOpsExtensibilityVoidPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsExtensibilityVoidPreviewEventDelegate eventMethod = (OpsExtensibilityVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsExtensibilityVoidPreviewEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsExtensibilityEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// Uses the extensibility args type, while the similarly named OpsSvcCancelledVoidEvent
        /// above uses OpsSvcEventArgs; the two are separate entries.
        /// </summary>
        public event OpsExtensibilityCancelledVoidEventDelegate OpsExtensibilityCancelledVoidEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExtensibilityCancelledVoidEvent, OnOpsExtensibilityCancelledVoidEvent, value);
                _EventTable[OpsEventType.OpsExtensibilityCancelledVoidEvent] = (OpsExtensibilityCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsExtensibilityCancelledVoidEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExtensibilityCancelledVoidEvent] = (OpsExtensibilityCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsExtensibilityCancelledVoidEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// A subscriber that returns a value other than ContinueProcessing only has it returned
        /// here if that subscriber is the last one in the invocation list.
        /// </summary>
        private EventProcessingInstruction OnOpsExtensibilityCancelledVoidEvent(object sender, EventMonitorArgs args)
        {
            OpsExtensibilityCancelledVoidEventDelegate eventMethod = (OpsExtensibilityCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsExtensibilityCancelledVoidEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsExtensibilityEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// The add and remove steps follow the same order as above: register and then combine on
        /// add, remove from the table and then unregister on remove.
        /// </summary>
        public event OpsExtensibilityCancelledEventDelegate OpsExtensibilityCancelledEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExtensibilityCancelledEvent, OnOpsExtensibilityCancelledEvent, value);
                _EventTable[OpsEventType.OpsExtensibilityCancelledEvent] = (OpsExtensibilityCancelledEventDelegate)_EventTable[OpsEventType.OpsExtensibilityCancelledEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExtensibilityCancelledEvent] = (OpsExtensibilityCancelledEventDelegate)_EventTable[OpsEventType.OpsExtensibilityCancelledEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Returns ContinueProcessing whenever no handler is stored under
        /// OpsExtensibilityCancelledEvent.
        /// </summary>
        private EventProcessingInstruction OnOpsExtensibilityCancelledEvent(object sender, EventMonitorArgs args)
        {
            OpsExtensibilityCancelledEventDelegate eventMethod = (OpsExtensibilityCancelledEventDelegate)_EventTable[OpsEventType.OpsExtensibilityCancelledEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsExtensibilityEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// The last extensibility event; its entry is independent of
        /// OpsExtensibilityVoidPreviewEvent and OpsExtensibilityCancelledVoidEvent.
        /// </summary>
        public event OpsExtensibilityVoidEventDelegate OpsExtensibilityVoidEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExtensibilityVoidEvent, OnOpsExtensibilityVoidEvent, value);
                _EventTable[OpsEventType.OpsExtensibilityVoidEvent] = (OpsExtensibilityVoidEventDelegate)_EventTable[OpsEventType.OpsExtensibilityVoidEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExtensibilityVoidEvent] = (OpsExtensibilityVoidEventDelegate)_EventTable[OpsEventType.OpsExtensibilityVoidEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Dispatches the OpsExtensibilityVoidEvent entry with the usual null check.
        /// </summary>
        private EventProcessingInstruction OnOpsExtensibilityVoidEvent(object sender, EventMonitorArgs args)
        {
            OpsExtensibilityVoidEventDelegate eventMethod = (OpsExtensibilityVoidEventDelegate)_EventTable[OpsEventType.OpsExtensibilityVoidEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsExtensibilityEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }
        #endregion Extensibility Events

        #region Total Events
        /// <summary>
        /// From here to the end of the file, every event narrows its args to OpsTmedEventArgs,
        /// whether it is a total, pickup/loan, tender or media event.
        /// </summary>
        public event OpsSvcTotalEventDelegate OpsSvcTotalEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSvcTotalEvent, OnOpsSvcTotalEvent, value);
                _EventTable[OpsEventType.OpsSvcTotalEvent] = (OpsSvcTotalEventDelegate)_EventTable[OpsEventType.OpsSvcTotalEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsSvcTotalEvent] = (OpsSvcTotalEventDelegate)_EventTable[OpsEventType.OpsSvcTotalEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// A handler expecting a different args type would get null here, because the as cast
        /// yields null whenever the args are not OpsTmedEventArgs.
        /// </summary>
        private EventProcessingInstruction OnOpsSvcTotalEvent(object sender, EventMonitorArgs args)
        {
            OpsSvcTotalEventDelegate eventMethod = (OpsSvcTotalEventDelegate)_EventTable[OpsEventType.OpsSvcTotalEvent];
            if (eventMethod != null)
            {
                // Only the instruction of the last combined handler is returned to the caller.
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// The preview entry is separate from OpsSvcTotalEvent, so the two can have different
        /// subscribers.
        /// </summary>
        public event OpsSvcTotalPreviewEventDelegate OpsSvcTotalPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSvcTotalPreviewEvent, OnOpsSvcTotalPreviewEvent, value);
                _EventTable[OpsEventType.OpsSvcTotalPreviewEvent] = (OpsSvcTotalPreviewEventDelegate)_EventTable[OpsEventType.OpsSvcTotalPreviewEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsSvcTotalPreviewEvent] = (OpsSvcTotalPreviewEventDelegate)_EventTable[OpsEventType.OpsSvcTotalPreviewEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Reads the entry keyed by OpsSvcTotalPreviewEvent at call time.
        /// </summary>
        private EventProcessingInstruction OnOpsSvcTotalPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsSvcTotalPreviewEventDelegate eventMethod = (OpsSvcTotalPreviewEventDelegate)_EventTable[OpsEventType.OpsSvcTotalPreviewEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }
        #endregion Total Events

        #region Pickup and Loan Event
        /// <summary>
        /// Follows the same accessor pattern; removing a handler that was never added leaves the
        /// stored entry unchanged.
        /// </summary>
        public event OpsPickupLoanEventDelegate OpsPickupLoanEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsPickupLoanEvent, OnOpsPickupLoanEvent, value);
                _EventTable[OpsEventType.OpsPickupLoanEvent] = (OpsPickupLoanEventDelegate)_EventTable[OpsEventType.OpsPickupLoanEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsPickupLoanEvent] = (OpsPickupLoanEventDelegate)_EventTable[OpsEventType.OpsPickupLoanEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Returns ContinueProcessing when the pickup/loan entry is null.
        /// </summary>
        private EventProcessingInstruction OnOpsPickupLoanEvent(object sender, EventMonitorArgs args)
        {
            OpsPickupLoanEventDelegate eventMethod = (OpsPickupLoanEventDelegate)_EventTable[OpsEventType.OpsPickupLoanEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// A separate key from OpsPickupLoanEvent, so each of the two has its own list of
        /// subscribers.
        /// </summary>
        public event OpsPickupLoanPreviewEventDelegate OpsPickupLoanPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsPickupLoanPreviewEvent, OnOpsPickupLoanPreviewEvent, value);
                _EventTable[OpsEventType.OpsPickupLoanPreviewEvent] = (OpsPickupLoanPreviewEventDelegate)_EventTable[OpsEventType.OpsPickupLoanPreviewEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsPickupLoanPreviewEvent] = (OpsPickupLoanPreviewEventDelegate)_EventTable[OpsEventType.OpsPickupLoanPreviewEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Narrows to OpsTmedEventArgs like the other dispatchers in this part of the file.
        /// </summary>
        private EventProcessingInstruction OnOpsPickupLoanPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsPickupLoanPreviewEventDelegate eventMethod = (OpsPickupLoanPreviewEventDelegate)_EventTable[OpsEventType.OpsPickupLoanPreviewEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }
        #endregion Pickup and Loan Event

        #region Tender Events
        /// <summary>
        /// Tender events store their handlers under OpsEventType.OpsTndrEvent and share the
        /// OpsTmedEventArgs type with the media events.
        /// </summary>
        public event OpsTndrEventDelegate OpsTndrEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTndrEvent, OnOpsTndrEvent, value);
                _EventTable[OpsEventType.OpsTndrEvent] = (OpsTndrEventDelegate)_EventTable[OpsEventType.OpsTndrEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsTndrEvent] = (OpsTndrEventDelegate)_EventTable[OpsEventType.OpsTndrEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Dispatches the stored OpsTndrEvent delegate, returning the last handler's result.
        /// </summary>
        private EventProcessingInstruction OnOpsTndrEvent(object sender, EventMonitorArgs args)
        {
            OpsTndrEventDelegate eventMethod = (OpsTndrEventDelegate)_EventTable[OpsEventType.OpsTndrEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// A separate entry from OpsTndrEvent, keyed by OpsTndrPreviewEvent.
        /// </summary>
        public event OpsTndrPreviewEventDelegate OpsTndrPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTndrPreviewEvent, OnOpsTndrPreviewEvent, value);
                _EventTable[OpsEventType.OpsTndrPreviewEvent] = (OpsTndrPreviewEventDelegate)_EventTable[OpsEventType.OpsTndrPreviewEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsTndrPreviewEvent] = (OpsTndrPreviewEventDelegate)_EventTable[OpsEventType.OpsTndrPreviewEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// When nothing is stored under OpsTndrPreviewEvent, the dispatcher returns
        /// ContinueProcessing.
        /// </summary>
        private EventProcessingInstruction OnOpsTndrPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsTndrPreviewEventDelegate eventMethod = (OpsTndrPreviewEventDelegate)_EventTable[OpsEventType.OpsTndrPreviewEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }
        #endregion Tender Events

        #region Media Events
        /// <summary>
        /// Media event entry. If the same handler is added twice it appears twice in the combined
        /// delegate, so it runs twice, and one remove takes out only the last copy.
        /// </summary>
        public event OpsTmedEventDelegate OpsTmedEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTmedEvent, OnOpsTmedEvent, value);
                _EventTable[OpsEventType.OpsTmedEvent] = (OpsTmedEventDelegate)_EventTable[OpsEventType.OpsTmedEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsTmedEvent] = (OpsTmedEventDelegate)_EventTable[OpsEventType.OpsTmedEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Reads and invokes the OpsTmedEvent entry.
        /// </summary>
        private EventProcessingInstruction OnOpsTmedEvent(object sender, EventMonitorArgs args)
        {
            OpsTmedEventDelegate eventMethod = (OpsTmedEventDelegate)_EventTable[OpsEventType.OpsTmedEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }

        /// <summary>
        /// The final event, kept under OpsTmedPreviewEvent and separate from OpsTmedEvent.
        /// </summary>
        public event OpsTmedPreviewEventDelegate OpsTmedPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTmedPreviewEvent, OnOpsTmedPreviewEvent, value);
                _EventTable[OpsEventType.OpsTmedPreviewEvent] = (OpsTmedPreviewEventDelegate)_EventTable[OpsEventType.OpsTmedPreviewEvent] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsTmedPreviewEvent] = (OpsTmedPreviewEventDelegate)_EventTable[OpsEventType.OpsTmedPreviewEvent] - value;
                this.UnsubscribeFromEvent(value);
            }
        }
        /// <summary>
        /// Same dispatch as OpsTmedEvent, but reading the preview key.
        /// </summary>
        private EventProcessingInstruction OnOpsTmedPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsTmedPreviewEventDelegate eventMethod = (OpsTmedPreviewEventDelegate)_EventTable[OpsEventType.OpsTmedPreviewEvent];
            if (eventMethod != null)
            {
                return eventMethod(sender, args as OpsTmedEventArgs);
            }
            return EventProcessingInstruction.ContinueProcessing;
        }
        #endregion Media Events

        #endregion Interface
    }
}
