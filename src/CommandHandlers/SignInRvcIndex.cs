/*
 * Handles sign-in by revenue center (by index or by prompt), sign-out, and tender media entered by
 * number or by lookup number. Both sign-in handlers pick a revenue center in IdentifyRvc and pass
 * it to VerifyEmployeeRvc, setting OpsProcessor.SwitchedRevenueCenter. Sign-out runs through
 * SignOutSupport, which other callers can reach statically. SignOutSupport raises a cancellable
 * preview event and, online with single sign-in, sends the gateway a remove-sign-in message before
 * it clears the local employee session. Both tender handlers resolve a DbTenderMedia into a
 * TenderInfo, require it to pass CheckTmedMenuLevels, and then hand it to BaseRunCommand.
 */
using Elmetor.LES.EGateway;
using Elmetor.Ops.Communications;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using System;
using System.Collections.Generic;
using System.Linq;
using static Elmetor.Ops.Communications.CommState;
using static Elmetor.Ops.OpsText.ETitlesIds;

namespace Elmetor.Ops.CommandHandlers
{
    internal class SignInRvcIndex : SignIn
    {
        protected override CommandResult ValidateCommandNumber()
        {
            // The entered command number is checked as a revenue center index, and an out-of-range
            // value reports RvcIndexOutOfRange.
            return ValidateRvcIndex(EErrorIds.RvcIndexOutOfRange);
        }

        /// <summary>
        /// Maps the index to a revenue center ID, then verifies the employee may sign in there.
        /// </summary>
        protected override CommandResult IdentifyRvc(out RevCtrID signInRvcId)
        {
            // Any failure from the index lookup is replaced by InvalidRvcIndex, so the lookup's
            // own error does not reach the caller.
            if (IdentifyRvcByIndex(out signInRvcId).IsFailed)
            {
                return new CommandResult(EErrorIds.InvalidRvcIndex);
            }

            // Whether the employee must confirm the change comes from the current RVC's confirm
            // parameters and is passed through to VerifyEmployeeRvc.
            bool confirm = OP.TransactionState.RvcParm.Confirm.ConfirmRvcChangeWithSignInRvcIndex;
            // The flag is set before verification, so it is already true when VerifyEmployeeRvc
            // runs, whatever that call returns.
            OpsProcessor.SwitchedRevenueCenter = true;

            return VerifyEmployeeRvc(signInRvcId, confirm);
        }
    }

        /// <summary>
        /// RvcPrompt
        /// </summary>
        internal class SignInRvcPrompt : SignIn
        {
            /// <summary>
            /// Asks the operator to choose a revenue center. A cancelled prompt sends a
            /// remove-sign-in message for this employee and workstation to the posting service.
            /// </summary>
            protected override CommandResult IdentifyRvc(out RevCtrID signInRvcId)
            {
                CommandResult rslt = OP.PromptForRvc(ETitlesIds.AskSignIn, out signInRvcId);
                if (rslt.IsCancelled)
                {    // If the ops prompt gets cancelled, remove the sign in id
                    // The offline info built from the processor goes with the message so posting
                    // can take the connection state into account.
                    AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
                    PostingInterface posting = OP.TransactionState.PostingInterface;
                    CGwRemoveSignInId removeSignFromOtherOrg = new CGwRemoveSignInId();
                    removeSignFromOtherOrg.mEmployeeDbId = OP.CheckSession.EmplSession.Employee.EmployeeID.Value;
                    removeSignFromOtherOrg.mWorkstationDbId = (int)OP.CheckSession.UwsDef.WorkstationID;
                    CGwRsp cGwRsp = new CGwRsp();

                    PosCoreResult posCoreResult = posting.SendToCheckAndPosting(
                                                                    EMsgTypes.OpsRemoveSignInId,
                                                                    removeSignFromOtherOrg,
                                                                    cGwRsp,
                                                                    offlineInfo);

                    // A failed send returns the posting error in place of the cancellation.
                    if (posCoreResult.IsFailed)
                    {
                        return new CommandResult(posCoreResult);
                    }
                }
            // A successful send falls through to here with rslt still cancelled, so the
            // cancellation is what the caller sees.
            if (rslt.IsSuccess)
            {
                // Confirmation is always off for a prompted choice, and the switched flag is set
                // only after a successful prompt.
                rslt = VerifyEmployeeRvc(signInRvcId, false);
                OpsProcessor.SwitchedRevenueCenter = true;
            }
            return rslt;
            }


        }


    internal class SignOut : CommandHandlerBase
    {
        /// <summary>
        /// Sign-out is allowed with no operator and no transaction, so the checks that follow
        /// decide it.
        /// </summary>
        protected override bool AllowedWithNoOperator() => true;
        protected override bool AllowedWithNoTransaction() => true;

        protected override CommandResult AllowCommand()
        {
            // Allow if any of the following are true:
            //	- No transaction in progress
            //	- Suspend+Resume enabled and is not signed out
            //	- FM enabled and is not signed out.

            CommandResult rslt = CommandResult.Success;

            // When an update happened in the timer and either suspend/resume or follow-me is
            // enabled, the not-begun test is skipped. For example, with follow-me on, sign-out is
            // allowed mid-transaction; with both options off, it behaves like the non-timer path.
            if (OP.UpdateOccuredInTimer)            
            {
                if (!CS.RvcParm.General.EnableSuspendResume && 
                    !CS.RvcParm.General.EnableFollowMe)
                {
                    rslt = TestState(TestTransNotBegun);
                }
            }
            else
            {
                rslt = TestState(TestTransNotBegun);
            }

            if (rslt.IsFailed)
            {
                return rslt;
            }
            
            // Even when the transaction test passes, an active order chain blocks sign-out.
            if (CS.OrderChainingActive)
            {
                return new CommandResult(EErrorIds.CannotSignoutChainedOrder);
            }

            return rslt;
        }

        protected override CommandResult RunCommand()
        {
            // The visual state is reset before the session is checked, so it happens even when
            // there is no employee session to sign out.
            OP.DefaultVisualState();

            if (!(CS.EmplSession is null))
            {
                Int64 employeeID = CS.EmplSession.Employee.EmployeeID.Value;
                // Sign-out is raised as coming from the system with tender media number 0.
                if (SignOutSupport(OP, employeeID, 0, OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.System).IsCancelled)
                {
                    return CommandResult.Cancelled;
                }

                // Only a completed sign-out moves the transaction to NewTransInit. A cancelled
                // preview leaves the state untouched.
                TransState = ETransState.NewTransInit;
                return CommandResult.Success;
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Signs out the employee in the check session. employeeID and tenderMediaObjectNumber go
        /// only into the event args; the gateway message and log read the session's employee.
        /// </summary>
        public static CommandResult SignOutSupport(OpsProcessor OP, long employeeID, int tenderMediaObjectNumber,
            OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom opsSignOutEventRaisedFrom)
        {
            var previewEventArgs = new OpsSignOutPreviewEventArgs(employeeID, tenderMediaObjectNumber, opsSignOutEventRaisedFrom);

            // Any preview handler can veto sign-out here, before any remote or local state
            // changes.
            if(!OP.RaisePreviewEvents(previewEventArgs))
            {
                return CommandResult.Cancelled;
            }

            // Privileges are read for the session's employee, so the session must still hold an
            // employee at this point.
            DbRolePrivilegeSet rolePrivilegeSet = OP.DataStore.ReadRolePrivilegesByEmployee(OP.CheckSession.EmplSession.Employee.EmployeeID);

            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            // The remote sign-in ID is removed only when online and the role has single sign-in.
            // Offline, the local sign-out goes ahead without notifying the gateway.
            if (!offlineInfo.IsOffline && rolePrivilegeSet.SingleSignIn)
            {
                PostingInterface posting = OP.TransactionState.PostingInterface;
                CGwRemoveSignInId removeSignFromOtherOrg = new CGwRemoveSignInId();
                removeSignFromOtherOrg.mEmployeeDbId = OP.CheckSession.EmplSession.Employee.EmployeeID.Value;
                removeSignFromOtherOrg.mWorkstationDbId = (int)OP.CheckSession.UwsDef.WorkstationID;
                CGwRsp cGwRsp = new CGwRsp();

                PosCoreResult posCoreResult = posting.SendToCheckAndPosting(
                                                                EMsgTypes.OpsRemoveSignInId,
                                                                removeSignFromOtherOrg,
                                                                cGwRsp,
                                                                offlineInfo);

                // A gateway failure aborts sign-out with the employee still signed in locally.
                if (posCoreResult.IsFailed)
                {
                    return new CommandResult(posCoreResult);
                }

            }


            // Logged before the employee is cleared below, since the log reads the session's
            // employee.
            OpsLogger.LogGeneralFlow(() => "SignOut ID=" + OP.CheckSession.EmplSession.Employee.EmployeeID.ToString() +
                                     " Obj=" + OP.CheckSession.EmplSession.Employee.ObjectNumber +
                                     " " + OP.CheckSession.EmplSession.Employee.LastName);
            {
                // The current RVC is captured before the employee is cleared so the comparison
                // below uses the RVC in force during the session.
                RevCtrID     currentRvcId = OP.CurrentWsRvcId;

                OP.EmplSession.Employee = null;
                // The transaction state is pointed back at the now employee-less session so both
                // see the same sign-out.
                OP.CheckSession.TransState.EmployeeSession = OP.EmplSession;

                // Refresh tables for default RVC
                if (currentRvcId != OP.UwsDef.DefaultRevCtrID)
                {
                    // Definitions are reloaded only when the workstation was not already on its
                    // default RVC.
                    OP.RefreshDefinitions(OP.UwsDef.DefaultRevCtrID);
                }

                OP.PopupRvcId = default(RevCtrID);
                // Language falls back to the workstation's configured language ID.
                OP.SetCurrentLanguageId(OP.DataStore, 0, (int)OP.CheckSession.UwsDef.LangID);
                OP.CashManagementData.Clear();

                OP.OpsContext.ClearOpsCheckPreviousData();

                OP.DefaultVisualState();

                TODO.CheckPrintInfoReset();
            }


            // The check summaries are rebuilt from the repository with no filter after the
            // employee is cleared.
            List<CGwCheckSummary> list = OP.CheckInfoRepository.GetFilteredList(null);
            OP.SetCheckSummaries(list, OP.CheckInfoRepository.AllChecks, true);
            OP.OpsContext.DeliveryTakeoutInfo.SignOutActions();

            OP.LastAction = new ActionSignOut(OP.Text);

            // The same args object used for the preview is marked as the post event and raised
            // again, so handlers can match preview and completion.
            previewEventArgs.SetEvent();
            OP.RaiseEvents(previewEventArgs);
            return CommandResult.Success;
        }
}

    internal class TenderMediaNlu : TenderMediaBase
    {
        /// <summary>
        /// Gets a lookup number either from an operator pick list (empty keyboard) or from the
        /// keyboard buffer, then tenders the matching media.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            int number;

            if (KeyboardData.IsEmpty)
            {
                SelectionRequest tenderMediaNluQuery = new SelectionRequest(new SortedList<long, SelectionRequestEntry>());
                tenderMediaNluQuery.Init(OP.Text, ETitlesIds.MediaNLU, EPromptsIds.MediaByNlu);

                // Only media with a nonzero lookup number are listed; none at all is reported as
                // TmedNotFound.
                IEnumerable<DbTenderMedia> nluTmds = ListTmedWithNlu().Values;
                if (nluTmds == null || nluTmds.Count() == 0)
                {
                    return new CommandResult(EErrorIds.TmedNotFound);
                }
               
                SortedList<int, DbTenderMedia> tmdsList = new SortedList<int, DbTenderMedia>();
                foreach (DbTenderMedia tmd in nluTmds)
                {
                    // Media that fail the menu level check are left out of the pick list.
                    if(CheckTmedMenuLevels(tmd).IsSuccess)
                    {
                        if (tmd.Nlu != 0)
                        {
                            // Two media sharing a lookup number produce one entry, the one with
                            // the lower object number. For example, lookup 5 on object numbers 12
                            // and 7 keeps 7.
                            if (!tmdsList.ContainsKey(tmd.Nlu))
                            {
                                tmdsList.Add(tmd.Nlu, tmd);
                            }
                            else
                            {
                                DbTenderMedia oddEntry = tmdsList[tmd.Nlu];
                                if (tmd.ObjectNumber < oddEntry.ObjectNumber)
                                {
                                    tmdsList[tmd.Nlu] = tmd;
                                }
                            }
                        }
                        
                    }
                }

                DbRvcFormatParameter fmt = CS.RvcParm.Format;
                nluTmds = tmdsList.Values;
                if (fmt.HelpSort == 1)
                {
                    // HelpSort 1 orders the pick list by name in the current language and 2 by
                    // lookup number. Any other value keeps the lookup-keyed list set above,
                    // which the list from ListTmedWithNlu, keyed by object number, is not.
                    nluTmds = tmdsList.Values.OrderBy(tmd => tmd.Name.GetString(CS.CurrentLangId)).ToList();
                }
                else if (fmt.HelpSort == 2)
                {
                    // Orders by lookup number as a list, the same order the lookup-keyed list
                    // already has.
                    nluTmds = tmdsList.Values.OrderBy(tmd => tmd.Nlu).ToList();
                }

                // Whatever HelpSort is, nluTmds here holds only the de-duplicated entries that
                // passed the menu level check.
                foreach (DbTenderMedia nluTmd in nluTmds)
                {
                    tenderMediaNluQuery.Add(nluTmd.Nlu, nluTmd.Name);
                }
                // Every candidate may have failed the menu level check, leaving nothing to show.
                if(tenderMediaNluQuery.Entries.Count == 0)
                {
                    return new CommandResult(EErrorIds.TmedNotFound);
                }

                OP.RunRequest(tenderMediaNluQuery);
                // No selection means the operator backed out, which is reported as a cancel rather
                // than an error.
                if (tenderMediaNluQuery.SelectedEntry == null)
                {
                    return CommandResult.Cancelled;
                }
 
                number = (int)tenderMediaNluQuery.SelectedEntry.Number;
            }
            else    // just read what's in the keyboard buffer
            {
                // Keyboard input must lie between 1 and 999999999. The buffer is cleared either
                // way, and a bad read returns the reader's own result.
                if (KeyboardData.Read(out number, 1, 999999999, OP.OpsNumberFormatInfo))
                {
                    KeyboardData.Clear();
                }
                else
                {
                    KeyboardData.Clear();
                    return KeyboardData.LastReadResult;
                }
            }



            // A zero lookup number is rejected from either input path.
            if (number == 0)
            {
                return new CommandResult(EErrorIds.InvalidNluNbr);
            }

            TenderInfo tenderMediaInfo = new TenderInfo();

            CommandResult rslt = ReadTmedByNLU(number, tenderMediaInfo);
            if (rslt.IsFailed)
            {
                return rslt;
            }

            rslt = BaseRunCommand(tenderMediaInfo);

            // The operator pop-up check runs whatever BaseRunCommand returned.
            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.TenderMedia, tenderMediaInfo.ObjectNumber);

            return rslt;
        }



        /// <summary>
        /// Several media can share a lookup number. The first by ascending object number that
        /// passes the menu level check is used.
        /// </summary>
        private CommandResult ReadTmedByNLU(int nluNumber, TenderInfo tmedInfo)
        {
            List<DbTenderMedia> nluTmediaList = DS.ReadTenderMediaByNlu(nluNumber);
            // A null list is a read failure and carries the data store result. An empty list falls
            // through to a plain TmedNotFound.
            if (nluTmediaList == null)
            {
                return new CommandResult(EErrorIds.TmedNotFound, DS.LastDataStoreResult);
            }

            SortedDictionary<int, DbTenderMedia> TmediaSorted = new SortedDictionary<int, DbTenderMedia>();
            foreach (DbTenderMedia nluTmed in nluTmediaList)
            {
                // Duplicate object numbers collapse to the last one read.
                TmediaSorted[nluTmed.ObjectNumber] = nluTmed;
            }

            foreach (DbTenderMedia tmed in TmediaSorted.Values)
            {
                if(CheckTmedMenuLevels(tmed).IsSuccess)
                {
                    tmedInfo.TmedDef = tmed;
                    tmedInfo.ObjectNumber = tmedInfo.TmedDef.ObjectNumber;
                    // A charged tip number of 0 means there is no charged-tip service to attach.
                    if (tmedInfo.TmedDef.ChargedTipNumber != 0)
                    {
                        tmedInfo.SetChargeTipServiceDef(tmedInfo.TmedDef.ChargedTipNumber, DS);
                    }
                    return CommandResult.Success;
                }
            }
            return new CommandResult(EErrorIds.TmedNotFound);
        }
       /// <summary>
       /// Returns media with a nonzero lookup number, keyed and ordered by object number.
       /// SortedList.Add throws if two media share an object number.
       /// </summary>
       private SortedList<int, DbTenderMedia> ListTmedWithNlu()
        {
            SortedList<int, DbTenderMedia> sortedNluTmds = new SortedList<int, DbTenderMedia>();
            foreach (var tmd in DS.ReadAllTenderMedia())
            {
                if (tmd.Nlu != 0)
                {
                    sortedNluTmds.Add(tmd.ObjectNumber, tmd);
                }

            }
            return sortedNluTmds;
        }
    }

    /// <summary>
    /// Handles the finalize operation for an item of tender media.
    /// </summary>
    internal class TenderMedia : TenderMediaBase
    {

        protected override CommandResult ValidateCommandNumber()
        {
            // Command numbers outside 1..999999999 are rejected before RunCommand casts the number
            // to int.
            return ValidateNumberRange(1, 999999999, EErrorIds.NegativeTenderMediumNumber);
        }

        protected override CommandResult RunCommand()
        {
            int number = (int)this.InitiatingCommand.Number;

            TenderInfo tenderMediaInfo = new TenderInfo();

            CommandResult rslt = ReadTmedByNumber(number, tenderMediaInfo);
            if (rslt.IsFailed)
            {
                return rslt;
            }

            rslt = BaseRunCommand(tenderMediaInfo);

            // Unlike the lookup-number handler, the operator pop-up check happens only after a
            // successful tender.
            if (rslt.IsSuccess)
            {
                OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.TenderMedia, tenderMediaInfo.ObjectNumber);
            }

            return rslt;
        }

        private CommandResult ReadTmedByNumber(int tmedNumber, TenderInfo tmedInfo)
        {
            tmedInfo.TmedDef = DS.ReadTenderMediaByNum(tmedNumber);

            if (tmedInfo.TmedDef == null)
            {
                return new CommandResult(EErrorIds.TmedNotFound, DS.LastDataStoreResult);
            }

            // A media that sends the order is refused while waste is active on the guest check.
            if(tmedInfo.TmedDef.SendOrder && CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.NoSendInSuspend);
            }

            tmedInfo.ObjectNumber = tmedInfo.TmedDef.ObjectNumber;

            // The charged-tip service is attached before the menu level check, so it is set on the
            // TenderInfo even when that check fails.
            if (tmedInfo.TmedDef.ChargedTipNumber != 0)
            {
                tmedInfo.SetChargeTipServiceDef(tmedInfo.TmedDef.ChargedTipNumber, DS);
            }

            // Makes sure that each nested parent group of this tender media is visible in our current level path
            return CheckTmedMenuLevels(tmedInfo.TmedDef);
        }
    }
}
