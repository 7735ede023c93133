/*
 * Pushes workstation, employee, cashier, menu-item, dining-table, kitchen-display and
 * guest-management changes into the posting layer and keeps this workstation's cached data in
 * step. Most updaters build a request and pass it to WriteToLocalDbAndQueueToPosting, which
 * applies it to the local store through SendLocally and queues the same message for posting only
 * after that succeeds. The caller then reloads the affected cached table and patches the in-memory
 * session objects. Shift methods instead ask posting synchronously, refuse to run offline, and
 * write the returned shift number to the local store. Reservation and wait-list methods call the
 * guest-management data service client directly and turn its result code into a CommandResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Elmetor.CashManagement;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.GMSDataService;
using Elmetor.LES.EGateway;
using Elmetor.LES.EGateway.EGatewayClient;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Communications;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.TableManagement;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.EventNotifications;
using Elmetor.TableManagement;
using Elmetor.TableManagement.Common;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Posting
{
    /// <summary>
    /// Holds only static methods and shares no mutable state between calls; the two
    /// confirmation-number bounds are its only fields.
    /// </summary>
    internal class Update
    {
        /// <summary>
        /// Lower bound of the confirmation-number range used by FormConfirmationNumber. Together
        /// with maxConfirmationNumber it gives a modulus of 90000.
        /// </summary>
        private static long minConfirmationNumber = 10000L;
        /// <summary>
        /// Upper bound, inclusive, so confirmation numbers always have five digits when the folded
        /// slot value is non-negative.
        /// </summary>
        private static long maxConfirmationNumber = 99999L;

        /// <summary>
        /// Assigns an employee to one of the workstation's cash drawers. With updateLocalOnly the
        /// request is written to the local store only: it is not queued, the workstation file is
        /// not reloaded and CS is not patched. Otherwise it is written and queued, the workstation
        /// file is reloaded and the session's drawer employee is set. The drawer index is narrowed
        /// to short for the request.
        /// </summary>
        internal static CommandResult UpdateUwsCashDrawer(OpsProcessor OP, int drawerNumber, EmployeeID employeeId, Elmetor.Ops.State.CheckSession CS, bool updateLocalOnly)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateUwsCashDrawerReq req = new CGwUpdateUwsCashDrawerReq();
            req.mCashDrawerIndex = (short)drawerNumber;
            req.mEmployeeDbId = employeeId;
            req.mWorkstationDbId = OP.UwsDef.WorkstationID;
            // Asks the handler not to notify; the queued write also passes
            // notifyOtherWorkstationsImmediately false, so no status event is raised from here.
            req.mDontNotify = true;
            if (updateLocalOnly)
            {
                // The early return leaves CS.UwsDef and the cached workstation records unchanged,
                // so a caller using this path must refresh them itself if it needs the new
                // assignment.
                return WriteToLocalDb(OP, EMsgTypes.MsgCGwUpdateUwsCashDrawer, req);
            }
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwUpdateUwsCashDrawer, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            // The reload runs before the session patch and only after a successful write. A failed
            // write returns above with neither the cache nor the session touched.
            DbWorkstation.ReloadFile(OP.DataStore);
            // Only drawer number 1 maps to the first slot. Any other value, such as 0 or 3, writes
            // CashDrwrEmpl2ID.
            if (drawerNumber == 1)
            {
                CS.UwsDef.CashDrwrEmpl1ID = employeeId;
            }
            else
            {
                CS.UwsDef.CashDrwrEmpl2ID = employeeId;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Sets the cashier object number on the workstation. The workstation id is taken from the
        /// session's UwsDef, not OP.UwsDef. On success the workstation file is reloaded and the
        /// session copy is updated to match.
        /// </summary>
        internal static CommandResult UpdateUwsCashier(OpsProcessor OP, int cashierNumber, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateUwsCashierReq req = new CGwUpdateUwsCashierReq();
            req.mCashierObj = cashierNumber;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwUpdateUwsCashier, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbWorkstation.ReloadFile(OP.DataStore);
            // Patched by hand after the reload so the session sees the new cashier without
            // rebuilding UwsDef.
            CS.UwsDef.CashierNumber = cashierNumber;
            return CommandResult.Success;
        }

        /// <summary>
        /// Links an employee to a cashier record for a given revenue-centre hierarchy id, then
        /// reloads the operator file.
        /// </summary>
        internal static CommandResult UpdateEmplCashier(OpsProcessor OP, EmployeeID employeeId, CashierID cashierId, HierStrucID rvcHierStrucId, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateEmplCashierReq req = new CGwUpdateEmplCashierReq();
            req.mCashierDbId = cashierId;
            req.mEmployeeDbId = employeeId;
            req.mRvcHierStrucId = rvcHierStrucId;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwUpdateEmplCashier, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbOperator.ReloadFile(OP.DataStore);
            // The operator object is patched only while an operator is active in this session.
            // Otherwise the reloaded file alone carries the change.
            if (CS.EmplSession.OperatorActive)
            {
                CS.EmplSession.Operator.CashierID = cashierId;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Moves an employee to another revenue centre. The employee id comes in as a raw long
        /// rather than an EmployeeID. This reloads the employee instance, not the whole employee
        /// file.
        /// </summary>
        internal static CommandResult UpdateEmployeeRvc(OpsProcessor OP, long employeeId, RevCtrID rvcId, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateEmplRvcReq req = new CGwUpdateEmplRvcReq();
            req.mEmployeeDbId = employeeId;
            req.mRevCtrDbId = rvcId;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwUpdateEmplRvc, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadInstance(OP.DataStore);
            // Both the employee session and its employee may be null here, for example when no one
            // is signed in, and then only the store and cache change.
            if (CS.EmplSession != null && CS.EmplSession.Employee != null)
            {
                CS.EmplSession.Employee.RevCtrID = rvcId;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Sets or clears the bank-declared flag for an employee, writes and queues it, reloads the
        /// employee instance and mirrors the flag into the session employee.
        /// </summary>
        internal static CommandResult UpdateEmplBank(OpsProcessor OP, EmployeeID employeeId, bool state, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwSetEmplBankDeclaredReq req = new CGwSetEmplBankDeclaredReq();
            req.mBankDeclared = state;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mEmployeeDbId = employeeId;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwSetEmplBankDeclared, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadInstance(OP.DataStore);
            // Requires CS.EmplSession.Employee to be set. There is no null guard on this path,
            // unlike UpdateEmployeeRvc.
            CS.EmplSession.Employee.BankDeclared = state;
            return CommandResult.Success;
        }
        /// <summary>
        /// Restores the menu-item count for a detail using its own SalesCount, and also for each of
        /// its combo sides and condiments.
        /// </summary>
        public static void RestoreMiSpecialCountPlusChildren(OpsProcessor op, DbMenuItemDetail dtl)
        {
            RestoreMiSpecialCount(op, dtl, dtl.SalesCount, restoreChildrenCount: true);
        }

        /// <summary>
        /// Gives back sold quantities to a menu item's tracked count, and optionally to its
        /// children. Nothing happens in training mode or when the parent detail is a void or a
        /// return. The parent uses the supplied count, while each child always uses its own
        /// SalesCount.
        /// </summary>
        public static void RestoreMiSpecialCount(OpsProcessor op, DbMenuItemDetail dtl, int count, bool restoreChildrenCount)
        {
            // Because void parents are rejected here, the void branch in
            // RestoreMiSpecialCountInternal can only be reached by combo sides or condiments.
            if (!op.CheckSession.TransState.TrainingModeActive && !dtl.Void && !dtl.Return)
            {
                RestoreMiSpecialCountInternal(op, dtl, count);
                if (restoreChildrenCount)
                {
                    // Children are restored one by one and no result is collected, so a failure on
                    // one child does not stop the others.
                    foreach (DbMenuItemDetail comboSide in dtl.ComboSides)
                    {
                        RestoreMiSpecialCountInternal(op, comboSide, comboSide.SalesCount);
                    }
                    foreach (DbMenuItemDetail condiment in dtl.Condiments)
                    {
                        RestoreMiSpecialCountInternal(op, condiment, condiment.SalesCount);
                    }
                }
            }
        }

        /// <summary>
        /// Reverses a detail's contribution to its menu item's availability count. It skips details
        /// whose CheckMiAvail flag is off, then sends the negated count through
        /// UpdateMiSpecialCount. When that succeeds, the item's displayed availability status is
        /// refreshed.
        /// </summary>
        private static void RestoreMiSpecialCountInternal(OpsProcessor op, DbMenuItemDetail dtl, int count)
        {
            if (!dtl.CheckMiAvail)
            {
                return;
            }
            // The count is negated so that it reverses the original order. For example, SalesCount
            // 2 becomes -2 as the order count.
            count = -count;
            // A void detail flips the negated count back. A void child with SalesCount 2 therefore
            // sends +2. A non-positive SalesCount gives a count of zero or more, which this branch
            // leaves unchanged.
            if (dtl.Void && count < 0)
            {
                count = -count;
            }
            int itemsRemaining = 0;
            // The definition is resolved for this workstation's current revenue centre, so items
            // with per-RVC definitions update the right record.
            DbMenuItemDefinition dbMenuItemDefinition = dtl.GetDbMenuItemDefinition(op.DataStore, (int)op.CurrentWsRvcId);
            // The remaining count from the update is not used here. Only success triggers the
            // status refresh.
            if (UpdateMiSpecialCount(op, dbMenuItemDefinition, count, out itemsRemaining).IsSuccess)
            {
                MenuItemSummaryEntry menuItemSummaryEntry = new MenuItemSummaryEntry(dbMenuItemDefinition);
                MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(menuItemSummaryEntry, op);
            }
        }

        /// <summary>
        /// Restores a count directly against a definition. Zero or negative counts are ignored. A
        /// positive count is negated before being sent, so 3 becomes an order count of -3.
        /// </summary>
        internal static void RestoreMiSpecialCount(OpsProcessor op, DbMenuItemDefinition miDef, int count)
        {
            if (count <= 0)
            {
                return;
            }
            count = -count;
            int itemsRemaining = 0;
            if (UpdateMiSpecialCount(op, miDef, count, out itemsRemaining).IsSuccess)
            {
                MenuItemSummaryEntry menuItemSummaryEntry = new MenuItemSummaryEntry(miDef);
                MenuItemAvailabilityFunctions.UpdateOneMenuItemStatus(menuItemSummaryEntry, op);
            }
        }

        /// <summary>
        /// Applies an order count to a menu item's tracked availability and reports how many
        /// remain. A null definition fails. An item without availability checking succeeds at once
        /// with itemsRemaining 0 and sends nothing. Online, posting decides the remaining count and
        /// the local availability copy is updated. Offline, the posting interface's local check is
        /// used instead. On success either way, miDef.SpecialCount holds the new remaining count.
        /// </summary>
        internal static CommandResult UpdateMiSpecialCount(OpsProcessor OP, DbMenuItemDefinition miDef, int count, out int itemsRemaining)
        {
            itemsRemaining = 0;
            if (miDef == null)
            {
                return CommandResult.Failure;
            }
            if (miDef.CheckAvailability)
            {
                PostingInterface postingInterface = OP.TransactionState.PostingInterface;
                itemsRemaining = 0;
                // The offline state is sampled once and decides which branch runs, so a change in
                // connectivity during the call does not switch branches.
                AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
                PosCoreResult posCoreResult;
                if (!appOfflineInfo.IsOffline)
                {
                    CGwCheckMenuItemAvailableReq req = new CGwCheckMenuItemAvailableReq();
                    req.mMenuItemDbId = miDef.MenuItemDefID;
                    // The count is narrowed to short, so values outside -32768 to 32767 wrap.
                    // Negative counts come from the restore paths above.
                    req.mOrderCount = (short)count;
                    req.mWorkstationDbId = OP.UwsDef.WorkstationID;
                    req.mDontNotify = false;
                    CGwCheckMenuItemAvailableRsp rsp = new CGwCheckMenuItemAvailableRsp();
                    // A failed send returns the posting result unchanged, and SpecialCount keeps
                    // its old value.
                    posCoreResult = postingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwCheckMenuItemAvailable, req, rsp, appOfflineInfo);
                    if (posCoreResult.IsFailed)
                    {
                        return new CommandResult(posCoreResult);
                    }
                    if (rsp == null)
                    {
                        return new CommandResult(new PosCoreResult(EPosCoreResultIds.ErrorMessageResponseFailed));
                    }
                    // itemsRemaining is taken from the response before the return code is checked,
                    // so a caller still sees posting's remaining count when the order is rejected.
                    itemsRemaining = rsp.mRemainingCount;
                    // A non-zero gateway return code is mapped through GwErrorToResult. The local
                    // availability copy and SpecialCount are then left unchanged.
                    if (rsp.mReturnCode != 0)
                    {
                        return new CommandResult(PosCoreResult.GwErrorToResult(rsp.mReturnCode));
                    }
                    // Mirrors posting's answer into the posting interface's availability data for
                    // this workstation, together with the item's out-of-item and check flags.
                    postingInterface.UpdateMenuItemAvailability(miDef.MenuItemDefID, itemsRemaining, miDef.OutOfMenuItem, miDef.CheckAvailability, OP.UwsDef.WorkstationID);
                }
                else
                {
                    // Offline path: the posting interface checks availability itself and fills
                    // itemsRemaining. Its result decides success just as the online send does.
                    posCoreResult = postingInterface.CheckMenuItemAvailable(miDef.MenuItemDefID, count, out itemsRemaining, OP.UwsDef.WorkstationID);
                }
                if (posCoreResult.IsSuccess)
                {
                    // Reached on the online path only after a successful send with a zero return
                    // code, and on the offline path when the local check succeeds.
                    miDef.SpecialCount = itemsRemaining;
                }
                return new CommandResult(posCoreResult);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Changes an employee PIN. The old, current and new values are sent together and the local
        /// handler applies the change. After a successful write and queue the whole employee file
        /// is reloaded and the write result is returned.
        /// </summary>
        internal static CommandResult UpdateEmployeePIN(OpsProcessor OP, EmployeeID employeeId, string oldPIN, string PIN, string newPIN, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateEmployeePinReq req = new CGwUpdateEmployeePinReq();
            req.mEmployeeDbId = employeeId.Value;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mOldEmployeePin = oldPIN;
            req.mEmployeePin = PIN;
            req.mNewEmployeePin = newPIN;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsUpdateEmployeePin, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Stores up to three fingerprint templates for an employee. Each DataLength field is set
        /// only for a non-null, non-empty array, so missing templates leave their length at the
        /// request's default. The write notifies other workstations immediately and the employee
        /// file is reloaded afterwards.
        /// </summary>
        internal static CommandResult UpdateEmployeeFingerPrint(OpsProcessor OP, EmployeeID employeeId, byte[] fingerPrint1, byte[] fingerPrint2, byte[] fingerPrint3, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateEmployeeFingerReq req = new CGwUpdateEmployeeFingerReq();
            req.mEmployeeDbId = employeeId.Value;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mEmployeeFingerTemplate1 = fingerPrint1;
            req.mEmployeeFingerTemplate2 = fingerPrint2;
            req.mEmployeeFingerTemplate3 = fingerPrint3;
            if (fingerPrint1 != null && fingerPrint1.Length != 0)
            {
                req.DataLength1 = fingerPrint1.Length;
            }
            if (fingerPrint2 != null && fingerPrint2.Length != 0)
            {
                req.DataLength2 = fingerPrint2.Length;
            }
            if (fingerPrint3 != null && fingerPrint3.Length != 0)
            {
                req.DataLength3 = fingerPrint3.Length;
            }
            // Runs on the finished request before it is written, so the local store and the queued
            // message both carry whatever this reset sets.
            FingerPrintReaderUtils.ResetNeurotechTemplateMatchingColumn(req);
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsUpdateEmployeeFinger, req, notifyOtherWorkstationsImmediately: true);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadFile(OP.DataStore);
            return CommandResult.Success;
        }

        /// <summary>
        /// Fetches shift data for the property from posting and fills the caller's list. The call
        /// fails at once when offline. The request carries only the workstation and property
        /// hierarchy ids, so emplInstanceIdList does not narrow it. On failure returnList is left
        /// as it was.
        /// </summary>
        internal static CommandResult ReadEmployeeShifts(OpsProcessor OP, long[] emplInstanceIdList, List<CGwEmplShiftData> returnList)
        {
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            if (appOfflineInfo.IsOffline)
            {
                return new CommandResult(EErrorIds.OfflineOpNotAllowed);
            }
            CGwReadEmployeeShiftsReq req = new CGwReadEmployeeShiftsReq();
            req.mWorkstationDbId = OP.UwsDef.WorkstationID;
            req.mPropertyHierStrucID = OP.UwsDef.HierStrucID;
            CGwReadEmployeeShiftsRsp rsp = new CGwReadEmployeeShiftsRsp();
            PosCoreResult posCoreResult = OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwReadEmployeeShifts, req, rsp, appOfflineInfo);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }
            // Clearing first makes the list hold exactly posting's rows, not a mix of old and new
            // ones. returnList must not be null.
            returnList.Clear();
            returnList.AddRange(rsp.mEmplShiftData);
            return CommandResult.Success;
        }

        /// <summary>
        /// Asks posting for an employee's current shift without changing it and returns it in
        /// shiftInfo, which stays null on any failure. Reset on business-date change is requested
        /// unless the RVC option NoIncEmpShift is set. When posting's shift number differs from
        /// empShiftNum, the local store is brought into line.
        /// </summary>
        internal static CommandResult GetEmployeeShiftInfo(OpsProcessor OP, long employeeInstId, int empShiftNum, out ShiftInfo shiftInfo)
        {
            shiftInfo = null;
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            if (appOfflineInfo.IsOffline)
            {
                return new CommandResult(EErrorIds.OfflineOpNotAllowed);
            }
            CGwUpdateEmployeeShiftReq req = new CGwUpdateEmployeeShiftReq();
            req.mWorkstationDbId = OP.UwsDef.WorkstationID;
            req.mHierStrucID = OP.TransactionState.RvcParm.HierStrucID;
            req.mResetOnBusDateChange = !OP.TransactionState.RvcParm.General.NoIncEmpShift;
            req.mEmployeeInstanceID = employeeInstId;
            // Query-only, so posting reports the shift instead of changing it.
            req.mQueryOnly = true;
            req.mDontNotify = true;
            CGwUpdateShiftRsp rsp = new CGwUpdateShiftRsp();
            // The response starts with the current UTC time as its last-increment time before it
            // is sent.
            rsp.mLastIncUTC = DateTime.UtcNow;
            PosCoreResult posCoreResult = OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwUpdateEmployeeShift, req, rsp, appOfflineInfo);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }
            shiftInfo = new ShiftInfo();
            shiftInfo.ShiftNumber = rsp.mShiftNumber;
            shiftInfo.RevCtrID = rsp.mRevCtrID;
            shiftInfo.JobID = rsp.mJobID;
            shiftInfo.LastIncUTC = rsp.mLastIncUTC;
            // Example: the caller holds shift 3 and posting answers 4. The request is reused to
            // write shift 4 with posting's RVC, job and time to the local store only, and the
            // employee instance is then reloaded.
            if (empShiftNum != rsp.mShiftNumber)
            {
                req.mShiftNumber = rsp.mShiftNumber;
                req.mRevCtrID = rsp.mRevCtrID;
                req.mJobID = rsp.mJobID;
                req.mLastIncUTC = rsp.mLastIncUTC;
                // Reset and query-only are switched off so the local write stores posting's values
                // as given.
                req.mResetOnBusDateChange = false;
                req.mQueryOnly = false;
                req.mDontNotify = true;
                CommandResult commandResult = WriteShiftToLocalDb(OP, EMsgTypes.MsgCGwUpdateEmployeeShift, req);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
                DbEmployee.ReloadInstance(OP.DataStore);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Increments an employee's shift at posting and records the new number locally. It fails
        /// at once when offline. After a successful increment it rewrites the same request, without
        /// the increment flag, to the local store. It then raises a status-data event, reloads the
        /// employee instance, patches the employee object, writes a journal entry and raises a
        /// shift-increment extension event.
        /// </summary>
        internal static CommandResult UpdateEmployeeShift(OpsProcessor OP, DbEmployee employee, ShiftInfo shiftInfo)
        {
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            if (appOfflineInfo.IsOffline)
            {
                return new CommandResult(EErrorIds.OfflineOpNotAllowed);
            }
            CGwUpdateEmployeeShiftReq req = new CGwUpdateEmployeeShiftReq();
            req.mWorkstationDbId = OP.UwsDef.WorkstationID;
            req.mEmployeeInstanceID = employee.EmployeeInstanceID;
            req.mShiftNumber = shiftInfo.ShiftNumber;
            req.mRevCtrID = shiftInfo.RevCtrID;
            req.mJobID = shiftInfo.JobID;
            // The increment time is this workstation's UTC clock. The time actually stored in
            // shiftInfo comes back from posting in the response.
            req.mLastIncUTC = DateTime.UtcNow;
            req.mIncrement = true;
            CGwUpdateShiftRsp rsp = new CGwUpdateShiftRsp();
            PosCoreResult posCoreResult = OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwUpdateEmployeeShift, req, rsp, appOfflineInfo);
            if (posCoreResult.IsFailed)
            {
                // A PostingOffline failure is reported as OfflineOpNotAllowed only when the
                // offline info also reports offline after the send. Other failures pass through
                // unchanged.
                if (appOfflineInfo.IsOffline && posCoreResult.Id == EPosCoreResultIds.PostingOffline)
                {
                    return new CommandResult(EErrorIds.OfflineOpNotAllowed);
                }
                return new CommandResult(posCoreResult);
            }
            req.mShiftNumber = rsp.mShiftNumber;
            // The local write must not increment again, so the shift number posting returned is
            // written as it is.
            req.mIncrement = false;
            req.mDontNotify = true;
            shiftInfo.ShiftNumber = rsp.mShiftNumber;
            shiftInfo.LastIncUTC = rsp.mLastIncUTC;
            // The local write comes before the event and the reload, so anything reacting to the
            // status event reads the new shift. A failed local write returns before any
            // notification or journal entry.
            CommandResult commandResult = WriteShiftToLocalDb(OP, EMsgTypes.MsgCGwUpdateEmployeeShift, req);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            OP.UpdateStatusDataSet.RaiseEvent(new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(OP.OpsContext.WorkstationID));
            DbEmployee.ReloadInstance(OP.DataStore);
            employee.ShiftNumber = shiftInfo.ShiftNumber;
            OP.Journal.LogEmployeeShiftChange(OP.CheckSession.RvcParm, shiftInfo, employee);
            // The second constructor argument is 1 here and 2 in UpdateCashierShift. The employee
            // object number is widened to long.
            Elmetor.PosCore.Extensibility.Ops.OpsShiftIncrementEventArgs e = new Elmetor.PosCore.Extensibility.Ops.OpsShiftIncrementEventArgs(employee.ShiftNumber, 1, (long)employee.ObjectNumber, shiftInfo.LastIncUTC);
            OP.RaiseEvents(e);
            return CommandResult.Success;
        }

        /// <summary>
        /// Cashier form of GetEmployeeShiftInfo. It queries posting without changing the shift,
        /// resets on business-date change unless NoIncCshrShift is set, and when posting's number
        /// differs from cashierShiftNum writes posting's values locally and reloads the cashier
        /// file. shiftInfo stays null on any failure.
        /// </summary>
        internal static CommandResult GetCashierShiftInfo(OpsProcessor OP, int cashierId, int cashierShiftNum, out ShiftInfo shiftInfo)
        {
            shiftInfo = null;
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            if (appOfflineInfo.IsOffline)
            {
                return new CommandResult(EErrorIds.OfflineOpNotAllowed);
            }
            CGwUpdateCashierShiftReq req = new CGwUpdateCashierShiftReq();
            req.mWorkstationDbId = OP.UwsDef.WorkstationID;
            req.mHierStrucID = OP.TransactionState.RvcParm.HierStrucID;
            req.mResetOnBusDateChange = !OP.TransactionState.RvcParm.General.NoIncCshrShift;
            req.mCashierID = cashierId;
            req.mQueryOnly = true;
            req.mDontNotify = true;
            CGwUpdateShiftRsp rsp = new CGwUpdateShiftRsp();
            rsp.mLastIncUTC = DateTime.UtcNow;
            PosCoreResult posCoreResult = OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwUpdateCashierShift, req, rsp, appOfflineInfo);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }
            shiftInfo = new ShiftInfo();
            shiftInfo.ShiftNumber = rsp.mShiftNumber;
            shiftInfo.RevCtrID = rsp.mRevCtrID;
            shiftInfo.JobID = rsp.mJobID;
            shiftInfo.LastIncUTC = rsp.mLastIncUTC;
            // For example, the caller holds 7 and posting reports 8. The local cashier record is
            // rewritten to 8. When the numbers match, nothing is written.
            if (cashierShiftNum != rsp.mShiftNumber)
            {
                req.mShiftNumber = rsp.mShiftNumber;
                req.mRevCtrID = rsp.mRevCtrID;
                req.mJobID = rsp.mJobID;
                req.mLastIncUTC = rsp.mLastIncUTC;
                req.mResetOnBusDateChange = false;
                req.mQueryOnly = false;
                req.mDontNotify = true;
                CommandResult commandResult = WriteShiftToLocalDb(OP, EMsgTypes.MsgCGwUpdateCashierShift, req);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
                DbCashier.ReloadFile(OP.DataStore);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Increments a cashier shift at posting, then writes the returned number to the local
        /// store with the increment flag cleared. It follows the same notify, reload, patch,
        /// journal and event order as UpdateEmployeeShift. The cashier id is narrowed to int for
        /// the request.
        /// </summary>
        internal static CommandResult UpdateCashierShift(OpsProcessor OP, DbCashier cashier, ShiftInfo shiftInfo)
        {
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            if (appOfflineInfo.IsOffline)
            {
                return new CommandResult(EErrorIds.OfflineOpNotAllowed);
            }
            CGwUpdateCashierShiftReq req = new CGwUpdateCashierShiftReq();
            req.mWorkstationDbId = OP.UwsDef.WorkstationID;
            req.mCashierID = (int)cashier.CashierID;
            req.mShiftNumber = shiftInfo.ShiftNumber;
            req.mRevCtrID = shiftInfo.RevCtrID;
            req.mJobID = shiftInfo.JobID;
            req.mLastIncUTC = DateTime.UtcNow;
            req.mIncrement = true;
            CGwUpdateShiftRsp rsp = new CGwUpdateShiftRsp();
            PosCoreResult posCoreResult = OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwUpdateCashierShift, req, rsp, appOfflineInfo);
            if (posCoreResult.IsFailed)
            {
                // A PostingOffline failure becomes OfflineOpNotAllowed only if the offline info
                // reports offline after the send. Other failures are returned as they are.
                if (appOfflineInfo.IsOffline && posCoreResult.Id == EPosCoreResultIds.PostingOffline)
                {
                    return new CommandResult(EErrorIds.OfflineOpNotAllowed);
                }
                return new CommandResult(posCoreResult);
            }
            req.mShiftNumber = rsp.mShiftNumber;
            req.mIncrement = false;
            req.mDontNotify = true;
            shiftInfo.ShiftNumber = rsp.mShiftNumber;
            shiftInfo.LastIncUTC = rsp.mLastIncUTC;
            // If the local write fails, shiftInfo already holds posting's new number even though
            // the local store and the cashier object do not.
            CommandResult commandResult = WriteShiftToLocalDb(OP, EMsgTypes.MsgCGwUpdateCashierShift, req);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            OP.UpdateStatusDataSet.RaiseEvent(new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(OP.OpsContext.WorkstationID));
            DbCashier.ReloadFile(OP.DataStore);
            cashier.ShiftNumber = shiftInfo.ShiftNumber;
            OP.Journal.LogCashierShiftChange(OP.CheckSession.RvcParm, shiftInfo, cashier);
            Elmetor.PosCore.Extensibility.Ops.OpsShiftIncrementEventArgs e = new Elmetor.PosCore.Extensibility.Ops.OpsShiftIncrementEventArgs(cashier.ShiftNumber, 2, (long)cashier.ObjectNumber, shiftInfo.LastIncUTC);
            OP.RaiseEvents(e);
            return CommandResult.Success;
        }

        /// <summary>
        /// Adds the employee to the sign-in id list through a local write and queue. Other
        /// workstations are notified at once and the employee file is reloaded.
        /// </summary>
        internal static CommandResult AddSignIdToList(OpsProcessor OP, EmployeeID employeeId, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwAddEmployeeSignInid req = new CGwAddEmployeeSignInid();
            req.mEmployeeDbId = employeeId.Value;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsAddEmployeeSignInid, req, notifyOtherWorkstationsImmediately: true);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Reverse of AddSignIdToList. It uses the same write, immediate notify and reload sequence
        /// with the remove message.
        /// </summary>
        internal static CommandResult RemoveSignInIdFromList(OpsProcessor OP, EmployeeID employeeId, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwRemoveSignInId req = new CGwRemoveSignInId();
            req.mEmployeeDbId = employeeId.Value;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsRemoveSignInId, req, notifyOtherWorkstationsImmediately: true);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Sends the employee's old, current and new id numbers, read from the record passed in, so
        /// the caller must set all three before calling. Other workstations are notified at once
        /// and the employee file is reloaded.
        /// </summary>
        internal static CommandResult UpdateEmployeeId(OpsProcessor OP, DbEmployee employee, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateEmployeeIdNumberReq req = new CGwUpdateEmployeeIdNumberReq();
            req.mEmployeeDbId = employee.EmployeeID.Value;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mOldEmployeeIdNumber = employee.OldIdNumber;
            req.mEmployeeIdNumber = employee.IdNumber;
            req.mNewEmployeeIdNumber = employee.NewIdNumber;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsUpdateEmployeeIdNumber, req, notifyOtherWorkstationsImmediately: true);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Points an order device at a temporary redirect target. The option-bit string is passed
        /// through without checks. The order device file is reloaded after a successful write.
        /// </summary>
        internal static CommandResult UpdateOrderDeviceTempRedirection(OpsProcessor OP, string pmcOptionBits, OrderDeviceID orderDeviceId, OrderDeviceID tempRedirectOrderDeviceId, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateOrderDeviceTempRedirectionReq req = new CGwUpdateOrderDeviceTempRedirectionReq();
            req.mOrderDeviceDbId = orderDeviceId;
            req.mTempRedirectionOrderDeviceDbId = tempRedirectOrderDeviceId;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mPmcOptionBits = pmcOptionBits;
            req.mDontNotify = false;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsUpdateOrderDeviceTempRedirection, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbOrderDevice.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Stores a printer's local option-bit string as given and reloads the printer file after
        /// the write succeeds.
        /// </summary>
        internal static CommandResult UpdatePrinterLocalOptionBits(OpsProcessor OP, string localOptionBits, PrinterID printerId, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdatePrinterLocalOptionBitsReq req = new CGwUpdatePrinterLocalOptionBitsReq();
            req.mPrinterDbId = printerId;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mLocalOptionBits = localOptionBits;
            req.mDontNotify = false;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwUpdatePrinterLocalOptionBits, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbPrinter.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes the employee's training flag keyed by employee instance id. Other workstations
        /// are notified at once, then the employee instance is reloaded.
        /// </summary>
        internal static CommandResult UpdateEmpTrainingStatus(OpsProcessor OP, DbEmployee employee, Elmetor.Ops.State.CheckSession CS)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwUpdateEmployeeTrainingReq req = new CGwUpdateEmployeeTrainingReq();
            req.mEmployeeInstanceID = employee.EmployeeInstanceID.Value;
            req.mWorkstationDbId = CS.UwsDef.WorkstationID;
            req.mTraining = employee.Training;
            req.mDontNotify = false;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsUpdateEmployeeTraining, req, notifyOtherWorkstationsImmediately: true);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadInstance(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes a caller-built dining-table status request and reloads the dining-table status
        /// file. Like the other table methods below, it reloads nothing when the local write fails.
        /// </summary>
        internal static CommandResult UpdateDiningTableStatus(OpsProcessor op, CGwUpdateDiningTableStatusReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableStatus, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes a caller-built table merge request and reloads the dining-table status file so
        /// merged tables show at once.
        /// </summary>
        internal static CommandResult DiningTableMerge(OpsProcessor op, CGwUpdateDiningTableMergeReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableMerge, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Forces the status-notification flag on the caller's request before writing. Because it
        /// sets a field on the caller's object, the caller sees that change. The workstation file
        /// is reloaded afterwards.
        /// </summary>
        internal static CommandResult UpdateWsRoutingGroup(OpsProcessor op, CGwUpdateWsRoutingGroupReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            req.mSendStatusNotification = true;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateWsRoutingGroup, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbWorkstation.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Sets the active serving period for a revenue-centre hierarchy. The period and
        /// workstation ids are narrowed to int. Only the serving-period data of the RVC parameters
        /// is reloaded.
        /// </summary>
        internal static CommandResult UpdateRvcServingPeriod(OpsProcessor op, HierStrucID hierStrucId, ServingPeriodID servingPeriodDbId, WorkstationID workstationID, byte autoServingPeriod)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CGwUpdateRvcServingPeriodReq req = new CGwUpdateRvcServingPeriodReq();
            req.mHierStrucId = hierStrucId;
            req.mServingPeriodDbId = (int)servingPeriodDbId;
            req.mWorkstationDbId = (int)workstationID;
            req.mAutoServingPeriod = autoServingPeriod;
            req.mDontNotify = false;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwDataOpsUpdateRvcServingPeriod, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbRevenueCenterParameter.ReloadServingPeriod(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Sends timecard data straight to posting with SendMessage rather than writing locally and
        /// queuing. While the send runs, a prompt is shown and the user may cancel. The ready
        /// prompt is restored whether or not the send worked. The cancel flag is not inspected, so
        /// posCoreResult alone decides the result.
        /// </summary>
        internal static CommandResult UpdateEmployeeClockStatus(OpsProcessor op, CGwWriteTimecardInfoReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(op);
            appOfflineInfo.AppCanCancel = true;
            bool appUserCanceled;
            CGwRsp rsp = new CGwRsp();
            op.SetPromptArea(EPromptsIds.SendTimecardInfo);
            PosCoreResult posCoreResult = postingInterface.SendMessage(EMsgTypes.MsgCGwDataOpsWriteTimecardInfo, req, rsp, appOfflineInfo, out appUserCanceled);
            op.SetReadyPrompt();
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }
            rsp = new CGwRsp();
            return CommandResult.Success;
        }

        /// <summary>
        /// Envelope variant used by PostSectionLayout. It acts only for MsgCGwTmsSendGmsData; any
        /// other type returns Success with rsp null and nothing written. For that type it writes
        /// locally, queues the response envelope produced by the local store and optionally raises
        /// a status event.
        /// </summary>
        private static CommandResult WriteToLocalDbAndQueueToPosting(OpsProcessor op, EMsgTypes msgType, SerializeableBase req, out CGwGMSEnvelope rsp, bool notifyOtherWorkstationsImmediately)
        {
            rsp = null;
            if (msgType == EMsgTypes.MsgCGwTmsSendGmsData)
            {
                CommandResult commandResult = WriteToLocalDb(op, msgType, req, out rsp);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
                // The queued message is the local response envelope, not the request, so posting
                // receives what the local store produced.
                QueueToCheckAndPosting(op, msgType, rsp);
                if (notifyOtherWorkstationsImmediately)
                {
                    op.UpdateStatusDataSet.RaiseEvent(new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(op.OpsContext.WorkstationID));
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Central write path. For a CGwGMSEnvelope request it writes locally into a fresh envelope
        /// response and queues that response. For any other request it writes with a plain CGwRsp
        /// and queues the original request. Nothing is queued or notified when the local write
        /// fails. On success it raises a status-data event when asked.
        /// </summary>
        private static CommandResult WriteToLocalDbAndQueueToPosting(OpsProcessor op, EMsgTypes msgType, SerializeableBase req, bool notifyOtherWorkstationsImmediately)
        {
            CommandResult commandResult;
            // The branch is chosen by the request's runtime type, so the GMS methods reach the
            // envelope path even through this overload.
            if (req is CGwGMSEnvelope)
            {
                CGwGMSEnvelope rsp = null;
                commandResult = WriteToLocalDb(op, msgType, req, out rsp);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
                QueueToCheckAndPosting(op, msgType, rsp);
            }
            else
            {
                commandResult = WriteToLocalDb(op, msgType, req);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
                QueueToCheckAndPosting(op, msgType, req);
            }
            // With the flag set, other workstations learn of the change now instead of waiting for
            // posting to pass it on.
            if (notifyOtherWorkstationsImmediately)
            {
                op.UpdateStatusDataSet.RaiseEvent(new Elmetor.PosCore.EventNotifications.UpdateStatusDataEvent(op.OpsContext.WorkstationID));
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Writes a request through the posting interface's local handler into a new envelope
        /// response. resp is always a new object on return, even on failure. A non-zero ResultCode
        /// is reported as DataStoreAccessError, so the handler's specific code is not passed on.
        /// </summary>
        internal static CommandResult WriteToLocalDb(OpsProcessor op, EMsgTypes msgType, SerializeableBase req, out CGwGMSEnvelope resp)
        {
            resp = new CGwGMSEnvelope();
            PosCoreResult posCoreResult = op.PostingInterface.SendLocally(msgType, req, resp);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }
            if (resp.ResultCode != 0)
            {
                posCoreResult = new PosCoreResult(EPosCoreResultIds.DataStoreAccessError);
                return new CommandResult(posCoreResult);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Local write that uses a plain CGwRsp. A non-zero mReturnCode is turned into a result
        /// with GwErrorToResult, which keeps the gateway error instead of a generic store error.
        /// </summary>
        private static CommandResult WriteToLocalDb(OpsProcessor op, EMsgTypes msgType, SerializeableBase req)
        {
            CGwRsp rsp = new CGwRsp();
            PosCoreResult posCoreResult = op.PostingInterface.SendLocally(msgType, req, rsp);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);

            }
            if (rsp.mReturnCode != 0)
            {
                posCoreResult = PosCoreResult.GwErrorToResult(rsp.mReturnCode);
                return new CommandResult(posCoreResult); 
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Local write for shift requests. It uses the SendLocally overload that fills the shift
        /// response's return code by reference, then maps a non-zero code through GwErrorToResult.
        /// </summary>
        private static CommandResult WriteShiftToLocalDb(OpsProcessor op, EMsgTypes msgType, SerializeableBase req)
        {
            CGwUpdateShiftRsp rsp = new CGwUpdateShiftRsp();
            PosCoreResult posCoreResult = op.PostingInterface.SendLocally(msgType, req, rsp, ref rsp.mReturnCode);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }

            if (rsp.mReturnCode != 0)
            {
                posCoreResult = PosCoreResult.GwErrorToResult(rsp.mReturnCode);
                return new CommandResult(posCoreResult);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Writes a caller-built table dirty-flag request and reloads the dining-table status file
        /// on success.
        /// </summary>
        internal static CommandResult DiningTableDirty(OpsProcessor op, CGwUpdateDiningTableDirtyReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableDirty, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Section assignment with independent post and reload switches. post false with reload
        /// true only refreshes the cache. Both false returns Success and does nothing. A failed
        /// post returns before any reload.
        /// </summary>
        internal static CommandResult DiningTableSectionID(OpsProcessor op, CGwUpdateDiningTableSectionIDReq req, bool post, bool reload)
        {
            CommandResult commandResult = CommandResult.Success;
            if (post)
            {
                PostingInterface postingInterface = op.TransactionState.PostingInterface;
                commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableSectionID, req, notifyOtherWorkstationsImmediately: false);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
            }
            if (reload)
            {
                DbDiningTableStatusDef.ReloadFile(op.DataStore);
            }
            return commandResult;
        }

        /// <summary>
        /// Same switches as DiningTableSectionID but for the table's employee. Callers can update
        /// several tables with reload false and reload once at the end.
        /// </summary>
        internal static CommandResult DiningTableEmployeeID(OpsProcessor op, CGwUpdateDiningTableEmployeeIDReq req, bool post, bool reload)
        {
            CommandResult commandResult = CommandResult.Success;
            if (post)
            {
                PostingInterface postingInterface = op.TransactionState.PostingInterface;
                commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableEmployeeID, req, notifyOtherWorkstationsImmediately: false);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
            }
            if (reload)
            {
                DbDiningTableStatusDef.ReloadFile(op.DataStore);
            }
            return commandResult;
        }

        /// <summary>
        /// Writes a caller-built table state request and reloads the dining-table status file when
        /// the write succeeds.
        /// </summary>
        internal static CommandResult DiningTableState(OpsProcessor op, CGwUpdateDiningTableStateReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableState, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }
        /// <summary>
        /// Writes a table progress request and reloads the status file. UnseatWaitListEntry uses it
        /// to clear a table's progress.
        /// </summary>
        internal static CommandResult DiningTableProgress(OpsProcessor op, CGwUpdateDiningTableProgressReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableProgress, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes the table's current course number and reloads the dining-table status file after
        /// a successful write.
        /// </summary>
        internal static CommandResult DiningTableCourseNum(OpsProcessor op, CGwUpdateDiningTableCourseNumReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableCourseNum, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes the course-number alert setting for a table and reloads the dining-table status
        /// file.
        /// </summary>
        internal static CommandResult DiningTableCourseNumberAlert(OpsProcessor op, CGwUpdateDiningTableCourseNumberAlertReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableCourseNumberAlert, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Custom-state form of the post and reload switches. It posts when asked, stops on failure
        /// and reloads only when reload is set.
        /// </summary>
        internal static CommandResult DiningTableCustomState(OpsProcessor op, CGwUpdateDiningTableCustomStateReq req, bool post, bool reload)
        {
            CommandResult commandResult = CommandResult.Success;
            if (post)
            {
                PostingInterface postingInterface = op.TransactionState.PostingInterface;
                commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableCustomState, req, notifyOtherWorkstationsImmediately: false);
                if (commandResult.IsFailed)
                {
                    return commandResult;
                }
            }
            if (reload)
            {
                DbDiningTableStatusDef.ReloadFile(op.DataStore);
            }
            return commandResult;
        }

        /// <summary>
        /// Packs a section layout into a guest-management envelope labelled with the operation name
        /// and workstation id, then writes and queues it. After a successful write, the layout
        /// returned by the local store is deserialized back into dtl, so the caller's object holds
        /// whatever the store changed or filled in.
        /// </summary>
        internal static CommandResult PostSectionLayout(OpsProcessor op, SectionLayout dtl)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CGwGMSEnvelope req = GMSSerialize.ToGMSEnvelope<SectionLayout>("PostSectionLayout", dtl, op.UwsDef.WorkstationID);
            CGwGMSEnvelope rsp = null;
            // Uses the out overload because only it returns the local response envelope. The
            // message type is the GMS type, so rsp is set once the write succeeds.
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwTmsSendGmsData, req, out rsp, false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            // rsp is null only when the write path was skipped, and then dtl keeps what the caller
            // passed.
            if (rsp != null)
            {
                BinaryReader pkgReader = GMSSerialize.GetPackageBinaryReader(rsp.Package);
                dtl.Deserialize(ref pkgReader);
            }
            return commandResult;
        }

        /// <summary>
        /// Sends a layout carrying only its RecordGuid. The operation name in the envelope selects
        /// the clear action. No cache is reloaded and no response is read back.
        /// </summary>
        internal static CommandResult ClearGMSSeatingSectionLayoutAssignments(OpsProcessor op, string RecordGuid)
        {
            SectionLayout dtl = new SectionLayout();
            dtl.RecordGuid = RecordGuid;
            CGwGMSEnvelope req = GMSSerialize.ToGMSEnvelope<SectionLayout>("ClearGMSSeatingSectionLayoutAssignments", dtl, op.UwsDef.WorkstationID);
            return WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwTmsSendGmsData, req, notifyOtherWorkstationsImmediately: false);
        }

        /// <summary>
        /// Same shape as ClearGMSSeatingSectionLayoutAssignments with the delete operation name.
        /// Only the RecordGuid is filled in.
        /// </summary>
        internal static CommandResult DeleteGMSSeatingSectionLayout(OpsProcessor op, string RecordGuid)
        {
            SectionLayout dtl = new SectionLayout();
            dtl.RecordGuid = RecordGuid;
            CGwGMSEnvelope req = GMSSerialize.ToGMSEnvelope<SectionLayout>("DeleteGMSSeatingSectionLayout", dtl, op.UwsDef.WorkstationID);
            return WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwTmsSendGmsData, req, notifyOtherWorkstationsImmediately: false);
        }

        /// <summary>
        /// Posts a single section-layout table through the envelope path. Unlike PostSectionLayout,
        /// the local response is not read back into dtl.
        /// </summary>
        internal static CommandResult PostSectionLayoutTable(OpsProcessor OP, SectionLayoutTable dtl)
        {
            CGwGMSEnvelope req = GMSSerialize.ToGMSEnvelope<SectionLayoutTable>("PostSectionLayoutTable", dtl, OP.UwsDef.WorkstationID);
            return WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwTmsSendGmsData, req, notifyOtherWorkstationsImmediately: false);
        }

        /// <summary>
        /// Derives a five-digit confirmation number from a key string. Each character is truncated
        /// to a byte and added, with byte wraparound, to slot i mod 8, and the eight bytes are read
        /// as one long. Example: key "AB" gives slot0 65 and slot1 66; on a little-endian machine
        /// that is 66*256+65 = 16961, so the result is 10000 + 16961 = 26961. The same key always
        /// gives the same number, and different keys can collide because only 90000 values exist.
        /// </summary>
        private static long FormConfirmationNumber(string key)
        {
            int slotCount = 8;
            byte[] slots = new byte[slotCount];
            for (int i = 0; i < key.Length; i++)
            {
                // With a 32-character key, as InitializeFields supplies, each slot receives four
                // characters.
                slots[i % slotCount] += (byte)key[i];
            }
            // The byte order follows the machine's endianness, so the same key can give a
            // different number on a big-endian platform.
            long slotsValue = BitConverter.ToInt64(slots, 0);
            // The long is negative when the top slot byte is 128 or more. Negating it keeps the
            // modulus below non-negative.
            if (slotsValue < 0)
            {
                slotsValue *= -1;
            }
            // The modulus is max - min + 1 = 90000, so the result stays between 10000 and 99999
            // inclusive for any non-negative slotsValue.
            return minConfirmationNumber + slotsValue % (maxConfirmationNumber - minConfirmationNumber + 1);
        }

        /// <summary>
        /// Fills in defaults before a reservation or wait-list request is sent. An unset
        /// CreationDate, equal to DateTime.MinValue, becomes local now. An invalid record guid is
        /// replaced by a new guid in "N" form, 32 hex digits without hyphens. When the cover count
        /// is non-zero, a confirmation number is derived from that guid.
        /// </summary>
        private static void InitializeFields(ref TableRequestDO dtl)
        {
            if (dtl.CreationDate == DateTime.MinValue)
            {
                dtl.CreationDate = DateTime.Now;
            }
            // A confirmation number is made only together with a new guid. An entry that already
            // has a valid guid keeps its existing number even if its cover count changed.
            if (!dtl.IsRecordGuidStringValid())
            {
                dtl.RecordGuidString = Guid.NewGuid().ToString("N");
                if (dtl.ReservationCovCnt != 0)
                {
                    dtl.ConfirmationNumber = FormConfirmationNumber(dtl.RecordGuidString);
                }
            }
        }

        /// <summary>
        /// Creates a reservation through the guest-management data service after stamping the
        /// workstation and filling defaults. A null response, or one without an entry response,
        /// gives Failure. A Success code returns Success with the whole response in Data. Any other
        /// code goes to ShowDOResponseError, whose result is returned.
        /// </summary>
        internal static CommandResult CreateReservation(OpsProcessor op, GMSCreateReservationRequest req)
        {
            TableRequestDO tableRequestDO = req.TableRequestDO;
            req.WorkstationID = op.UwsDef.WorkstationID;
            InitializeFields(ref tableRequestDO);
            GMSCreateReservationResponse response = op.GMSDataServiceClient.CreateReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Same flow as CreateReservation. InitializeFields runs here too, so an update that
        /// arrives without a valid guid is given a new one and possibly a confirmation number.
        /// </summary>
        internal static CommandResult UpdateReservation(OpsProcessor op, GMSUpdateReservationRequest req)
        {
            TableRequestDO tableRequestDO = req.TableRequestDO;
            req.WorkstationID = op.UwsDef.WorkstationID;
            InitializeFields(ref tableRequestDO);
            GMSUpdateReservationResponse response = op.GMSDataServiceClient.UpdateReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Moves a reservation. It stamps the workstation but skips InitializeFields, so the
        /// request is sent with whatever guid and dates it already has.
        /// </summary>
        internal static CommandResult MoveReservation(OpsProcessor op, GMSMoveReservationRequest request)
        {
            request.WorkstationID = op.UwsDef.WorkstationID;
            GMSMoveReservationResponse response = op.GMSDataServiceClient.MoveReservation(request);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Marks a reservation abandoned. The result mapping is the same as the other reservation
        /// calls, with the response in Data on success.
        /// </summary>
        internal static CommandResult AbandonReservation(OpsProcessor op, GMSAbandonReservationRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSAbandonReservationResponse response = op.GMSDataServiceClient.AbandonReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Approves a reservation through the data service. It fails when the response or its entry
        /// response is null, and shows the service error for any code other than Success.
        /// </summary>
        internal static CommandResult ApproveReservation(OpsProcessor op, GMSApproveReservationRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSApproveReservationResponse response = op.GMSDataServiceClient.ApproveReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Records the guest of a reservation as greeted. Only the workstation id is stamped before
        /// the call.
        /// </summary>
        internal static CommandResult GreetReservation(OpsProcessor op, GMSGreetReservationRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSGreetReservationResponse response = op.GMSDataServiceClient.GreetReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Cancels a reservation. A non-success code goes through ShowDOResponseError and its
        /// result is returned to the caller.
        /// </summary>
        internal static CommandResult CancelReservation(OpsProcessor op, GMSCancelReservationRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSCancelReservationResponse response = op.GMSDataServiceClient.CancelReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Marks a reservation as a no-show, using the same response checks and mapping as the
        /// other reservation calls.
        /// </summary>
        internal static CommandResult NoShowReservation(OpsProcessor op, GMSNoShowReservationRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSNoShowReservationResponse response = op.GMSDataServiceClient.NoShowReservation(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }
        /// <summary>
        /// Stamps the workstation on a table-suggestion detail and writes and queues it. No cache
        /// is reloaded and no event is raised.
        /// </summary>
        internal static CommandResult PostTableSuggestUpdate(OpsProcessor op, CGwGmsTableSuggestDetailReq suggest)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            suggest.WorkstationID = op.UwsDef.WorkstationID;
            return WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwPostTableSuggestUpdate, suggest, notifyOtherWorkstationsImmediately: false);
        }

        /// <summary>
        /// Creates a wait-list entry. The flow matches CreateReservation: InitializeFields fills
        /// the creation date and guid, and adds a confirmation number only when the cover count is
        /// non-zero.
        /// </summary>
        internal static CommandResult CreateWaitListEntry(OpsProcessor op, GMSCreateWaitlistRequest req)
        {
            TableRequestDO tableRequestDO = req.TableRequestDO;
            req.WorkstationID = op.UwsDef.WorkstationID;
            InitializeFields(ref tableRequestDO);
            GMSCreateWaitlistResponse response = op.GMSDataServiceClient.CreateWaitList(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Abandons a wait-list entry. It follows the same null and result-code handling as the
        /// other data service calls.
        /// </summary>
        internal static CommandResult AbandonWaitListEntry(OpsProcessor op, GMSAbandonWaitlistRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSAbandonWaitlistResponse response = op.GMSDataServiceClient.AbandonWaitList(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Marks a wait-list entry as a no-show through the data service and returns the response
        /// in Data on success.
        /// </summary>
        internal static CommandResult NoShowWaitListEntry(OpsProcessor op, GMSNoShowWaitlistRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSNoShowWaitlistResponse response = op.GMSDataServiceClient.NoShowWaitList(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Records a wait-list guest as greeted. The workstation id is the only field set here.
        /// </summary>
        internal static CommandResult GreetWaitListEntry(OpsProcessor op, GMSGreetWaitlistRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSGreetWaitlistResponse response = op.GMSDataServiceClient.GreetWaitList(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Cancels a wait-list entry. A code other than Success is passed to ShowDOResponseError.
        /// </summary>
        internal static CommandResult CancelWaitListEntry(OpsProcessor op, GMSCancelWaitlistRequest req)
        {
            req.WorkstationID = op.UwsDef.WorkstationID;
            GMSCancelWaitlistResponse response = op.GMSDataServiceClient.CancelWaitList(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Updates a wait-list entry after InitializeFields. UnseatWaitListEntry relies on this to
        /// save an entry it has just cleared.
        /// </summary>
        internal static CommandResult UpdateWaitListEntry(OpsProcessor op, GMSUpdateWaitlistRequest req)
        {
            TableRequestDO tableRequestDO = req.TableRequestDO;
            req.WorkstationID = op.UwsDef.WorkstationID;
            InitializeFields(ref tableRequestDO);
            GMSUpdateWaitlistResponse response = op.GMSDataServiceClient.UpdateWaitList(req);
            if (response != null && response.DataOperationsEntryResponse != null)
            {
                if (response.DataOperationsEntryResponse.GMSResultCode == GMSResultCode.Success)
                {
                    CommandResult commandResult = CommandResult.Success;
                    commandResult.Data = response;
                    return commandResult;
                }
                return TableManagementContext.ShowDOResponseError(response.DataOperationsEntryResponse.GMSResultCode);
            }
            return CommandResult.Failure;
        }
        /// <summary>
        /// Reverses the seating of a wait-list entry found by the check guid on req. It clears the
        /// entry's check guid and seated time, saves it through UpdateWaitListEntry, and then
        /// clears progress on the entry's dining table. A failed lookup gives plain Failure and
        /// drops the lookup's own error. An entry without a valid record guid changes nothing and
        /// also returns Failure.
        /// </summary>
        internal static CommandResult UnseatWaitListEntry(OpsProcessor op, TableRequestDO req)
        {
            CommandResult commandResult = CommandResult.Failure;
            GMSCreateWaitlistRequest waitListEntry = new GMSCreateWaitlistRequest();
            CommandResult lookupResult = GetWaitListEntryByCheckGuid(op, req.CheckGuidString);
            if (lookupResult.IsFailed)
            {
                return CommandResult.Failure;
            }
            // GetWaitListEntryByCheckGuid stores the first matching row in Data, so this cast
            // expects a TableRequestDO there.
            waitListEntry.TableRequestDO = (TableRequestDO)lookupResult.Data;
            if (waitListEntry != null && waitListEntry.TableRequestDO.IsRecordGuidStringValid())
            {
                // The entry is cleared in the object returned by the lookup and then sent as a new
                // update request. Nothing is written until UpdateWaitListEntry runs.
                waitListEntry.TableRequestDO.CheckGuidString = string.Empty;
                waitListEntry.TableRequestDO.SeatedTime = 0;
                GMSUpdateWaitlistRequest updateRequest = new GMSUpdateWaitlistRequest
                {
                    TableRequestDO = waitListEntry.TableRequestDO
                };
                commandResult = UpdateWaitListEntry(op, updateRequest);
                if (commandResult.IsFailed)
                {
                    LogUtils.Log(ELogLevel.LOG_ERROR, "CommandResult for PostWaitListEntryUpdate failed during UnseatWaitListEntry attempt.");
                    return commandResult;
                }
                // Table progress is cleared only after the wait-list update succeeds. If this step
                // fails, the entry stays unseated while the table keeps its old progress.
                CGwUpdateDiningTableProgressReq progressReq = new CGwUpdateDiningTableProgressReq();
                progressReq.mCheckOpenTime = DateTime.MinValue;
                progressReq.mLastServiceTime = DateTime.MinValue;
                progressReq.mProgress = null;
                progressReq.mDiningTableDbId = waitListEntry.TableRequestDO.DiningTableID;
                progressReq.mWorkstationDbId = op.UwsDef.WorkstationID;
                CommandResult progressResult = DiningTableProgress(op, progressReq);
                if (progressResult.IsFailed)
                {
                    LogUtils.Log(ELogLevel.LOG_ERROR, "CommandResult for DiningTableProgress failed during UnseatWaitListEntry attempt.");
                    return progressResult;
                }
            }
            // When both steps succeed, the wait-list update's result is returned, with the update
            // response in its Data.
            return commandResult;
        }

        /// <summary>
        /// Writes and queues an employee workload record built by the caller. Nothing is reloaded
        /// afterwards.
        /// </summary>
        internal static CommandResult UpdateEmployeeWorkload(OpsProcessor op, CGwTmsEmployeeWorkload req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            return WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateEmployeeWorkload, req, notifyOtherWorkstationsImmediately: false);
        }

        /// <summary>
        /// Looks up wait-list entries for a check guid in this workstation's revenue centre. A
        /// success with at least one row returns Success with the first row in Data, and any extra
        /// matches are ignored. A success with a null or empty set gives Failure. Other result
        /// codes go to ShowDOResponseError. Exceptions are logged with their stack trace and give
        /// Failure.
        /// </summary>
        internal static CommandResult GetWaitListEntryByCheckGuid(OpsProcessor op, string CheckGuid)
        {
            GMSQueryWaitlistResponse response = null;
            try
            {
                response = op.GMSDataServiceClient.QueryWaitListByCheckGuid(CheckGuid, op.OpsContext.RvcID);
                if (response != null && response.DataOperationsQueryResponse != null)
                {
                    if (response.DataOperationsQueryResponse.GMSResultCode == GMSResultCode.Success)
                    {
                        if (response.DataOperationsQueryResponse.ResultSet != null && response.DataOperationsQueryResponse.ResultSet.Count > 0)
                        {
                            CommandResult commandResult = CommandResult.Success;
                            commandResult.Data = response.DataOperationsQueryResponse.ResultSet[0];
                            return commandResult;
                        }
                    }
                    else
                    {
                        return TableManagementContext.ShowDOResponseError(response.DataOperationsQueryResponse.GMSResultCode);
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtils.Log(ELogLevel.LOG_ERROR, ex.StackTrace);
                return CommandResult.Failure;
            }
            return CommandResult.Failure;
        }

        /// <summary>
        /// Changes the active kitchen theme. When online it sends the request to posting, but that
        /// outcome does not affect the return value. It then always applies the theme through the
        /// posting interface's local update, and only that result decides success.
        /// </summary>
        internal static CommandResult UpdateActiveKitchenTheme(OpsProcessor op, CGwUpdateActiveKitchenThemeReq req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(op);
            CommandResult result;
            if (!appOfflineInfo.IsOffline)
            {
                CGwUpdateActiveKitchenThemeRsp rsp = new CGwUpdateActiveKitchenThemeRsp();
                postingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwUpdateActiveKitchenTheme, req, rsp, appOfflineInfo);
            }
            PosCoreResult posCoreResult = postingInterface.UpdateActiveKitchenTheme(req);
            if (posCoreResult.IsFailed)
            {
                result = new CommandResult(posCoreResult);
            }
            else
            {
                result = CommandResult.Success;
            }
            return result;
        }

        /// <summary>
        /// Switches between a KDS controller and its backup. The change is written to the local
        /// store first and the KDS controller file is reloaded. When SendToCheckAndPosting is set,
        /// the request also goes to posting and an event notification is sent synchronously to
        /// every other workstation served by this controller. The return value is the posting
        /// result; peer send outcomes are not checked.
        /// </summary>
        internal static CommandResult UpdateActiveKdsController(OpsProcessor op, long kdsControllerID, bool backupIsActive, bool autoActivated, bool SendToCheckAndPosting)
        {
            CGwUpdateActiveKdsControllerReq req = new CGwUpdateActiveKdsControllerReq
            {
                mKdsControllerID = kdsControllerID,
                mBackupIsActive = backupIsActive,
                mAutoActivated = autoActivated,
                mRequestingWorkstationID = (int)op.DbWorkstationID,
            };
            CommandResult commandResult = WriteToLocalDb(op, EMsgTypes.MsgCGwUpdateActiveKdsController, req);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbKdsController.ReloadFile(op.DataStore);
            CGwRsp rsp = null;
            if (SendToCheckAndPosting)
            {
                // Sent with a null response and null offline info, and its result becomes the
                // return value. The peer notifications below go out whether or not this send
                // succeeded.
                commandResult = new CommandResult(op.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwUpdateActiveKdsController, req, rsp, null));
                ActiveKdsControllerChangedEvent notification = new ActiveKdsControllerChangedEvent(req.mRequestingWorkstationID, kdsControllerID, backupIsActive, autoActivated, notify: true);
                // GetBuffer returns the whole underlying buffer, which can be larger than the data
                // written, so the datagram length is limited to the stream's position.
                using (MemoryStream memoryStream = new MemoryStream(500))
                {
                    new EventNotifyRequest(notification, null).Serialize(memoryStream);
                    NetDatagram request = new NetDatagram(EMsgTypes.MsgBcEventNotify, 1, EGatewayDefs.EServiceClass.SB, memoryStream.GetBuffer(), 0, (int)memoryStream.Position, 20);
                    foreach (DbWorkstation item in op.DataStore.ReadAllWorkstations())
                    {
                        // The requesting workstation is skipped because its own state was already
                        // updated by the local write and reload.
                        if (item.WorkstationID == op.UwsDef.WorkstationID)
                        {
                            continue;
                        }
                        // A workstation is notified only if its default revenue centre maps to a
                        // KDS revenue-centre record that uses this controller. Workstations
                        // without such a record are skipped.
                        HierStrucID hierStrucId = new HierStrucID(op.DataStore.RevCtrID_To_HierStrucID((int)item.DefaultRevCtrID));
                        DbKdsRevenueCenter dbKdsRevenueCenter = op.DataStore.ReadKdsRevenueCenterByRvcHierID(hierStrucId);
                        if (dbKdsRevenueCenter == null || dbKdsRevenueCenter.KdsControllerID != kdsControllerID)
                        {
                            continue;
                        }
                        // Each matching workstation gets its own synchronous request, so the loop
                        // takes longer as more workstations share the controller.
                        EGatewayClientWS client = op.UpdateStatusDataSet.GetClient(item.WorkstationID);
                        NetDatagram reply = null;
                        client.SendSyncRequest(request, ref reply, false);
                    }
                    return commandResult;
                }
            }
            return commandResult;
        }

        /// <summary>
        /// Writes alternate maximum cover counts for a list of tables and reloads the dining-table
        /// status file.
        /// </summary>
        internal static CommandResult UpdateGMSAltMaxCover(OpsProcessor op, CGwUpdateDiningTableGMSAltMaxCoverReqList req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableGMSAltMaxCover, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes current cover counts for a list of tables. It returns early on a failed write,
        /// otherwise it reloads the dining-table status file.
        /// </summary>
        internal static CommandResult UpdateCurrentCoverCount(OpsProcessor op, CGwUpdateDiningTableGMSCurrentCoverCountReqList req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateDiningTableGMSCurrentCoverCount, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbDiningTableStatusDef.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes an operator's next server-availability time and reloads the operator file so the
        /// new time is visible at once.
        /// </summary>
        internal static CommandResult UpdateOperatorSeverAvailableTime(OpsProcessor op, CGwUpdateOperatorNextServerAvailabilityTime req)
        {
            PostingInterface postingInterface = op.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(op, EMsgTypes.MsgCGwUpdateOperatorNextServerAvailabilityTime, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbOperator.ReloadFile(op.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Hands a message to the posting interface queue for later delivery. Nothing is returned,
        /// so callers treat a message as sent once the local write before it has succeeded.
        /// </summary>
        internal static void QueueToCheckAndPosting(OpsProcessor op, EMsgTypes msgType, SerializeableBase req)
        {
            op.PostingInterface.QueueMessage(msgType, req, true);
        }

        /// <summary>
        /// Tells the local store the drawer till guids currently on this workstation, then reloads
        /// the workstation file. Only posCoreResult is checked. The return code filled into rsp by
        /// reference is not examined, and nothing is queued for posting.
        /// </summary>
        internal static CommandResult UpdateUwsCashDrawers(OpsProcessor OP)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CGwICMUpdateUwsAfterReload req = new CGwICMUpdateUwsAfterReload();
            req.mWorkstationId = OP.UwsDef.WorkstationID;
            req.mDrawer1Guid = OP.UwsDef.DrawerOneTillGuid;
            req.mDrawer2Guid = OP.UwsDef.DrawerTwoTillGuid;
            CGwRsp rsp = new CGwRsp();
            PosCoreResult posCoreResult = OP.PostingInterface.SendLocally(EMsgTypes.MsgCGwCashMgmtDataUpdateCashDrawers, req, rsp, ref rsp.mReturnCode);
            if (posCoreResult.IsFailed)
            {
                return new CommandResult(posCoreResult);
            }
            DbWorkstation.ReloadFile(OP.DataStore);
            return CommandResult.Success;
        }

        /// <summary>
        /// Packs delivery-employee availability into an XML-serialized object envelope, writes and
        /// queues it, notifies other workstations at once and reloads the employee file. The list,
        /// target employee and flags are copied into the data object as given.
        /// </summary>
        internal static CommandResult UpdateEmployeeAvailability(OpsProcessor OP, List<long> availableEmpIds, int workstationId, long employeeId, bool makeUnavailable, bool isSelfAvailbility)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            DeliveryEmpAvailabilityData data = new DeliveryEmpAvailabilityData
            {
                EmployeeIds = availableEmpIds,
                WorkstationDbId = workstationId,
                EmployeeDbId = employeeId,
                MakeUnavailable = makeUnavailable,
                IsSelfAvailability = isSelfAvailbility
            };
            CGwObjEnvelope envelope = new CGwObjEnvelope();
            envelope.serializedObject = Serializer.ObjectToXml(data);
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwDataOpsUpdateDeliveryEmpAvailability, envelope, notifyOtherWorkstationsImmediately: true);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbEmployee.ReloadFile(OP.DataStore);
            return commandResult;
        }

        /// <summary>
        /// Writes and queues a preparation quote, then reloads the order-type parameters. When
        /// offline, it returns EtcOfflineChangeWillBeLostWhenGoOnline after the change has already
        /// been applied locally and queued, so that result does not mean the write failed.
        /// </summary>
        internal static CommandResult UpdatePreparationQuote(OpsProcessor OP, CGwUpdatePreparationQuoteReq req)
        {
            PostingInterface postingInterface = OP.TransactionState.PostingInterface;
            CommandResult commandResult = WriteToLocalDbAndQueueToPosting(OP, EMsgTypes.MsgCGwUpdatePreparationQuote, req, notifyOtherWorkstationsImmediately: false);
            if (commandResult.IsFailed)
            {
                return commandResult;
            }
            DbOrderTypeParameter.ReloadFile(OP.DataStore);
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            if (appOfflineInfo.IsOffline)
            {
                return new CommandResult(EErrorIds.EtcOfflineChangeWillBeLostWhenGoOnline);
            }
            return commandResult;
        }

        /// <summary>
        /// Logs production status events. A null list throws ArgumentException, but an empty list
        /// is still serialized and sent. The XML is sent to the local gateway first, and a failure
        /// there stops before posting is contacted. A posting failure caused by communication
        /// queues the same envelope for later delivery and is still returned as a failure. Other
        /// posting failures are returned without queuing.
        /// </summary>
        internal static CommandResult UpdateStatusEvent(OpsProcessor op, List<StatusEvent> prodStatus)
        {
            CommandResult result = CommandResult.Success;
            if (prodStatus != null)
            {
                AppOfflineInfo appOfflineInfo = new AppOfflineInfo(op);
                CGwObjEnvelope req = new CGwObjEnvelope();
                CGwObjEnvelope rsp = new CGwObjEnvelope();
                req.serializedObject = Serializer.ObjectToXml(prodStatus);
                op.PostingInterface.SendEGatewayRequestLocal(EMsgTypes.MsgCGwLogProductionStatus, req, rsp, out PosCoreResult posCoreResult, out bool _);
                if (posCoreResult.IsFailed)
                {
                    return new CommandResult(posCoreResult);
                }
                posCoreResult = op.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwLogProductionStatus, req, rsp, appOfflineInfo);
                if (posCoreResult.IsFailed)
                {
                    if (PosCoreResult.IsCommuncationError(posCoreResult))
                    {
                        QueueToCheckAndPosting(op, EMsgTypes.MsgCGwLogProductionStatus, req);
                    }
                    return new CommandResult(posCoreResult);
                }
            }
            else
            {
                throw new ArgumentException("Type was not a production status type");
            }
            return result;
        }

        /// <summary>
        /// Export-reliability form of UpdateStatusEvent. It throws on a null or empty list and
        /// sends locally first, then to posting, queuing on communication errors. The result starts
        /// as Failure and becomes Success only when the posting send succeeds.
        /// </summary>
        internal static CommandResult UpdateStatusEventERWS(OpsProcessor opsProcessor, List<ExportReliabilityStatus> exportReliabilities)
        {
            CommandResult result = CommandResult.Failure;
            if (exportReliabilities != null && exportReliabilities.Count > 0)
            {
                AppOfflineInfo appOfflineInfo = new AppOfflineInfo(opsProcessor);
                CGwObjEnvelope req = new CGwObjEnvelope();
                CGwObjEnvelope rsp = new CGwObjEnvelope();
                req.serializedObject = Serializer.ObjectToXml(exportReliabilities);
                opsProcessor.PostingInterface.SendEGatewayRequestLocal(EMsgTypes.MsgCGwExportReliabilityStatus, req, rsp, out PosCoreResult posCoreResult, out bool _);
                if (posCoreResult.IsFailed)
                {
                    return new CommandResult(posCoreResult);
                }
                posCoreResult = opsProcessor.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwExportReliabilityStatus, req, rsp, appOfflineInfo);
                if (posCoreResult.IsFailed)
                {
                    if (PosCoreResult.IsCommuncationError(posCoreResult))
                    {
                        QueueToCheckAndPosting(opsProcessor, EMsgTypes.MsgCGwExportReliabilityStatus, req);
                    }
                    return new CommandResult(posCoreResult);
                }
                if (posCoreResult.IsSuccess)
                {
                    result = CommandResult.Success;
                }
            }
            else
            {
                throw new ArgumentException("Type was not a Export Reliablity status type");
            }
            return result;
        }
        /// <summary>
        /// CAPS form of the export-reliability update. It has no local send step and goes straight
        /// to posting, queuing the envelope only when the failure is a communication error. Null or
        /// empty input throws ArgumentException.
        /// </summary>
        internal static CommandResult UpdateStatusEventERCAPS(OpsProcessor opsProcessor, List<ExportReliabilityStatus> exportReliabilities)
        {
            CommandResult result = CommandResult.Failure;
            if (exportReliabilities != null && exportReliabilities.Count > 0)
            {
                AppOfflineInfo appOfflineInfo = new AppOfflineInfo(opsProcessor);
                CGwObjEnvelope req = new CGwObjEnvelope();
                CGwObjEnvelope rsp = new CGwObjEnvelope();
                req.serializedObject = Serializer.ObjectToXml(exportReliabilities);
                PosCoreResult posCoreResult = opsProcessor.PostingInterface.SendToCheckAndPosting(EMsgTypes.MsgCGwExportReliabilityStatusCAPS, req, rsp, appOfflineInfo);
                if (posCoreResult.IsFailed)
                {
                    if (PosCoreResult.IsCommuncationError(posCoreResult))
                    {
                        QueueToCheckAndPosting(opsProcessor, EMsgTypes.MsgCGwExportReliabilityStatusCAPS, req);
                    }
                    return new CommandResult(posCoreResult);
                }
                if (posCoreResult.IsSuccess)
                {
                    result = CommandResult.Success;
                }
            }
            else
            {
                throw new ArgumentException("Type was not a Export Reliablity Status CAPS type");
            }
            return result;
        }

    }
}
