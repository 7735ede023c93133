/*
 * Exposes fourteen typed events on the extensibility application, each backed by one slot of the
 * shared _EventTable keyed by an OpsEventType value. Attaching a handler registers that event type
 * through SubscribeToEvent, handing over a private dispatch method, and then folds the handler
 * into the table slot as a multicast delegate; detaching reverses both steps. When a dispatch
 * method is called with generic EventMonitorArgs, it reads the slot, downcasts the arguments to
 * that event's own args type and returns the handlers' EventProcessingInstruction, or Continue
 * when the slot holds nothing. Every event follows this same add, remove and dispatch shape.
 */
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        #region event monitoring of OpsEvents
        /// <summary>
        /// Custom add and remove accessors replace the compiler-generated backing field, so
        /// subscribers of this event live only in _EventTable under OpsEventType.OpsItemDone and
        /// are read back from there by OnOpsItemDoneEvent.
        /// </summary>
        public event OpsItemDoneEventDelegate OpsItemDoneEvent
        {
            add
            {
                // SubscribeToEvent receives the event type, the dispatch method and the caller's
                // handler, and it runs before the table is updated. The new handler therefore
                // becomes visible to OnOpsItemDoneEvent only once this accessor has finished.
                SubscribeToEvent(OpsEventType.OpsItemDone, OnOpsItemDoneEvent, value);
                // Delegate + combines the stored delegate with the new one. If the slot holds null
                // the result is just value. Adding the same handler twice stores it twice, so it
                // then runs twice per dispatch.
                _EventTable[OpsEventType.OpsItemDone] = (OpsItemDoneEventDelegate)_EventTable[OpsEventType.OpsItemDone] + value;
            }
            remove
            {
                // Delegate - removes the last occurrence of value from the invocation list. An
                // absent handler leaves the slot unchanged, and removing the only handler leaves
                // null, which sends dispatch down its Continue branch.
                _EventTable[OpsEventType.OpsItemDone] = (OpsItemDoneEventDelegate)_EventTable[OpsEventType.OpsItemDone] - value;
                // The slot is updated before UnsubscribeFromEvent runs, so from this point the
                // dispatch method no longer calls value.
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Dispatch entry handed to SubscribeToEvent. It takes the base EventMonitorArgs type and
        /// narrows it to the event's own args type before calling subscribers.
        /// </summary>
        private EventProcessingInstruction OnOpsItemDoneEvent(object sender, EventMonitorArgs args)
        {
            // The current multicast delegate is read on every call rather than captured at
            // subscription, so handlers added or removed later are honoured.
            var del = (OpsItemDoneEventDelegate)_EventTable[OpsEventType.OpsItemDone];
            // With no subscriber, Continue is returned. With several, each runs in subscription
            // order and only the last one's instruction is returned: if A returns Continue and B
            // returns another value, the result is B's. The as cast yields null args when args is
            // not an OpsItemDoneEventArgs.
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsItemDoneEventArgs);
        }

        /// <summary>
        /// Same add, remove and dispatch arrangement as OpsItemDoneEvent, keyed by
        /// OpsEventType.OpsItemSelected.
        /// </summary>
        public event OpsItemSelectedEventDelegate OpsItemSelectedEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsItemSelected, OnOpsItemSelectedEvent, value);
                _EventTable[OpsEventType.OpsItemSelected] = (OpsItemSelectedEventDelegate)_EventTable[OpsEventType.OpsItemSelected] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsItemSelected] = (OpsItemSelectedEventDelegate)_EventTable[OpsEventType.OpsItemSelected] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Handlers receive OpsItemSelectedEventArgs. A mismatched argument object reaches them as
        /// null rather than raising an exception.
        /// </summary>
        private EventProcessingInstruction OnOpsItemSelectedEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsItemSelectedEventDelegate)_EventTable[OpsEventType.OpsItemSelected];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsItemSelectedEventArgs);
        }

        /// <summary>
        /// The preview variant of the discount engine event has its own table slot,
        /// OpsDiscountEnginePreview, separate from OpsDiscountEngine.
        /// </summary>
        public event OpsDiscountEnginePreviewEventDelegate OpsDiscountEnginePreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsDiscountEnginePreview, OnOpsDiscountEnginePreviewEvent, value);
                _EventTable[OpsEventType.OpsDiscountEnginePreview] = (OpsDiscountEnginePreviewEventDelegate)_EventTable[OpsEventType.OpsDiscountEnginePreview] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsDiscountEnginePreview] = (OpsDiscountEnginePreviewEventDelegate)_EventTable[OpsEventType.OpsDiscountEnginePreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Shares OpsDiscountEngineEventArgs with OnOpsDiscountEngineEvent, so preview and main
        /// handlers read the same argument type; only the delegate type and table key differ.
        /// </summary>
        private EventProcessingInstruction OnOpsDiscountEnginePreviewEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsDiscountEnginePreviewEventDelegate)_EventTable[OpsEventType.OpsDiscountEnginePreview];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsDiscountEngineEventArgs);
        }

        /// <summary>
        /// Subscribers here are stored under OpsEventType.OpsDiscountEngine and never see calls
        /// made for the preview slot.
        /// </summary>
        public event OpsDiscountEngineEventDelegate OpsDiscountEngineEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsDiscountEngine, OnOpsDiscountEngineEvent, value);
                _EventTable[OpsEventType.OpsDiscountEngine] = (OpsDiscountEngineEventDelegate)_EventTable[OpsEventType.OpsDiscountEngine] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsDiscountEngine] = (OpsDiscountEngineEventDelegate)_EventTable[OpsEventType.OpsDiscountEngine] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsDiscountEngineEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsDiscountEngineEventDelegate)_EventTable[OpsEventType.OpsDiscountEngine];
            // The same cast as the preview dispatch. A single handler method matching both
            // delegate signatures could be attached to both events and would receive identically
            // typed arguments.
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsDiscountEngineEventArgs);
        }

        /// <summary>
        /// Keyed by OpsEventType.OpsShiftIncrement, with a delegate type unique to this event.
        /// </summary>
        public event OpsShiftIncrementEventDelegate OpsShiftIncrementEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsShiftIncrement, OnOpsShiftIncrementEvent, value);
                _EventTable[OpsEventType.OpsShiftIncrement] = (OpsShiftIncrementEventDelegate)_EventTable[OpsEventType.OpsShiftIncrement] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsShiftIncrement] = (OpsShiftIncrementEventDelegate)_EventTable[OpsEventType.OpsShiftIncrement] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsShiftIncrementEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsShiftIncrementEventDelegate)_EventTable[OpsEventType.OpsShiftIncrement];
            // Returns Continue when no handler is attached, so the caller proceeds as if the
            // extension were absent.
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsShiftIncrementEventArgs);
        }

        /// <summary>
        /// Keyed by OpsEventType.OpsCheckForOpenChecks. Subscribing and unsubscribing follow the
        /// same ordering as the other events.
        /// </summary>
        public event OpsCheckForOpenChecksEventDelegate OpsCheckForOpenChecksEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsCheckForOpenChecks, OnOpsCheckForOpenChecksEvent, value);
                _EventTable[OpsEventType.OpsCheckForOpenChecks] = (OpsCheckForOpenChecksEventDelegate)_EventTable[OpsEventType.OpsCheckForOpenChecks] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsCheckForOpenChecks] = (OpsCheckForOpenChecksEventDelegate)_EventTable[OpsEventType.OpsCheckForOpenChecks] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsCheckForOpenChecksEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsCheckForOpenChecksEventDelegate)_EventTable[OpsEventType.OpsCheckForOpenChecks];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsCheckForOpenChecksEventArgs);
        }

        /// <summary>
        /// The start, end and select families each pair a preview event with a main event. Every
        /// member of a pair has its own key and delegate type.
        /// </summary>
        public event OpsEventsStartPreviewEventDelegate OpsEventsStartPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsEventsStartPreview, OnOpsEventsStartPreviewEvent, value);
                _EventTable[OpsEventType.OpsEventsStartPreview] = (OpsEventsStartPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsStartPreview] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsEventsStartPreview] = (OpsEventsStartPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsStartPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsEventsStartPreviewEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsEventsStartPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsStartPreview];
            // Narrows to OpsEventsStartEventArgs, the type OnOpsEventsStartEvent also uses.
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsEventsStartEventArgs);
        }

        /// <summary>
        /// Handlers stored under OpsEventType.OpsEventsStart are independent of those stored under
        /// OpsEventsStartPreview. Removing one from one event does not affect the other.
        /// </summary>
        public event OpsEventsStartEventDelegate OpsEventsStartEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsEventsStart, OnOpsEventsStartEvent, value);
                _EventTable[OpsEventType.OpsEventsStart] = (OpsEventsStartEventDelegate)_EventTable[OpsEventType.OpsEventsStart] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsEventsStart] = (OpsEventsStartEventDelegate)_EventTable[OpsEventType.OpsEventsStart] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsEventsStartEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsEventsStartEventDelegate)_EventTable[OpsEventType.OpsEventsStart];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsEventsStartEventArgs);
        }

        /// <summary>
        /// Keyed by OpsEventType.OpsEventsEndPreview. Its dispatch method narrows to
        /// OpsEventsEndEventArgs, the type shared with OpsEventsEndEvent.
        /// </summary>
        public event OpsEventsEndPreviewEventDelegate OpsEventsEndPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsEventsEndPreview, OnOpsEventsEndPreviewEvent, value);
                _EventTable[OpsEventType.OpsEventsEndPreview] = (OpsEventsEndPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsEndPreview] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsEventsEndPreview] = (OpsEventsEndPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsEndPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsEventsEndPreviewEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsEventsEndPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsEndPreview];
            // A null slot short-circuits before the args cast, so unsupported argument types
            // matter only when a handler is attached.
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsEventsEndEventArgs);
        }

        public event OpsEventsEndEventDelegate OpsEventsEndEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsEventsEnd, OnOpsEventsEndEvent, value);
                _EventTable[OpsEventType.OpsEventsEnd] = (OpsEventsEndEventDelegate)_EventTable[OpsEventType.OpsEventsEnd] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsEventsEnd] = (OpsEventsEndEventDelegate)_EventTable[OpsEventType.OpsEventsEnd] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsEventsEndEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsEventsEndEventDelegate)_EventTable[OpsEventType.OpsEventsEnd];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsEventsEndEventArgs);
        }

        /// <summary>
        /// Keyed by OpsEventType.OpsEventsSelectPreview. Its dispatch method uses
        /// OpsEventsSelectEventArgs, like OpsEventsSelectEvent.
        /// </summary>
        public event OpsEventsSelectPreviewEventDelegate OpsEventsSelectPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsEventsSelectPreview, OnOpsEventsSelectPreviewEvent, value);
                _EventTable[OpsEventType.OpsEventsSelectPreview] = (OpsEventsSelectPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsSelectPreview] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsEventsSelectPreview] = (OpsEventsSelectPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsSelectPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsEventsSelectPreviewEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsEventsSelectPreviewEventDelegate)_EventTable[OpsEventType.OpsEventsSelectPreview];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsEventsSelectEventArgs);
        }

        /// <summary>
        /// Main select event. Its slot and delegate type are distinct from the preview variant
        /// above.
        /// </summary>
        public event OpsEventsSelectEventDelegate OpsEventsSelectEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsEventsSelect, OnOpsEventsSelectEvent, value);
                _EventTable[OpsEventType.OpsEventsSelect] = (OpsEventsSelectEventDelegate)_EventTable[OpsEventType.OpsEventsSelect] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsEventsSelect] = (OpsEventsSelectEventDelegate)_EventTable[OpsEventType.OpsEventsSelect] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsEventsSelectEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsEventsSelectEventDelegate)_EventTable[OpsEventType.OpsEventsSelect];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsEventsSelectEventArgs);
        }

        /// <summary>
        /// Keyed by OpsEventType.OpsCMBankDepositReferenceEntry. Handlers get
        /// OpsCMBankDepositReferenceEntryEventArgs through the matching dispatch method.
        /// </summary>
        public event OpsCMBankDepositReferenceEntryEventDelegate OpsCMBankDepositReferenceEntryEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsCMBankDepositReferenceEntry, OnOpsCMBankDepositReferenceEntryEvent, value);
                _EventTable[OpsEventType.OpsCMBankDepositReferenceEntry] = (OpsCMBankDepositReferenceEntryEventDelegate)_EventTable[OpsEventType.OpsCMBankDepositReferenceEntry] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsCMBankDepositReferenceEntry] = (OpsCMBankDepositReferenceEntryEventDelegate)_EventTable[OpsEventType.OpsCMBankDepositReferenceEntry] - value;
                UnsubscribeFromEvent(value);
            }
        }
        
        private EventProcessingInstruction OnOpsCMBankDepositReferenceEntryEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsCMBankDepositReferenceEntryEventDelegate)_EventTable[OpsEventType.OpsCMBankDepositReferenceEntry];
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsCMBankDepositReferenceEntryEventArgs);
        }

        /// <summary>
        /// Keyed by OpsEventType.OpsCheckCashDrawer. Unlike the other events, its argument type is
        /// not named after the event.
        /// </summary>
        public event OpsCheckCashDrawerEventDelegate OpsCheckCashDrawerEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsCheckCashDrawer, OnOpsCheckCashDrawerEvent, value);
                _EventTable[OpsEventType.OpsCheckCashDrawer] = (OpsCheckCashDrawerEventDelegate)_EventTable[OpsEventType.OpsCheckCashDrawer] + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsCheckCashDrawer] = (OpsCheckCashDrawerEventDelegate)_EventTable[OpsEventType.OpsCheckCashDrawer] - value;
                UnsubscribeFromEvent(value);
            }
        }

        private EventProcessingInstruction OnOpsCheckCashDrawerEvent(object sender, EventMonitorArgs args)
        {
            var del = (OpsCheckCashDrawerEventDelegate)_EventTable[OpsEventType.OpsCheckCashDrawer];
            // Narrows to OpsTmedEventArgs. Handlers of this event should expect that type, and
            // they receive null if the argument object is of any other kind.
            return del == null ? EventProcessingInstruction.Continue : del(sender, args as OpsTmedEventArgs);
        }
        #endregion
    }
}
