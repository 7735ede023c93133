using System;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Payment;

using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Operations;

using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Reprints the credit card voucher for an authorization on the current check, then rewrites
    /// the stored voucher data.
    /// </summary>
    internal class CreditVoucherReprint : CommandHandlerBase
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
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            return TestState(TestValidSalesLevel |
                             TestNotItemWeighed |
                             TestCashierActive);
        }

        protected override CommandResult RunCommand()
        {
            // A restricted-privilege authorization is required; refusing it cancels without an
            // error.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.RESTRICTED, OpsText.EAuthorizationIds.CREDITVOUCHERREPRINT))
            {
                return CommandResult.Cancelled;
            }

            PaymentVoucherData vData = null;
            PayableBase payData = null;
            DbExtensibilityDataDetail extDetail = null;
            CommandResult retResult = CreditAuthorizationUtilities.GetCreditAuthorizationOnCheck(OP, CS, true, out vData, out payData, out extDetail, false, false);
            if (retResult.IsFailed)
            {
                return retResult;
            }
            // All three outputs are needed below; any null is treated as a failed function even if
            // the lookup succeeded.
            if (vData == null || payData == null || extDetail == null)
            {
                return new CommandResult(OpsText.EErrorIds.FUNCTIONFAILED);
            }

            if (payData is PayableCCDebit)
            {
                var payments = CS.GuestCheck.Detail.GetActivePaymentList();

                foreach (CheckDetailItem detail in payments)
                {
                    //see if there are dentity ext data they can be retrieved on this check
                    foreach (var extdata in ((DbTenderMediaDetail)detail).ExtensibilityData)
                    {
                        PayableBase priorpayment = null;
                        Payment.GetPaymentFromExtDetail(extdata, out priorpayment);

                        if (priorpayment != null && priorpayment is PayableCCDebit)
                        {
                            // A prior payment with the same card alias supplies the voucher data;
                            // if several match, the last one found wins.
                            if (((PayableCCDebit)priorpayment).CardAlias == ((PayableCCDebit)payData).CardAlias)
                            {
                                //this check may have assembled the voucher in prior invocation
                                vData = new PaymentVoucherData((PayableCCDebit)priorpayment);
                            }

                        }
                    }
                }
            }

            // Make sure to re-assert the correct total amount to print the voucher
            if (vData.AuthAmount > CS.GuestCheck.TotalDue)
            {
                // The printed amount is capped at the current amount due, so an authorization
                // larger than the balance prints as the balance.
                vData.AuthAmount = CS.GuestCheck.TotalDue;
            }

            // Load attributes from the check suitable for inclusion on the voucher.
            vData.VoucherPrintStatus = VoucherStatus.ReprintedVoucher;

            // Re-load the tendermedia information for inclusion in the disclaimer
            OP.DataStore.ReadTenderMediaByID(new TendMedID(vData.TenderMediaId));
            // Names are kept because a new voucher object is built after printing and would
            // otherwise lose them.
            string firstName = vData.CustomerFirstName;
            string lastName = vData.CustomerLastName;
            // Print the credit voucher
            CreditAuthorizationUtilities.PrintVoucher(this, vData, payData);

            if (payData is PayableCCDebit)
            {
                //clear out our temporary sensitive data entry
                PayableCCDebit data = payData as PayableCCDebit;

                //restore correct exp data
                if (vData.ExpDate.ToString().Length > 1)
                {
                    //put in a preceding 0 if the exp date is only 3 chars since I send it as an int
                    const string format = "MMyy";
                    // The expiry is stored as an int, so a leading zero is lost; padding to four
                    // digits restores it, e.g. 325 becomes "0325", March 2025.
                    data.ExpirationDate = DateTime.ParseExact(vData.ExpDate.ToString().PadLeft(format.Length, '0'), format, System.Globalization.CultureInfo.InvariantCulture);
                }

                //create a new voucher data
                PaymentVoucherData newVData = new PaymentVoucherData(data);

                // These card fields are emptied after the new voucher data is built and before it
                // is serialized back into the extensibility detail.
                data.CVVNumber = string.Empty;
                data.PinBlock = string.Empty;
                data.AddressVerification = string.Empty;
                newVData.CustomerFirstName = firstName;
                newVData.CustomerLastName = lastName;

                extDetail.StringData = Elmetor.PosCore.Common.Classes.Serializer.ObjectToXml(newVData);
            }

            return retResult;
        }


    }


}
