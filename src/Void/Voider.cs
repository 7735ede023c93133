/*
 * Voids or error-corrects guest check detail items and keeps the check, external systems and
 * extensibility subscribers in step. Each entry point works item by item through the same
 * sequence. DoPreVoid runs the external preview and the preview event, then the optional ISL
 * script call and CommitPaymentObject run, which posts to stored value, loyalty or payment. Next
 * come any OPI reversal and the detail change. VoidAll adds a void copy of the item, while
 * ErrorCorrectAll removes the item and adds to the error correct totals. The post event and a KDS
 * update follow. All methods share the CheckSession's guest check, the void context in Data and
 * the UpdateKds and FireVoidEvents switches. Previews must accept before anything external is
 * posted, and external posting must succeed before detail changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Payment;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Checks;
using Elmetor.Ops.Posting;

namespace Elmetor.Ops.Void
{
	/// <summary>
	/// This set of functions is used both for void processing in the operations tier as well as the 
	/// control panel to determine void status and processing results.
	/// </summary>
	internal class Voider {
        /// <summary>
        /// When true, successful voids and error corrects also call CS.KdsState.UpdateOnVoid for
        /// the item; VoidAll additionally skips that call when the check has DoNotPostTtl set.
        /// </summary>
        public bool UpdateKds = true;
        /// <summary>
        /// When false, DoPreVoid returns right after the external preview without raising the
        /// preview event, and PostEvent raises nothing, so extensibility subscribers see no void
        /// events at all.
        /// </summary>
        public bool FireVoidEvents = true;
        /// <summary>
        /// Void context shared by every call on this instance: the OpsVoidReason set by each
        /// constructor, plus the void reason and authorizing employee that are copied into void
        /// detail and event args.
        /// </summary>
        public VoidData Data = new VoidData();

        /// <summary>
        /// Set only by the handler constructor; the other two constructors leave it null, which
        /// PreviewExternally checks before its guest void test, while the stored value, loyalty and
        /// payment void calls receive it as it is.
        /// </summary>
        private CommandHandlerBase mHandler;
        private CheckSession CS;
        private OpsProcessor OP;
        private DataStoreClient DS;

        /// <summary>
        /// Takes session, processor and data store from an existing command handler and keeps the
        /// handler for the external void calls.
        /// </summary>
        public Voider(CommandHandlerBase handler, OpsVoidReason voidReason)
        {
            this.mHandler = handler;
            this.CS = handler.CS;
            this.OP = handler.OP;
            this.DS = handler.DS;
            this.Data.OpsVoidReason = voidReason;
        }

        /// <summary>
        /// Takes the session and data store from the processor; no command handler is kept.
        /// </summary>
        public Voider(OpsProcessor op, OpsVoidReason voidReason)
        {
            this.CS = op.CheckSession;
            this.OP = op;
            this.DS = op.DataStore;
            this.Data.OpsVoidReason = voidReason;
        }

        /// <summary>
        /// Uses the given session, processor and data store directly, again without a command
        /// handler.
        /// </summary>
        public Voider(CheckSession cs, OpsProcessor op, DataStoreClient ds, OpsVoidReason voidReason)
        {
            this.CS = cs;
            this.OP = op;
            this.DS = ds;
            this.Data.OpsVoidReason = voidReason;
        }

        /// <summary>
        /// Previews every item, children included, before voiding anything, so one externally
        /// rejected item stops the whole operation while the check is still unchanged.
        /// </summary>
        public CommandResult VoidAllItems()
        {
            
            foreach (CheckDetailItem item in this.CS.GuestCheck.Detail.GetFlattenedList())
            {
                CommandResult cr = PreviewExternally(item);
                if (!cr.IsSuccess)
                    return cr;
            }
            // Each voidable parent is inserted at the front, so voids run in reverse of
            // GetActiveParentList order; with parents A, B, C the order is C, B, A. The Contains
            // test skips an item already listed.
            List<CheckDetailItem> parents = new List<CheckDetailItem>(CS.GuestCheck.Detail.Count);
            foreach (CheckDetailItem item in this.CS.GuestCheck.Detail.GetActiveParentList())
            {
                if (item.TypeIsVoidable() && !parents.Contains(item))
                    parents.Insert(0, item);
            }
            // VoidAll(item) takes auto-void from TF_REOPENED_THIS_RND; the first failure returns
            // at once and leaves the voids already done in place.
            foreach (CheckDetailItem item in parents)
            {
                CommandResult cr = VoidAll(item);
                if (cr.IsFailed)
                    return cr;
                // After a change payment detail is voided, the check's ChangeDue is set to that
                // item's total.
                if (item.StatusExtraValue == checkDtlStatus.CHECK_DTL_STATUS_CHANGE
                    && item.DetailType == DtlType.PMED_DTL_TYPE)
                    this.CS.GuestCheck.ChangeDue = item.Total;
            }
            return CommandResult.Success;
        }

        public CommandResult VoidOrErrorCorrectAll(CheckDetailItem item)
        {
	        return VoidOrErrorCorrectAll(item, false);
        }
        /// <summary>
        /// Chooses between a void, which keeps the item and adds a void copy, and an error correct,
        /// which removes the item. Void is chosen when totals are posted and the item is from a
        /// previous round, is treated as one, the RVC option posts error corrects as voids, or the
        /// item was posted at the last suspend while follow-me or suspend/resume is enabled. With
        /// DoNotPostTtl set, error correct is always used.
        /// </summary>
        public CommandResult VoidOrErrorCorrectAll(CheckDetailItem item, bool doAutoVoid)
        {
	        // Can only become true when follow-me or suspend/resume is enabled; otherwise the
	        // last-suspend posting state is ignored.
	        bool	eclosed_since_last_suspend = false;
	        if (this.CS.GuestCheck.RvcParmDef.General.EnableFollowMe || this.CS.GuestCheck.RvcParmDef.General.EnableSuspendResume)
	        {
		        if (item.alreadyPostedLastSuspend)
			        eclosed_since_last_suspend = true;
	        }
	        bool post_ecrt_as_void;
	        if (!this.CS.GuestCheck.DoNotPostTtl)
	        {
		        post_ecrt_as_void = item.PrevRnd || this.CS.RvcParm.Confirm.PostErrCrtAsVoid
			        || item.TreatAsPreviousRound || eclosed_since_last_suspend;
	        }
	        else
		        post_ecrt_as_void = false;

	        // had some weird issue where DetailLink was different, so not sure which item to use
            if (this.CS.GuestCheck.Detail.GetItemFromDetailLink(item.DetailLink) != null)
                item = this.CS.GuestCheck.Detail.GetItemFromDetailLink(item.DetailLink);

            // Both branches run with previews on and pass doAutoVoid through to the payment
            // subsystem.
            CommandResult	cr = CommandResult.Success;
	        if (post_ecrt_as_void)
	        {
                cr = VoidAll(item, true, doAutoVoid);
	        }
	        else
	        {
                cr = ErrorCorrectAll(item, true, doAutoVoid);
	        }
	        return cr;
        }

        public CommandResult ErrorCorrectAll(CheckDetailItem item, bool doPreview)
        {
            return ErrorCorrectAll(item, doPreview, false);
        }

        /// <summary>
        /// Removes an item from detail instead of adding a void copy, after the previews accept and
        /// external posting succeeds, and counts its amount in the error correct totals. Types that
        /// are not voidable return Success with nothing done.
        /// </summary>
        public CommandResult ErrorCorrectAll(CheckDetailItem item, bool doPreview, bool doAutoVoid)
        {
            //TP #364980 - Do not allow Prorated Service Charges to be Error Corrected
            if (!item.TypeIsVoidable())
                return CommandResult.Success;
            // With seat filtering active, a service charge that allows proration is refused with
            // E_UNDO_PRORATE before any preview or external call.
            if (this.CS.GuestCheck.FilteringActive && item.IsSvc && ((DbServiceChargeDetail)item).AllowProrate)
                return new CommandResult(OpsText.EErrorIds.E_UNDO_PRORATE);

            EventMonitorArgs args;
            // Builds the event args and runs the external and event previews; args is null for
            // item types GetExtensibilityArgs does not handle, which later makes the post event a
            // no-op.
            CommandResult cr = DoPreVoid(item, out args, doPreview, "error correct all: ");
            if (cr.IsFailed)
                return cr;

            // The ISL script and the payment subsystem are reached only after the previews accept,
            // and detail is changed only after both succeed, so a cancel at any of these steps
            // leaves the check as it was.
            cr = OptionallySendTenderVoidToIslScript(item);
            if (cr.IsFailed)
                return cr;

            cr = CommitPaymentObject(item, doAutoVoid);
            if (cr.IsFailed)
                return cr;

            // An OPI payment object detail only has its authorization reversed and returns Success
            // here, skipping totals, detail removal, the post event and the KDS update.
            if (CreditAuthorizationUtilities.IsOpiPaymentObject(item as DbExtensibilityDataDetail))
            {
                ReverseOPIAuthorization(item as DbExtensibilityDataDetail);
                return CommandResult.Success;
            }
            // For a tender, an OPI authorization whose provider token matches this tender's
            // payment object is reversed as well.
            ReverseOpiAuthorizationAssociatedWithThisTenderMedia(item);

            AddToErrorCorrectTotals(item);

            // Counts are restored while the item is still in detail, before RemoveItem below.
            this.RestoreDtlData(item, item.SalesCount);

            // With seat filtering active, a discount stays in detail; only its allocations on the
            // memo checks are removed and the manual discounts recalculated.
            if (CS.GuestCheck.FilteringActive && item.IsDsc)
            {
                // remove the allocation from each memo check
                this.CS.GuestCheck.RemoveDiscountAllocationsForMemoChecks(item);
                this.CS.GuestCheck.RecalculateManualDiscountsForMemoCheck();
            }
            else
            {
                
                this.CS.GuestCheck.Detail.RemoveItem(item);
                // When filtering is active and no active parent remains on the item's seat, that
                // seat leaves the filter and an emptied filter is reset; otherwise manual service
                // charges are recomputed.
                if (CS.GuestCheck.FilteringActive && !CS.GuestCheck.Detail.GetActiveParentList().Any(p => p.Seat == item.Seat))
                {
                    CS.GuestCheck.RemoveSeatFromFilter(item.Seat);
                    if (CS.GuestCheck.Detail.SeatFilter.Count == 0)
                        CS.GuestCheck.ResetSeatFilter();
                }
                else
                {
                    this.CS.GuestCheck.UpdateManualServiceCharges();
                }
            }

            // Marks args as a void event and posts it; with null args nothing is raised.
            DoPostVoidForErrorCorrects(args, "error correct all complete");

            if (UpdateKds)
            {
                this.CS.KdsState.UpdateOnVoid(item);
            }

            return CommandResult.Success;

        }

        /// <summary>
        /// Previews always run; auto-void follows whether the check was reopened this round.
        /// </summary>
        public CommandResult VoidAll(CheckDetailItem item)
        {
            bool autoVoid = CS.GuestCheck.TF_REOPENED_THIS_RND;
            return VoidAll(item, true, autoVoid);
        }

        /// <summary>
        /// Reverses an OPI authorization at most once: a null detail, one already marked
        /// AuthReversed, or a payment object that is not a PayableCCDebit leaves everything
        /// unchanged. The action is set to OPI_REVERSAL before RemoveReversedAuth uses the object,
        /// and its out value is discarded.
        /// </summary>
        private void ReverseOPIAuthorization(DbExtensibilityDataDetail voucherDetail)
        {
            if (voucherDetail is not null && !voucherDetail.AuthReversed)
            {
                var payObj = CreditAuthorizationUtilities.GetPayableObjectFromVoucher(voucherDetail) as PayableCCDebit;
                if (payObj is not null)
                {
                    payObj.PaymentAction = Elmetor.Payment.PaymentActionType.OPI_REVERSAL;
                    CreditAuthorizationUtilities.RemoveReversedAuth(OP, payObj, false, out var _);
                }
            }
        }

        public CommandResult VoidAll(CheckDetailItem item, bool doPreview)
        {
	        return VoidAll(item, doPreview, false);
        }
        
        /// <summary>
        /// Keeps the item, flags it voided and adds a copy carrying the void data from Data, then
        /// posts the void event. The steps match ErrorCorrectAll up to the OPI check. From there it
        /// restores counts, adds the void detail, posts, updates KDS and cleans up the seat filter.
        /// </summary>
        public CommandResult VoidAll(CheckDetailItem item, bool doPreview, bool doAutoVoid)
        {
            if (!item.TypeIsVoidable())
                return CommandResult.Success;
            
            EventMonitorArgs args;
            CommandResult cr = DoPreVoid(item, out args, doPreview, "void all: ");
            if (cr.IsFailed)
                return cr;

            cr = OptionallySendTenderVoidToIslScript(item);
            if (cr.IsFailed)
                return cr;

            cr = CommitPaymentObject(item, doAutoVoid);
            if (cr.IsFailed)
                return cr;

            if (CreditAuthorizationUtilities.IsOpiPaymentObject(item as DbExtensibilityDataDetail))
            {
                ReverseOPIAuthorization(item as DbExtensibilityDataDetail);
                return CommandResult.Success;
            }
            ReverseOpiAuthorizationAssociatedWithThisTenderMedia(item);

            this.RestoreDtlData(item, item.SalesCount);

            // Passing true sets the void links on the item and its children before the copy is
            // added.
            var newItem = CreateAndAddVoidedDetail(item, true);

            // The post runs against the new void detail, so extensibility data returned by the
            // event is attached to the copy and not the original.
            DoPostVoidForVoids(newItem, args, "voiding complete");

            // Unlike ErrorCorrectAll, the KDS is not updated when the check does not post totals.
            if (UpdateKds && !this.CS.GuestCheck.DoNotPostTtl)
            {
                this.CS.KdsState.UpdateOnVoid(item);
            }

            // Same seat filter cleanup as in ErrorCorrectAll, but without the manual service
            // charge update.
            if (CS.GuestCheck.FilteringActive && !CS.GuestCheck.Detail.GetActiveParentList().Any(p => p.Seat == item.Seat))
            {
                CS.GuestCheck.RemoveSeatFromFilter(item.Seat);
                if (CS.GuestCheck.Detail.SeatFilter.Count == 0)
                    CS.GuestCheck.ResetSeatFilter();
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Takes the tender's first extensibility entry that is an OPI payment object and
        /// deserializes it. It then looks for a voucher on the check with the same provider token
        /// and reverses that voucher's detail. Non-tenders, tenders without such an entry and
        /// tokens with no matching voucher do nothing.
        /// </summary>
        private void ReverseOpiAuthorizationAssociatedWithThisTenderMedia(CheckDetailItem item)
        {   
            if (item is DbTenderMediaDetail)
            {
                var opiPaymentObjDetail = (item as DbTenderMediaDetail).ExtensibilityData.FirstOrDefault(ext => CreditAuthorizationUtilities.IsOpiPaymentObject(ext));
                if (opiPaymentObjDetail is not null)
                {
                    var foundTmedPaymentObject = CreditAuthorizationUtilities.DeserializePayableBase(opiPaymentObjDetail.StringData) as PayableCCDebit;
                    var opiPaymentDetailToVoucher = CreditAuthorizationUtilities.GetVouchersFromDetail(this.CS.GuestCheck);
                    var reversalItem = opiPaymentDetailToVoucher.Values.FirstOrDefault(voucher => voucher.ProviderToken == foundTmedPaymentObject.ProviderToken);
                    if (reversalItem is not null)
                    {
                        // The voucher map is keyed by detail, so the key whose value is the
                        // matched voucher is the detail handed to the reversal.
                        var voucherDetail = opiPaymentDetailToVoucher.FirstOrDefault(x => x.Value == reversalItem).Key;
                        ReverseOPIAuthorization(voucherDetail);  
                    }
                }
            }
        }

        /// <summary>
        /// Only non-change tenders with a nonzero interface index and CallIsl set go to the script;
        /// the SIM event is raised with Void set. A declined event returns Cancelled, which stops
        /// the callers before payment posting; every other item returns Success.
        /// </summary>
        private CommandResult OptionallySendTenderVoidToIslScript(CheckDetailItem item)
        {
            var tenderItem = item as DbTenderMediaDetail;
            if (tenderItem is not null && tenderItem.InterfaceIndex != 0 && tenderItem.CallIsl && !tenderItem.IsChange())
            {
                var args = TenderMediaBase.GetTmedEventArgs(new TenderInfo(tenderItem, DS) { VoidDetailLink = item.DetailLink }, item as DbTenderMediaDetail, this.CS, this.OP.ExtensibilityDataStore, this.CS.GuestCheck);
                args.Void = true;
                // Each entry that yields PMS totals sets args.PmsTotals to a new object with those
                // totals subtracted for the void; when several entries yield totals, the last one
                // is what is sent.
                foreach (var ext in tenderItem.ExtensibilityData)
                {
                    var pmsTotals = PmsTotals.FromExtensibility(ext);
                    if (pmsTotals is not null)
                    {
                        args.PmsTotals = new PmsTotals();
                        args.PmsTotals.SubtractForVoid(pmsTotals);
                    }
                }
                if (OP.RaiseSimEvent(args))
                {
                    // Records that a PMS charge was posted, but only while a check is open.
                    if (CS.GuestCheck != null)
					CS.GuestCheck.TF_PMS_CHG_POSTED = true;
                }
                else
                {
                    return CommandResult.Cancelled;
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Builds the args first, so the out parameter is assigned even when a preview rejects.
        /// Then it runs the external preview, and it runs the preview event only when
        /// FireVoidEvents and doPreview are both true. Only the preview event's Cancelled is logged
        /// here.
        /// </summary>
        public CommandResult DoPreVoid(CheckDetailItem item, out EventMonitorArgs args, bool doPreview, string operation)
        {
	        OpsLogger.LogDetailFlow(() => { return "Void: " + operation + item.Name.GetText(this.OP.CurrentLangId); } );

            args = GetExtensibilityArgs(item, this.Data.OpsVoidReason);

	        CommandResult	cr = PreviewExternally(item);
	        if (!cr.IsSuccess)
		        return cr;

            if (!FireVoidEvents)
                return CommandResult.Success;

	        // For undo, only preview event
	        cr = CommandResult.Success;
	        if (doPreview)
	        {
		        cr = PreviewEvent(args);
		        if (cr.IsFailed)
		        {
			        OpsLogger.LogAlways("Void: Rejected by PreviewEvent: " + operation + item.Name.GetText(this.OP.CurrentLangId));
			        return cr;
		        }
	        }
	        return CommandResult.Success;
        }

        /// <summary>
        /// Same as the two-argument form with auto-void off.
        /// </summary>
        public CommandResult CommitPaymentObject(CheckDetailItem item)
        {
	        return CommitPaymentObject(item, false);
        }

        /// <summary>
        /// This function handles the calls to external components to void an item
        /// and will update detail, either KDS or various storbed value device.
        /// In addition will notify the External components.
        /// </summary>
        /// <param name="item"></param>
        public CommandResult CommitPaymentObject(CheckDetailItem item, bool doAutoVoid)
        {
            // A failure is logged here and returned unchanged for the caller to stop on.
            CommandResult cr = PostExternally(item, doAutoVoid);
            if (cr.IsFailed)
                OpsLogger.LogAlways("Void: Rejected externally:  " + item.Name.GetText(this.OP.CurrentLangId));
            return cr;
        }
        

        /// <summary>
        /// Null args, from an unhandled item type, skip both the event and the log.
        /// </summary>
        public void DoPostVoidForErrorCorrects(EventMonitorArgs args, string operation)
        {
	        if (args != null)
	        {
		        args.SetVoidEvent();

		        PostEvent(args);

                OpsLogger.LogDetailFlow(() => { return "Void: " + operation; });
	        }
        }

        /// <summary>
        /// Extensibility data on the void copy is updated around the post event; change items never
        /// raise the post event because they do not appear on checks.
        /// </summary>
        public void DoPostVoidForVoids(CheckDetailItem newItem, EventMonitorArgs args, string operation)
        {
	        if (args!=null)
	        {
                DeleteReplaceOrAddExtensibility(newItem, args);

                if (!newItem.IsChange()) // changes don't appear on checks
		        {
			        args.SetVoidEvent();

			        PostEvent(args);
		        }

		        DeleteReplaceOrAddExtensibility(newItem, args);

                OpsLogger.LogDetailFlow(() => { return "Void: " + operation; }); ;
	        }
        }

        /// <summary>
        /// When the args ask for deletion, the item's extensibility data is cleared first. Next, a
        /// detail is built from the args' return context and added, after clearing existing data
        /// when ReplaceExtensibility is set. If no detail is built, only the delete step applies.
        /// </summary>
        private void DeleteReplaceOrAddExtensibility(CheckDetailItem item, EventMonitorArgs args)
        {
	        // delete extensibility detail if indicated
	        if (args.DeleteExtensibility() && item.ExtensibilityData != null)
	        {
		        item.ExtensibilityData.Clear();
	        }

	        // A null result means there is nothing to attach, and the item's list is left as the
	        // delete step left it.
	        DbExtensibilityDataDetail extDtl = CS.CreateExtensibilityDataDetail(args.ReturnContext, OP);
	        if (extDtl != null)
	        {
		        if (item.ExtensibilityData == null)
			        item.ExtensibilityData = new DbExtensibilityDataDetailList();
		        if (args.ReplaceExtensibility())
			        item.ExtensibilityData.Clear();

		        CS.GuestCheck.AddNewExtensibilityData(item, extDtl);
	        }
        }

        /// <summary>
        ///	Given an item to void and a copy of the original item allocate and load a 
        /// new item with void data.
        /// </summary>
        /// <param name="item">The Item to Void</param>
        /// <returns></returns>
        public CheckDetailItem CreateAndAddVoidedDetail(CheckDetailItem item, bool void_edit_flag)
        {
            // With void_edit_flag true, the original's VoidLink points at its own DetailLink and
            // its children get void links, all before the copy is made.
            OpsLogger.LogDetailFlow(() => { return "Void: creating void detail"; });
            if (void_edit_flag)
                item.VoidLink = item.DetailLink;

            if (void_edit_flag)
                item.SetChildVoidLinks();

            CopyItemParameters copy = new CopyItemParameters();
            // The copy parameters carry the authorizing employee id, object number and void reason
            // from Data.
            copy.SetForVoid(this.Data.AuthorizingEmployeeId, this.Data.AuthorizingEmployeeObjectNumber, this.Data.VoidReason);
            CheckDetailItem newItem = this.CS.GuestCheck.Detail.AddCopyOfParentItem(item, this.CS.GuestCheck, copy);

            // The original is flagged as void-edited only after its copy has been added.
            item.SetVoidEditFlags();

            if (item is DbTenderMediaDetail)
            {
                // #112992:	Any check with a gift card tender should not need to 
                //				run the change calculation again.
                if (item.IsChange())
                    CS.GuestCheck.TF_CHANGE_ON_CHK = false;

                // Another thing, once the Tax Exempt ref is 
                // deleted from the check, remove it from 
                // the check session
                if (item.TaxExempt)
                {
                    DbReferenceDetail refDtl = CS.GuestCheck.GetTaxExemptReference(item);
                    if (refDtl != null)
                    {
                        // The tax exempt reference's descriptor goes into the session and the
                        // check's tax exempt state is set in full.
                        CS.TaxExemptRefNum = refDtl.Descriptor;
                        CS.GuestCheck.TaxExempt.SetAll();
                    }
                }

                //ERROR_CORRECTED's changes go in the drawer
                if (item.StatusExtraValue == checkDtlStatus.CHECK_DTL_STATUS_ECRTED) 
                    ((DbTenderMediaDetail)item).CashierID = (int)(CS.TF_CHK_CSHR_ACTIVE ? CS.EmplSession.Cashier.CashierID : new Elmetor.PosCore.DataStore.DbRecords.DbKey.CashierID());

                // Only a tender with a nonzero total marks the check as having a voided payment;
                // zero-amount tenders leave the flag as it was.
                if (item.Total != 0)
                    CS.GuestCheck.TF_PAYMENT_VOIDED = true;

                ((DbTenderMediaDetail)newItem).AuthVoidEmployeeID = this.Data.AuthorizingEmployeeId;
            }
            else if (item is DbDiscountDetail)
            {
                ((DbDiscountDetail)newItem).AuthVoidEmployeeID = this.Data.AuthorizingEmployeeId;
            }
            // Returns the added void copy, not the original, which callers use for the post event.
            return newItem;
        }

        /// <summary>
        /// Does nothing in training mode, and for anything but a menu item; a menu item's counts
        /// are restored together with its children's.
        /// </summary>
        public void RestoreDtlData(CheckDetailItem item, int count)
        {
            if (CS.GuestCheck.TransState.TrainingModeActive)
                return;

            DbMenuItemDetail mi_dtl = item as DbMenuItemDetail;
            if (mi_dtl != null)
                Update.RestoreMiSpecialCountPlusChildren(OP, mi_dtl);
        }

        /// <summary>
        /// Only menu items and service charges are counted; the guest check fills total_amount by
        /// reference, and any other type returns without touching the counters.
        /// </summary>
        public void AddToErrorCorrectTotals(CheckDetailItem item)
        {
            OpsLogger.LogDetailFlow(() => { return "Void: adding error correct detail"; });

            decimal total_amount = new decimal(0.00);
            if (item is DbMenuItemDetail)
            {
                CS.GuestCheck.AddErrorCorrectMenuItem(item as DbMenuItemDetail, ref total_amount);
            }
            else if (item is DbServiceChargeDetail)
            {
                CS.GuestCheck.AddErrorCorrectServiceCharge(item as DbServiceChargeDetail, ref total_amount);
            }
            else
                return;

            // When the RVC posts error corrects as voids, the amount is negated, so a 5.00 item
            // adds -5.00 to the total; the count rises by one either way.
            if (CS.RvcParm.Confirm.PostErrCrtAsVoid)
            {
                total_amount = -total_amount;
            }

            ++CS.GuestCheck.GeneralTotals.ErrorCorrectCount;
            CS.GuestCheck.GeneralTotals.ErrorCorrectTotal += total_amount;
        }

        /// <summary>
        /// Acts only on items with loyalty data and otherwise returns Success. The item's parent
        /// link is cleared whenever it was set. If the parent is found and is top-level, the item
        /// is voided through loyalty. If the parent has its own parent, the parent goes through
        /// VoidOrErrorCorrectAll instead. With no parent found, the item is voided through loyalty.
        /// </summary>
        protected CommandResult CheckForExternalPostCascadeVoid(CheckDetailItem item)
        {
            CommandResult cr = CommandResult.Success;

            if (item!=null && LoyaltyFunctions.IsLoyaltyExtensibilityDataPresent(item))
            {
                CheckDetailItem parent = null;
                if (item.ParentDetailLink > 0)
                {
                    parent = CS.GuestCheck.Detail.GetItemFromDetailLink(item.ParentDetailLink);

                    // When void an item with Error Correct issue, we need to reset the Parent Detail Link, so not to get the issue that caused by Error Correct when there is a loyalty tender applied 

                    item.ParentDetailLink = 0; //Reset the parent detail link
                }
                if (parent != null)
                {
                    if (parent.ParentDetailLink == 0)
                    {
                        cr = LoyaltyFunctions.Void(item, this.mHandler);
                    }
                    else
                    {
                        cr = VoidOrErrorCorrectAll(parent);
                    }
                }
                else
                {
					cr = LoyaltyFunctions.Void(item, this.mHandler);
                }
            }

            return cr;
        }

        /// <summary>
        /// Items with stored value or loyalty data are refused only when already line-number
        /// voided, which PostExternally sets after a successful external void. The error text
        /// depends on the data type and LineNumVoid. Other items are checked for guest void
        /// permission only when a handler exists; a null item returns Success.
        /// </summary>
        public CommandResult PreviewExternally(CheckDetailItem item)
        {
            CommandResult cr = CommandResult.Success;

            OpsLogger.LogDetailFlow(() => { return "Void: " + item.Name.GetText(this.OP.CurrentLangId); });

            if (item != null)
            {
                bool stored_value_ext = StoredValueFunctions.IsStoredValueExtensibilityDataPresent(item);
                bool loyalty_ext = LoyaltyFunctions.IsLoyaltyExtensibilityDataPresent(item);

                if (stored_value_ext || loyalty_ext)
                {
                    if (item.StatusExtraValue == checkDtlStatus.CHECK_DTL_STATUS_LINE_NUM_VOIDED)
                    {
                        bool isLoyaltyLineNum = item.LineNumVoid;
                        if (stored_value_ext)
                        {
                            if (isLoyaltyLineNum)
                                this.OP.ShowError(this.OP.GetOpsText(EErrorIds.E_UNDO_LINE_NUM_AND_LOYALTY));
                            else
                                this.OP.ShowError(this.OP.GetOpsText(EErrorIds.E_UNDO_AND_LIABILITY));
                        }
                        else
                        {
                            if (isLoyaltyLineNum)
                                this.OP.ShowError(this.OP.GetOpsText(EErrorIds.E_UNDO_PREV_LINE_NUM));
                            else
                                this.OP.ShowError(this.OP.GetOpsText(EErrorIds.E_UNDO_DISCOUNTS));
                        }
                        cr = CommandResult.Cancelled;
                        OpsLogger.LogAlways("Void: Rejected by PreviewExternally: " + item.Name.GetText(this.OP.CurrentLangId));
                    }
                }
                else if (this.mHandler != null && !LoyaltyFunctions.IsGuestVoidAllowed(item, this.OP, this.mHandler.CommandProcessor))
                {
                    OpsLogger.LogAlways("Void: Rejected by PreviewExternally: " + item.Name.GetText(this.OP.CurrentLangId));
                    this.OP.ShowError(this.OP.GetOpsText(EErrorIds.E_ITEM_NOT_VOIDABLE));
                    cr = CommandResult.Cancelled;
                }
                    
            }
            return cr;
        }

        /// <summary>
        /// decides what to do with each item to post it externally.
        /// </summary>
        /// <param name="item"></param>
        /// <returns>CommandResult.</returns>
        protected CommandResult PostExternally(CheckDetailItem item, bool doAutoVoid)
        {
            // Checked in order: stored value, loyalty, non-change tender, non-change extensibility
            // detail; any other item needs no external posting and returns Success.
            if (StoredValueFunctions.IsStoredValueExtensibilityDataPresent(item))
            {
                CommandResult cr = CommandResult.Failure;
                OpsLogger.LogDetailFlow(() => { return "Void: StoredValueFunctions.Void"; });
                cr = StoredValueFunctions.Void(item, this.mHandler);
                // A successful stored value void marks the item line-number voided, so
                // PreviewExternally refuses any later attempt on it.
                if (cr.IsSuccess)
                    item.StatusExtraValue = checkDtlStatus.CHECK_DTL_STATUS_LINE_NUM_VOIDED;

                string logResult = cr.IsSuccess ? "Success" : "Failure";
                OpsLogger.LogDetailFlow(() => { return "Void: returned from StoredValueFunctions.Void - result is " + logResult; });
                return cr;
            }
            else if (LoyaltyFunctions.IsLoyaltyExtensibilityDataPresent(item))
            {
                OpsLogger.LogDetailFlow(() => { return "Void: LoyaltyFunctions.Void"; });
                
                CommandResult cr = CommandResult.Failure;
                // Loyalty voids go through the cascade check, which may void the parent item
                // instead of this one.
                cr = CheckForExternalPostCascadeVoid(item);
                if (cr.IsSuccess)
                    item.StatusExtraValue = checkDtlStatus.CHECK_DTL_STATUS_LINE_NUM_VOIDED;

                string logResult = cr.IsSuccess ? "Success" : "Failure";
                OpsLogger.LogDetailFlow(() => { return "Void: returned from LoyaltyFunctions.Void - result is " + logResult; });

				return cr;
            }
			else if (item is DbTenderMediaDetail && !item.IsChange())
            {
                OpsLogger.LogDetailFlow(() => { return "Void: calling payment subsystem"; });

                // Tender voids do not receive doAutoVoid; only the extensibility detail path below
                // passes it.
                CommandResult cr = CommandHandlers.Payment.Void(item as DbTenderMediaDetail, this.mHandler);
                string logResult = cr.IsSuccess ? "Success" : "Failure";
                OpsLogger.LogDetailFlow(() => { return "Void: returned from payment subsystem - result is " + logResult; });

                return cr;
            }
            else if (item is DbExtensibilityDataDetail && !item.IsChange())
            {
                OpsLogger.LogDetailFlow(() => { return "Void: calling payment subsystem"; });

                CommandResult cr = CommandHandlers.Payment.Void(item as DbExtensibilityDataDetail, this.mHandler, doAutoVoid);
                string logResult = cr.IsSuccess ? "Success" : "Failure";
                OpsLogger.LogDetailFlow(() => { return "Void: returned from payment subsystem - result is " + logResult; });

                return cr;
            }
	        return CommandResult.Success;
        }

        /// <summary>
        /// Builds type-specific event args flagged for a void preview, carrying the detail link
        /// and, for service charges, the void reason and authorizing employee from Data. Any other
        /// type returns null, which turns preview and post into no-ops.
        /// </summary>
        public EventMonitorArgs GetExtensibilityArgs(CheckDetailItem item, OpsVoidReason voidReason)
        {
	        if (item is DbServiceChargeDetail)
	        {
                OpsSvcEventArgs args = new OpsSvcEventArgs(new ServiceChargeInfo(item as DbServiceChargeDetail, DS)
                    {
                        Void = true,
                        VoidReason = this.Data.VoidReason.VoidReasonID,
                        VoidReasonIndex = this.Data.VoidReason.VoidReasonIndex,
                        VoidAuthEmplId = this.Data.AuthorizingEmployeeId,
                        VoidDetailLink = item.DetailLink
                    }, //#884374
                    false, this.OP.ExtensibilityDataStore);

                OpsServiceChargeDetail plDtl = new OpsServiceChargeDetail(item as DbServiceChargeDetail, this.CS.GuestCheck);
                args.SetSvcChgDetail(plDtl);
                args.SetVoidEventPreview(voidReason);
                return args;
	        }
	        else if (item is DbDiscountDetail)
	        {
                OpsDiscountEventArgs args = new OpsDiscountEventArgs(new DiscountInfo(item as DbDiscountDetail, this.DS) { VoidDetailLink = item.DetailLink, Void = true }, false, this.OP.ExtensibilityDataStore);
		        args.SetVoidEventPreview(voidReason);
		        return args;
	        }
	        else if (item is DbMenuItemDetail)
	        {
                OpsMenuItemEventArgs args = new OpsMenuItemEventArgs(new MenuItemInstanceData(item as DbMenuItemDetail, this.CS.PropertyDesc, this.DS, (int)OP.CurrentWsRvcId) { VoidDetailLink = item.DetailLink }, false, OP.ExtensibilityDataStore);
		        args.SetVoidPreviewEvent(voidReason);
		        return args;
	        }
	        else if (item is DbTenderMediaDetail)
	        {
                OpsTmedEventArgs args = TenderMediaBase.GetTmedEventArgs(new TenderInfo(item as DbTenderMediaDetail, this.DS) { VoidDetailLink = item.DetailLink }, item as DbTenderMediaDetail, this.CS, this.OP.ExtensibilityDataStore, this.CS.GuestCheck);
                args.SetVoidEventPreview(voidReason);
		        return args;
	        }
	        else if (item is DbExtensibilityDataDetail)
	        {
                OpsExtensibilityEventArgs args = new OpsExtensibilityEventArgs(item as DbExtensibilityDataDetail, true, false);
		        args.SetVoidEventPreview(voidReason);
		        return args;
	        }
	        return null;
        }

        /// <summary>
        /// A veto from any preview subscriber returns Cancelled; null args count as accepted.
        /// </summary>
        public CommandResult PreviewEvent(EventMonitorArgs args)
        {
            if (args != null)
	        {
                OpsLogger.LogDetailFlow(() => { return "Void: preview event: " + args.Description; });

		        if (!OP.RaisePreviewEvents(args))
			        return CommandResult.Cancelled;

                OpsLogger.LogDetailFlow(() => { return "Void: preview event complete"; });
	        }
	        return CommandResult.Success;
        }

        public void PostEvent(EventMonitorArgs args)
        {
            // This check alone decides whether post events fire, independent of doPreview.
            if (!this.FireVoidEvents)
                return;

	        if (args != null)
	        {
                OpsLogger.LogDetailFlow(() => { return "Void: post event: " + args.Description; }); 
		        OP.RaiseEvents(args);
	        }
        }

        /// <summary>
        /// Removes the current round discounts' allocations that belong to this menu item or its
        /// combo sides and condiments, then deletes discounts left with no allocations.
        /// </summary>
        private void RemoveAnyCurrentRoundDiscounts(DbMenuItemDetail miDtl)
        {
            IEnumerable<CheckDetailItem> roundDiscounts = this.CS.GuestCheck.Detail.GetCurrentRoundDiscountList();
            List<CheckDetailItem> eraseList = new List<CheckDetailItem>();

            // Discounts to delete are collected first and removed afterwards, so the discount list
            // is not changed while it is being walked.
            RemoveAnyCurrentRoundDiscounts(miDtl, roundDiscounts, eraseList);

            foreach (var discount in eraseList)
            {
                this.CS.GuestCheck.Detail.RemoveItem(discount);
            }
        }

        private void RemoveAnyCurrentRoundDiscounts(DbMenuItemDetail miDtl, IEnumerable<CheckDetailItem> discountList, List<CheckDetailItem> eraseList)
        {   
            // Every entry is cast to a discount detail, and each removed allocation's total is
            // added back onto its discount's total.
            foreach (DbDiscountDetail dscDtl in discountList)
            {
                //erase alocation if it has this detail link.
                for (int i = 0; i < dscDtl.DiscAllocations.Count; i++)
                {
                    DiscountAllocation alloc = (DiscountAllocation)dscDtl.DiscAllocations[i];
                    if (alloc.MenuItemDetailLink == miDtl.DetailLink)
                    {
                        dscDtl.Total += alloc.Total;
                        dscDtl.DiscAllocations.RemoveAt(i);
                        if (dscDtl.DiscAllocations.Count == 0)
                            eraseList.Add(dscDtl);
                    }
                }
            }
            //recurse
            foreach (DbMenuItemDetail child in miDtl.GetFlattenedListOfComboSidesAndCondiments())
            {
                RemoveAnyCurrentRoundDiscounts(child, discountList, eraseList);
            }
        }

        /// <summary>
        /// Voids every active payment, newest first since each is inserted at the front. A payment
        /// with a processed credit authorization refuses the whole operation with
        /// E_UNDO_AUTH_EXISTS before anything is voided.
        /// </summary>
        public CommandResult VoidAllTenders()
        {
	        int checkPtVal = 0;
            List<DbTenderMediaDetail> payList = new List<DbTenderMediaDetail>();
            foreach (DbTenderMediaDetail pay in CS.GuestCheck.Detail.GetTenderMediaList())
	        {
			        if (pay!=null && pay.IsActivePayment())
			        {
						if (((CheckDetailItem)pay).AuthProcessed)
						{
							// can't void because credit auth has been performed
							return new CommandResult(EErrorIds.E_UNDO_AUTH_EXISTS);
						}
						 if (pay.PrivilegeLevel > checkPtVal)
						    checkPtVal = Math.Max(checkPtVal, pay.PrivilegeLevel);
                        payList.Insert(0, pay);

			        }
	        }
	        // No active payments means nothing to authorize or void.
	        if (payList.Count == 0)
		        return (CommandResult.Success);

            // The highest payment privilege level needs employee authorization at one below it;
            // with levels 1 and 3 the check is made at 2, and level 0 payments need none.
            if (checkPtVal > 0 && !OP.CheckEmployeeTransAuth(TransactionPrivileges.POS_PARM_ALLOW_VOID_PAYMENT_IN_PREV_RND, checkPtVal - 1, EAuthorizationIds.AUTH_TYPE_VOID_PAYMENT_IN_PREV_RND))
            {
				return CommandResult.Cancelled;
	        }
            foreach (DbTenderMediaDetail pay in payList)
            {
                CommandResult cr = VoidAll(pay);
                if (cr.IsFailed)
                    return cr;
            }
	        return (CommandResult.Success);
        }

        /// <summary>
        /// Iterates over all current guest check detail and sets the various 'forced flags'.
        /// that keep track of certain conditions, like a check that may contain a liability as well 
        /// as a revenue or a check that contains a non tax item for example so that when the paymeny
        /// is performeed the taxes are recalculated.
        /// </summary>
        public void ResetGuestCheckFlags()
        {
	        // Both flags are cleared and then set again from each entry of Detail.Items, so they
	        // reflect only the current detail.
	        CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING = false;
	        CS.GuestCheck.TF_RENTAL_DEPOSIT_SVC_POSTING = false;

	        foreach (CheckDetailItem tempItem in CS.GuestCheck.Detail.Items)
	        {
		        if (tempItem is DbServiceChargeDetail)
		        {
			        DbServiceChargeDetail svcDtl = tempItem as DbServiceChargeDetail;
			        // Credit card posting charges count as non-revenue unless they are stored
			        // value or gift certificate charges.
			        if (svcDtl.CrdtCardPosting && !svcDtl.StoredValue && !svcDtl.GiftCert)
				        CS.GuestCheck.TF_NON_REVENUE_SVC_POSTING = true;
			        if (svcDtl.RentalDeposit)
				        CS.GuestCheck.TF_RENTAL_DEPOSIT_SVC_POSTING = true;
		        }
	        }
        }

    }
}
