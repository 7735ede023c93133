// Stand-in for the POS core event notifications: notifications raised to the workstations of the revenue center.
using Elmetor.PosCore.Common;

namespace Elmetor.PosCore.EventNotifications
{
    /// <summary>
    /// The status data (tables, checks) changed at a workstation.
    /// </summary>
    public class UpdateStatusDataEvent : EventNotifyBase
    {
        public long WorkstationId;

        public UpdateStatusDataEvent()
        {
        }

        public UpdateStatusDataEvent(long workstationId)
        {
            WorkstationId = workstationId;
        }
    }

    /// <summary>
    /// A kitchen theme was made active.
    /// </summary>
    public class UpdateActiveKitchenThemeEvent : EventNotifyBase
    {
        public long KitchenThemeId;

        public UpdateActiveKitchenThemeEvent()
        {
        }

        public UpdateActiveKitchenThemeEvent(long kitchenThemeId)
        {
            KitchenThemeId = kitchenThemeId;
        }
    }
}
