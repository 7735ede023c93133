namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Adjust closed check by GUID
    /// </summary>
    internal class AdjustClosedCheckByGuid : AdjustClosedCheck
    {
        /// <summary>
        /// The closed check is loaded by its GUID.
        /// </summary>
        protected override CommandResult GetClosedCheck()
        {
            return GetClosedCheckByGuid();
        }
    }
};
