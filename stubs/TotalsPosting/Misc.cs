// Stand-in for the check and posting service's envelope message and return code holders.
using System;
using System.IO;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;

namespace Elmetor.TotalsPosting
{
    /// <summary>
    /// A message carrying one serialized object (XML text).
    /// </summary>
    public class CGwObjEnvelope : Elmetor.PosCore.Common.SerializeableBase
    {
        public string serializedObject { get; set; }
    }

    /// <summary>
    /// Return codes of the labor and inventory data requests, as gateway error codes.
    /// </summary>
    public static class EReturnCodes
    {
        public const CGwErrorCode InvDataErrNone = CGwErrorCode.OK;
    }

    public static class CGwReturnCode
    {
        public const CGwErrorCode rcSuccess = CGwErrorCode.OK;
    }
}

namespace Elmetor.TotalsPosting
{
    /// <summary>
    /// A cash management journal entry carried with a transaction detail.
    /// </summary>
    public class CGwCMJournalLogEntry : Elmetor.PosCore.Common.SerializeableBase
    {
    }
}
