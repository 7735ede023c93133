using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops
{
    /// <summary>
    /// Raised to extension applications after a command has run; an ASCII data command is
    /// raised as the ASCII data event.
    /// </summary>
    public class OpsCommandEventArgs : OpsEventMonitorArgs
    {
        public OpsCommandEventArgs(OpsCommand command) : base(OpsEventType.OnOpsCommandEvent)
        {
            Command = command;
        }

        public OpsCommand Command { get; private set; }

        public void SetAsciiDataEvent()
        {
            EventType = OpsEventType.OpsAsciiDataEvent;
        }
    }

    /// <summary>
    /// Raised to extension applications before a command runs; a handler that sets Cancelled
    /// stops the command. An ASCII data command is raised as the ASCII data preview event.
    /// </summary>
    public class OpsCommandPreviewEventArgs : OpsEventMonitorArgs
    {
        public OpsCommandPreviewEventArgs(OpsCommand command) : base(OpsEventType.OnOpsCommandPreviewEvent)
        {
            Command = command;
        }

        public OpsCommand Command { get; private set; }

        public bool Cancelled { get; set; }

        public void SetAsciiDataEvent()
        {
            EventType = OpsEventType.OpsAsciiDataPreviewEvent;
        }
    }
}
