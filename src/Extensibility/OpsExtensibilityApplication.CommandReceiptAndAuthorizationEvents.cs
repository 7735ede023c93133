/*
 * Exposes sixteen Ops events to extension code, each with custom add and remove accessors that
 * keep handlers in the shared _EventTable, keyed by OpsEventType. Adding a handler first passes a
 * per-event dispatch method to SubscribeToEvent, then merges the handler into that key's multicast
 * delegate. Removing takes the handler out of the table and then calls UnsubscribeFromEvent. When
 * a dispatch method is called, it reads the current delegate from the table and narrows the
 * general EventMonitorArgs to the event's own args type. It returns the handlers'
 * EventProcessingInstruction, or that type's default value when no handler is stored.
 */
using System;
using Elmetor.PosCore;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        /// <summary>
        /// Handlers of this event get OpsCommandPreviewEventArgs, an args type of its own; every
        /// other preview event in this class shares its main event's args type.
        /// </summary>
        public event OpsCommandPreviewEventDelegate OpsCommandPreviewEvent
        {
            add
            {
                // Runs on every add, before the table is touched, so a handler added twice reaches
                // SubscribeToEvent twice. If this call throws, the table entry below is left as it
                // was.
                this.SubscribeToEvent(OpsEventType.OnOpsCommandPreviewEvent, new EventMonitorDelegate(OnOpsCommandPreviewEvent), value);
                // Delegate.Combine treats a null current entry as empty, so the first add stores
                // the handler itself and later adds append to the invocation list. For example,
                // adding A then B stores a list that runs A, then B.
                this._EventTable[OpsEventType.OnOpsCommandPreviewEvent] =
                    (OpsCommandPreviewEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsCommandPreviewEvent], value);
            }
            remove
            {
                // Delegate.Remove drops the last occurrence of the handler and returns the list
                // unchanged if the handler is absent. It returns null once the last handler is
                // gone, which the dispatch method treats as no subscribers.
                this._EventTable[OpsEventType.OnOpsCommandPreviewEvent] =
                    (OpsCommandPreviewEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsCommandPreviewEvent], value);
                // UnsubscribeFromEvent receives only the handler, not the event type or the
                // dispatch method, and is called after the table entry no longer holds that
                // handler.
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// This dispatch method is handed to SubscribeToEvent on every add. It reads the table on
        /// each call, so it always invokes the handler list as stored at that moment.
        /// </summary>
        private EventProcessingInstruction OnOpsCommandPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Casting a null entry to the delegate type succeeds, so an empty slot simply yields a
            // null eventHandler.
            OpsCommandPreviewEventDelegate eventHandler =
                (OpsCommandPreviewEventDelegate)this._EventTable[OpsEventType.OnOpsCommandPreviewEvent];
            // With several handlers, each runs in the order it was added, and only the last one's
            // return value is passed back. An exception from one handler stops the handlers after
            // it.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsCommandPreviewEventArgs);
            // Reached when no handler is stored, so the caller gets the default instruction rather
            // than a decision from extension code.
            return default(EventProcessingInstruction);
        }

// Event OnOpsCommandEvent
        public event OpsCommandEventDelegate OpsCommandEvent
        {
            // Same add sequence as the preview event above, but under its own OnOpsCommandEvent
            // slot, so handlers of the two command events never see each other's dispatches.
            add
            {
                this.SubscribeToEvent(OpsEventType.OnOpsCommandEvent, new EventMonitorDelegate(OnOpsCommandEvent), value);
                this._EventTable[OpsEventType.OnOpsCommandEvent] =
                    (OpsCommandEventDelegate)Delegate.Combine((Delegate)this._EventTable[OpsEventType.OnOpsCommandEvent],
                        value);
            }
            remove
            {
                // Example: with A, B, A stored, removing A takes out the later A and leaves A, B;
                // the first A still runs on each dispatch.
                this._EventTable[OpsEventType.OnOpsCommandEvent] =
                    (OpsCommandEventDelegate)Delegate.Remove((Delegate)this._EventTable[OpsEventType.OnOpsCommandEvent],
                        value);
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Narrows args to OpsCommandEventArgs. Because `as` does not throw, an args object of any
        /// other type reaches the handlers as null.
        /// </summary>
        private EventProcessingInstruction OnOpsCommandEvent(object sender, EventMonitorArgs args)
        {
            OpsCommandEventDelegate eventHandler =
                (OpsCommandEventDelegate)this._EventTable[OpsEventType.OnOpsCommandEvent];
            // With handlers A then B attached, A runs, then B, and B's instruction is what this
            // method returns.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsCommandEventArgs);
            return default(EventProcessingInstruction);
        }

// Event OnOpsReceiptCountEvent
        public event OpsReceiptCountEventDelegate OpsReceiptCountEvent
        {
            add
            {
                // The slot key, the dispatch method and the event itself all use the ReceiptCount
                // name, while the args passed on are OpsQueryPrintReceiptCountEventArgs.
                this.SubscribeToEvent(OpsEventType.OnOpsReceiptCountEvent, new EventMonitorDelegate(OnOpsReceiptCountEvent), value);
                this._EventTable[OpsEventType.OnOpsReceiptCountEvent] =
                    (OpsReceiptCountEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsReceiptCountEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsReceiptCountEvent] =
                    (OpsReceiptCountEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsReceiptCountEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsReceiptCountEvent(object sender, EventMonitorArgs args)
        {
            OpsReceiptCountEventDelegate eventHandler =
                (OpsReceiptCountEventDelegate)this._EventTable[OpsEventType.OnOpsReceiptCountEvent];
            // A handler for OpsReceiptCountEvent must expect OpsQueryPrintReceiptCountEventArgs,
            // or null if a different args type arrives.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsQueryPrintReceiptCountEventArgs);
            return default(EventProcessingInstruction);
        }


// Event OnOpsCustomReceiptEvent
        public event OpsCustomReceiptEventDelegate OpsCustomReceiptEvent
        {
            add
            {
                this.SubscribeToEvent(OpsEventType.OnOpsCustomReceiptEvent, new EventMonitorDelegate(OnOpsCustomReceiptEvent), value);
                // Combining into the OnOpsCustomReceiptEvent slot; this key must match the one
                // used in remove and dispatch, or handlers would be stored in one slot and read
                // from another.
                this._EventTable[OpsEventType.OnOpsCustomReceiptEvent] =
                    (OpsCustomReceiptEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsCustomReceiptEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsCustomReceiptEvent] =
                    (OpsCustomReceiptEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsCustomReceiptEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsCustomReceiptEvent(object sender, EventMonitorArgs args)
        {
            OpsCustomReceiptEventDelegate eventHandler =
                (OpsCustomReceiptEventDelegate)this._EventTable[OpsEventType.OnOpsCustomReceiptEvent];
            if (eventHandler != null)
                return eventHandler(sender, args as OpsCustomReceiptEventArgs);
            // With no handler attached, the args object is not looked at here and only the default
            // instruction goes back.
            return default(EventProcessingInstruction);
        }


        public event OpsFormatCheckNumberEventDelegate OpsFormatCheckNumberEvent
        {
            add
            {
                // The event is named for check-number formatting, but its dispatch hands over
                // OpsGenerateAlternateCheckNumberEventArgs.
                this.SubscribeToEvent(OpsEventType.OnOpsFormatCheckNumberEvent, new EventMonitorDelegate(OnOpsFormatCheckNumberEvent), value);
                this._EventTable[OpsEventType.OnOpsFormatCheckNumberEvent] =
                    (OpsFormatCheckNumberEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsFormatCheckNumberEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsFormatCheckNumberEvent] =
                    (OpsFormatCheckNumberEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsFormatCheckNumberEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsFormatCheckNumberEvent(object sender, EventMonitorArgs args)
        {
            OpsFormatCheckNumberEventDelegate eventHandler =
                (OpsFormatCheckNumberEventDelegate)this._EventTable[OpsEventType.OnOpsFormatCheckNumberEvent];
            // The args type's name differs from the event's, so handlers must be written against
            // OpsGenerateAlternateCheckNumberEventArgs.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsGenerateAlternateCheckNumberEventArgs);
            return default(EventProcessingInstruction);
        }
        public event OpsVoidReasonEventDelegate OpsVoidReasonEvent
        {
            add
            {
                this.SubscribeToEvent(OpsEventType.OnOpsVoidReasonEvent, new EventMonitorDelegate(OnOpsVoidReasonEvent), value);
                // Stored under OnOpsVoidReasonEvent, a slot used only by this event's accessors
                // and dispatch method.
                this._EventTable[OpsEventType.OnOpsVoidReasonEvent] =
                    (OpsVoidReasonEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsVoidReasonEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsVoidReasonEvent] =
                    (OpsVoidReasonEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsVoidReasonEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsVoidReasonEvent(object sender, EventMonitorArgs args)
        {
            OpsVoidReasonEventDelegate eventHandler =
                (OpsVoidReasonEventDelegate)this._EventTable[OpsEventType.OnOpsVoidReasonEvent];
            // Handlers get OpsVoidReasonEventArgs, or null if the args passed in are of another
            // type.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsVoidReasonEventArgs);
            return default(EventProcessingInstruction);
        }
        /// <summary>
        /// The event member has the same name as the OpsCustomOrderDeviceEventArgs type. Its table
        /// slot and subscription use OnOpsCustomOrderDeviceGenerationEvent, so searching by the
        /// event name alone does not find its key.
        /// </summary>
        public event OpsCustomOrderDeviceEventArgsDelegate OpsCustomOrderDeviceEventArgs
        {
            add
            {
                // The dispatch method here is named like the event, but the key is the
                // ...GenerationEvent value; all four uses of that key in this block must stay
                // identical.
                this.SubscribeToEvent(OpsEventType.OnOpsCustomOrderDeviceGenerationEvent, new EventMonitorDelegate(OnOpsCustomOrderDeviceEventArgs), value);
                this._EventTable[OpsEventType.OnOpsCustomOrderDeviceGenerationEvent] =
                    (OpsCustomOrderDeviceEventArgsDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsCustomOrderDeviceGenerationEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsCustomOrderDeviceGenerationEvent] =
                    (OpsCustomOrderDeviceEventArgsDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsCustomOrderDeviceGenerationEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsCustomOrderDeviceEventArgs(object sender, EventMonitorArgs args)
        {
            OpsCustomOrderDeviceEventArgsDelegate eventHandler =
                (OpsCustomOrderDeviceEventArgsDelegate)this._EventTable[OpsEventType.OnOpsCustomOrderDeviceGenerationEvent];
            // The args type is written with its full namespace because, inside this class, the
            // simple name OpsCustomOrderDeviceEventArgs binds to the event declared above, not to
            // the type.
            if (eventHandler != null)
                return eventHandler(sender, args as Elmetor.PosCore.Extensibility.Ops.OpsCustomOrderDeviceEventArgs);
            return default(EventProcessingInstruction);
        }
        public event OpsVoucherEventDelegate OpsVoucherEvent
        {
            add
            {
                this.SubscribeToEvent(OpsEventType.OnOpsVoucherEvent, new EventMonitorDelegate(OnOpsVoucherEvent), value);
                // The OnOpsVoucherEvent key appears in the add, remove and dispatch lines. A
                // mismatch among them would leave handlers that are never called or never removed.
                this._EventTable[OpsEventType.OnOpsVoucherEvent] =
                    (OpsVoucherEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsVoucherEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsVoucherEvent] =
                    (OpsVoucherEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsVoucherEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsVoucherEvent(object sender, EventMonitorArgs args)
        {
            OpsVoucherEventDelegate eventHandler =
                (OpsVoucherEventDelegate)this._EventTable[OpsEventType.OnOpsVoucherEvent];
            // Handlers get OpsVoucherEventArgs; as elsewhere, the last handler's instruction is
            // the one returned.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsVoucherEventArgs);
            return default(EventProcessingInstruction);
        }
// Event OnOpsAuthorizationEvent
        public event OpsAuthorizationEventDelegate OpsAuthorizationEvent
        {
            add
            {
                // Registers OnOpsAuthorizationEvent; the preview variant below has a separate key
                // and dispatch method, though both use the same args type.
                this.SubscribeToEvent(OpsEventType.OnOpsAuthorizationEvent, new EventMonitorDelegate(OnOpsAuthorizationEvent), value);
                this._EventTable[OpsEventType.OnOpsAuthorizationEvent] =
                    (OpsAuthorizationEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsAuthorizationEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsAuthorizationEvent] =
                    (OpsAuthorizationEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsAuthorizationEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsAuthorizationEvent(object sender, EventMonitorArgs args)
        {
            OpsAuthorizationEventDelegate eventHandler =
                (OpsAuthorizationEventDelegate)this._EventTable[OpsEventType.OnOpsAuthorizationEvent];
            // OpsAuthorizationEventArgs is also the type the authorization preview dispatch passes
            // on, so one handler method can be attached to both events.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsAuthorizationEventArgs);
            return default(EventProcessingInstruction);
        }

// Event OnOpsAuthorizationPreviewEvent
        public event OpsAuthorizationPreviewEventDelegate OpsAuthorizationPreviewEvent
        {
            // A handler added here lands in the OnOpsAuthorizationPreviewEvent slot only and is
            // not called for OpsAuthorizationEvent dispatches.
            add
            {
                this.SubscribeToEvent(OpsEventType.OnOpsAuthorizationPreviewEvent, new EventMonitorDelegate(OnOpsAuthorizationPreviewEvent), value);
                this._EventTable[OpsEventType.OnOpsAuthorizationPreviewEvent] =
                    (OpsAuthorizationPreviewEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsAuthorizationPreviewEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsAuthorizationPreviewEvent] =
                    (OpsAuthorizationPreviewEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsAuthorizationPreviewEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsAuthorizationPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsAuthorizationPreviewEventDelegate eventHandler =
                (OpsAuthorizationPreviewEventDelegate)this._EventTable[OpsEventType.OnOpsAuthorizationPreviewEvent];
            // Narrows to OpsAuthorizationEventArgs, the main event's type; there is no separate
            // preview args type for authorization.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsAuthorizationEventArgs);
            return default(EventProcessingInstruction);
        }

        public event OpsChangeServingPeriodEventDelegate OpsChangeServingPeriodEvent
        {
            add
            {
                // Uses the OnOpsChangeServingPeriodEvent key; its preview counterpart follows with
                // its own key.
                this.SubscribeToEvent(OpsEventType.OnOpsChangeServingPeriodEvent, new EventMonitorDelegate(OnOpsChangeServingPeriodEvent), value);
                this._EventTable[OpsEventType.OnOpsChangeServingPeriodEvent] =
                    (OpsChangeServingPeriodEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsChangeServingPeriodEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsChangeServingPeriodEvent] =
                    (OpsChangeServingPeriodEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsChangeServingPeriodEvent], value);
                // UnsubscribeFromEvent runs even when the handler was never in this slot, since
                // the result of Delegate.Remove is not checked first.
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsChangeServingPeriodEvent(object sender, EventMonitorArgs args)
        {
            OpsChangeServingPeriodEventDelegate eventHandler =
                (OpsChangeServingPeriodEventDelegate)this._EventTable[OpsEventType.OnOpsChangeServingPeriodEvent];
            // Handlers get OpsChangeServingPeriodEventArgs, the same type the preview dispatch
            // below passes on.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsChangeServingPeriodEventArgs);
            return default(EventProcessingInstruction);
        }

        public event OpsChangeServingPeriodPreviewEventDelegate OpsChangeServingPeriodPreviewEvent
        {
            add
            {
                // Separate OnOpsChangeServingPeriodPreviewEvent slot, so subscribing to the
                // preview does not subscribe to the main serving-period event.
                this.SubscribeToEvent(OpsEventType.OnOpsChangeServingPeriodPreviewEvent, new EventMonitorDelegate(OnOpsChangeServingPeriodPreviewEvent), value);
                this._EventTable[OpsEventType.OnOpsChangeServingPeriodPreviewEvent] =
                    (OpsChangeServingPeriodPreviewEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsChangeServingPeriodPreviewEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsChangeServingPeriodPreviewEvent] =
                    (OpsChangeServingPeriodPreviewEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsChangeServingPeriodPreviewEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsChangeServingPeriodPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsChangeServingPeriodPreviewEventDelegate eventHandler =
                (OpsChangeServingPeriodPreviewEventDelegate)this._EventTable[OpsEventType.OnOpsChangeServingPeriodPreviewEvent];
            // Narrows to OpsChangeServingPeriodEventArgs, the main event's args type, matching the
            // pattern of the other shared preview events.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsChangeServingPeriodEventArgs);
            return default(EventProcessingInstruction);
        }

// Event OnOpsNoSaleEvent
        public event OpsNoSaleEventDelegate OpsNoSaleEvent
        {
            add
            {
                // Adding a null handler leaves this slot unchanged, since Delegate.Combine ignores
                // a null second operand, but SubscribeToEvent still receives that null.
                this.SubscribeToEvent(OpsEventType.OnOpsNoSaleEvent, new EventMonitorDelegate(OnOpsNoSaleEvent), value);
                this._EventTable[OpsEventType.OnOpsNoSaleEvent] =
                    (OpsNoSaleEventDelegate)Delegate.Combine((Delegate)this._EventTable[OpsEventType.OnOpsNoSaleEvent],
                        value);
            }
            remove
            {
                // Removing a null handler returns the current list unchanged; UnsubscribeFromEvent
                // is still called with null.
                this._EventTable[OpsEventType.OnOpsNoSaleEvent] =
                    (OpsNoSaleEventDelegate)Delegate.Remove((Delegate)this._EventTable[OpsEventType.OnOpsNoSaleEvent],
                        value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsNoSaleEvent(object sender, EventMonitorArgs args)
        {
            OpsNoSaleEventDelegate eventHandler =
                (OpsNoSaleEventDelegate)this._EventTable[OpsEventType.OnOpsNoSaleEvent];
            // Handlers get OpsNoSaleEventArgs, shared with the no-sale preview dispatch below.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsNoSaleEventArgs);
            return default(EventProcessingInstruction);
        }

// Event OnOpsNoSalePreviewEvent
        public event OpsNoSalePreviewEventDelegate OpsNoSalePreviewEvent
        {
            add
            {
                // The OnOpsNoSalePreviewEvent key keeps these handlers apart from the main no-sale
                // event's list.
                this.SubscribeToEvent(OpsEventType.OnOpsNoSalePreviewEvent, new EventMonitorDelegate(OnOpsNoSalePreviewEvent), value);
                this._EventTable[OpsEventType.OnOpsNoSalePreviewEvent] =
                    (OpsNoSalePreviewEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsNoSalePreviewEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsNoSalePreviewEvent] =
                    (OpsNoSalePreviewEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsNoSalePreviewEvent], value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsNoSalePreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsNoSalePreviewEventDelegate eventHandler =
                (OpsNoSalePreviewEventDelegate)this._EventTable[OpsEventType.OnOpsNoSalePreviewEvent];
            // Narrows to OpsNoSaleEventArgs rather than a preview-specific type.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsNoSaleEventArgs);
            return default(EventProcessingInstruction);
        }

        // Event OnOpsOrderTypeChangedEvent
        public event OpsOrderTypeChangedEventDelegate OpsOrderTypeChangedEvent
        {
            add
            {
                // Registers under OnOpsOrderTypeChangedEvent, paired with a preview event that
                // follows and uses the same args type.
                this.SubscribeToEvent(OpsEventType.OnOpsOrderTypeChangedEvent, new EventMonitorDelegate(OnOpsOrderTypeChangedEvent), value);
                this._EventTable[OpsEventType.OnOpsOrderTypeChangedEvent] =
                    (OpsOrderTypeChangedEventDelegate)Delegate.Combine((Delegate)this._EventTable[OpsEventType.OnOpsOrderTypeChangedEvent],
                        value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsOrderTypeChangedEvent] =
                    (OpsOrderTypeChangedEventDelegate)Delegate.Remove((Delegate)this._EventTable[OpsEventType.OnOpsOrderTypeChangedEvent],
                        value);
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsOrderTypeChangedEvent(object sender, EventMonitorArgs args)
        {
            OpsOrderTypeChangedEventDelegate eventHandler =
                (OpsOrderTypeChangedEventDelegate)this._EventTable[OpsEventType.OnOpsOrderTypeChangedEvent];
            // Handlers get OpsOrderTypeChangedEventArgs, or null if the incoming args are of
            // another type.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsOrderTypeChangedEventArgs);
            return default(EventProcessingInstruction);
        }

        // Event OnOpsOrderTypeChangedPreviewEvent
        public event OpsOrderTypeChangedPreviewEventDelegate OpsOrderTypeChangedPreviewEvent
        {
            add
            {
                // The last event in this class; it follows the same order of subscribing first,
                // then writing the table.
                this.SubscribeToEvent(OpsEventType.OnOpsOrderTypeChangedPreviewEvent, new EventMonitorDelegate(OnOpsOrderTypeChangedPreviewEvent), value);
                this._EventTable[OpsEventType.OnOpsOrderTypeChangedPreviewEvent] =
                    (OpsOrderTypeChangedPreviewEventDelegate)Delegate.Combine(
                        (Delegate)this._EventTable[OpsEventType.OnOpsOrderTypeChangedPreviewEvent], value);
            }
            remove
            {
                this._EventTable[OpsEventType.OnOpsOrderTypeChangedPreviewEvent] =
                    (OpsOrderTypeChangedPreviewEventDelegate)Delegate.Remove(
                        (Delegate)this._EventTable[OpsEventType.OnOpsOrderTypeChangedPreviewEvent], value);
                // As in every remove accessor here, the table is updated before
                // UnsubscribeFromEvent, so a dispatch after this point no longer sees the handler.
                this.UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsOrderTypeChangedPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsOrderTypeChangedPreviewEventDelegate eventHandler =
                (OpsOrderTypeChangedPreviewEventDelegate)this._EventTable[OpsEventType.OnOpsOrderTypeChangedPreviewEvent];
            // Narrows to OpsOrderTypeChangedEventArgs, the main event's type, so one handler
            // method can serve both the preview and the main order-type event.
            if (eventHandler != null)
                return eventHandler(sender, args as OpsOrderTypeChangedEventArgs);
            return default(EventProcessingInstruction);
        }
    }
}
