/*
 * Connects sixteen extension events to the host's event monitor. Each custom add accessor
 * registers a private dispatcher with SubscribeToEvent under one OpsEventType, then appends the
 * subscriber to that type's slot in the shared _EventTable. When the monitor calls a dispatcher,
 * it reads the current chain from _EventTable and converts the generic EventMonitorArgs to the
 * event's own args type. It returns the chain's EventProcessingInstruction, or Continue when the
 * slot is empty. Remove accessors undo this in the opposite order: the table first, then
 * UnsubscribeFromEvent.
 */
using System;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility 
{
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        #region CreditCardAuthorization

        /// <summary>
        /// Custom accessors replace the compiler-generated backing field. Subscribers live in
        /// _EventTable under OpsEventType.OpsCreditCardAuthorization, and subscribing also
        /// registers a dispatcher with the base event monitor.
        /// </summary>
        public event OpsCreditCardAuthorizationEventDelegate OpsCreditCardAuthorizationEvent
        {
            add
            {
                // Registers OnOpsCreditCardAuthorizationEvent as the monitor callback for this
                // event type and passes the new subscriber in a one-element Delegate array. A
                // fresh EventMonitorDelegate is built on every add.
                SubscribeToEvent(OpsEventType.OpsCreditCardAuthorization, new EventMonitorDelegate(OnOpsCreditCardAuthorizationEvent), new Delegate[] { value });
                // The cast yields null while the slot is empty, and combining null with value
                // gives just value, so the first add needs no special case. After adding handlers
                // A then B, the slot holds the chain A+B.
                _EventTable[OpsEventType.OpsCreditCardAuthorization] = ((OpsCreditCardAuthorizationEventDelegate)_EventTable[OpsEventType.OpsCreditCardAuthorization]) + value;
            }
            // Removal touches the table before the base monitor, which is the reverse of the order
            // used in add.
            remove
            {
                // Subtracting a delegate that is not in the chain leaves the slot unchanged.
                // Removing the last one stores null, which sends the dispatcher to Continue.
                // Example: A+B minus A leaves B, then minus B leaves null.
                _EventTable[OpsEventType.OpsCreditCardAuthorization] = ((OpsCreditCardAuthorizationEventDelegate)_EventTable[OpsEventType.OpsCreditCardAuthorization]) - value;
                // The table is already updated here, so a dispatch that runs between the two steps
                // finds the subscriber gone. Only the subscriber delegate is passed, not the event
                // type.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsCreditCardAuthorizationEvent(object sender, EventMonitorArgs args)
        {
            // The chain is read from the table on every dispatch. Subscribers added or removed
            // after registration therefore take effect without registering the dispatcher again.
            OpsCreditCardAuthorizationEventDelegate theEvent = (OpsCreditCardAuthorizationEventDelegate)_EventTable[OpsEventType.OpsCreditCardAuthorization];
            if (theEvent != null)
            {
                // A multicast delegate runs its handlers in the order they were added and returns
                // the last one's instruction, so with A+B, B's result decides. The as conversion
                // gives handlers null when args is of another type. If a handler throws, the
                // exception leaves this method and later handlers do not run.
                return theEvent(sender, args as OpsCreditCardAuthorizationEventArgs);
            }
            // An empty slot is reported as Continue, so an event with no subscribers does not halt
            // processing.
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region CreditCardAuthorizationPreview

        /// <summary>
        /// Uses its own slot, OpsCreditCardAuthorizationPreview. Preview and authorization
        /// subscribers therefore form separate chains as long as the two OpsEventType values
        /// differ.
        /// </summary>
        public event OpsCreditCardAuthorizationPreviewEventDelegate OpsCreditCardAuthorizationPreviewEvent
        {
            add
            {
                // The key given to SubscribeToEvent must match the slot that the registered
                // dispatcher reads. Otherwise the callback would invoke the chain of another
                // event.
                SubscribeToEvent(OpsEventType.OpsCreditCardAuthorizationPreview, new EventMonitorDelegate(OnOpsCreditCardAuthorizationPreviewEvent), new Delegate[] { value });
                _EventTable[OpsEventType.OpsCreditCardAuthorizationPreview] = ((OpsCreditCardAuthorizationPreviewEventDelegate)_EventTable[OpsEventType.OpsCreditCardAuthorizationPreview]) + value;
            }
            remove
            {
                // Subtraction here is done on the preview delegate type. A handler added to the
                // authorization event is not affected.
                _EventTable[OpsEventType.OpsCreditCardAuthorizationPreview] = ((OpsCreditCardAuthorizationPreviewEventDelegate)_EventTable[OpsEventType.OpsCreditCardAuthorizationPreview]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsCreditCardAuthorizationPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Reads the preview slot, not the authorization slot, even though both events share
            // the args type used below.
            OpsCreditCardAuthorizationPreviewEventDelegate theEvent = (OpsCreditCardAuthorizationPreviewEventDelegate)_EventTable[OpsEventType.OpsCreditCardAuthorizationPreview];
            if (theEvent != null)
            {
                // Converts args to OpsCreditCardAuthorizationEventArgs, the same type the
                // authorization dispatcher uses. The preview delegate's second parameter accepts
                // that type.
                return theEvent(sender, args as OpsCreditCardAuthorizationEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region ActiveKitchenTheme

        /// <summary>
        /// Kitchen theme subscribers are stored under OpsEventType.OpsActiveKitchenThemeEvent.
        /// </summary>
        public event OpsActiveKitchenThemeEventDelegate OpsActiveKitchenThemeEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsActiveKitchenThemeEvent, new EventMonitorDelegate(OnOpsActiveKitchenThemeEvent), new Delegate[] { value });
                // An empty slot plus value gives value. Each later add appends to the end of the
                // chain, which sets the order in which handlers run.
                _EventTable[OpsEventType.OpsActiveKitchenThemeEvent] = ((OpsActiveKitchenThemeEventDelegate)_EventTable[OpsEventType.OpsActiveKitchenThemeEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsActiveKitchenThemeEvent] = ((OpsActiveKitchenThemeEventDelegate)_EventTable[OpsEventType.OpsActiveKitchenThemeEvent]) - value;
                // Unregistering after the table update means the base monitor sees the removal
                // only after dispatches have stopped reaching this handler.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsActiveKitchenThemeEvent(object sender, EventMonitorArgs args)
        {
            OpsActiveKitchenThemeEventDelegate theEvent = (OpsActiveKitchenThemeEventDelegate)_EventTable[OpsEventType.OpsActiveKitchenThemeEvent];
            if (theEvent != null)
            {
                // Converts to OpsActiveKithenThemeEventArgs, spelled as the type is declared. A
                // different args object reaches handlers as null.
                return theEvent(sender, args as OpsActiveKithenThemeEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region ErrorMessage

        /// <summary>
        /// Error message events follow the same add, remove and dispatch pattern under
        /// OpsEventType.OpsErrorMessage.
        /// </summary>
        public event OpsErrorMessageEventDelegate OpsErrorMessageEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsErrorMessage, new EventMonitorDelegate(OnOpsErrorMessageEvent), new Delegate[] { value });
                // When this block is copied for a new event, the delegate type in the cast, the
                // OpsEventType key and the dispatcher must change together. Casting a slot that
                // holds another delegate type throws InvalidCastException.
                _EventTable[OpsEventType.OpsErrorMessage] = ((OpsErrorMessageEventDelegate)_EventTable[OpsEventType.OpsErrorMessage]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsErrorMessage] = ((OpsErrorMessageEventDelegate)_EventTable[OpsEventType.OpsErrorMessage]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsErrorMessageEvent(object sender, EventMonitorArgs args)
        {
            // Because the slot is read at call time, an error raised after every handler has
            // unsubscribed returns Continue.
            OpsErrorMessageEventDelegate theEvent = (OpsErrorMessageEventDelegate)_EventTable[OpsEventType.OpsErrorMessage];
            if (theEvent != null)
            {
                // The instruction returned by the last handler in the chain becomes the result
                // reported back to the monitor.
                return theEvent(sender, args as OpsErrorMessageEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region OpsTimer

        /// <summary>
        /// Timer subscribers are kept under OpsEventType.OpsTimerEvent.
        /// </summary>
        public event OpsTimerEventDelegate OpsTimerEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsTimerEvent, new EventMonitorDelegate(OnOpsTimerEvent), new Delegate[] { value });
                // Adding the same handler twice puts it in the chain twice, so it runs twice per
                // dispatch. A single remove takes out only its last occurrence.
                _EventTable[OpsEventType.OpsTimerEvent] = ((OpsTimerEventDelegate)_EventTable[OpsEventType.OpsTimerEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsTimerEvent] = ((OpsTimerEventDelegate)_EventTable[OpsEventType.OpsTimerEvent]) - value;
                // Only the delegate identifies what to unregister. A handler subscribed to several
                // events is passed the same way from each remove accessor.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsTimerEvent(object sender, EventMonitorArgs args)
        {
            OpsTimerEventDelegate theEvent = (OpsTimerEventDelegate)_EventTable[OpsEventType.OpsTimerEvent];
            if (theEvent != null)
            {
                // Handlers receive the args as OpsTimerEventArgs, or null if the monitor supplied
                // another type.
                return theEvent(sender, args as OpsTimerEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region OpsNewTransaction

        /// <summary>
        /// New transaction subscribers share one chain in the OpsNewTransactionEvent slot.
        /// </summary>
        public event OpsNewTransactionEventDelegate OpsNewTransactionEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsNewTransactionEvent, new EventMonitorDelegate(OnOpsNewTransactionEvent), new Delegate[] { value });
                // The combined delegate replaces the slot's value; the existing chain is not
                // modified in place, because delegates are immutable.
                _EventTable[OpsEventType.OpsNewTransactionEvent] = ((OpsNewTransactionEventDelegate)_EventTable[OpsEventType.OpsNewTransactionEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsNewTransactionEvent] = ((OpsNewTransactionEventDelegate)_EventTable[OpsEventType.OpsNewTransactionEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsNewTransactionEvent(object sender, EventMonitorArgs args)
        {
            OpsNewTransactionEventDelegate theEvent = (OpsNewTransactionEventDelegate)_EventTable[OpsEventType.OpsNewTransactionEvent];
            if (theEvent != null)
            {
                // The chain's return value is passed back unchanged. If no handler is attached,
                // Continue is returned instead.
                return theEvent(sender, args as OpsNewTransactionEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region OpsSystemCancelOrder

        /// <summary>
        /// System order cancellation subscribers are stored under OpsSystemCancelOrderEvent.
        /// </summary>
        public event OpsSystemCancelOrderEventDelegate OpsSystemCancelOrderEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSystemCancelOrderEvent, new EventMonitorDelegate(OnOpsSystemCancelOrderEvent), new Delegate[] { value });
                // The first subscription fills an empty slot. Later ones append to the end of the
                // chain.
                _EventTable[OpsEventType.OpsSystemCancelOrderEvent] = ((OpsSystemCancelOrderEventDelegate)_EventTable[OpsEventType.OpsSystemCancelOrderEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsSystemCancelOrderEvent] = ((OpsSystemCancelOrderEventDelegate)_EventTable[OpsEventType.OpsSystemCancelOrderEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsSystemCancelOrderEvent(object sender, EventMonitorArgs args)
        {
            OpsSystemCancelOrderEventDelegate theEvent = (OpsSystemCancelOrderEventDelegate)_EventTable[OpsEventType.OpsSystemCancelOrderEvent];
            if (theEvent != null)
            {
                // Handlers get OpsSystemCancelOrderEventArgs. A handler that throws stops the rest
                // of the chain and propagates to the caller.
                return theEvent(sender, args as OpsSystemCancelOrderEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region OpsSystemCancelOrderPreview

        /// <summary>
        /// The preview variant has its own key, OpsSystemCancelOrderPreviewEvent, and its own
        /// dispatcher. Its subscribers stay apart from the non-preview chain as long as the keys
        /// differ.
        /// </summary>
        public event OpsSystemCancelOrderPreviewEventDelegate OpsSystemCancelOrderPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSystemCancelOrderPreviewEvent, new EventMonitorDelegate(OnOpsSystemCancelOrderPreviewEvent), new Delegate[] { value });
                // The delegate type cast here must match the one used in remove and in the
                // dispatcher for this slot.
                _EventTable[OpsEventType.OpsSystemCancelOrderPreviewEvent] = ((OpsSystemCancelOrderPreviewEventDelegate)_EventTable[OpsEventType.OpsSystemCancelOrderPreviewEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsSystemCancelOrderPreviewEvent] = ((OpsSystemCancelOrderPreviewEventDelegate)_EventTable[OpsEventType.OpsSystemCancelOrderPreviewEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsSystemCancelOrderPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsSystemCancelOrderPreviewEventDelegate theEvent = (OpsSystemCancelOrderPreviewEventDelegate)_EventTable[OpsEventType.OpsSystemCancelOrderPreviewEvent];
            if (theEvent != null)
            {
                // Uses the same OpsSystemCancelOrderEventArgs type as the non-preview dispatcher.
                // The preview delegate's parameter takes that type.
                return theEvent(sender, args as OpsSystemCancelOrderEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }
        #endregion

        #region OpsExit

        /// <summary>
        /// Exit subscribers are stored under OpsEventType.OpsExitEvent.
        /// </summary>
        public event OpsExitEventDelegate OpsExitEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsExitEvent, new EventMonitorDelegate(OnOpsExitEvent), new Delegate[] { value });
                _EventTable[OpsEventType.OpsExitEvent] = ((OpsExitEventDelegate)_EventTable[OpsEventType.OpsExitEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsExitEvent] = ((OpsExitEventDelegate)_EventTable[OpsEventType.OpsExitEvent]) - value;
                // The slot is cleared first, so an exit dispatch arriving before unregistering
                // finishes returns Continue for this handler.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsExitEvent(object sender, EventMonitorArgs args)
        {
            OpsExitEventDelegate theEvent = (OpsExitEventDelegate)_EventTable[OpsEventType.OpsExitEvent];
            if (theEvent != null)
            {
                // Converts to OpsExitEventArgs; handlers see null for any other args type.
                return theEvent(sender, args as OpsExitEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region OpsInit

        /// <summary>
        /// Init subscribers are kept under OpsEventType.OpsInitEvent.
        /// </summary>
        public event OpsInitEventDelegate OpsInitEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsInitEvent, new EventMonitorDelegate(OnOpsInitEvent), new Delegate[] { value });
                // Subscribing after the dispatcher has already been registered still takes effect
                // on the next dispatch, because the dispatcher reads the slot each time.
                _EventTable[OpsEventType.OpsInitEvent] = ((OpsInitEventDelegate)_EventTable[OpsEventType.OpsInitEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsInitEvent] = ((OpsInitEventDelegate)_EventTable[OpsEventType.OpsInitEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsInitEvent(object sender, EventMonitorArgs args)
        {
            OpsInitEventDelegate theEvent = (OpsInitEventDelegate)_EventTable[OpsEventType.OpsInitEvent];
            if (theEvent != null)
            {
                // Returns whatever the last init handler returns. With a single handler, its own
                // instruction is passed straight back.
                return theEvent(sender, args as OpsInitEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region CAPSStartFailureNotification EVENT

        /// <summary>
        /// Start failure notifications use the slot CAPSStartFailureNotificationEvent; its name has
        /// no Ops prefix, unlike the other keys here.
        /// </summary>
        public event CAPSStartFailureNotificationEventDelegate CAPSStartFailureNotificationEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.CAPSStartFailureNotificationEvent, new EventMonitorDelegate(OnCAPSStartFailureNotificationEvent), new Delegate[] { value });
                // The same key appears in SubscribeToEvent, in this table write and in the
                // dispatcher. All three must stay in step when it is renamed.
                _EventTable[OpsEventType.CAPSStartFailureNotificationEvent] = ((CAPSStartFailureNotificationEventDelegate)_EventTable[OpsEventType.CAPSStartFailureNotificationEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.CAPSStartFailureNotificationEvent] = ((CAPSStartFailureNotificationEventDelegate)_EventTable[OpsEventType.CAPSStartFailureNotificationEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnCAPSStartFailureNotificationEvent(object sender, EventMonitorArgs args)
        {
            CAPSStartFailureNotificationEventDelegate theEvent = (CAPSStartFailureNotificationEventDelegate)_EventTable[OpsEventType.CAPSStartFailureNotificationEvent];
            if (theEvent != null)
            {
                // Handlers receive CAPSStartFailureNotificationEventArgs, or null if the monitor
                // passed a different args object.
                return theEvent(sender, args as CAPSStartFailureNotificationEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region DatabaseTablesChanged

        /// <summary>
        /// Database change subscribers are stored under OpsEventType.OpsDatabaseTablesChangedEvent.
        /// </summary>
        public event OpsDatabaseTablesChangedEventDelegate OpsDatabaseTablesChangedEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsDatabaseTablesChangedEvent, new EventMonitorDelegate(OnOpsDatabaseTablesChangedEvent), new Delegate[] { value });
                _EventTable[OpsEventType.OpsDatabaseTablesChangedEvent] = ((OpsDatabaseTablesChangedEventDelegate)_EventTable[OpsEventType.OpsDatabaseTablesChangedEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsDatabaseTablesChangedEvent] = ((OpsDatabaseTablesChangedEventDelegate)_EventTable[OpsEventType.OpsDatabaseTablesChangedEvent]) - value;
                // Unregisters with the delegate alone; the OpsDatabaseTablesChangedEvent key is
                // not repeated here.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsDatabaseTablesChangedEvent(object sender, EventMonitorArgs args)
        {
            OpsDatabaseTablesChangedEventDelegate theEvent = (OpsDatabaseTablesChangedEventDelegate)_EventTable[OpsEventType.OpsDatabaseTablesChangedEvent];
            if (theEvent != null)
            {
                // Handlers receive the args as OpsDatabaseTablesChangedEventArgs. An empty slot
                // yields Continue instead.
                return theEvent(sender, args as OpsDatabaseTablesChangedEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region WeighedMi

        /// <summary>
        /// Subscribers for this event are stored under OpsEventType.OpsWeighedMiEvent.
        /// </summary>
        public event OpsWeighedMiEventDelegate OpsWeighedMiEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsWeighedMiEvent, new EventMonitorDelegate(OnOpsWeighedMiEvent), new Delegate[] { value });
                // Appends to the WeighedMi chain; an empty slot simply becomes value.
                _EventTable[OpsEventType.OpsWeighedMiEvent] = ((OpsWeighedMiEventDelegate)_EventTable[OpsEventType.OpsWeighedMiEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsWeighedMiEvent] = ((OpsWeighedMiEventDelegate)_EventTable[OpsEventType.OpsWeighedMiEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsWeighedMiEvent(object sender, EventMonitorArgs args)
        {
            OpsWeighedMiEventDelegate theEvent = (OpsWeighedMiEventDelegate)_EventTable[OpsEventType.OpsWeighedMiEvent];
            if (theEvent != null)
            {
                // The args type, OpsMenuItemTareWeightEventArgs, is named differently from the
                // event. A mismatch in the supplied args object still gives handlers null rather
                // than an exception.
                return theEvent(sender, args as OpsMenuItemTareWeightEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region NavigationItemSelectedEvent

        /// <summary>
        /// Navigation selection subscribers are kept under
        /// OpsEventType.OpsNavigationItemSelectedEvent.
        /// </summary>
        public event OpsNavigationItemSelectedEventDelegate OpsNavigationItemSelectedEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsNavigationItemSelectedEvent, new EventMonitorDelegate(OnOpsNavigationItemSelectedEvent), new Delegate[] { value });
                _EventTable[OpsEventType.OpsNavigationItemSelectedEvent] = ((OpsNavigationItemSelectedEventDelegate)_EventTable[OpsEventType.OpsNavigationItemSelectedEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsNavigationItemSelectedEvent] = ((OpsNavigationItemSelectedEventDelegate)_EventTable[OpsEventType.OpsNavigationItemSelectedEvent]) - value;
                // Removing a handler that was never added changes nothing in the table but still
                // calls UnsubscribeFromEvent with it.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsNavigationItemSelectedEvent(object sender, EventMonitorArgs args)
        {
            OpsNavigationItemSelectedEventDelegate theEvent = (OpsNavigationItemSelectedEventDelegate)_EventTable[OpsEventType.OpsNavigationItemSelectedEvent];
            if (theEvent != null)
            {
                // The args type here is OpsNavigationItemSelectedArgs, without the EventArgs
                // suffix used by most other events.
                return theEvent(sender, args as OpsNavigationItemSelectedArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region BackupKdsActiveEvent

        /// <summary>
        /// Backup KDS activation subscribers are stored under OpsEventType.OpsBackupKdsActiveEvent.
        /// </summary>
        public event OpsBackupKdsActiveEventDelegate OpsBackupKdsActiveEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsBackupKdsActiveEvent, new EventMonitorDelegate(OnOpsBackupKdsActiveEvent), new Delegate[] { value });
                // Each add both registers the dispatcher again and extends the chain. The chain
                // alone decides which handlers run on dispatch.
                _EventTable[OpsEventType.OpsBackupKdsActiveEvent] = ((OpsBackupKdsActiveEventDelegate)_EventTable[OpsEventType.OpsBackupKdsActiveEvent]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsBackupKdsActiveEvent] = ((OpsBackupKdsActiveEventDelegate)_EventTable[OpsEventType.OpsBackupKdsActiveEvent]) - value;
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsBackupKdsActiveEvent(object sender, EventMonitorArgs args)
        {
            OpsBackupKdsActiveEventDelegate theEvent = (OpsBackupKdsActiveEventDelegate)_EventTable[OpsEventType.OpsBackupKdsActiveEvent];
            if (theEvent != null)
            {
                // Handlers receive OpsBackupKdsActiveEventArgs and return the instruction reported
                // back to the monitor.
                return theEvent(sender, args as OpsBackupKdsActiveEventArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion

        #region AsyncExtensibilityMessage

        /// <summary>
        /// This event's name has no Event suffix; its key and dispatcher are named
        /// OpsAsyncExtensibilityMessage to match.
        /// </summary>
        public event OpsAsyncExtensibilityMessageDelegate OpsAsyncExtensibilityMessage
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsAsyncExtensibilityMessage, new EventMonitorDelegate(OnOpsAsyncExtensibilityMessage), new Delegate[] { value });
                // Appends to the chain in the OpsAsyncExtensibilityMessage slot, giving null plus
                // value equal to value on the first add.
                _EventTable[OpsEventType.OpsAsyncExtensibilityMessage] = ((OpsAsyncExtensibilityMessageDelegate)_EventTable[OpsEventType.OpsAsyncExtensibilityMessage]) + value;
            }
            remove
            {
                _EventTable[OpsEventType.OpsAsyncExtensibilityMessage] = ((OpsAsyncExtensibilityMessageDelegate)_EventTable[OpsEventType.OpsAsyncExtensibilityMessage]) - value;
                // Clearing the slot first makes later dispatches fall through to Continue before
                // the base monitor drops the subscriber.
                UnsubscribeFromEvent(value);
            }
        }

        // Bubble up event from Interface
        private EventProcessingInstruction OnOpsAsyncExtensibilityMessage(object sender, EventMonitorArgs args)
        {
            OpsAsyncExtensibilityMessageDelegate theEvent = (OpsAsyncExtensibilityMessageDelegate)_EventTable[OpsEventType.OpsAsyncExtensibilityMessage];
            if (theEvent != null)
            {
                // Converts to OpsAsyncExtensibilityMessageArgs. The last handler's instruction is
                // the dispatcher's result, and Continue is returned when no handler remains.
                return theEvent(sender, args as OpsAsyncExtensibilityMessageArgs);
            }
            return EventProcessingInstruction.Continue;
        }

        #endregion
    }
}
