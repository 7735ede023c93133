/*
 * Reports the automatic service charge total, taken from the open guest check or, during a tender
 * event that carries PMS totals, from those totals.
 */
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    internal class AutoSvc : OpsSystemVariable
    {
        internal override value_type Value {
            get {
                decimal autoSvcTotal = default(decimal);
                if (OP.CheckSession != null && OP.CheckSession.GuestCheck != null)
                {
                    autoSvcTotal = OP.CheckSession.GuestCheck.AutoServiceChargeTtl;
                }
                // This runs second, so PMS totals override the check's figure; with neither source
                // the value stays zero.
                if (base.Global.EventMonitorArgs is OpsTmedEventArgs args && args.PmsTotals != null)
                {
                    autoSvcTotal = args.PmsTotals.AutoServiceCharge;
                }
                return new value_type(autoSvcTotal);
            }
        }
    }
}
