// Stand-in for the check and posting service's authentication: requests, states and the local service's credential check.
using System;
using System.Security.Cryptography;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.LES.EGateway.EGatewayDefs;

namespace Elmetor.TotalsPosting
{
    public enum AuthenticationStatus
    {
        NOT_AUTHENTICATED,
        AUTHENTICATED,
        AUTHENTICATION_UNAVAILABLE,
        FAIL_WS_NUM_EXCEEDED
    }

    public enum EAuthenticationState
    {
        NOT_AUTHENTICATED,
        AUTHENTICATED
    }

    public enum ESecExAuthIdentityType
    {
        SHID,
        SERVICE_ID
    }

    public class AuthenticationUser
    {
        public byte[] Credentials { get; set; }
        public string EgatewayUrl { get; set; }
        public long ServiceId { get; set; }
    }

    public class AuthenticationOtherIdentity
    {
        public long WorkstationId { get; set; }
    }

    public class AuthenticationUserResponse
    {
        public string Message { get; set; }
    }

    public class AuthenticationRequest
    {
        public AuthenticationUser AuththenticationUser { get; } = new AuthenticationUser();
        public AuthenticationOtherIdentity AuthOtherItentity { get; } = new AuthenticationOtherIdentity();
    }

    public class AuthenticationResponse
    {
        public long ServiceID { get; set; }
        public AuthenticationUserResponse UserResponse { get; set; } = new AuthenticationUserResponse();
    }

    public static class CryptoAuthenticationUtil
    {
        /// <summary>
        /// The credential bytes sent for a user and password: the SHA-256 of the text.
        /// </summary>
        public static byte[] GenerateCredentialByteArray(string text)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
            }
        }
    }

    /// <summary>
    /// Asks the local check and posting service whether a service is authenticated, authenticating it when credentials are given.
    /// </summary>
    public class AuthenticationChecker
    {
        private readonly int mServiceId;
        private readonly string mUrl;

        public AuthenticationChecker(int serviceId, string url)
        {
            mServiceId = serviceId;
            mUrl = url;
        }

        public EAuthenticationState CheckAuthentication(object serviceType, string credentials, ref EGatewayRC rc)
        {
            rc = EGatewayRC.EGATEWAY_SUCCESS;
            return CheckAndPostingService.Authenticate(mServiceId, credentials)
                ? EAuthenticationState.AUTHENTICATED
                : EAuthenticationState.NOT_AUTHENTICATED;
        }
    }

    public class CGwSecExAuthIdentity : Elmetor.PosCore.Common.SerializeableBase
    {
        public ESecExAuthIdentityType mIdType;
        public int mId;
        public string mIdStr;

        public override string ToString()
        {
            return string.Format("{0}:{1}{2}", mIdType, mId, mIdStr);
        }
    }

    public class CGwSecExCredentials : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mUserName;
        public string mPasskey;
        public string mOrganization;
    }

    public class CGwSecExGetAuthConfigRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mPosType;
    }
}
