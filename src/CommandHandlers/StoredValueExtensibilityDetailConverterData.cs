/*
 * Captures stored value module data and the check session's authentication details once, at
 * construction, as input for an extensibility detail converter. From the module data it takes the
 * XML and ToString forms, the runtime type name, the preamble and the encryption flag. From the
 * session it takes the workstation key ID, the session key and an encryptor delegate. The
 * constructor fills each readonly field from its own Retrieve method, and the properties return
 * the fields unchanged. Only the utility error text can be set afterwards.
 */
using Elmetor.CommandModule.StoredValue;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal class StoredValueExtensibilityDetailConverterData : IExtensibilityDetailConverterData
    {
        /// <summary>
        /// Null when serialization failed or when the constructor skipped retrieval.
        /// </summary>
        private readonly string _dataObjectAsXml;
        private readonly string _extensibilityName;
        private readonly string _dataObjectString;
        private readonly string _preamble;
        private readonly string _assemblyQualifiedName;
        private readonly bool _encryptExtensibilityData;

        /// <summary>
        /// Stays 0 if construction skipped retrieval, and is -1 if the session's authentication
        /// state chain was incomplete.
        /// </summary>
        private readonly long _workstationKeyID;
        private readonly byte[] _sessionKey;
        private readonly DataEncryptorDelegate _dataEncryptorDelegate;

        /// <summary>
        /// Stays null until a non-null utility is passed to
        /// SetDbExtensibilityDataDetailUtilityError; a later call with null keeps the old text.
        /// </summary>
        private string _dbExtensibilityDataDetailUtilityError;

        public StoredValueExtensibilityDetailConverterData(StoredValueModuleData storedValueModuleData, CheckSession checkSession)
        {
            // A null argument leaves all fields at their defaults, so callers get null strings and
            // a null encryptor rather than an exception.
            if (storedValueModuleData != null && checkSession != null)
            {
                _dataObjectAsXml = RetrieveDataObjectAsXml(storedValueModuleData);
                _extensibilityName = RetrieveExtensibilityName(storedValueModuleData);
                _dataObjectString = RetrieveDataObjectToString(storedValueModuleData);
                _assemblyQualifiedName = RetrieveAssemblyQualifiedName(storedValueModuleData);
                _encryptExtensibilityData = RetrieveEncryptExtensibilityDataSetting(storedValueModuleData);

                _workstationKeyID = RetrieveWorkstationKeyID(checkSession);
                _sessionKey = RetrieveSessionKey(checkSession);
                _dataEncryptorDelegate = RetrieveDataEncryptorDelegate(checkSession);
                _preamble = RetrievePreamble(storedValueModuleData);
            }
        }

        private string RetrievePreamble(StoredValueModuleData storedValueModuleData)
        {
            string value = null;

            if (storedValueModuleData != null)
            {
                // Returns the module's preamble as is, which may itself be null.
                return storedValueModuleData.ModuleDriverPreamble;
            }

            return value;
        }

        private string RetrieveDataObjectAsXml(StoredValueModuleData storedValueModuleData)
        {
            string value = null;

            if (storedValueModuleData != null)
            {
                // Any serialization exception is caught and dropped without logging; null is then
                // returned and construction continues.
                try
                {
                    value = CommandModuleSerializer.ObjectToXml(storedValueModuleData);
                }
                catch (System.Exception)
                {
                }
            }

            return value;
        }

        private string RetrieveExtensibilityName(StoredValueModuleData storedValueModuleData)
        {
            // A constant name, returned whatever data is passed.
            return "StoredValue";
        }

        private string RetrieveDataObjectToString(StoredValueModuleData storedValueModuleData)
        {
            string value = null;

            if (storedValueModuleData != null)
            {
                value = storedValueModuleData.ToString();
            }

            return value;
        }

        private string RetrieveAssemblyQualifiedName(StoredValueModuleData storedValueModuleData)
        {
            string value = null;

            if (storedValueModuleData != null)
            {
                // Uses the runtime type name, so a derived module data type reports its own name.
                value = storedValueModuleData.GetType().AssemblyQualifiedName;
            }

            return value;
        }

        private bool RetrieveEncryptExtensibilityDataSetting(StoredValueModuleData storedValueModuleData)
        {
            bool value = false;

            if (storedValueModuleData != null)
            {
                value = storedValueModuleData.EncryptData;
            }

            return value;
        }

        private long RetrieveWorkstationKeyID(CheckSession checkSession)
        {
            long value = -1L;

            // Each step of the session, processor and authentication state chain is null-checked;
            // if any step is missing, -1 is returned.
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
                // A delegate bound to the session's processor instance; it is null when the
                // authentication state is absent, mirroring the key ID and session key checks.
                value = new DataEncryptorDelegate(checkSession.OpsProc.EncryptWithSessionKey);
            }

            return value;
        }

        public void SetDbExtensibilityDataDetailUtilityError(DbExtensibilityDetailUtility dbExtensibilityDataDetailUtility)
        {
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
