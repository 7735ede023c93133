/*
 * Runs end-of-transaction printing for a tender on a guest check. It first settles the
 * hold-and-fire state of the menu items from the tender's hold type, the RVC options and an
 * optional operator prompt. Unless the result is OnHold, it sends order-device output. It then
 * records which held or timed-fire items were requested to fire, prints the guest or memo check,
 * copies the check image to the journal when final receipts are saved, and finally prints
 * validation and endorsement. KeepHeldStatus must be set before DoPrinting, because the hold-state
 * step reads it.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elmetor.Ops.CommandHandlers
{

    class TenderMediaHelper
    {
        OpsProcessor mOP = null;
        CheckSession mCS = null;
        DbTenderMedia mTenderDef;

        /// <summary>
        /// Detail links of menu items and combo-meal sides flagged as held or timed-fire. It is
        /// refilled only by DoPrinting on a non-waste check; otherwise it keeps its previous
        /// contents, which start empty.
        /// </summary>
        internal  List<int> HeldItemsSetTobeFired { get {
                return _heldItemsRequestedTobeFired;
            }
        }

        List<int> _heldItemsRequestedTobeFired = new List<int>();

        public TenderMediaHelper(OpsProcessor op, CheckSession cs, DbTenderMedia tender)
        {
            mOP = op;
            mCS = cs;
            mTenderDef = tender;
        }

        /// <summary>
        /// Gathers the held items from the flattened detail list for the processor's final-tender
        /// notification. A true result makes SetHoldAndFireDetailState drop the hold type to None,
        /// so every item fires.
        /// </summary>
        private bool PromptUserAtFinalTenderToFireItems()
        {
            List<CheckDetailItem> itemsOnHold = mCS.GuestCheck.Detail.GetFlattenedMenuItemList().Where(item => item.MiHold).ToList();
            return (mOP.ShowHoldAndFireFinalTenderNotification(itemsOnHold));            
        }
        
        /// <summary>
        /// When true, SetHoldAndFireDetailState forces the hold type to AlwaysFire.
        /// </summary>
        internal bool KeepHeldStatus
        {
            get;
            set;
        }

        public void DoPrinting()
        {
            CLogger methodLog = new CLogger("Printing - End Of Transaction");

            // Order-device printing is treated as auto-fire only when DOM is enabled for the RVC
            // and the check was an auto-fire check.
            bool autoFire = (mCS.RvcParm.General.EnableDom && mCS.GuestCheck.WasAutoFireCheck);

            if (!mCS.GuestCheck.IsWasteActive)
            {
                // The hold state must be settled before this point, because an OnHold result
                // suppresses order-device printing. None and AlwaysFire both send the items.
                if (SetHoldAndFireDetailState(mTenderDef) != TenderMediaHoldType.OnHold)
                {
                    OrderDevicePrinting.Print(mCS, mTenderDef, DbOrderDevice.DomType.None, null, mOP.DataStore, autoFire, false);
                }
                // Main menu items and combo-meal sides come from separate lists, so the two link
                // lists are concatenated.
                _heldItemsRequestedTobeFired = mCS.GuestCheck.Detail.GetMenuItemList().Where(mi => mi.WasTimedFireItem || mi.WasHeldItem).Select(mi => mi.DetailLink).ToList();
                List<int> sidesHeld = mCS.GuestCheck.Detail.GetComboMealSidesList().Where(mi => mi.WasTimedFireItem || mi.WasHeldItem).Select(mi => mi.DetailLink).ToList();
                _heldItemsRequestedTobeFired = _heldItemsRequestedTobeFired.Concat(sidesHeld).ToList();
            }
            // reset all the detail's timestamp
            mCS.GuestCheck.SetOrderDeviceSentTimeOnDetail();

            try
            {
                GuestCheckPrintParameters parameters = mOP.GetGuestCheckPrintParameters(mTenderDef);
                parameters.FormatForJournal = false;

                // Any non-empty SkipCheckPrinting value in the session state skips check and memo
                // printing, but not the journal copy below.
                if (String.IsNullOrEmpty(mCS.StateDonkey[CheckSession.Keys.SkipCheckPrinting]))
                {
                    SetMemoCheckPrint(mCS.GuestCheck, parameters);
                    // A fast transaction paid in full always prints. Otherwise the parameters
                    // decide, based on the operator, the check and the tender.
                    if ((mOP.CheckSession.GuestCheck.FastTransactionIfPayInFull && mOP.CheckSession.GuestCheck.PaidInFull)
                        || parameters.NeedToPrintGuestCheck(mOP.TransactionState.EmployeeSession.Operator, mOP.CheckSession.GuestCheck, mTenderDef))
                    {
                        GuestCheckPrinting.Print(parameters, out mOP.OnDemandCustomerReceiptPrintJob, new GuestCheckPrinting.Print2ndCheckQuestion(mOP.AskQuestion), OpsText.EPromptsIds.Default, mCS.LineFlags.TF_CUR_CNV_ACTIVE);
                        // Seats are marked as printed only when a memo check was printed for a
                        // seat-filtered check.
                        if (mCS.GuestCheck.FilteringActive && mTenderDef.PrintMemoChk)
                        {
                            SetPrintStatusForFilteredSeats(true);
                        }
                    }
                }
                // A check paid in full journals the full check image. Otherwise only a memo print
                // is journaled, and MemoCheckPrint is set only when SetMemoCheckPrint ran.
                if (mOP.CheckSession.GuestCheck.PaidInFull && mOP.CheckSession.PropertyParm.Report.SaveFinalReceipt)
                {
                    parameters.SetToPrintFullCheck(mOP.CheckSession.GuestCheck);

                    GuestCheckPrinting.SendCheckImageToJournal(parameters, mOP.Journal);
                }
                else if (mOP.CheckSession.PropertyParm.Report.SaveFinalReceipt && parameters.MemoCheckPrint)
                {
                    GuestCheckPrinting.SendCheckImageToJournal(parameters, mOP.Journal);
                }
            }
            catch (Exception exc)
            {
                // A failure is logged and shown, and it does not stop the validation and
                // endorsement printing that follows.
                OpsLogger.LogAlways(String.Format("Guest Check Printing exception {0}:", exc.ToString()));
                mOP.ShowException("Printing", exc);
            }
            ValidationPrinting.Print(mCS, null);
            EndorsementPrinting.Print(mCS);
            methodLog.End(CommandResult.Success);
        }

        /// <summary>
        /// Returns the helper's own tender hold type only when hold-and-fire is enabled for the
        /// RVC; otherwise it returns None.
        /// </summary>
        private TenderMediaHoldType GetTenderHoldType(DbTenderMedia tmedDef)
        {
            if (mCS.RvcParm.General.EnableHoldAndFire)
            {
                return mTenderDef.TenderMediaHoldType;
            }
            else
            {
                return TenderMediaHoldType.None;
            }
        }

        /// <summary>
        /// Acts only on a check paid in full, and skips items already FIRED. With OnHold, every
        /// unfired item loses its hold and becomes NOT_FIRED. With any other type, only items that
        /// have MiHold set are reset.
        /// </summary>
        private void ResetHoldStatusIfCheckPaidInFull(TenderMediaHoldType tenderMediaHoldType)
        {
            if (mCS.GuestCheck.PaidInFull)
            {
                foreach (var itemOnHold in mCS.GuestCheck.Detail.GetFlattenedMenuItemList().Where(item => (item as DbMenuItemDetail).HoldAndFireStatus != HOLD_N_FIRE_STATUS.FIRED))
                {
                    if (itemOnHold.MiHold || tenderMediaHoldType == TenderMediaHoldType.OnHold)
                    {
                        itemOnHold.SetItemHoldStatus(false);
                        (itemOnHold as DbMenuItemDetail).SetHoldAndFireStatus(HOLD_N_FIRE_STATUS.NOT_FIRED);
                    }
                }
            }
        }

        private TenderMediaHoldType SetHoldAndFireDetailState(DbTenderMedia tenderDef)
        {
            var tenderHoldType = GetTenderHoldType(tenderDef);


            // A comp tender on an auto-fire check that does not post totals is treated as comped
            // and always fires.
            bool isAutoFireCheck = (mCS.GuestCheck.DoNotPostTtl && mCS.GuestCheck.AutoFireCheck);

            bool isComped = (isAutoFireCheck && tenderDef.TendMedType == TenderTypes.Comp);

            if (KeepHeldStatus || isComped || mCS.LineFlags.TF_FIRE_NOW_TMED)
            {
                tenderHoldType = TenderMediaHoldType.AlwaysFire;
            }

            // The prompt call comes last, so short-circuit evaluation shows the notification only
            // when every other condition is true.
            if (tenderHoldType != TenderMediaHoldType.None
                && mCS.GuestCheck.PaidInFull
                && mCS.GuestCheck.MenuItemOnHold()
                && !mCS.GuestCheck.AutoFireCheck
                && mCS.RvcParm.Confirm.EnableHoldAndFireFinalTenderNotification
                && PromptUserAtFinalTenderToFireItems())
            {
                tenderHoldType = TenderMediaHoldType.None;
            }

            // With AlwaysFire, this reset is the only change made to the item hold state.
            if (tenderHoldType != TenderMediaHoldType.None)
            {
                ResetHoldStatusIfCheckPaidInFull(tenderHoldType);
            }
            // OnHold puts every menu item on hold and None clears every hold. In both cases the
            // check-level hold bit is then updated.
            if (tenderHoldType == TenderMediaHoldType.OnHold)
            {
                mCS.GuestCheck.SetAllMenuItemsOnHold();
                mCS.GuestCheck.SetHoldCheckStatusBit();
            }
            else if (tenderHoldType == TenderMediaHoldType.None)
            {
                mCS.GuestCheck.ResetAllMenuItemsOnHold();
                mCS.GuestCheck.SetHoldCheckStatusBit();
            }

            return tenderHoldType;
        }

        /// <summary>
        /// Marks each filtered seat as printed. PrintedSeatsInCurrentSession keeps the first value
        /// recorded for a seat and never overwrites it.
        /// </summary>
        private void SetPrintStatusForFilteredSeats(bool printStatus)
        {
            if (mCS.GuestCheck.Detail.SeatFilter != null && mCS.GuestCheck.Detail.SeatFilter.Count > 0)
            {
                foreach (int seatNumber in mCS.GuestCheck.Detail.SeatFilter)
                {
                    mCS.GuestCheck.SetSeatPrintedValue(seatNumber, printStatus);
                    if (!mCS.GuestCheck.PrintedSeatsInCurrentSession.ContainsKey(seatNumber))
                    {
                        mCS.GuestCheck.PrintedSeatsInCurrentSession.Add(seatNumber, printStatus);
                    }
                }
            }
        }
        /// <summary>
        /// Memo printing follows seat filtering. It becomes a reprint when the first seat in the
        /// filter has already been printed.
        /// </summary>
        private void SetMemoCheckPrint(GuestCheck check, GuestCheckPrintParameters parameters)
        {
            parameters.MemoCheckPrint = check.FilteringActive;
            if (check.FilteringActive && check.Detail.SeatFilter != null)
            {
                if (check.SeatPrinted(check.Detail.SeatFilter[0]))
                {
                    parameters.MemoCheckReprint = true;
                }
            }
        }
    }
}
