using Elmetor.Ops.ConsumerPay.Utility;

namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    /// <summary>
    /// The signature screen; next sends the active share to the tender.
    /// </summary>
    public class SignatureCaptureModel : ConsumerPayBase
    {
    }
}
