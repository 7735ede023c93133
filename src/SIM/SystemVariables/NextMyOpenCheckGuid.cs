/*
 * Returns to SIM the Guid of the earliest-opened check that this workstation owns, or an empty
 * string when it owns none. It scans the summary list once, keeping the oldest open time seen so
 * far.
 */
using System;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable variable that stores Guid of the oldest check opened by this workstation.
    /// </summary>
    class NextMyOpenCheckGuid : OpsSystemVariable
    {
        #region Public Methods
        internal override value_type Value
        {
            get
            {
                string nextMyOpenCheckGuid = string.Empty;
                DateTime openCheckDate = DateTime.MinValue;
                foreach (Elmetor.Ops.CheckSummaryData chkSummData in OP.OpsContext.CheckSummaryDataList)
                {
                    if (chkSummData.OwnerWorkstationId == OP.OpsContext.WorkstationID)
                    {                               
                        // The empty-Guid test accepts the first owned check whatever its time.
                        // After that, a check replaces it only when strictly older, so ties keep
                        // the earlier entry: with times 10:05, 09:30 and 09:30, the second check
                        // is chosen.
                        if (String.IsNullOrEmpty(nextMyOpenCheckGuid) || chkSummData.CheckOpenTime < openCheckDate)
                        {
                            nextMyOpenCheckGuid = chkSummData.Guid;
                            openCheckDate = chkSummData.CheckOpenTime;
                        }
                    }
                }
                return new value_type(nextMyOpenCheckGuid);
            }
        }
        #endregion
    }
}
