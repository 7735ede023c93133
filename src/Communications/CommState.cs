using SimphonyUtilities.Common;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;
using Elmetor.LES.MWS.Utils;

namespace Elmetor.Ops.Communications
{
	/// <summary>
	/// Represents an interface that manages the communications with the Back End (EGateway.)
	/// </summary>
    class CommState
    {
        //
        // Communications Interface State
        //

        private NetCredentials _nc;

        /// <summary>
        /// The posting service identifier.
        /// </summary>
        long mPostingServiceID;  //Not the generic like mConfigServiceID(CAPS processor)
        /// <summary>
        /// Id for totals posting, kept separate from the client id given to the credentials.
        /// </summary>
        public long PostingServiceID 
        {
            get
            {
                return mPostingServiceID;
            }
        }

        /// <summary>
        /// Initializes the Communications Interface.
        /// </summary>
        /// <param name="gatewayUrl">The gateway URL.</param>
		/// <param name="myServiceD">The my service d.</param> 
        /// <param name="postingServiceID">The posting service identifier.</param>
        public void Initialize(string gatewayUrl, long myServiceD, long postingServiceID)
        {
            mPostingServiceID = postingServiceID;
			// Empty user and password. Authentication and encryption flags are enabled below.
			_nc = new NetCredentials("", "", gatewayUrl);
            _nc.mbUseAuth = true;
            _nc.mbUseEncryption = true;
            _nc.mbPingDbStatus = true;
            _nc.mClientId = myServiceD;

            int initialTimeout = Elmetor.LES.MWS.Utils.AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.DEBUG_INITIAL_CONNECTIONSTATUS_WAIT_TIME_IN_SEC, -1);
            
            // The default of -1 means the setting is absent, which leaves the library's wait time
            // in place. Zero or more overrides it.
            if (initialTimeout >= 0)
            {
                _nc.mdwInitialConnectionStatusWaitTimeInSec = (uint)initialTimeout;
            }
            if (PerformanceSettings.IsPerformanceTesting())
            {
                // Only during performance testing. int.Parse throws on a non-numeric config value,
                // and nothing here catches that.
                _nc.mPingFrequencyMs = int.Parse(EGatewayEnvironment.Instance.GetConfigValue("Debug.PingFrequencyMs", "300000"));
                _nc.mPingDurationMs = int.Parse(AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.DEBUG_PING_TIMEOUT_MS, "60000"));
            }
            OpsLogger.LogAlways("Initializing Comm Interface. Timeout: " + _nc.mdwInitialConnectionStatusWaitTimeInSec.ToString());
            // Called for its side effect of creating the client for these credentials. The same
            // call later returns it.
            Elmetor.LES.EGateway.EGatewayClient.EGatewayClientAccessor.GetClient(_nc);
            OpsLogger.LogAlways("Initialized Comm Interface.");
        }

		/// <summary>
		/// Indicates whether Communications Interface is connected.
		/// </summary>
		/// <returns>
		/// True if this Communications Interface is connected.
		/// </returns>
        public bool IsConnected()
        {
            // Before Initialize the interface always reports disconnected.
            if (this._nc == null)
                return false;
            return Elmetor.LES.EGateway.EGatewayClient.EGatewayClientAccessor.GetClient(_nc).Connected;
        }

		/// <summary>
		/// Gets the EGateway client.
		/// </summary>
		/// <value>
		/// The EGateway client.
		/// </value>
        public EGatewayClient.EGatewayClientWS EGatewayClient
        {
            get
            {
                if (this._nc != null)
                    return Elmetor.LES.EGateway.EGatewayClient.EGatewayClientAccessor.GetClient(_nc);
                return null;
            }
        }
    }
}
