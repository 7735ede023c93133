// Stand-in for the data store client that extension applications are handed: it knows the workstation and property it serves.
namespace Elmetor.PosCore.Extensibility.DataStore
{
    public class DataStoreClient
    {
        public global::SimphonyUtilities.Settings.DatabaseSettings DbSettings { get; private set; }

        public string Status { get; private set; }

        public int WorkstationID { get; private set; }

        public long PropertyHierStrucID { get; private set; }

        public bool Initialized { get; private set; }

        public void Initialize(global::SimphonyUtilities.Settings.DatabaseSettings settings, string status, int workstationId, long propertyHierStrucId)
        {
            DbSettings = settings;
            Status = status;
            WorkstationID = workstationId;
            PropertyHierStrucID = propertyHierStrucId;
            Initialized = true;
        }
    }
}
