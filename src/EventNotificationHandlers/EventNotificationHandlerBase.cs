namespace Elmetor.Ops.EventNotificationHandlers
{
    using Elmetor.Ops.CommandHandlers;
    using Elmetor.PosCore.Common;

    /// <summary>
    /// Base class for all classes that handle Events produced by the TimedActionService
    /// </summary>
    internal class EventNotificationHandlerBase
    {
        /// <summary>
        /// Entry point for handling Event notifications.
        /// </summary>
        internal virtual EventNotifyStatus HandleNotification(
            EventNotifyBase evt, 
            CommandHandlerBase initiatingCommandHandler)
        {
            return EventNotifyStatus.NoProcessing;
        }
    }
}
