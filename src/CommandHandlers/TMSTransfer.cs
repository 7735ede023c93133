/*
 * Moves an open check from one dining table to another and reports the move to the TMS interface.
 * RunCommand prompts for the pickup table, reads its open checks, narrows them to one group when
 * several groups exist, lets the user pick a check and then asks for a different destination
 * table. When FidelioInterface() is true, it fetches the check, attaches it to the destination
 * through MoveCheck and writes the header back through SaveCheck; failures after the fetch call
 * AbortCheckPickup. AddMessageFields reads m_tbl, which the destination prompt fills, and m_chk,
 * which the check fetch fills.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.LES.Interface;
using Elmetor.Ops.Communications;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Posting;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    
    internal class TMSTransfer : TMSCommandHandler
    {
        /// <summary>
        /// Destination table, filled by the second table prompt and used by MoveCheck and
        /// AddMessageFields.
        /// </summary>
        protected DbDiningTable     m_tbl;
        /// <summary>
        /// Fetched check, filled by GetCheckFromDatabase and used by SaveCheck, AbortCheckPickup
        /// and AddMessageFields.
        /// </summary>
        protected CGwCheck          m_chk;
        
        //****************************************************
        public TMSTransfer() : base()
        {
            m_strMsg = "TTU_REQ";
            m_strResponse = "TTU_RSP";
        }

        //****************************************************
        protected override void AddMessageFields(InterfaceDefinition ifDef, StringBuilder sb)
        {
            // Only the last four digits are sent, zero padded: check 12345 gives 2345.
            sb.AppendFormat("{0:D4}{1}", m_chk.total.CheckNumber % 10000, FS); //CheckNO
            // Only the last three digits are sent: revenue center 1234 gives 234.
            sb.AppendFormat("{0:D3}{1}", CS.RvcConfig.ObjectNumber % 1000, FS); //Source Rvc
            sb.AppendFormat("{0}{1}", FormatTable(m_tbl), FS); //Table Object Number
            sb.Append(FormatGuid(m_chk.total.Guid));
        }

        protected override CommandResult AllowCommand()
        {
            // The command is refused while a transaction is active on the current check.
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                return new CommandResult(EErrorIds.CHK_TRANSACTION_ACTIVE);
            }
            
            return base.AllowCommand();
        }

        protected override CommandResult RunCommand()
        {
            int                             nGroup;

            InterfaceDefinition ifDef = ValidInterface();
            if (ifDef == null)
            {
                return new CommandResult(EErrorIds.TMS_INTERFACE_NOT_IMPLEMENTED);
            }

            // get the table to pick up checks from...
            KeyboardData.Clear();
            int                         pickupTableNumber;
            DbDiningTable               pickupTable;
            // Cancelling the pickup-table prompt cancels the whole command without an error.
            if (!GetTableNumber(out pickupTableNumber, out pickupTable, ETitlesIds.TMS_TRANSFER, EPromptsIds.CURRENT_TABLE_NUMBER))
            {
                return CommandResult.Cancelled;
            }

            // get all the checks at the pickup table...
            List<CGwCheckTotal>         listChecks;
            // Reads the open checks at the pickup table; a read failure ends the command with that
            // failure.
            CommandResult               result = GetCheckList(pickupTable, out listChecks);
            if (result.IsFailed)
            {
                return result;
            }
            // A table with no open checks ends the command with the no-checks error.
            if (listChecks == null || listChecks.Count == 0)
            {
                return new CommandResult(EErrorIds.CANT_CANCEL_NO_CHECKS);
            }
            // Checks are bucketed by GroupNum in a SortedList, so the group keys are ascending.
            // The group prompt appears only when two or more groups exist; with a single group,
            // every check stays in the list.
            if (listChecks.Count>1)
            {
                SortedList<int, List<CGwCheckTotal>> groups= new SortedList<int, List<CGwCheckTotal>>();
                foreach (CGwCheckTotal ttl in listChecks)
                {
                    if (!groups.ContainsKey(ttl.GroupNum))
                    {
                        groups.Add(ttl.GroupNum, new List<CGwCheckTotal>());
                    }
                    groups[ttl.GroupNum].Add(ttl);
                }
                if (groups.Count > 1)
                {
                    if (!GetGroupNumber(out nGroup, groups.Keys))
                    {
                        return CommandResult.Cancelled;
                    }
                    // GetGroupNumber returns true only for a number that is a key of groups, so
                    // this lookup always finds the group.
                    listChecks = groups[nGroup];
                }
            }

            // ask the user which check to pick up...
            CGwCheckSummary             pickupSum = new CGwCheckSummary();
            int                         nIndex = 0;
            // The pickup confirmation is shown unless the NoConfirmPickupChk setting is on.
            result = PickUpCheckUtils.SelectCheck(this, ETitlesIds.TMS_TRANSFER, 
                                                    !CS.RvcParm.Confirm.NoConfirmPickupChk,
                                                    ref pickupSum, ref nIndex, listChecks);
            if (result.IsFailed)
            {
                return result;
            }

            // get the table to pick up the check and move it to...
            int                         tableNumber;
            // A destination number equal to the pickup table number cancels the command instead of
            // showing an error.
            if (!GetTableNumber(out tableNumber, out m_tbl, ETitlesIds.TMS_TRANSFER, EPromptsIds.ENTER_NEW_TABLE_NUM_TO) ||
                pickupTableNumber==tableNumber)
            {
                return CommandResult.Cancelled;
            }

            // get the check...
            if (FidelioInterface())
            {
                bool                        fCheckIsOpen;
                bool                        fAllowMultipleGroups;
                CLogger                     logger;
                // The logger returned by the fetch is ended with the fetch result before that
                // result is checked.
                result = PickUpCheckUtils.GetCheckFromDatabase(this, pickupSum.mGuid.ToString(), out m_chk, out fCheckIsOpen, out fAllowMultipleGroups, out logger, true);
                logger.End(result);
                if (result.IsFailed)
                {
                    return result;
                }
                // Each of the two flags returned by the fetch selects one BitUtils.SetBit call on
                // the check status, which SaveCheck sends later.
                if (fCheckIsOpen)
                {
                    BitUtils.SetBit(m_chk.total.Status, 23);
                }
                if (fAllowMultipleGroups)
                {
                    BitUtils.SetBit(m_chk.total.Status, 2);
                }

                // Creating a new group needs both the multiple-checks-per-table setting and the
                // employee's MultipleGroups privilege.
                bool                            fCanCreateMultipleGroups = !CS.RvcParm.Confirm.OnlyOneChkAtTbl && 
                                                                            CS.EmplSession.RolePrivileges.MultipleGroups;
                result = MoveCheck(fCanCreateMultipleGroups, pickupSum.mGuid.ToString(), out nGroup);
                // A zero group means the move needed a new group that could not be created. The
                // move is retried with group creation forced only after the group-transfer
                // authorization passes; a refused authorization undoes the pickup.
                if (result.IsSuccess && nGroup == 0)
                {
                    if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.CourseControlForceGroup, EAuthorizationIds.GROUP_TRANSFER))
                    {
                        AbortCheckPickup();
                        return CommandResult.Cancelled;
                    }
                    result = MoveCheck(true, pickupSum.mGuid.ToString(), out nGroup);
                }
                
                if (result.IsFailed)
                {
                    AbortCheckPickup();
                    return result;
                }

                // write the tray back out to the database...
                if (!SaveCheck())
                {
                    // SaveCheck has already logged the failure and aborted the pickup, so only
                    // Cancelled is returned here.
                    return CommandResult.Cancelled;
                }
            }

            // send the status message interface...
            SendMessage(pickupTable, ifDef, false);
                
            // The TMS message is sent for the pickup table before success is returned.
            return CommandResult.Success;
        }

        //*******************************************
        protected CommandResult GetCheckList(DbDiningTable tbl, 
                                             out List<CGwCheckTotal> listChecks)
        {
            // Reads the open checks at the given table for this workstation and revenue center,
            // showing the refreshing prompt for the duration of the read.
            AppOfflineInfo  info = new AppOfflineInfo(OP);
            ReadCheckParameters readCheckParameters = new ReadCheckParameters();
            readCheckParameters.WorkstationId = CS.UwsDef.WorkstationID;
            readCheckParameters.RvcDbId = CS.RvcConfig.RevCtrID;
            readCheckParameters.TableDbId = tbl.DiningTableID;
            readCheckParameters.IsOpenCheck = true;

            OP.SetPromptArea(EPromptsIds.REFRESHING);
            PosCoreResult       result = Elmetor.PosCore.Posting.PostTotals.ReadCheckTotals(info, OP.TransactionState.PostingInterface, 
                                                                                           readCheckParameters,
                                                                                           out listChecks);
            OP.SetReadyPrompt();

            // A read failure is wrapped into a CommandResult; on success listChecks may still be
            // empty or null, which the caller checks.
            if (result.IsFailed)
            {
                return new CommandResult(result);
            }
            return CommandResult.Success;
        }

		/// <summary>
		/// Repeats the prompt until the user enters a number from 1 to 99 that is one of the listed
		/// groups, or cancels. Cancelling returns false and leaves nGroup as the prompt's out
		/// value.
		/// </summary>
		protected bool GetGroupNumber(out int nGroup, IList<int> listGroups)
		{
			while (true)
			{
				if (!OP.GetNumberFromKeyboardAreaOrUser(ETitlesIds.TMS_TRANSFER, EPromptsIds.TMS_GET_GROUP, KeyboardData, 1, 99, out nGroup))
				{
					return false;
				}
				if (listGroups.Contains(nGroup))
				{
					break;
				}
				// An out-of-list number shows an error and prompts again.
				OP.ShowError(EErrorIds.TMS_INVALID_GROUP);
			}
			return true;
		}

		/// <summary>
		/// nGroup stays -1 on any failure. It is the positive group number on success, and 0 when a
		/// new group was needed but fCanCreateMultipleGroups was false.
		/// </summary>
		protected CommandResult MoveCheck(bool fCanCreateMultipleGroups, string strGuid, out int nGroup)
		{
			nGroup = -1;

			CGwAddTableToCheckReq req = new CGwAddTableToCheckReq();
            // Whether the table allows several groups comes from configuration, while the
            // permission to create one comes from the caller.
            req.AllowMultipleGroups = !CS.RvcParm.Confirm.OnlyOneChkAtTbl;
            req.DiningTableDbId = (int)m_tbl.DiningTableID;
            req.RvcDbId = (int)CS.RvcConfig.RevCtrID;
            req.UseFirstAvailableGroup = CS.RvcParm.General._1stAvailGrpNum;
            req.CanCreateMultipleGroups = fCanCreateMultipleGroups;
            req.Guid = EGatewayHandlerCommon.ConvertUtils.StringToCGwDruid(strGuid);
            CGwAddTableToCheckRsp rsp = new CGwAddTableToCheckRsp();

            AppOfflineInfo  info = new AppOfflineInfo(OP);
            OP.SetPromptArea(EPromptsIds.REFRESHING);
            PosCoreResult       result = Elmetor.PosCore.Posting.PostTotals.AddTableToCheck(info, 
                                                                                           OP.TransactionState.PostingInterface, 
                                                                                           req, out rsp);
            OP.SetReadyPrompt();

            if (!result.IsSuccess)
            {
				return new CommandResult(result);
            }

			if (rsp.ReturnCode == CGwErrorCode.GWERR_OK)
			{
				// A group number of 0 in an OK response becomes a not-found error, so 0 is left
				// free to signal the case below.
				if (rsp.GroupNum == 0)
				{
					// this is an invalid group number...
					rsp.ReturnCode = CGwErrorCode.GWERR_GUEST_CHK_NOT_FOUND;
				}
				else
				{
					nGroup = rsp.GroupNum;
				}
			}
			else if (rsp.ReturnCode == CGwErrorCode.GWERR_GUEST_CHK_ON_TBL_IN_GROUP && !fCanCreateMultipleGroups)
			{
				// this error means that we could not create the multi-group check...
				// return group = 0 to indicate that error so that the calling function can handle it...
				nGroup = 0;
				// The error is cleared so that the caller sees success together with nGroup 0 and
				// can retry after authorization.
				rsp.ReturnCode = CGwErrorCode.GWERR_OK;
			}

			// Converts the possibly adjusted gateway code into the command result.
			return new CommandResult(PosCoreResult.GwErrorToResult(rsp.ReturnCode));
        }

        /// <summary>
        /// Writes the check's status and the last workstation back to the check header. It returns
        /// true only when posting succeeds; on failure it logs the error and aborts the pickup.
        /// </summary>
        protected bool SaveCheck()
        {
            CGwUpdateCheckHeaderReq     req = new CGwUpdateCheckHeaderReq();
            AppOfflineInfo              info = new AppOfflineInfo(OP);
            CGwRsp                      rsp;
            bool                        fDoingOfflineMsgs;

            req.mGuid                   = m_chk.total.Guid;
            req.mStatus                 = m_chk.total.Status;
            req.mUpdateStatus           = true;
            req.mLastWorkstationID      = (int)OP.UwsDef.WorkstationID;
            req.mUpdateLastWorkstationID= true;
            req.mWorkstationDbId        = 0;

            rsp = new CGwRsp();
            // The posting send is marked as not cancellable by the user.
            info.AppCanCancel = false;

            PosCoreResult       result = CS.TransState.PostingInterface.SendMessage(EMsgTypes.MSG_CMD_CGW_UPDATE_CHECK_HEADER,
                                                                                 req, rsp, info, out fDoingOfflineMsgs);
            if (result.IsFailed)
            {
                OpsLogger.LogAlways(String.Format("TMS Transfer: error saving check [{0}]", result.Id));
                AbortCheckPickup();
            }
            return result.IsSuccess;
        }

        //***********************************************************
        protected CommandResult AbortCheckPickup()
        {
            // Releases the check's open state on the system through CancelCheckOpenOnSystem, with
            // no user cancel. Success maps to Cancelled, and a failure maps to the posting error.
            AppOfflineInfo              info = new AppOfflineInfo(OP);
            info.AppCanCancel = false;
            
            OP.SetPromptArea(EPromptsIds.REFRESHING);
            PosCoreResult       result = Elmetor.PosCore.Posting.PostTotals.CancelCheckOpenOnSystem(info, CS.TransState.PostingInterface, m_chk, 
                                                                                false, CS.UwsDef.WorkstationID);
            OP.SetReadyPrompt();

            if (result.IsSuccess)
            {
                return CommandResult.Cancelled;
            }
            return new CommandResult(result);
        }
    }
}
