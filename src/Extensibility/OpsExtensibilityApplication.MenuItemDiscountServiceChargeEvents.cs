namespace Elmetor.Ops.Extensibility
{
    using System;

    using Elmetor.PosCore.Extensibility;
    using Elmetor.PosCore.Extensibility.Ops;

    /// <summary>
    /// Defines the OpsExtensibilityApplication class
    /// </summary>
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        #region Events

        #region Base Menu Item Events

        #region Menu Item Preview Event

        /// <summary>
        /// Delegate definition for the Menu Item Preview Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsMiPreviewEventDelegate(object sender, OpsMenuItemEventArgs args);

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiPreviewEventDelegate
        /// </summary>
        private EventProcessingInstruction OnOpsMiPreviewEvent(object sender, EventMonitorArgs args)
        {
            // The table entry is read once into a local, so the null check and the call use the
            // same delegate even if a handler is added or removed in between.
            var opsMithis = (OpsMiPreviewEventDelegate)_EventTable[OpsEventType.OpsMiPreviewEvent];
            // Multicast invoke returns only the last handler's instruction, and earlier results
            // are dropped; with no handlers the default instruction is returned. The "as" cast
            // gives handlers null when the monitor args are of another type.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Menu Item Void Event

        /// <summary>
        /// Delegate definition for the Menu Item Void Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsMiVoidEventDelegate(object sender, OpsMenuItemEventArgs args);

        /// <summary>
        /// Menu Item Void Event
        /// </summary>
        public event OpsMiVoidEventDelegate OpsMiVoidEvent
        {
            add
            {
                // The dispatcher is registered with the base class before the handler is stored,
                // so every add calls SubscribeToEvent, including repeated adds of the same
                // handler.
                SubscribeToEvent(OpsEventType.OpsMiVoid, this.OnOpsMiVoidEvent, value);
                // Delegate addition treats a null entry as empty, so the first subscriber becomes
                // the whole chain. Adding the same handler twice makes it run twice per
                // notification. The cast fails with InvalidCastException if this key ever holds
                // another delegate type, so each key must only store its own delegate type.
                this._EventTable[OpsEventType.OpsMiVoid] = (OpsMiVoidEventDelegate)this._EventTable[OpsEventType.OpsMiVoid] + value;
            }
            remove
            {
                // Subtraction removes the last matching occurrence only. A handler that was never
                // added leaves the chain unchanged, and removing the last one stores null, which
                // the dispatcher treats as no subscribers.
                this._EventTable[OpsEventType.OpsMiVoid] = (OpsMiVoidEventDelegate)this._EventTable[OpsEventType.OpsMiVoid] - value;
                // The removal mirrors the add in reverse order: the table is emptied before the
                // base class is told, so a notification arriving in between finds no handler
                // rather than a stale one.
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiVoidEvent
        /// </summary>
        private EventProcessingInstruction OnOpsMiVoidEvent(object sender, EventMonitorArgs args)
        {
            // Read once so that a concurrent unsubscribe cannot null the chain between the check
            // and the call.
            var opsMithis = (OpsMiVoidEventDelegate)_EventTable[OpsEventType.OpsMiVoid];
            // Only the last handler's instruction reaches the terminal; an exception from any
            // handler stops the handlers after it and propagates to the caller.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Menu Item Return Event

        /// <summary>
        /// Delegate definition for the Menu Item Return Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsMiReturnEventDelegate(object sender, OpsMenuItemEventArgs args);

        /// <summary>
        /// Menu Item Return Event
        /// </summary>
        public event OpsMiReturnEventDelegate OpsMiReturnEvent
        {
            add
            {
                // Registration with the base class comes first, matching the other add accessors;
                // keep this order consistent across events.
                SubscribeToEvent(OpsEventType.OpsMiReturn, this.OnOpsMiReturnEvent, value);
                // Same chaining rules as the void event: null start, duplicates run twice, and the
                // key must hold only OpsMiReturnEventDelegate.
                this._EventTable[OpsEventType.OpsMiReturn] = (OpsMiReturnEventDelegate)this._EventTable[OpsEventType.OpsMiReturn] + value;
            }
            remove
            {
                // Removes the last matching occurrence; an unknown handler is a no-op on the
                // chain.
                this._EventTable[OpsEventType.OpsMiReturn] = (OpsMiReturnEventDelegate)this._EventTable[OpsEventType.OpsMiReturn] - value;
                // Called even if the handler was not in the chain.
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiReturnEvent
        /// </summary>
        private EventProcessingInstruction OnOpsMiReturnEvent(object sender, EventMonitorArgs args)
        {
            // Single read of the chain avoids a race with remove.
            var opsMithis = (OpsMiReturnEventDelegate)_EventTable[OpsEventType.OpsMiReturn];
            // Null chain yields the default instruction; mismatched args arrive as null.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Actual Item Sold Event

        /// <summary>
        /// Delegate definition for the Item Sold Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsMiEventDelegate(object sender, OpsMenuItemEventArgs args);

        /// <summary>
        /// Actual item sold event
        /// </summary>
        public event OpsMiEventDelegate OpsMiEvent
        {
            add
            {
                // Registers the sold-item dispatcher before storing the handler.
                SubscribeToEvent(OpsEventType.OpsMi, this.OnOpsMiEvent, value);
                // A duplicate add makes the handler run twice for each sold item.
                this._EventTable[OpsEventType.OpsMi] = (OpsMiEventDelegate)this._EventTable[OpsEventType.OpsMi] + value;
            }
            remove
            {
                // Stores null once the last handler is removed.
                this._EventTable[OpsEventType.OpsMi] = (OpsMiEventDelegate)this._EventTable[OpsEventType.OpsMi] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiEvent
        /// </summary>
        private EventProcessingInstruction OnOpsMiEvent(object sender, EventMonitorArgs args)
        {
            // One read keeps check and invoke consistent.
            var opsMithis = (OpsMiEventDelegate)_EventTable[OpsEventType.OpsMi];
            // With several handlers, the last one decides how processing continues.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Cancelled Return Event

        /// <summary>
        /// Delegate for the OpsMiCancelledReturnEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction
            OpsMiCancelledReturnEventDelegate(object sender, OpsMenuItemEventArgs args);

        /// <summary>
        /// OpsMiCancelledReturnEvent extends OpsExtensibilityApplication.OpsEventType.OpsMiReturn 
        /// </summary>
        public event OpsMiCancelledReturnEventDelegate OpsMiCancelledReturnEvent
        {
            add
            {
                // Cancelled-return handlers use their own key, separate from OpsMiReturn, so
                // subscribing here does not receive plain return notifications.
                SubscribeToEvent(OpsEventType.OpsMiCancelledReturn, this.OnOpsMiCancelledReturnEvent, value);
                // The stored delegate type must stay OpsMiCancelledReturnEventDelegate or the cast
                // here and in the dispatcher throws.
                this._EventTable[OpsEventType.OpsMiCancelledReturn] = (OpsMiCancelledReturnEventDelegate)this._EventTable[OpsEventType.OpsMiCancelledReturn] + value;
            }
            remove
            {
                // Removal leaves null when no handlers remain.
                this._EventTable[OpsEventType.OpsMiCancelledReturn] = (OpsMiCancelledReturnEventDelegate)this._EventTable[OpsEventType.OpsMiCancelledReturn] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiCancelledReturnEvent
        /// </summary>
        private EventProcessingInstruction OnOpsMiCancelledReturnEvent(object sender, EventMonitorArgs args)
        {
            // Reads the cancelled-return chain once.
            var opsMithis = (OpsMiCancelledReturnEventDelegate)_EventTable[OpsEventType.OpsMiCancelledReturn];
            // The default instruction is returned when nobody is subscribed.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Cancelled Void Event

        /// <summary>
        /// Delegate for the OpsMiCancelledVoidEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsMiCancelledVoidEventDelegate(
            object sender,
            OpsMenuItemEventArgs args);

        /// <summary>
        /// OpsMiCancelledVoidEvent extends OpsExtensibilityApplication.OpsEventType.OpsMiVoid 
        /// </summary>
        public event OpsMiCancelledVoidEventDelegate OpsMiCancelledVoidEvent
        {
            add
            {
                // Cancelled-void handlers use a key distinct from OpsMiVoid.
                SubscribeToEvent(OpsEventType.OpsMiCancelledVoid, this.OnOpsMiCancelledVoidEvent, value);
                // Duplicates are kept and invoked once per add.
                this._EventTable[OpsEventType.OpsMiCancelledVoid] = (OpsMiCancelledVoidEventDelegate)this._EventTable[OpsEventType.OpsMiCancelledVoid] + value;
            }
            remove
            {
                // The last matching occurrence is removed.
                this._EventTable[OpsEventType.OpsMiCancelledVoid] = (OpsMiCancelledVoidEventDelegate)this._EventTable[OpsEventType.OpsMiCancelledVoid] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiCancelledVoidEvent
        /// </summary>
        private EventProcessingInstruction OnOpsMiCancelledVoidEvent(object sender, EventMonitorArgs args)
        {
            // A single read guards against concurrent removal.
            var opsMithis = (OpsMiCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsMiCancelledVoid];
            // Last handler's instruction wins; args of another type become null.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Cancelled OpsMi Event

        /// <summary>
        /// Delegate for the OpsMiCancelledEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Menu Item Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsMiCancelledEventDelegate(object sender, OpsMenuItemEventArgs args);

        /// <summary>
        /// OpsMiCancelledEvent event extends OpsExtensibilityApplication.OpsEventType.OpsMi 
        /// </summary>
        public event OpsMiCancelledEventDelegate OpsMiCancelledEvent
        {
            add
            {
                // Cancelled-item handlers use a key distinct from OpsMi.
                SubscribeToEvent(OpsEventType.OpsMiCancelled, this.OnOpsMiCancelledEvent, value);
                // The key must only ever hold OpsMiCancelledEventDelegate.
                this._EventTable[OpsEventType.OpsMiCancelled] = (OpsMiCancelledEventDelegate)this._EventTable[OpsEventType.OpsMiCancelled] + value;
            }
            remove
            {
                // An absent handler leaves the chain as it was.
                this._EventTable[OpsEventType.OpsMiCancelled] = (OpsMiCancelledEventDelegate)this._EventTable[OpsEventType.OpsMiCancelled] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsMiCancelledEvent
        /// </summary>
        private EventProcessingInstruction OnOpsMiCancelledEvent(object sender, EventMonitorArgs args)
        {
            // Reads the chain once before invoking.
            var opsMithis = (OpsMiCancelledEventDelegate)_EventTable[OpsEventType.OpsMiCancelled];
            // Returns the default instruction with no subscribers.
            return opsMithis != null ? opsMithis(sender, args as OpsMenuItemEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #endregion

        #region Base Discount Events

        #region OpsDsc Event

        /// <summary>
        /// Delegate definition for the Discount Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Discount Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsDscEventDelegate(
            object sender,
            OpsDiscountEventArgs args);

        /// <summary>
        /// Actual discount event
        /// </summary>
        public event OpsDscEventDelegate OpsDscEvent
        {
            add
            {
                // Discount events follow the same order: register first, then store.
                SubscribeToEvent(OpsEventType.OpsDsc, this.OnOpsDscEvent, value);
                // Discount handlers take OpsDiscountEventArgs; the key must only hold this
                // delegate type.
                this._EventTable[OpsEventType.OpsDsc] = (OpsDscEventDelegate)this._EventTable[OpsEventType.OpsDsc] + value;
            }
            remove
            {
                // Stores null once no discount handlers remain.
                this._EventTable[OpsEventType.OpsDsc] = (OpsDscEventDelegate)this._EventTable[OpsEventType.OpsDsc] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsDscEvent
        /// </summary>
        private EventProcessingInstruction OnOpsDscEvent(object sender, EventMonitorArgs args)
        {
            // One read keeps the null check and the call on the same chain.
            var opsDscthis = (OpsDscEventDelegate)_EventTable[OpsEventType.OpsDsc];
            // Monitor args that are not OpsDiscountEventArgs reach handlers as null.
            return opsDscthis != null ? opsDscthis(sender, args as OpsDiscountEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Preview Discount Event

        /// <summary>
        /// Delegate definition for the Preview Discount Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Discount Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction
            OpsDscPreviewEventDelegate(object sender, OpsDiscountEventArgs args);

        /// <summary>
        /// Preview discount event
        /// </summary>
        public event OpsDscPreviewEventDelegate OpsDscPreviewEvent
        {
            add
            {
                // Preview registration precedes storing the handler.
                SubscribeToEvent(OpsEventType.OpsDscPreview, this.OnOpsDscPreviewEvent, value);
                // Repeated adds make the preview handler run repeatedly.
                this._EventTable[OpsEventType.OpsDscPreview] = (OpsDscPreviewEventDelegate)this._EventTable[OpsEventType.OpsDscPreview] + value;
            }
            remove
            {
                // Same table as the other accessors; the missing "this." does not change the
                // target.
                _EventTable[OpsEventType.OpsDscPreview] = (OpsDscPreviewEventDelegate)this._EventTable[OpsEventType.OpsDscPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsDscPreviewEvent
        /// </summary>
        private EventProcessingInstruction OnOpsDscPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Reads the preview chain once.
            var opsDscthis = (OpsDscPreviewEventDelegate)_EventTable[OpsEventType.OpsDscPreview];
            // Only the last handler's instruction is returned to the terminal.
            return opsDscthis != null ? opsDscthis(sender, args as OpsDiscountEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Cancelled Void Discount Event

        /// <summary>
        /// Delegate for the OpsDscCancelledVoidEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Discount Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsDscCancelledVoidEventDelegate(
            object sender,
            OpsDiscountEventArgs args);

        /// <summary>
        /// OpsDscCancelledVoidEvent OpsExtensibilityApplication.OpsEventType.OpsDscVoid 
        /// </summary>
        public event OpsDscCancelledVoidEventDelegate OpsDscCancelledVoidEvent
        {
            add
            {
                // Cancelled-void discount handlers have their own key, separate from OpsDscVoid.
                SubscribeToEvent(OpsEventType.OpsDscCancelledVoid, this.OnOpsDscCancelledVoidEvent, value);
                // A wrong delegate type under this key makes the cast throw.
                this._EventTable[OpsEventType.OpsDscCancelledVoid] = (OpsDscCancelledVoidEventDelegate)this._EventTable[OpsEventType.OpsDscCancelledVoid] + value;
            }
            remove
            {
                // Removes one occurrence per call.
                this._EventTable[OpsEventType.OpsDscCancelledVoid] = (OpsDscCancelledVoidEventDelegate)this._EventTable[OpsEventType.OpsDscCancelledVoid] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsDscCancelledVoidEvent
        /// </summary>
        private EventProcessingInstruction OnOpsDscCancelledVoidEvent(object sender, EventMonitorArgs args)
        {
            // A single read avoids a race with unsubscribe.
            var opsDscthis = (OpsDscCancelledVoidEventDelegate)_EventTable[OpsEventType.OpsDscCancelledVoid];
            // The default instruction is returned for an empty chain.
            return opsDscthis != null ? opsDscthis(sender, args as OpsDiscountEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Cancelled Discount Event

        /// <summary>
        /// Delegate for the OpsDscCancelledEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Discount Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsDscCancelledEventDelegate(
            object sender,
            OpsDiscountEventArgs args);

        /// <summary>
        /// OpsDscCancelled OpsExtensibilityApplication.OpsEventType.OpsDsc 
        /// </summary>
        public event OpsDscCancelledEventDelegate OpsDscCancelledEvent
        {
            add
            {
                // Cancelled discount uses a key distinct from OpsDsc.
                SubscribeToEvent(OpsEventType.OpsDscCancelled, this.OnOpsDscCancelledEvent, value);
                // Duplicates are preserved in the chain.
                this._EventTable[OpsEventType.OpsDscCancelled] = (OpsDscCancelledEventDelegate)this._EventTable[OpsEventType.OpsDscCancelled] + value;
            }
            remove
            {
                // Null is stored after the final removal.
                this._EventTable[OpsEventType.OpsDscCancelled] = (OpsDscCancelledEventDelegate)this._EventTable[OpsEventType.OpsDscCancelled] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsDscCancelledEvent
        /// </summary>
        private EventProcessingInstruction OnOpsDscCancelledEvent(object sender, EventMonitorArgs args)
        {
            // Reads the chain once.
            var opsDscthis = (OpsDscCancelledEventDelegate)_EventTable[OpsEventType.OpsDscCancelled];
            // The last handler decides the instruction.
            return opsDscthis != null ? opsDscthis(sender, args as OpsDiscountEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Void Discount Event

        /// <summary>
        /// Delegate for the OpsDscVoidEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Discount Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsDscVoidEventDelegate(object sender, OpsDiscountEventArgs args);

        /// <summary>
        /// OpsDscVoidEvent event will indicate that a discount has been voided 
        /// </summary>
        public event OpsDscVoidEventDelegate OpsDscVoidEvent
        {
            add
            {
                // Registers the void-discount dispatcher before storing the handler.
                SubscribeToEvent(OpsEventType.OpsDscVoid, this.OnOpsDscVoidEvent, value);
                // The key must hold only OpsDscVoidEventDelegate.
                this._EventTable[OpsEventType.OpsDscVoid] = (OpsDscVoidEventDelegate)this._EventTable[OpsEventType.OpsDscVoid] + value;
            }
            remove
            {
                // An unknown handler leaves the chain unchanged.
                this._EventTable[OpsEventType.OpsDscVoid] = (OpsDscVoidEventDelegate)this._EventTable[OpsEventType.OpsDscVoid] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsDscVoidEvent
        /// </summary>
        private EventProcessingInstruction OnOpsDscVoidEvent(object sender, EventMonitorArgs args)
        {
            // One read of the chain.
            var opsDscthis = (OpsDscVoidEventDelegate)_EventTable[OpsEventType.OpsDscVoid];
            // Args of another type arrive as null.
            return opsDscthis != null ? opsDscthis(sender, args as OpsDiscountEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Void Preview Event

        /// <summary>
        /// Delegate for OpsDscVoidPreviewEvent
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Discount Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction
            OpsDscVoidPreviewEventDelegate(object sender, OpsDiscountEventArgs args);

        /// <summary>
        /// OpsDscVoidPreviewEvent event will indicate that a discount is about to be voided 
        /// </summary>
        public event OpsDscVoidPreviewEventDelegate OpsDscVoidPreviewEvent
        {
            add
            {
                // Void-preview registration comes first, like the other events.
                SubscribeToEvent(OpsEventType.OpsDscVoidPreview, this.OnOpsDscVoidPreviewEvent, value);
                // Each add appends, so duplicates run twice.
                this._EventTable[OpsEventType.OpsDscVoidPreview] = (OpsDscVoidPreviewEventDelegate)this._EventTable[OpsEventType.OpsDscVoidPreview] + value;
            }
            remove
            {
                // Removes the last matching occurrence.
                this._EventTable[OpsEventType.OpsDscVoidPreview] = (OpsDscVoidPreviewEventDelegate)this._EventTable[OpsEventType.OpsDscVoidPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsDscVoidPreviewEvent
        /// </summary>
        private EventProcessingInstruction OnOpsDscVoidPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Reads the chain once before the null check.
            var opsDscthis = (OpsDscVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsDscVoidPreview];
            // Returns the default instruction with no subscribers.
            return opsDscthis != null ? opsDscthis(sender, args as OpsDiscountEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #endregion

        #region Base Service Events

        #region Service Event

        /// <summary>
        /// Delegate Definition for the OpsSvc Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Service Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsSvcEventDelegate(object sender, OpsSvcEventArgs args);

        /// <summary>
        /// OpsSvc event
        /// </summary>
        public event OpsSvcEventDelegate OpsSvcEvent
        {
            add
            {
                // Service-charge events use OpsSvcEventArgs and the same register-then-store
                // order.
                SubscribeToEvent(OpsEventType.OpsSvc, this.OnOpsSvcEvent, value);
                // The key must only hold OpsSvcEventDelegate.
                this._EventTable[OpsEventType.OpsSvc] = (OpsSvcEventDelegate)this._EventTable[OpsEventType.OpsSvc] + value;
            }
            remove
            {
                // Stores null when the last service handler leaves.
                this._EventTable[OpsEventType.OpsSvc] = (OpsSvcEventDelegate)this._EventTable[OpsEventType.OpsSvc] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsSvcEvent
        /// </summary>
        private EventProcessingInstruction OnOpsSvcEvent(object sender, EventMonitorArgs args)
        {
            // A single read keeps the check and the call consistent.
            var opssvcthis = (OpsSvcEventDelegate)_EventTable[OpsEventType.OpsSvc];
            // Only the last handler's instruction is returned.
            return opssvcthis != null ? opssvcthis(sender, args as OpsSvcEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Service Preview Event

        /// <summary>
        /// Delegate definition for the Preview Service Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Service Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsSvcPreviewEventDelegate(object sender, OpsSvcEventArgs args);

        /// <summary>
        /// OpsSvcPreview event
        /// </summary>
        public event OpsSvcPreviewEventDelegate OpsSvcPreviewEvent
        {
            add
            {
                // Preview service registration precedes storing the handler.
                SubscribeToEvent(OpsEventType.OpsSvcPreview, this.OnOpsSvcPreviewEvent, value);
                // Duplicate adds cause duplicate invocations.
                this._EventTable[OpsEventType.OpsSvcPreview] = (OpsSvcPreviewEventDelegate)this._EventTable[OpsEventType.OpsSvcPreview] + value;
            }
            remove
            {
                // Removing an absent handler is a no-op on the chain.
                this._EventTable[OpsEventType.OpsSvcPreview] = (OpsSvcPreviewEventDelegate)this._EventTable[OpsEventType.OpsSvcPreview] - value;
                UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsSvcPreviewEvent
        /// </summary>
        private EventProcessingInstruction OnOpsSvcPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Reads the preview chain once.
            var opssvcthis = (OpsSvcPreviewEventDelegate)_EventTable[OpsEventType.OpsSvcPreview];
            // Non-service args reach handlers as null.
            return opssvcthis != null ? opssvcthis(sender, args as OpsSvcEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Service Void Event

        /// <summary>
        /// Delegate definition for the Void Service Event
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Service Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsSvcVoidEventDelegate(object sender, OpsSvcEventArgs args);

        /// <summary>
        /// OpsSvcVoidEvent
        /// </summary>
        public event OpsSvcVoidEventDelegate OpsSvcVoidEvent
        {
            add
            {
                // The explicit "this." calls the same base method as the other accessors.
                this.SubscribeToEvent(OpsEventType.OpsSvcVoid, this.OnOpsSvcVoidEvent, value);
                // The key must hold only OpsSvcVoidEventDelegate.
                this._EventTable[OpsEventType.OpsSvcVoid] = (OpsSvcVoidEventDelegate)this._EventTable[OpsEventType.OpsSvcVoid] + value;
            }
            remove
            {
                // One occurrence is removed per call.
                this._EventTable[OpsEventType.OpsSvcVoid] = (OpsSvcVoidEventDelegate)this._EventTable[OpsEventType.OpsSvcVoid] - value;
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsSvcVoidEvent
        /// </summary>
        private EventProcessingInstruction OnOpsSvcVoidEvent(object sender, EventMonitorArgs args)
        {
            // A single read guards against concurrent removal.
            var opssvvthis = (OpsSvcVoidEventDelegate)_EventTable[OpsEventType.OpsSvcVoid];
            // The default instruction is returned for an empty chain.
            return opssvvthis != null ? opssvvthis(sender, args as OpsSvcEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #region Service Void Preview Event

        /// <summary>
        /// Delegate definition for the Preview Void Service Event.
        /// </summary>
        /// <param name="sender">Origin of this Event</param>
        /// <param name="args">Service Event Arguments</param>
        /// <returns>The instruction flow after processing this event</returns>
        public delegate EventProcessingInstruction OpsSvcVoidPreviewEventDelegate(object sender, OpsSvcEventArgs args);

        /// <summary>
        /// OpsSvcVoidPreviewEvent
        /// </summary>
        public event OpsSvcVoidPreviewEventDelegate OpsSvcVoidPreviewEvent
        {
            add
            {
                // Registers the void-preview service dispatcher first.
                this.SubscribeToEvent(OpsEventType.OpsSvcVoidPreview, this.OnOpsSvcVoidPreviewEvent, value);
                // Each add appends another invocation.
                this._EventTable[OpsEventType.OpsSvcVoidPreview] = (OpsSvcVoidPreviewEventDelegate)this._EventTable[OpsEventType.OpsSvcVoidPreview] + value;
            }
            remove
            {
                // Null is stored after the final handler is removed.
                this._EventTable[OpsEventType.OpsSvcVoidPreview] = (OpsSvcVoidPreviewEventDelegate)this._EventTable[OpsEventType.OpsSvcVoidPreview] - value;
                this.UnsubscribeFromEvent(value);
            }
        }

        /// <summary>
        /// Event Delegate for OpsExtensibilityApplication.OpsSvcVoidPreviewEvent
        /// </summary>
        private EventProcessingInstruction OnOpsSvcVoidPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Reads the chain once.
            var opssvvthis = (OpsSvcVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsSvcVoidPreview];
            // The last handler's instruction decides how processing continues.
            return opssvvthis != null ? opssvvthis(sender, args as OpsSvcEventArgs) : default(EventProcessingInstruction);
        }
        #endregion

        #endregion

        #endregion
    }
}
