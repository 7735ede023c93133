using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.Ops.Posting.ServiceLog;

namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable to access to current running directory for media file in service log. Valid for all SIM.
    /// </summary>
    class RunningDirectory : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get
            {
                // Exposes the service log root path, which is also used for media files.
                return new value_type(ServiceLogEntryGenerator.GetRootPath());
            }
        }
        #endregion
    }
}
