/*
 * Event arguments for a system cancel of an order, exposing a check header and a check detail
 * accessor as public fields. The constructor starts with the final cancel event type, and SetEvent
 * and SetPreviewEvent switch the same instance between the final and preview types.
 */
using Elmetor.PosCore.Extensibility;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsSystemCancelOrderEventArgs : OpsVoidCheckEventArgsBase {
        /// <summary>
        /// Public fields rather than properties; nothing in this class assigns them, so they stay
        /// null until set from outside.
        /// </summary>
        public OpsCheckHeader CheckHeader;
        public ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, CheckDetailItem, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> CheckDetail;
        public OpsSystemCancelOrderEventArgs() : 
                base(OpsEventType.OpsSystemCancelOrderEvent, false) {
        }
        public override string EventName {
            get {
                return "System Cancel Order";
            }
        }
        /// <summary>
        /// Restores the final event type after SetPreviewEvent has been used.
        /// </summary>
        public override void SetEvent() {
            this.EventType = OpsEventType.OpsSystemCancelOrderEvent;
        }
        public override void SetPreviewEvent() {
            // The preview type is kept apart from OpsSystemCancelOrderEvent so handlers can tell a preview
            // from the final cancel.
            this.EventType = OpsEventType.OpsSystemCancelOrderPreviewEvent;
        }
    }
}
