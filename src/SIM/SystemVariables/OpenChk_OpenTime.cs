using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for check open time of check openning by this terminal. Valid for all SIM.
    /// </summary>
    class OpenChk_OpenTime : OpsOpenChkSystemVariable
    {
        #region Public Properties
        internal override value_type this[int index]
        {
            get
            {
                // Uses a fixed 24-hour format, for example 2 PM on 5 March is written as
                // "yyyy/MM/dd 14:mm:ss" with the date filled in.
                string openTime = GetItem(index).CheckOpenTime.ToString("yyyy/MM/dd HH:mm:ss");
                return new value_type(openTime);
            }
        }
        #endregion
    }
}
