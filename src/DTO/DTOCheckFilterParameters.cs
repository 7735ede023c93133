/*
 * Holds the check-list filter criteria as public fields. Construction and ClearAll put them in a
 * clear state, with every string empty and OrderStatus zero. IsClear tests for that state, so
 * callers can tell whether any criterion has been set.
 */
using Elmetor.Ops;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.DTO
{
    public class DTOCheckFilterParameters
    {
        public string CheckNumber;
        public string GuestFirstName;
        public string GuestLastName;
        public string GuestPhoneNumber;
        public string VehicleDescription;
        public string VehiclePlate;
        public string DeliveryPostalCode;
        public string CourierName;
        /// <summary>
        /// Zero means no status criterion; ClearAll sets it and IsClear requires it.
        /// </summary>
        public int OrderStatus;
        public string SearchString;

        /// <summary>
        /// Calls ClearAll so that no string field starts out null.
        /// </summary>
        internal DTOCheckFilterParameters()
        {
            ClearAll();
        }

        internal void ClearAll()
        {
            this.CheckNumber = string.Empty;
            this.GuestFirstName = string.Empty;
            this.GuestLastName = string.Empty;
            this.GuestPhoneNumber = string.Empty;
            this.VehicleDescription = string.Empty;
            this.VehiclePlate = string.Empty;
            this.DeliveryPostalCode = string.Empty;
            this.CourierName = string.Empty;
            this.OrderStatus = 0;
            this.SearchString = string.Empty;
        }

        /// <summary>
        /// True only when every string field passes StringUtils.IsBlank and OrderStatus is zero;
        /// any one set criterion makes it false.
        /// </summary>
        internal bool IsClear()
        {
            return  (StringUtils.IsBlank(CheckNumber)) &&
                    (StringUtils.IsBlank(GuestFirstName)) &&
                    (StringUtils.IsBlank(GuestLastName)) &&
                    (StringUtils.IsBlank(GuestPhoneNumber)) &&
                    (StringUtils.IsBlank(VehicleDescription)) &&
                    (StringUtils.IsBlank(VehiclePlate)) &&
                    (StringUtils.IsBlank(DeliveryPostalCode)) &&
                    (StringUtils.IsBlank(CourierName)) &&
                    (StringUtils.IsBlank(SearchString)) &&
                    (OrderStatus == 0);
        }
    }
}
