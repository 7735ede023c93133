/*
 * Provides a form for looking up an employee by ID number through the EGateway and adding that
 * employee to the current revenue center. The number is set through the bound EmployeeNumber
 * property or a numeric keyboard. The search command sends a synchronous request, publishes a
 * one-entry EmployeeList for the view, and keeps the full reply in mEmployeeData. The add command
 * asks the operator to confirm, registers an employee instance with the enterprise, then posts the
 * employee record and the instance to check and posting and to the local store, and reloads the
 * local tables. Adding relies on an earlier successful search because mEmployeeData feeds the
 * record posting, and CPFailed gathers check-and-posting send failures so the final message can
 * change.
 */
namespace Elmetor.Ops.PMC.Functions
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;

    using Elmetor.Ops.Input;
    using Elmetor.Ops.State;
    using Elmetor.Ops.Communications;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.Text;
    using Elmetor.LES.EGateway;
    using Elmetor.LES.EGateway.EGatewayClient;
    using Elmetor.LES.EGateway.EGatewayDefs;
    using Elmetor.TotalsPosting;
    using Elmetor.EGatewayHandlerCommon;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.DataStore.DbRecords;
    using SimphonyUtilities.Settings;
    using Action = Elmetor.Ops.State.Action;

    /// <summary>
    /// Page bound through SystemTemplate; PropertyChanged notifications tell the view to re-read
    /// EmployeeList and EmployeeNumber after searches.
    /// </summary>
    class AddEmployee : BaseForm, INotifyPropertyChanged
    {
        private EmployeeInfoList                    m_EmployeeList;
        private TranslatedText                      m_TranslatedText;
        private ITranslatableString                 m_FormTitle;
        private ITranslatableString                 m_IndexHeader;
        private ITranslatableString                 m_EmployeeLastNameHeader;
        private ITranslatableString                 m_EmployeeFirstNameHeader;
        private ITranslatableString                 m_EmployeeNumberLabel;
        private ITranslatableString                 m_Search;
        private ITranslatableString                 m_AddEmployee;
        private ITranslatableString                 m_showNumericKB;
        /// <summary>
        /// Zero means no employee number is held; the EmployeeNumber getter shows it as an empty
        /// string.
        /// </summary>
        private long                                m_EmployeeIDNumber;
        /// <summary>
        /// Outcome of the last parse through the EmployeeNumber setter; it starts as ValueIsEmpty,
        /// so a search before any input is rejected.
        /// </summary>
        private MathUtils.ToIntResult               toIntResult = MathUtils.ToIntResult.ValueIsEmpty;
        private EGatewayClientWS                    mEGatewayClient;
        private string                              mEGatewayUrl;
        /// <summary>
        /// Full gateway reply from the last successful search; AddEmployeeToCPAndLocal serializes
        /// and posts it, so it stays null until a search succeeds.
        /// </summary>
        private EmployeeData                        mEmployeeData;
        /// <summary>
        /// Set when a check-and-posting send fails during an add; once true it stays true until the
        /// next add resets it, and it swaps the final message for EmployeeUpdateHHFailed.
        /// </summary>
        private bool                                CPFailed = false;

        public AddEmployee(TranslatedText tt)
        {
            // The translated text must be stored before InitTranslatableContent, which builds
            // every label from it.
            m_TranslatedText = tt;
            InitTranslatableContent();
            m_EmployeeList = new EmployeeInfoList();
        }

        public override string  SystemTemplate
        {
            get
            {
                return "PMC.Functions.AddEmployee";
            }
        }

        public override String Title
        {
            get
            {
                // Each label getter resolves its string at read time, so a language change shows
                // on the next binding refresh.
                return m_FormTitle.GetString(OpsContext.CurrentLangId);
            }
        }

        public String EmployeeNumberLabel
        {
            get { return m_EmployeeNumberLabel.GetString(OpsContext.CurrentLangId); }
        }

        public String IndexHeader
        {
            get { return m_IndexHeader.GetString(OpsContext.CurrentLangId); }
        }

        public String LastNameHeader
        {
            get { return m_EmployeeLastNameHeader.GetString(OpsContext.CurrentLangId); }
        }

        public String FirstNameHeader
        {
            get { return m_EmployeeFirstNameHeader.GetString(OpsContext.CurrentLangId); }
        }

        public String Search
        {
            get { return m_Search.GetString(OpsContext.CurrentLangId); }
        }

        public String AddEmpl
        {
            get { return m_AddEmployee.GetString(OpsContext.CurrentLangId); }
        }

        public String ShowKB
        {
            get { return m_showNumericKB.GetString(OpsContext.CurrentLangId); }
        }

        public EmployeeInfo SelectedEmployee
        {
            get;
            set;
        }

        public String EmployeeNumber
        {
            get
            {
                // Hides a zero so the entry field shows blank rather than "0".
                if (m_EmployeeIDNumber == 0)
                {
                    return "";
                }
                else
                {
                    return m_EmployeeIDNumber.ToString();
                }
            }

            set
            {
                // The parse result is kept for SearchEmployee's guard; the setter raises no
                // PropertyChanged, so the view is not re-read here.
                toIntResult = MathUtils.StringToInt64(value, out m_EmployeeIDNumber);
            }
        }

        public EmployeeInfoList EmployeeList
        {
            get
            {
                return m_EmployeeList;
            }

            set
            {
                // The notification fires even when the same list is assigned again, which forces
                // the view to refresh.
                if (m_EmployeeList != value) { m_EmployeeList = value; }
                OnPropertyChanged("EmployeeList");
            }
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Every command, including Close, is refused unless the session's role allows running
            // PMC.
            if (!OpsContext.OpsProcessor.CheckSession.EmplSession.RolePrivileges.RunPmc)
            {
                return new CommandResult(OpsText.EErrorIds.InvalidRole);
            }

            // Commands are matched on type plus text; any other command falls through and still
            // returns Success.
            if (command.Command == OpsCommandType.PMCCommand && command.Text == "SearchEmployee")
            {
                SearchEmployee();
            }

            else if (command.Command == OpsCommandType.PMCCommand && command.Text == "AddEmployee")
            {
                AddEmployeeInformation();
            }

            else if (command.Command == OpsCommandType.PMCCommand && command.Text == "ShowNumericKeyboard")
            {
                ShowNumericKeyboard();
            }

            else if (command.Command == OpsCommandType.Close)
            {
                ClosePage();
            }

            return CommandResult.Success;
        }

        private void SearchEmployee()
        {
            bool getGWInformationStatus = false;
            TransTextString searchError;

            // A search goes ahead if a non-zero number is held or the last parse was Valid;
            // ShowNumericKeyboard sets the number without touching toIntResult, so its non-zero
            // values pass.
            if (m_EmployeeIDNumber == 0 && toIntResult != MathUtils.ToIntResult.Valid)
            {
                searchError = new TransTextString(OpsText.EErrorIds.EmployeeIdNotFound, m_TranslatedText);
                OpsContext.ShowMessage(searchError.GetString(OpsContext.CurrentLangId));
                OnPropertyChanged("EmployeeNumber");
                return;
            }

            // The request carries the employee ID number and the current language.
            CGwEmployeeInformationReq request = new CGwEmployeeInformationReq();
            request.mIDNumber = m_EmployeeIDNumber;
            request.mLangID = OpsContext.CurrentLangId;

            CGwEmployeeInformationRsp response = new CGwEmployeeInformationRsp();

            try
            {
                EGatewayClientWS client = GetClient();
                if (client == null)
                {
                    throw new Exception("Can not create EGateway client");
                }

                NetDatagram reqdg = null;
                NetDatagram rspdg = null;

                using (MemoryStream ms = new MemoryStream())
                {
                    request.Serialize(ms);
                    byte[] dgbytes = ms.ToArray();
                    // The request payload is the serialized request bytes, addressed to the server
                    // target as a standalone service.
                    reqdg = new NetDatagram((int)EMsgTypes.EGW_GET_EMPLOYEE_INFO_REQ, (int)EGWTargetIdTypes.TIDT_SERVER, EServiceClass.SVC_STANDALONE, dgbytes, 0, dgbytes.Length, 180);
                }

                EGatewayRC retVal = client.SendSyncRequest(reqdg, out rspdg);
                // Any return code other than EGW_OK throws, using the gateway's own error text
                // when the reply carries one; the catch below logs it.
                if (retVal != EGatewayRC.EGW_OK)
                {
                    ThrowAppErrorException(retVal, rspdg);
                }
                using (MemoryStream ms = new MemoryStream(rspdg.mData))
                {
                    response.Deserialize(ms);
                }

                if (response != null)
                {
                    // A successful search replaces the list with a single entry built from the
                    // reply, so earlier results are dropped.
                    m_EmployeeList = new EmployeeInfoList();
                    DbEmployee tEmpl = new DbEmployee()
                    {
                        FirstName = response.mFirstName,
                        LastName = response.mLastName,
                        LangID = new LangID(response.mLangID),
                        EmployeeID = new EmployeeID(response.mEmployeeID),
                        ObjectNumber = response.mEmployeeObjectNumber,
                        IdNumber = m_EmployeeIDNumber
                    };
                    // Wraps the reply as a DbEmployee so the list shows the same EmployeeInfo type
                    // used elsewhere; IdNumber is the searched number.
                    EmployeeInfo tEmployee = new EmployeeInfo(tEmpl, OpsContext.DataStore, OpsContext.CurrentLangId);
                    m_EmployeeList.Add(tEmployee);
                    // The full reply is kept for a later add, and the status flag is set only
                    // after this succeeds.
                    SetEmployeeData(response);
                    getGWInformationStatus = true;
                    OnPropertyChanged("EmployeeList");
                }

            }
            catch (Exception e)
            {
                // Connection, send and deserialize failures are logged and swallowed here; the
                // status flag stays false, so the user sees "no employee found".
                LogUtils.LogException("SerachEmployee", EGatewayAppParams.LOG_ZONE_INDEX.ZI_EGW_ROP_ALL, e, ErrorCode.EGC_GENERAL_ERROR);
            }

            // This also covers a failed search that leaves the previous list on screen: the flag
            // is false, so the message still appears.
            if (m_EmployeeList == null || m_EmployeeList.Count == 0 || !getGWInformationStatus)
            {
                searchError = new TransTextString(OpsText.EAddEmployeeIds.NoEmployeeFound, m_TranslatedText);
                OpsContext.ShowMessage(searchError.GetString(OpsContext.CurrentLangId));
                OnPropertyChanged("EmployeeNumber");
            }
        }

        /// <summary>
        /// Copies every gateway field into the EmployeeData object that AddEmployeeToCPAndLocal
        /// later serializes; LocaleInfoID is widened to long.
        /// </summary>
        private void SetEmployeeData(CGwEmployeeInformationRsp rsp)
        {
            mEmployeeData = new EmployeeData();
            mEmployeeData.EmployeeID = rsp.mEmployeeID;
            mEmployeeData.HierStrucID = rsp.mHierStrucID;
            mEmployeeData.ObjectNumber = rsp.mEmployeeObjectNumber;
            mEmployeeData.LastNameID = rsp.mLastNameID;
            mEmployeeData.FirstNameID = rsp.mFirstNameID;
            mEmployeeData.IdNumber = rsp.mIdNumber;
            mEmployeeData.CheckNameID = rsp.mCheckNameID;
            mEmployeeData.EmplGroup = rsp.mEmplGroup;
            mEmployeeData.EmpLevel = rsp.mEmpLevel;
            mEmployeeData.PcFuncID = rsp.mPcFuncID;
            mEmployeeData.Username = rsp.mUsername;
            mEmployeeData.PasswordChanged = rsp.mPasswordChanged;
            mEmployeeData.LangID = rsp.mLangID;
            mEmployeeData.Locked = rsp.mLocked;
            mEmployeeData.NumFailedLogins = rsp.mNumFailedLogins;
            mEmployeeData.EMCPreferences = rsp.mEMCPreferences;
            mEmployeeData.LocaleInfoID = (long)rsp.mLocaleInfoID;
            mEmployeeData.PIN = rsp.mPIN;
            mEmployeeData.OldPIN = rsp.mOldPIN;
            mEmployeeData.NewPIN = rsp.mNewPIN;
            mEmployeeData.PayrollID = rsp.mPayrollID;
            mEmployeeData.NewIdNumber = rsp.mNewIdNumber;
            mEmployeeData.OldIdNumber = rsp.mOldIdNumber;
            mEmployeeData.FirstName = rsp.mFirstName;
            mEmployeeData.LastName = rsp.mLastName;
            mEmployeeData.CheckName = rsp.mCheckName;
        }

        #region Add Employee Functions

        /// <summary>
        /// Picks one message from three outcomes: nothing selected, already an operator in this
        /// revenue center, or a confirmed add; declining or a failed add clears LastAction and
        /// shows no message.
        /// </summary>
        private void AddEmployeeInformation()
        {
            EmployeeInfo tempEmployee = SelectedEmployee;
            TransTextString addEmployeeInfo = null;
            // Reset before each add so a failure from an earlier add doesn't change this message.
            CPFailed = false;
            if (SelectedEmployee == null)
            {
                addEmployeeInfo = new TransTextString(OpsText.EAddEmployeeIds.NoEmployeeSelected, m_TranslatedText);
            }
            else if (IsExistingEmployee(tempEmployee))
            {
                addEmployeeInfo = new TransTextString(OpsText.EAddEmployeeIds.ExistingEmplMsg, m_TranslatedText);
            }
            else
            {
                addEmployeeInfo = new TransTextString(OpsText.EAddEmployeeIds.AddEmployeeMsg, m_TranslatedText);
                string emplFullName = tempEmployee.m_emplDef.FirstNamePlusLastName;
                // The translated message is a format string; the employee's full name fills its
                // {0} slot in the confirmation question.
                if (!OpsContext.OpsProcessor.AskQuestion(String.Format(addEmployeeInfo.GetString(OpsContext.CurrentLangId), emplFullName)))
                {
                    OpsContext.OpsProcessor.LastAction = LastAction.Clear();
                    return;
                }
                addEmployeeInfo = null;
                CLogger clog = new CLogger("Add Employee");

                // Enterprise first, then check and posting and the local store; see
                // AddEmployeeToLocalAndRemoteDB for the order.
                CommandResult cr = AddEmployeeToLocalAndRemoteDB(tempEmployee);
                if (cr.IsFailed)
                {
                    OpsContext.OpsProcessor.LastAction = LastAction.Clear();
                    return;
                }

                OpsContext.OpsProcessor.LastAction = new Action(OpsContext.OpsProcessor.Text, OpsText.EActionIds.AssignEmpId2Check);
                addEmployeeInfo = new TransTextString(OpsText.EAddEmployeeIds.EmployeeAdded, m_TranslatedText);
                clog.End(cr);
            }
            // Runs after a completed add, so even when the enterprise and local steps succeeded, a
            // check-and-posting send failure changes the message.
            if (CPFailed)
            {
                addEmployeeInfo = new TransTextString(OpsText.EErrorIds.EmployeeUpdateHHFailed, m_TranslatedText);
            }
            OpsContext.ShowMessage(addEmployeeInfo.GetString(OpsContext.CurrentLangId));
        }

        /// <summary>
        /// Posts the employee record from the last search to check and posting, then writes it
        /// locally and reloads the employee file so later reads find it.
        /// </summary>
        private CommandResult AddEmployeeToCPAndLocal()
        {
            CLogger clog = new CLogger("Add Employee");
            try
            {
                PostingInterface             postingI = OP.TransactionState.PostingInterface;
                PosCoreResult                result;
                CGwObjEnvelope               gwObjEnv = new CGwObjEnvelope();
                CGwObjEnvelope               ackEnv = new CGwObjEnvelope();
                // If no search has succeeded, mEmployeeData is null here; the exception is caught
                // below and the method returns Failure.
                mEmployeeData.WorkstationID = OpsContext.WorkstationID;
                // The envelope carries the record as XML, with the workstation ID set just before
                // serializing.
                gwObjEnv.serializedObject = Serializer.ObjectToXml(mEmployeeData);
                AppOfflineInfo appOfflineInfo = new Ops.Communications.AppOfflineInfo(OP);
                mEmployeeData.DontNotify = true;
                result = postingI.SendToCheckAndPosting(EMsgTypes.EGW_ADD_EMPLOYEE_REQ, gwObjEnv, ackEnv, appOfflineInfo);
                // A failed check-and-posting send only sets CPFailed; the local add still runs.
                CPFailed = result.IsFailed;
                mEmployeeData.DontNotify = false;
                result = postingI.AddEmployee(mEmployeeData);
                // Only a failed local add stops this method early.
                if (result.IsFailed)
                {
                    return new CommandResult(result);
                }
                DbEmployee.ReloadFile(OP.DataStore);
                OP.LastAction = new Action(OP.Text, OpsText.EActionIds.AddEmployee);
            }
            catch (Exception ex)
            {
                OpsLogger.LogDetailFlow(() => { return "AddUpdateBarcode: Exception updating barcode " + ex.Message; });
                return CommandResult.Failure;
            }
            clog.End();
            return CommandResult.Success;
        }

        /// <summary>
        /// Sends an employee-instance request to the enterprise, then adds the record and the
        /// instance to check and posting and to the local store; the returned result follows the
        /// enterprise response's IsDone flag.
        /// </summary>
        private CommandResult AddEmployeeToLocalAndRemoteDB(EmployeeInfo employeeInfo)
        {
            PostingInterface             postingI = OP.TransactionState.PostingInterface;

            // The request ties the selected employee to this property, revenue center and
            // workstation, and records the requesting employee and names.
            CGwAddEmployeeReq            request = new CGwAddEmployeeReq();

            request.mEmployeeID = employeeInfo.EmployeeId;
            request.mPropHierStrucID = OpsContext.PropHierStrucID;
            request.mRevCtrID = OpsContext.RvcID;
            request.mRVCHierStrucID = OpsContext.OpsProcessor.CheckSession.RvcParm.HierStrucID;
            request.mEmployeeObjectNumber = employeeInfo.EmployeeNumber;
            request.mWorkstationDbId = OpsContext.WorkstationID;
            request.mDontNotify = false;
            request.mCreateAuditTrailEntry = true;   // Allow only GW to add the audit trail entry.
            request.mRequestByEmployeeID = OpsContext.TransEmployeeID;
            request.mRVCName = OpsContext.RvcName;
            request.mPropertyName = OpsContext.PropertyName;

            CGwAddEmployeeRsp            response = new CGwAddEmployeeRsp();
            PosCoreResult resultRemote;
            // The enterprise call comes first; if it fails, nothing is written to check and
            // posting or locally.
            resultRemote = postingI.SendToEnterprise(EMsgTypes.EGW_ADD_EMPLOYEE_INSTANCE_REQ, request, response);
            if (!resultRemote.IsSuccess)
            {
                OpsLogger.LogAlways("AddEmployee: Error Adding Employee " + resultRemote.ToString());
                return new CommandResult(resultRemote);
            }

            // The enterprise call has already made the audit trail entry, so the same request sent
            // again below must not make another.
            request.mCreateAuditTrailEntry = false;
            // The employee record has to exist in check and posting and locally before its
            // instance is added there.
            if (!AddEmployeeToCPAndLocal().IsSuccess)
            {
                return CommandResult.Failure;
            }
            // The enterprise assigns the instance and operator IDs; copying them in makes the
            // check-and-posting and local copies use the same IDs.
            request.mEmployeeInstanceID = response.mEmployeeInstanceID;
            request.mOperatorID = response.mOperatorID;

            AppOfflineInfo appOfflineInfo = new Ops.Communications.AppOfflineInfo(OP);
            resultRemote = postingI.SendToCheckAndPosting(EMsgTypes.EGW_ADD_EMPLOYEE_INSTANCE_REQ, request, response, appOfflineInfo);
            // Keeps an earlier failure from AddEmployeeToCPAndLocal; this send can only set the
            // flag, not clear it.
            if (!CPFailed)
                CPFailed = resultRemote.IsFailed;

            // The local instance result is overwritten and not checked; employee, instance and
            // operator caches are then reloaded so IsExistingEmployee and later reads see the new
            // rows.
            resultRemote = postingI.AddEmployeeInstance(request);
            DbEmployee.ReloadFile(OP.DataStore);
            DbEmployee.ReloadInstance(OP.DataStore);
            DbOperator.ReloadFile(OP.DataStore);
            OP.LastAction = new Action(OP.Text, OpsText.EActionIds.AssignEmpId2Check);
            if (response.IsDone)
                return CommandResult.Success;
            return CommandResult.Failure;
        }

        /// <summary>
        /// An employee counts as existing only if both the employee record and an operator for the
        /// current revenue center are present locally; a known employee with no operator here
        /// returns false and can be added.
        /// </summary>
        private bool IsExistingEmployee(EmployeeInfo employeeInfo)
        {
            DbEmployee employee = DataStore.ReadEmployeeByID(employeeInfo.m_emplDef.EmployeeID);
            if (employee != null)
            {
                DbOperator dbOperator = DataStore.ReadOperatorByEmployeeID(OpsContext.RvcID, employeeInfo.m_emplDef.EmployeeID);
                if (dbOperator != null)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Help Functions

        /// <summary>
        /// Returns the cached client once one has started; the URL is re-read on every call but
        /// only affects the first successful start.
        /// </summary>
        private Elmetor.LES.EGateway.EGatewayClient.EGatewayClientWS GetClient()
        {
            mEGatewayUrl = EGatewaySettings.DefaultEGatewayUrl;
            if (mEGatewayClient != null) { return mEGatewayClient; }

            NetCredentials netcred = new NetCredentials("", "", mEGatewayUrl);
            netcred.mbUseAuth = true;
            netcred.mbPingConnectionStatus = false;
            netcred.mbUseEncryption = true;
            EGatewayClientWS laclient = new EGatewayClientWS();

            // A failed start returns null and caches nothing, so the next search tries again.
            if ((EGatewayRC.EGW_OK != laclient.Start(netcred)))
            {
                return null;
            }
            mEGatewayClient = laclient;
            return mEGatewayClient;
        }

        /// <summary>
        /// Reads the payload as UTF-16 text only for application-error datagrams; any other type,
        /// or a null datagram or payload, gives null.
        /// </summary>
        private static string GetErrorMessageText(Elmetor.LES.EGateway.NetDatagram dg)
        {
            if (dg != null && dg.mData != null && dg.mMsgType == (int)Elmetor.LES.EGateway.EMsgTypes.EGW_APPERROR)
            {
                UnicodeEncoding enc = new UnicodeEncoding();
                return enc.GetString(dg.mData, 0, dg.mData.Length);
            }
            return null;
        }

        /// <summary>
        /// Always throws: the gateway's error text when present, otherwise a message naming the
        /// return code.
        /// </summary>
        private static void ThrowAppErrorException(Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc, Elmetor.LES.EGateway.NetDatagram dg)
        {
            string appException = GetErrorMessageText(dg);
            if (!String.IsNullOrEmpty(appException))
            {
                throw new Exception(appException);
            }
            throw new Exception(String.Format("Error {0} sending request", rc.ToString()));
        }

        void ShowNumericKeyboard()
        {
            // Numeric Keyboard for employee number
            NumericRequest      numericKey = new NumericRequest();
            // Asks for the employee number with this page's title and label; accepting it stores
            // the number and searches at once.
            numericKey.Init(this.OpsProcessor.Text, OpsText.EAddEmployeeIds.OpsTitle, OpsText.EAddEmployeeIds.EmplNumberLabel, (NumberRange)1);

            if (this.OpsProcessor.RunRequest(numericKey))
            {
                // The keyed value is narrowed to int before being stored in the long field.
                m_EmployeeIDNumber = (int)numericKey.Value;
                // Round-trips through EmployeeNumber, so a zero becomes an empty string before
                // being parsed back.
                MathUtils.StringToInt64(EmployeeNumber, out m_EmployeeIDNumber);
                OnPropertyChanged("EmployeeNumber");
                SearchEmployee();
            }
        }

        /// <summary>
        /// Builds each label once from the stored translated text; the public getters resolve them
        /// for the current language on every read.
        /// </summary>
        void InitTranslatableContent()
        {
            m_FormTitle = new TransTextString(OpsText.EAddEmployeeIds.OpsTitle, m_TranslatedText);                             // Title of add Employee page
            m_IndexHeader = new TransTextString(OpsText.EAddEmployeeIds.EmployeeIndexHeader, m_TranslatedText);               // Index header
            m_EmployeeLastNameHeader = new TransTextString(OpsText.EAddEmployeeIds.EmployeeLastNameHeader, m_TranslatedText);  // Last name
            m_EmployeeFirstNameHeader = new TransTextString(OpsText.EAddEmployeeIds.EmployeeFirstNameHeader, m_TranslatedText);// First name
            m_EmployeeNumberLabel = new TransTextString(OpsText.EAddEmployeeIds.EmplNumberLabel, m_TranslatedText);            // Employee Number label
            m_Search = new TransTextString(OpsText.EAddEmployeeIds.SearchButton, m_TranslatedText);                            // Search button
            m_AddEmployee = new TransTextString(OpsText.EAddEmployeeIds.AddEmployee, m_TranslatedText);                        // Add Employee button 
            m_showNumericKB = new TransTextString(OpsText.EAddEmployeeIds.ShowNumericKB, m_TranslatedText);                    // Show Numeric Keyboard 
        }
        #endregion
    }
}
