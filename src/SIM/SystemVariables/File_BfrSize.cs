using System;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable to control locked file buffer size.
    /// </summary>
    class File_BfrSize : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            // Always reports Int32.MaxValue. Writes are accepted and discarded.
            get { return new value_type(Int32.MaxValue); }
            set { }
        }
        #endregion
    }
}
