using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Elmetor.Portability;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{
    /// <summary>
    /// Must be derirved by the Presentation layer of OPS Extensibility and its must NOT implement a constructor. 
    /// Instance Methods in the derived class can refer to the accessor properties declared above to gain access 
    /// to other parts of the framework. 
    /// </summary>
    public abstract partial class OpsExtensibilityApplication : ExtensibilityAssemblyBase
    {
        /// <summary>
        /// The environment is built from the same context passed to the base class, and every
        /// accessor property below reads through it, so none of them can be used before this line
        /// runs.
        /// </summary>
        public OpsExtensibilityApplication(IExecutionContext context) : base(context)
        {
            _OpsExtensibilityEnvironment = new OpsExtensibilityEnvironment(context);
        }

        /// <summary>
        /// Platform independent environment of the OPS Extensibility Framework.
        /// </summary>
        public OpsExtensibilityEnvironment OpsExtensibilityEnvironment
        {
            get { return _OpsExtensibilityEnvironment; }
        }

        private OpsExtensibilityEnvironment _OpsExtensibilityEnvironment;

        /// <summary>
        /// Provides access to top level and other Smart String property bindings. 
        /// </summary>
        public SafeDictionary<string, BindableValue<string>> StringPropertyBag
        {
            get { return _OpsExtensibilityEnvironment.StringPropertyBag; }
        }

        /// <summary>
        /// Provides access to top level and other Smart Object property bindings.
        /// </summary>
        public SafeDictionary<string, BindableValue<object>> ObjectPropertyBag
        {
            get { return _OpsExtensibilityEnvironment.ObjectPropertyBag; }
        }

        /// <summary>
        /// Provides access to the Logger. Messages written using this property will be traced to OPS.log file in the 
        /// Elmetor\Simphony\WebServer\log directory. 
        /// </summary>
        public ExtensibilityAppLogger Logger
        {
            get { return _OpsExtensibilityEnvironment.Logger; }
        }

        /// <summary>
        /// Provides access to remote logger and would log the message into LOCAL_REPORTING package 
        /// called SIMPHONY_EXTENSIBILITY_APPS
        /// </summary>
        public RemoteLogger RemoteLogger
        {
            get { return _OpsExtensibilityEnvironment.RemoteLogger; }
        }

        /// <summary>
        /// Provides access to the OPS context. 
        /// </summary>
        public OpsContext OpsContext
        {
            get { return _OpsExtensibilityEnvironment.OpsContext; }
        }

        /// <summary>
        /// The datastore facility allows applications to share key value pairs across 
        /// multiple instances/deployments of the extensibility application. 
        /// </summary>
        public Elmetor.PosCore.Extensibility.DataStore.DataStoreClient DataStore
        {
            get { return _OpsExtensibilityEnvironment.DataStore; }
        }

        /// <summary>
        /// Provides access to a Cache of weakly typed values. Objects in this cache are subject to being garbage  
        /// collected after each notional event.
        /// </summary>
        public Hashtable EventCache
        {
            get { return _OpsExtensibilityEnvironment.EventCache; }
        }

        public Hashtable GlobalApplicationCache
        {
            get { return _OpsExtensibilityEnvironment.GlobalApplicationCache; }
        }

        /// <summary>
        /// Application Name. This is caters to the plaforms that supports the extensibility framework. 
        /// Currently it means OPS.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                // Environment here is the inherited member, not System.Environment, which has no
                // Name property.
                return Environment.Name;
            }
        }

        /// <summary>
        /// Used to convert the legacy property bag represented in XML to an instance of IPropertyBag.
        /// This can be used to categorize property bag content in some CCTV and Audit Journals
        /// </summary>
        public object XmlToObject(string xml)
        {
            return Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(xml);
        }

        /// <summary>
        /// Used to convert the legacy property bag represented in XML to an instance of the types defined in 
        /// ELMETOR.Ops.Extensibility.Ops.dll. This can be used to categorize property bag content in some CCTV and 
        /// Audit Journals. 
        /// </summary>
        public T XmlToObject<T>(string xml)
        {
            // The result is cast directly. If the XML holds another type, this throws
            // InvalidCastException. If the result is null and T is a reference type, null is
            // returned.
            return (T)Elmetor.PosCore.Common.Classes.Serializer.XmlToObject(xml);
        }

        /// <summary>
        /// Used to convert the legacy property bag to its XML representation.
        /// This can be used to categorize property bag content in CCTV and Audit Journals. 
        /// </summary>
        public string ObjectToXml(object obj)
        {
            return Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(obj);
        }

        #region Extensibility Event Handlers

        #region Event Wrapper Methods
        /// <summary>
        /// Is used internally to track subscriptions
        /// </summary>
        void SubscribeToEvent(OpsEventType event_type, EventMonitorDelegate extensionDelegate, Delegate wrapperDelegate)
        {
            // Subscriptions are keyed by the caller's delegate. Adding the same delegate again
            // skips the environment call, so the wrapper is registered with the environment at
            // most once per key, but the add accessor still combines the delegate into _EventTable
            // a second time and it then runs twice per event.
            if (_EventSubscriptions.ContainsKey(wrapperDelegate) == false)
            {
                _EventSubscriptions.Add(wrapperDelegate, new EventInfo(event_type, extensionDelegate));

                // The environment is given the private On... wrapper, not the caller's delegate,
                // and the event is named by the enum member's ToString(), so renaming an
                // OpsEventType member changes the name passed to the environment.
                Environment.SubscribeToEvent(event_type.ToString(), extensionDelegate);
            }
        }

        /// <summary>
        /// Tracks each of the given subscribers as SubscribeToEvent above does for one.
        /// </summary>
        void SubscribeToEvent(OpsEventType event_type, EventMonitorDelegate extensionDelegate, Delegate[] wrapperDelegates)
        {
            foreach (Delegate wrapperDelegate in wrapperDelegates)
            {
                SubscribeToEvent(event_type, extensionDelegate, wrapperDelegate);
            }
        }

        /// <summary>
        /// Is used internally to track unsubscriptions
        /// </summary>
        void UnsubscribeFromEvent(Delegate wrapperDelegate)
        {
            if (_EventSubscriptions.ContainsKey(wrapperDelegate))
            {
                EventInfo event_info = _EventSubscriptions[wrapperDelegate];

                // The stored underlying delegate is passed back rather than a new one, so the
                // environment receives the same wrapper that was registered for this key.
                Environment.UnSubscribeFromEvent(event_info.Type.ToString(), event_info.UnderlyingDelegate);

                // Removing the key means a later add of the same delegate registers with the
                // environment again. If a delegate was added twice and removed once, this drops
                // the environment registration while one copy stays in _EventTable, so that copy
                // no longer fires.
                _EventSubscriptions.Remove(wrapperDelegate);
            }
        }

        /// <summary>
        /// Used internally by the framework
        /// </summary>
        void UnsubscribeFromAllEvents()
        {
            // The dictionary is only read inside the loop and cleared afterwards, because removing
            // entries during a foreach over a Dictionary throws InvalidOperationException.
            foreach (KeyValuePair<Delegate, EventInfo> kvp in _EventSubscriptions)
            {
                Environment.UnSubscribeFromEvent(kvp.Value.Type.ToString(), kvp.Value.UnderlyingDelegate);
            }

            // _EventTable is not cleared here, so combined delegates stay in it, but with no
            // environment registration they are no longer invoked.
            _EventSubscriptions.Clear();
        }
        #endregion

        /// <summary>
        /// Maps each OpsEventType to the combined multicast delegate for that event. A missing key
        /// reads as null, and casting null to a delegate type gives null, so the first add combines
        /// null with value and stores value alone. Removing the last handler stores null and leaves
        /// the key in place.
        /// </summary>
        private Hashtable _EventTable = new Hashtable();

        /// <summary>
        /// Maps the caller's delegate to its event type and the wrapper registered with the
        /// environment, so that remove and UnsubscribeFromAllEvents can find what to unregister.
        /// </summary>
        private Dictionary<Delegate, EventInfo> _EventSubscriptions = new Dictionary<Delegate, EventInfo>();

        #region OpsSignInPreview 'Handler'
        /// <summary>
        /// Fires when ever a SignIn transaction is about to be recorded. 
        /// </summary>
        public event OpsSignInPreviewEventDelegate OpsSignInPreviewEvent
        {
            // The environment subscription is made before the delegate is combined into
            // _EventTable. Until the second line runs, the wrapper finds no handler and returns
            // ContinueAsIs.
            add
            {
                SubscribeToEvent(OpsEventType.OpsSignInPreviewEvent, OnOpsSignInPreviewEvent, value);
                _EventTable[OpsEventType.OpsSignInPreviewEvent] = (OpsSignInPreviewEventDelegate)_EventTable[OpsEventType.OpsSignInPreviewEvent] + value;
            }

            // The delegate is taken out of _EventTable before the environment subscription is
            // dropped. Removing a delegate that was never added leaves the table unchanged, and
            // UnsubscribeFromEvent ignores it.
            remove
            {
                _EventTable[OpsEventType.OpsSignInPreviewEvent] = (OpsSignInPreviewEventDelegate)_EventTable[OpsEventType.OpsSignInPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsSignInPreviewEvent(object sender, EventMonitorArgs args)
        {
            // Copying the table entry to a local means a remove running between the null check and
            // the call cannot make the call fail on null.
            OpsSignInPreviewEventDelegate temp_delegate_reference =
                (OpsSignInPreviewEventDelegate)_EventTable[OpsEventType.OpsSignInPreviewEvent];

            if (temp_delegate_reference != null)
            {
                // With a multicast delegate every subscriber runs, but only the last subscriber's
                // EventProcessingInstruction is returned. If args is not of the cast type, the as
                // cast passes null to the handlers.
                return temp_delegate_reference(sender, args as OpsSignInPreviewEventArgs);
            }
            else
            {
                // With no handler subscribed, the event is not changed or stopped.
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsSignIn 'Handler'
        /// <summary>
        /// Fires when ever a SignIn transaction is completed. 
        /// </summary>
        public event OpsSignInEventDelegate OpsSignInEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSignInEvent, OnOpsSignInEvent, value);
                _EventTable[OpsEventType.OpsSignInEvent] = (OpsSignInEventDelegate)_EventTable[OpsEventType.OpsSignInEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsSignInEvent] = (OpsSignInEventDelegate)_EventTable[OpsEventType.OpsSignInEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsSignInEvent(object sender, EventMonitorArgs args)
        {
            OpsSignInEventDelegate temp_delegate_reference =
                (OpsSignInEventDelegate)_EventTable[OpsEventType.OpsSignInEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsSignInPreviewEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsSignOutPreview 'Handler'
        /// <summary>
        /// Fires when ever a SignOut transaction is about to be recorded. 
        /// This event maps to the System.Activity.SignOut by Sks event in V2.4 and earlier versions.  
        /// </summary>
        public event OpsSignOutPreviewEventDelegate OpsSignOutPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSignOutPreviewEvent, OnOpsSignOutPreviewEvent, value);
                _EventTable[OpsEventType.OpsSignOutPreviewEvent] = (OpsSignOutPreviewEventDelegate)_EventTable[OpsEventType.OpsSignOutPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsSignOutPreviewEvent] = (OpsSignOutPreviewEventDelegate)_EventTable[OpsEventType.OpsSignOutPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsSignOutPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsSignOutPreviewEventDelegate temp_delegate_reference =
                (OpsSignOutPreviewEventDelegate)_EventTable[OpsEventType.OpsSignOutPreviewEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsSignOutPreviewEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsSignOut 'Handler'
        /// <summary>
        /// Fires when ever a SignOut transaction is completed. 
        /// </summary>
        public event OpsSignOutEventDelegate OpsSignOutEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsSignOutEvent, OnOpsSignOutEvent, value);
                _EventTable[OpsEventType.OpsSignOutEvent] = (OpsSignOutEventDelegate)_EventTable[OpsEventType.OpsSignOutEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsSignOutEvent] = (OpsSignOutEventDelegate)_EventTable[OpsEventType.OpsSignOutEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsSignOutEvent(object sender, EventMonitorArgs args)
        {
            OpsSignOutEventDelegate temp_delegate_reference =
                (OpsSignOutEventDelegate)_EventTable[OpsEventType.OpsSignOutEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsSignOutPreviewEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsClock 'Handler'
        public event OpsClockEventDelegate OpsClockEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsClockEvent, OnOpsClockEvent, value);
                _EventTable[OpsEventType.OpsClockEvent] = (OpsClockEventDelegate)_EventTable[OpsEventType.OpsClockEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsClockEvent] = (OpsClockEventDelegate)_EventTable[OpsEventType.OpsClockEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsClockEvent(object sender, EventMonitorArgs args)
        {
            OpsClockEventDelegate temp_delegate_reference =
                (OpsClockEventDelegate)_EventTable[OpsEventType.OpsClockEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsClockEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsClockInPreview 'Handler'
        /// <summary>
        /// Fires when ever a ClockIn transaction is about to be recorded. 
        /// </summary>
        public event OpsClockInPreviewEventDelegate OpsClockInPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsClockInPreviewEvent, OnOpsClockInPreviewEvent, value);
                _EventTable[OpsEventType.OpsClockInPreviewEvent] = (OpsClockInPreviewEventDelegate)_EventTable[OpsEventType.OpsClockInPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsClockInPreviewEvent] = (OpsClockInPreviewEventDelegate)_EventTable[OpsEventType.OpsClockInPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsClockInPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsClockInPreviewEventDelegate temp_delegate_reference =
                (OpsClockInPreviewEventDelegate)_EventTable[OpsEventType.OpsClockInPreviewEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsClockEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsClockIn 'Handler'
        /// <summary>
        /// Fires when ever a ClockIn transaction is completed. 
        /// </summary>
        public event OpsClockInEventDelegate OpsClockInEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsClockInEvent, OnOpsClockInEvent, value);
                _EventTable[OpsEventType.OpsClockInEvent] = (OpsClockInEventDelegate)_EventTable[OpsEventType.OpsClockInEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsClockInEvent] = (OpsClockInEventDelegate)_EventTable[OpsEventType.OpsClockInEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsClockInEvent(object sender, EventMonitorArgs args)
        {
            OpsClockInEventDelegate temp_delegate_reference =
                (OpsClockInEventDelegate)_EventTable[OpsEventType.OpsClockInEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsClockEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsClockOutPreview 'Handler'
        /// <summary>
        /// Fires when ever a ClockOut transaction is about to be recorded. 
        /// </summary>
        public event OpsClockOutPreviewEventDelegate OpsClockOutPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsClockOutPreviewEvent, OnOpsClockOutPreviewEvent, value);
                _EventTable[OpsEventType.OpsClockOutPreviewEvent] = (OpsClockOutPreviewEventDelegate)_EventTable[OpsEventType.OpsClockOutPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsClockOutPreviewEvent] = (OpsClockOutPreviewEventDelegate)_EventTable[OpsEventType.OpsClockOutPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsClockOutPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsClockOutPreviewEventDelegate temp_delegate_reference =
                (OpsClockOutPreviewEventDelegate)_EventTable[OpsEventType.OpsClockOutPreviewEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsClockEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsClockOut 'Handler'
        /// <summary>
        /// Fires when ever a ClockOut transaction is completed. 
        /// </summary>
        public event OpsClockOutEventDelegate OpsClockOutEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsClockOutEvent, OnOpsClockOutEvent, value);
                _EventTable[OpsEventType.OpsClockOutEvent] = (OpsClockOutEventDelegate)_EventTable[OpsEventType.OpsClockOutEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsClockOutEvent] = (OpsClockOutEventDelegate)_EventTable[OpsEventType.OpsClockOutEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsClockOutEvent(object sender, EventMonitorArgs args)
        {
            OpsClockOutEventDelegate temp_delegate_reference =
                (OpsClockOutEventDelegate)_EventTable[OpsEventType.OpsClockOutEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsClockEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsAsciiDataPreview 'Handler'
        /// <summary>
        /// Fires when ever a ASCII Data Command transaction is about to be recorded. 
        /// </summary>
        public event OpsAsciiDataPreviewEventDelegate OpsAsciiDataPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsAsciiDataPreviewEvent, OnOpsAsciiDataPreviewEvent, value);
                _EventTable[OpsEventType.OpsAsciiDataPreviewEvent] = (OpsAsciiDataPreviewEventDelegate)_EventTable[OpsEventType.OpsAsciiDataPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsAsciiDataPreviewEvent] = (OpsAsciiDataPreviewEventDelegate)_EventTable[OpsEventType.OpsAsciiDataPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsAsciiDataPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsAsciiDataPreviewEventDelegate temp_delegate_reference =
                (OpsAsciiDataPreviewEventDelegate)_EventTable[OpsEventType.OpsAsciiDataPreviewEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsCommandPreviewEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsAsciiData 'Handler'
        /// <summary>
        /// Fires when ever a ASCII Data Command transaction is completed. 
        /// </summary>
        public event OpsAsciiDataEventDelegate OpsAsciiDataEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsAsciiDataEvent, OnOpsAsciiDataEvent, value);
                _EventTable[OpsEventType.OpsAsciiDataEvent] = (OpsAsciiDataEventDelegate)_EventTable[OpsEventType.OpsAsciiDataEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsAsciiDataEvent] = (OpsAsciiDataEventDelegate)_EventTable[OpsEventType.OpsAsciiDataEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsAsciiDataEvent(object sender, EventMonitorArgs args)
        {
            OpsAsciiDataEventDelegate temp_delegate_reference =
                (OpsAsciiDataEventDelegate)_EventTable[OpsEventType.OpsAsciiDataEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsCommandEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion
        
        #region OpsMiVoidPreview 'Handler'
        /// <summary>
        /// Fires when ever a V1.x ELMETOR-specific PLU or a V2.x Orderable Item/Modifier MultiOrderable Item is about to be voided. 
        /// </summary>
        public event OpsMiVoidPreviewEventDelegate OpsMiVoidPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsMiVoidPreviewEvent, OnOpsMiVoidPreviewEvent, value);
                _EventTable[OpsEventType.OpsMiVoidPreviewEvent] = (OpsMiVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsMiVoidPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsMiVoidPreviewEvent] = (OpsMiVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsMiVoidPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsMiVoidPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsMiVoidPreviewEventDelegate temp_delegate_reference =
                (OpsMiVoidPreviewEventDelegate)_EventTable[OpsEventType.OpsMiVoidPreviewEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsMenuItemEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsMiReturnPreview 'Handler'
        /// <summary>
        /// Fires when ever a V1.x ELMETOR-specific PLU or a V2.x Orderable Item/Modifier MultiOrderable Item is about to be returned. 
        /// </summary>
        public event OpsMiReturnPreviewEventDelegate OpsMiReturnPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsMiReturnPreviewEvent, OnOpsMiReturnPreviewEvent, value);
                _EventTable[OpsEventType.OpsMiReturnPreviewEvent] = (OpsMiReturnPreviewEventDelegate)_EventTable[OpsEventType.OpsMiReturnPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsMiReturnPreviewEvent] = (OpsMiReturnPreviewEventDelegate)_EventTable[OpsEventType.OpsMiReturnPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }


        EventProcessingInstruction OnOpsMiReturnPreviewEvent(object sender, EventMonitorArgs args)
        {
            OpsMiReturnPreviewEventDelegate temp_delegate_reference =
                (OpsMiReturnPreviewEventDelegate)_EventTable[OpsEventType.OpsMiReturnPreviewEvent];

            if (temp_delegate_reference != null)
            {
                return temp_delegate_reference(sender, args as OpsMenuItemEventArgs);
            }
            else
            {
                return EventProcessingInstruction.ContinueAsIs;
            }
        }
        #endregion

        #region OpsMiPreview 'Handler'
        /// <summary>
        /// Fires when ever a V1.x ELMETOR-specific PLU or a V2.x Orderable Item/Modifier MultiOrderable Item is about to be recorded. 
        /// </summary>
        public event OpsMiPreviewEventDelegate OpsMiPreviewEvent
        {
            add
            {
                SubscribeToEvent(OpsEventType.OpsMiPreviewEvent, OnOpsMiPreviewEvent, value);
                _EventTable[OpsEventType.OpsMiPreviewEvent] = (OpsMiPreviewEventDelegate)_EventTable[OpsEventType.OpsMiPreviewEvent] + value;
            }

            remove
            {
                _EventTable[OpsEventType.OpsMiPreviewEvent] = (OpsMiPreviewEventDelegate)_EventTable[OpsEventType.OpsMiPreviewEvent] - value;
                UnsubscribeFromEvent(value);
            }
        }
        #endregion
        #endregion

        #region Utilities

        /// <summary>
        /// Checks that the hand-wired events match the OpsEventType enum in both directions.
        /// Failures go to the UI through ShowError and are never rethrown, so startup carries on
        /// after a mismatch.
        /// </summary>
        internal static void VerifyAutoGeneration(OpsContext opsContext)
        {
            try
            {
                // Every listed type starts in this set, and each one matched by an enum member is
                // removed. Whatever is left is listed but has no enum member.
                UniqueSet<OpsEventType> generated = new UniqueSet<OpsEventType>();

                foreach (OpsEventType t in _GeneratedEventTypes)
                {
                    generated.Add(t);
                }

                // Reflection into OpsEventType
                Type OpsEventType_type = typeof(OpsEventType);

                Type OpsEventType_enum_base_type = Enum.GetUnderlyingType(OpsEventType_type);

                // The public static fields of an enum type are exactly its named members. Instance
                // fields such as value__ are excluded by BindingFlags.Static.
                FieldInfo[] fields = OpsEventType_type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.GetField);

                foreach (FieldInfo i in fields)
                {
                    // The field is static, so GetValue takes a null instance. It returns the boxed
                    // enum value, which is then unboxed to OpsEventType.
                    OpsEventType enum_value = (OpsEventType)i.GetValue(null);

                    // An enum member that has no entry in the list stops the check at the first
                    // missing one, and that member is named in the message. For example, if the
                    // enum has A, B and C and the list has A and B, the message names C.
                    if (generated.Contains(enum_value) == false)
                    {
                        throw new Exception(string.Format("The ops event type for OpsExtensibilityApplication was not generated for {0}. Run GenerateOpsExtensibilityApplication.exe from the Simphony2 solution.", enum_value));
                    }
                    else
                    {
                        // Removing the match makes the leftover count at the end mean list entries
                        // with no enum member. For example, if the list has A, B and D and the
                        // enum has A and B, D is left and the count is 1.
                        generated.Remove(enum_value);
                        continue;
                    }
                }

                // This can only be reached once every enum member has been found in the list.
                if (generated.Count > 0)
                {
                    throw new Exception(string.Format("There is an inconsistency in OpsExtensibilityApplication for its event types. Run GenerateOpsExtensibilityApplication.exe from the Simphony2 solution"));
                }
            }
            catch (Exception e)
            {
                // need to display on UI. 
                opsContext.ShowError(e.Message);
            }
        }
        #endregion
    }
}
