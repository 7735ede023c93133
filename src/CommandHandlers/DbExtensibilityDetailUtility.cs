/*
 * Builds a database extensibility detail record from converter data, and reads the type name back
 * out of a stored record. CreateDbExtensibilityDataDetail makes a private instance that checks the
 * converter's strings one at a time, composes the app name and the colon-separated data name, and
 * adds encryption settings when encryption is on. A failing check records one reason, marks the
 * instance as failed and reports the instance back to the converter data; the static method then
 * logs that reason and returns null. ExtractFullyQualifiedAssemblyName reverses the data name
 * format by splitting on the separator and taking the third part.
 */
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore.DbRecords;
using System;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Encapsulates methods that create <see cref="DbExtensibilityDataDetail"/> records to be inserted into the database from data acquired
    /// in the <see cref="IExtensibilityDetailConverterData"/> class.
    /// </summary>
    class DbExtensibilityDetailUtility
    {
        #region Extensibility data name constant(s)
        /// <summary>
        /// The data name has the form name:serializer:typename, so the type name sits at index 2
        /// after splitting on ':'; SerializerType fills the middle part.
        /// </summary>
        public const char ExtensibilityDataNameSeparator = ':';
        public const int DataObjectFullyQualifiedNamePosition = 2;
        public const string SerializerType = "XmlSerializer";
        #endregion

        #region Fields
        /// <summary>
        /// Set only when the constructor receives a non-null converter; every other member reads
        /// it.
        /// </summary>
        private readonly IExtensibilityDetailConverterData _extensibilityDataDetailConverterData;
        /// <summary>
        /// Cached build result; it stays null after a failed build.
        /// </summary>
        private DbExtensibilityDataDetail _dbExtensibilityDataDetail;
        private string _dbExtensibilityDataDetailInitializationError;
        private bool _isDbExtensibilityDataDetailInitializationFailed;

        #endregion

        #region Constructor
        /// <summary>
        /// Private, so CreateDbExtensibilityDataDetail is the only way to get an instance, and it
        /// calls GetDbExtensibilityDataDetail right after construction.
        /// </summary>
        private DbExtensibilityDetailUtility(IExtensibilityDetailConverterData extensibilityDataDetailConverterData)
        {
            if(extensibilityDataDetailConverterData != null)
            {
                _extensibilityDataDetailConverterData = extensibilityDataDetailConverterData;
            }
        }
        #endregion

        #region Methods
        private void SetDbExtensibilityDataDetail()
        {
            // The previous result is cleared first, so a failed attempt never leaves an older
            // record behind.
            _dbExtensibilityDataDetail = null;
            DbExtensibilityDataDetail dbExtensibilityDataDetail = null;
            try
            {
                ExtensibilityDataInfo dbExtensibilityDataInfo = new ExtensibilityDataInfo();
                // Every converter value is read once up front, and the checks below test these
                // local copies.
                string loyaltyModuleDataSerializedAsXml = _extensibilityDataDetailConverterData.DataObjectAsXml;
                string extensibilityName = _extensibilityDataDetailConverterData.ExtensibilityName;
                string dataObjectToString = _extensibilityDataDetailConverterData.DataObjectToString;
                string dataObjectFullyQualifiedName = _extensibilityDataDetailConverterData.AssemblyQualifiedName;
                string preamble = _extensibilityDataDetailConverterData.Preamble;
                bool isDataEncrypted = _extensibilityDataDetailConverterData.IsDataEncryptionEnabled;
                long workstationKeyId = _extensibilityDataDetailConverterData.WorkstationKeyID;
                byte[] sessionKey = _extensibilityDataDetailConverterData.SessionKey;
                DataEncryptorDelegate dataEncryptorDelegate = _extensibilityDataDetailConverterData.DataEncryptorDelegate;

                if(_extensibilityDataDetailConverterData != null)
                {
                    if(dbExtensibilityDataInfo != null)
                    {
                        // The checks run in this order, and the first empty value ends the build
                        // with its own reason: serialized XML, extensibility name, data object
                        // string, preamble, then type name.
                        if(string.IsNullOrEmpty(loyaltyModuleDataSerializedAsXml) == false)
                        {
                            if(string.IsNullOrEmpty(extensibilityName) == false)
                            {
                                if(string.IsNullOrEmpty(dataObjectToString) == false)
                                {
                                    if(string.IsNullOrEmpty(preamble) == false)
                                    {
                                        if(string.IsNullOrEmpty(dataObjectFullyQualifiedName) == false)
                                        {
                                            dbExtensibilityDataInfo.StringData = loyaltyModuleDataSerializedAsXml;
                                            // Example: extensibility name "Loyalty" and data
                                            // object string "Issue" give the app name
                                            // "Loyalty:Issue", and type name "Ns.Type" gives the
                                            // data name "Loyalty:XmlSerializer:Ns.Type"; the
                                            // preamble becomes the data type.
                                            dbExtensibilityDataInfo.ExtensibilityAppName = string.Format("{0}:{1}", extensibilityName, dataObjectToString);
                                            dbExtensibilityDataInfo.ExtensibilityDataName = string.Format("{0}:{1}:{2}", extensibilityName, SerializerType, dataObjectFullyQualifiedName);
                                            dbExtensibilityDataInfo.ExtensibilityDataType = preamble;
                                            dbExtensibilityDataInfo.Encrypt = isDataEncrypted;

                                            // With encryption on, a key id of at least 1, a
                                            // session key and an encryptor delegate must all be
                                            // present, or an error is recorded and no record is
                                            // made; with encryption off, none of them is copied.
                                            if(dbExtensibilityDataInfo.Encrypt)
                                            {
                                                if (workstationKeyId > 0)
                                                {
                                                    if (sessionKey != null)
                                                    {
                                                        if (dataEncryptorDelegate != null)
                                                        {
                                                            dbExtensibilityDataInfo.WsKeyId = workstationKeyId;
                                                            dbExtensibilityDataInfo.SessionKey = sessionKey;
                                                            dbExtensibilityDataInfo.Encryptor = dataEncryptorDelegate;
                                                            dbExtensibilityDataDetail = new DbExtensibilityDataDetail(dbExtensibilityDataInfo);
                                                        }
                                                        else
                                                        {
                                                            SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed. The DataEncryptorDelegate is null.");
                                                        }
                                                    }
                                                    else
                                                    {
                                                        SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed. The session key is null.");
                                                    }
                                                }
                                                else
                                                {
                                                    SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed. The workstation key id is less than 1.");
                                                }
                                            }
                                            else
                                            {
                                                dbExtensibilityDataDetail = new DbExtensibilityDataDetail(dbExtensibilityDataInfo);
                                            }

                                            // Only a record that was actually created replaces the
                                            // cleared cache, so every failure path leaves
                                            // _dbExtensibilityDataDetail null.
                                            if(dbExtensibilityDataDetail != null)
                                            {
                                                _dbExtensibilityDataDetail = dbExtensibilityDataDetail;
                                            }
                                        }
                                        else
                                            SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed.  Could not retrieve the qualified assembly name.");
                                    }
                                    else
                                        SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed.  Could not retrieve the preamble string.");
                                }
                                else
                                    SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed.  Could not retrieve the data object to string.");
                            }
                            else
                                SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed.  Could not retrieve the extensibility string name.");
                        }
                        else
                            SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed.  The serialized xml verion of the data object is null.");
                    }
                    else
                        SetDbExtensibilityDataDetailInitializationError("The creation of the extensibility data info object has failed.  ExtensibilityDataInfo is null.");
                }
                else
                    SetDbExtensibilityDataDetailInitializationError("Aborted because the IExtensibilityDataDetailConverterData object is null.");
            }
            catch(Exception e)
            {
                // Exceptions from the converter properties or the record constructor become a
                // recorded error instead of propagating.
                SetDbExtensibilityDataDetailInitializationError(string.Format("Exception was thrown during the creation of the DbExtensibilityDataDetail object: {0}", e.Message));
            }
        }

        private DbExtensibilityDataDetail GetDbExtensibilityDataDetail()
        {
            // Builds lazily; because a failure leaves the cache null, each further call retries
            // the build.
            if (_dbExtensibilityDataDetail == null)
            {
                SetDbExtensibilityDataDetail();
            }
            return _dbExtensibilityDataDetail;
        }

        private void SetDbExtensibilityDataDetailInitializationError(string reason)
        {
            // A later call overwrites an earlier reason, so only the most recent one is kept.
            _isDbExtensibilityDataDetailInitializationFailed = true;
            _dbExtensibilityDataDetailInitializationError = reason;

            if(_extensibilityDataDetailConverterData != null)
            {
                // Hands this instance to the converter data so it can read InitializationError.
                _extensibilityDataDetailConverterData.SetDbExtensibilityDataDetailUtilityError(this);
            }
        }
        #endregion

        #region Public static methods
        /// <summary>
        /// Creates an instance of a <seealso cref="DbExtensibilityDataDetail"/> object from data contained in ExtensibilityDataDetailConverterData.
        /// The resulting object is encrypted (if the flag is on) and served up as an instance of the DbExtensibilityDataDetail class.
        /// Returns null if the ExtensibilityDataDetailConverterData instance is null or the DbExtensibilityDataDetail could not be created.
        /// </summary>
        /// <param name="extensibilityDataDetailConverterData">Contains the data needed to create a <see cref="DbExtensibilityDataDetail"/></param>
        public static DbExtensibilityDataDetail CreateDbExtensibilityDataDetail(IExtensibilityDetailConverterData extensibilityDataDetailConverterData)
        {
            // Null input returns null without logging; otherwise the error is logged only when the
            // build failed and left a non-empty reason.
            DbExtensibilityDataDetail dbExtensibilityDataDetail = null;

            if(extensibilityDataDetailConverterData != null)
            {
                 DbExtensibilityDetailUtility instance = new DbExtensibilityDetailUtility(extensibilityDataDetailConverterData);
                if(instance != null)
                {
                    dbExtensibilityDataDetail = instance.GetDbExtensibilityDataDetail();
                    if (dbExtensibilityDataDetail == null && instance._isDbExtensibilityDataDetailInitializationFailed && !string.IsNullOrEmpty(instance._dbExtensibilityDataDetailInitializationError))
                    {
                        const ELogLevel logLevelError = ELogLevel.Error;
                        LogUtils.Log(logLevelError, instance._dbExtensibilityDataDetailInitializationError, (ErrorCode)0);
                    }
                }
            }
            return dbExtensibilityDataDetail;
        }


        /// <summary>
        /// Extracts the Fully Qualified Assembly name from the DbExtensibilityDataInfo
        /// </summary>
        public static string ExtractFullyQualifiedAssemblyName(DbExtensibilityDataDetail dbExtensibilityDataDetail)
        {
            // Returns null for a null record, an empty data name, fewer than three colon-separated
            // parts, or an empty third part.
            string fullyQualifiedAssemblyName = null;

            if (dbExtensibilityDataDetail != null && !string.IsNullOrEmpty(dbExtensibilityDataDetail.ExtensibilityDataName))
            {
                const int extensibilityDataNameCharacterSplitCountWithAssemblyQualifiedName = 3; // extensibilitydataname:serializer:fullyqualifiedname
                string[] extensibilityDataNameArray = dbExtensibilityDataDetail.ExtensibilityDataName.Split(ExtensibilityDataNameSeparator);
                // At least three parts are needed: "Loyalty:XmlSerializer:Ns.Type" splits into
                // three and returns "Ns.Type", but if the extensibility name itself contained a
                // colon, index 2 would hold a different part.
                if (extensibilityDataNameArray != null && extensibilityDataNameArray.Length > (extensibilityDataNameCharacterSplitCountWithAssemblyQualifiedName - 1)) // zero based array
                {
                    string possibleFullyQualifiedName = extensibilityDataNameArray[DataObjectFullyQualifiedNamePosition];
                    if (string.IsNullOrEmpty(possibleFullyQualifiedName) == false)
                    {
                        fullyQualifiedAssemblyName = possibleFullyQualifiedName;
                    }
                }
            }
            return fullyQualifiedAssemblyName;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Holds the reason from the last failed build, or null if no build failed.
        /// </summary>
        public string InitializationError
        {
            get { return _dbExtensibilityDataDetailInitializationError; }
        }
        #endregion
    }
}
