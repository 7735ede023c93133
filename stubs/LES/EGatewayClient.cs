// Stand-in for the gateway client: it connects to the local services of this machine (the check and posting
// stand-in answers the datagrams; each exchange is kept in the message log) and runs the service authentication
// against the local settings.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Elmetor.LES.EGateway.EGatewayDefs;
using Elmetor.TotalsPosting;
using SimphonyUtilities.Tracking.Messaging;

namespace Elmetor.LES.EGateway.EGatewayClient
{
    public enum WirelessState
    {
        WIRELESS_UNKNOWN,
        WIRELESS_UP
    }

    /// <summary>
    /// Asked by the client for the current wireless state of the workstation.
    /// </summary>
    public delegate WirelessState WirelessStateEventHandler();

    public class EGatewayClientWS
    {
        /// <summary>Setting "UseRequestAuth": the secure exchange authentication is used.</summary>
        public static bool _useRequestAuth = EGatewayEnvironment.Instance.GetBoolConfigValue("UseRequestAuth", false);

        public static event WirelessStateEventHandler GetWirelessStateEvent;

        private NetCredentials mCredentials;

        private bool mReached;

        /// <summary>
        /// Connected while the gateway started is of this machine and the setting "ServiceUnreachable" (the check and
        /// posting service told to be unreachable, as when the workstation loses its network) is not set.
        /// </summary>
        public bool Connected
        {
            get { return mReached && !EGatewayEnvironment.Instance.GetBoolConfigValue("ServiceUnreachable", false); }
        }

        public NetCredentials Credentials
        {
            get { return mCredentials; }
        }

        /// <summary>The credentials the client was started with.</summary>
        public NetCredentials GetCurrentNetCredentials()
        {
            return mCredentials;
        }

        /// <summary>
        /// Only gateways of this machine are reached.
        /// </summary>
        public EGatewayRC Start(NetCredentials credentials)
        {
            mCredentials = credentials;
            mReached = IsLocal(credentials == null ? null : credentials.mUrl);
            return Connected ? EGatewayRC.EGW_OK : EGatewayRC.EGATEWAY_CONNECTION_FAILED;
        }

        public EGatewayRC SendSyncRequest(NetDatagram request, out NetDatagram response)
        {
            response = null;
            if (!Connected)
            {
                return EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            }
            DateTime sentUtc = DateTime.UtcNow;
            Stopwatch watch = Stopwatch.StartNew();
            response = CheckAndPostingService.HandleDatagram(request);
            MessageLog.LogMessage(new MessageLogEntry
            {
                FileTime = sentUtc.ToFileTimeUtc(),
                RemoteAddress = mCredentials.mUrl,
                TxMsgType = request.mMsgType,
                Result = (int)response.mRC,
                DurationMs = (int)watch.ElapsedMilliseconds,
                TxSize = request.GetPayload().Length,
                RxSize = response.GetPayload().Length,
                ThreadId = Thread.CurrentThread.ManagedThreadId
            });
            return response.mRC;
        }

        public EGatewayRC SendSyncRequest(NetDatagram request, ref NetDatagram response, bool waitForReply)
        {
            NetDatagram reply;
            EGatewayRC rc = SendSyncRequest(request, out reply);
            if (waitForReply)
            {
                response = reply;
            }
            return rc;
        }

        internal static bool IsLocal(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return false;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return url.StartsWith("localhost", StringComparison.OrdinalIgnoreCase) || url.StartsWith("127.0.0.1", StringComparison.Ordinal);
            }
            return uri.IsLoopback;
        }

        /// <summary>
        /// The authentication configuration of the local enterprise: the point-of-sale type from setting "PosType".
        /// </summary>
        public static EGatewayRC GetAuthConfig(string url, string client, ref CGwSecExGetAuthConfigRsp config, ref string authString)
        {
            if (!IsLocal(url))
            {
                return EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            }
            config = new CGwSecExGetAuthConfigRsp();
            config.mPosType = EGatewayEnvironment.Instance.GetIntConfigValue("PosType", (int)Elmetor.CAL.EMcrsCALPosType.McrsCALPosTypeSimphony2Standard);
            authString = string.Empty;
            return EGatewayRC.EGATEWAY_SUCCESS;
        }

        /// <summary>
        /// Authenticates with user, pass key and organization against the settings "ServiceUser", "ServicePasskey" and "ServiceOrganization".
        /// </summary>
        public static bool InitialAuthentication(CGwSecExCredentials credentials, string url, CGwSecExAuthIdentity identity, bool encrypt,
            string client, ref string authString, ref string configString, ref long serviceId)
        {
            if (!IsLocal(url) || credentials == null)
            {
                return false;
            }
            EGatewayEnvironment env = EGatewayEnvironment.Instance;
            bool ok = credentials.mUserName == env.GetConfigValue("ServiceUser", null)
                && credentials.mPasskey == env.GetConfigValue("ServicePasskey", null)
                && (credentials.mOrganization ?? string.Empty) == env.GetConfigValue("ServiceOrganization", string.Empty);
            if (ok)
            {
                serviceId = env.GetIntConfigValue("WSTATIONServiceID", (int)serviceId);
                authString = identity == null ? string.Empty : identity.ToString();
                configString = string.Empty;
            }
            return ok;
        }

        /// <summary>
        /// Reauthenticates an identity already known to the local settings (its service host id "ServiceHostID").
        /// </summary>
        public static EGatewayRC ReauthenticateIdentity(string url, CGwSecExAuthIdentity identity, bool encrypt, string client,
            ref string authString, ref string configString, ref long serviceId)
        {
            if (!IsLocal(url))
            {
                return EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            }
            EGatewayEnvironment env = EGatewayEnvironment.Instance;
            if (identity == null || identity.mId == 0 || identity.mId != env.GetIntConfigValue("ServiceHostID", 0))
            {
                return EGatewayRC.EGATEWAY_AUTH_FAILED;
            }
            serviceId = env.GetIntConfigValue("WSTATIONServiceID", (int)serviceId);
            authString = identity.ToString();
            configString = string.Empty;
            return EGatewayRC.EGATEWAY_SUCCESS;
        }

        /// <summary>
        /// A service is authenticated when the local check and posting service has accepted its credentials.
        /// </summary>
        public static EGatewayRC VerifyServiceAuthentication(string url, long serviceId, string client, ref string authString)
        {
            if (!IsLocal(url))
            {
                return EGatewayRC.EGATEWAY_CONNECTION_FAILED;
            }
            return CheckAndPostingService.Authenticate((int)serviceId, string.Empty)
                ? EGatewayRC.EGATEWAY_SUCCESS
                : EGatewayRC.EGATEWAY_NOT_SERVICE_AUTHENTICATION;
        }
    }

    public static class EGatewayClientAccessor
    {
        private static readonly Dictionary<string, EGatewayClientWS> sClients = new Dictionary<string, EGatewayClientWS>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// One client per gateway address; a client of an address not of this machine stays unconnected.
        /// </summary>
        public static EGatewayClientWS GetClient(NetCredentials credentials)
        {
            string url = credentials == null ? null : credentials.mUrl;
            if (url == null)
            {
                return null;
            }
            lock (sClients)
            {
                EGatewayClientWS client;
                if (!sClients.TryGetValue(url, out client))
                {
                    client = new EGatewayClientWS();
                    client.Start(credentials);
                    sClients[url] = client;
                }
                return client;
            }
        }
    }
}
