/*
 * Exposes check, order, printer-data, transaction-cancel and page-loaded notifications from OPS as
 * ordinary C# events whose accessors keep two records in step: a registration with the base class
 * through SubscribeToEvent and UnsubscribeFromEvent, and one combined multicast delegate per
 * OpsEventType in the shared _EventTable. Each add hands the base class a fresh
 * EventMonitorDelegate wrapping a private On... method. When that wrapper is invoked, the method
 * reads the table entry for its event type, casts the generic EventMonitorArgs to the
 * event-specific argument class and calls the stored subscribers. If the entry is empty, it
 * answers EventProcessingInstruction.Continue. Most operations come in pairs, a plain event and a
 * preview event, each with its own key and wrapper.
 */
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{
	/// <summary>
	/// Defines a management extensibility application that provides event monitoring functionality to ELMETOR OPS
	/// </summary>
	public abstract partial class OpsExtensibilityApplication
        : ExtensibilityAssemblyBase
	{

        // OpsReopenClosedCheck

        public event OpsReopenClosedCheckEventDelegate OpsReopenClosedCheckEvent
        {
            // Each add runs two steps in a fixed order: register with the base class, then fold
            // the handler into the table. The wrapper reads the table only when invoked, so a
            // handler added here is also seen by every wrapper registered earlier for this event
            // type, not just by the one created now.
            add
            {
                // A new EventMonitorDelegate is built on every add, so subscribing twice registers
                // two distinct wrappers with the base class, each tied to the same event type and
                // carrying the subscriber value alongside it.
                SubscribeToEvent(OpsEventType.OpsReopenClosedCheckEvent, new EventMonitorDelegate(OnOpsReopenClosedCheckEvent), value);
                // Delegate + on the typed entry combines invocation lists, and when the entry is
                // still null the result is just value. Example: adding A then B stores A+B, and
                // adding A again stores A+B+A, so A runs twice per dispatch.
                _EventTable[OpsEventType.OpsReopenClosedCheckEvent] = (OpsReopenClosedCheckEventDelegate)_EventTable[OpsEventType.OpsReopenClosedCheckEvent] + value;
            }

            // Remove runs the steps in the reverse order of add: first the table is updated, then
            // the base class is asked to drop the registration for value.
            remove
            {
                // Delegate - removes the last occurrence of value and yields null once the list is
                // empty; removing a handler that was never added leaves the entry unchanged.
                // Example: A+B+A minus A gives A+B.
                _EventTable[OpsEventType.OpsReopenClosedCheckEvent] = (OpsReopenClosedCheckEventDelegate)_EventTable[OpsEventType.OpsReopenClosedCheckEvent] - value;
                // Only value is passed, not the event type, so finding which registration to undo
                // is left to UnsubscribeFromEvent.
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// This is the target of the wrapper built in add; whatever instruction it returns goes
        /// back to the code that invoked the wrapper.
        /// </summary>
        EventProcessingInstruction OnOpsReopenClosedCheckEvent(object sender, EventMonitorArgs args)
        {
            // The table is read on every call rather than captured at subscription time, so
            // handlers added or removed since registration take effect at once.
            OpsReopenClosedCheckEventDelegate opsReopenClosedCheckEvent = (OpsReopenClosedCheckEventDelegate)_EventTable[OpsEventType.OpsReopenClosedCheckEvent];
            // A null entry means no subscriber is currently stored for this key; without the
            // check, invoking a null delegate would throw NullReferenceException.
            if (opsReopenClosedCheckEvent != null)
            {
                // With several subscribers, all run in order of addition, but only the last one's
                // instruction is returned. Example: with A+B stored, A's result is discarded and
                // B's is returned. The as cast yields null instead of throwing when args is of
                // another type, so subscribers then receive a null argument.
                return opsReopenClosedCheckEvent(sender, args as OpsReopenClosedCheckEventArgs);
            }
            // Fallback when the table holds no subscribers for this key.
            return EventProcessingInstruction.Continue;
        }

        /// <summary>
        /// The preview variant is kept under its own OpsEventType key, so preview and plain
        /// subscribers never share an invocation list.
        /// </summary>
        public event OpsReopenClosedCheckEventPreviewDelegate OpsReopenClosedCheckEventPreview
        {
            add
            {
                // The wrapper here must bind OnOpsReopenClosedCheckEventPreview and not the plain
                // handler; otherwise preview calls would read the plain event's table entry.
                SubscribeToEvent(OpsEventType.OpsReopenClosedCheckEventPreview, new EventMonitorDelegate(OnOpsReopenClosedCheckEventPreview), value);
                _EventTable[OpsEventType.OpsReopenClosedCheckEventPreview] = (OpsReopenClosedCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsReopenClosedCheckEventPreview] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsReopenClosedCheckEventPreview] = (OpsReopenClosedCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsReopenClosedCheckEventPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsReopenClosedCheckEventPreview(object sender, EventMonitorArgs args)
        {
            OpsReopenClosedCheckEventPreviewDelegate opsReopenClosedCheckEventPreview = (OpsReopenClosedCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsReopenClosedCheckEventPreview];
            if (opsReopenClosedCheckEventPreview != null)
            {
                // Preview subscribers get the same argument type as the plain reopen event.
                return opsReopenClosedCheckEventPreview(sender, args as OpsReopenClosedCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsPickUpCheck

        public event OpsPickUpCheckEventDelegate OpsPickUpCheckEvent
        {
            add
            {
                // The key passed to SubscribeToEvent and the key used for _EventTable must be the
                // same OpsEventType, or the wrapper would read an entry that this add never fills.
                SubscribeToEvent(OpsEventType.OpsPickUpCheckEvent, new EventMonitorDelegate(OnOpsPickUpCheckEvent), value);
                _EventTable[OpsEventType.OpsPickUpCheckEvent] = (OpsPickUpCheckEventDelegate)_EventTable[OpsEventType.OpsPickUpCheckEvent] + value;
            }

            remove
            {
                // After the last pick-up subscriber is removed, the entry becomes null, which
                // OnOpsPickUpCheckEvent turns into Continue.
                _EventTable[OpsEventType.OpsPickUpCheckEvent] = (OpsPickUpCheckEventDelegate)_EventTable[OpsEventType.OpsPickUpCheckEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsPickUpCheckEvent(object sender, EventMonitorArgs args)
        {
            OpsPickUpCheckEventDelegate opsPickUpCheckEvent = (OpsPickUpCheckEventDelegate)_EventTable[OpsEventType.OpsPickUpCheckEvent];
            if (opsPickUpCheckEvent != null)
            {
                return opsPickUpCheckEvent(sender, args as OpsPickUpCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        public event OpsPickUpCheckEventPreviewDelegate OpsPickUpCheckEventPreview
        {
            add
            {
                // The preview key and preview wrapper are paired here, just as the plain pair is
                // paired in the accessor above.
                SubscribeToEvent(OpsEventType.OpsPickUpCheckEventPreview, new EventMonitorDelegate(OnOpsPickUpCheckEventPreview), value);
                _EventTable[OpsEventType.OpsPickUpCheckEventPreview] = (OpsPickUpCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsPickUpCheckEventPreview] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsPickUpCheckEventPreview] = (OpsPickUpCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsPickUpCheckEventPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsPickUpCheckEventPreview(object sender, EventMonitorArgs args)
        {
            OpsPickUpCheckEventPreviewDelegate opsPickUpCheckEventPreview = (OpsPickUpCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsPickUpCheckEventPreview];
            if (opsPickUpCheckEventPreview != null)
            {
                // Only the last preview subscriber's instruction reaches the caller, so one
                // handler cannot be overruled by an earlier one.
                return opsPickUpCheckEventPreview(sender, args as OpsPickUpCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsTransferCheck

        public event OpsTransferCheckEventDelegate OpsTransferCheckEvent
        {
            add
            {
                // The transfer events follow the same register-then-store order as the others;
                // swapping it would not change what the wrapper sees, because the wrapper reads
                // the table only later.
                SubscribeToEvent(OpsEventType.OpsTransferCheckEvent, new EventMonitorDelegate(OnOpsTransferCheckEvent), value);
                _EventTable[OpsEventType.OpsTransferCheckEvent] = (OpsTransferCheckEventDelegate)_EventTable[OpsEventType.OpsTransferCheckEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsTransferCheckEvent] = (OpsTransferCheckEventDelegate)_EventTable[OpsEventType.OpsTransferCheckEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsTransferCheckEvent(object sender, EventMonitorArgs args)
        {
            OpsTransferCheckEventDelegate opsTransferCheckEvent = (OpsTransferCheckEventDelegate)_EventTable[OpsEventType.OpsTransferCheckEvent];
            if (opsTransferCheckEvent != null)
            {
                // An exception thrown by a subscriber propagates out of this method, and
                // subscribers after it in the list are not run.
                return opsTransferCheckEvent(sender, args as OpsTransferCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        public event OpsTransferCheckEventPreviewDelegate OpsTransferCheckEventPreview
        {
            add
            {
                // A separate wrapper is registered for the transfer preview, so the base class can
                // invoke preview and plain transfer dispatch independently.
                SubscribeToEvent(OpsEventType.OpsTransferCheckEventPreview, new EventMonitorDelegate(OnOpsTransferCheckEventPreview), value);
                _EventTable[OpsEventType.OpsTransferCheckEventPreview] = (OpsTransferCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsTransferCheckEventPreview] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsTransferCheckEventPreview] = (OpsTransferCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsTransferCheckEventPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsTransferCheckEventPreview(object sender, EventMonitorArgs args)
        {
            OpsTransferCheckEventPreviewDelegate opsTransferCheckEventPreview = (OpsTransferCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsTransferCheckEventPreview];
            if (opsTransferCheckEventPreview != null)
            {
                // Transfer preview subscribers receive OpsTransferCheckEventArgs, the same class
                // as the plain transfer event.
                return opsTransferCheckEventPreview(sender, args as OpsTransferCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsVoidCheck

        public event OpsVoidCheckEventDelegate OpsVoidCheckEvent
        {
            add
            {
                // The void-check events are keyed separately from the void-closed-check events
                // further down, so subscribing to one does not deliver the other.
                SubscribeToEvent(OpsEventType.OpsVoidCheckEvent, new EventMonitorDelegate(OnOpsVoidCheckEvent), value);
                _EventTable[OpsEventType.OpsVoidCheckEvent] = (OpsVoidCheckEventDelegate)_EventTable[OpsEventType.OpsVoidCheckEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsVoidCheckEvent] = (OpsVoidCheckEventDelegate)_EventTable[OpsEventType.OpsVoidCheckEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsVoidCheckEvent(object sender, EventMonitorArgs args)
        {
            OpsVoidCheckEventDelegate opsVoidCheckEvent = (OpsVoidCheckEventDelegate)_EventTable[OpsEventType.OpsVoidCheckEvent];
            if (opsVoidCheckEvent != null)
            {
                // The result of the last void subscriber becomes this method's return value.
                return opsVoidCheckEvent(sender, args as OpsVoidCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        public event OpsVoidCheckEventPreviewDelegate OpsVoidCheckEventPreview
        {
            add
            {
                // Subscribing the same delegate to both the plain and the preview void events
                // stores it under two keys, and each key keeps its own copy.
                SubscribeToEvent(OpsEventType.OpsVoidCheckEventPreview, new EventMonitorDelegate(OnOpsVoidCheckEventPreview), value);
                _EventTable[OpsEventType.OpsVoidCheckEventPreview] = (OpsVoidCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsVoidCheckEventPreview] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsVoidCheckEventPreview] = (OpsVoidCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsVoidCheckEventPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsVoidCheckEventPreview(object sender, EventMonitorArgs args)
        {
            OpsVoidCheckEventPreviewDelegate opsVoidCheckEventPreview = (OpsVoidCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsVoidCheckEventPreview];
            if (opsVoidCheckEventPreview != null)
            {
                return opsVoidCheckEventPreview(sender, args as OpsVoidCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }


        // OpsVoidClosedCheck

        public event OpsVoidClosedCheckEventDelegate OpsVoidClosedCheckEvent
        {
            add
            {
                // Void-closed-check subscribers are stored under their own key, independent of the
                // plain void-check entries.
                SubscribeToEvent(OpsEventType.OpsVoidClosedCheckEvent, new EventMonitorDelegate(OnOpsVoidClosedCheckEvent), value);
                _EventTable[OpsEventType.OpsVoidClosedCheckEvent] = (OpsVoidClosedCheckEventDelegate)_EventTable[OpsEventType.OpsVoidClosedCheckEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsVoidClosedCheckEvent] = (OpsVoidClosedCheckEventDelegate)_EventTable[OpsEventType.OpsVoidClosedCheckEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsVoidClosedCheckEvent(object sender, EventMonitorArgs args)
        {
            OpsVoidClosedCheckEventDelegate opsVoidClosedCheckEvent = (OpsVoidClosedCheckEventDelegate)_EventTable[OpsEventType.OpsVoidClosedCheckEvent];
            if (opsVoidClosedCheckEvent != null)
            {
                // Arguments are cast to OpsVoidClosedCheckEventArgs before being passed on.
                return opsVoidClosedCheckEvent(sender, args as OpsVoidClosedCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        public event OpsVoidClosedCheckEventPreviewDelegate OpsVoidClosedCheckEventPreview
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsVoidClosedCheckEventPreview, new EventMonitorDelegate(OnOpsVoidClosedCheckEventPreview), value);
                _EventTable[OpsEventType.OpsVoidClosedCheckEventPreview] = (OpsVoidClosedCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsVoidClosedCheckEventPreview] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsVoidClosedCheckEventPreview] = (OpsVoidClosedCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsVoidClosedCheckEventPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsVoidClosedCheckEventPreview(object sender, EventMonitorArgs args)
        {
            OpsVoidClosedCheckEventPreviewDelegate opsVoidClosedCheckEventPreview = (OpsVoidClosedCheckEventPreviewDelegate)_EventTable[OpsEventType.OpsVoidClosedCheckEventPreview];
            if (opsVoidClosedCheckEventPreview != null)
            {
                return opsVoidClosedCheckEventPreview(sender, args as OpsVoidCheckEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsCancelOrder

        public event OpsCancelOrderEventDelegate OpsCancelOrderEvent
        {
            add
            {
                // The cancel-order pair uses the same accessor pattern; only the key, the delegate
                // type and the wrapper method differ.
                SubscribeToEvent(OpsEventType.OpsCancelOrderEvent, new EventMonitorDelegate(OnOpsCancelOrderEvent), value);
                _EventTable[OpsEventType.OpsCancelOrderEvent] = (OpsCancelOrderEventDelegate)_EventTable[OpsEventType.OpsCancelOrderEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsCancelOrderEvent] = (OpsCancelOrderEventDelegate)_EventTable[OpsEventType.OpsCancelOrderEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsCancelOrderEvent(object sender, EventMonitorArgs args)
        {
            OpsCancelOrderEventDelegate opsCancelOrderEvent = (OpsCancelOrderEventDelegate)_EventTable[OpsEventType.OpsCancelOrderEvent];
            if (opsCancelOrderEvent != null)
            {
                // A null entry has already been ruled out, so the invocation here reaches at least
                // one subscriber.
                return opsCancelOrderEvent(sender, args as OpsCancelOrderEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        public event OpsCancelOrderEventPreviewDelegate OpsCancelOrderEventPreview
        {
            add
            {
                // The wrapper for the cancel-order preview is OnOpsCancelOrderEventPreview, which
                // reads only the preview key.
                SubscribeToEvent(OpsEventType.OpsCancelOrderEventPreview, new EventMonitorDelegate(OnOpsCancelOrderEventPreview), value);
                _EventTable[OpsEventType.OpsCancelOrderEventPreview] = (OpsCancelOrderEventPreviewDelegate)_EventTable[OpsEventType.OpsCancelOrderEventPreview] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsCancelOrderEventPreview] = (OpsCancelOrderEventPreviewDelegate)_EventTable[OpsEventType.OpsCancelOrderEventPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsCancelOrderEventPreview(object sender, EventMonitorArgs args)
        {
            OpsCancelOrderEventPreviewDelegate opsCancelOrderEventPreview = (OpsCancelOrderEventPreviewDelegate)_EventTable[OpsEventType.OpsCancelOrderEventPreview];
            if (opsCancelOrderEventPreview != null)
            {
                // Preview and plain cancel-order subscribers both receive OpsCancelOrderEventArgs.
                return opsCancelOrderEventPreview(sender, args as OpsCancelOrderEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsPrinterDataEvent

        public event OpsPrinterDataEventDelegate OpsPrinterDataEvent
        {
            add
            {
                // Printer data has a single event here with no preview counterpart, so there is
                // one key and one wrapper.
                SubscribeToEvent(OpsEventType.OpsPrinterDataEvent, new EventMonitorDelegate(OnOpsPrinterDataEvent), value);
                _EventTable[OpsEventType.OpsPrinterDataEvent] = (OpsPrinterDataEventDelegate)_EventTable[OpsEventType.OpsPrinterDataEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsPrinterDataEvent] = (OpsPrinterDataEventDelegate)_EventTable[OpsEventType.OpsPrinterDataEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsPrinterDataEvent(object sender, EventMonitorArgs args)
        {
            OpsPrinterDataEventDelegate opsPrinterDataEvent = (OpsPrinterDataEventDelegate)_EventTable[OpsEventType.OpsPrinterDataEvent];
            if (opsPrinterDataEvent != null)
            {
                // The argument class is OpsPrinterDataArgs; a different args type arriving here
                // reaches subscribers as null.
                return opsPrinterDataEvent(sender, args as OpsPrinterDataArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsTransactionCancelEvent

        public event OpsTransactionCancelPreviewEventDelegate OpsTransactionCancelPreviewEvent
        {
            add
            {
                // In this pair the preview event is declared first, and its key and name put
                // Preview before Event.
                SubscribeToEvent(OpsEventType.OpsTransactionCancelPreviewEvent, new EventMonitorDelegate(OnOpsTransactionCancelPreviewEvent), value);
                _EventTable[OpsEventType.OpsTransactionCancelPreviewEvent] = (OpsTransactionCancelPreviewEventDelegate)_EventTable[OpsEventType.OpsTransactionCancelPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsTransactionCancelPreviewEvent] = (OpsTransactionCancelPreviewEventDelegate)_EventTable[OpsEventType.OpsTransactionCancelPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsTransactionCancelPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsTransactionCancelPreviewEventDelegate opsTransactionCancelPreviewEvent = (OpsTransactionCancelPreviewEventDelegate)_EventTable[OpsEventType.OpsTransactionCancelPreviewEvent];
            if (opsTransactionCancelPreviewEvent != null)
            {
                // Subscribers receive OpsTransactionCancelPreviewEventArgs.
                return opsTransactionCancelPreviewEvent(sender, args as OpsTransactionCancelPreviewEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        public event OpsTransactionCancelEventDelegate OpsTransactionCancelEvent
        {
            add
            {
                // The plain transaction-cancel event has its own key, so its subscribers are kept
                // apart from the preview ones above.
                SubscribeToEvent(OpsEventType.OpsTransactionCancelEvent, new EventMonitorDelegate(OnOpsTransactionCancelEvent), value);
                _EventTable[OpsEventType.OpsTransactionCancelEvent] = (OpsTransactionCancelEventDelegate)_EventTable[OpsEventType.OpsTransactionCancelEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsTransactionCancelEvent] = (OpsTransactionCancelEventDelegate)_EventTable[OpsEventType.OpsTransactionCancelEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsTransactionCancelEvent(object sender, EventMonitorArgs args)
        {
            OpsTransactionCancelEventDelegate opsTransactionCancelEvent = (OpsTransactionCancelEventDelegate)_EventTable[OpsEventType.OpsTransactionCancelEvent];
            if (opsTransactionCancelEvent != null)
            {
                return opsTransactionCancelEvent(sender, args as OpsTransactionCancelPreviewEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        // OpsPageLoadedEvent

        public event OpsPageLoadedEventDelegate OpsPageLoadedEvent
        {
            add
            {
                // Page-loaded is a single event with no preview variant.
                SubscribeToEvent(OpsEventType.OpsPageLoadedEvent, new EventMonitorDelegate(OnOpsPageLoadedEvent), value);
                _EventTable[OpsEventType.OpsPageLoadedEvent] = (OpsPageLoadedEventDelegate)_EventTable[OpsEventType.OpsPageLoadedEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsPageLoadedEvent] = (OpsPageLoadedEventDelegate)_EventTable[OpsEventType.OpsPageLoadedEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }

        EventProcessingInstruction OnOpsPageLoadedEvent(object sender, EventMonitorArgs args)
        {
            OpsPageLoadedEventDelegate opsPageLoadedEvent = (OpsPageLoadedEventDelegate)_EventTable[OpsEventType.OpsPageLoadedEvent];
            if (opsPageLoadedEvent != null)
            {
                // The instruction from the last page-loaded subscriber is passed back through the
                // wrapper.
                return opsPageLoadedEvent(sender, args as OpsPageLoadedEventArgs);
            }
            // Without page-loaded subscribers, the wrapper still answers Continue rather than
            // null.
            return EventProcessingInstruction.Continue;
        }
    }
}
