using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops
{
    /// <summary>
    /// A message the enterprise sent to one extension application. The handler reads the request
    /// and fills in the response, which goes back to the sender.
    /// </summary>
    public class OpsAsyncExtensibilityMessageArgs : OpsEventMonitorArgs
    {
        public OpsAsyncExtensibilityMessageArgs(CGwExtensibilityApplicationMessageReq request,
            CGwExtensibilityApplicationMessageRsp response)
            : base(OpsEventType.OpsAsyncExtensibilityMessage)
        {
            Request = request;
            Response = response;
        }

        public CGwExtensibilityApplicationMessageReq Request { get; private set; }
        public CGwExtensibilityApplicationMessageRsp Response { get; private set; }
    }
}
