using System;
using System.Collections.Generic;
using Elmetor.TotalsPosting;

namespace Elmetor.CashManagement
{
    // The cash management messages exchanged with the enterprise. They are plain data: the
    // fields carry what the requests send and what the answers return.

    /// <summary>
    /// Asks the enterprise for the receptacles of one type in a property and revenue center.
    /// </summary>
    public class CGwCMGetReceptacleReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mPropHierStrucID;
        public byte mReceptacleType;
        public long mRvcHierStrucID;
    }

    /// <summary>
    /// A change order of a safe: the cash classes and units ordered, their amounts and how far it has got.
    /// </summary>
    public class CGwChangeOrder : Elmetor.PosCore.Common.SerializeableBase
    {
        public short mChangeOrderMethod;
        public short mChangeOrderStatus;
        public string mCmBankReceptacleGUID;
        public long mCmBankReceptacleSessionID;
        public long mCmChangeOrderID;
        public string mCmChangeOrderReceptacleGUID;
        public long mCmItemID;
        public string mCmReceptacleGUID;
        public short mDayOfWeek;
        public long mHierStrucID;
        public CGwChangeOrderItems[] mItemDetails;
        public int mItemDetailsCount;
        public int mOverShortReason;
        public decimal mReconciledValue;
        public string mReference;
        public decimal mRequestedValue;
        public bool mTrackChanges;
        public CGwICMTransactionDetail[] mTransDetailList;
        public DateTime mTransTime;
    }

    /// <summary>
    /// One unit ordered on a change order.
    /// </summary>
    public class CGwChangeOrderItems : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mAmount;
        public long mCmItemUnitID;
        public string mCmItemUnitName;
        public long mQuantity;
    }

    /// <summary>
    /// One revenue center an employee may do cash management in.
    /// </summary>
    public class CGwCmRevenueCenters : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mRvcID;
    }

    /// <summary>
    /// Asks for the revenue centers an employee may do cash management in.
    /// </summary>
    public class CGwGetEmployeeCMRevenueCentersReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mEmployeeID;
        public long mPrivilegeNumber;
        public long mPropertyID;
    }

    /// <summary>
    /// The revenue centers an employee may do cash management in.
    /// </summary>
    public class CGwGetEmployeeCMRevenueCentersResp : Elmetor.TotalsPosting.CGwRsp
    {
        public int mRvcCount;
        public CGwCmRevenueCenters[] mRvcList;
    }

    /// <summary>
    /// Asks for the transactions of one receptacle session.
    /// </summary>
    public class CGwGetTransactionListReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mOperationType;
        public string mReceptacleSessionGuid;
    }

    /// <summary>
    /// Asks for the cash pull details of a list of receptacles.
    /// </summary>
    public class CGwICMCashPullDetailReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mReceptacleRequestCount;
        public CGwICMGetReceptacleDetailReq[] mReceptacleRequestList;
    }

    /// <summary>
    /// A count of a receptacle: the amounts counted per class and unit, and the transactions it makes.
    /// </summary>
    public class CGwICMCountReq : Elmetor.PosCore.Common.SerializeableBase
    {
        /// <summary>
        /// The state a count is saved in: still open, or completed.
        /// </summary>
        public enum CountState : short
        {
            Active = 1,
            Completed = 2
        }

        public long mAuthorizingEmployeeID;
        public CGwICMCountClassDetail[] mClassDetails;
        public int mClassDetailsCount;
        public short mCountState;
        public long mCountsheetID;
        public int mDrawerNumber;
        public byte mFailedCount;
        public long mHierStrucID;
        public int mReasonID;
        public string mReasonName;
        public string mReference;
        public CGwICMTransactionDetail[] mTransDetailList;
        public long mTransDetailsCount;
        public CGwICMCountUnitDetail[] mUnitDetails;
        public int mUnitDetailsCount;
    }

    /// <summary>
    /// The answer to a count: the count detail and the amounts per class and unit.
    /// </summary>
    public class CGwICMCountResp : Elmetor.TotalsPosting.CGwRsp
    {
        public CGwICMCountClassDetail[] mClassDetails;
        public int mClassDetailsCount;
        public long mCountDetailID;
        public string mCountReference;
        public CGwICMCountUnitDetail[] mUnitDetails;
        public int mUnitDetailsCount;
    }

    /// <summary>
    /// The quantity and amount counted of one unit of a cash class.
    /// </summary>
    public class CGwICMCountUnitDetail : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mAmount;
        public long mCmItemID;
        public string mCmItemName;
        public long mCountsheetGroupID;
        public long mItemUnitID;
        public long mQuantity;
        public string mReference;
    }

    /// <summary>
    /// Asks for the open transactions of one type on a receptacle.
    /// </summary>
    public class CGwICMGetOpenTransReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mCMReceptacleGuid;
        public int mTransTypeObjNum;
    }

    /// <summary>
    /// Asks for receptacle details, by receptacle or by location, and says which parts to return.
    /// </summary>
    public class CGwICMGetReceptacleDetailReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mAssignedWorkstationId;
        public long mCmItemId;
        public string mGuid;
        public string mGuid2;
        public long mEmployeeID;
        public string mLocRef;
        public string mLocRef2;
        public string mLocRef3;
        public string mLocRef4;
        public string mLocRef5;
        public bool mOpenReceptacles;
        public long mPropHierStrucId;
        public string mReceptacleARN;
        public string mReceptacleGuid;
        public int mReceptacleGuidCount;
        public string[] mReceptacleGuidList;
        public long mReceptacleID;
        public string mReceptacleName;
        public int mReceptacleNumber;
        public byte mReceptacleState;
        public byte mReceptacleType;
        public int mReceptacleTypeObjectNumber;
        public bool mReturnAdjustmentsAmount;
        public bool mReturnAssignedWorkstation;
        public bool mReturnBalance;
        public bool mReturnCashPulledAmount;
        public bool mReturnDepositDetails;
        public bool mReturnLastCountedAmount;
        public bool mReturnOpeningEmployee;
        public long mRvcHierStrucId;
        public long mRvcObjectNum;
        public int mStatusObjectNumber;
        public int mTemplateObjectNumber;
        public string mUserPublishedRef;
    }

    /// <summary>
    /// Asks which workstation a receptacle is in use on.
    /// </summary>
    public class CGwICMOperationalCheckReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mReceptacleGuid;
    }

    /// <summary>
    /// Receptacle details, and the states of the receptacles asked about.
    /// </summary>
    public class CGwICMReceptacleDetailListResp : Elmetor.TotalsPosting.CGwRsp
    {
        public int mReceptacleCount;
        public CGwReceptacleDetail[] mReceptacleList;
        public int mReceptacleStateCount;
        public CGwReceptacleDetail[] mReceptacleStateList;
    }

    /// <summary>
    /// The balance of one cash class in a receptacle status summary.
    /// </summary>
    public class CGwICMReceptacleStatusClassSummary : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mBalance;
        public long mCmItemID;
    }

    /// <summary>
    /// The status summaries of the receptacles of a location.
    /// </summary>
    public class CGwICMReceptacleStatusResp : Elmetor.TotalsPosting.CGwRsp
    {
        public CGwICMReceptacleStatusSummary[] mReceptacleSummaryList;
    }

    /// <summary>
    /// The status of the receptacles of one type: open sessions and balances per class.
    /// </summary>
    public class CGwICMReceptacleStatusSummary : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwICMReceptacleStatusClassSummary[] mClassSummaryList;
        public int mOpenSessionCount;
        public byte mReceptacleType;
    }

    /// <summary>
    /// The workstation a receptacle is in use on.
    /// </summary>
    public class CGwICMReceptacleWSDetailsResp : Elmetor.TotalsPosting.CGwRsp
    {
        public long mWorkstationId;
    }

    /// <summary>
    /// One cash management transaction: what it does, to which receptacle and class, the amounts, and where and by whom it was made.
    /// </summary>
    public class CGwICMTransactionDetail : Elmetor.PosCore.Common.SerializeableBase
    {
        public long mAccountId;
        public string mAccountName;
        public string mActivityInfo;
        public long mActivityInfoID;
        public bool mAffectsCashPull;
        public decimal mAmount;
        public decimal mBalance;
        public decimal mCashBalance;
        public long mCashClassId;
        public int mCashCount;
        public long mClassId;
        public long mCmDayUTRId;
        public long mCmDayUTRObjectNum;
        public long mCmDayUTRVersion;
        public long mCmReceptacleId;
        public long mCmTransactionDetailId;
        public int mCompCount;
        public string mCountSheetName;
        public byte mCurrentReceptacleState;
        public string mDepositOpenReference;
        public string mDescription;
        public int mDrawerNumber;
        public long mEmployeeID;
        public string mEmployeeName;
        public decimal mForeignAmount;
        public string mGuid;
        public long mHierStrucId;
        public bool mIncludeStartAmountInCounts;
        public DateTime mInvoiceDate;
        public bool mIsTransferSourceReceptacle;
        public long mLastOperationUTRId;
        public long mLastOperationUTRObjectNum;
        public long mLastOperationUTRVersion;
        public long mLocationObjectNum;
        public CGwCMJournalLogEntry mLog;
        public string mOtherReceptacleGuid;
        public long mOtherReceptacleId;
        public string mOtherReceptacleName;
        public long mOtherReceptacleSessionNumber;
        public decimal mOverShortAmount;
        public int mReasonId;
        public string mReasonName;
        public string mReceptacleGuid;
        public long mReceptacleNameId;
        public long mReceptacleSessionNumber;
        public byte mReceptacleState;
        public byte mReceptacleType;
        public string mReference;
        public long mRvcId;
        public long mRvcObjectNum;
        public long mServerBankEmployeeId;
        public string mServerBankName;
        public bool mServerStatus;
        public long mServingPeriodId;
        public decimal mStartAmount;
        public DateTime mStartDateTime;
        public string mStringInvoiceNumber;
        public long mTargetTransactionDetailId;
        public string mTransComment;
        public string mTransName;
        public int mTransStatusObjNum;
        public DateTime mTransTimeUtc;
        public int mTransTypeObjNum;
        public int mTransactionType;
        public byte mTransferType;
        public long mVendorId;
        public string mVendorName;
        public long mWorkstationID;
        public string mWorkstationName;
    }

    /// <summary>
    /// A transfer between two receptacles: the transaction on the source and the one on the destination.
    /// </summary>
    public class CGwICMTransferReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwICMTransactionDetail mDestDetail;
        public CGwICMTransactionDetail mDetail;
    }

    /// <summary>
    /// Opens a receptacle session with its starting amounts.
    /// </summary>
    public class CGwOpenReceptacleReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwReceptacleDetail mReceptacleDetail;
        public CGwICMTransactionDetail[] mStartAmountTransactions;
        public int mStartAmountTransactionsCount;
        public CGwICMTransactionDetail mTransactionDetail;
    }

    /// <summary>
    /// A receptacle session: which receptacle, its state, owner and location, and its balances.
    /// </summary>
    public class CGwReceptacleDetail : Elmetor.PosCore.Common.SerializeableBase
    {
        public long[] mAssignedEmployees;
        public int mAssignedEmployeesCount;
        public long mAssignedWorkstationID;
        public decimal mBalance;
        public int mBankDepositClassObjectNumber;
        public DateTime mBusinessDate;
        public decimal mCashPullAmount;
        public long mCashPullReceptacleID;
        public DateTime mCloseTimeUtc;
        public long mCmReceptacleDetailID;
        public long mCountSheetId;
        public int mEmployeeObjectNumber;
        public byte mFailedCount;
        public string mGuid;
        public long mHierStrucID;
        public string mLocRef;
        public string mLocRef2;
        public string mLocRef3;
        public string mLocRef4;
        public string mLocRef5;
        public long mOpeningEmployeeID;
        public long mOperatorID;
        public string mReceptacleARN;
        public List<CGwReceptacleAmount> mReceptacleAmount;
        public CGwReceptacleDetailBalance[] mReceptacleBalances;
        public int mReceptacleBalancesCount;
        public string mReceptacleGuid;
        public long mReceptacleID;
        public string mReceptacleName;
        public int mReceptacleNumber;
        public byte mReceptacleType;
        public int mReceptacleTypeObjNum;
        public int mReceptacleTypeObjectNumber;
        public string mReference;
        public long mSessionID;
        public long mSourceReceptacleID;
        public decimal mStartAmount;
        public DateTime mStartTimeUtc;
        public byte mState;
        public int mStatusObjectNumber;
        public int mTemplateObjectNumber;
        public bool mUserNotAssigned;
        public string mUserPublishedRef;
        public long mWorkstationID;

        private bool mAllowAllUsers;
        private bool mReceptacleOffline;

        public CGwReceptacleDetail()
        {
        }

        /// <summary>
        /// A copy of another detail, with its own copy of the balance list.
        /// </summary>
        public CGwReceptacleDetail(CGwReceptacleDetail other)
        {
            if (other == null)
            {
                return;
            }
            foreach (System.Reflection.FieldInfo field in typeof(CGwReceptacleDetail).GetFields(
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                field.SetValue(this, field.GetValue(other));
            }
            if (other.mReceptacleBalances != null)
            {
                mReceptacleBalances = (CGwReceptacleDetailBalance[])other.mReceptacleBalances.Clone();
            }
            if (other.mReceptacleAmount != null)
            {
                mReceptacleAmount = new List<CGwReceptacleAmount>(other.mReceptacleAmount);
            }
        }

        /// <summary>
        /// The till a till session belongs to.
        /// </summary>
        public long TillID
        {
            get { return mReceptacleID; }
        }

        /// <summary>
        /// The cash class a bank deposit holds: the class of its first balance, 0 when it has none.
        /// </summary>
        public long BankDepositClass
        {
            get
            {
                if (mReceptacleBalances != null && mReceptacleBalances.Length > 0 && mReceptacleBalances[0] != null)
                {
                    return mReceptacleBalances[0].mCmItemID;
                }
                return 0;
            }
        }

        /// <summary>
        /// Whether every employee may use the receptacle, not only the ones assigned to it.
        /// </summary>
        public bool IsAllowUsers
        {
            get { return mAllowAllUsers; }
        }

        public void SetAllowAllUsers()
        {
            mAllowAllUsers = true;
        }

        public void ClearAllowAllUsers()
        {
            mAllowAllUsers = false;
        }

        /// <summary>
        /// Whether the session was opened while the enterprise could not be reached.
        /// </summary>
        public bool IsReceptacleOffline
        {
            get { return mReceptacleOffline; }
        }

        public void SetReceptacleOffline()
        {
            mReceptacleOffline = true;
        }
    }

    /// <summary>
    /// The balance of one cash class in a receptacle session.
    /// </summary>
    public class CGwReceptacleDetailBalance : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mAdjustedCountAmount;
        public decimal mAdjustmentsAmount;
        public decimal mBalance;
        public decimal mCashPullAmount;
        public long mCmItemID;
        public decimal mLastCountedAmount;
        public decimal mOverShortAmount;
        public decimal mStartAmount;
    }

    /// <summary>
    /// The counted, expected and adjusted amounts of one cash class in a count.
    /// </summary>
    public class CGwICMCountClassDetail : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mAdjustment;
        public int mAdjustmentReasonID;
        public decimal mAmount;
        public string mClassName;
        public long mCountClassItemID;
        public decimal mExpectedAmount;
        public long mItemID;
        public decimal mVariance;
    }

    /// <summary>
    /// The amount and units of one cash class, coupon or tender moved in or out of a receptacle,
    /// with the transactions it belongs to.
    /// </summary>
    public class CGwReceptacleAmount : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mAmount;
        public long mCmItemObjNum;
        public List<CGwICMTransactionDetail> mCmTransReceptacle;
        public long mCouponObjectNum;
        public CGwMaster mMaster;
        public long mTenderObjectNum;
        public decimal mUnits;
    }

    /// <summary>
    /// The amount and units a receptacle amount line is measured against.
    /// </summary>
    public class CGwMaster : Elmetor.PosCore.Common.SerializeableBase
    {
        public decimal mAmount;
        public decimal mUnits;
    }

    /// <summary>
    /// Assigns employees to a till session, or takes them off it: the employees by id and name, and
    /// the transaction that records it.
    /// </summary>
    public class CGwAssignEmployeeToTillReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public long[] mEmployeeIDList;
        public int mEmployeeIDListCount;
        public string[] mEmployeeNameList;
        public int mEmployeeNameListCount;
        public CGwICMTransactionDetail mTransactionDetail;
    }

    /// <summary>
    /// Several till assignments sent together.
    /// </summary>
    public class CGwAssignEmployeesToMultipleTillsReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mAssignEmployeeCount;
        public CGwAssignEmployeeToTillReq[] mAssignEmployeeList;
    }

    /// <summary>
    /// The receptacle sessions of one type in a location.
    /// </summary>
    public class CGwCMGetReceptacleListResp : Elmetor.TotalsPosting.CGwRsp
    {
        public int mCount;
        public CGwReceptacleDetail[] mReceptacleDetailList;
    }

    /// <summary>
    /// The transactions of one receptacle session.
    /// </summary>
    public class CGwGetTransactionListResp : Elmetor.TotalsPosting.CGwRsp
    {
        public CGwICMTransactionDetail[] mTransactionDetails;
        public int mTransactionDetailsCount;
    }

    /// <summary>
    /// Puts a till session in a cash drawer, with the transactions of its starting amounts.
    /// </summary>
    public class CGwICMAssignTillToCashDrawerReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwReceptacleDetail mReceptacleDetail;
        public CGwICMTransactionDetail[] mStartAmountTransactions;
        public int mStartAmountTransactionsCount;
        public CGwICMTransactionDetail mTransDetail;
    }

    /// <summary>
    /// The change orders asked for.
    /// </summary>
    public class CGwICMChangeOrderResp : Elmetor.TotalsPosting.CGwRsp
    {
        public int mChangeOrderCount;
        public CGwChangeOrder[] mChangeOrderDetails;
    }

    /// <summary>
    /// Adjusts a completed count: the class amounts as adjusted, the transaction and the count reference.
    /// </summary>
    public class CGwICMCountClassAdjustmentReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwICMCountClassDetail[] mClassDetails;
        public int mClassDetailsCount;
        public CGwICMTransactionDetail mDetail;
        public string mReference;
    }

    /// <summary>
    /// Asks for the employees assigned to a till session, or the tills an employee is assigned to.
    /// </summary>
    public class CGwICMGetAssignedEmployeesReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID mEmployeeId;
        public string mReceptacleGuid;
    }

    /// <summary>
    /// The employees assigned to a till session.
    /// </summary>
    public class CGwICMGetAssignedEmployeesResp : Elmetor.TotalsPosting.CGwRsp
    {
        public int mCount;
        public long[] mEmployeeIdList;
    }

    /// <summary>
    /// Asks for the change orders of a receptacle session in a state.
    /// </summary>
    public class CGwICMGetChangeOrderReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public int mChangeOrderState;
        public long mCmItemID;
        public bool mGetBankReceptacleDetails;
        public bool mGetChangeOrderReceptacleDetails;
        public long mPropHierStrucId;
        public string mReceptacleGUID;
        public long mReceptacleSessionID;
        public long mRvcHierStrucId;
    }

    /// <summary>
    /// Changes a receptacle session: the detail and transaction, and which of its parts to write.
    /// </summary>
    public class CGwICMSetReceptacleDetailReq : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwReceptacleDetail mReceptacleDetail;
        public CGwICMTransactionDetail mTransactionDetail;
        public bool mUpdateCloseTime;
        public bool mUpdateCountSheetId;
        public bool mUpdateFailedCount;
        public bool mUpdateLocallyOnly;
        public bool mUpdateReference;
        public bool mUpdateState;
        public bool mUpdateStatus;
    }

    /// <summary>
    /// Reconciles a change order: the order, the closing of its receptacle and the transfer of its funds.
    /// </summary>
    public class CGwReconcileChangeOrder : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwChangeOrder mChangeOrder;
        public CGwICMSetReceptacleDetailReq mCloseReceptacleRequest;
        public CGwICMTransferReq mTransferRequest;
    }

    /// <summary>
    /// After a reload: the till sessions in the two cash drawers of a workstation.
    /// </summary>
    public class CGwICMUpdateUwsAfterReload : Elmetor.PosCore.Common.SerializeableBase
    {
        public string mDrawer1Guid;
        public string mDrawer2Guid;
        public long mWorkstationId;
    }

    /// <summary>
    /// Submits a change order with the opening of the receptacle that holds it.
    /// </summary>
    public class CGwSubmitChangeOrder : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwChangeOrder mChangeOrder;
        public CGwOpenReceptacleReq mOpenReceptacleRequest;
    }
}
