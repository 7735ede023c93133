/*
 * Finalizes a credit card authorization that is already on the open check. RunCommand fetches the
 * authorization's voucher, payable and extensibility detail, and refuses when the voucher, the
 * tender media or the workstation's voucher printer does not permit finalizing. When the payable
 * is a PayableCCDebit, it becomes a Finalize request with its amounts zeroed. A new Payment takes
 * this handler's initial state, the payment router opens the payment and assigns its ID, and
 * DoPayment runs it. The voucher detail is flagged as used before the payment runs and unflagged
 * if it fails, and handler state is copied back from the Payment in either case.
 */
using System;
using Elmetor.PosCore.DataStore;
using Elmetor.Ops;
using Elmetor.Ops.Operations;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Payment;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    class CreditFinal : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override bool AllowedInVoidMode()
        {
            return true;
        }

        protected override bool ModifiesOpenClosedCheckState()
        {
            return true;
        }

        protected override CommandResult AllowCommand()
        {
            // Waste mode is rejected before the state test, so it reports WasteActive rather than
            // a state error.
            if (CS.GuestCheck.IsWasteActive)
                return new CommandResult(EErrorIds.WasteActive);

            return TestState(TestTransFullyStartedAndIdleCcRequired | TestNotItemWeighed);
        }

        protected override CommandResult RunCommand()
        {
            PaymentVoucherData payVoucher;
            PayableBase pb;
            DbExtensibilityDataDetail voucherDetail;

            // All three out values come from the authorization already on the check; a failed
            // lookup ends the command before any of them is used.
            CommandResult result = CreditAuthorizationUtilities.GetCreditAuthorizationOnCheck(
                OP, CS, out payVoucher, out pb, out voucherDetail);

            if (result.IsFailed)
                return result;

            // Tender media is looked up only when a voucher exists, so it can stay null; later
            // checks that read tender media settings are skipped when it is null.
            DbTenderMedia tenderMedia = null;
            if (payVoucher != null)
                tenderMedia = DS.ReadTenderMediaByID(new TendMedID(payVoucher.TenderMediaId));
            // If any one of the three is missing there is no authorization result to finalize,
            // even when the lookup itself succeeded.
            if (payVoucher == null || pb == null || voucherDetail == null)
                return new CommandResult(EErrorIds.NoCreditAuthResult);

            // Do not allow to finalize a loadable credit card transactions when check Total Due is less than 0
            if (this.SupportsLoadableCreditFinal(voucherDetail) && OP.CheckSession.GuestCheck.TotalDue < 0)
                return new CommandResult(EErrorIds.CannotFinaliseLoadableCreditCardTransactionsWhenCheckTotalDueIsLessThan0);

            // A tender media that requires a charged tip but has no charged tip service charge
            // configured (number 0) cannot be finalized.
            if (tenderMedia != null && tenderMedia.ChgTipReqd && tenderMedia.ChargedTipSvcChgNumber == 0)
                return new CommandResult(EErrorIds.NoTenderTip);

            // NoPrinter is not among the accepted statuses, so a voucher recorded as NoPrinter is
            // also refused here once the workstation has a voucher printer and the tender requires
            // vouchers.
            if (payVoucher.VoucherPrintStatus != VoucherStatus.Printed
                && payVoucher.VoucherPrintStatus != VoucherStatus.ReceiptPrinted
                && payVoucher.VoucherPrintStatus != VoucherStatus.NotPrinted
                && OP.UwsDef.Printers.VoucherPrinterId() != RevenueCenterPrinterId.NoPrinter
                && tenderMedia != null && tenderMedia.NoCaVoucher == false)
            {
                // if the voucher failed to print
                // and there is a voucher printer
                // and the tender media requires voucher printing,
                // then we cannot finalize the tranaction
                return new CommandResult(EErrorIds.VoucherNotReprinted);
            }

            // Together with the check above, a voucher recorded with any printer status, even
            // Printed, can be finalized only on a workstation that has a voucher printer
            // configured.
            if (payVoucher.VoucherPrintStatus != VoucherStatus.NoPrinter &&
                OP.UwsDef.Printers.VoucherPrinterId() == RevenueCenterPrinterId.NoPrinter)
            {
                // The workstation no longer has a voucher printer
                return new CommandResult(EErrorIds.VoucherNotReprinted);
            }

            // The Payment operation starts from this handler's state and keyboard data, so it
            // works on the same check context.
            Payment pp = new Payment();
            this.CopyInitialStateTo(pp);
            pp.SetMyKeyboard(this.KeyboardData);
            // Resetting the three state fields to 0 makes the reused payable run from its first
            // state instead of resuming from the states it held.
            pb.NextState = pb.PriorState = pb.State = 0;

            // Extra dispatch names are passed to the router only on the loadable path; otherwise
            // null is passed.
            string[] additionalDispatches = null;
            if (pb is PayableCCDebit)
            {
                if (this.SupportsLoadableCreditFinal(voucherDetail))
                {
                    // For non-integrated loadable credit card transactions program must permit Credit Card Finalize if
                    // "Do Not Print CA Card Receipt" is disabled (receipt has printed successfully) or
                    // "Voucher status" field = Printed (receipt printed and signed)
                    // "Voucher status" field = Receipt Printed (receipt printed but unsigned)
                    if (tenderMedia != null && tenderMedia.NoCaVoucher == false)
                    {
                        if ((payVoucher.VoucherPrintStatus != VoucherStatus.Printed) &&
                        (payVoucher.VoucherPrintStatus != VoucherStatus.ReceiptPrinted))
                        {
                            return new CommandResult(EErrorIds.VoucherNotReprinted);
                        }
                    }
                    // These names are handed to BeginPayment as additional dispatches.
                    additionalDispatches = new string[] { "CreditDebit:Loadable", "CreditCardFinalize" };
                }

                PayableCCDebit pt = pb as PayableCCDebit;

                // The same payable is turned into a finalize request that carries the masked card
                // number from the voucher.
                pt.PayCommand = PayableCCDebit.ECommand.Finalize;
                pt.PaymentAction = PaymentActionType.CreditFinalization;
                pt.AccountNumber = new SafeByteArray(payVoucher.MaskedCardNumber);

                // The tendered amount is saved on the processor before the four amount fields are
                // zeroed; reading it after the next line would store 0.
                OP.initialAuthAmount = pt.TenderedAmount;                
                pt.TenderedAmount = pt.BaseAmount = pt.TipAmount = pt.PaymentAmount = 0;
                if (payVoucher != null)
                {
                    // Single-character expiration values are skipped. Longer ones are left-padded
                    // with zeros to four digits and parsed as a two-digit month followed by a
                    // two-digit year, so 912 becomes "0912", month 09 and year 12.
                    if (payVoucher.ExpDate.ToString().Length > 1)
                    {
                        
                        string expFormat = "MMyy";
                        string strToParse = payVoucher.ExpDate.ToString().PadLeft(expFormat.Length, '0');
                        pt.ExpirationDate = DateTime.ParseExact(strToParse, expFormat, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
                
            }

            // The router's default language is set to the operator's current language before the
            // payment is opened.
            OP.PaymentRouter.DefaultLangId = OP.CurrentLangId;
            Guid paymentID;
            ModuleStateList moduleSet;
            // The payable returned by BeginPayment is used only to copy its CurrentFunction onto
            // the real payable; the payment ID the router assigns goes onto that payable as well.
            PayableBase ignoreThis = OP.PaymentRouter.BeginPayment(pp, additionalDispatches, out paymentID, out moduleSet);
            if ((null != ignoreThis) && (null != ignoreThis.CurrentFunction))
                pb.CurrentFunction = ignoreThis.CurrentFunction;
            pb.PaymentID = paymentID;

            // The detail is marked as used before DoPayment and cleared again on failure, so it
            // stays set only after a successful finalize.
            voucherDetail.VoucherUsedForPayment = true;

            result = pp.DoPayment(pb);
            if (result.IsFailed)
            {
                voucherDetail.VoucherUsedForPayment = false;
            }

            // State is copied back from the Payment whether or not it succeeded.
            CopyFinalStateFrom(pp);

            return result;
        }

        /// <summary>
        /// Checks if the payment object supports the loadable generic framework.
        /// </summary>
        private bool SupportsLoadableCreditFinal(DbExtensibilityDataDetail voucherDetail)
        {
            return CreditAuthorizationUtilities.IsOpiPaymentObject(voucherDetail);
        }

    }
}
