// Stand-in for the data store records that the extension side names too: the data store's own record is the extension record.
namespace Elmetor.PosCore.DataStore.DbRecords
{
    public class DbTenderMedia : global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbTenderMedia
    {
    }

    public class DbTaxClass : global::Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbTaxClass
    {
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>An action a workstation offers for a notification type.</summary>
    public class DbWorkstationAction
    {
        public short NotificationType { get; set; }

        public short ActionIndex { get; set; }

        public string Name { get; set; }
    }
}

namespace Elmetor.PosCore.DataStore.DbRecords
{
    /// <summary>A class of dining tables (seats, shape) as table management groups them.</summary>
    public class DbDiningTableClass : DbRecordBase
    {
        public int ObjectNumber { get; set; }

        public DbStringEntry Name { get; set; }

        public int MaximumCovers { get; set; }
    }
}
