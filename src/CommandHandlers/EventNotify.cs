using System;
using System.IO;
using System.Reflection;
using Elmetor.LES.EGateway;
using Elmetor.Ops.EventNotificationHandlers;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Reads an event name from an incoming datagram, builds the matching notification by name, and
    /// passes it to a handler whose class name ends in "Handler".
    /// </summary>
    internal class EventNotify : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee() { return true; }
        protected override bool AllowedWithNoTransaction() { return true; }
        protected override bool AllowedWithNoOperator() { return true; }
        protected override CommandResult AllowCommand() { return CommandResult.Success; }

        protected override CommandResult RunCommand()
        {
            /* Data is a NetDatagram object that was received and deserialized from messaging
            * In turn we need to deserialize an EventNotifyBase object from the data
            */
            var messageDg = InitiatingCommand.Data as NetDatagram;
            // Any other payload is ignored and the command still reports success.
            if (messageDg != null)
            {
                var eventName = string.Empty;
                try
                {
                    /* So here we have a string which can tell us what type of EventNotifyBase object we have
                    * event name will come in the format of Elmetor.PosCore.EventNotifications.TestEventNotify
                    * First we will create the class and call Deserialize() and then
                    * We will instantiate a handler given the event name string with Handler at the end eg. 
                    * Elmetor.Ops.EventNotificationHandlers.TestEventNotifyHandler() and call HandleNotification() on it.
                    */
                    var ms = new MemoryStream(messageDg.mData, messageDg.mOffset, messageDg.mLength);
                    // The name is read first, and the same stream is then handed on, so the
                    // notification's own fields must follow the name in the payload.
                    MemoryStreamSerializer.Deserialize(ms, ref eventName);
                    EventNotifyBase eventNotificationObject;
                    var searchString = "Elmetor.PosCore.EventNotifications." + eventName;
                    // Constructors that have already been found are cached under their full type
                    // name, so the reflection lookup by name happens once per type.
                    if (_typeCache.ContainsKey(searchString))
                    {
                        eventNotificationObject = _typeCache[searchString].Invoke(new object[0]) as EventNotifyBase;
                    }
                    else
                    {
                        // Types are looked up only in the executing assembly; a name that does not
                        // resolve to an EventNotifyBase yields null and the event is dropped
                        // without logging.
                        eventNotificationObject = Assembly.GetExecutingAssembly().CreateInstance(searchString) as EventNotifyBase;
                        if (eventNotificationObject != null)
                        {
                            // The cache stores the parameterless constructor, so notification and
                            // handler types need one for the cached path to work.
                            _typeCache.Add(searchString, eventNotificationObject.GetType().GetConstructor(Type.EmptyTypes));
                        }
                    }
                    if (eventNotificationObject != null)
                    {
                        eventNotificationObject.Deserialize(ms);
                        // Handler types must be named after the event with "Handler" appended, in
                        // the Ops event notification handlers namespace.
                        searchString = "Elmetor.Ops.EventNotificationHandlers." + eventName + "Handler";
                        EventNotificationHandlerBase eventNotificationHandler;
                        if (_typeCache.ContainsKey(searchString))
                        {
                            eventNotificationHandler = _typeCache[searchString].Invoke(new object[0]) as EventNotificationHandlerBase;
                        }
                        else
                        {
                            eventNotificationHandler = Assembly.GetExecutingAssembly().CreateInstance(searchString) as EventNotificationHandlerBase;
                            if (eventNotificationHandler != null)
                            {
                                _typeCache.Add(searchString, eventNotificationHandler.GetType().GetConstructor(Type.EmptyTypes));
                            }
                        }
                        if (eventNotificationHandler != null)
                        {
                            eventNotificationHandler.HandleNotification(eventNotificationObject, this);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged; the event name is included if it was read before
                    // the failure, and the command still returns success.
                    OpsLogger.LogAlways(String.Format("EventNotify Command. Caught Exception {0} - EVENT {1}", e.ToString(), eventName));
                }
            }
            return CommandResult.Success;
        }
    }
}
