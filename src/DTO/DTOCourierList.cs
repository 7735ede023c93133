using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.DTO
{
    /// <summary>
    /// A tab of couriers: the couriers that pass one filter, read when the tab is built.
    /// </summary>
    public class DTOCourierList
    {
        private DTOContext _deliveryTakeoutInfo;

        public DTOCourierList(DTOContext dti, int key, DTOCourierListFilter listFilter)
        {
            _deliveryTakeoutInfo = dti;
            Key = key;
            CurrentListFilter = listFilter;
            FullList = DTOHelper.GetCourierList(dti.GetOpsProcessor(), listFilter);
        }

        public int Key { get; set; }
        public DTOCourierListFilter CurrentListFilter { get; private set; }
        public List<DTOCourierInfo> FullList { get; private set; }
    }

    /// <summary>
    /// One courier of a courier tab.
    /// </summary>
    public class DTOCourierInfo
    {
        private DTOContext _deliveryTakeoutInfo;
        private DbEmployee _employee;

        public DTOCourierInfo(DTOContext dti, DbEmployee employee)
        {
            _deliveryTakeoutInfo = dti;
            _employee = employee;
        }
    }
}
