// Stand-in for the enterprise gateway definitions: return codes, service classes and the response interface.
// The code names these both as the namespace EGatewayDefs and as Elmetor.LES.EGateway.EGatewayDefs; the second
// form's return code converts to and from the first, so values pass between call sites of either form.
using Elmetor.EGatewayHandlerCommon;

namespace EGatewayDefs
{
    public enum EGatewayRC
    {
        EGATEWAY_SUCCESS = 0,
        EGATEWAY_RC_SUCCESS = 0,
        EGATEWAY_RC_NO_ERROR = 0,
        EGR_OK = 0,
        EGW_OK = 0,
        OK = 0,
        EGATEWAY_AUTH_FAILED = 1,
        EGATEWAY_CONNECTION_FAILED = 2,
        EGATEWAY_DB_OPERATION_FAILED = 3,
        EGATEWAY_NOT_SERVICE_AUTHENTICATION = 4,
        EGATEWAY_REAUTHENTICATION_IN_PROGRESS = 5,
        EGR_EGATEWAY_ERROR = 6,
        EGR_INVALID_PARAMETER = 7,
        ERC_InvalidCmd = 8,
        CheckNotFound = 9,
        ConnectionTimeoutExceeded = 10,
        batAPI_AUTH_ERROR_INVALID_PARAMETER = 11
    }

    public enum EServiceClass
    {
        ESC_STANDARD = 0,
        SVC_STANDALONE = 1,
        PosLogin = 2,
        KDS = 3,
        SB = 4
    }

    public interface ICGwResponse
    {
        CGwErrorCode GetReturnCode();
    }

    public static class EReturnCodes
    {
        public const CGwErrorCode RETURN_SUCCESS = CGwErrorCode.OK;
    }
}

namespace Elmetor.LES.EGateway.EGatewayDefs
{
    public struct EGatewayRC
    {
        public static readonly EGatewayRC EGATEWAY_SUCCESS = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_SUCCESS);
        public static readonly EGatewayRC EGATEWAY_RC_SUCCESS = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS);
        public static readonly EGatewayRC EGATEWAY_RC_NO_ERROR = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_RC_NO_ERROR);
        public static readonly EGatewayRC EGR_OK = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGR_OK);
        public static readonly EGatewayRC EGW_OK = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGW_OK);
        public static readonly EGatewayRC OK = new EGatewayRC(global::EGatewayDefs.EGatewayRC.OK);
        public static readonly EGatewayRC EGATEWAY_AUTH_FAILED = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_AUTH_FAILED);
        public static readonly EGatewayRC EGATEWAY_CONNECTION_FAILED = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_CONNECTION_FAILED);
        public static readonly EGatewayRC EGATEWAY_DB_OPERATION_FAILED = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_DB_OPERATION_FAILED);
        public static readonly EGatewayRC EGATEWAY_NOT_SERVICE_AUTHENTICATION = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_NOT_SERVICE_AUTHENTICATION);
        public static readonly EGatewayRC EGATEWAY_REAUTHENTICATION_IN_PROGRESS = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGATEWAY_REAUTHENTICATION_IN_PROGRESS);
        public static readonly EGatewayRC EGR_EGATEWAY_ERROR = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGR_EGATEWAY_ERROR);
        public static readonly EGatewayRC EGR_INVALID_PARAMETER = new EGatewayRC(global::EGatewayDefs.EGatewayRC.EGR_INVALID_PARAMETER);
        public static readonly EGatewayRC ERC_InvalidCmd = new EGatewayRC(global::EGatewayDefs.EGatewayRC.ERC_InvalidCmd);
        public static readonly EGatewayRC CheckNotFound = new EGatewayRC(global::EGatewayDefs.EGatewayRC.CheckNotFound);
        public static readonly EGatewayRC ConnectionTimeoutExceeded = new EGatewayRC(global::EGatewayDefs.EGatewayRC.ConnectionTimeoutExceeded);
        public static readonly EGatewayRC batAPI_AUTH_ERROR_INVALID_PARAMETER = new EGatewayRC(global::EGatewayDefs.EGatewayRC.batAPI_AUTH_ERROR_INVALID_PARAMETER);

        private readonly global::EGatewayDefs.EGatewayRC mValue;

        public EGatewayRC(global::EGatewayDefs.EGatewayRC value)
        {
            mValue = value;
        }

        public static implicit operator EGatewayRC(global::EGatewayDefs.EGatewayRC value)
        {
            return new EGatewayRC(value);
        }

        public static implicit operator global::EGatewayDefs.EGatewayRC(EGatewayRC value)
        {
            return value.mValue;
        }

        public static implicit operator EGatewayRC(int value)
        {
            return new EGatewayRC((global::EGatewayDefs.EGatewayRC)value);
        }

        public static bool operator ==(EGatewayRC a, EGatewayRC b)
        {
            return a.mValue == b.mValue;
        }

        public static bool operator !=(EGatewayRC a, EGatewayRC b)
        {
            return a.mValue != b.mValue;
        }

        public override bool Equals(object obj)
        {
            if (obj is EGatewayRC)
            {
                return ((EGatewayRC)obj).mValue == mValue;
            }
            if (obj is global::EGatewayDefs.EGatewayRC)
            {
                return (global::EGatewayDefs.EGatewayRC)obj == mValue;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return (int)mValue;
        }

        public override string ToString()
        {
            return mValue.ToString();
        }
    }

    public enum EServiceClass
    {
        ESC_STANDARD = global::EGatewayDefs.EServiceClass.ESC_STANDARD,
        SVC_STANDALONE = global::EGatewayDefs.EServiceClass.SVC_STANDALONE,
        PosLogin = global::EGatewayDefs.EServiceClass.PosLogin,
        KDS = global::EGatewayDefs.EServiceClass.KDS,
        SB = global::EGatewayDefs.EServiceClass.SB
    }
}
