// Stand-in for the check and posting service's request and response messages (fields as the workstation fills and reads them).
using System;
using System.Collections.Generic;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;

namespace Elmetor.TotalsPosting
{
    public class CGwAddEmployeeReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mCreateAuditTrailEntry;
        public bool mDontNotify;
        public long mEmployeeID;
        public object mEmployeeInstanceID;
        public int mEmployeeObjectNumber;
        public object mOperatorID;
        public object mPropHierStrucID;
        public object mPropertyName;
        public object mRVCHierStrucID;
        public object mRVCName;
        public object mRequestByEmployeeID;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwAddEmployeeRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool IsDone { get; set; }
        public long mEmployeeInstanceID;
        public long mOperatorID;
    }

    public class CGwAddEmployeeSignInid : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mEmployeeDbId;
        public int mWorkstationDbId;
    }

    public class CGwAddIdToCheckReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public string AlternateID { get; set; }
        public CGwDruid Guid { get; set; }
        public int RvcDbId { get; set; }
    }

    public class CGwAddTableToCheckReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object AllowMultipleGroups { get; set; }
        public bool CanCreateMultipleGroups { get; set; }
        public int DiningTableDbId { get; set; }
        public CGwDruid Guid { get; set; }
        public int RvcDbId { get; set; }
        public object UseFirstAvailableGroup { get; set; }
    }

    public class CGwAddTableToCheckRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int GroupNum { get; set; }
        public CGwErrorCode ReturnCode { get; set; }
    }

    public class CGwAutofireInfo : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mAutofireUwsDbId;
        public DateTime mCheckCloseTime;
        public int mCheckId;
        public long mFireTimeUTC;
        public CGwDruid mGuid;
        public int mRevCtrDbId;
    }

    public class CGwCheckEventReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mCheckGuid;
        public int mEventType;
        public int mEventValue;
        public object mPropHierStrucId;
        public int mRvcDbId;
        public DateTime mTransTimeLocal;
        public DateTime mTransTimeUtc;
    }

    public class CGwCheckMenuItemAvailableReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mCheckMenuItemAvailability;
        public bool mDontNotify;
        public long mMenuItemDbId;
        public bool mMenuItemUnavailable;
        public short mOrderCount;
        public int mWorkstationDbId;
    }

    public class CGwCheckMenuItemAvailableRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mRemainingCount;
        public CGwErrorCode mReturnCode;
    }

    public class CGwCountChecksReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwCountChecksRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCount;
    }

    public class CGwCustomState : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mCustomState;
        public short mPriority;
    }

    public class CGwDepositInfo : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mDepositId;
        public int mCheckNumber;
        public string mCheckGuid;
        public DateTime mDateTimeUtc;
        public decimal mDepositAmount;
        public decimal mRefundAmount;
        public CGwDepositStatus mStatus;
        public string mFirstname;
        public string mLastname;
        public string mAddress;
        public string mPhoneNumber1;
        public string mPhoneNumber2;
        public string mDescription;
        public string mDepositNotes;
        public string mPaymentIdentifier;
        public DateTime mReturnDateTimeUtc;
        public string mReturnNotes;
    }

    public enum CGwDepositStatus
    {
        TGW_DEPOSIT_STATUS_UNDEFINED = 0,
        TGW_DEPOSIT_STATUS_OPEN = 1,
        DEPOSIT_OPEN = 1,
        Applied = 2,
        TGW_DEPOSIT_STATUS_REFUND = 3,
        TGW_DEPOSIT_STATUS_FORFEIT = 4,
        TGW_DEPOSIT_STATUS_PARTIAL_FORFEIT = 5
    }

    public class CGwDiningTableStatus : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mCheckOpenTime;
        public int mCourseNum;
        public int mCurrentCoverCount;
        /// <summary>The table's custom states, one a priority (none when none were set).</summary>
        public CGwCustomState[] mCustomStates = new CGwCustomState[0];
        public int mDiningTableDbId;
        public int mEmployeeID;
        public short mGMSAltMaximumCovers;
        public bool mIsDirty;
        public DateTime mLastServiceTime;
        public int mMergeParentTableCount;
        public int mMergedByEmployeeID;
        public int mMergedByWorkstationID;
        public int mMergedWithDiningTableID;
        public string mProgress;
        public int mSectionID;
        public string mState;
        public int mStatusDefIndex;
        public int mStatusDefSetNumber;
    }

    public class CGwEmplShiftData : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mEmplInstanceId;
        public int mShiftNumber;
    }

    public class CGwEmployeeInformationReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mIDNumber;
        public object mLangID;
    }

    public class CGwEmployeeInformationRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mCheckName;
        public long mCheckNameID;
        public string mEMCPreferences;
        public int mEmpLevel;
        public int mEmplGroup;
        public long mEmployeeID;
        public string mEmployeeName;
        public int mEmployeeObjectNumber;
        public string mFirstName;
        public long mFirstNameID;
        public long mHierStrucID;
        public int mIdNumber;
        public int mLangID;
        public string mLastName;
        public long mLastNameID;
        public int mLocaleInfoID;
        public bool mLocked;
        public int mNewIdNumber;
        public string mNewPIN;
        public int mNumFailedLogins;
        public int mOldIdNumber;
        public string mOldPIN;
        public string mPIN;
        public bool mPasswordChanged;
        public int mPayrollID;
        public int mPcFuncID;
        public string mUsername;
    }

    public class CGwEndEventReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mActualEndDateTimeUtc;
        public bool mAutoTriggered;
        public long mEmployeeID;
        public long mGroupEventDefID;
        public long mHierStrucID;
        public DateTime mLastChangeDateTimeUtc;
        public long mNextEventDefID;
        public int mNextObjectNum;
        public int mObjectNum;
        public int mRvcID;
        public int mServiceID;
        public int mWorkstationDbId;
    }

    public class CGwEndEventRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mNextEventDefID;
        public CGwErrorCode mReturnCode;
    }

    public class CGwFindBarcodeByCodeReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long Code { get; set; }
        public long HierID { get; set; }
    }

    public class CGwFindDepositReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int CheckNumber { get; set; }
        public long DepositId { get; set; }
        public string Description { get; set; }
        public DateTime EndDateTimeUtc { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string PhoneNumber { get; set; }
        public int RvcID { get; set; }
        public DateTime StartDateTimeUtc { get; set; }
    }

    public class CGwFindDepositRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public List<CGwDepositInfo> List { get; set; }
        public CGwErrorCode ReturnCode { get; set; }
    }

    public class CGwFindTeamByTeamNameReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object HierID { get; set; }
        public string TeamName { get; set; }
    }

    public class CGwGMSEnvelope : Elmetor.PosCore.Common.SerializeableBase
    {
        public byte[] Package { get; set; }
        public int ResultCode { get; set; }
    }

    public class CGwGetCheckSummaryReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCheckNumber;
        public bool mCurrentEmployee;
        public long mEmployeeDbId;
        public bool mNotCurrentEmployee;
        public int mRequestingWsDbId;
        public int mRevCtrDbId;
        public int mTmsEmployeeDbId;
        public bool mUnassignedChecksAllowed;
        public bool mUsingTeamService;
    }

    public class CGwGetCheckSummaryRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwCheckSummary[] mSummaries;
    }

    public class CGwGetDatatbaseProviderReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwGetDatatbaseProviderRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mProvider;
        public int mProviderTypeAsInt;
        public CGwErrorCode mReturnCode;
    }

    public class CGwGetLastBarcodeObjNumReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long HierID { get; set; }
    }

    public class CGwGetLastBarcodeObjNumRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int BarcodeObjNum { get; set; }
    }

    public class CGwGetWorstationRvcStatusData : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool IsLocked { get; set; }
        public bool IsTransLocked { get; set; }
        public int RvcID { get; set; }
        public int WorkstationID { get; set; }
    }

    public class CGwGetWorstationRvcStatusRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public List<CGwGetWorstationRvcStatusData> WorstationRvcStatusList { get; set; }
    }

    public class CGwGroupEventStatusUpdate : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mGroupEventDefID;
        public int mStatus;
    }

    public class CGwLaborGenericReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mData;
        public CGwLaborMessageType mMessageType;
    }

    public class CGwLaborGenericResp : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mData;
        public CGwErrorCode mReturnCode;
    }

    public enum CGwLaborMessageType
    {
        EmployeeTermination,
        GetEmplInfo,
        GetEmplSummaryLabor,
        PunchInEmployee,
        PunchOutEmployee,
        eLaborEmployeeInfoMessage,
        eLaborEmployeeLaborRequestMessage,
        mtLaborAssignIDToEmployee,
    }

    public class CGwListAutofireReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDelayMinutes;
        public int mOwnerWorkstationDbId;
        public int mRevCtrDbId;
    }

    public class CGwListAutofireRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCheckCount;
        public CGwAutofireInfo[] mChecks;
        public CGwErrorCode mReturnCode;
    }

    public class CGwMenuItem : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public enum CGwMsgType
    {
        egwMtGetSelectedRvcsForWorkstation,
        egwMtGetWorstationRvcStatus,
        egwMtWorkstationAction,
    }

    public class CGwNotification : Elmetor.PosCore.Common.SerializeableBase
    {
        public byte[] mByteArrayData;
        public int mByteArrayLength;
        public CGwWksNotificationType mNotificationType;
        public CGwErrorCode mReturnCode;
    }

    public enum CGwPostingDbType
    {
        CheckPayment,
        Management,
    }

    public class CGwQueryEmployeeSignInidReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public object mEmployeeDbId;
    }

    public class CGwQueryEmployeeSignInidRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mQueryEmpSignInDb_IdWorkStationDbId;
    }

    public class CGwQueryPendingTerminationReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mEmployeePayrollId;
    }

    public class CGwQueryPendingTerminationRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mPendingTermination;
    }

    public class CGwReadCheckTotalsRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwCheckTotal[] mTotals;
    }

    public class CGwReadCurrentShiftNumberListReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mHierStrucID;
        public bool mResetOnBusDateChange;
        public int mRevCtrID;
        public int mShiftType;
        public long mTypeID;
    }

    public class CGwReadCurrentShiftNumberListRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int[] mCurrentShiftNumberList;
    }

    public class CGwReadDiningTableStatusReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwReadDiningTableStatusRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public List<CGwDiningTableStatus> mDiningTableStatusList;
    }

    public class CGwReadEmployeeShiftsReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mPropertyHierStrucID;
        public object mWorkstationDbId;
    }

    public class CGwReadEmployeeShiftsRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public List<CGwEmplShiftData> mEmplShiftData;
    }

    public class CGwReadSeatingSectionReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwReadSeatingSectionRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwErrorCode mReturnCode;
        public List<CGwGMSEnvelope> mSeatingSectionLayoutList;
    }

    public class CGwReadShiftNumberListReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mCashierID;
        public long mEmployeeID;
        public DateTime mEndDateTime;
        public DateTime mStartDateTime;
    }

    public class CGwReadShiftNumberListRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int[] mShiftNumberList;
    }

    public class CGwRemoveSignInId : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mEmployeeDbId;
        public int mWorkstationDbId;
    }

    public class CGwReplayBakManagedRequestsReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCPBakServiceID;
        public DateTime mEndTime;
        public int mPostToServiceID;
        public object mReplayDB;
        public DateTime mStartTime;
    }

    public class CGwReplayManagedRequestsReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mEndTime;
        public object mReplayDB;
        public DateTime mStartTime;
    }

    public class CGwResetSignInWSId : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public int mWSDbId;
    }

    public class CGwRsp : Elmetor.PosCore.Common.SerializeableBase, global::EGatewayDefs.ICGwResponse
    {
        public CGwErrorCode GetReturnCode()
        {
            return mReturnCode;
        }

        public CGwErrorCode mReturnCode;
    }

    public class CGwSeatingSectionTemplate : Elmetor.PosCore.Common.SerializeableBase
    {
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.ID mDbId;
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.DiningTableID mDiningTableDbId;
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.HierStrucID mHierStrucID;
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.SectionID mSectionDbId;
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.TemplateID mTemplateID;
    }

    public class CGwSelectEmplCurrentEventReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mEmployeeID;
        public long mGroupEventDefDtlID;
        public long mOperatorID;
        public int mServiceID;
        public int mWorkstationDbId;
    }

    public class CGwSelectEmplCurrentEventRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwErrorCode mReturnCode;
    }

    public class CGwServiceCharge : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwSetEmplBankDeclaredReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mBankDeclared;
        public object mEmployeeDbId;
        public object mWorkstationDbId;
    }

    public class CGwStartEventReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mActualStartDateTimeUtc;
        public bool mAutoTriggered;
        public long mEmployeeID;
        public long mGroupEventDefID;
        public long mHierStrucID;
        public DateTime mLastChangeDateTimeUtc;
        public int mObjectNum;
        public int mRvcID;
        public int mServiceID;
        public int mWorkstationDbId;
    }

    public class CGwStartEventRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwErrorCode mReturnCode;
    }

    public class CGwTipDeclared : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mEditingEmployeeId;
        public bool mIsDirect;
        public bool mIsOffline;
        public bool mIsTipReceived;
        public Guid mRequestGuid;
        public int mRvcDbId;
        public int mSprdDbId;
        public decimal mTipTotal;
        public long mTransEmplDbId;
        public int mUwsID;
        public long mXferFromEmployeeId;
    }

    public class CGwUpdateActiveKdsControllerReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mAutoActivated;
        public bool mBackupIsActive;
        public long mKdsControllerID;
        public int mRequestingWorkstationID;
    }

    public class CGwUpdateActiveKitchenThemeReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDeleteRecord;
        public object mHierStrucID;
        public long mKitchenThemeID;
        public int mRvcID;
        public DateTime mUpdateTime;
        public object mWorkstationID;
    }

    public class CGwUpdateActiveKitchenThemeRsp : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwUpdateCashierShiftReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCashierID;
        public bool mDontNotify;
        public object mHierStrucID;
        public bool mIncrement;
        public object mJobID;
        public DateTime mLastIncUTC;
        public bool mQueryOnly;
        public bool mResetOnBusDateChange;
        public object mRevCtrID;
        public object mShiftNumber;
        public object mWorkstationDbId;
    }

    public class CGwUpdateCheckHeaderReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwDruid mGuid;
        public int mLastWorkstationID;
        public byte[] mStatus;
        public bool mUpdateLastWorkstationID;
        public bool mUpdateStatus;
        public int mWorkstationDbId;
    }

    public class CGwUpdateDiningTableCourseNumReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCourseNum;
        public int mDiningTableDbId;
        public bool mDontNotify;
        public long mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableCourseNumberAlertReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mAlertName;
        public DateTime mAlertTime;
        public int mAlertType;
        public object mCheckGuid;
        public int mCourseNumber;
        public bool mDeleteRecords;
        public int mDiningTableDbId;
        public object mGMSRecordGuid;
        public long mHeirStrucId;
        public long mRVCHierStrucId;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableCustomStateReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwCustomState[] mCustomStates;
        public int mDiningTableDbId;
        public bool mDontNotify;
        public long mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public object mWorkstationDbId;
        public int numCustomStates { get; set; }
    }

    public class CGwUpdateDiningTableDirtyReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public object mHierStrucID;
        public bool mIsDirty;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableEmployeeIDReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public int mEmployeeID;
        public object mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableGMSAltMaxCoverReqList : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public short mGMSAltMaximumCovers;
        public object mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableGMSCurrentCoverCountReqList : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public int mGMSCurrentCoverCount;
        public object mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableMergeReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public long mHierStrucID;
        public DateTime mLastUpdateTime;
        public int mMergeParentTableCount;
        public int mMergedByEmployeeID;
        public object mMergedByWorkstationID;
        public int mMergedWithDiningTableID;
        public object mRevCtrID;
    }

    public class CGwUpdateDiningTableProgressReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mCheckOpenTime;
        public int mDiningTableDbId;
        public bool mDontNotify;
        public long mHierStrucID;
        public DateTime mLastServiceTime;
        public DateTime mLastUpdateTime;
        public string mProgress;
        public object mRevCtrID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableSectionIDReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public object mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public int mSectionID;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableStateReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mDiningTableDbId;
        public bool mDontNotify;
        public object mHierStrucID;
        public DateTime mLastUpdateTime;
        public object mRevCtrID;
        public string mState;
        public object mWorkstationDbId;
    }

    public class CGwUpdateDiningTableStatusReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mDiningTableDbId;
        public object mHierStrucID;
        public object mLastUpdateEmployeeID;
        public DateTime mLastUpdateTime;
        public object mLastUpdateWorkstationID;
        public object mRevCtrID;
        public int mStatusDefIndex;
        public int mStatusDefSetNumber;
    }

    public class CGwUpdateEmplCashierReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mCashierDbId;
        public object mEmployeeDbId;
        public object mRvcHierStrucId;
        public object mWorkstationDbId;
    }

    public class CGwUpdateEmplRvcReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mEmployeeDbId;
        public object mRevCtrDbId;
        public object mWorkstationDbId;
    }

    public class CGwUpdateEmployeeFingerReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int DataLength1 { get; set; }
        public int DataLength2 { get; set; }
        public int DataLength3 { get; set; }
        public object mEmployeeDbId;
        public byte[] mEmployeeFingerTemplate1;
        public byte[] mEmployeeFingerTemplate2;
        public byte[] mEmployeeFingerTemplate3;
        public bool mResetOldEmployeeFingerTemplate1;
        public bool mResetOldEmployeeFingerTemplate2;
        public bool mResetOldEmployeeFingerTemplate3;
        public object mWorkstationDbId;
    }

    public class CGwUpdateEmployeeIdNumberReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mEmployeeDbId;
        public object mEmployeeIdNumber;
        public object mNewEmployeeIdNumber;
        public object mOldEmployeeIdNumber;
        public object mWorkstationDbId;
    }

    public class CGwUpdateEmployeePinReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mEmployeeDbId;
        public string mEmployeePin;
        public string mNewEmployeePin;
        public string mOldEmployeePin;
        public object mWorkstationDbId;
    }

    public class CGwUpdateEmployeeShiftReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public long mEmployeeInstanceID;
        public object mHierStrucID;
        public bool mIncrement;
        public object mJobID;
        public DateTime mLastIncUTC;
        public bool mQueryOnly;
        public bool mResetOnBusDateChange;
        public object mRevCtrID;
        public object mShiftNumber;
        public object mWorkstationDbId;
    }

    public class CGwUpdateEmployeeTrainingReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public object mEmployeeInstanceID;
        public object mTraining;
        public object mWorkstationDbId;
    }

    public class CGwUpdateOperatorNextServerAvailabilityTime : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwUpdateOrderDeviceTempRedirectionReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public object mOrderDeviceDbId;
        public string mPmcOptionBits;
        public object mTempRedirectionOrderDeviceDbId;
        public object mWorkstationDbId;
    }

    public class CGwUpdatePendingTerminationReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public object mEmployeeDbId;
        public string mEmployeePayrollId;
        public bool mPendingTermination;
        public object mWorkstationDbId;
    }

    public class CGwUpdatePendingTerminationRsp : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwUpdatePreparationQuoteReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwUpdatePrinterLocalOptionBitsReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mDontNotify;
        public string mLocalOptionBits;
        public object mPrinterDbId;
        public object mWorkstationDbId;
    }

    public class CGwUpdateRvcServingPeriodReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public byte mAutoServingPeriod;
        public bool mDontNotify;
        public object mHierStrucId;
        public int mServingPeriodDbId;
        public int mWorkstationDbId;
    }

    public class CGwUpdateShiftRsp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mJobID;
        public DateTime mLastIncUTC;
        public CGwErrorCode mReturnCode;
        public int mRevCtrID;
        public int mShiftNumber;
    }

    public class CGwUpdateUwsCashDrawerReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public short mCashDrawerIndex;
        public bool mDontNotify;
        public object mEmployeeDbId;
        public object mWorkstationDbId;
    }

    public class CGwUpdateUwsCashierReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCashierObj;
        public object mWorkstationDbId;
    }

    public class CGwUpdateWsRoutingGroupReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public object mOrderDeviceBitMask;
        public object mRequestingEmployeeID;
        public object mRequestingWorkstationID;
        public object mRoutingGroupId;
        public object mRoutingGroupObjNum;
        public bool mSendStatusNotification;
        public object mWorkstationID;
    }

    public class CGwViewReplayBakManagedRequestsStateReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mEndTime;
        public object mReplayDB;
        public int mServiceID;
        public DateTime mStartTime;
    }

    public class CGwViewReplayBakManagedRequestsStateResp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCheckCount;
        public bool mIsRunning;
        public int mNoncheckCount;
    }

    public class CGwViewReplayManagedRequestsStateReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public DateTime mEndTime;
        public object mReplayDB;
        public DateTime mStartTime;
    }

    public class CGwViewReplayManagedRequestsStateResp : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mCheckError;
        public int mCheckNotSent;
        public int mCheckResend;
        public int mCheckSent;
        public int mNoncheckError;
        public int mNoncheckNotSent;
        public int mNoncheckResend;
        public int mNoncheckSent;
    }

    public enum CGwWksNotificationType
    {
        CGW_NOTIF_GROUP_EVENT_UPDATE,
        CGW_NOTIF_OPERATOR_EVENT_UPDATE,
        CGwWksNotificationType_manualPublishing_CONST,
        TABLE_STATUS_UPDATE_EVENT,
        WKSNTFY_3_TOUCH_PAYMENT_COMPLETED,
        WKSNTFY_BUMP_CHKS_TO_WS,
        WKSNTFY_CASH_MANAGEMENTY_POST_FAILURE,
        WKSNTFY_CHECK_POST_FAILURE,
        WKSNTFY_CHECK_SENT_TO_KITCHEN_PRINTER,
        WKSNTFY_DB_NEEDS_REFRESH,
        WKSNTFY_DPS_CGWY_EVENT_OCCURRED,
        WKSNTFY_EMPLOYEE_TIPPED_OUT_REQUEST,
        WKSNTFY_MENU_ITEM_AVAILABILITY_CHANGE,
        WKSNTFY_PENDING_RECEIPTS,
        WKSNTFY_POST_CHECK_NUMBER_INFO,
        WKSNTFY_SHIFT_CLOSE,
        WKSNTFY_TABLE_SWAP,
        WKSNTFY_TRACK_TABLE_REQUEST,
        WKSNTFY_UPDATE_DT_STATUS,
        WKSNTFY_UPDATE_RESERVATION_LIST,
        WKSNTFY_UPDATE_WAIT_LIST,
        WKSNTFY_WAITER_CALLED,
    }

    public class CGwWriteTimecardInfoReq : Elmetor.PosCore.Common.SerializeableBase
    {
    }

    public class CGwXfer : Elmetor.PosCore.Common.SerializeableBase
    {
        public bool mAddFlag;
        public int mCheckDbId;
        public long mFromEmployeeDbId;
        public int mFromRvcDbId;
        public CGwDruid mGuid;
        public bool mIsOffline;
        public long mToEmployeeDbId;
        public int mToRvcDbId;
        public DateTime mTransTime;
        public object mUwsID;
        public int mXferCheckDbId;
        public long mXferEmpDbId;
        public CGwDruid mXferGuid;
        public decimal mXferTotal;
        public bool mXferWithinRvc;
    }

    public class ClearMenuItemAvailStatusParameter
    {
        public bool DontNotify { get; set; }
        public int WorkstationID { get; set; }
    }

    public class MenuItemSummary
    {
        public bool CheckMenuItemAvailability { get; set; }
        public int MenuItemDbId { get; set; }
        public bool MenuItemUnavailable { get; set; }
        public int SpecialCount { get; set; }
    }

    [System.Xml.Serialization.XmlInclude(typeof(global::Elmetor.PosCore.Common.Classes.WorkstationActionType))]
    [System.Xml.Serialization.XmlInclude(typeof(List<string>))]
    public class WorkstationAction
    {
        public bool NotifyWorkstations { get; set; }
        public object RcvWksId { get; set; }
        public string RecLogicalID { get; set; }
        public object RequestedAction { get; set; }
        public object RevenueCenterIds { get; set; }
        public object SendWksId { get; set; }
        public object WorkstationIds { get; set; }
    }

}
