/*
 * Turns keyed-in text into numbers, maps parse errors and range violations to CommandResult
 * errors, and carries workstation and revenue center actions that several commands share. Numeric
 * reads parse through MathUtils and translate its ToIntResult through one of two
 * InterpretToIntResult overloads; for whole numbers they then check an inclusive min and max
 * range. A revenue center switch or lock action updates lock status in the data store, closes the
 * current request and sets the processor's static SwitchedRevenueCenter flag. The remaining
 * helpers fetch translated action messages, run a supervisor privilege check and recount covers
 * for a check.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.LES.EGateway;

namespace Elmetor.Ops
{
    /// <summary>
    /// Contains utility functions that are useful within the Ops namespace. 
    /// </summary>
    class Utility
    {

        /// <summary>
        /// Parse errors are reported before range errors, and both bounds are inclusive. For
        /// example, alpha 150 with min 1 and max 99 parses, fails the max test and returns
        /// VALUE_OUT_OF_RANGE with 1 and 99 as arguments. The parse writes result even when the
        /// range check then fails.
        /// </summary>
        public static CommandResult ReadNumericValue(  string alpha, int min, int max, 
                                                        ref int result, NumberFormatInfo numFmtInfo)
        {
            MathUtils.ToIntResult err = MathUtils.StringToInt32(alpha, out result, numFmtInfo);
            // Passing max lets a TOO_LARGE parse error name the limit in its message.
            CommandResult rc = InterpretToIntResult(err, max);
            if( rc.IsFailed ) return rc;
            if( result > max )
                return new CommandResult(OpsText.EErrorIds.VALUE_OUT_OF_RANGE, 
                                            new object[]{min, max});
            // A value below min gets the same error and arguments as one above max, so the message
            // does not say which bound was crossed.
            if( result < min )
                return new CommandResult(OpsText.EErrorIds.VALUE_OUT_OF_RANGE, 
                                            new object[]{min, max});
            return CommandResult.Success;
        }

        /// <summary>
        /// Same steps as ReadNumericValue, applied to 64-bit values.
        /// </summary>
        public static CommandResult ReadLongNumericValue(string alpha, long min, long max,
                                                    ref long result, NumberFormatInfo numFmtInfo)
        {
            MathUtils.ToIntResult err = MathUtils.StringToInt64(alpha, out result, numFmtInfo);
            CommandResult rc = InterpretToIntResult(err, max);
            if (rc.IsFailed) return rc;
            if (result > max)
                return new CommandResult(OpsText.EErrorIds.VALUE_OUT_OF_RANGE,
                                            new object[] { min, max });
            if (result < min)
                return new CommandResult(OpsText.EErrorIds.VALUE_OUT_OF_RANGE,
                                            new object[] { min, max });
            return CommandResult.Success;
        }
        /// <summary>
        /// Use this to read integer decimal values.  Do not request more decimals than you intend to store.
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="result"></param>
        /// <param name="numFmtInfo"></param>
        /// <returns></returns>
        public static CommandResult ReadDecimalValue(   string alpha, 
                                                        ref decimal result, NumberFormatInfo numFmtInfo)
        {
            decimal value;
            MathUtils.ToIntResult err = MathUtils.StringToDecimal(alpha, out value, numFmtInfo);
            // The one-argument overload is used, so a TOO_LARGE parse reports too many digits
            // rather than a maximum.
            CommandResult rc = InterpretToIntResult( err );            
            // result is overwritten with the parsed value whether or not rc reports a failure, so
            // check rc before using it.
            result = value;
            return rc;
        }

        /// <summary>
        /// Use this to read decimal values with a forced number of decimal points.  Any extra digits truncate.
        /// </summary>
        /// <param name="alpha"></param>
        /// <param name="decimalPlaces"></param>
        /// <param name="result"></param>
        /// <param name="numFmtInfo"></param>
        /// <returns></returns>
        public static CommandResult ReadCurrencyValue(  string alpha, int decimalPlaces, 
                                                        ref decimal result, NumberFormatInfo numFmtInfo)
        {
            decimal value;
            MathUtils.ToIntResult err = MathUtils.StringToCurrency(alpha, out value, decimalPlaces, numFmtInfo);
            CommandResult rc = InterpretToIntResult( err );            
            // As in ReadDecimalValue, result is set even on failure.
            result = value;
            return rc;
        }

        /// <summary>
        /// Only three parse outcomes become errors; any other ToIntResult value is treated as
        /// success.
        /// </summary>
        static CommandResult InterpretToIntResult(  MathUtils.ToIntResult rc, long max)
        {
            switch( rc )
            {
                case MathUtils.ToIntResult.INVALID_CHARACTER:
                    return new CommandResult(OpsText.EErrorIds.INPUT_IS_NOT_ALLOWED);
                case MathUtils.ToIntResult.ENDED_WITH_PUNCTUATION:
                    return new CommandResult(OpsText.EErrorIds.INPUT_HAS_ENDING_PUNCTUATION);
                case MathUtils.ToIntResult.TOO_LARGE:
                    return new CommandResult(OpsText.EErrorIds.INTERPRETED_VALUE_EXCEEDS_MAXIMUM, max );
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Differs from the overload above only for TOO_LARGE, which here reports too many digits
        /// with no limit attached.
        /// </summary>
        static CommandResult InterpretToIntResult(  MathUtils.ToIntResult rc )
        {
            switch( rc )
            {
                case MathUtils.ToIntResult.INVALID_CHARACTER:
                    return new CommandResult(OpsText.EErrorIds.INPUT_IS_NOT_ALLOWED);
                case MathUtils.ToIntResult.ENDED_WITH_PUNCTUATION:
                    return new CommandResult( OpsText.EErrorIds.INPUT_HAS_ENDING_PUNCTUATION );
                case MathUtils.ToIntResult.TOO_LARGE:
                    return new CommandResult( OpsText.EErrorIds.TOO_MANY_DIGITS_ENTERED );
            }
            return CommandResult.Success;
        }

        #region Work common to any command but specifically used only by some commands.
        
        /// <summary>
        /// Data connection is always closed prior to queueing this command.
        /// </summary>
        /// <param name="OpsContext"></param>
        public static void SwitchRvc( OpsContext OpsContext )
        {
            // The sign-in prompt is requested by queueing a SignInRvcPrompt command on the
            // processor rather than being shown here.
            OpsCommand command = new OpsCommand();
            command.Command = OpsCommandType.SignInRvcPrompt;
            OpsContext.OpsProcessor.QueueCommand(command);
        }

        public static void GetWorkstationActions(OpsContext OpsContext, short notificationType)
        {
            Dictionary<short, String> actions = OpsContext.OpsProcessor.DataStore.GetWorkstationActions(OpsContext.WorkstationID, notificationType);
            // Every returned action is handled in turn, so a result holding both keys runs both
            // cases; other keys are ignored.
            foreach (KeyValuePair<short, String> action in actions)
            {
                switch (action.Key)
                {
                    //RevenueCenterSwitch   74
                    case 74:
                        {
                            //To avoid Multiple logouts in most of the scenario
                            SimphonyUtilities.ThreadTracker.Exit("RunOpsLockScreenThread", 1000);
                            // The lock status is written with no list, isLocked false and the
                            // all-revenue-centers query for this workstation before the request is
                            // closed and the static flag is set, which every OpsProcessor sees
                            // alike.
                            OpsContext.OpsProcessor.DataStore.UpdateLockUnlockStatus(OpsContext.WorkstationID, null, false, QueryIndex.SetWorkstationLockUnlockStatusAllRevenueCenters);
                            OpsContext.CloseCurrentRequest();
                            OpsProcessor.SwitchedRevenueCenter = true;
                            break;
                        }
                    //RevenueCenterLock 76
                    case 76:
                        {
                            //To avoid Multiple logouts in most of the scenarios
                            SimphonyUtilities.ThreadTracker.Exit("RunOpsLockScreenRevenueCenterThread", 1000);
                            // isLocked is false here, and action.Value is passed as recLogicId, so
                            // the revenue center update runs only when the action carries a
                            // non-empty value.
                            ManageRevenueCenterLockUnlock(OpsContext.OpsProcessor, action.Value, false, QueryIndex.SetLockUnlockStatus);
                            OpsContext.CloseCurrentRequest();
                            OpsProcessor.SwitchedRevenueCenter = true;
                            break;
                        }
                    default :
                        break;
                }
            }
        }

        /// <summary>
        /// Manage the Revenue Center Locking and Unlocking
        /// </summary>
        /// <param name="OpsProcessor"></param>
        /// <param name="recLogicId"></param>
        /// <param name="queryIndex"></param>
        /// <param name="isLocked"></param>
        public static List<String> ManageRevenueCenterLockUnlock( OpsProcessor OpsProcessor, String recLogicId, bool isLocked, QueryIndex queryIndex)
        {
            PosCoreResult result;
            // Stays null, and is returned as null, when recLogicId is null or empty or when the
            // CAPS read gives no status list.
            List<String> recLogicIDList = null;
            // Check the revenuecenter is Empty or Null  
            if (!String.IsNullOrEmpty(recLogicId))
            {
                    // Worstation RVC Lock / Unlock READ SRQ
                    result = RequestWorkstationAction.ReadWorkstationDataFromCAPS(new WorkstationActionDataStruc { ActionCommand = "ReadRVC" }, OpsProcessor);
                    if (result != null && result.Data != null && ((Elmetor.TotalsPosting.CGwGetWorstationRvcStatusRsp)result.Data).WorstationRvcStatusList != null)
                    {
                        // The ids come from the CAPS response, one per status entry; recLogicId
                        // itself is only tested for being empty.
                        recLogicIDList = new List<String>();
                        foreach (Elmetor.TotalsPosting.CGwGetWorstationRvcStatusData rvc in ((Elmetor.TotalsPosting.CGwGetWorstationRvcStatusRsp)result.Data).WorstationRvcStatusList)
                        {
                            recLogicIDList.Add(rvc.RvcID.ToString());
                        }
                    }
                                // When there is no any Valid Locked and Unlock RVC, reset the lock Status to Default
                    // as default unlock status is always unlocked
                if (recLogicIDList == null || recLogicIDList.Count == 0)
				 {
                   // isLocked and queryIndex are ignored on this path, and an empty CAPS list
                   // returns an empty list rather than null.
                   OpsProcessor.DataStore.UpdateLockUnlockStatus(0, null, false, QueryIndex.SetLockUnlockStatusAllRevenueCenters);
                }
                else
                {

                    // Locking And Unlocking the RVC with its own Index
                    OpsProcessor.DataStore.UpdateLockUnlockStatus(0, recLogicIDList, isLocked, queryIndex);
                }
            }
            return recLogicIDList;
        }

        /// <summary>
        /// Gets auto execute display message
        /// </summary>
        /// <param name="actionType"></param>
        /// <param name="OpsProcessor"></param>
        /// <returns></returns>
        public static string GetWorkstationControlDescription(WorkstationActionType actionType, OpsProcessor OpsProcessor)
        {
            string desc=string.Empty;
            // Every type not listed below, unlock or otherwise, falls to the default and gets the
            // unlock message; each text is translated into the processor's current language.
            switch (actionType)
            {
                case WorkstationActionType.RevenueCenterLock:
                    {
                        desc = new Elmetor.PosCore.Text.TransTextString(OpsText.EActionIds.CAPS_Lock_Message, OpsProcessor.Text).
                            GetString(OpsProcessor.CurrentLangId);
                        break;
                    }
                case WorkstationActionType.RevenueCenterSwitch:
                    {
                        desc = new Elmetor.PosCore.Text.TransTextString(OpsText.EActionIds.CAPS_Switch_Message, OpsProcessor.Text).
                            GetString(OpsProcessor.CurrentLangId);
                        break;
                    }
                case WorkstationActionType.WorkstationLock:
                    {
                        desc = new Elmetor.PosCore.Text.TransTextString(OpsText.EActionIds.CAPS_Workstation_Lock_Message, OpsProcessor.Text).
                            GetString(OpsProcessor.CurrentLangId);
                        break;
                    }
                default:
                    {
                        desc = new Elmetor.PosCore.Text.TransTextString(OpsText.EActionIds.CAPS_Unlock_Message, OpsProcessor.Text).
                            GetString(OpsProcessor.CurrentLangId);
                        
                        break;
                    }
            }
            return desc;
        }

        public static bool IsValidSupervisorPrivileges(OpsProcessor OpsProcessor)
        {
            DbEmployee employee;
            // The employee found by the check is discarded and only the yes or no answer is
            // returned; CheckEmployeeSupervisorPriv is given ACCESS_DENIED as its error id.
            bool isSupevisor = OpsProcessor.CheckEmployeeSupervisorPriv(new SupervisorPrivileges[]{SupervisorPrivileges.Tender_Edit_Close
                                                                                                , SupervisorPrivileges.Tender_Edit_Open}
                                                                             , OpsText.EAuthorizationIds.AuthorizationBieldForOrderingMode
                                                                             , out employee, OpsText.EErrorIds.ACCESS_DENIED);
            return isSupevisor;
        }

        public static void SetMemoCheckGuestCount(CheckSession cs)
        {
            // The split check and item exist only to run the cover count and are dropped when this
            // method returns, so the only effect is whatever GetNumbeOfCoversForTheSplitCheck
            // writes through the session.
            SplitCheck sc = new SplitCheck(cs, SplitType.SeatFilter);
            SplitCheckItem sci = new SplitCheckItem();
            sci.CS = cs;
            sc.GetNumbeOfCoversForTheSplitCheck(sci, true); // The boolean is to set the Covers Unconditionally

        }
        #endregion Work common to any command but specifically used only by some commands.

    }
}
