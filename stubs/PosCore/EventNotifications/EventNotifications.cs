// Stand-in for the POS core event notifications: notifications raised to the workstations of the revenue center.
using Elmetor.PosCore.Common;

namespace Elmetor.PosCore.EventNotifications
{
    /// <summary>
    /// The status notifications this workstation receives (print status, kitchen theme, database update, check
    /// owner, KDS controller); whoever receives one raises it here and the subscribers are called.
    /// </summary>
    public class StatusNotifications
    {
        private static readonly StatusNotifications sInstance = new StatusNotifications();

        public static StatusNotifications Instance
        {
            get { return sInstance; }
        }

        public event System.Action<Elmetor.PosCore.DataStore.DbRecords.PrintStatusRsp> OnPrintStatus;
        public event System.Action OnReloadKitchenTheme;
        public event System.Action<string> OnDatabaseUpdateMessage;
        public event System.Action<Elmetor.LES.EGateway.CGwDruid, long> OnCheckOwnerChanged;
        public event System.Action<long, bool, bool, bool> OnActiveControllerChanged;
    }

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
