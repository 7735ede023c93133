using ELMETOR.ElmetorFingerPrintDeviceSupport;

namespace Elmetor.Ops
{
    /// <summary>
    /// A fingerprint read by the fingerprint reader: the features extracted from the scan,
    /// matched against the templates stored for the employees.
    /// </summary>
    public class FingerPrintData
    {
        public FingerCellFeature fingerFeature;
    }
}
