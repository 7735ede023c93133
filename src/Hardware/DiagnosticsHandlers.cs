/*
 * Delegates that receive fingerprint, mag stripe and scanner diagnostic data, plus the result
 * codes of a RAM data read.
 */
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.Hardware
{
    public delegate void FprDiagnosticsHandler(FingerPrintData data);

    public delegate void MsrDiagnosticsHandler(MagStripeReaderData data);

    public delegate void ScannerDiagnosticsHandler(ScannerReaderData data);

    internal enum MSTATION_RAM_DATA_STATUS
    {
        Success,
        ReadFailed,
        WrongProperty,
        InvalidLength
    }
}
