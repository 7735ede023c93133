// Stand-in for the enterprise gateway library: message types, datagrams, credentials, logging levels and the serializable message base.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Elmetor.LES.EGateway
{
    public enum EMsgTypes
    {
        BarcodeByCodeReq,
        CFW_EGATEWAY_MENU_ITEM_DEFINITION_CREATE_NOTIFICATION,
        CFW_EGATEWAY_MENU_ITEM_DEFINITION_UPDATE_NOTIFICATION,
        CGW_ASSIGN_EMPLOYEE_TO_MULTIPLE_TILLS_REQ,
        CGW_ASSIGN_EMPLOYEE_TO_TILL_REQ,
        CGW_GET_MENU_ITEM_AVAILABILITY,
        CGW_ICM_ASSIGN_TILL_TO_CASH_DRAWER_REQ,
        CGW_ICM_TRANSFER_REQ,
        CGW_UNASSIGN_EMPLOYEES_FROM_MULTIPLE_TILLS_REQ,
        CGW_UNASSIGN_EMPLOYEE_FROM_TILL_REQ,
        CGwAddIdToCheckReq,
        CGwLaborGenericReq,
        CGwQueryPendingTerminationReq,
        CGwUpdatePendingTerminationReq,
        CM_CHANGEORDER_CANCEL_REQ,
        CM_GET_CHANGEORDER_REQ,
        CM_GET_ICMTRANSACTIONLIST_REQ,
        CM_RECONCILE_CHANGEORDER_REQ,
        CM_SAVE_CHANGEORDER_REQ,
        CM_SUBMIT_CHANGEORDER_REQ,
        CheckMenuItemAvailableReq,
        ClearMenuItemAvailStatusReq,
        DoStartOfDayRequest,
        ECgwTeamInfo,
        EGWT_TIPTRACK_READ_TIP_EDITS,
        EGW_ADD_EMPLOYEE_INSTANCE_REQ,
        EGW_ADD_EMPLOYEE_REQ,
        EGW_APPERROR,
        EGW_GET_EMPLOYEE_INFO_REQ,
        EGatewayMsgCheckEventRqst,
        EMT_GET_DATATBASE_PROVIDER_REQ,
        EMT_HandleCmIAdjustCountRequest,
        EMT_HandleCmICountRequest,
        EMT_HandleCmIGetCountDetailByReceptacleRequest,
        ETMsgTransfer,
        E_EGMT_CGwPushResetSignInWSId,
        GetCashPullDetail,
        GetDatabaseProvider,
        GwCheckMenuItemAvailableReq,
        GwClearMenuItemAvailStatusReq,
        ICMGetActiveReceptacleDetail,
        ICMGetActiveReceptacleWSDetails,
        ICMSetReceptacleDetailReqID,
        ICMTransfer,
        LABOR_GENERIC,
        LGW_POST_READ_CURRENT_SHIFT_NUMBER_LIST_REQ,
        LGW_POST_READ_SHIFT_NUMBER_LIST_REQ,
        LGW_RESOLVE_SERVICE_LOCATION_REQ,
        Labor_EMC_CGwLaborGenericReqMsg,
        MSG_ADD_TEAM_INFO_TYPE,
        MSG_CGW_ICM_GET_TRANSACTIONLIST_REQUEST,
        MSG_CMD_CGW_UPDATE_CHECK_HEADER,
        MSG_FIND_TEAM_BY_TEAMNAME,
        MSG_TYPE_GW_LIST_AUTOFIRE,
        MTYPE_ICM_ADJUST_BANK_DEPOSIT_REFERENCE_REQ,
        MT_CM_ACTIVATE_RECEPTACLE_REQ,
        MT_END_GROUP_EVENT_REQUEST,
        MT_SELECT_CURRENT_EMPL_EVENT_REQ,
        MT_START_GROUP_EVENT_REQUEST,
        M_CGW_CM_GET_RECEPTACLE_REQ,
        M_CGW_ICM_GET_ASSIGNED_EMPLOYEES_REQ,
        M_CGW_ICM_GET_RECEPTACLE_DETAIL_REQ,
        MaxBarcodeObjNumReq,
        MsgBcEventNotify,
        MsgCGwCashMgmtDataUpdateCashDrawers,
        MsgCGwCheckMenuItemAvailable,
        MsgCGwDataOpsAddEmployeeSignInid,
        MsgCGwDataOpsRemoveSignInId,
        MsgCGwDataOpsUpdateDeliveryEmpAvailability,
        MsgCGwDataOpsUpdateEmployeeFinger,
        MsgCGwDataOpsUpdateEmployeeIdNumber,
        MsgCGwDataOpsUpdateEmployeePin,
        MsgCGwDataOpsUpdateEmployeeTraining,
        MsgCGwDataOpsUpdateOrderDeviceTempRedirection,
        MsgCGwDataOpsUpdateRvcServingPeriod,
        MsgCGwDataOpsWriteTimecardInfo,
        MsgCGwExportReliabilityStatus,
        MsgCGwExportReliabilityStatusCAPS,
        MsgCGwLogProductionStatus,
        MsgCGwPostTableSuggestUpdate,
        MsgCGwReadEmployeeShifts,
        MsgCGwSetEmplBankDeclared,
        MsgCGwTmsSendGmsData,
        MsgCGwUpdateActiveKdsController,
        MsgCGwUpdateActiveKitchenTheme,
        MsgCGwUpdateCashierShift,
        MsgCGwUpdateDiningTableCourseNum,
        MsgCGwUpdateDiningTableCourseNumberAlert,
        MsgCGwUpdateDiningTableCustomState,
        MsgCGwUpdateDiningTableDirty,
        MsgCGwUpdateDiningTableEmployeeID,
        MsgCGwUpdateDiningTableGMSAltMaxCover,
        MsgCGwUpdateDiningTableGMSCurrentCoverCount,
        MsgCGwUpdateDiningTableMerge,
        MsgCGwUpdateDiningTableProgress,
        MsgCGwUpdateDiningTableSectionID,
        MsgCGwUpdateDiningTableState,
        MsgCGwUpdateDiningTableStatus,
        MsgCGwUpdateEmplCashier,
        MsgCGwUpdateEmplRvc,
        MsgCGwUpdateEmployeeShift,
        MsgCGwUpdateEmployeeWorkload,
        MsgCGwUpdateOperatorNextServerAvailabilityTime,
        MsgCGwUpdatePreparationQuote,
        MsgCGwUpdatePrinterLocalOptionBits,
        MsgCGwUpdateUwsCashDrawer,
        MsgCGwUpdateUwsCashier,
        MsgCGwUpdateWsRoutingGroup,
        MsgICM_AssignTillToCashDrawer,
        MsgICM_GetTransactionList,
        MsgICM_PostTransfer,
        MsgReceptacleCountGet,
        MsgReceptacleGetChangeOrder,
        MsgReceptacleOpen,
        MsgTypeEditBarcodeReq,
        MtRetActiveKdsThemeReq,
        OpsRemoveSignInId,
        POSTING_READ_DINING_TABLE_STATUS_REQ,
        POSTING_READ_SEATING_SECTION_REQ,
        PaymentAuthResponse,
        Post_CGwOpenReceptacleReq,
        SetReceptacle,
        eTcpCashMgmtGetReceptacleReq,
        msgCountChecks,
        mtADD_EMPLOYEE_SIGNINID,
        mtQUERY_EMPLOYEE_SIGNINID_REQ,
        mtQUERY_PENDING_TERMINATION_REQ,
        mtREMOVE_SIGN_IN_ID,
        kAssociateTillReq,
        kDisssociateTillReq,
        kGetEmployeeCMRevenueCentersReq,
        kGuestCheckWithAuditTransNotif,
        kGuestCheckWithDropTransNotif,
        kPrepareTillForPrintingReq,
        kPrintTillWorkSheetReq,
        kServerBankReconcileReq,
        kTenderArrayWithDropTransNotif,
        kTillLoanReq,
        kTillStatusReconcileReq,
        kTillUnloanReq,
    }

    public enum ELogLevel
    {
        OFF = 0,
        CRITICAL = 1,
        FATAL = 1,
        SBSL_ERROR = 2,
        CS_ERROR = 2,
        EGatewayErr = 2,
        ELL_ERROR = 2,
        ELOG_ERROR = 2,
        ERROR = 2,
        Error = 2,
        LOG_ERROR = 2,
        WARNING = 3,
        Warn = 3,
        CS_INFO = 4,
        INFO = 4,
        INFORMATION = 4,
        INFORMATIONAL = 4,
        LogNormal = 4,
        TRANSACTION_LOG = 4,
        GENERAL_FLOW = 5,
        DETAILED = 5,
        LOG_DETAIL = 5,
        LOG_TIMING = 5,
        ELL_USER1 = 5,
        DEBUG = 6,
        Debug = 6,
        ELOG_DEBUG = 6,
        LEVEL_DEBUG1 = 6,
        PC_OPS_TRACE = 6,
        EM_ALL = 7
    }

    public enum ErrorCode
    {
        EC_NO_ERROR = 0,
        ERR_NONE = 0,
        None = 0,
        OK = 0,
        SUCCESS = 0,
        UNKNOWN = 1,
        unspecified_error = 2,
        EGC_GENERAL_ERROR = 3,
        ERROR_CODE_INTERNAL_ERROR = 4,
        EXIT_CODE_UNSPECIFIC_FAILURE = 5,
        Exception = 6,
        MCFW_GENERAL_EXCEPTION = 7,
        SystemFailure = 8
    }

    public class EGatewayAppParams
    {
        public enum LOG_ZONE_INDEX
        {
            Ops = 0,
            OPS = 0,
            LZ_CA_OPS = 0,
            LZ_CA_COMMANDMODULE = 1,
            LZ_PAYMENT = 2,
            TIMING = 3,
            LOG_ZONE_GROUP_EVENT = 4,
            ZI_EGW_ROP_ALL = 5,
            cErrorLogEnabled = 6,
            Debug5 = 7,
            DeviceScannerDiagnostics = 8,
            EMC_BUTTON = 9
        }

        public enum OPERAND_IDENT_ENUM
        {
            OPERAND_OPS_REPORT_MSG_HANDLER_ID = 1
        }
    }

    public enum LoggingZone
    {
        DeviceScannerDiagnostics = EGatewayAppParams.LOG_ZONE_INDEX.DeviceScannerDiagnostics,
        EMC_BUTTON = EGatewayAppParams.LOG_ZONE_INDEX.EMC_BUTTON
    }

    public enum EGatewayReq
    {
        CGwView_Replay_Managed_Requests_State = 1,
        CGwReplay_Managed_Requests,
        CGwView_Replay_Backed_Up_Managed_Requests_State,
        CGwReplay_Backed_Up_Managed_Requests
    }

    public enum EOperationType
    {
        COPS_CM_GET_TRANSACTIONLIST = 1
    }

    public static class StringUtil
    {
        public static bool IsEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }

    /// <summary>
    /// The identity of one gateway request (a check guid): time, sequence, process and node.
    /// </summary>
    public class CGwDruid
    {
        public uint mTimeLow;
        public ushort mTimeHigh;
        public ushort mSequence;
        public ushort mProcessID;
        public byte[] mNode = new byte[6];

        public CGwDruid()
        {
        }

        /// <summary>A check guid written as text (as the check records keep it).</summary>
        public static implicit operator CGwDruid(string guid)
        {
            return string.IsNullOrEmpty(guid) ? null : new CGwDruid(new Guid(guid));
        }

        public CGwDruid(Guid guid)
        {
            byte[] b = guid.ToByteArray();
            mTimeLow = BitConverter.ToUInt32(b, 0);
            mTimeHigh = BitConverter.ToUInt16(b, 4);
            mSequence = BitConverter.ToUInt16(b, 6);
            mProcessID = (ushort)((b[8] << 8) | b[9]);
            mNode = new byte[6];
            Array.Copy(b, 10, mNode, 0, 6);
        }

        public Guid ToGuid()
        {
            byte[] b = new byte[16];
            BitConverter.GetBytes(mTimeLow).CopyTo(b, 0);
            BitConverter.GetBytes(mTimeHigh).CopyTo(b, 4);
            BitConverter.GetBytes(mSequence).CopyTo(b, 6);
            b[8] = (byte)(mProcessID >> 8);
            b[9] = (byte)(mProcessID & 0xFF);
            if (mNode != null)
            {
                Array.Copy(mNode, 0, b, 10, Math.Min(6, mNode.Length));
            }
            return new Guid(b);
        }

        public override string ToString()
        {
            return ToGuid().ToString();
        }

        public override bool Equals(object obj)
        {
            CGwDruid other = obj as CGwDruid;
            return other != null && other.ToGuid() == ToGuid();
        }

        public override int GetHashCode()
        {
            return ToGuid().GetHashCode();
        }
    }

    public class CGwPingReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public static int sVerNum = 1;
        public long mUwsID;
        public bool mbGetServerToken;
        public bool mbTestDbState;
    }

    public class CGwWriteServiceLogReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public byte[] mData;
        public string mDataDescription;
        public int mDataLength;
        public DateTime mLogTime;
        public string mSenderNote;
        public string mServiceDescription;
        public long mServiceID;
    }

    /// <summary>
    /// Connection settings of a gateway client.
    /// </summary>
    public class NetCredentials
    {
        public string mUserName;
        public string mPassword;
        public string mUrl;
        public long mClientId;
        public int mPingDurationMs = 60000;
        public int mPingFrequencyMs = 300000;
        public bool mbPingConnectionStatus = true;
        public bool mbPingDbStatus;
        public bool mbUseAuth;
        public bool mbUseEncryption;
        public uint mdwInitialConnectionStatusWaitTimeInSec = 30;

        /// <summary>The gateway's url (the name the client's current credentials give it).</summary>
        public string mstrUrl
        {
            get { return mUrl; }
        }

        public NetCredentials(string userName, string password, string url)
        {
            mUserName = userName;
            mPassword = password;
            mUrl = url;
        }

        public NetCredentials(string userName, string password, string url, bool pingConnectionStatus)
            : this(userName, password, url)
        {
            mbPingConnectionStatus = pingConnectionStatus;
        }
    }

    /// <summary>
    /// One request or reply on the gateway: message type, target, service class and payload.
    /// </summary>
    public class NetDatagram
    {
        public int mMsgType;
        public int mTarget;
        public global::EGatewayDefs.EServiceClass mServiceClass;
        public byte[] mData;
        public int mOffset;
        public int mLength;
        public int mTimeout;
        public global::EGatewayDefs.EGatewayRC mRC;

        public NetDatagram(int msgType, int target, global::EGatewayDefs.EServiceClass serviceClass, byte[] data, int offset, int length, int timeout = 0)
        {
            mMsgType = msgType;
            mTarget = target;
            mServiceClass = serviceClass;
            mData = data;
            mOffset = offset;
            mLength = length;
            mTimeout = timeout;
            mRC = global::EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS;
        }

        public NetDatagram(EMsgTypes msgType, int target, global::EGatewayDefs.EServiceClass serviceClass, byte[] data, int offset, int length, int timeout = 0)
            : this((int)msgType, target, serviceClass, data, offset, length, timeout)
        {
        }

        public NetDatagram(int msgType, int target, EGatewayDefs.EServiceClass serviceClass, byte[] data, int offset, int length, int timeout = 0)
            : this(msgType, target, (global::EGatewayDefs.EServiceClass)serviceClass, data, offset, length, timeout)
        {
        }

        /// <summary>
        /// The payload bytes (offset and length applied).
        /// </summary>
        public byte[] GetPayload()
        {
            if (mData == null)
            {
                return new byte[0];
            }
            byte[] payload = new byte[Math.Max(0, Math.Min(mLength, mData.Length - mOffset))];
            Array.Copy(mData, mOffset, payload, 0, payload.Length);
            return payload;
        }
    }
}
