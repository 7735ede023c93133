// Stand-in for the check and posting service's check records: the posted check, its totals, the list summary and the list filter.
using System;
using System.Collections.Generic;
using Elmetor.LES.EGateway;

namespace Elmetor.TotalsPosting
{
    /// <summary>
    /// A check as the check and posting service keeps it.
    /// </summary>
    public class CGwCheck : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwCheckTotal total { get; set; } = new CGwCheckTotal();
        public int rvcDbId { get; set; }
        public int workstationDbId { get; set; }
        /// <summary>The check's lines as the posting library wrote them (JSON), kept and given back with the check; null when posted without.</summary>
        public string lines { get; set; }
    }

    /// <summary>
    /// The header and totals of a posted check.
    /// </summary>
    public class CGwCheckTotal
    {
        public CGwDruid Guid { get; set; } = new CGwDruid();
        public int CheckNumber { get; set; }
        public string AlternateID { get; set; }
        public byte[] Status { get; set; } = new byte[8];
        public int RevCtrDbId { get; set; }
        public int WorkstationID { get; set; }
        public int LastWorkstationID { get; set; }
        public long EmployeeID { get; set; }
        public int EmployeeObjNum { get; set; }
        public long LastEmployeeID { get; set; }
        public long TransferToEmployeeID { get; set; }
        public long DeliveryEmployeeID { get; set; }
        public int OrderTypeID { get; set; }
        public int ServingPeriodID { get; set; }
        public int DiningTableID { get; set; }
        public int GroupNum { get; set; }
        public int Covers { get; set; }
        public int TeamID { get; set; }
        public int RoundNumber { get; set; }
        public CGwDruid RoundGuid { get; set; } = new CGwDruid();
        public int version { get; set; }
        public decimal SubTotal { get; set; }
        public decimal ServiceCharge { get; set; }
        public decimal Tax { get; set; }
        public decimal Due { get; set; }
        public decimal Payment { get; set; }
        public decimal PendingAutoDiscount { get; set; }
        /// <summary>The check's own options, kept with its header: its automatic discounts turned off, a VIP check.</summary>
        public bool AutomaticDiscountsDisabled { get; set; }
        public bool ChkVip { get; set; }
        public bool IsClosedCheckVoid { get; set; }
        public bool VoidedCheck { get; set; }
        public int AddedToCheckNum { get; set; }
        public int AddedToRevCtrID { get; set; }
        public int ReopenedToCheckNum { get; set; }
        public DateTime CheckOpenTime { get; set; }
        public DateTime CheckCloseTime { get; set; }
        public DateTime FirstPrintTime { get; set; }
        /// <summary>The times the check was printed.</summary>
        public int PrintCount { get; set; }
        public DateTime FireTime { get; set; }
        public DateTime ServiceTotalTime { get; set; }
        public int OrderStatusID { get; set; }
        public int OrderMethodObjNum { get; set; }
        public int IntendedPaymentMethod { get; set; }
        public DateTime RequestedPickupDateTime { get; set; }
        public DateTime QuotedPickupDateTime { get; set; }
        public DateTime ActualPickupDateTime { get; set; }
        public int PickupQuoteTime { get; set; }
        public int PickupQuoteType { get; set; }
        public DateTime RequestedDeliveryDateTime { get; set; }
        public DateTime QuotedDeliveryDateTime { get; set; }
        public DateTime ActualDeliveryDateTime { get; set; }
        public int DeliveryQuoteTime { get; set; }
        public int DeliveryQuoteType { get; set; }
        public DateTime PickupPersonArrivalDateTime { get; set; }
        public DateTime OrderConfirmedDateTime { get; set; }
        /// <summary>The guest of a delivery / take-out order, as XML (given back in the check's summary).</summary>
        public string CustomerInformation { get; set; }
    }

    /// <summary>
    /// One line of a check list.
    /// </summary>
    public class CGwCheckSummary : Elmetor.PosCore.Common.SerializeableBase
    {
        public CGwDruid mGuid = new CGwDruid();
        public int mCheckNumber;
        public string mCheckId;
        public int mCheckVersion;
        public int mRevCtrDbId;
        public int mWorkstationDbId;
        public int mChkOwnerWsDbId;
        public long mEmployeeDbId;
        public int mEmployeeObj;
        public long mCheckSuspendEmployee;
        public long mTransferToEmployee;
        public long mDeliveryEmployeeID;
        public int mOrderTypeDbId;
        public int mTableObj;
        public int mGroup;
        public int mCovers;
        public int mTeamID;
        public int mRoundNumber;
        public CGwDruid mRoundGuid = new CGwDruid();
        public long mEventDefDtlID;
        public decimal mAmountDueTotal;
        public decimal mPaymentTotal;
        public decimal mPendingAutoDiscount;
        public DateTime mCheckTime;
        public DateTime mCheckCloseTime;
        public DateTime mFirstPrintTime;
        public DateTime mAutofireTime;
        public DateTime mServiceTotalTime;
        public int mOrderStatusID;
        public DateTime mOrderStatusVersion;
        public int mOrderMethodObjNum;
        public int mIntendedPaymentMethod;
        public DateTime mRequestedPickupDateTime;
        public DateTime mQuotedPickupDateTime;
        public DateTime mActualPickupDateTime;
        public int mPickupQuoteTime;
        public int mPickupQuoteType;
        public DateTime mRequestedDeliveryDateTime;
        public DateTime mQuotedDeliveryDateTime;
        public DateTime mActualDeliveryDateTime;
        public int mDeliveryQuoteTime;
        public int mDeliveryQuoteType;
        public DateTime mPickupPersonArrivalDateTime;
        public DateTime mOrderConfirmedDateTime;
        public string mCustomerInformation;
        public string mHoldIndicator;
        public bool mCheckIsUnassigned;
        public bool mIsAutofireCheck;
        public bool mIsMenuItemOnHold;
        public bool mIsSuspendedCheck;
        public bool mIsTrainingCheck;
        public bool mIsWasteCheck;
        public bool mItemsOnHold;
        public bool mServiceTtled;

        public string ToShortString()
        {
            return string.Format("Check {0} ({1})", mCheckNumber, mGuid);
        }

        public override string ToString()
        {
            return string.Format("Check {0} guid {1} rvc {2} employee {3} table {4} ws {5} due {6} paid {7}",
                mCheckNumber, mGuid, mRevCtrDbId, mEmployeeDbId, mTableObj, mWorkstationDbId, mAmountDueTotal, mPaymentTotal);
        }
    }

    /// <summary>
    /// Which checks a check list holds: the summary request's filter plus table, object number and a check to leave out.
    /// </summary>
    public class CheckListFilter : CGwGetCheckSummaryReq
    {
        public object DS { get; set; }
        public Delegate OnPerformLookupTeamByObjectNumberAtCAPPerRvc { get; set; }
        public int mTableNumber;
        public int mEmployeeObjNum;
        public bool mNotCurrentEmployeeAFChk;
        public CGwDruid mGuidToIgnore;
    }

    public class CheckFilterParameters
    {
    }
}
