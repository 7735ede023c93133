// Stand-in for the property management (PMS) interface base: result codes and the link that carries messages to an interface host; the local host records each message in the output folder; a table management interface's message is answered by the table management system (InterfaceHosts.cs), any other is echoed back.
using System;
using Elmetor.LES.Interface;
using SimphonyUtilities;

namespace Elmetor.PMS.PmsBase
{
    public enum PmsResult
    {
        Success = 0,
        SUCCESS = 0,
        PMS_RESULT_OK = 0,
        FAILURE = 1,
        CANCELLED = 2,
        TIMEOUT = 3,
        CommTimeout = 4,
        NoResponseFromInterface = 5,
        MinorMiscommunication = 6,
        BadCommunication = 7,
        InterfacingError = 8,
        UnrecoverableError = 9,
        PMSReturnedError = 10,
        NoRoomFound = 11,
        AccountSelection = 12,
        UserMessage = 13,
        OfflinePosting = 14,
        ExternalBufferNeedsSoftwareUpgrade = 15,
    }

    /// <summary>
    /// The link to an interface host at GatewayURL. The local host writes each message it
    /// receives to pms.txt in the output folder and, unless the message is send-only, replies: the
    /// table management system (service type 3) with its answer, any other host with the message itself.
    /// </summary>
    public class InterfaceCommunication
    {
        /// <summary>The service type of a table management system interface.</summary>
        private const short TableManagementServiceType = 3;

        public string GatewayURL { get; set; }

        public PmsResult TxPmsCmd(ref string request, ref string response, InterfaceDefinition interfaceDefinition,
            bool waitReply, bool txOnly, bool tableNotification, long workstationId)
        {
            if (interfaceDefinition == null)
            {
                return PmsResult.InterfacingError;
            }

            OutputFolder.Append("pms.txt", string.Format("{0:yyyy-MM-dd HH:mm:ss} ws {1} -> {2}({3}) {4}: {5}{6}",
                DateTime.Now, workstationId, interfaceDefinition.Name, interfaceDefinition.ObjectNumber,
                GatewayURL, request, Environment.NewLine));

            if (txOnly)
            {
                response = string.Empty;
            }
            else
            {
                response = interfaceDefinition.ServiceType == TableManagementServiceType ? TableManagementHost.Answer(request) : request;
            }
            return PmsResult.Success;
        }
    }
}
