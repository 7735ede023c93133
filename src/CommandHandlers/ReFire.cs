/*
 * Resends held hold-and-fire items of the open check to the order devices and then ends the
 * transaction. AllowCommand rejects training mode, reopened, waste, auto-fire, DOM-enabled and
 * seat-filtered checks, and checks with new items this round. It then parses a tender media ID
 * from the argument, loads that record into mTenderDef and asks for void authorization. RunCommand
 * lets the user pick held items, switches them from HOLD to HOLD_AUTO_FIRE, prints through the
 * order devices with mTenderDef, switches them back to HOLD, journals the refire and cancels the
 * transaction.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
	internal class ReFire : Elmetor.Ops.CommandHandlers.CommandHandlerBase
	{
        /// <summary>
        /// Tender media record loaded by AllowCommand and passed to order-device printing in
        /// RunCommand, so RunCommand depends on AllowCommand having succeeded first on the same
        /// instance.
        /// </summary>
        private DbTenderMedia mTenderDef;

        #region Overrides

        //###################################################################
        protected override bool AllowedWithNoTransaction()
        //###################################################################
        {
            return false;
        }

        //#####################################################################
        protected override bool AllowedInVoidMode()
        //#####################################################################
        {
            return false;
        }

        //###################################################################
        protected override CommandResult AllowCommand()
        //###################################################################
        {
            if (OP.TransactionState.TrainingModeActive)
            {
                return new CommandResult(EErrorIds.REFIRE_NOT_ALLOWED_IN_TRAINING_MODE);
            }
            if (CS.GuestCheck.TF_REOPENED_CHECK)
            {
                return new CommandResult(EErrorIds.REFIRE_NOT_ALLOWED_REOPENED);
            }
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.WASTE_MSG);
            }
            if (CS.GuestCheck.AutoFireCheck)
            {
                return new CommandResult(EErrorIds.REFIRE_NOT_ALLOWED_AUTOFIRE);
            }
            if (CS.GuestCheck.RvcParmDef.General.EnableDom)
            {
                return new CommandResult(EErrorIds.REFIRE_NOT_ALLOWED_WITH_DOM);
            }
            if (CS.GuestCheck.FilteringActive)
            {
                return new CommandResult(EErrorIds.SEAT_MASK_CANCEL_NOT_ALLOWED);
            }
            // New items, or any change in total since the previous round, block a refire. For
            // example, a check with PreviousBalance 20.00 and TotalDue 23.50 is refused even when
            // no item was entered this round.
            if (CS.GuestCheck.CheckItemEnteredThisRound() || CS.GuestCheck.TotalDue != CS.GuestCheck.PreviousBalance)
            {
                return new CommandResult(EErrorIds.REFIRE_NOT_ALLOWED_WITH_NEW_ITEMS);
            }


            // The state tests run only after all the check-specific refusals above, so those
            // specific errors take precedence over the generic state errors.
            CommandResult result = TestState(TestTransFullyStartedAndIdle 
                                            | TestNotVoid 
                                            | TestNotTransVoid
                                            | TestNotTransReturn
                                            | TestReturnNotAllowed
                                            | TestNotCreditCardPosting
                                            | TestNotClosedCheckAdjust);

            if (result.IsFailed)
            {
                return result;
            }

            int id = 0;

            //check to see if the arguments parsed to a valid mediaId number
            if (String.IsNullOrEmpty(InitiatingCommand.Arguments) || !Int32.TryParse(InitiatingCommand.Arguments, out id))
            {
                result = CommandResult.Failure;
                return result;
            }

            //check to make sure that the  + tender was not pressed, or a media ID equal to 0 was not parsed.
            if (id == 0)
            {
                // The error message receives the rejected id together with the bounds 1 and
                // 999999999 as its arguments.
                object args = new object[3] { id, 1, 999999999 };
                return new CommandResult(EErrorIds.INVALID_TENDER_MEDIA_NUM, args);
            }

            // An id that parses but matches no tender media record fails with TENDER_INVALID, and
            // mTenderDef is left null.
            mTenderDef = DS.ReadTenderMediaByID(new TendMedID(id));
            if (mTenderDef == null)
            {
                return new CommandResult(EErrorIds.TENDER_INVALID);
            }


            // Authorization is requested last, so the employee is prompted only once the argument
            // and tender are valid. A refusal ends the command as Cancelled rather than with an
            // error.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.Void, EAuthorizationIds.REFIRE_CHECK))
            {
                return CommandResult.Cancelled;
            }

            return result;
                        
        }

        
        //###################################################################
        protected override CommandResult RunCommand()
        //###################################################################
        {
            CommandResult result = CommandResult.Success;

            try
            {                                                     
                List<int> detailLinks = GetTheListOfMenuItemsToRefire();
                
                // An empty selection returns Cancelled before any item status changes or anything
                // prints.
                if (detailLinks.Count == 0)
                {
                    return CommandResult.Cancelled;   
                }

                // These three calls must stay in this order: items carry HOLD_AUTO_FIRE only while
                // SendItemsToTheOrderDevices runs, and they are HOLD again before the journal
                // entry and the cancel.
                MarkMenuItemsThatAreToBeReFired(detailLinks);

                SendItemsToTheOrderDevices();

                ResetMenuItemsThatHaveBeenReFired(detailLinks);


                OP.Journal.LogReFire(detailLinks, CS.GuestCheck);
                OP.LastAction = new Elmetor.Ops.State.Action(this.OP.Text, EActionIds.REFIRE_CHECK);
                // Cancelling releases the check and resets the transaction state, so a successful
                // refire always ends the current transaction.
                CancelTheTransaction();                
            }
            catch (CommandResultException e)
            {
                // A CommandResultException from any step becomes the command's result instead of
                // propagating.
                result = e.CmdResult;
            }

            return result;
        }
        #endregion


        //###################################################################
        //###################################################################
        private List<int> GetTheListOfMenuItemsToRefire()
        {
            // Builds a selection dialog that will list only held hold-and-fire items, with a
            // Cancel button, and flags it as a refire request.
            OpCheckDetailSelectionRequest req = 
                new OpCheckDetailSelectionRequest(new TransTextString(ETitlesIds.RE_FIRE_HOLD_FIRE_ITEMS,
                                                                      OP.Text),
                                                  new TransTextString(EPromptsIds.RE_FIRE_HOLD_FIRE_ITEMS,
                                                                      OP.Text),                                                  
                                                  OpsCommandType.None,                                                                                                        
                                                  false);

            
            SortAndConsolidateParameters OPDisplay = new SortAndConsolidateParameters();

            CheckDetailSorter sorter = new CheckDetailSorter();
            sorter.CheckDetailFormatOverride = CS.SortedDetail.CheckDetailFormatOverride;            

            OpsContext.PreserveViewByModeInfo p = new OpsContext.PreserveViewByModeInfo(CS.OpsProc.OpsContext);
            // Sorting starts from the revenue center display settings, then forces a flat view
            // with no seat or course grouping, no consolidation and all rounds, so each held item
            // appears on its own.
            OPDisplay.SetForDisplay(CS.RvcParm, false, false);

            OPDisplay.ViewBySeat = false;
            OPDisplay.ViewByCourse = false;
            OPDisplay.Sorting.SortPreviousRoundsOnly = false;

            // Credit authorizations, voided items, containers, discount coupons and fees are kept
            // out of the list, while previous-round condiments stay in.
            OPDisplay.Masking.ExcludeCreditAuth = true;
            OPDisplay.Masking.ExcludeVoidedItems = true;
            OPDisplay.Masking.ExcludeContainers = true;
            OPDisplay.Masking.ExcludePreviousRoundCondiments = false;
            OPDisplay.Masking.ExcludeDiscountCoupons = true;
            OPDisplay.Masking.IncludeFees = false;
            
            OPDisplay.Consolidation.ConsolidateSameRoundOnly = false;
            OPDisplay.Consolidation.Consolidate = false;
            List<SortedDetailBase> list;

            sorter.Sort(OPDisplay, CS.GuestCheck, null, CS.BaseCurrencyDp, out list, OP.OpsNumberFormatInfo);
            List<SortedDetailBase> detailsWithHoldAndFireItems = new List<SortedDetailBase>();

            // Only sorted entries whose detail link resolves to a menu item detail in HOLD status
            // are kept. Other menu items and non-menu entries are dropped.
            foreach (SortedDetailBase sdi in list)
            {
                DbMenuItemDetail mid = CS.GuestCheck.Detail.GetItemFromDetailLink(sdi.DetailItem.DetailLink) as DbMenuItemDetail;
                if (mid != null && mid.HoldAndFireStatus == Common.HOLD_N_FIRE_STATUS.HOLD)
                {
                    detailsWithHoldAndFireItems.Add(sdi);
                }
            }

            SortedCheckDetail checkDetail = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            checkDetail.PopulateParentsFromSortedList(detailsWithHoldAndFireItems);

            req.Check = checkDetail;
            req.ButtonText = OP.GetOpsText(EDialogIds.CANCEL);
            req.IsReFire = true;
            req.IsReorder = false;
            req.IsTimedFire = false;

            // The dialog's result is the list of chosen detail links that RunCommand marks, prints
            // and resets.
            return OP.RunRequest(req);
                        

        }



        //###################################################################
        //###################################################################
        private void SendItemsToTheOrderDevices()
        {
            // Prints the check through the order devices at the N_LEVEL DOM type, passing the
            // tender record loaded in AllowCommand.
            OrderDevicePrinting.Print(
                this.CS, 
                mTenderDef, 
                DbOrderDevice.DomType.N_LEVEL, 
                null, 
                OP.DataStore, 
                false, 
                true);      
        }


        //###################################################################
        //###################################################################
        private void CancelTheTransaction()
        {            
            // Setting TransState to NewTransInit after the check is released and marked inactive
            // leaves the terminal ready for a new transaction instead of returning to the refired
            // check.
            OP.CancelCheckOpenOnSystem(CS.GuestCheck, false);
            OP.ClearDetailOnScreen();
            CS.GuestCheck.CheckTransactionIsActive = false;
            TransState = ETransState.NewTransInit;            
        }

        //###################################################################
        //###################################################################
        private void MarkMenuItemsThatAreToBeReFired(List<int> DetailLinks)
        {
            // Links that no longer resolve to a menu item, or whose item is not in HOLD, are
            // skipped, so only held items are switched.
            foreach (int detailLink in DetailLinks)
            {
                DbMenuItemDetail temp = CS.GuestCheck.Detail.GetItemFromDetailLink(detailLink) as DbMenuItemDetail;
                if (temp != null 
                    && temp.HoldAndFireStatus == Common.HOLD_N_FIRE_STATUS.HOLD)
                {
                    temp.SetHoldAndFireStatus(Common.HOLD_N_FIRE_STATUS.HOLD_AUTO_FIRE);                    
                }
            }
        }

        //###################################################################
        //###################################################################
        private void ResetMenuItemsThatHaveBeenReFired(List<int> DetailLinks)
        {
            // Only items still in HOLD_AUTO_FIRE go back to HOLD, which undoes the marking step
            // for the same list of links.
            foreach (int detailLink in DetailLinks)
            {
                DbMenuItemDetail temp = CS.GuestCheck.Detail.GetItemFromDetailLink(detailLink) as DbMenuItemDetail;
                if (temp != null
                    && temp.HoldAndFireStatus == Common.HOLD_N_FIRE_STATUS.HOLD_AUTO_FIRE)
                {
                    temp.SetHoldAndFireStatus(Common.HOLD_N_FIRE_STATUS.HOLD);
                }
            }
        }

    }
}
