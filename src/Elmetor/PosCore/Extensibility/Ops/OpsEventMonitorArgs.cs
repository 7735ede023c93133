using System;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Base of every argument Ops raises to extension applications. The event id the execution
    /// environments dispatch on is the name of the current EventType, so switching an argument
    /// from its preview to its final event (the Set... methods of the derived classes) makes the
    /// next raise reach the handlers of the final event.
    /// </summary>
    public class OpsEventMonitorArgs : EventMonitorArgs
    {
        private OpsEventType mEventType;

        public OpsEventMonitorArgs(OpsEventType eventType) : base(eventType.ToString())
        {
            mEventType = eventType;
        }

        public OpsEventType EventType
        {
            get
            {
                return mEventType;
            }
            set
            {
                mEventType = value;
                EventID = value.ToString();
            }
        }
    }

    /// <summary>
    /// An event raised once as a preview, which handlers may cancel, and once more when the
    /// operation is done.
    /// </summary>
    public class OpsCheckEventArgs : OpsEventMonitorArgs
    {
        private readonly OpsEventType mEvent;
        private readonly OpsEventType mPreviewEvent;

        /// <summary>
        /// Starts as the final event; SetPreviewEvent switches to the preview.
        /// </summary>
        public OpsCheckEventArgs(OpsEventType finalEvent, OpsEventType previewEvent) : base(finalEvent)
        {
            mEvent = finalEvent;
            mPreviewEvent = previewEvent;
        }

        public virtual void SetEvent()
        {
            EventType = mEvent;
        }

        public virtual void SetPreviewEvent()
        {
            EventType = mPreviewEvent;
        }
    }

    /// <summary>
    /// A check event that also tells the handlers which guest check it is about.
    /// </summary>
    public class TransactionCheckEventArgs : OpsCheckEventArgs
    {
        public TransactionCheckEventArgs(OpsEventType finalEvent, OpsEventType previewEvent, Elmetor.PosCore.DataStore.DbRecords.GuestCheck guestCheck)
            : base(finalEvent, previewEvent)
        {
            if (guestCheck != null)
            {
                CheckNumber = guestCheck.CheckNumber;
            }
        }

        public int CheckNumber { get; private set; }
    }

    /// <summary>
    /// Base of the events about voiding or cancelling a whole check. Each kind names its own
    /// final and preview event.
    /// </summary>
    public abstract class OpsVoidCheckEventArgsBase : OpsEventMonitorArgs
    {
        protected OpsVoidCheckEventArgsBase(OpsEventType eventType, bool preview) : base(eventType)
        {
            IsPreview = preview;
        }

        /// <summary>
        /// Whether the argument was created for the preview of the void.
        /// </summary>
        public bool IsPreview { get; private set; }

        /// <summary>
        /// The name of the event as shown to the operator and in the logs.
        /// </summary>
        public new virtual string EventName
        {
            get { return EventType.ToString(); }
        }

        public abstract void SetEvent();

        public abstract void SetPreviewEvent();
    }
}
