/*
 * Interfaces for a count sheet. An entry names a cash management item and its currency decimal
 * places. A group holds observable entries with a count, total, sort order and ids.
 */
using System.Collections.ObjectModel;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.IntegratedCashManagement
{
    public interface ICountSheetEntry
    {
        string Name { get; }
        CmItemID ItemID { get; }
        int CurrencyDecimalPlaces { get; }
    }

    public interface IGroup
    {
        ITranslatableString Name { get; set; }
        int Count { get; }
        int SortOrderSeq { get; }
        decimal Total { get; }
        ObservableCollection<ICountSheetEntry> Entries { get; }
        CmItemID ItemID { get; }
        CmCountsheetGroupID GroupID { get; }
    }
}
