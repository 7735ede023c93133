using System;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for number of checks openned by this terminal. Valid for all SIM.
    /// </summary>
    class NumOpenChk : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get 
            {
                // Counts every entry in the check summary list, which is also the upper index
                // bound for the OpenChk variables.
                return new value_type(OP.OpsContext.CheckSummaryDataList.Count);
            }
        }
        #endregion
    }
}
