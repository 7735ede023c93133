/*
 * Finds, prints and updates credit card authorization vouchers that are stored as serialized XML
 * in extensibility detail items on a guest check. Each voucher is read by deserializing an item's
 * StringData, and its payable is held as a child item of that detail. The search methods gather
 * qualifying vouchers from the check and, when several qualify, ask the operator to pick one
 * through a selection request. Printing first offers the voucher to an event handler for custom
 * print data, falls back to the standard voucher layout, and then advances the voucher's print
 * status. Reversal helpers flag or remove vouchers whose ProviderToken matches a given card debit,
 * and a small options class carries inputs and the selected results for the token-based lookup.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Payment;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.Ops.State;

namespace Elmetor.Ops
{
    /// <summary>
    /// Static helpers with no fields of their own; any state they change lives on the check,
    /// session, processor or payment objects passed in.
    /// </summary>
    internal static class CreditAuthorizationUtilities
    {
        /// <summary>
        /// Acts only when the voucher has not been printed yet or is waiting for a signature; any
        /// other status makes the call do nothing. Every path through the body moves the status out
        /// of those two values, so calling again for the same voucher does not print it twice.
        /// </summary>
        public static void PrintVoucher(CommandHandlerBase handler, PaymentVoucherData pvd, PayableBase pb)
        {
            if (pvd.VoucherPrintStatus == VoucherStatus.VoucherNotYetPrinted ||
                pvd.VoucherPrintStatus == VoucherStatus.VoucherPrintPendingSignature)
            {
                var printerId = handler.CS.UwsDef.Printers.VoucherPrinterId();
                // A voucher printer id of zero means none is configured, so the voucher is marked
                // as not requested and nothing is printed; later calls then skip it too.
                if (printerId.Value == 0)
                {
                    pvd.VoucherPrintStatus = VoucherStatus.VoucherPrintNotRequested;
                    return;
                }


                bool printSuccess = false;

                // Event handlers get the first chance to supply custom print data, and the custom
                // path is tried only when RaiseEvent returns true and PrintData is not null.
                OpsVoucherEventArgs evtArgs = new OpsVoucherEventArgs(pb, pvd);
                if (handler.OP.RaiseEvent(evtArgs) && evtArgs.PrintData != null)
                {
                    PrinterStatus ps = PrinterStatus.InvalidPrinter;
                    // The custom data goes to the eftiPOSPrinter entry that Find returns, looked
                    // up by its PrinterID. The job is submitted with that printer's object number
                    // and the backup printer id, which replaces the voucher printer id read
                    // earlier in the same variable.
                    DbWorkstationPrinter x = handler.OP.UwsDef.Printers.Find(
                        delegate (DbWorkstationPrinter pe) { return pe.PrinterType == PrinterType.eftiPOSPrinter; });
                    if (x != null)
                    {
                        PRINTER p = handler.OP.DataStore.Find_PRINTER_By_PrinterID(x.PrinterID.Value);
                        if (p != null)
                        {
                            printerId = handler.OP.UwsDef.Printers.BackupPrinterId();
                            ps = handler.OP.OpsContext.SubmitPrintJob(p.ObjectNumber, printerId.Value, @"Custom Voucher",
                                evtArgs.PrintData);
                        }
                    }
                    // Anything other than Success counts as failure, including the case where no
                    // matching printer was found and ps kept InvalidPrinter.
                    printSuccess = (ps == PrinterStatus.Success);
                }
                // The standard layout is printed whenever the custom path was skipped or failed.
                // The last argument tells it whether the voucher is awaiting a signature.
                if (!printSuccess)
                {
                    VoucherPrinting.Print(handler.CS, pvd, pvd.AuthNPay,
                        pvd.VoucherPrintStatus == VoucherStatus.VoucherPrintPendingSignature);
                }

                // The status advances whatever the fallback print did, since its outcome is not
                // examined. PendingSignature becomes PendingSignatureHasPrinted, and NotYetPrinted
                // becomes Printed.
                if (pvd.VoucherPrintStatus == VoucherStatus.VoucherPrintPendingSignature)
                {
                    pvd.VoucherPrintStatus = VoucherStatus.VoucherPrintPendingSignatureHasPrinted;
                }
                else
                {
                    pvd.VoucherPrintStatus = VoucherStatus.VoucherPrinted;
                }

                // Electronic card payables keep their own copy of the print status, so it is
                // copied across to keep both in step.
                if (pb is ElectronicCardPaymentBase)
                {
                    (pb as ElectronicCardPaymentBase).VoucherPrintStatus = pvd.VoucherPrintStatus;
                }
            }
        }

        /// <summary>
        /// Returns the voucher as text lines instead of printing it. Custom lines from an event
        /// handler win only if PrintData is a List&lt;string&gt; with at least one entry; an empty
        /// list falls through to the built-in layout.
        /// </summary>
        internal static List<string> PrintVoucherToStrings(CommandHandlerBase handler, PaymentVoucherData pvd,
            PayableBase pb)
        {
            OpsVoucherEventArgs evtArgs = new OpsVoucherEventArgs(pb, pvd);
            List<string> stringsList = new List<string>();
            if (handler.OP.RaiseEvent(evtArgs) && evtArgs.PrintData != null && evtArgs.PrintData is List<string>)
            {
                stringsList = evtArgs.PrintData as List<string>;
            }

            if (!stringsList.Any())
            {
                // Language id for the built-in text, read from the Payment handler's command data
                // under the key PaTTLangID. A null or non-int value makes the cast throw, and that
                // or any other failure of the lookup leaves it at 0.
                int PaTTLangID = 0;
                if (handler is Elmetor.Ops.CommandHandlers.Payment)
                {
                    var tenderCommandHandler = handler as Elmetor.Ops.CommandHandlers.Payment;
                    if (tenderCommandHandler != null && tenderCommandHandler.PaymentCommandData != null)
                    {
                        try
                        {
                            PaTTLangID = (int) tenderCommandHandler.PaymentCommandData["PaTTLangID"];
                        }
                        catch
                        {
                            PaTTLangID = 0;
                        }
                    }
                }

                // Only the retainer copy is rendered here, in the language chosen above.
                var voucherLines = VoucherPrinting.PrintToStrings(handler.CS, VoucherType.RetainerCopy, pvd,
                    pvd.AuthNPay, PaTTLangID);
                stringsList = voucherLines;
            }

            return stringsList;
        }

        /// <summary>
        /// Maps each extensibility item whose StringData deserializes to a PaymentVoucherData onto
        /// that voucher. Unlike DeSerializePaymentVoucher, it tries every item without the
        /// type-name precheck and drops any item that throws without logging it.
        /// </summary>
        public static Dictionary<DbExtensibilityDataDetail,PaymentVoucherData> GetVouchersFromDetail(GuestCheck check)
        {
            Dictionary<DbExtensibilityDataDetail, PaymentVoucherData> vouchers = new Dictionary<DbExtensibilityDataDetail, PaymentVoucherData>();
            foreach (DbExtensibilityDataDetail detailItem in check.Detail.GetExtensibilityList())
            {
                PaymentVoucherData pVoucherData = null;
                try
                {
                    if ((pVoucherData = Serializer.XmlToObject(detailItem.StringData, typeof (PaymentVoucherData)) as PaymentVoucherData) !=
                        null)
                    {
                        vouchers.Add(detailItem, pVoucherData);
                    }
                }
                catch
                {
                }
            }
            return vouchers;
        }

        /// <summary>
        /// Builds a Voucher for each extensibility item holding a voucher, pairing it with its
        /// detail item and copying the children whose Encrypt flag is false into
        /// PaymentVoucherChildren. It walks GetExtensibilityList rather than GetActiveParentList
        /// and ignores VoucherUsedForPayment.
        /// </summary>
        public static List<Voucher> GetAllVouchers(GuestCheck check)
        {
            List<Voucher> vouchers = new List<Voucher>();
            foreach (var parentObj in check.Detail.GetExtensibilityList())
            {
                DbExtensibilityDataDetail detailItem;
                // The as-cast skips any entry that is not a DbExtensibilityDataDetail.
                if ((detailItem = parentObj as DbExtensibilityDataDetail) != null)
                {
                    PaymentVoucherData pVoucherData = DeSerializePaymentVoucher(detailItem);
                    if (pVoucherData != null)
                    {
                        Voucher v = new Voucher {PaymentVoucher = pVoucherData, PaymentVoucherDetail = detailItem};
                        v.PaymentVoucherChildren = new DbExtensibilityDataDetailList();
                        // Encrypted children are left out of the copy, so PaymentVoucherChildren
                        // can hold fewer items than ExtensibilityData.
                        foreach (DbExtensibilityDataDetail childItem in detailItem.ExtensibilityData.Where(item => item.Encrypt==false))
                        {
                            v.PaymentVoucherChildren.Add(childItem);
                        }
                        vouchers.Add(v);
                    }
                }
            }
            return vouchers;
        }

        /// <summary>
        /// Picks one authorization voucher from the check and returns it with its payable and
        /// detail item through the out parameters, which stay null unless a voucher is chosen.
        /// Success is also returned when nothing qualifies, so callers must test payVoucher for
        /// null.
        /// </summary>
        public static CommandResult GetCreditAuthorizationOnCheck(OpsProcessor OP, CheckSession CS,
            bool searchForPaidVouchersToo, out PaymentVoucherData payVoucher, out PayableBase paymentObject, out DbExtensibilityDataDetail voucherDetail, bool getOnlyInitAuths, bool getAuthsForReversal)
        {
            payVoucher = null;
            paymentObject = null;
            voucherDetail = null;
            // Three parallel lists in which one index means one voucher, its payable and its
            // detail item; this is what lets a selection number map back into pvPayables and
            // pvDetails.
            List<PaymentVoucherData> payVouchersRead = new List<PaymentVoucherData>();
            List<PayableBase> pvPayables = new List<PayableBase>();
            List<DbExtensibilityDataDetail> pvDetails = new List<DbExtensibilityDataDetail>();
            foreach (CheckDetailItem checkDetailItem in CS.GuestCheck.Detail.GetActiveParentList())
            {
                DbExtensibilityDataDetail detailItem;
                // Vouchers already used for payment are skipped unless searchForPaidVouchersToo is
                // set.
                if ((detailItem = checkDetailItem as DbExtensibilityDataDetail) != null &&
                    (!detailItem.VoucherUsedForPayment || searchForPaidVouchersToo))
                {
                    var tempPV = DeSerializePaymentVoucher(detailItem);
                    bool getWhere = tempPV != null;
                    // With getOnlyInitAuths only vouchers still in VoucherPrintPending qualify;
                    // getAuthsForReversal in the next condition overrides this filter.
                    if (getOnlyInitAuths)
                    {
                        getWhere = (tempPV != null && tempPV.VoucherPrintStatus == VoucherStatus.VoucherPrintPending);
                    }
                    // A card alias is taken only once, so a second voucher for the same card is
                    // skipped. Detail items that do not hold a voucher are never listed.
                    if (tempPV != null && (getWhere || getAuthsForReversal) && payVouchersRead.Find(pv => pv.CardAlias == tempPV.CardAlias) == null)
                    {
                        // The payable comes from the voucher's child items. If it cannot be read,
                        // the whole search ends with SecureDataFormatException and the out
                        // parameters stay null.
                        PayableBase tempPayable = GetPayableObjectFromVoucher(detailItem);
                        payVouchersRead.Add(tempPV);
                        pvDetails.Add(detailItem);
                        if (tempPayable != null)
                        {
                            pvPayables.Add(tempPayable);
                        }
                        else
                        {// This is bad - the voucher was probably encrypted.
                            return new CommandResult(OpsText.EErrorIds.SecureDataFormatException);
                        }
                    }
                }
            }
            // A single match is returned without a prompt, in reversal mode too, except in
            // init-only mode, where the operator still confirms it from the Approve Voucher Only
            // list. The counts of the two lists always agree here, because an unreadable payable
            // has already returned early.
            if (payVouchersRead.Count == 1 && payVouchersRead.Count == pvPayables.Count &&
                !getOnlyInitAuths)
            {
                // There is only one voucher available.
                payVoucher = payVouchersRead[0];
                paymentObject = pvPayables[0];
                voucherDetail = pvDetails[0];

                return CommandResult.Success;
            }
            if (payVouchersRead.Count > 0 && payVouchersRead.Count == pvPayables.Count)
            {
                Input.SelectionRequest vSelectionRequest = new Input.SelectionRequest();
                if (!getAuthsForReversal)
                {
                    if (getOnlyInitAuths)
                    {
                        vSelectionRequest.Init(OP.Text, OpsText.ETitlesIds.ApproveVoucherOnly,
                            OpsText.EPromptsIds.ApproveVoucherOnlyPrompt);
                    }
                    else
                    {
                        vSelectionRequest.Init(OP.Text, OpsText.ETitlesIds.VoidCreditAuthorization,
                            OpsText.EPromptsIds.WhichAuthToVoid);
                    }
                    // There are more than one voucher available.
                    for (int vIndex = 0; vIndex < payVouchersRead.Count; vIndex++)
                    {
                        PaymentVoucherData payVouch = payVouchersRead[vIndex];
                        // Entries are numbered from 1 in list order and carry their voucher as
                        // data. For example, picking the second card gives Number 2, which is
                        // index 1 in the parallel lists.
                        vSelectionRequest.Add(vIndex + 1, new FixedString(payVouch.CardName + " " + payVouch.MaskedCardNumber), 0L, payVouch);
                    }
                    OP.RunRequest(vSelectionRequest);
                    
                    // A null selection means the operator backed out, so the out parameters stay
                    // null and Cancelled is returned.
                    if (vSelectionRequest.SelectedEntry == null)
                    {
                        return CommandResult.Cancelled;
                    }


                    payVoucher = vSelectionRequest.SelectedEntry.Data as PaymentVoucherData;
                    paymentObject = pvPayables[(int)vSelectionRequest.SelectedEntry.Number - 1];
                    voucherDetail = pvDetails[(int)vSelectionRequest.SelectedEntry.Number - 1];
                }
                else
                {// select authorization for reversal
                    vSelectionRequest.Init(OP.Text, OpsText.ETitlesIds.VoidCreditAuthorization,
                                OpsText.EPromptsIds.WhichAuthReversal);
                    // There are multiple vouchers available.
                    for (int vIndex = 0; vIndex < payVouchersRead.Count; vIndex++)
                    {
                        PaymentVoucherData payVouch = payVouchersRead[vIndex];
                        // Every listed voucher must have a ProviderToken; a single blank token
                        // fails the whole reversal search before any prompt is shown.
                        if (!string.IsNullOrEmpty(payVouch.ProviderToken))
                        {
                            vSelectionRequest.Add(vIndex + 1, new FixedString(payVouch.CardName + " " + payVouch.MaskedCardNumber), 0L, payVouch);
                        }
                        else
                        {//Devices that do not support incremental authorizations will have a blank ProviderToken.
                            //9.6 release does not support authorization reversals, improper authorizations, for devices that do not support incremental authorization.
                            return CommandResult.Failure;
                        }
                        
                    }
          
                    // A final No Authorization entry is numbered one past the voucher entries, so
                    // three vouchers give it number 4. It carries null data so that it can be told
                    // apart from a card.
                    long tenderResultNumber = vSelectionRequest.Entries.Count;
                    string noAuthorizationString = PosCoreTransText.Text.GetString(OpsText.EActionIds.NoAuthorization, OP.CurrentLangId);
                    vSelectionRequest.Add(tenderResultNumber + 1, new FixedString(noAuthorizationString), 0L, null);
                    // pvPayables cannot be empty in this branch, because reaching it needs at
                    // least one voucher with a payable. The value RunRequest returns is stored in
                    // OP.AuthReversalEnabled.
                    if (pvPayables.Count > 0)
                    {
                        //Allowing the user to select No Authorization for Reversal to complete.
                        OP.AuthReversalEnabled = OP.RunRequest(vSelectionRequest);
                    }

                    // When nothing was selected, the method falls through to Success with null
                    // outputs.
                    if ((vSelectionRequest.SelectedEntry != null) && (pvPayables.Count > 0))
                    {
                        PaymentVoucherData payVoucherData = vSelectionRequest.SelectedEntry.Data as PaymentVoucherData;

                        // if the selection is null, then the user has chosen the option of No Authorization Reversal.
                        if ((payVoucherData != null) && ( !string.IsNullOrEmpty(payVoucherData.ProviderToken)))
                        {
                            int pIndex = (int)vSelectionRequest.SelectedEntry.Number - 1;

                            payVoucher = vSelectionRequest.SelectedEntry.Data as PaymentVoucherData;
                            paymentObject = pvPayables[pIndex];
                            voucherDetail = pvDetails[pIndex];
                            // The payable's ConfigurationName is overwritten with the voucher's
                            // card name before it is returned.
                            paymentObject.ConfigurationName = payVoucher.CardName;
                        }
                        else
                        {
                            return CommandResult.Failure;
                        }
                    }
                }
            }
            return CommandResult.Success;
                
        }

        public static CommandResult GetCreditAuthorizationOnCheck(OpsProcessor OP, CheckSession CS,
            out PaymentVoucherData payVoucher, out PayableBase paymentObject, out DbExtensibilityDataDetail voucherDetail)
        {
            // Default overload: unused vouchers only, with no init-only filter and no reversal
            // mode. A single voucher is returned directly, and several bring up the Void Credit
            // Authorization list.
            return GetCreditAuthorizationOnCheck(OP, CS, false,
                out payVoucher, out paymentObject, out voucherDetail, false, false);
        }

        public static PayableBase DeserializePayableBase(string xmlData)
        {
            // Returns null instead of throwing when xmlData cannot be deserialized or is not a
            // PayableBase. A failure is logged with the exception and the data length, not the
            // data itself.
            PayableBase pb = null;
            try
            {
                pb = Serializer.XmlToObject(xmlData, typeof(PayableBase)) as PayableBase;
            }
            catch(Exception ex) 
            { 
                OpsLogger.LogAlways("Payment de-serialization exception: " + ex.ToString());
                OpsLogger.LogAlways("Payable data length: " + (xmlData == null ? 0 : xmlData.Length));
            }
            return pb;
        }

        public static PaymentVoucherData DeSerializePaymentVoucher(DbExtensibilityDataDetail extDtl)
        {
            // Deserialization is attempted only when StringData contains the text
            // PaymentVoucherData, so ordinary extensibility items return null without raising an
            // exception. On a parse failure the exception and the full voucher XML are logged and
            // null is returned.
            PaymentVoucherData pvd = null;
            try
            {
                if (!string.IsNullOrEmpty(extDtl.StringData) && extDtl.StringData.Contains("PaymentVoucherData"))
                {
                    pvd = Serializer.XmlToObject(extDtl.StringData, typeof(PaymentVoucherData)) as PaymentVoucherData;
                }
            }
            catch (Exception ex)
            {
                if (extDtl.StringData.Contains("PaymentVoucherData"))
                {
                    OpsLogger.LogAlways("Payment voucher de-serialization : " + ex.ToString());
                    OpsLogger.LogAlways("Voucher data: " + extDtl.StringData);
                }
            }
            return pvd;
        }

        public static void DeleteMatchingReversal(OpsProcessor OP, PayableCCDebit pCcD)
        {
            // Only AUTH commands take effect: every voucher item already flagged AuthReversed
            // whose ProviderToken equals the debit's token is removed from the check. The matches
            // are first copied into a separate list, so removing items from Detail.Items does not
            // disturb the loop.
            if (pCcD.PayCommand == PayableCCDebit.ECommand.AUTH)
            {
                var voucherList = GetAllVouchers(OP.CheckSession.GuestCheck).Where(voucher => voucher.PaymentVoucher.ProviderToken == pCcD.ProviderToken).ToList();
                foreach (var currentVoucher in voucherList)
                {
                    if (currentVoucher.PaymentVoucherDetail.AuthReversed)
                    {
                        OP.CheckSession.GuestCheck.Detail.Items.Remove(currentVoucher.PaymentVoucherDetail);
                    }
                }
            }
        }

        /// <summary>
        /// Remove reversed auths.
        /// </summary>
        /// <param name="OP">OpsProcessor</param>
        /// <param name="pccd">Payable Credit Card Debit which has last 4 digits of card number and expiration date</param>
        /// <param name="force">force delete of voucher detail from items list for Mock payment.</param>
        /// <param name="wasOpiTransaction">Out parameter to check if device was exercised for Authorization Reversal</param>
        public static CommandResult RemoveReversedAuth(OpsProcessor OP, PayableCCDebit pccd, bool force, out bool wasOpiTransaction)
        {
            List<Voucher> allVouchers = GetAllVouchers(OP.CheckSession.GuestCheck);
            // wasOpiTransaction is true when any voucher on the check is stored as an OPI payment
            // object, not only a matching one. It switches every matching voucher to the
            // flag-and-keep path below.
            wasOpiTransaction = allVouchers.Any(item => IsOpiPaymentObject(item.PaymentVoucherDetail));
            List<Voucher> vouchersToBeProcessed = allVouchers.Where(voucher => voucher.PaymentVoucher.ProviderToken == pccd.ProviderToken).ToList<Voucher>();
            
            foreach (var currentVoucher in vouchersToBeProcessed)
            {
                // A matching voucher is processed when its AuthCode differs from the debit's, or
                // when force or wasOpiTransaction is set. Without OPI and without force, a voucher
                // with the same auth code is kept as is.
                if (currentVoucher.PaymentVoucher.AuthCode != pccd.AuthorizationCode || force || wasOpiTransaction)
                {
                    if (wasOpiTransaction)
                    {
                        // In the OPI path a voucher is marked reversed only once, and only when
                        // the debit carries no payment action and the voucher has not been used
                        // for payment. It stays on the check rather than being removed.
                        if (pccd.PaymentAction == PaymentActionType.ActionNone &&
                            !currentVoucher.PaymentVoucherDetail.AuthReversed &&
                            !currentVoucher.PaymentVoucherDetail.VoucherUsedForPayment)
                        {
                           currentVoucher.PaymentVoucherDetail.AuthReversed = true;

                            //Setting this voucher and its inner elements as reversed for devices
                            foreach (DbExtensibilityDataDetail child in currentVoucher.PaymentVoucherChildren)
                            {
                                // Each child that reads as a PayableCCDebit is flagged as reversed
                                // and written back as XML into StringData; otherwise the change
                                // would exist only on the deserialized copy.
                                PayableCCDebit currentPayable = DeserializePayableBase(child.StringData) as Payment.PayableCCDebit;
                                if (currentPayable != null)
                                {
                                    currentPayable.IsReversalSucessful = true;
                                    child.AuthReversed = true;
                                    child.StringData = Serializer.ObjectToXml(currentPayable);
                                }
                            }

                            //Utility function to move the voucher detail for authorization to this round.
                            OP.CheckSession.GuestCheck.Detail.MoveToCurrentRoundIfPreviousRoundItem(
                                currentVoucher.PaymentVoucherDetail, OP.CheckSession.GuestCheck);

                        }
                    }
                    else
                    {//old implementation
                        // Without OPI the voucher detail is removed from the check outright.
                        OP.CheckSession.GuestCheck.Detail.Items.Remove(currentVoucher.PaymentVoucherDetail);
                    }
                }
            }
            
            // Set from the check-wide OPI test, whether or not any voucher was changed.
            OP.CheckSession.NoCancelAfterTenderChange = wasOpiTransaction;          
            return CommandResult.Success;
        }

        /// <summary>
        /// Checks if the payment object is a OPI payment object.
        /// </summary>
        /// <param name="extDetail">DbExtensibilityDataDetail object</param>
        /// <returns>result of check</returns>
        public static bool IsOpiPaymentObject(DbExtensibilityDataDetail extDetail)
        {
            // Matches a substring of the item's ExtensibilityDataName against the OpiPaymentObject
            // enum name; a null item or an empty name gives false.
            if (extDetail != null && !string.IsNullOrEmpty(extDetail.ExtensibilityDataName))
            {
                return extDetail.ExtensibilityDataName.Contains(CreditDetailTypes.OpiPaymentObject.ToString());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks if the payment object is a OPI payment object.
        /// </summary>
        /// <param name="pCCd">PayableCCDebit object</param>
        /// <returns>result of check</returns>
        public static bool IsOpiPaymentObject(PayableCCDebit pCCd)
        {
            // Same test against the debit's DataLabels; a null debit or null DataLabels give
            // false.
            if (pCCd != null && pCCd.DataLabels != null)
            {
                return pCCd.DataLabels.Contains(CreditDetailTypes.OpiPaymentObject.ToString());
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the OPI payment objects stored under a voucher detail item.
        /// </summary>
        /// <param name="voucherDetail">voucher detail item in which the OPI payment objects need to be replaced</param>
        /// <param name="replacement">PayableCCDebit object containing the data</param>
        public static void ReplacePayableObjects(DbExtensibilityDataDetail voucherDetail, PayableCCDebit replacement)
        {
            // Runs only when the item itself holds a voucher. Every child marked as an OPI payment
            // object gets the replacement's XML, so all of them end up identical, and non-OPI
            // children are left untouched.
            if (voucherDetail != null && DeSerializePaymentVoucher(voucherDetail) != null)
            {
                foreach (DbExtensibilityDataDetail dbDetail in voucherDetail.ExtensibilityData.Where(item => IsOpiPaymentObject(item)))
                {
                    dbDetail.StringData = Serializer.ObjectToXml(replacement);
                }
            }
        }

        /// <summary>
        /// Given a PaymentVoucher item on the check, this returns the matching IPayable object that's been stored as a child item.
        /// </summary>
        internal static PayableBase GetPayableObjectFromVoucher(DbExtensibilityDataDetail extDtl)
        {
            string payableData = string.Empty;
            // OPI vouchers keep their payable as the first child, and other vouchers keep it as
            // the second child, so index 1 is read for them. Null is returned when the chosen data
            // does not deserialize.
            if (IsOpiPaymentObject(extDtl) && extDtl.ExtensibilityData.Any())
            {
                payableData = extDtl.ExtensibilityData[0].StringData;
            }
            else
            {
                payableData = extDtl.ExtensibilityData[1].StringData;
            }
            return DeserializePayableBase(payableData);
        }

        public static CommandResult GetCreditAuthorizationOnCheck(CreditAuthorizationSearch helper)
        {
            // Token-based variant driven by a CreditAuthorizationSearch, which writes its results
            // to the helper's properties instead of out parameters. Vouchers are collected only
            // when UnusedAuthorizationsOnly is true; in any other setting no prompt is shown and
            // Success returns with the helper's results untouched.
            List<Voucher> allVouchers = GetAllVouchers(helper.OP.CheckSession.GuestCheck);
            List<Voucher> activeVouchers = new List<Voucher>();

            if (helper.UnusedAuthorizationsOnly)
            {
                // Only unused vouchers whose PayableObject is a PayableCCDebit are offered.
                foreach (Voucher v in allVouchers.Where(v => v.PaymentVoucherDetail.VoucherUsedForPayment == false))
                {
                    if (v.PayableObject is PayableCCDebit)
                    {
                        activeVouchers.Add(v);
                    }
                }
            }

            if (activeVouchers.Count > 0)
            {
                Input.SelectionRequest vSelectionRequest = new Input.SelectionRequest();
                // addCancelOption is always true here, so a No Authorization entry is always
                // appended after the card entries.
                bool addCancelOption = true;

                vSelectionRequest.Init(helper.OP.Text, OpsText.ETitlesIds.VoidCreditAuthorization, OpsText.EPromptsIds.WhichAuthToVoid);

                int index = 1;
                foreach (Voucher v in activeVouchers)
                {
                    PaymentVoucherData payVouch = v.PaymentVoucher;
                    // Entries are numbered from 1 through index++ and carry the whole Voucher as
                    // data.
                    vSelectionRequest.Add(index++, new FixedString(payVouch.CardName + " " + payVouch.MaskedCardNumber), 0L, v);
                }

                if (addCancelOption)
                {
                    string noAuthorizationString = PosCoreTransText.Text.GetString(OpsText.EActionIds.NoAuthorization, helper.OP.CurrentLangId);
                    vSelectionRequest.Add(index++, new FixedString(noAuthorizationString), 0L, null);
                }

                helper.OP.RunRequest(vSelectionRequest);

                //result includes cancel. Don't continue going through auth methods.
                if (vSelectionRequest.SelectedEntry == null)
                {
                    return CommandResult.Cancelled;
                }

                // Choosing No Authorization yields null data, so the helper's results keep their
                // previous values and Success is returned.
                Voucher selectedVoucher = vSelectionRequest.SelectedEntry.Data as Voucher;
                if (selectedVoucher != null)
                {
                    helper.PayVoucher = selectedVoucher.PaymentVoucher;
                    helper.PaymentObject = selectedVoucher.PayableObject;
                    helper.VoucherDetail = selectedVoucher.PaymentVoucherDetail;
                }
            }

            return CommandResult.Success;
        }
    }

    /// <summary>
    /// Holds the search options and the selected voucher, payable and detail item for the helper
    /// overload. The parameterless constructor leaves OP null and both flags false, so
    /// UnusedAuthorizationsOnly is false.
    /// </summary>
    internal class CreditAuthorizationSearch
    {
        internal CreditAuthorizationSearch()
        {
        }

        /// <summary>
        /// Starts with unused authorizations requested and paid vouchers excluded, so
        /// UnusedAuthorizationsOnly is true.
        /// </summary>
        internal CreditAuthorizationSearch(OpsProcessor OP)
        {
            this.OP = OP;
            this._getUnusedAuthorizations = true;
        }

        internal void InitializeForNoSupportOfIncrementalAuth()
        {
            // Clearing the unused flag makes UnusedAuthorizationsOnly false, so the search returns
            // without prompting.
            this._getUnusedAuthorizations = false;
            this._searchForPaidVouchers = false;
        }

        internal void InitializeForTokenAuthorization()
        {
            // Restores the constructor's flag values, for example after
            // InitializeForNoSupportOfIncrementalAuth.
            this._getUnusedAuthorizations = true;
            this._searchForPaidVouchers = false;
        }

        internal bool UnusedAuthorizationsOnly
        {
            // True only when unused authorizations are requested and paid vouchers are not. The
            // class's members never set _searchForPaidVouchers to true, so the first flag alone
            // decides it.
            get { return _getUnusedAuthorizations && !_searchForPaidVouchers; }
        }

        /// <summary>
        /// Set only by the constructor that takes OP; the setter is private.
        /// </summary>
        internal OpsProcessor OP { get; private set; }
        internal PaymentVoucherData PayVoucher { get; set; }
        internal DbExtensibilityDataDetail VoucherDetail { get; set; }
        internal PayableBase PaymentObject { get; set; }

        private bool _searchForPaidVouchers { get; set; }
        private bool _getUnusedAuthorizations { get; set; }
    }
}
