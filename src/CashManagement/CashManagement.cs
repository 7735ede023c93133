using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// The cash management of this workstation, posting its transactions to the cash
    /// management service at the given URL.
    /// </summary>
    public class CashManagement : OpsCashManagement
    {
        public CashManagement(string url)
        {
            Url = url;
        }

        /// <summary>
        /// URL of the cash management service the transactions are posted to.
        /// </summary>
        public string Url { get; private set; }
    }
}
