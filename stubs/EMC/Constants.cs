// Stand-in for the enterprise configuration constants: page states, service types, delivery/take-out quote kinds, multimedia kinds, and the service authenticator (a plain local stand-in).
using Elmetor.LES.EGateway.EGatewayDefs;
using Elmetor.TotalsPosting;

namespace EMC.Data.Constants
{
    /// <summary>Operational states a default page is assigned to.</summary>
    public enum StateType
    {
        Login = 1,
        NotInCheck = 2,
        InCheck = 3,
        TrainingMenu = 4,
        TrainingCheck = 5,
        LoginIfEngage = 6,
        WELCOME = 7,
        HOME = 8,
        Engage = 9,
    }

    public enum ServiceType : short
    {
        Workstation = 1,
        Interface = 2,
        CCOracle = 3,
        OLC = 4,
        ConcurrentMenuItemServer = 5,
        Printing = 6,
        KDS = 7,
        CAPS = 8,
        CAPSBackup = 9,
        DigMed = 10,
        CalPropService = 11,
        Cash_Mgmt = 12,
        KDSBackup = 13,
        CENTRAL_PROCESSING = 14,
    }

    /// <summary>How the delivery time of an order was quoted.</summary>
    public enum DTODeliveryQuoteType
    {
        None = 0,
        Prepared = 1,
        UserEntered = 2,
    }

    /// <summary>How the preparation (pick-up) time of an order was quoted.</summary>
    public enum DTOPreparationQuoteType
    {
        None = 0,
        Prepared = 1,
        UserEntered = 2,
    }

    /// <summary>Order methods of delivery and take-out.</summary>
    public enum DTOMethod
    {
        None = 0,
        Delivery = 1,
        Takeout = 2,
    }

    public enum MultimediaType
    {
        None = 0,
        Logo = 1,
    }

    /// <summary>
    /// Authenticates services with the enterprise. Sign-in services are not rebuilt: this stand-in
    /// accepts any user that is given and asks for no encryption.
    /// </summary>
    public static class ServiceAuthenticator
    {
        public static EGatewayRC VerifyAuthentication(AuthenticationUser user, ref bool encryptionRequired)
        {
            encryptionRequired = false;
            return user == null ? EGatewayRC.EGATEWAY_AUTH_FAILED : EGatewayRC.EGATEWAY_SUCCESS;
        }

        public static EGatewayRC ReAuthenticate(string egatewayUrl, long serviceId, int retryCount)
        {
            // Called only after VerifyAuthentication succeeded; the local enterprise accepts the service again at once (no background step).
            return EGatewayRC.EGATEWAY_SUCCESS;
        }

        public static EGatewayRC Authenticate(AuthenticationRequest request, ref AuthenticationResponse response)
        {
            if (request == null || request.AuththenticationUser == null)
            {
                return EGatewayRC.EGATEWAY_AUTH_FAILED;
            }
            if (response == null)
            {
                response = new AuthenticationResponse();
            }
            response.ServiceID = request.AuththenticationUser.ServiceId;
            return EGatewayRC.EGATEWAY_SUCCESS;
        }
    }
}
