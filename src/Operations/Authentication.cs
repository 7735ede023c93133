/*
 * Checks this workstation's authentication with the enterprise gateway and, when needed,
 * establishes it, then writes the status, URL and service ID into a PosAuthenticationState. Check
 * first validates the IDs and URL held in one shared AuthenticationRequest. It then takes one of
 * two paths: SecExCheck when the client's request-auth flag is set, or otherwise
 * GetAuthenticationStatus, which verifies or reauthenticates, prompts for installer credentials
 * and also authenticates the central processing service. When the gateway answer is neither
 * success nor a definite failure, a background thread is started once; it waits on an event and
 * reruns Check without prompting. StopJob clears the running flag and wakes that thread so it
 * exits.
 */
using System;
using System.Linq;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.State;
using Elmetor.PosCore.Common.Classes;
using System.Threading;
using Elmetor.Ops.OpsText;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.LES.EGateway.EGatewayClient;
using Elmetor.LES.EGateway.EGatewayDefs;
using Elmetor.LES.MWS.Utils;
using Elmetor.PosCore.Common;
using EMC.Data.Constants;
using SimphonyUtilities;
using SimphonyUtilities.Common;
using SimphonyUtilities.Settings;


namespace Elmetor.Ops.Operations
{
    class Authentication
    {
        /// <summary>
        /// Processor used for keyboard prompts, error display and the shared
        /// OpsAuthenticationState; Check fails with ARG_NULL when it is null.
        /// </summary>
        private OpsProcessor _op = null;
        /// <summary>
        /// Created by the first Check that ends in an unavailable state and never reset afterwards,
        /// so each instance starts at most one background thread.
        /// </summary>
        private Thread _thread = null;
        /// <summary>
        /// Retry period for the background thread while status is AUTHENTICATION_UNAVAILABLE: 60 *
        /// 1000 = 60000 ms.
        /// </summary>
        private const int FREQUENCY_CHECK_MS = 60 * 1000;
        /// <summary>
        /// Auto-reset, so each Set releases one wait of the background thread; it is set to force
        /// an immediate recheck and by StopJob.
        /// </summary>
        private AutoResetEvent _waitEvent = new AutoResetEvent(false);
        /// <summary>
        /// Volatile because StopJob writes it on one thread while the background loop reads it on
        /// another.
        /// </summary>
        private volatile bool _threadRunning = true;
        /// <summary>
        /// Holds the gateway URL, service ID, workstation ID and credentials reused by every call;
        /// the service ID can be replaced after a successful authentication.
        /// </summary>
        AuthenticationRequest _authenticationRequest = new AuthenticationRequest();
        /// <summary>
        /// -1 means WaitOne waits without timeout, so the thread sleeps until signalled; RunWork
        /// sets 60000 only while authentication is unavailable.
        /// </summary>
        private int _waitTimeout = -1;

        /// <summary>
        /// Only stores the values; they are not validated until Check runs.
        /// </summary>
        public Authentication(OpsProcessor op, long workstationServiceID, long workstationID, string datastoreUrl)
        {
            _op = op;
            _authenticationRequest.AuththenticationUser.EgatewayUrl = datastoreUrl;
            _authenticationRequest.AuththenticationUser.ServiceId = workstationServiceID;
            _authenticationRequest.AuthOtherItentity.WorkstationId = workstationID;
         }
 
        /// <summary>
        /// Returns a failed result only for missing setup or a definite authentication failure;
        /// otherwise it returns success and leaves the outcome in State.AuthenticationStatus.
        /// bReauthenticate asks the gateway to reauthenticate and wakes the background thread;
        /// isBackgroundThread suppresses every credential prompt.
        /// </summary>
        internal CommandResult Check(PosAuthenticationState State, bool bReauthenticate, bool isBackgroundThread)
        {
            if (null == _op)
            {
                return new CommandResult(EErrorIds.ARG_NULL);
            }

            // Both IDs must be zero to fail here; a nonzero workstation ID alone lets the check
            // continue with service ID 0.
            if (_authenticationRequest.AuththenticationUser.ServiceId == 0 && _authenticationRequest.AuthOtherItentity.WorkstationId == 0)
            {
                OpsLogger.LogAlways("DoAuthentication(). Error can't find ServiceID or WorkstationID for current Workstation");
                return new CommandResult(EErrorIds.ARG_NULL);
            }

            if (string.IsNullOrEmpty(_authenticationRequest.AuththenticationUser.EgatewayUrl))
            {
                OpsLogger.LogAlways("DoAuthentication(). Error can't find Datastore Url for current Workstation");
                return new CommandResult(EErrorIds.ARG_NULL);
            }

            // In request-auth mode SecExCheck replaces the whole flow below, including its own key
            // fetch and thread start.
            if (EGatewayClientWS._useRequestAuth)
            {
                return SecExCheck(State, bReauthenticate, isBackgroundThread);
            }

            EGatewayRC rc = EGatewayRC.EGATEWAY_SUCCESS;
            // rc is set by reference to the final gateway code; a failed result is passed straight
            // back without touching State.
            CommandResult result = GetAuthenticationStatus(bReauthenticate, ref rc, isBackgroundThread);
            if (result.IsFailed)
            {
                return result;
            }

            // On the background thread the credential prompt is skipped, so a verify result of
            // AUTH_FAILED arrives here unchanged and becomes AUTHENTICATIONFAILED.
            if (rc == EGatewayRC.EGATEWAY_AUTH_FAILED)  //authentication disabled - Bug 7225 
            {
                return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
            }

            // Any other non-success code, for example CONNECTION_FAILED or
            // REAUTHENTICATION_IN_PROGRESS, is treated as temporarily unavailable: keys are still
            // requested with that code and the background thread keeps retrying.
            if (rc != EGatewayRC.EGATEWAY_SUCCESS)
            {
                if (!GetAuthenticationAndEncryptionKeys(State, bReauthenticate, rc))
                {
                    return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                }

                if (rc != EGatewayRC.EGATEWAY_SUCCESS)
                {
                    // RunWork sees this status and switches the background thread to the 60-second
                    // retry.
                    State.AuthenticationStatus = AuthenticationStatus.AUTHENTICATION_UNAVAILABLE;
                }

                // Started only once; later calls reuse the running thread.
                if (null == _thread)
                {
                    _thread = new Thread(BackgroundThread);
                    _thread.Start();
                }

                if (bReauthenticate)
                {
                    // Wakes the waiting thread at once instead of leaving it until its timeout or
                    // the next signal.
                    _waitEvent.Set();
                }
                return CommandResult.Success; 
            }

            // Reached only when rc is EGATEWAY_SUCCESS; keys must be fetched before the state is
            // marked AUTHENTICATED.
            if (!GetAuthenticationAndEncryptionKeys(State, bReauthenticate, rc))
            {
                return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
            }

            if (rc == EGatewayRC.EGATEWAY_SUCCESS)
            {
                State.AuthenticationStatus = AuthenticationStatus.AUTHENTICATED;
            }
            else
            {
                State.AuthenticationStatus = AuthenticationStatus.NOT_AUTHENTICATED;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Copies the URL and current service ID into State before delegating, so the key fetch
        /// sees a service ID updated by an authentication earlier in the same call.
        /// </summary>
        private bool GetAuthenticationAndEncryptionKeys(PosAuthenticationState State, bool bReauthenticate, EGatewayRC rc)
        {
            State.DatastoreURL = _authenticationRequest.AuththenticationUser.EgatewayUrl;
            State.ServiceID = _authenticationRequest.AuththenticationUser.ServiceId;
            return CheckUtility.GetAuthenticationAndEncryptionKeys(State, bReauthenticate, rc);
        }

        /// <summary>
        /// Sets rc by reference to the last gateway code. On success it either reauthenticates,
        /// when asked, or fetches an encryption token when the verify call says one is required. On
        /// AUTH_FAILED in the foreground it prompts for installer credentials until authentication
        /// succeeds or the user cancels. It then runs the central processing check unless the
        /// connection failed.
        /// </summary>
        private CommandResult GetAuthenticationStatus(bool bReauthenticate, ref EGatewayRC rc, bool isBackgroundThread)
        {
            bool encryptionRequired = false;
            // encryptionRequired is filled in by the verify call and decides whether a token
            // request follows.
            rc = ServiceAuthenticator.VerifyAuthentication(_authenticationRequest.AuththenticationUser, ref encryptionRequired);
            OpsLogger.LogAlways("Authentication Check: " + rc.ToString());
            string strSrno = string.Empty;
            string strPwd = string.Empty;
            if (rc == EGatewayRC.EGATEWAY_SUCCESS)
            {
                if (bReauthenticate)
                {
                    // The reauthenticate result replaces rc; an in-progress reply returns at once,
                    // skipping the central processing check, and Check then treats it as
                    // unavailable.
                    rc = ServiceAuthenticator.ReAuthenticate(_authenticationRequest.AuththenticationUser.EgatewayUrl, _authenticationRequest.AuththenticationUser.ServiceId, 0);
                    if (EGatewayRC.EGATEWAY_REAUTHENTICATION_IN_PROGRESS == rc)
                    {
                        return CommandResult.Success;
                    }
                }
                else if (encryptionRequired)
                {
                    //if Authentication disabled if OPS restarts and Auth turned on then ECF will fail for non eGateway service.
                    OpsLogger.LogAlways(string.Format("DoAuthentication(). Requesting token for encryption"));
                    AuthenticationResponse responseAuth = new AuthenticationResponse();
                    // Authenticates with the stored request; only a non-success code here yields a
                    // failed CommandResult.
                    rc = ServiceAuthenticator.Authenticate(_authenticationRequest, ref responseAuth);
                    if (rc != EGatewayRC.EGATEWAY_SUCCESS)
                    {
                        OpsLogger.LogAlways("Authentication: failed to get encryption token when authentication disabled: " + rc);
                        return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                    }
                }
            }
            else if (rc == EGatewayRC.EGATEWAY_AUTH_FAILED && !isBackgroundThread)
            {
                // Seeded with a non-success code; the loop below exits only by success (break) or
                // cancellation (return), so AUTH_FAILED never leaves this branch.
                rc = EGatewayRC.EGATEWAY_DB_OPERATION_FAILED;
                while (true)
                {
                    if (!GetInstallerIDAndPassword(ref strSrno, ref strPwd))
                    {
                        return CommandResult.Cancelled; //do not want to display failed error to user
                    }
                    // Credentials are derived from the installer ID and password concatenated, and
                    // stay in the shared request for later calls.
                    _authenticationRequest.AuththenticationUser.Credentials = CryptoAuthenticationUtil.GenerateCredentialByteArray(strSrno + strPwd);
                    AuthenticationResponse response = new AuthenticationResponse();
                    rc = ServiceAuthenticator.Authenticate(_authenticationRequest, ref response);
                    if (rc == EGatewayRC.EGATEWAY_SUCCESS)
                    {
                        // If we successfully authenticate, store the WSTATIONServiceID that we got back from the server
                        _authenticationRequest.AuththenticationUser.ServiceId = response.ServiceID;
                        //Bug 19502, overwriting the 5.2 method of storing WSService Id to app settings. to keep consistent.
                        AppSettings appSettings = AppSettings.GetInstance();
                        if (null != appSettings)
                        {
                            // Writes the returned service ID under WSTATION_SERVICE_ID in the web
                            // config settings; when no settings instance is available only a log
                            // line records it.
                            appSettings.SetValue(AppSettings.EAppSettingFileChoice.WEB_CONFIG, AppSettingsKeyConstants.WSTATION_SERVICE_ID, response.ServiceID.ToString());
                        }
                        else
                        {
                            OpsLogger.LogAlways("Authentication: success but could not acquire instance of AppSettings, check web.config.txt for file lock because " + AppSettingsKeyConstants.WSTATION_SERVICE_ID + " could not be written with ID " + response.ServiceID);
                        }
                        break;
                    }
                    else
                    {
                        // Shows the server's message and then repeats the prompt.
                        _op.ShowError(response.UserResponse.Message);
                    }
                }
            }

            //CAPS Authenticate
            if (rc == EGatewayRC.EGATEWAY_CONNECTION_FAILED)
            {
                // A failed connection skips the central processing check, since it would also need
                // to reach the server.
                OpsLogger.LogAlways("Workstation could not communicate with the Enterprise and is skipping the CAPS authentication check.");
            }
            else
            {
                // strSrno + strPwd is the empty string unless the prompt loop above ran, in which
                // case those credentials are tried first.
                CheckPostingAuthenticate(strSrno + strPwd, _authenticationRequest.AuththenticationUser.EgatewayUrl, isBackgroundThread);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Authenticates the central processing service configured under CP_SERVICE_ID, but only
        /// when that ID is above 0. It skips the check when that service's host ID was found (above
        /// -1) and differs from this workstation's. Otherwise it loops until authenticated, trying
        /// the passed credentials first and prompting after each failure, except on a background
        /// thread, where it gives up instead of prompting.
        /// </summary>
        private void CheckPostingAuthenticate(string usernamePassky, string eGatewayUrl, bool isBackgroundThread)
        {
            int cpServiceId = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.CP_SERVICE_ID, 0);
            if (cpServiceId > 0)
            {
                int shidFromCAPS = EGatewayHandlerUtils.ServiceHostIDDiviner.GetSHIDForServiceNoDataStoreInitialized(cpServiceId
                                                                                                                    , (int)ServiceType.CENTRAL_PROCESSING);
                int wsShid = EGatewayHandlerUtils.ServiceHostIDDiviner.GetServiceHostIDNoException(DatabaseSettings.GetDbSettingsSafe(DatabaseSettings.DatabaseAlias.Simph));
                if (shidFromCAPS > -1 && shidFromCAPS != wsShid)
                {
                    OpsLogger.LogAlways(String.Format("CAPS Authentication: CAPS ServiceHostID {0} and this Workstation ServiceHostID {1} does not match.", shidFromCAPS.ToString(), wsShid.ToString()));
                    return;
                }

                AuthenticationChecker authenChecker = new AuthenticationChecker(cpServiceId, eGatewayUrl);
                EGatewayRC ecRc = EGatewayRC.EGATEWAY_SUCCESS;
                // The first check passes an empty string, i.e. no credentials, to learn whether
                // the service is already authenticated.
                EAuthenticationState AuthenState = authenChecker.CheckAuthentication(ServiceType.CENTRAL_PROCESSING, string.Empty, ref ecRc);

                while (AuthenState != EAuthenticationState.AUTHENTICATED)
                {
                    // Empty means no credentials yet or the last ones failed; for example,
                    // credentials passed in from GetAuthenticationStatus are tried once, cleared
                    // on failure, and a prompt follows on the next pass.
                    if (usernamePassky == string.Empty)
                    {
                        if (isBackgroundThread)
                        {
                            OpsLogger.LogAlways("CAPS Authentication: Cannot request credentials from a worker thread.");
                            return;
                        }

                        string srno = string.Empty;
                        string pwd = string.Empty;
                        if (!GetInstallerIDAndPassword(ref srno, ref pwd))
                        {
                            OpsLogger.LogAlways(string.Format("CAPS Authentication: Authentication cancelled for CAPS ServiceID {0}. The CAPS Service might be unauthenticated.", cpServiceId.ToString()));
                            return;
                        }

                        usernamePassky = srno + pwd;
                    }

                    AuthenState = authenChecker.CheckAuthentication(ServiceType.CENTRAL_PROCESSING, usernamePassky, ref ecRc);
                    if (AuthenState == EAuthenticationState.AUTHENTICATED)
                    {
                        OpsLogger.LogAlways(string.Format("CAPS Authentication: Authentication successful for CAPS ServiceID {0}.", cpServiceId.ToString()));
                        break;
                    }
                    else
                    {
                        // Clearing forces a fresh prompt on the next pass of the loop.
                        usernamePassky = string.Empty;
                        OpsLogger.LogAlways(string.Format("CAPS Authentication: Authentication failed for CAPS ServiceID {0} with Installer username and password {1}", cpServiceId.ToString(), usernamePassky));
                    }
                }
            }
        }

        //Give user chance to cancel
        private bool GetInstallerIDAndPassword(ref string strUser, ref string strPwd)
        {
            // Cancelling the ID prompt returns false, while cancelling the password prompt asks
            // for the ID again instead of quitting; only the password prompt passes true as the
            // last argument.
            while (true)
            {
                if (!_op.GetStringFromUserUsingSysKbd(ETitlesIds.AUTHENTICATION_NEEDED, EPromptsIds.AUTHENTICATE_USING_KBD, true, out strUser, false))
                {
                    return false;
                }

                if (_op.GetStringFromUserUsingSysKbd(ETitlesIds.AUTHENTICATION_NEEDED, EPromptsIds.AUTHENTICATE_PWD, true, out strPwd, true))
                {
                    break;
                }
            }

            return true;
        }

        private void BackgroundThread()
        {
            // ThreadTracker runs the loop under the name Authentication.
            ThreadTracker.RunThread("Authentication", () => RunBackgroundThread());
        }

        private void RunBackgroundThread()
        {
            while (_threadRunning)
            {
                // waitEvent will signal when the wait timeout elapses or if forcing a reauthentication
                _waitEvent.WaitOne(_waitTimeout, false);
                // Checked after each wake so that StopJob's Set ends the loop without running
                // another check.
                if (!_threadRunning)
                {
                    break;
                }

                ThreadTracker.RunWork("Authentication", () => RunWork());
            }
        }

        /// <summary>
        /// Runs Check as a background call, with no prompts and no reauthentication. A failed check
        /// or NOT_AUTHENTICATED forces the status to NOT_AUTHENTICATED; AUTHENTICATION_UNAVAILABLE
        /// sets a 60000 ms wait, so the next attempt comes a minute later; any other outcome leaves
        /// -1, so the thread sleeps until signalled.
        /// </summary>
        private void RunWork()
        {
            // Reset first so every outcome except unavailable returns the thread to waiting
            // without timeout.
            _waitTimeout = -1;

            if(this.Check(_op.OpsAuthenticationState, false, true).IsFailed 
                || _op.OpsAuthenticationState.AuthenticationStatus == AuthenticationStatus.NOT_AUTHENTICATED)
            {
                OpsLogger.LogAlways("Background thread determined workstation not authenticated.");
                // This triggers a traffic cop
                _op.OpsAuthenticationState.AuthenticationStatus = AuthenticationStatus.NOT_AUTHENTICATED;
            }
            else
            {
                if(_op.OpsAuthenticationState.AuthenticationStatus == AuthenticationStatus.AUTHENTICATION_UNAVAILABLE)
                {
                    _waitTimeout = FREQUENCY_CHECK_MS;
                }                
            }
        }

        /// <summary>
        /// stop the main job
        /// </summary>
        public void StopJob()
        {
            try
            {
                // The flag is cleared before Set so that the woken thread sees false and leaves
                // its loop.
                _threadRunning = false;
                _waitEvent.Set();
                _waitEvent.Close();
            }
            catch (Exception ex)
            {
                CoreLogging.LogAlways(ex.Message);
            }
        }

        /// <summary>
        /// Used instead of the flow in Check when request-auth is on. Registry flags choose between
        /// reauthenticating with the workstation's ServiceHostID and verifying the OPS service,
        /// followed by the central processing service. If the gateway replies
        /// NOT_SERVICE_AUTHENTICATION and initial auth is allowed in the foreground, it prompts for
        /// EMC credentials until initial authentication succeeds or is cancelled. It then fetches
        /// keys and sets AUTHENTICATED, or sets AUTHENTICATION_UNAVAILABLE and starts the
        /// background thread.
        /// </summary>
        internal CommandResult SecExCheck(PosAuthenticationState State, bool bReauthenticate, bool isBackgroundThread)
        {
            string egatewayUrl = _authenticationRequest.AuththenticationUser.EgatewayUrl;
            long UtilityServiceID = _authenticationRequest.AuththenticationUser.ServiceId;
            if (UtilityServiceID == 0)
            {
                OpsLogger.LogAlways("Ops does not know it service id as there is no WSTATIONServiceID setting in web.config.txt or local DB !");
            }
            else
            {
                OpsLogger.LogAlways(String.Format("Ops svc id at OPS startup is {0}", UtilityServiceID));
            }
            EGatewayRC ecRc;
            String cfgStr = null;
            String authStr = null;

            bool useOpsInitialAuth, useOpsReauth;
            bool DefaultOpsAuth = false;

            // USE_OPS_AUTH turns on both initial auth and reauth; otherwise each has its own
            // registry flag, and all default to false.
            bool useOpsAuth = RegistryUtils.GetPosClientBoolValue(RegistryKeyConstants.USE_OPS_AUTH, DefaultOpsAuth);
            if (useOpsAuth)
            {
                useOpsInitialAuth = useOpsReauth = true;
            }
            else
            {
                useOpsInitialAuth = RegistryUtils.GetPosClientBoolValue(RegistryKeyConstants.USE_OPS_INITIAL_AUTH, DefaultOpsAuth);
                useOpsReauth = RegistryUtils.GetPosClientBoolValue(RegistryKeyConstants.USE_OPS_REAUTH, DefaultOpsAuth);
            }
            if (useOpsInitialAuth || useOpsReauth)
            {
                OpsLogger.LogAlways(String.Format("Ops auth enabled - UseOpsInitialAuth {0} UseOpsReAuth {1}", useOpsInitialAuth, useOpsReauth));
            }

            // 0 when ServiceHostID is not configured; the value is still used as the identity ID
            // below.
            int wsSHID = EGatewayEnvironment.Instance.GetIntConfigValue("ServiceHostID", 0);
            if (wsSHID == 0)
            {
                OpsLogger.LogAlways(String.Format("Workstation is authenticated - OPS cannot perform reauth as ServiceHostID is not configured in web.config.txt !"));
            }

            if (useOpsReauth)
            {
                // attempt to reauthenticate with ops identity                    
                CGwSecExAuthIdentity identity = new CGwSecExAuthIdentity();
                identity.mIdType = ESecExAuthIdentityType.SHID;  // SecExBroker will use SHID from its token or web.config to reauthenticate
                identity.mId = wsSHID;
                identity.mIdStr = "";
                // authStr, cfgStr and UtilityServiceID are filled by reference; the returned
                // service ID is adopted only when the request had none.
                ecRc = EGatewayClientWS.ReauthenticateIdentity(egatewayUrl, identity, false, "OPS", ref authStr, ref cfgStr, ref UtilityServiceID);
                if (ecRc == EGatewayRC.EGATEWAY_SUCCESS)
                {
                    OpsLogger.LogAlways(String.Format("Good reauth for id {0} egatewayUrl {1} opsServiceId {2} config {3}", identity, egatewayUrl, UtilityServiceID, cfgStr));

                    if (_authenticationRequest.AuththenticationUser.ServiceId == 0)
                    {
                        if (UtilityServiceID > 0)
                        {
                            OpsLogger.LogAlways(String.Format("Updated OPS to use ops svc id after reauth id {0} opsSvcId {1}", identity, UtilityServiceID));
                            _authenticationRequest.AuththenticationUser.ServiceId = UtilityServiceID;
                        }
                        else
                        {
                            OpsLogger.LogAlways(String.Format("No OPS ops svc id after reauth id {0} opsSvcId {1}", identity, UtilityServiceID));
                        }
                    }
                }
                else
                {
                    OpsLogger.LogAlways(String.Format("OPS reauth failed for id {0} egatewayUrl {1} opsServiceId {2} config {3} rc {4}", identity, egatewayUrl, UtilityServiceID, cfgStr, ecRc));   
                }
                
            }
            else
            {
                // A NOT_SERVICE_AUTHENTICATION reply here leads to the initial-auth block further
                // down.
                ecRc = EGatewayClientWS.VerifyServiceAuthentication(egatewayUrl, UtilityServiceID, "Ops svc id", ref authStr);
                if (ecRc == (EGatewayRC.EGATEWAY_NOT_SERVICE_AUTHENTICATION))
                {
                    OpsLogger.LogAlways(String.Format("OPS auth verify failed {0}", UtilityServiceID));
                }
                if (ecRc == EGatewayRC.EGATEWAY_SUCCESS)
                {
                    // check cap auth
                    int cpServiceId = AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.CP_SERVICE_ID, 0);
                    // Central processing is verified only after OPS verified successfully and the
                    // host IDs match; its result then replaces ecRc, so its failure also drives
                    // the handling below.
                    if (cpServiceId > 0)
                    {
                        int shidFromCAPS = EGatewayHandlerUtils.ServiceHostIDDiviner.GetSHIDForServiceNoDataStoreInitialized(cpServiceId,
                               (int)ServiceType.CENTRAL_PROCESSING);
                        int wsShid = EGatewayHandlerUtils.ServiceHostIDDiviner.GetServiceHostIDNoException(DatabaseSettings.GetDbSettingsSafe(DatabaseSettings.DatabaseAlias.Simph));
                        if (shidFromCAPS > -1 && shidFromCAPS != wsShid)
                        {
                            OpsLogger.LogAlways(String.Format("CAPS Authentication: CAPS ServiceHostID {0} and this Workstation ServiceHostID {1} does not match.", shidFromCAPS.ToString(),
                                                                wsShid.ToString()));
                        }
                        else
                        {
                            // Connect with CAPS id
                            ecRc = EGatewayClientWS.VerifyServiceAuthentication(egatewayUrl, cpServiceId, "CAPS svc id", ref authStr);
                            if (ecRc == (EGatewayRC.EGATEWAY_NOT_SERVICE_AUTHENTICATION))
                            {
                                OpsLogger.LogAlways(String.Format("CAPS auth verify failed {0}", cpServiceId));
                            }
                        }
                    }
                }
            }

            CGwSecExGetAuthConfigRsp authConfig = default(CGwSecExGetAuthConfigRsp);
            // Only this code triggers initial authentication; other failures fall through to the
            // key fetch and the unavailable status.
            if (ecRc == (EGatewayRC.EGATEWAY_NOT_SERVICE_AUTHENTICATION))
            {
                State.AuthenticationStatus = AuthenticationStatus.NOT_AUTHENTICATED;

                // Without initial auth enabled, or on the background thread, no prompt is
                // possible, so the method fails.
                if (!useOpsInitialAuth)
                {      
                    OpsLogger.LogAlways(String.Format("Workstation is not authenticated {0} - please authenticate WS", authStr));
                    return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                }

                if(isBackgroundThread)
                {
                    OpsLogger.LogAlways(String.Format("Workstation is not authenticated {0} - cannot perform initial auth from job", authStr));
                    return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                }

                // The server's POS type decides whether an organization must be entered.
                ecRc = EGatewayClientWS.GetAuthConfig(egatewayUrl, "Ops", ref authConfig, ref authStr);
                if (ecRc != EGatewayRC.EGATEWAY_SUCCESS)
                {
                    OpsLogger.LogAlways(String.Format("Workstation is not authenticated - OPS cannot communicate with server {0} rc {1}", egatewayUrl, ecRc));
                    return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                }
                
                bool emcNeedsOrg;
                
                    
                // Multi-tenant servers need an organization, standard servers do not, and any
                // other type fails.
                if (authConfig.mPosType == (long)Elmetor.CAL.EMcrsCALPosType.McrsCALPosTypeSimphony2MultiTenant) 
                {
                    emcNeedsOrg = true;
                    OpsLogger.LogAlways( String.Format("Performing initial authentication for ServiceHostID {0} with Simphony MT server {1}", wsSHID, egatewayUrl));
                }
                else if (authConfig.mPosType == (long)Elmetor.CAL.EMcrsCALPosType.McrsCALPosTypeSimphony2Standard)
                {
                    emcNeedsOrg = false;
                    OpsLogger.LogAlways( String.Format("Performing initial authentication for ServiceHostID {0} with Simphony server {1}", wsSHID, egatewayUrl));
                }
                else
                {
                    OpsLogger.LogAlways(String.Format("Workstation is not authenticated and server is not a Simphony 2 server {0} serverType {1}", egatewayUrl, 
                                (Elmetor.CAL.EMcrsCALPosType)authConfig.mPosType));   
                    return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                }


                CGwSecExAuthIdentity identity = new CGwSecExAuthIdentity();
                identity.mIdType = ESecExAuthIdentityType.SHID;  // SecExBroker will use SHID from its token or web.config to reauthenticate
                identity.mId = wsSHID;
                identity.mIdStr = "";

                bool retryAuthenticate = true;
                // Repeats until initial authentication succeeds; each failure shows
                // EMC_AUTHENTICATION_FAILED and prompts again, and cancelling any prompt returns
                // failure.
                while (retryAuthenticate)
                {
                    string emcUser = "";
                    string emcPassword = "";
                    string organization = "";
                
                    // prompt user for EMC User
                    if (!GetEMCCredentials(ref emcUser, ref emcPassword, emcNeedsOrg, ref organization ))
                    {
                       OpsLogger.LogAlways("Workstation is not authenticated - OPS user did not provide EMC credentials");
                       return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
                    }

                    CGwSecExCredentials credentials = new CGwSecExCredentials();
                    credentials.mUserName = emcUser;
                    credentials.mPasskey = emcPassword;
                    credentials.mOrganization = organization;

                    if (EGatewayClientWS.InitialAuthentication(credentials, egatewayUrl, identity, false, "OPS", ref authStr, ref cfgStr, ref UtilityServiceID) == true)
                    {
                        OpsLogger.LogAlways(String.Format("Good initial auth for id {0} egatewayUrl {1} config {2} opsServiceId {3} ", identity, egatewayUrl, cfgStr, UtilityServiceID));
                        // Success is recorded as EGATEWAY_SUCCESS so the code after the loop marks
                        // the workstation authenticated.
                        ecRc = EGatewayRC.EGATEWAY_SUCCESS;
                        retryAuthenticate = false;

                        if (_authenticationRequest.AuththenticationUser.ServiceId == 0)
                        {
                            if (UtilityServiceID > 0)
                            {
                                OpsLogger.LogAlways(String.Format("Updating OPS state to use ops svc id after initial auth id {0} opsSvcId {1}", identity, UtilityServiceID));
                                _authenticationRequest.AuththenticationUser.ServiceId = UtilityServiceID;
                            }
                            else
                            {
                                OpsLogger.LogAlways(String.Format("No OPS ops svc id after initial auth id {0} opsSvcId {1}", identity, UtilityServiceID));
                            }
                        }
                    }
                    else
                    {
                        _op.ShowMessage(EErrorIds.EMC_AUTHENTICATION_FAILED);
                        OpsLogger.LogAlways(String.Format("OPS Initial auth failed id type {0} Info {1}", identity, authStr));
                    }
                }
            }

            // Keys are fetched on every path that reaches this point, using the final ecRc.
            if (!GetAuthenticationAndEncryptionKeys(State, bReauthenticate, ecRc))
            {
                OpsLogger.LogAlways(String.Format("Failed to get security info - need to authenticate WS {0} opsServiceid {1} {2} {3} {4}", egatewayUrl, UtilityServiceID, bReauthenticate, ecRc, isBackgroundThread));
                return new CommandResult(EErrorIds.AUTHENTICATIONFAILED);
            }

            if (ecRc == EGatewayRC.EGATEWAY_SUCCESS)
            {
                OpsLogger.LogAlways(String.Format("Workstation is authenticated {0} {1}", egatewayUrl, UtilityServiceID));
                State.AuthenticationStatus = AuthenticationStatus.AUTHENTICATED;
                return CommandResult.Success;
            }

            // Any non-success code left here means unavailable rather than failed; the background
            // thread retries.
            State.AuthenticationStatus = AuthenticationStatus.AUTHENTICATION_UNAVAILABLE;

            // Activate authentication background thread
            if (null == _thread)
            {
                _thread = new Thread(BackgroundThread);
                _thread.Start();
            }

            if (bReauthenticate)
            {
                _waitEvent.Set();
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Prompts for user, then organization when needOrg is set, then password. Cancelling the
        /// user or organization prompt returns false; cancelling the password prompt restarts from
        /// the user prompt. emcOrg keeps the caller's value when needOrg is false.
        /// </summary>
        private bool GetEMCCredentials(ref string emcUser, ref string emcPassword, bool needOrg, ref string emcOrg)
        {
            while (true)
            {
                if (!_op.GetStringFromUserUsingSysKbd(ETitlesIds.AUTHENTICATION_NEEDED, EPromptsIds.AUTHENTICATE_USING_EMCUSER_KBD, true, out emcUser, false))
                {
                    return false;
                }
                if (needOrg && !_op.GetStringFromUserUsingSysKbd(ETitlesIds.AUTHENTICATION_NEEDED, EPromptsIds.AUTHENTICATE_USING_EMCORG_KBD, true, out emcOrg, false))
                {
                    return false;
                }

                if (_op.GetStringFromUserUsingSysKbd(ETitlesIds.AUTHENTICATION_NEEDED, EPromptsIds.AUTHENTICATE_USING_EMCPWD_KBD, true, out emcPassword, true))
                {
                    break;
                }
            }

            return true;
        }
    }
}
