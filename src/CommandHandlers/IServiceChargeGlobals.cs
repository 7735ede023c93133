/*
 * Gives service charge handling access to the transaction it posts into. This covers automatic
 * service charge processing, recalculating totals, entering a price or percentage from the
 * keyboard, authorization checks and currency rounding. It also exposes transaction flags and
 * running totals that the handler reads and sets.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    internal interface IServiceChargeGlobals
    {
        /// <summary>
        /// Only these two steps return a CommandResult; the void steps that follow give the caller
        /// no result to check.
        /// </summary>
        CommandResult ProcessAutoSvcChg();
        CommandResult AssignDetailCalculateTotals();
        void TenderMediaRequired();
        void CashierActive();
        void TestForCheckPickedUpAndNormalPosting();
        void StartFastTransaction();
        void GetReferenceEntry();
        void TestCoverEntry();
        decimal GetPriceFromKeyboard(OpsText.ETitlesIds titleId, DbStringEntry name1);
        decimal GetPercentageFromKeyboard(OpsText.ETitlesIds titleId, DbStringEntry name1);
        bool CheckEmployeeTransAuth(TransactionPrivileges tp, OpsText.EAuthorizationIds authId);
        decimal RoundCurrency(decimal amount);

        decimal ItemizerTotal { get; }
        int DetailCount { get; }
        int AutoSvcObjNum { get; }
        bool TRANS_VOID { get; }
        bool AT_QTY { get; }
        bool FastTransactionActive { get; }
        bool JapaneseTruncation { get; }
        int DecimalPlaces { get; }
        bool TransactionActive { get; }
        bool TF_TRANS_VOID { get; }
        /// <summary>
        /// Total and Count have setters, unlike ItemizerTotal and DetailCount, so callers can write
        /// them back.
        /// </summary>
        decimal Total { get; set; }
        int Count { get; set; }
        bool TF_VOID { get; set; }
        bool TF_GIFT_CARD_TRANSACTION { get; set; }
        bool TF_GIFT_CERT_TRANSACTION { get; set; }
        bool TF_NON_REVENUE_SVC_POSTING { get; set; }
        bool OverridePrice { get; set; }
        bool FulfillmentMethodFee { get; set; }
    }
}
