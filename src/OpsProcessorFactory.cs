namespace Elmetor.Ops
{
    /// <summary>
    /// Creates the OPS processor
    /// </summary>
    class OpsProcessorFactory
    {
        internal static IOpsProcessor Create()
        {
            // Builds a new processor on every call; nothing is cached or shared.
            return new OpsProcessor();
        }
    }
}
