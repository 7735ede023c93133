/*
 * Gathers everything a detail converter needs to store loyalty module data as extensibility
 * detail, all at construction. From the module data it takes the XML and ToString forms, the
 * runtime type name, the preamble and the encryption flag. From the check session it takes the
 * workstation key ID, the session key and an encryptor bound to the processor. The constructor
 * calls one private Retrieve method per field, and the interface properties only read those fields
 * back. The one value that can change later is the error text copied in by
 * SetDbExtensibilityDataDetailUtilityError.
 */
using Elmetor.CommandModule.Loyalty;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class LoyaltyModuleDataExtensibilityDataDetailConverterData : IExtensibilityDetailConverterData
    {
        /// <summary>
        /// Holds the serialized module data; stays null if serialization threw or if either
        /// constructor argument was null.
        /// </summary>
        private readonly string _dataObjectAsXml;
        private readonly string _extensibilityName;
        private readonly string _dataObjectString;
        private readonly string _preamble;
        private readonly string _assemblyQualifiedName;
        private readonly bool _encryptExtensibilityData;

        /// <summary>
        /// Stays 0 when the constructor skips retrieval, which differs from the -1 that
        /// RetrieveWorkstationKeyID returns when the authentication state is missing.
        /// </summary>
        private readonly long _workstationKeyID;
        private readonly byte[] _sessionKey;
        private readonly DataEncryptorDelegate _dataEncryptorDelegate;

        /// <summary>
        /// The only field that is not readonly; null until SetDbExtensibilityDataDetailUtilityError
        /// receives a non-null utility.
        /// </summary>
        private string _dbExtensibilityDataDetailUtilityError;

        public LoyaltyModuleDataExtensibilityDataDetailConverterData(LoyaltyModuleData loyaltyModuleData, CheckSession checkSession)
        {
            // When either argument is null no Retrieve method runs, so every property keeps its
            // default: null strings, key and encryptor, false for encryption and 0 for the key ID.
            if (loyaltyModuleData != null && checkSession != null)
            {
                _dataObjectAsXml = RetrieveDataObjectAsXml(loyaltyModuleData);
                _extensibilityName = RetrieveExtensibilityName(loyaltyModuleData);
                _dataObjectString = RetrieveDataObjectToString(loyaltyModuleData);
                _assemblyQualifiedName = RetrieveAssemblyQualifiedName(loyaltyModuleData);
                _encryptExtensibilityData = RetrieveEncryptExtensibilityDataSetting(loyaltyModuleData);

                _workstationKeyID = RetrieveWorkstationKeyID(checkSession);
                _sessionKey = RetrieveSessionKey(checkSession);
                _dataEncryptorDelegate = RetrieveDataEncryptorDelegate(checkSession);
                _preamble = RetrievePreamble(loyaltyModuleData);
            }
        }

        private string RetrievePreamble(LoyaltyModuleData loyaltyModuleData)
        {
            string value = null;

            if (loyaltyModuleData != null)
            {
                value = loyaltyModuleData.ModuleDriverPreamble;
            }

            return value;
        }

        private string RetrieveDataObjectAsXml(LoyaltyModuleData loyaltyModuleData)
        {
            string value = null;

            if (loyaltyModuleData != null)
            {
                // A serialization failure is logged with its message and any inner exception, and
                // null is returned instead of throwing, so construction still succeeds.
                try
                {
                    value = CommandModuleSerializer.ObjectToXml(loyaltyModuleData);
                }
                catch (System.Exception e)
                {
                    string eMessage = "Loyalty serialization exception: " + e.Message;
                    if (e.InnerException != null)
                    {
                        eMessage += " \nInnerException: " + e.InnerException;
                    }
                    CoreLogging.LogAlways(eMessage);
                }
            }

            return value;
        }

        private string RetrieveExtensibilityName(LoyaltyModuleData loyaltyModuleData)
        {
            // A fixed name, returned whatever argument is passed.
            return "Loyalty";
        }

        private string RetrieveDataObjectToString(LoyaltyModuleData loyaltyModuleData)
        {
            string value = null;

            if (loyaltyModuleData != null)
            {
                value = loyaltyModuleData.ToString();
            }

            return value;
        }

        private string RetrieveAssemblyQualifiedName(LoyaltyModuleData loyaltyModuleData)
        {

            string value = null;

            if (loyaltyModuleData != null)
            {
                // Uses the runtime type, so an instance of a derived type reports the derived
                // type's name.
                value = loyaltyModuleData.GetType().AssemblyQualifiedName;
            }

            return value;
        }

        private bool RetrieveEncryptExtensibilityDataSetting(LoyaltyModuleData loyaltyModuleData)
        {
            bool value = false;

            if (loyaltyModuleData != null)
            {
                value = loyaltyModuleData.EncryptData;
            }

            return value;
        }

        private long RetrieveWorkstationKeyID(CheckSession checkSession)
        {
            // Returned when the processor or its authentication state is missing; for example, a
            // session whose OpsProc is null yields -1.
            long value = -1L;

            if (checkSession != null && checkSession.OpsProc != null && checkSession.OpsProc.OpsAuthenticationState != null)
            {
                value = checkSession.OpsProc.OpsAuthenticationState.WorkstationAuthKeyID;
            }

            return value;
        }

        private byte[] RetrieveSessionKey(CheckSession checkSession)
        {
            byte[] value = null;

            if (checkSession != null && checkSession.OpsProc != null && checkSession.OpsProc.OpsAuthenticationState != null)
            {
                value = checkSession.OpsProc.OpsAuthenticationState.EncryptedSessionKey;
            }

            return value;
        }

        private DataEncryptorDelegate RetrieveDataEncryptorDelegate(CheckSession checkSession)
        {
            DataEncryptorDelegate value = null;

            if (checkSession != null && checkSession.OpsProc != null && checkSession.OpsProc.OpsAuthenticationState != null)
            {
                // Wraps the processor's EncryptWithSessionKey as a delegate bound to that
                // processor instance; it is null under the same missing-authentication-state
                // condition as the key ID and session key.
                value = new DataEncryptorDelegate(checkSession.OpsProc.EncryptWithSessionKey);
            }

            return value;
        }

        public void SetDbExtensibilityDataDetailUtilityError(DbExtensibilityDetailUtility dbExtensibilityDataDetailUtility)
        {
            // A null utility leaves any earlier error text in place.
            if (dbExtensibilityDataDetailUtility != null)
            {
                _dbExtensibilityDataDetailUtilityError = dbExtensibilityDataDetailUtility.InitializationError;
            }
        }

        public string DbExtensibilityDataDetailUtilityError
        {
            get { return _dbExtensibilityDataDetailUtilityError; }
        }

        public string DataObjectAsXml
        {
            get { return _dataObjectAsXml; }
        }

        public string ExtensibilityName
        {
            get { return _extensibilityName; }
        }

        public string DataObjectToString
        {
            get { return _dataObjectString; }
        }

        public string Preamble
        {
            get { return _preamble; }
        }

        public string AssemblyQualifiedName
        {
            get { return _assemblyQualifiedName; }
        }

        public bool IsDataEncryptionEnabled
        {
            get { return _encryptExtensibilityData; }
        }

        public long WorkstationKeyID
        {
            get { return _workstationKeyID; }
        }

        public byte[] SessionKey
        {
            get { return _sessionKey; }
        }

        public DataEncryptorDelegate DataEncryptorDelegate
        {
            get { return _dataEncryptorDelegate; }
        }
    }
}
