/*
 * Clocks employees in and out against a remote labor service and falls back to an offline "red
 * mode" that only prints chits when the service can't be reached. Public entry points prompt for
 * an employee and read their class and role privileges. They then fetch labor data (jobs, break
 * rules, status and server time) as XML over the posting interface and run a chain of checks; each
 * check returns a CommandResult, and the chain stops at the first failure. Instance fields carry
 * state between steps: the employee, the labor response, break choices, tips, the authorizing
 * employee and the shift records, so the steps must run in the order the entry points call them.
 * Shift numbers are incremented around the punch, tips are posted after clock-out, and every path
 * ends by printing chits, raising events and setting the last action. Static helpers create fresh
 * instances for automatic revenue-center moves, deactivation and clocked-in checks, and copy the
 * shift flags back out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.EventNotifications;
using Elmetor.TotalsPosting;
using Elmetor.LES.EGateway;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;

using Elmetor.EGatewayHandlerCommon;
using Elmetor.EGatewayHandlerUtils;

using ELMETOR.myLabor.Proxy.Parameters;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Operations
{
    //*****************************************************************************
    //
    //*****************************************************************************
    internal class LaborSupport : IPrintStateProvider
    {
        //====================================================================================================
        // Fields
        //

        /// <summary>reference to Ops processor - for operations which need to communicate with check processor</summary>
        private OpsProcessor OP;

        /// <summary>current check session info</summary>
        private Elmetor.Ops.State.CheckSession CS;

        /// <summary>reference to data store client object</summary>
        private DataStoreClient DS;

        /// <summary>keyboard data used for item lookup</summary>
        private KeyboardData mKeyboardData;

        /// <summary>
        /// Set to true only by UpdateEmployeeShift after the shift record has been saved. The
        /// static wrappers copy it out to their callers, so a caller can tell whether a clock move
        /// changed the employee shift number.
        /// </summary>
        private bool mIncrementedEmpShift;
        /// <summary>
        /// The cashier counterpart of mIncrementedEmpShift. It is set only by UpdateCashierShift
        /// after a successful save and is copied out by the same static wrappers.
        /// </summary>
        private bool mIncrementedCashierShift;

        // FOR MY LABOR LOGGING
        private static bool mTestMode = false;  // used to fake Labor return values in order to reproduce bugs
        /// <summary>
        /// Shared by every instance and passed into the EmplInfoHelper schedule checks, so their
        /// logging from every clock operation goes to one "Labor" log.
        /// </summary>
        private static MyLaborLogger mLaborLogger = new MyLaborLogger("Labor");

        #region Shared Labor Data

        /// <summary>log of timings of labor operations as part of sending check</summary>
        protected CLogger mLogger;

        /// <summary>employee signing in</summary>
        protected DbEmployee mEmployee;
        /// <summary>
        /// Filled lazily by GetCashier from the operator record for the current revenue center. It
        /// stays null when the employee has no cashier link, and then the cashier shift steps
        /// return early without changing anything.
        /// </summary>
        protected DbCashier mCashier;

        /// <summary>employee class</summary>
        protected DbEmployeeClass mEmployeeClass;

        /// <summary>privileges record</summary>
        protected DbRolePrivilegeSet mRolePrivileges;

        /// <summary>POS Employee Job Code</summary>
        protected DbJobCode mJobCode;
        /// <summary>Employee clock status (employee is already clocked in or out or job information?)</summary>
        /// this is being used for break information
        protected ValidatedEmployeeInfo mEmplInfo;
        /// <summary>Break rule object - EntPosRef is a kep used for identifying the break rule - PaidBreak is a bool field that is set to true if it is a paid break, else a normal bool field</summary>
        protected BreakConfig mBreakConfig;
        /// <summary>Misc configurations for break object, this object has various bool fields in it to record various option bits described below - promptForBreak, requireBreak, requireMinBreakDuration, promptForBreakName, authReqdEarlyOutPaidBreak, authReqdEarlyOutUnpaidBreak,authReqdLateOutPaidBreak, authReqdLateOutUnpaidBreak</summary>
        protected BreakRuleCollection mBreakRules;

        /// <summary>Authorizing employee ID</summary>
        protected DbKey.EmployeeID mAuthorizingEmployeeId;
        /// <summary>Name of revenue center for clocking in</summary>
        protected DbStringEntry mClockInRvcName;
        /// <summary>Object number of revenue center for clocking in</summary>
        private int mClockInRvcObjectNumber;

        /// <summary>flag to track if we ask user if they are going on break</summary>
        protected bool mGoingOnBreak;

        /// <summary>flag to track if break is paid or not</summary>
        protected bool mGoingOnPaidBreak;

        /// <summary>Flag used to indicate that the employee is being clocked in by another action - possibly ChangeIdAndClock</summary>
        protected bool mAutomatic;

        /// <summary>current time</summary>
        protected DateTime mTimeclockTimeUtc;

        /// <summary>Direct tips declared by employee - cash tips</summary>
        protected decimal mDirectTips;

        /// <summary>Indirect tips declared by employee - charged or tip outs collected</summary>
        protected decimal mIndirectTips;

        #endregion

        #region MyLabor proxy members

        /// <summary>
        /// Sent as the payPeriod of the summary labor request made at clock-out. That request is
        /// made only when the property's PrintWeekTotal option is on, and its regular and overtime
        /// hours go onto the clock-out chit.
        /// </summary>
        private const string CURRENT_PAY_PERIOD = "1";

        /// <summary>
        /// Both shift records start as empty objects, but the increment steps can replace them with
        /// the out value of GetEmployeeShiftInfo or GetCashierShiftInfo, which may be null. Every
        /// reader therefore checks for null, and the update steps also require ShiftNumber to be
        /// above zero before they save.
        /// </summary>
        protected ShiftInfo mEmployeeShift = new ShiftInfo();
        protected ShiftInfo mCashierShift = new ShiftInfo();

        #endregion

        /// <summary>Creates the labor support object and registers it as a print state provider</summary>
        /// <param name="op"></param>
        /// <param name="keyboardData"></param>
        /// <param name="logger"></param>
        public LaborSupport(OpsProcessor op, KeyboardData keyboardData, CLogger logger)
        {
            // The constructor caches the processor, its check session and its data store so the
            // other methods can reach them directly. Every instance, including those built by the
            // static helpers, registers itself so that dynamic printing can call
            // GetStateInfoForPrinting.
            mKeyboardData = keyboardData;
            OP = op;
            CS = op.CheckSession;
            DS = op.DataStore;
            mLogger = logger;
            // register this object as a prinstate provider for employee info
            WorkstationPrinters.AddStateProvider(this);
        }

        //************************************************************************
        /// <summary>Runs the action to clock the employee in.</summary>
        /// <returns>Result code success or failure.</returns>
        public CommandResult ClockIn()
        {
            // GetEmployeeAndTheirClockStatus prompts for the employee and reports through offline
            // whether labor data could be read. When offline, red mode runs with a confirmation
            // prompt. When online, an employee who is already clocked in gets an error. Otherwise
            // the clock-in uses the workstation's current revenue-center parameters with no preset
            // job, so GetJob chooses the job.
            bool offline = false;
            CommandResult result = GetEmployeeAndTheirClockStatus(ref offline);
            if (result.IsSuccess)
            {
                if (offline) // Initiate red mode
                {
                    result = RedModeClockIn(null, null, true);
                }
                else
                {
                    // mEmplInfo is read only on the online branch, because the offline path
                    // returns before the labor data is loaded and the field may be null or left
                    // over from an earlier read.
                    if (mEmplInfo.ClockedIn)
                    {
                        result = new CommandResult(EErrorIds.EmployeeAlreadyClockedIn);
                    }
                    else
                    {
                        result = ClockIn(CS.RvcParm, null);
                    }
                }
            }
            return result;
        }  // ClockIn

        //************************************************************************
        /// <summary>Runs the action to clock the employee out.</summary>
        /// <returns>Result code success or failure.</returns>
        public CommandResult ClockOut()
        {
            // Mirrors ClockIn. Offline goes to red mode with a prompt. An online employee who is
            // not clocked in gets EmployeeNotClockedIn. Otherwise the interactive clock-out chain
            // runs, because mAutomatic is false on this path.
            bool offline = false;
            CommandResult result = GetEmployeeAndTheirClockStatus(ref offline);
            if (result.IsSuccess)
            {
                if (offline)
                {
                    result = RedModeClockOut(null, true);
                }
                else
                {
                    if (!mEmplInfo.ClockedIn)
                    {
                        result = new CommandResult(EErrorIds.EmployeeNotClockedIn);
                    }
                    else
                    {
                        result = ClockOut(mEmployee.PayrollID);
                    }
                }
            }
            return result;
        }  // ClockOut

        //************************************************************************
        /// <summary>Runs the action to clock the employee in or out.</summary>
        /// <returns>Result code success or failure.</returns>
        public CommandResult ClockInOut()
        {
            // Toggles the employee's state: a clocked-in employee is clocked out and anyone else
            // is clocked in, each through the same chain the single-direction entry points use.
            CommandResult result;
            bool offline = false;
            result = GetEmployeeAndTheirClockStatus(ref offline);
            if (result.IsSuccess)
            {
                if (offline) // Initiate red mode
                {
                    // When offline there is no labor status to show which way to punch, so
                    // RedModeClockInOut asks the user whether this is a clock-out or a clock-in.
                    result = RedModeClockInOut();
                }
                else
                {
                    if (mEmplInfo.ClockedIn)
                    {
                        result = ClockOut(mEmployee.PayrollID);
                    }
                    else
                    {
                        result = ClockIn(CS.RvcParm, null);
                    }
                }
            }
            return result;
        }  // ClockInOut

        //************************************************************************
        /// <summary>
        /// Method to change the ready for delivery status of the employee
        /// </summary>
        /// <param name="clockIn"></param>
        private void AdjustAvailability(bool clockIn)
        {
            // Acts only for employees whose role allows delivery work. The command runs only when
            // the current availability differs from the target. For example, clocking in with
            // AvailableForDelivery false makes the inner test false, its negation true, and
            // RunCommand(employee, true, false) marks the employee available.
            if (OP.DataStore.ReadRolePrivilegesByEmployee(mEmployee.EmployeeID).AllowAsDeliveryEmployee)
            {
                // The inner expression is true when the employee is already in the wanted state
                // (available on clock-in, unavailable on clock-out), so the negation skips the
                // command in those two cases.
                if (!(clockIn && mEmployee.AvailableForDelivery ||
                    !clockIn && !mEmployee.AvailableForDelivery))
                {
                    EmployeeSelfAvailability cmd = new EmployeeSelfAvailability();
                    cmd.OpsProcessor = OP;
                    OpsLogger.Log(Elmetor.LES.EGateway.ELogLevel.LogNormal, () =>
                    {
                        return String.Format("Clock {0}: Changing Employee Status to {1}", clockIn ? "In" : "Out", clockIn ? "Available" : "Unavailable");
                    });
                    if (clockIn)
                        cmd.RunCommand(mEmployee, true, false);
                    else
                        cmd.RunCommand(mEmployee, false, true);
                }
            }
        }

        //************************************************************************
        /// <summary>This method is used by Change Employee Location to clock in and out for the old and new RVC</summary>
        /// <param name="employee"></param>
        /// <param name="newRvcId"></param>
        /// <returns></returns>
        internal CommandResult ClockInToNewRevenueCenter(DbEmployee employee, int newRvcId, DbRevenueCenterParameter newRvcParm)
        {
            // Setting mAutomatic first suppresses the confirmation, break, open-check and tip
            // prompts in ClockOut, the whole interactive check chain in ClockIn, and the
            // shift-increment prompts. mEmployee is set directly, without the employee prompt.
            mAutomatic = true;
            mEmployee = employee;

            CommandResult result = SetEmployeeInformation();
            if (result.IsFailed)
                return result;

            bool offline = false;
            result = GetEmployeeLaborData(ref offline);
            if (result.IsFailed)
                return result;

            // When labor data can't be read before the move, the method reports success without
            // any punch or chit, and the employee's labor state is left as it was.
            if (offline)
                return CommandResult.Success;


            // The job is captured here because the second GetEmployeeLaborData call replaces
            // mEmplInfo with the post-clock-out state. The same job is then reused for the
            // clock-in at the new revenue center.
            ELMETOR.myLabor.Proxy.Parameters.Job selectedJob = mEmplInfo.SelectedJob;

            if (selectedJob == null)
            {
                return new CommandResult(EErrorIds.JobNotFound);
            }

            // Because mAutomatic is set, this clock-out skips the confirmation and the break,
            // open-check, schedule and tip checks. It still raises the preview event, handles
            // shifts and sends the punch.
            result = ClockOut(employee.PayrollID);
            if (result.IsFailed)
                return result;

            // The data is reread so that ClockIn sees the clocked-out status and a fresh server
            // time for the new punch.
            result = GetEmployeeLaborData(ref offline);
            if (result.IsFailed)
                return result;

            if (offline)
            {
                // If the service went offline between the clock-out and the clock-in, an offline
                // clock-in chit is printed for the saved job and the move is reported as
                // successful.
                RedModeAutomaticClockIn(selectedJob);
                return CommandResult.Success;
            }

            // In automatic mode ClockIn skips the interactive checks and only needs a non-null
            // job. The new revenue-center parameters supply the chit's revenue-center name and the
            // punch's object number.
            result = ClockIn(newRvcParm, selectedJob);
            return result;

        }




        //************************************************************************
        /// <summary>GetEmployeeAndTheirClockStatus</summary>
        /// <param name="offline"></param>
        /// <returns></returns>
        internal CommandResult GetEmployeeAndTheirClockStatus(ref bool offline)
        {
            // Resets offline so that a value left over from the caller never leaks through when
            // the employee prompt fails.
            offline = false;
            CommandResult result = PromptForEmployeeAndReadEmployeeInformation(ETitlesIds.ClockInOut, EPromptsIds.ClockInOut);

            if (result.IsFailed)
            {
                return result;
            }

            // The offline state is read only after PromptForOnline has run with the employee's
            // role privileges, so its outcome decides which path is taken.
            OP.OfflineState.PromptForOnline(mRolePrivileges);

            if (OP.OfflineState.IsOfflineState)
            {
                // Returns success without loading labor data, so mEmplInfo may be null or stale.
                // Callers must branch on offline before they touch it.
                offline = true;
                return CommandResult.Success;
            }
            result = GetEmployeeLaborData(ref offline);

            return result;
        }  // GetEmployeeAndTheirClockStatus

        //************************************************************************
        /// <summary>ClockIn</summary>
        /// <param name="rvcParm"></param>
        /// <param name="job"></param>
        /// <returns></returns>
        protected CommandResult ClockIn(DbRevenueCenterParameter rvcParm, ELMETOR.myLabor.Proxy.Parameters.Job job)
        {
            // Before any clock-in checks, the posting interface is asked whether the employee is
            // pending termination. If the query itself fails, this check is skipped and the
            // clock-in carries on. Only an explicit true response blocks the new punch.
            AppOfflineInfo offInfo = new AppOfflineInfo(OP);
            PostingInterface posting = OP.TransactionState.PostingInterface;

            if (!string.IsNullOrEmpty(mEmplInfo.PayrollID))
            {
                CGwQueryPendingTerminationReq pendingTerminationReq = new CGwQueryPendingTerminationReq();
                pendingTerminationReq.mEmployeePayrollId = mEmplInfo.PayrollID;
                CGwQueryPendingTerminationRsp pendingTerminationRsp = new CGwQueryPendingTerminationRsp();
                if (posting.SendToCheckAndPosting(EMsgTypes.CGwQueryPendingTerminationReq, pendingTerminationReq, pendingTerminationRsp, offInfo).IsSuccess)
                {
                    if (pendingTerminationRsp.mPendingTermination == true)
                    {
                        return new CommandResult(EErrorIds.NewPunchesNotAllowedForPendingTerminationEmployee);
                    }
                }
            }

            // A non-success result from the job or authorization steps below stops the clock-in
            // before any event, shift change or punch happens.
            CommandResult result = CommandResult.Success;

            EmployeeClockInOutStatus status = EmployeeClockInOutStatus.OnTime;
            Job selectedJob = job;

            // Starts with the name of the given revenue center. GetRevenueCenter can overwrite it
            // when the job code asks for a revenue center, and the chit prints whichever name is
            // set last.
            mClockInRvcName = rvcParm.Name;
            int rvcObjectNumber = rvcParm.ObjectNumber;

            // If no labor data exists then error:
            if (mEmplInfo == null || mEmplInfo.Jobs == null || mEmplInfo.Jobs.Count <= 0)
            {
                // An employee with no jobs in the labor response is reported as "unable to contact
                // labor", because no punch can be built without a job.
                return new CommandResult(EErrorIds.UnableContactLabor);
            }


            // The automatic path runs none of the interactive checks. It fails only when the
            // caller passed no job, because it can't prompt for one.
            if (mAutomatic)
            {
                if (selectedJob == null)
                {
                    result = new CommandResult(EErrorIds.UnscheduledPunchJob);
                }
            }
            else
            {
                // The inner ClockIn receives the revenue center by value, so a prompted choice
                // comes back through this field. For example, if the station's revenue center is 3
                // and the job code prompts and the user picks 5, the field becomes 5 and 5 is sent
                // in the punch.
                mClockInRvcObjectNumber = rvcObjectNumber;
                result = ClockIn(ref status, ref selectedJob, rvcObjectNumber);
                rvcObjectNumber = mClockInRvcObjectNumber;
            }
            if (result.IsFailed)
                return result;

            OpsClockEventArgs clockArgs;
            // The preview event is raised before any shift change or punch, so a handler that
            // cancels leaves no side effects behind.
            result = ClockInPreviewEvent(selectedJob, out clockArgs);
            if (result.IsFailed)
                return result;

            // The employee shift is handled before the cashier shift because the cashier step
            // skips its own prompt whenever the employee prompting options are set; in that setup
            // the employee step has already asked the combined question.
            result = IncrementEmployeeShiftOnClockIn(selectedJob);
            if (result.IsFailed) return result;

            result = IncrementCashierShiftOnClockIn(selectedJob);
            if (result.IsFailed) return result;

            // A Logical rejection returns here, so the incremented shift numbers are never saved.
            // A Technical failure turns into a red-mode clock-in, and the saving and printing
            // below still follow when that succeeds.
            result = SendClockInToLaborService(status, selectedJob, rvcObjectNumber, clockArgs);
            if (result.IsFailed) return result;

            // Update the DB Record with new shift number
            UpdateEmployeeShift(selectedJob, (int)mEmployee.RevCtrID);
            UpdateCashierShift(selectedJob, (int)mEmployee.RevCtrID);
            // The online chit is printed with offlineOperation false, and the clock-in event and
            // the signed-in last action follow.
            PrintClockInChitsAndSetLastAction(selectedJob, clockArgs, false);

            return CommandResult.Success;

        }  // ClockIn


        //************************************************************************
        /// <summary>ClockIn</summary>
        /// <param name="status"></param>
        /// <param name="selectedJob"></param>
        /// <param name="revenueCenterObjectNumber"></param>
        /// <returns></returns>
        private CommandResult ClockIn(ref EmployeeClockInOutStatus status, ref Job selectedJob, int revenueCenterObjectNumber)
        {
            // The checks run in a fixed order: self or supervisor authorization, the workstation
            // limit, other stores, the minimum clocked-out interval, the schedule, the return from
            // a break, the job choice, the scheduled-job check and finally the revenue-center
            // prompt. Each check may prompt, and the first failure ends the clock-in.
            CommandResult result = EmployeeCanClockInOut(EAuthorizationIds.ClockIn);
            if (result.IsFailed)
                return result;

            result = ClockInOutOnThisUwsAllowed(mEmployee.UwsClockInLimits);
            if (result.IsFailed)
                return result;

            result = CheckClockedInAtOtherStores();
            if (result.IsFailed) return result;

            result = CheckMinimumClockOutTime();
            if (result.IsFailed) return result;

            // The schedule check may set status to ClockInUnscheduled. The break-return check
            // below may then overwrite status with its own result, so its value wins.
            result = CheckClockInPunchScheduled(ref status);
            if (result.IsFailed) return result;

            result = ReturningFromBreakChecks(ref status);
            if (result.IsFailed) return result;

            // When selectedJob was preset by the caller, GetJob still replaces it: it takes the
            // only job or prompts when there are several.
            result = GetJob(ref selectedJob);
            if (result.IsFailed) return result;

            // Update local cached state for "OnBreak" so selected job can be used in other validations.
            // This could be done better, but not sure of the impact without full testing.
            EmplInfoHelper.OnBreak(mEmplInfo);

            result = CheckScheduledJob();
            if (result.IsFailed) return result;

            // mJobCode is looked up by the job's EntPosRef. It decides whether a revenue center
            // must be chosen and is also used on the clock-in chit.
            mJobCode = DS.ReadJobCodeByNum(selectedJob.EntPosRef);

            // Only interactive clock-ins with a job code marked PromptForRvc ask for a revenue
            // center. GetRevenueCenter picks the only configuration without asking when just one
            // exists.
            if (mJobCode != null && mJobCode.PromptForRvc && !mAutomatic)
            {
                result = GetRevenueCenter(ref revenueCenterObjectNumber);
                if (result.IsFailed)
                    return result;
                mClockInRvcObjectNumber = revenueCenterObjectNumber;
            }
            return CommandResult.Success;
        }  // ClockIn

        //************************************************************************
        /// <summary>SendClockInToLaborService</summary>
        /// <param name="status"></param>
        /// <param name="selectedJob"></param>
        /// <param name="revenueCenterObjectNumber"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private CommandResult SendClockInToLaborService(EmployeeClockInOutStatus status, Job selectedJob, int revenueCenterObjectNumber, OpsClockEventArgs args)
        {
            // Builds the punch from the state gathered earlier. The authorizer comes from the last
            // authorization check, the shift number from mEmployeeShift after any increment, and
            // the time from the server time in the labor response rather than the local clock.
            ClockInOutInfo lastPunch = new ClockInOutInfo();
            lastPunch.AuthPayrollID = GetAuthEmployeePayrollId();
            lastPunch.ClockInOutStatus = status;
            lastPunch.JobCode = selectedJob.JobID;
            lastPunch.RevenueCenter = revenueCenterObjectNumber;
            lastPunch.PayrollID = mEmplInfo.PayrollID;
            lastPunch.ClockIn = true;
            lastPunch.Time = mTimeclockTimeUtc;
            if (mEmployeeShift != null)
            {
                lastPunch.ShiftNumber = mEmployeeShift.ShiftNumber;
            }

            // A logical error from the labor service rejects the punch,
            // a technical error falls back to red mode
            ClockResult sendClockInResult = SendClockInToLaborService(lastPunch);
            if (sendClockInResult.ErrorCode == ClockErrorCode.Logical)
            {
                return new CommandResult(EErrorIds.LaborServiceRejectedPunch);
            }
            else if (sendClockInResult.ErrorCode == ClockErrorCode.Technical)
            {
                // The preview args from the caller are passed on, so RedModeClockIn doesn't raise
                // the preview event a second time. The user still confirms the unsupervised
                // clock-in, and declining returns Cancelled.
                return RedModeClockIn(selectedJob, args, true);
            }
            return CommandResult.Success;
        }

        //************************************************************************
        //* Clock Out
        //************************************************************************

        //************************************************************************
        /// <summary>ClockOut</summary>
        /// <param name="employee"></param>
        /// <returns></returns>
        protected CommandResult ClockOut(DbEmployee employee)  // ClockOut
        {
            // Used by deactivation with mAutomatic already set. It does not call
            // SetEmployeeInformation, so only the labor data is loaded for the given employee. An
            // employee who is not clocked in counts as success, so deactivating someone who is off
            // the clock doesn't fail.
            mEmployee = employee;

            CommandResult result;
            bool offline = false;

            result = GetEmployeeLaborData(ref offline);
            if (offline)
            {
                // Offline goes to red mode without the confirmation prompt, because this path is
                // driven by code rather than by a user at the terminal.
                result = RedModeClockOut(null, false);
            }
            else if (!mEmplInfo.ClockedIn)
            {
                result = CommandResult.Success;
            }
            else
            {
                result = ClockOut(mEmployee.PayrollID);
            }
            return result;
        }

        //************************************************************************
        /// <summary>ClockOut</summary>
        /// <param name="payrollId"></param>
        /// <returns></returns>
        protected CommandResult ClockOut(string payrollId)
        {
            // A default BreakRule is sent as the punch's SelectedBreak when no break is chosen. It
            // is replaced only when AskUserIfTheyAreGoingOnBreak picks a rule.
            BreakRule breakRule = new BreakRule();

            EmployeeClockInOutStatus status = EmployeeClockInOutStatus.OnTime;
            CommandResult result = CommandResult.Success;

            // Stays false on the automatic path. That keeps the open-check, tip and shift steps on
            // their full-clock-out branches.
            bool goingOnBreak = false;

            if (!mAutomatic)
            {
                // The break question comes before the open-check, open-till, schedule and tip
                // steps, because each of those takes a shortcut when the employee is only going on
                // break.
                if (!OP.AskQuestion(mLogger, Elmetor.Ops.OpsText.EConfirmIds.ConfirmClockOut))
                {
                    return CommandResult.Cancelled;
                }

                result = EmployeeCanClockInOut(EAuthorizationIds.ClockOut);
                if (result.IsFailed)
                    return result;

                result = ClockInOutOnThisUwsAllowed(mEmployee.UwsClockOutLimits);
                if (result.IsFailed)
                    return result;

                result = GoingOnBreakChecks(out goingOnBreak, ref breakRule, out status);
                if (result.IsFailed) return result;

                result = CheckForOpenChecks(goingOnBreak);
                if (result.IsFailed) return result;

                result = CheckForOpenTills(goingOnBreak);
                if (result.IsFailed) return result;

                // Whether the break is paid comes from the chosen rule, so a default rule counts
                // as unpaid here.
                result = CheckClockOutPunchScheduled(goingOnBreak, breakRule.PaidBreak, ref status);
                if (result.IsFailed) return result;

                // Get employee tips for both direct and indirect - amounts may be declared or not - value will be stored in this command object for posting
                mDirectTips = 0.0M;
                // Both amounts are reset before the prompts, so a job that doesn't declare a tip
                // type leaves that amount at zero and nothing is posted for it below.
                mIndirectTips = 0.0M;
                result = GetTips(goingOnBreak, ref mDirectTips, ref mIndirectTips);
                if (result.IsFailed) return result;

            }

            OpsClockEventArgs clockArgs;
            // The preview event is raised after the interactive checks but before any shift or
            // punch work, so a handler can still cancel without side effects.
            result = ClockOutPreviewEvent(out clockArgs);
            if (result.IsFailed)
                return result;

            result = IncrementEmployeeShiftOnClockOut(goingOnBreak);
            if (result.IsFailed) return result;

            bool incrementCashierShift = true;
            // incrementCashierShift comes back false only when the user declines the cashier-shift
            // question. The cashier shift number is then left unchanged after the punch.
            result = IncrementCashierShiftOnClockOut(goingOnBreak, out incrementCashierShift);
            if (result.IsFailed) return result;

            ClockInOutInfo lastPunch = new ClockInOutInfo();
            lastPunch.AuthPayrollID = GetAuthEmployeePayrollId();
            lastPunch.ClockInOutStatus = status;
            // The clock-out punch carries revenue center 0 and the job from the current labor
            // data, or 0 when none is selected.
            lastPunch.RevenueCenter = 0;
            lastPunch.PayrollID = mEmplInfo.PayrollID;
            lastPunch.ClockIn = false;
            lastPunch.Time = mTimeclockTimeUtc;
            lastPunch.IndirectTips = (double)mIndirectTips;
            lastPunch.SelectedBreak = breakRule;
            lastPunch.CashTips = (double)mDirectTips;
            lastPunch.JobCode = (mEmplInfo.SelectedJob != null) ? mEmplInfo.SelectedJob.JobID : 0;
            if (mEmployeeShift != null)
            {
                lastPunch.ShiftNumber = mEmployeeShift.ShiftNumber;
            }
            // Weekly totals are fetched after the punch whatever its outcome.
            // GetLaborDetailsFromLaborService returns an empty object rather than null on failure,
            // so summaryLabor is non-null whenever PrintWeekTotal is on.
            ClockOutResult clockOutResult = SendClockOutToLaborService(lastPunch);

            SummaryLaborInfo summaryLabor = null;
            if (OP.CheckSession.PropertyParm.Timeclock.PrintWeekTotal)
            {
                EmployeeLaborRequestParams laborReq = new EmployeeLaborRequestParams();
                laborReq.payrollIdent = mEmplInfo.PayrollID;
                laborReq.revenueCenterPOSRef = 0;
                laborReq.payPeriod = CURRENT_PAY_PERIOD;
                summaryLabor = GetLaborDetailsFromLaborService(laborReq);
            }

            if (clockOutResult.ErrorCode != ClockErrorCode.Successful)
            {
                // Every non-success code is logged before it is acted on, so technical failures
                // that fall back to red mode also leave a trace.
                OpsLogger.LogAlways("Error sending clock out request to Labor service " + clockOutResult.ErrorCode.ToString());
            }

            if (clockOutResult.ErrorCode == ClockErrorCode.Logical)
            {
                // A Logical rejection returns before any shift increment, tip posting or chit. A
                // Technical failure falls back to a red-mode clock-out with a confirmation, and
                // declining that confirmation returns Cancelled.
                return new CommandResult(EErrorIds.LaborServiceRejectedPunch);
            }
            else if (clockOutResult.ErrorCode == ClockErrorCode.Technical)
            {
                result = RedModeClockOut(clockArgs, true);
            }
            else
            {
                result = CommandResult.Success;
            }

            if (result.IsFailed)
                return result;


            //Update after sending the Labordata out so that there is no gap in punches if the update fails
            if (mEmployeeShift != null && mEmployeeShift.ShiftNumber > 0)
            {
                // The offline state is checked again because the red-mode fallback above may leave
                // the workstation offline. Returning here ends the clock-out with no shift save,
                // no tip posting and no chit.
                if (OP.OfflineState.IsOfflineState)
                {
                    return new CommandResult(EErrorIds.OperationNotAllowedOffline);
                }
                // The shift number is incremented only after the punch, so the punch carries the
                // old number. For example, shift 4 is sent in the punch and the record is then
                // saved as 5. IncrementEmployeeShiftOnClockOut only reread the record.
                mEmployeeShift.ShiftNumber++;
                UpdateEmployeeShift(mEmplInfo.SelectedJob, (int)mEmployee.RevCtrID);
            }

            // The cashier shift advances the same way, but only when the user didn't decline the
            // cashier prompt.
            if (mCashierShift != null && mCashierShift.ShiftNumber > 0 && incrementCashierShift)
            {
                if (OP.OfflineState.IsOfflineState)
                {
                    return new CommandResult(EErrorIds.OperationNotAllowedOffline);
                }
                mCashierShift.ShiftNumber++;
                UpdateCashierShift(mEmplInfo.SelectedJob, (int)mEmployee.RevCtrID);
            }

            // Record the tips submitted.
            // Note: Intentionally done after the ClockOut to handle faster labor service edge cases.
            if (mIndirectTips != 0M)
            {
                // Indirect tips are posted with isDirectTips false and direct tips with true. Zero
                // amounts are skipped, and each post shows its own prompt area while it runs.
                PostTipTotals(mEmployee.EmployeeID, mIndirectTips, false);
            }
            if (mDirectTips != 0M)
            {
                PostTipTotals(mEmployee.EmployeeID, mDirectTips, true);
            }

            //The ClockChit Object that contains information about the Accumulated Hours.
            if (summaryLabor != null)
            {
                // Passes the per-job summary rows when weekly totals were fetched, so the chit can
                // sum regular and overtime hours. It passes null otherwise.
                PrintClockOutChitsAndSetLastAction(clockArgs, clockOutResult, summaryLabor.details, false);
            }
            else
            {
                PrintClockOutChitsAndSetLastAction(clockArgs, clockOutResult, null, false);
            }



            return CommandResult.Success;
        }


        #region DEACTIVATION

        //************************************************************************
        public static PosCoreResult DeactivateEmployee(OpsProcessor OP, string payrollId, DateTime deactivationDate)
        {
            // Runs three stages: mark the employee pending termination through the posting
            // interface, send the termination to the labor service, then clock the employee out
            // automatically. Data names the stage that failed. The initial result code stays in
            // place for the failures before the labor request.
            PosCoreResult result = new PosCoreResult(PosCoreText.EPosCoreResultIds.PowerIdOk);
            AppOfflineInfo odi = new AppOfflineInfo(OP);
            // Nothing is attempted when the application reports offline or the payroll ID is
            // blank. Both cases set Data to "CapsOffline" and share one log message.
            if (!odi.IsOffline && !string.IsNullOrEmpty(payrollId))
            {
                OpsLogger.LogAlways("Started updating CAPS and Enterprise databases");
                PostingInterface posting = OP.TransactionState.PostingInterface;
                DbEmployee emp = OP.DataStore.ReadEmployeeByPayrollID(payrollId);
                if (emp != null)
                {
                    // Setting the pending-termination flag is what later makes the query in
                    // ClockIn refuse new punches for this employee.
                    CGwUpdatePendingTerminationReq carmelReq = new CGwUpdatePendingTerminationReq();
                    carmelReq.mEmployeePayrollId = payrollId;
                    carmelReq.mWorkstationDbId = OP.OpsContext.WorkstationID;
                    carmelReq.mPendingTermination = true;
                    carmelReq.mDontNotify = false;
                    carmelReq.mEmployeeDbId = emp.EmployeeID.Value;
                    CGwUpdatePendingTerminationRsp carmelRsp = new CGwUpdatePendingTerminationRsp();
                    if (posting.SendToCheckAndPosting(EMsgTypes.CGwUpdatePendingTerminationReq, carmelReq, carmelRsp, odi).IsSuccess)
                    {
                        //bump the db record timestamp
                        OP.UpdateStatusDataSet.RaiseEvent(new UpdateStatusDataEvent(OP.OpsContext.WorkstationID));

                        OpsLogger.LogAlways("Successfully updated the CAPS database");
                        //Now send the deactivation request to labor service

                        //Send employee termination request to labor service
                        EmployeeTerminationInfo terminationRequest = new EmployeeTerminationInfo();
                        terminationRequest.PayrollID = payrollId;
                        terminationRequest.TerminationDate = deactivationDate;
                        // SendDeactivateToLaborService catches its own exceptions and starts with
                        // Successful false, so any failure in the exchange lands in the failure
                        // branch below with its message logged.
                        EmployeeTerminationResult terminationResult = SendDeactivateToLaborService(OP, terminationRequest);


                        if (terminationResult.Successful == false)
                        {
                            result = PosCoreResult.Failed;
                            result.Data = "DeactivationFailed";
                            OpsLogger.LogAlways("Failed to deactivate the employee - PayrollId : " + payrollId);
                            OpsLogger.LogAlways(terminationResult.Messages);
                        }
                        else
                        {
                            result = PosCoreResult.Success;
                            OpsLogger.LogAlways("Successfully terminated the employee through myLabor services - PayrollId : " + payrollId);


                            // clockout the employee through ops press
                            var kbd = new KeyboardData();
                            // A throwaway instance with mAutomatic set performs the clock-out, so
                            // none of the interactive prompts appear. If the employee is not
                            // clocked in, ClockOut(emp) returns success.
                            var logger = new CLogger(nameof(ClockOut));
                            var labourSupport = new LaborSupport(OP, kbd, logger);
                            labourSupport.mAutomatic = true;
                            var cmdResult = labourSupport.ClockOut(emp);
                            if (cmdResult.IsFailed)
                            {
                                result = PosCoreResult.Failed;
                                result.Data = "ClockOutFailed";
                                OpsLogger.LogAlways("Failed to clockout deactivated employee");
                            }
                        }
                    }
                    else
                    {
                        result.Data = "CapsUpdateFailed";
                        OpsLogger.LogAlways("Failed to update PendingTermination optionbit in databases");
                    }

                }
                else
                {
                    result.Data = "CapsUpdateFailed";
                    OpsLogger.LogAlways("Failed to read employee record. Failed to update PendingTermination optionbit in databases");
                }
            }
            else
            {
                result.Data = "CapsOffline";
                OpsLogger.LogAlways("Employee has no payrollId. Employee termination will not proceed");
            }

            return result;
        }

        #endregion

        #region Employee and Cashier Shifts

        //************************************************************************
        /// <summary>
        /// Check shift tracking parameters and increment employee record shift number
        /// </summary>
        /// <param name="selectedJob"></param>
        /// <returns></returns>
        private CommandResult IncrementEmployeeShiftOnClockIn(Job selectedJob)
        {
            // Acts only when shift tracking is on and the employee is not returning from a break.
            // The shift advances on a job change (when both the revenue-center option and the role
            // privilege allow it) or on every clock-in (under the same two-part rule). For
            // example, a stored shift with JobID 7 and a new job 9 makes CheckJobChange true.
            CommandResult result = CommandResult.Success;
            if (CS.RvcParm.Confirm.EnableShiftTracking && !EmplInfoHelper.OnBreak(mEmplInfo))
            {
                DbRolePrivilegeSet dbRolePrivs = OP.DataStore.ReadRolePrivilegesByEmployee(mEmployee.EmployeeID);
                bool cashierShiftIncrement = false;
                ShiftInfo cashierShift = null;
                if (CS.RvcParm.Confirm.IncrementEmployeeShiftWhenChangingJob && dbRolePrivs.IncrementEmployeeShiftWhenChangingJob)
                {
                    // The local cashierShift is filled from GetEmployeeShiftInfo here, so it holds
                    // the employee's shift record and is reused below to avoid a second read.
                    Elmetor.Ops.Posting.Update.GetEmployeeShiftInfo(OP, mEmployee.EmployeeInstanceID, mEmployee.ShiftNumber, out cashierShift);
                    cashierShiftIncrement = CheckJobChange(cashierShift, selectedJob);
                }
                if (cashierShiftIncrement || CS.RvcParm.Confirm.IncrementEmployeeShiftWhenClockingIn && dbRolePrivs.IncrementEmployeeShiftWhenClockingIn)
                {
                    // With both employee and cashier prompting on, one combined question covers
                    // both shifts, and the cashier step then doesn't ask again. Declining either
                    // question cancels the whole clock-in.
                    if (!mAutomatic && CS.RvcParm.Confirm.PromptBeforeIncrementingEmployeeShift && dbRolePrivs.PromptBeforeIncrementingEmployeeShift)
                    {
                        if (CS.RvcParm.Confirm.PromptBeforeIncrementingCashierShift && dbRolePrivs.PromptBeforeIncrementingCashierShift)
                        {
                            if (!OP.AskQuestion(Elmetor.Ops.OpsText.EConfirmIds.IncrementEmployeeAndCashierShift))
                            {
                                return CommandResult.Cancelled;
                            }
                        }
                        else if (!OP.AskQuestion(Elmetor.Ops.OpsText.EConfirmIds.IncrementEmployeeShift))
                        {
                            return CommandResult.Cancelled;
                        }
                    }

                    mEmployeeShift = cashierShift;
                    if (mEmployeeShift == null)
                        Elmetor.Ops.Posting.Update.GetEmployeeShiftInfo(OP, mEmployee.EmployeeInstanceID, mEmployee.ShiftNumber, out mEmployeeShift);

                    // The offline check comes after the prompts but before any mutation, so an
                    // offline workstation fails without changing the shift record.
                    if (OP.OfflineState.IsOfflineState)
                    {
                        return new CommandResult(EErrorIds.OperationNotAllowedOffline);
                    }

                    if (mEmployeeShift != null)
                    {
                        // The increment happens only in memory here. It is saved by
                        // UpdateEmployeeShift after the punch has been sent, and a Logical
                        // rejection leaves the stored record untouched.
                        mEmployeeShift.ShiftNumber += 1;
                        mEmployee.ShiftNumber = mEmployeeShift.ShiftNumber;
                    }
                }
            }
            return result;
        }

        //************************************************************************
        /// <summary>
        /// Increment the employee record shift number
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <returns></returns>
        private CommandResult IncrementEmployeeShiftOnClockOut(bool goingOnBreak)
        {
            // On clock-out this step only rereads the shift record and handles the prompt. The
            // increment itself happens after the punch in ClockOut. Breaks are skipped so the
            // shift continues across them.
            CommandResult result = CommandResult.Success;
            if (CS.RvcParm.Confirm.EnableShiftTracking && !goingOnBreak)
            {
                DbRolePrivilegeSet dbRolePrivs = OP.DataStore.ReadRolePrivilegesByEmployee(mEmployee.EmployeeID);
                if (CS.RvcParm.Confirm.IncrementEmployeeShiftWhenClockingOut && dbRolePrivs.IncrementEmployeeShiftWhenClockingOut)
                {
                    if (!mAutomatic && CS.RvcParm.Confirm.PromptBeforeIncrementingEmployeeShift && dbRolePrivs.PromptBeforeIncrementingEmployeeShift)
                    {
                        if (CS.RvcParm.Confirm.PromptBeforeIncrementingCashierShift && dbRolePrivs.PromptBeforeIncrementingCashierShift)
                        {
                            if (!OP.AskQuestion(Elmetor.Ops.OpsText.EConfirmIds.IncrementEmployeeAndCashierShift))
                            {
                                return CommandResult.Cancelled;
                            }
                        }
                        else if (!OP.AskQuestion(Elmetor.Ops.OpsText.EConfirmIds.IncrementCashierShift))
                        {
                            return CommandResult.Cancelled;
                        }
                    }

                    // A null record from the read leaves mEmployeeShift null, and ClockOut then
                    // skips the post-punch increment.
                    Elmetor.Ops.Posting.Update.GetEmployeeShiftInfo(OP, mEmployee.EmployeeInstanceID, mEmployee.ShiftNumber, out mEmployeeShift);

                    if (mEmployeeShift != null)
                    {
                        mEmployee.ShiftNumber = mEmployeeShift.ShiftNumber;
                    }
                }
            }
            return result;
        }

        //************************************************************************
        /// <summary>UpdateEmployeeShift</summary>
        /// <param name="job"></param>
        /// <param name="revCtrId"></param>
        /// <returns></returns>
        private CommandResult UpdateEmployeeShift(Job job, int revCtrId)
        {
            // Saves only records with a positive shift number. A null job is stored as JobID 0,
            // and the revenue center is recorded so a later comparison can spot a switch. Only a
            // successful save sets mIncrementedEmpShift and syncs mEmployee.ShiftNumber.
            CommandResult result = CommandResult.Success;
            if (mEmployeeShift != null && mEmployeeShift.ShiftNumber > 0)
            {
                mEmployeeShift.RevCtrID = revCtrId; // Update the RvcID so that we can tell whether they switched RVCs and the shift needs to also change
                if (job == null)
                    mEmployeeShift.JobID = 0;
                else
                    mEmployeeShift.JobID = job.JobID;
                result = Elmetor.Ops.Posting.Update.UpdateEmployeeShift(OP, mEmployee, mEmployeeShift);
                if (result.IsSuccess)
                {
                    this.mIncrementedEmpShift = true;
                    mEmployee.ShiftNumber = mEmployeeShift.ShiftNumber;
                }
            }
            return result;
        }

        //************************************************************************
        /// <summary>
        /// Check shift tracking parameters and increment cashier record shift number
        /// </summary>
        /// <param name="selectedJob"></param>
        /// <returns></returns>
        private CommandResult IncrementCashierShiftOnClockIn(Job selectedJob)
        {
            // Mirrors the employee clock-in increment for the cashier record. It returns success
            // without changes when the employee has no cashier, because GetCashier finds no
            // operator record or cashier link.
            CommandResult result = CommandResult.Success;
            if (CS.RvcParm.Confirm.EnableShiftTracking && !EmplInfoHelper.OnBreak(mEmplInfo))
            {
                DbRolePrivilegeSet dbRolePrivs = OP.DataStore.ReadRolePrivilegesByEmployee(mEmployee.EmployeeID);
                bool cashierShiftIncrement = false;
                ShiftInfo cashierShift = null;
                if (CS.RvcParm.Confirm.IncrementCashierShiftWhenChangingJob && dbRolePrivs.IncrementCashierShiftWhenChangingJob)
                {
                    if (!GetCashier())
                    {
                        return result;
                    }
                    Elmetor.Ops.Posting.Update.GetCashierShiftInfo(OP, (int)mCashier.CashierID, mCashier.ShiftNumber, out cashierShift);
                    cashierShiftIncrement = CheckJobChange(cashierShift, selectedJob);
                }
                if (cashierShiftIncrement || CS.RvcParm.Confirm.IncrementCashierShiftWhenClockingIn && dbRolePrivs.IncrementCashierShiftWhenClockingIn)
                {
                    if (!GetCashier())
                    {
                        return result;
                    }
                    if (!mAutomatic && CS.RvcParm.Confirm.PromptBeforeIncrementingCashierShift && dbRolePrivs.PromptBeforeIncrementingCashierShift)
                    {
                        // The cashier step asks on its own only when neither the revenue-center
                        // option nor the role privilege has employee-shift prompting turned on.
                        // Declining returns Success, so the clock-in goes on without a cashier
                        // increment.
                        if (!CS.RvcParm.Confirm.PromptBeforeIncrementingEmployeeShift && !dbRolePrivs.PromptBeforeIncrementingEmployeeShift)
                        {
                            // If neither EmployeeShift is prompting, then ask the prompt here
                            if (!OP.AskQuestion(Elmetor.Ops.OpsText.EConfirmIds.IncrementEmployeeShift))
                            {
                                return CommandResult.Success;
                            }
                        }
                        // Else do nothing - Employee Shift will prompt to increment the Cashier, to simplify the user interface
                    }

                    if (OP.OfflineState.IsOfflineState)
                    {
                        return new CommandResult(EErrorIds.OperationNotAllowedOffline);
                    }

                    // Reuses the record read for the job-change check, and reads it only when no
                    // such check was made. The increment stays in memory until UpdateCashierShift
                    // runs after the punch.
                    mCashierShift = cashierShift;
                    if (mCashierShift == null)
                        Elmetor.Ops.Posting.Update.GetCashierShiftInfo(OP, (int)mCashier.CashierID, mCashier.ShiftNumber, out mCashierShift);

                    if (mCashierShift != null)
                    {
                        mCashierShift.ShiftNumber += 1;
                        mCashier.ShiftNumber = mCashierShift.ShiftNumber;
                    }
                }
            }
            return result;
        }

        //************************************************************************
        /// <summary>
        /// Increment the cashier record shift number
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <returns></returns>
        private CommandResult IncrementCashierShiftOnClockOut(bool goingOnBreak, out bool incrementCashierShift)
        {
            CommandResult result = CommandResult.Success;
            // Defaults to true so that ClockOut also advances the cashier shift whenever this step
            // doesn't run or doesn't prompt.
            incrementCashierShift = true;
            if (CS.RvcParm.Confirm.EnableShiftTracking && !goingOnBreak)
            {
                DbRolePrivilegeSet dbRolePrivs = OP.DataStore.ReadRolePrivilegesByEmployee(mEmployee.EmployeeID);
                if (CS.RvcParm.Confirm.IncrementCashierShiftWhenClockingOut && dbRolePrivs.IncrementCashierShiftWhenClockingOut)
                {
                    if (!GetCashier())
                    {
                        return result;
                    }
                    if (!mAutomatic && CS.RvcParm.Confirm.PromptBeforeIncrementingCashierShift && dbRolePrivs.PromptBeforeIncrementingCashierShift)
                    {
                        if (!CS.RvcParm.Confirm.PromptBeforeIncrementingEmployeeShift && !dbRolePrivs.PromptBeforeIncrementingEmployeeShift)
                        {
                            // If neither EmployeeShift is prompting, then ask the prompt here
                            if (!OP.AskQuestion(Elmetor.Ops.OpsText.EConfirmIds.IncrementCashierShift))
                            {
                                incrementCashierShift = false;
                                return CommandResult.Success;
                            }
                        }
                        // Else do nothing - Employee Shift will prompt to increment the Cashier, to simplify the user interface
                    }

                    // Rereads the stored cashier record. The increment happens later in ClockOut,
                    // and only when the record is non-null with a positive number.
                    Elmetor.Ops.Posting.Update.GetCashierShiftInfo(OP, (int)mCashier.CashierID, mCashier.ShiftNumber, out mCashierShift);

                    if (mCashierShift != null)
                    {
                        mCashier.ShiftNumber = mCashierShift.ShiftNumber;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the cashier once per instance from the operator record for the current revenue
        /// center. It needs a revenue-center configuration and an operator with a cashier ID above
        /// zero, and returns whether a cashier is now available.
        /// </summary>
        private bool GetCashier()
        {
            if (mCashier == null && CS.RvcConfig != null)
            {
                var dbOperator = OP.DataStore.ReadOperatorByEmployeeID((int)CS.RvcConfig.RevCtrID, mEmployee.EmployeeID);
                if (dbOperator != null && (int)dbOperator.CashierID > 0)
                {
                    mCashier = OP.DataStore.ReadCashierByID((int)(CS.RvcConfig.RevCtrID), dbOperator.CashierID);
                }
            }
            return (mCashier != null);
        }

        //************************************************************************
        /// <summary>UpdateCashierShift</summary>
        /// <param name="job"></param>
        /// <param name="revCtrId"></param>
        /// <returns></returns>
        private CommandResult UpdateCashierShift(Job job, int revCtrId)
        {
            // Mirrors UpdateEmployeeShift for the cashier. It sets the revenue center and JobID (0
            // for no job), saves, and on success sets mIncrementedCashierShift and syncs
            // mCashier.ShiftNumber.
            CommandResult result = CommandResult.Success;
            if (mCashierShift != null && mCashierShift.ShiftNumber > 0)
            {
                mCashierShift.RevCtrID = revCtrId; // Update the RvcID so that we can tell whether they switched RVCs and the shift needs to also change
                if (job == null)
                    mCashierShift.JobID = 0;
                else
                    mCashierShift.JobID = job.JobID;
                result = Elmetor.Ops.Posting.Update.UpdateCashierShift(OP, mCashier, mCashierShift);
                if (result.IsSuccess)
                {
                    this.mIncrementedCashierShift = true;
                    mCashier.ShiftNumber = mCashierShift.ShiftNumber;
                }
            }
            return result;
        }

        //************************************************************************
        /// <summary>
        /// Check whether the job selected matches the employee information of the job selected in shiftInfo
        /// </summary>
        /// <param name="shiftInfo"></param>
        /// <param name="job"></param>
        /// <returns></returns>
        private bool CheckJobChange(ShiftInfo shiftInfo, Job job)
        {
            // Decides whether the job counts as changed. With no record, any job with JobID above
            // 0 counts as changed. With a record and a job, the IDs are compared. With a record
            // and no job, any JobID of 0 or more counts as changed. With neither, nothing changed.
            // For example, a record with JobID 0 and a null job gives true.
            if (shiftInfo == null)
            {
                if (job != null)
                {
                    return job.JobID > 0;
                }
            }
            else
            {
                if (job != null)
                {
                    return shiftInfo.JobID != job.JobID;
                }
                else
                {
                    return shiftInfo.JobID >= 0;
                }
            }
            return false;
        }
        #endregion

        //****************************************************************************
        /// <summary>PrintTimecardPromptEmployeeAndAuth - called from DataStore operation</summary>
        /// <param name="employeeId">return of employeeId of employee for whom timecard is to be printed</param>
        /// <returns></returns>
        internal CommandResult PrintTimecardPromptEmployeeAndAuth(ref long employeeId)
        {
            // employeeId is returned through ref before authorization, so the caller receives it
            // even when the authorization is cancelled. The employee and any authorizer both need
            // the ViewEmployeeTimecard privilege.
            CommandResult result = PromptForEmployeeAndReadEmployeeInformation(ETitlesIds.PrintTimecard, EPromptsIds.PrintTimecard);
            if (!result.IsSuccess) return result;
            employeeId = mEmployee.EmployeeID.Value;

            if (CheckEmployeeTimeClockAuth(MyLaborPrivileges.ViewEmployeeTimecard,
                                           MyLaborPrivileges.ViewEmployeeTimecard,
                                           EAuthorizationIds.CurrentEmployeeTimecard,
                                           null))
            {
                return CommandResult.Success;
            }

            return CommandResult.Cancelled;

        }

        #region TIPS

        /// <summary>
        /// Posts one declared tip total for the current revenue center, serving period and
        /// workstation. The posting prompt is shown while it runs and the ready prompt is restored
        /// afterwards whatever the outcome. A failure is logged with its amount and wrapped in a
        /// CommandResult.
        /// </summary>
        private CommandResult PostTipTotals(DbKey.EmployeeID employeeId, decimal amount, bool isDirectTips)
        {
            AppOfflineInfo ai = new AppOfflineInfo(OP);
            ai.AppCanCancel = true;
            OP.SetPromptArea(EPromptsIds.PostTotalsPrompt);
            CGwTipDeclared userTipDeclared = new CGwTipDeclared();
            userTipDeclared.mIsDirect = isDirectTips;
            userTipDeclared.mIsOffline = false;
            userTipDeclared.mRvcDbId = (int)CS.RvcConfig.RevCtrID;
            userTipDeclared.mSprdDbId = (int)CS.CurrentServingPeriod.DbId;
            userTipDeclared.mTipTotal = amount;
            userTipDeclared.mTransEmplDbId = employeeId.Value;
            userTipDeclared.mUwsID = (int)CS.TransState.WorkstationId;
            PosCoreResult result = Elmetor.PosCore.Posting.PostTotals.PosTipDeclared(ai, userTipDeclared, CS.TransState.PostingInterface, false);
            OP.SetReadyPrompt();
            if (result.IsFailed)
            {
                OpsLogger.LogAlways(String.Format("Error posting tip totals. employeeid={0}, amount={1}, isDirectTips={2}", employeeId.Value, amount, isDirectTips));
                return new CommandResult(result);
            }
            return CommandResult.Success;
        }
        #endregion

        //****************************************************************************
        //* getters for employee labor data
        //****************************************************************************

        //************************************************************************
        /// <summary>
        /// Reads the employee's labor data from the labor service by payroll id
        /// </summary>
        /// <param name="offline"></param>
        /// <returns></returns>
        protected CommandResult GetEmployeeLaborData(ref bool offline)
        {
            // Looks the employee up by payroll ID with the "PAYROLL" type, then checks the
            // returned status. Transport problems set offline and still return Success, so callers
            // must test offline before reading mEmplInfo.
            EmployeeInfoRequestParams emplParams = new EmployeeInfoRequestParams();
            emplParams.EmpID = mEmployee.PayrollID;
            emplParams.TypeString = "PAYROLL";
            CommandResult result = GetEmployeeClockStatus(emplParams, ref offline);
            if (result.IsFailed)
                return result;

            result = CheckLaborResponse();
            if (result.IsFailed)
                return result;

            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="emplParams"></param>
        /// <param name="offline"></param>
        /// <returns></returns>
        private CommandResult GetEmployeeClockStatus(EmployeeInfoRequestParams emplParams, ref bool offline)
        {
            // In test mode, fake labor data fills the employee info and break fields and the
            // service is never contacted.
            if (mTestMode)  // testing hook used to reproduce error conditions
            {
                LaborTester.CreateFakeData(OP, ref mEmplInfo, ref mBreakConfig, ref mBreakRules);
                return CommandResult.Success;
            }

            // Format data to send to Data bridge 
            CGwLaborGenericReq req = new CGwLaborGenericReq();
            req.mMessageType = CGwLaborMessageType.GetEmplInfo;
            // The parameters are serialized to XML and wrapped in a generic labor request whose
            // message type tells the service to return employee information.
            req.mData = Serializer.ObjectToXml(emplParams);

            bool respWasSerialized;
            CGwLaborGenericResp laborResp = new CGwLaborGenericResp();

            // Time this operation
            PosCoreResult result = SendRequestToLaborService(req, ref laborResp, out respWasSerialized);

            // Is the configuration invalid? If so tell the user
            if (laborResp.mReturnCode == CGwErrorCode.INVALID_PROXY_SERVICE_CONFIGURATION)
            {
                // An invalid proxy configuration is shown to the user here, and NoMessage keeps
                // the caller from showing a second error. The return code is read even if the send
                // failed, from a freshly created response object.
                OP.ShowError(EErrorIds.ClockInOutConfigurationInvalid);
                return CommandResult.NoMessage;
            }

            ValidatedEmployeeInfoExt emplInfoExt = new ValidatedEmployeeInfoExt();
            // Any failure found by the check sets offline and returns before the fields below are
            // assigned, so mEmplInfo and the break data keep whatever values they had before.
            CheckResultOfCallToLaborService(ref offline, laborResp, result, ref emplInfoExt);

            if (offline)
            {
                return CommandResult.Success;
            }

            mEmplInfo = emplInfoExt.EmployeeInformation;
            // The service's time becomes the punch time and the chit time, so online punches never
            // use the workstation clock.
            mTimeclockTimeUtc = emplInfoExt.TimeclockTimeUtc;

            mBreakRules = emplInfoExt.BreakRules;
            mBreakConfig = emplInfoExt.BreakConfig;

            // Replaces missing break configuration, break rules and privileges with empty objects,
            // so later checks can read them without null tests. mEmplInfo is known to be non-null
            // here because the result check has already turned a null into offline.
            CheckMyLaborObjects();

            return CommandResult.Success;
        }

        //************************************************************************
        private PosCoreResult SendRequestToLaborService(CGwLaborGenericReq laborRequest, ref CGwLaborGenericResp laborResponse, out bool respWasSerialized)
        {
            // The request may be cancelled by the user while waiting. The elapsed tick count
            // around the send is recorded in mLogger under "SendRequest".
            AppOfflineInfo offInfo = new AppOfflineInfo(OP);
            offInfo.AppCanCancel = true;
            uint time1 = (uint)Environment.TickCount;
            PosCoreResult result = OP.TransactionState.PostingInterface.SendMessage(EMsgTypes.CGwLaborGenericReq, laborRequest, laborResponse, offInfo, out respWasSerialized);
            mLogger.AppendTiming(ref time1, "SendRequest");

            return result;
        }

        //*************************************************************************
        // 
        private static void CheckResultOfCallToLaborService(ref bool offline, CGwLaborGenericResp laborResponse, PosCoreResult posCoreResult, ref ValidatedEmployeeInfoExt returnedEmplInfo)
        {
            // The checks run in order: transport result, service return code, deserialization,
            // presence of the server time, presence of employee info. Each failure is logged and
            // only sets offline, because this static method can report only through its
            // parameters.
            if (!posCoreResult.IsSuccess)
            {
                OpsLogger.LogAlways("Labor: Error reading employee timecard information: " + posCoreResult.ToString());
                offline = true;
                return;
            }

            if (laborResponse.mReturnCode != CGwErrorCode.OK)
            {
                OpsLogger.LogAlways("Labor: Error reading employee timecard information: " + laborResponse.mReturnCode.ToString());
                offline = true;
                return;
            }

            // The as cast gives null both when the payload deserializes to another type and when
            // deserialization yields nothing. The null branch then logs which of the three cases
            // applies.
            returnedEmplInfo = Serializer.XmlToObject(laborResponse.mData, typeof(ValidatedEmployeeInfoExt)) as ValidatedEmployeeInfoExt;
            if (returnedEmplInfo == null)
            {
                if (laborResponse.mData == null)
                {
                    OpsLogger.LogAlways("Labor: Error reading employee timecard information: returned mData is null");
                }
                else if (laborResponse.mData.Length == 0)
                {
                    OpsLogger.LogAlways("Labor: Error reading employee timecard information: returned mData is zero length");
                }
                else
                {
                    OpsLogger.LogAlways("Labor: Error reading employee timecard information: null data returned");
                    TODO_REMOVE_CeDebugLogging(laborResponse);
                }
                offline = true;
                return;
            }

            // A time equal to DateTime.MinValue means the response carried no server time, and a
            // punch can't be stamped without one.
            if (returnedEmplInfo.TimeclockTimeUtc == DateTime.MinValue)
            {
                OpsLogger.LogAlways("Labor: Error reading employee timecard information: time not returned");
                offline = true;
                return;
            }

            if (returnedEmplInfo.EmployeeInformation == null)
            {
                OpsLogger.LogAlways("Unable to contact labor service (GetEmployeeInfo returned null data)");
                offline = true;
                return;
            }
        }

        //*************************************************************************
        //  logging for diagnosis of deserialization errors
        private static void TODO_REMOVE_CeDebugLogging(CGwLaborGenericResp laborResponse)
        {
            // Diagnostic output only. It logs the type name found in the payload, whether the
            // runtime can resolve that type, and the runtime type of ValidatedEmployeeInfoExt, so
            // that a deserialization mismatch can be traced.
            String typeName = Serializer.GetTypeInformation(laborResponse.mData);
            if (typeName != null)
            {
                OpsLogger.LogAlways("Labor: object type: " + typeName);
            }

            Type emplInfoType = Type.GetType(typeName, false, true);
            if (emplInfoType != null)
            {
                OpsLogger.LogAlways("Labor: Type: " + emplInfoType.ToString());
                XmlSerializer emplInfoSerializer = new XmlSerializer(emplInfoType);
                if (emplInfoSerializer == null)
                {
                    OpsLogger.LogAlways("Labor: XmlSerializer object is null");
                }

                Object emplInfo = new ValidatedEmployeeInfoExt();
                Type xxx = emplInfo.GetType();
                if (emplInfo == null)
                {
                    OpsLogger.LogAlways("Labor: ValidatedEmployeeInfoExt not crteated.");
                }
                if (xxx == null)
                {
                    OpsLogger.LogAlways("Labor: ValidatedEmployeeInfoExt type is null");
                }
                else
                {
                    OpsLogger.LogAlways("Labor: ValidatedEmployeeInfoExt type is " + xxx.ToString());
                }
            }
            else
            {
                OpsLogger.LogAlways("Labor: Type is null!");
            }
        }


        //*************************************************************************
        // 
        private void CheckMyLaborObjects()
        {
            // Runs only after a successful read, so it fills only the sub-objects the service left
            // empty.
            if (mBreakConfig == null)
            {
                mBreakConfig = new BreakConfig();
            }
            if (mBreakRules == null)
            {
                mBreakRules = new BreakRuleCollection();
            }
            if (mEmplInfo.Privileges == null)
            {
                mEmplInfo.Privileges = new EmployeePrivileges();
            }
        }

        //*************************************************************************
        // Operation Checks and Prompts
        //***********************************************
        protected CommandResult CheckLaborResponse()
        {
            // A null mEmplInfo passes, because on the offline path no labor data was read. Each
            // known bad status maps to its own error. Any other status, such as the
            // minimum-interval one checked later, passes provided the payroll ID isn't blank.
            if (mEmplInfo == null)
            {
                return CommandResult.Success;
            }

            switch (mEmplInfo.Status)
            {
                case ValidateEmpIDStatus.IDNotUnique:
                    return new CommandResult(EErrorIds.PayrollIDNotUnique);

                case ValidateEmpIDStatus.Inactive:
                    return new CommandResult(EErrorIds.PayrollIDInactive);

                case ValidateEmpIDStatus.NotAssigned:
                    return new CommandResult(EErrorIds.PayrollIDNotAssigned);

                case ValidateEmpIDStatus.NullJobCode:
                    return new CommandResult(EErrorIds.NullJobCodeErrorAssignment);

                case ValidateEmpIDStatus.NotFound:
                    return new CommandResult(EErrorIds.PayrollIDNotFound);
                default:
                    if (StringUtils.IsBlank(mEmplInfo.PayrollID))
                    {
                        return new CommandResult(EErrorIds.PayrollIDNotFound);
                    }
                    break;
            }
            return CommandResult.Success;
        }

        //*****************************************************************************
        //*****************************************************************************
        private CommandResult ClockInPreviewEvent(ELMETOR.myLabor.Proxy.Parameters.Job job, out OpsClockEventArgs args)
        {
            // A clock-in counts as coming off a break when the labor status is GoingOnBreak or
            // GoingOnPaidBreak. job must not be null, which is why the red-mode callers substitute
            // an empty Job. The preview handlers can cancel through RaisePreviewEvents.
            bool onBreak = false;
            if (mEmplInfo != null)
            {
                onBreak = mEmplInfo.ClockInOutStatus == EmployeeClockInOutStatus.GoingOnBreak || mEmplInfo.ClockInOutStatus == EmployeeClockInOutStatus.GoingOnPaidBreak;
            }
            args = new OpsClockEventArgs((long)mEmployee.EmployeeID, job.JobID, onBreak);
            args.SetClockInPreview();
            if (!OP.RaisePreviewEvents(args))
            {
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        //*****************************************************************************
        //*****************************************************************************
        private CommandResult ClockOutPreviewEvent(out OpsClockEventArgs args)
        {
            // Uses job 0 when there is no selected job. The break flag comes from the fields set
            // by AskUserIfTheyAreGoingOnBreak, so it is false on automatic and red-mode paths
            // unless an earlier call on the same instance set it.
            int jobId = (mEmplInfo != null && mEmplInfo.SelectedJob != null) ? mEmplInfo.SelectedJob.JobID : 0;
            bool onBreak = mGoingOnBreak || mGoingOnPaidBreak;
            args = new OpsClockEventArgs((long)mEmployee.EmployeeID, jobId, onBreak);
            args.SetClockOutPreview();
            if (!OP.RaisePreviewEvents(args))
            {
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        //*******************************************************************************
        private void PrintClockInChitsAndSetLastAction(Job selectedJob, OpsClockEventArgs args, bool offlineOperation)
        {
            // Print Chit and chit events 
            PrintClockInChit(selectedJob, offlineOperation);
            // The chit is printed before the args switch from preview to final and the clock-in
            // event is raised. The last action then shows the signed-in prompt.
            args.SetClockIn();
            OP.RaiseEvents(args);
            OP.LastAction = new Elmetor.Ops.State.ActionSignInOrClockInOut(OP.Text, mEmployee, EActionIds.SignedInPrompt);
        }

        //*******************************************************************************
        private void PrintClockOutChitsAndSetLastAction(OpsClockEventArgs args, ClockOutResult clockOutResult, SummaryLaborDetailsCollection laborDetails, bool offlineOperation)
        {
            // Print Chits and chit events 
            PrintClockOutChit(clockOutResult, laborDetails, offlineOperation);
            // Tip chits follow the clock-out chit. The same args object is switched to clock-out
            // before the event is raised.
            PrintTipChits();
            args.SetClockOut();
            OP.RaiseEvents(args);
            OP.LastAction = new Elmetor.Ops.State.ActionSignInOrClockInOut(OP.Text, mEmployee, EActionIds.ClockedOutPrompt);
        }

        //*******************************************************************************
        /// <summary>
        /// Payroll id of the employee who authorized the last time clock action, or null
        /// </summary>
        /// <returns></returns>
        private string GetAuthEmployeePayrollId()
        {
            // Each authorization check replaces mAuthorizingEmployeeId, including with an empty
            // key when no prompt was needed. The payroll ID therefore belongs to whoever passed
            // the last check made on this instance, or is null.
            if (mAuthorizingEmployeeId.Value != 0)
            {
                DbEmployee authEmployee = DS.ReadEmployeeByID(mAuthorizingEmployeeId);
                if (authEmployee != null)
                {
                    return authEmployee.PayrollID;
                }
            }
            return null;
        }


        //***************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="selectedJob"></param>
        /// <returns></returns>
        protected CommandResult GetJob(ref Job selectedJob)
        {
            // If they only have one job, then select it.
            // If multiple jobs, then prompt for which job they want.
            if (mEmplInfo.Jobs.Count == 1)
            {
                // A single job is taken without a prompt. ClockIn has already rejected an empty
                // job list before this method can run.
                selectedJob = mEmplInfo.Jobs[0];
                return CommandResult.Success;
            }
            //*** display job codes
            Elmetor.Ops.Input.SelectionRequest sr = new Elmetor.Ops.Input.SelectionRequest();
            sr.Init(OP.Text, ETitlesIds.ClockIn, EPromptsIds.SelectJobPrompt);
            foreach (ELMETOR.myLabor.Proxy.Parameters.Job job in mEmplInfo.Jobs)
            {
                try
                {
                    // Each entry is keyed by EntPosRef, or by JobID when EntPosRef is 0. It is
                    // labelled with the database job-code name when one exists and with the labor
                    // job name otherwise. An Add that throws is logged and that job is left out of
                    // the list.
                    int number = (job.EntPosRef == 0) ? job.JobID : job.EntPosRef;
                    DbJobCode jc = DS.ReadJobCodeByNum(job.EntPosRef);
                    if (jc == null)
                    {
                        sr.Add(number, new Elmetor.PosCore.Text.FixedString(job.JobName));
                    }
                    else
                    {
                        sr.Add(number, jc.Name, mEmployee.LangID);
                    }
                }
                catch
                {
                    OpsLogger.LogAlways("Labor: Skipping Job Code as object number not unique (" + job.JobName + ")");
                }
            }
            OP.RunRequest(mLogger, sr);
            if (sr.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }
            foreach (Job job in mEmplInfo.Jobs)
            {
                // The choice is mapped back with the same key formula. For example, a job with
                // JobID 12 and EntPosRef 0 is listed as 12, and one with EntPosRef 3 is listed as
                // 3. No match counts as Cancelled.
                int posRef = job.EntPosRef == 0 ? job.JobID : job.EntPosRef;
                if (posRef == sr.SelectedEntry.Number)
                {
                    selectedJob = job;
                    return CommandResult.Success;
                }
            }
            return CommandResult.Cancelled;
        }  // GetJob


        //******************************************************************************
        /// <summary>DISPLAY REVENUE CENTER</summary>
        /// <param name="revenueCenterObjNum"></param>
        /// <returns></returns>
        protected CommandResult GetRevenueCenter(ref int revenueCenterObjNum)
        {
            // No configurations is an error, and exactly one is taken without a prompt. Otherwise
            // the user picks, and the clock-in revenue-center name is updated from the matching
            // configuration. When nothing matches, the earlier name is kept.
            List<DbRvcConfiguration> rvcConfigList = DS.ReadRvcConfigurations();  // bug 11241 - clock in with no RVC names

            if (rvcConfigList.Count <= 0)
            {
                return new CommandResult(EErrorIds.NoRvcRecords);
            }
            if (rvcConfigList.Count == 1)
            {
                revenueCenterObjNum = rvcConfigList[0].ObjectNumber;
                return CommandResult.Success;
            }

            SelectionRequest sr = new SelectionRequest(DS, OP.OpsContext, SelectionRequestType.RevenueCenter);
            sr.Init(OP.Text, ETitlesIds.ClockIn, EPromptsIds.SelectRvcPrompt);
            OP.RunRequest(mLogger, sr);
            if (sr.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }
            revenueCenterObjNum = (int)sr.SelectedEntry.Number;
            foreach (DbRvcConfiguration rvcConfig in rvcConfigList)
            {
                if (rvcConfig.ObjectNumber == revenueCenterObjNum)
                {
                    mClockInRvcName = this.OP.GetRevenueCenterName(rvcConfig.RevCtrID);
                }
            }
            return CommandResult.Success;
        }


        //*************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        protected CommandResult ReturningFromBreakChecks(ref EmployeeClockInOutStatus status)
        {
            // Acts only when the helper says break-return checks apply. Authorization is needed
            // only when the return is before the scheduled time and the status is Off or
            // ClockInLongerThanSched. The prompt text depends on whether the break was paid, and
            // it shows the expected return time in local time.
            if (EmplInfoHelper.NeedClockingInFromBreakChecks(mEmplInfo))
            {
                bool beforeScheduledTime = false;
                status = EmplInfoHelper.CheckBreakReturnTime(mEmplInfo, mBreakConfig, mTimeclockTimeUtc, ref beforeScheduledTime);

                if (beforeScheduledTime)
                {
                    EAuthorizationIds authReq = EAuthorizationIds.None;
                    if (status == EmployeeClockInOutStatus.Off)
                    {
                        authReq = mEmplInfo.SelectedBreak.PaidBreak ? EAuthorizationIds.EmployeeClockInLateAfterPaidBreakPrompt
                                                                    : EAuthorizationIds.EmployeeClockOutEarlyForBreakPrompt;
                    }
                    else if (status == EmployeeClockInOutStatus.ClockInLongerThanSched)
                    {
                        authReq = mEmplInfo.SelectedBreak.PaidBreak ? EAuthorizationIds.EmployeeClockInEarlyAfterPaidBreakPrompt
                                                                    : EAuthorizationIds.EmployeeClockOutLateForBreakPrompt;
                    }

                    if (authReq != EAuthorizationIds.None)
                    {
                        DateTime expectedReturn = EmplInfoHelper.GetExpectedBreakReturnTimeLocal(mEmplInfo);

                        object[] authPromptArgs = new object[] { expectedReturn.ToShortTimeString() };

                        if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.Supervisor,
                                                        MyLaborPrivileges.ClockInOutEditTimecard,
                                                        authReq,
                                                        authPromptArgs))
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                }
            }
            return CommandResult.Success;
        }


        //*******************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected CommandResult CheckClockedInAtOtherStores()
        {
            bool beforeScheduledTime = false;
            // Joins the non-blank store names with commas. For example, "A", "" and "B" give "A,
            // B" and a count of 2. When every name is blank, nothing is asked. Before the
            // scheduled time a supervisor must authorize; otherwise a yes/no question is enough.
            if (EmplInfoHelper.ClockedInAtOtherStores(mEmplInfo, ref beforeScheduledTime))
            {
                // are they clocked in at another store?
                int storeCount = 0;
                StringBuilder storeList = new StringBuilder();
                foreach (string store in mEmplInfo.OtherStoresClockedIn)
                {
                    if (!StringUtils.IsBlank(store))
                    {
                        if (storeCount++ != 0)
                        {
                            storeList.Append(", ");
                        }
                        storeList.Append(store);
                    }
                }

                if (storeCount > 0)
                {
                    if (beforeScheduledTime)
                    {
                        object[] args = { storeList.ToString() };

                        if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.Supervisor,
                                                   MyLaborPrivileges.ClockInOutEditTimecard,
                                                   EAuthorizationIds.EmployeeClockedInElsewhereAuthPrompt,
                                                   args))
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                    else if (!OP.AskQuestion(mLogger, EConfirmIds.EmployeeClockedInElsewhere, storeList.ToString()))
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }
            return CommandResult.Success;
        }

        //***************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected CommandResult CheckMinimumClockOutTime()
        {
            // Acts only when the service reports the minimum clocked-out interval hasn't passed.
            // Employees with the grace override continue; others need authorization, and the
            // prompt shows the earliest allowed clock-in time.
            if (mEmplInfo.Status == ValidateEmpIDStatus.BeforeMinClockOutInterval)
            {
                if (mEmplInfo.Privileges.OverrideClockInOutGrace)
                {
                    return CommandResult.Success;
                }

                DateTime minClockInTimeLocal = EmplInfoHelper.GetNextClockInTimeLocalForMinimumClockedOutInterval(mEmplInfo);

                object[] args = { minClockInTimeLocal.ToShortTimeString() };

                if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockInOutGrace,
                                           MyLaborPrivileges.ClockInOutEditTimecard,
                                           EAuthorizationIds.BeforeMinClockOut,
                                           args))
                {
                    return CommandResult.Cancelled;
                }
            }
            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        protected CommandResult CheckClockInPunchScheduled(ref EmployeeClockInOutStatus status)
        {
            // When the helper finds the punch scheduled, it sets status itself. Otherwise either
            // outside-schedule privilege turns the check into a simple confirmation, and without
            // either privilege authorization is required. A punch accepted either way is marked
            // ClockInUnscheduled.
            if (EmplInfoHelper.ClockInScheduled(mEmplInfo, mBreakConfig, ref status, mLaborLogger))
            {
                return CommandResult.Success;
            }

            if (mEmplInfo.Privileges.ClockInOutOutsideSchedule || mEmplInfo.Privileges.AuthClockInOutOutsideSchedule)
            {
                if (!OP.AskQuestion(EConfirmIds.UnscheduledEmployee))
                {
                    return CommandResult.Cancelled;
                }
            }
            else
            {
                if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockInOutGrace,
                                           MyLaborPrivileges.ClockInOutEditTimecard,
                                           EAuthorizationIds.UnscheduledClockIn,
                                           null))
                {
                    return CommandResult.Cancelled;
                }
            }
            status = EmployeeClockInOutStatus.ClockInUnscheduled;

            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <param name="paidBreak"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        protected CommandResult CheckClockOutPunchScheduled(bool goingOnBreak, bool paidBreak, ref EmployeeClockInOutStatus status)
        {
            // Same pattern as the clock-in schedule check. An employee whose clock-in was
            // unscheduled is let out with status ClockInUnscheduled and no prompt, so an
            // unscheduled shift doesn't ask twice.
            if (EmplInfoHelper.ClockOutScheduled(mEmplInfo, mBreakConfig, ref status, mLaborLogger))
            {
                return CommandResult.Success;
            }

            if (mEmplInfo.ClockInOutStatus == EmployeeClockInOutStatus.ClockInUnscheduled)
            {
                // had an unscheduled clock in - so redundant re-clock but will be logged as so (red mode should catch this)
                status = EmployeeClockInOutStatus.ClockInUnscheduled;
                return CommandResult.Success;
            }

            if (mEmplInfo.Privileges.ClockInOutOutsideSchedule || mEmplInfo.Privileges.AuthClockInOutOutsideSchedule)
            {
                if (!OP.AskQuestion(EConfirmIds.UnscheduledClockOut))
                {
                    return CommandResult.Cancelled;
                }
            }
            else
            {
                if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockInOutGrace,
                                           MyLaborPrivileges.ClockInOutEditTimecard,
                                           EAuthorizationIds.UnscheduledClockIn,
                                           null))
                {
                    return CommandResult.Cancelled;
                }
            }
            return CommandResult.Success;
        }



        //************************************************************************
        /// <summary>
        /// Checks that the selected job is scheduled, asking for authorization when it is not
        /// </summary>
        /// <returns></returns>
        private CommandResult CheckScheduledJob()
        {
            // A false return from the helper is a hard error with no override. A job that is
            // allowed but unscheduled only needs authorization.
            bool unscheduledJob = false;
            if (!EmplInfoHelper.ClockInJobScheduled(mEmplInfo, mLaborLogger, ref unscheduledJob))
            {
                return new CommandResult(EErrorIds.UnscheduledPunchJob);
            }

            if (unscheduledJob)
            {
                if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockInOutOutsideJobAprroval,
                                           MyLaborPrivileges.ClockInOutEditTimecard,
                                           EAuthorizationIds.EmployeeClockInOutUnscheduledJob,
                                           null))
                {
                    return CommandResult.Cancelled;
                }
            }
            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <param name="breakRule"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private CommandResult GoingOnBreakChecks(out bool goingOnBreak, ref BreakRule breakRule, out EmployeeClockInOutStatus status)
        {
            // Defaults to a plain clock-out, and without break configuration or rules the break
            // question is never asked. goingOnBreak is copied from the field before the result is
            // checked, so the caller sees it even when the break prompt failed.
            status = EmployeeClockInOutStatus.ClockOut;
            goingOnBreak = false;

            //
            // There are no breaks configured
            //
            if (mBreakConfig == null
                || mBreakRules == null
                || mBreakRules.Count == 0)
            {
                return CommandResult.Success;
            }

            CommandResult result = AskUserIfTheyAreGoingOnBreak(ref breakRule);
            goingOnBreak = mGoingOnBreak;
            if (result.IsFailed)
                return result;

            if (mGoingOnBreak)
            {
                DateTime clockOutTime;
                EmployeeClockInOutStatus clockOutStatus = EmplInfoHelper.GoingOnBreakCheck(mEmplInfo, mTimeclockTimeUtc, breakRule, out clockOutTime);
                if (clockOutStatus != EmployeeClockInOutStatus.OnTime)
                {
                    EAuthorizationIds authReq = EAuthorizationIds.None;
                    if (clockOutStatus == EmployeeClockInOutStatus.Off)
                    {
                        // Each early or late case needs authorization only when the matching paid
                        // or unpaid option bit is set. Otherwise an off-time break start passes
                        // with no prompt.
                        if (mGoingOnPaidBreak && mBreakConfig.authReqdEarlyOutPaidBreak ||
                            !mGoingOnPaidBreak && mBreakConfig.authReqdEarlyOutUnpaidBreak)
                        {
                            authReq = EAuthorizationIds.EmployeeClockOutEarlyForBreakPrompt;
                        }
                    }
                    else
                    {
                        if (mGoingOnPaidBreak && mBreakConfig.authReqdLateOutPaidBreak ||
                            !mGoingOnPaidBreak && mBreakConfig.authReqdLateOutUnpaidBreak)
                        {
                            authReq = EAuthorizationIds.EmployeeClockOutLateForBreakPrompt;
                        }
                    }
                    if (authReq != EAuthorizationIds.None)
                    {
                        // The helper returns the expected clock-out time in UTC, so it is
                        // converted to local time before it is shown in the authorization prompt.
                        DateTime tmp = clockOutTime.ToLocalTime();
                        object[] args = new object[] { tmp.ToShortTimeString() };
                        if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockInOutGrace,
                                                        MyLaborPrivileges.ClockInOutEditTimecard,
                                                        authReq,
                                                        args))
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                }
            }


            // A paid break takes priority over an unpaid one when the status is chosen. Neither
            // flag leaves status as ClockOut.
            if (mGoingOnPaidBreak)
            {
                status = EmployeeClockInOutStatus.GoingOnPaidBreak;
            }
            else if (mGoingOnBreak)
            {
                status = EmployeeClockInOutStatus.GoingOnBreak;
            }

            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="breakRule"></param>
        /// <returns></returns>
        private CommandResult AskUserIfTheyAreGoingOnBreak(ref BreakRule breakRule)
        {
            // If we need to prompt for break, then do so
            if (mBreakConfig.promptForBreak)
            {
                // mGoingOnBreak is set only when promptForBreak is on. The paid flag and the
                // chosen rule change only when promptForBreakName is also on; otherwise the
                // default rule is sent and mGoingOnPaidBreak keeps its previous value.
                mGoingOnBreak = OP.AskQuestion(mLogger, EConfirmIds.EmployeeGoingOnBreak);
                if (mGoingOnBreak)
                {
                    if (mBreakConfig.promptForBreakName)
                    {
                        //
                        // There's a single break, so just choose it.
                        //
                        if (mBreakRules.Count == 1)
                        {
                            breakRule = mBreakRules[0];
                        }
                        //
                        // Ok, they actually have multiple breaks. Lets
                        // see what they are actually taking.
                        //
                        else if (mBreakRules.Count > 1)
                        {
                            CommandResult result = PromptForBreakRule(ref breakRule);
                            if (result.IsFailed)
                            {
                                return result;
                            }
                        }
                        mGoingOnPaidBreak = breakRule.PaidBreak;
                    }
                }
            }
            return CommandResult.Success;
        }  // AskUserIfTheyAreGoingOnBreak

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="breakRule"></param>
        /// <returns></returns>
        protected CommandResult PromptForBreakRule(ref BreakRule breakRule)
        {
            // Lists break rules keyed by EntRef, skipping those whose name is blank, and maps the
            // choice back by EntRef. Cancelling the list or an unmatched number gives Cancelled,
            // which ends the clock-out.
            SelectionRequest sr = new SelectionRequest();
            sr.Init(OP.Text, ETitlesIds.ClockOut, EPromptsIds.BreakNamePrompt);

            foreach (BreakRule rule in mBreakRules)
            {
                sr.AddIfNotBlank(rule.EntRef, new FixedString(rule.Name), CS.Languages.DefaultLangID);
            }

            OP.RunRequest(mLogger, sr);
            if (sr.SelectedEntry == null)
            {
                return CommandResult.Cancelled;
            }
            foreach (BreakRule rule in mBreakRules)
            {
                if (rule.EntRef == sr.SelectedEntry.Number)
                {
                    breakRule = rule;
                    return CommandResult.Success;
                }
            }
            return CommandResult.Cancelled;
        }

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <returns></returns>
        protected CommandResult CheckForOpenChecks(bool goingOnBreak)
        {
            // Skipped when going on break, since the shift continues. Otherwise the employee's
            // open checks are counted through the posting interface, with the posting prompt shown
            // meanwhile. Open checks need either the employee's own privilege plus a confirmation
            // or a supervisor's authorization.
            if (goingOnBreak)
            {
                return CommandResult.Success;
            }

            AppOfflineInfo odi = new AppOfflineInfo(OP);

            OP.SetPromptArea(EPromptsIds.PostTotalsPrompt);
            int openCheckCount = 0;
            Elmetor.PosCore.Posting.PostTotals.GetOpenCheckCount(odi, OP.TransactionState.PostingInterface, mEmployee.EmployeeID, mZeroRvcId, new DbKey.DiningTableID(0), out openCheckCount);

            OP.SetReadyPrompt();

            if (openCheckCount > 0)
            {
                if (mEmplInfo.Privileges.ClockOutWithOpenChecks)
                {
                    if (!OP.AskQuestion(EPromptsIds.ClockOutConfirmOpenChecks))
                    {
                        return CommandResult.Cancelled;
                    }
                }
                else
                {
                    if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.SupervisorGrace,
                                               MyLaborPrivileges.ClockInOutOverride,
                                               EAuthorizationIds.ClockOutCheckNotClosedAuthPrompt,
                                               null))
                    {
                        return CommandResult.Cancelled;
                    }
                }
            }
            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <returns></returns>
        protected CommandResult CheckForOpenTills(bool goingOnBreak)
        {
            if (goingOnBreak)
            {
                return CommandResult.Success;
            }

            if (mEmplInfo.Privileges.ClockOutWithOpenTills)
            {
                return CommandResult.Success;
            }

            return CommandResult.Success;
        }

        //****************************************************
        /// <summary>
        /// e.g. Direct tips could be cash tips collected directly by server
        /// indirect tips could be from charged credit card tips
        /// </summary>
        /// <param name="goingOnBreak"></param>
        /// <param name="directTips"></param>
        /// <param name="indirectTips"></param>
        /// <returns></returns>
        protected CommandResult GetTips(bool goingOnBreak, ref decimal directTips, ref decimal indirectTips)
        {
            // Skipped on breaks and when no job is selected. Direct tips are asked first, and
            // indirect tips only when that succeeded, so cancelling the first prompt also skips
            // the second and returns Cancelled.
            if (goingOnBreak || mEmplInfo.SelectedJob == null)
            {
                return CommandResult.Success;
            }

            CommandResult res = CommandResult.Success;

            if (mEmplInfo.SelectedJob.DeclareDirectTips)
            {
                res = GetTipAmount(ETitlesIds.ClockOut, EPromptsIds.DirectTipsPrompt, ref directTips);
            }
            if (res.IsSuccess && mEmplInfo.SelectedJob.DeclareIndirectTips)
            {
                res = GetTipAmount(ETitlesIds.ClockOut, EPromptsIds.IndirectTipsPrompt, ref indirectTips);
            }

            return res;
        }


        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="myLaborJob"></param>
        /// <param name="offlineOperation"></param>
        private void PrintClockInChit(Job myLaborJob, bool offlineOperation)
        {
            // Prints in the workstation language, with the employee, job code, revenue-center name
            // and punch time. The number shown is the job's EntPosRef. The job goes to the print
            // manager unsupervised and is then logged in the clock journal.
            PrintDefinitions printerDefs = new PrintDefinitions();

            CS.InitPrinterDefinitions(printerDefs, CS.UwsDef.LangID);
            printerDefs.Employee = mEmployee;

            ClockInChitParameters param = new ClockInChitParameters(mEmployee, mJobCode, mClockInRvcName, mTimeclockTimeUtc);
            param.JobName = myLaborJob.JobName;
            param.JobCodeNumber = myLaborJob.EntPosRef;

            PrintClockInChit clockInChit = new PrintClockInChit(printerDefs);

            PrintJob printJob;
            clockInChit.CreatePrintJob(param, offlineOperation, out printJob);
            PrintManager.SubmitUnsupervisedJob(printJob, false);

            AppOfflineInfo offInfo = new AppOfflineInfo(OP);
            OP.Journal.LogClockJournal(JournalType.ClockInChit, printJob);

        } // PrintClockInChit

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clockOutResult"></param>
        /// <param name="laborDetails"></param>
        /// <param name="offlineOperation"></param>
        private void PrintClockOutChit(ClockOutResult clockOutResult, SummaryLaborDetailsCollection laborDetails, bool offlineOperation)
        {
            PrintDefinitions printerDefs = new PrintDefinitions();

            CS.InitPrinterDefinitions(printerDefs, CS.UwsDef.LangID);
            printerDefs.Employee = mEmployee;
            // Missing labor info or job is replaced with empty objects so that red-mode chits can
            // print. These become the instance's mEmplInfo. Punch hours are computed only online,
            // so offline chits show a zero span.
            if (mEmplInfo == null)
            {
                mEmplInfo = new ELMETOR.myLabor.Proxy.Parameters.ValidatedEmployeeInfo();
            }
            if (mEmplInfo.SelectedJob == null)
            {
                mEmplInfo.SelectedJob = new ELMETOR.myLabor.Proxy.Parameters.Job();
            }
            mJobCode = DS.ReadJobCodeByNum(mEmplInfo.SelectedJob.EntPosRef);

            ChitExtraData chitExtraData = new ChitExtraData();
            chitExtraData.span = new TimeSpan(0);

            chitExtraData.OfflineOperation = offlineOperation;
            if (!offlineOperation)
            {
                chitExtraData.span = EmplInfoHelper.GetPunchHours(mEmplInfo, mTimeclockTimeUtc);
            }


            PrintClockOutChit clockOutChit = new PrintClockOutChit(printerDefs);

            // The service's accumulated hours are used when available, and otherwise the span's
            // total hours. For example, a 7 h 30 min span gives 7.5. Regular and overtime hours
            // are summed over all summary rows.
            chitExtraData.AccumulatedHours = clockOutResult.AccumulatedHours;
            if (!clockOutResult.AccumlatedHoursAvailable)
                chitExtraData.AccumulatedHours = (decimal)chitExtraData.span.TotalHours;

            if (laborDetails != null)
            {
                foreach (SummaryLaborDetails detail in laborDetails)
                {
                    chitExtraData.TotalRegHours += (decimal)detail.regularHours;
                    chitExtraData.TotalOverTimeHours += (decimal)detail.overtimeHours;
                }
            }

            ClockInChitParameters param = new ClockInChitParameters(mEmployee, mJobCode, mClockInRvcName, mTimeclockTimeUtc);
            param.JobName = mEmplInfo.SelectedJob.JobName;
            param.JobCodeNumber = mEmplInfo.SelectedJob.EntPosRef;

            PrintJob printJob;
            clockOutChit.CreatePrintJob(param, chitExtraData, out printJob);
            PrintManager.SubmitUnsupervisedJob(printJob, false);

            AppOfflineInfo offInfo = new AppOfflineInfo(OP);
            OP.Journal.LogClockJournal(JournalType.ClockOutChit, printJob);
        }  // PrintClockOutChit

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="titleId"></param>
        /// <param name="promptId"></param>
        /// <param name="amount"></param>
        /// <returns></returns>
        private CommandResult GetTipAmount(ETitlesIds titleId, EPromptsIds promptId, ref decimal amount)
        {
            DbKey.EmployeeID authorizingEmployeeId;
            // Each tip prompt first requires the tip-withholding transaction privilege, held by
            // the employee or granted by an authorizer. The amount is entered with the base
            // currency's decimal places.
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.TipsWitholding, EAuthorizationIds.TrackTips, mEmployee.EmplGroup, mRolePrivileges, false, out authorizingEmployeeId))
            {
                return CommandResult.Cancelled;
            }

            AmountRequest amtRequest = new AmountRequest();
            amtRequest.Init(OP.Text, titleId, promptId, CS.BaseCurrencyDp);

            if (!OP.RunRequest(mLogger, amtRequest))
            {
                return CommandResult.Cancelled;
            }
            amount = amtRequest.Value;
            return CommandResult.Success;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        private void PrintTipChits()
        {
            // Both chits are requested every time, zero amounts included. TipSupport receives the
            // direct flag and amount for each.
            TipSupport.PrintTipChitAndJournal(OP, mEmployee, true, mDirectTips);
            TipSupport.PrintTipChitAndJournal(OP, mEmployee, false, mIndirectTips);
        }

        //*************************************************************************
        //* Red Mode
        //*************************************************************************

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected CommandResult RedModeClockInOut()
        {
            // The user first agrees to offline logging, then a yes to the clock-out question picks
            // clock-out. A no leads to the clock-in question, and two noes cancel.
            if (!OP.AskQuestion(mLogger, EConfirmIds.OfflineClockLogging))
            {
                return CommandResult.Cancelled;
            }

            if (OP.AskQuestion(mLogger, EConfirmIds.ConfirmClockOut))
            {
                return RedModeClockOut(null, false);
            }

            if (OP.AskQuestion(mLogger, EConfirmIds.ClockInConfirmation))
            {
                return RedModeClockIn(null, null, false);
            }

            return CommandResult.Cancelled;
        }  // RedModeClockInOut

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected CommandResult RedModeClockIn(Job job, OpsClockEventArgs args, bool promptUserToContinue)
        {
            // Red mode still enforces self or supervisor authorization and the workstation limit,
            // but none of the labor-based checks. A missing job becomes an empty one, and the
            // preview event is raised only when the caller didn't already raise it.
            if (promptUserToContinue && !OP.AskQuestion(mLogger, EConfirmIds.ConfirmUnsupervisedClockIn))
            {
                return CommandResult.Cancelled;
            }

            CommandResult result = EmployeeCanClockInOut(EAuthorizationIds.ClockIn);
            if (result.IsFailed)
                return result;

            result = ClockInOutOnThisUwsAllowed(mEmployee.UwsClockInLimits);
            if (result.IsFailed)
                return result;

            if (job == null)
            {
                job = new ELMETOR.myLabor.Proxy.Parameters.Job();
            }

            if (args == null)
            {
                result = ClockInPreviewEvent(job, out args);
                if (result.IsFailed)
                    return result;
            }
            // as we don't have a time punch in red mode, we'll use the current time and just round it to the nearest hundredth of an hour
            mTimeclockTimeUtc = EmplInfoHelper.RoundToHundredthOfHour(DateTime.UtcNow);

            PrintClockInChitsAndSetLastAction(job, args, true);
            return CommandResult.Success;

        }  // RedModeClockIn

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected CommandResult RedModeClockOut(OpsClockEventArgs args, bool promptUserToContinue)
        {
            // Mirrors RedModeClockIn for the clock-out. The chit gets a new ClockOutResult and no
            // summary rows, and since offline chits carry no punch span, its hours come only from
            // that empty result.
            if (promptUserToContinue && !OP.AskQuestion(mLogger, EConfirmIds.ConfirmUnsupervisedClockOut))
            {
                return CommandResult.Cancelled;
            }

            CommandResult result = EmployeeCanClockInOut(EAuthorizationIds.ClockOut);
            if (result.IsFailed)
                return result;

            result = ClockInOutOnThisUwsAllowed(mEmployee.UwsClockOutLimits);
            if (result.IsFailed)
                return result;

            if (args == null)
            {
                result = ClockOutPreviewEvent(out args);
                if (result.IsFailed)
                    return result;
            }
            // as we don't have a time punch in red mode, we'll use the current time and just round it to the nearest hundredth of an hour
            mTimeclockTimeUtc = EmplInfoHelper.RoundToHundredthOfHour(DateTime.UtcNow);

            PrintClockOutChitsAndSetLastAction(args, new ClockOutResult(), null, true);
            return CommandResult.Success;
        }

        /// <summary>
        /// Prints an offline clock-out chit followed by an offline clock-in chit with job 0. The
        /// same args object is switched to clock-out and then to clock-in, so the last action ends
        /// as signed in.
        /// </summary>
        protected void RedModeChangeRvc()
        {
            OpsClockEventArgs args = new OpsClockEventArgs((long)mEmployee.EmployeeID, 0, false);

            mTimeclockTimeUtc = EmplInfoHelper.RoundToHundredthOfHour(DateTime.UtcNow);

            PrintClockOutChitsAndSetLastAction(args, new ClockOutResult(), null, true);
            PrintClockInChitsAndSetLastAction(new Job(), args, true);
        }


        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="job"></param>
        protected void RedModeAutomaticClockIn(Job job)
        {
            // No preview event is raised here. The event carries the saved job's ID, but the chit
            // is printed for an empty Job, so it shows no job name or number.
            OpsClockEventArgs args;

            args = new OpsClockEventArgs((long)mEmployee.EmployeeID, job.JobID, false);
            mTimeclockTimeUtc = EmplInfoHelper.RoundToHundredthOfHour(DateTime.UtcNow);
            PrintClockInChitsAndSetLastAction(new Job(), args, true);
        }

        //**************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="authId"></param>
        /// <returns></returns>
        protected CommandResult EmployeeCanClockInOut(EAuthorizationIds authId)
        {
            // The employee passes with their own ClockIn privilege. Otherwise an authorizer with
            // ClockInOut must approve.
            if (!CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockIn, MyLaborPrivileges.ClockInOut, authId, null))
            {
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }


        //**************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clockInOutLimits"></param>
        /// <returns></returns>
        protected CommandResult ClockInOutOnThisUwsAllowed(bool clockInOutLimits)
        {
            // Applies only when the employee's limits option is set and the employee's revenue
            // center isn't in this workstation's list. An authorizer with ClockInOut can then
            // override.
            if (clockInOutLimits && !RvcSupportedOnThisUws(mEmployee.RevCtrID) && !CheckEmployeeTimeClockAuth(MyLaborPrivileges.ClockInOut, MyLaborPrivileges.ClockInOut, EAuthorizationIds.AuthOverrideRequired, null))
            {
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        //**************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="revCtrId"></param>
        /// <returns></returns>
        private bool RvcSupportedOnThisUws(DbKey.RevCtrID revCtrId)
        {
            return this.OP.UwsDef.RevenueCenters.IsRvcInList(revCtrId);
        }

        //********************************************************************
        // Authorization
        bool CheckEmployeeTimeClockAuth(MyLaborPrivileges privilege, MyLaborPrivileges authPrivilege, EAuthorizationIds privilegeTextId, object[] privilegeArgs)
        {
            // Stores the authorizer of every check, so GetAuthEmployeePayrollId reports the last
            // one. Group checking is always on here.
            DbKey.EmployeeID authorizingEmployeeId;
            bool result = this.CheckEmployeeTimeClockAuth(privilege, authPrivilege, privilegeTextId, privilegeArgs, mEmployee.EmplGroup, false, out authorizingEmployeeId);
            mAuthorizingEmployeeId = authorizingEmployeeId;
            return result;
        }

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="privilege"></param>
        /// <param name="authPrivilege"></param>
        /// <param name="privilegeTextId"></param>
        /// <returns></returns>
        public bool CheckEmployeeTimeClockAuth(
            MyLaborPrivileges privilege,
            MyLaborPrivileges authPrivilege,
            EAuthorizationIds privilegeTextId,
            object[] privilegeArgs,
            int employeeGroup,
            bool skipGroupCheck,
            out DbKey.EmployeeID authorizingEmployeeId)
        {
            // Approval has three tiers: the employee's own timeclock privilege, then a signed-in
            // employee in group 0 or the same group who holds the privilege, then a prompted
            // authorizer. Only the third tier fills authorizingEmployeeId, and the prompt is
            // wrapped in the logger's user-wait markers.
            authorizingEmployeeId = new DbKey.EmployeeID();

            //
            // If the employee is permitted to do this to themselves, then
            // they don't need further authorization.
            //
            if (mEmployee.TimeclockPrivilege.Check(privilege))
            {
                return true;
            }

            //
            // If the action can be done without authorization, then
            // they don't need further authorization
            //
            if (CS.EmplSession.EmployeeSignedIn)
            {
                if (CS.EmplSession.Employee.EmplGroup == 0 ||
                    CS.EmplSession.Employee.EmplGroup == employeeGroup)
                {
                    if (CS.EmplSession.Employee.TimeclockPrivilege.Check(privilege))
                    {
                        return true;
                    }
                }
            }

            //
            // Could not be done either by the employee themselves, or some other
            // employee.  So, we need to prompt for authorization in order to proceed.
            //

            mLogger.UserWait();
            bool result = GetAuthorization(authPrivilege, privilegeTextId, privilegeArgs, employeeGroup, skipGroupCheck, ref authorizingEmployeeId);
            mLogger.EndUserWait();
            return result;

        }  // CheckEmployeeTimeClockAuth

        //***********************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="authPrivilege"></param>
        /// <param name="privilegeTextId"></param>
        private bool GetAuthorization(MyLaborPrivileges authPrivilege, EAuthorizationIds privilegeTextId, object[] privilegeArgs, int employeeGroup, bool skipGroupCheck, ref DbKey.EmployeeID authorizingEmployeeId)
        {
            DbEmployee authEmployee = null;

            DbRolePrivilegeSet rolePrivilege = null;

            // Prompts again after an unknown ID, a missing operator record when one is required,
            // or an unmet clock-in requirement. The only way to give up is cancelling the prompt,
            // which returns false.
            while (true)
            {
                EmployeeIDNumberRequest empPrompt = new EmployeeIDNumberRequest();
                empPrompt.Title = new TransTextString(ETitlesIds.EmployeeAuthorization, OP.Text);  // "Employee Authorization"
                if (privilegeArgs != null)
                {
                    empPrompt.Prompt = new TranslatableFormatter(privilegeTextId, OP.Text, privilegeArgs);
                }
                else
                {
                    empPrompt.Prompt = new TransTextString(privilegeTextId, OP.Text);
                }

                if (!OP.RunRequest(mLogger, empPrompt))
                {
                    return false;
                }

                authEmployee = OP.DataStore.ReadEmployeeByIdNumber(empPrompt.Value);
                if (authEmployee == null)
                {
                    OP.ShowError(EErrorIds.EmpIdNotFound);
                    continue;
                }

                if (OP.TransactionState.RvcParm.General.CheckForOptrRecord &&
                    OP.DataStore.ReadOperatorByEmployeeID((int)OP.TransactionState.RvcId, authEmployee.EmployeeID) == null)
                {
                    OP.ShowError(EErrorIds.OptrRecordRequired);
                    continue;
                }

                rolePrivilege = OP.DataStore.ReadRolePrivilegesByEmployee(authEmployee.EmployeeID);
                if (OP.CheckSession.PropertyParm.Timeclock.TimeClockEnabled &&
                    OP.CheckSession.PropertyParm.General.EnableClockInRequiredForAuthorization &&
                    rolePrivilege.GetPrivilege(TransactionPrivileges.ClockInRequiredForAuthorization))
                {
                    bool offline;
                    EmployeeClockInState clockInState = null;
                    // When the timeclock is off or the workstation is offline, the static check
                    // returns success with clockInState still null, and the authorizer is
                    // accepted. A NullJobCode status also passes, as does a clocked-in state.
                    if (!LaborSupport.CheckClockedIn(OP, authEmployee, out offline, ref clockInState).IsSuccess)
                    {
                        OP.ShowError(EErrorIds.AuthRequiredClockInRequired);
                        continue;
                    }
                    if (clockInState == null)
                    {
                        break;
                    }
                    if (clockInState.Status == ValidateEmpIDStatus.NotFound)
                    {
                        OP.ShowError(EErrorIds.EmpIdNotFound);
                        continue;
                    }

                    if (clockInState.Status == ValidateEmpIDStatus.NullJobCode ||
                        clockInState.ClockedIn)
                    {
                        break;
                    }
                    OP.ShowError(EErrorIds.AuthRequiredClockInRequired);
                    continue;
                }
                break;
            }

            // The group and privilege checks run after the loop and fail without a new prompt. An
            // authorizer in group 0 skips the group comparison.
            if (!skipGroupCheck && authEmployee.EmplGroup != 0)
            {
                if (authEmployee.EmplGroup != employeeGroup)
                {
                    OP.ShowError(EErrorIds.EmpNotFoundInEmpGrp);
                    return false;
                }
            }

            if (!authEmployee.TimeclockPrivilege.Check(authPrivilege))
            {
                OP.ShowError(EErrorIds.EmpNotPermitToAuthThisAction);
                return false;
            }

            authorizingEmployeeId = authEmployee.EmployeeID;
            return true;
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="titleId"></param>
        /// <param name="promptId"></param>
        /// <returns></returns>
        protected CommandResult PromptForEmployeeAndReadEmployeeInformation(ETitlesIds titleId, EPromptsIds promptId)
        {
            // mEmployee is filled through ref, and the class and role privileges for that employee
            // are then loaded.
            CommandResult result = OP.GetEmployeeFromUserByIdNumber(mKeyboardData, titleId, promptId, ref mEmployee);
            if (result.IsFailed)
            {
                return result;
            }
            return SetEmployeeInformation();
        }

        //************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        private CommandResult SetEmployeeInformation()
        {
            // A class ID of 0 means the employee has no class, which blocks clocking. Read
            // failures attach the data store's last result to the error.
            if (mEmployee.EmpClassID == 0)
            {
                return new CommandResult(EErrorIds.NoGroupNotClockingConfigured);
            }

            mEmployeeClass = DS.ReadEmployeeClassByID(mEmployee.EmpClassID);
            if (mEmployeeClass == null)
            {
                return new CommandResult(EErrorIds.NoGroupNotClockingConfigured, DS.LastDataStoreResult);
            }

            mRolePrivileges = DS.ReadRolePrivilegesByEmployee(mEmployee.EmployeeID);
            if (mRolePrivileges == null)
            {
                return new CommandResult(EErrorIds.RolePrivilegesNotSet, DS.LastDataStoreResult);
            }

            //myLabor employee id = POS payroll id

            return CommandResult.Success;
        }

        //****************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clockInfo"></param>
        /// <returns></returns>
        private ClockResult SendClockInToLaborService(ClockInOutInfo clockInfo)
        {
            // The result starts as Technical, so transport failures, bad return codes and
            // unreadable payloads all lead ClockIn to red mode. Only the service's own answer can
            // produce Logical or success.
            if (mTestMode)
            {
                return LaborTester.SendClockIn(clockInfo);
            }

            CGwLaborGenericReq req = new CGwLaborGenericReq();
            req.mMessageType = CGwLaborMessageType.PunchInEmployee;
            req.mData = Serializer.ObjectToXml(clockInfo);

            bool respWasSerialized;
            CGwLaborGenericResp laborResp = new CGwLaborGenericResp();
            PosCoreResult result = SendRequestToLaborService(req, ref laborResp, out respWasSerialized);

            ClockResult retVal = new ClockResult();
            retVal.ErrorCode = ClockErrorCode.Technical;

            if (!result.IsSuccess)
            {
                OpsLogger.LogAlways("Labor: Error sending clockIn details: " + result.ToString());
                return retVal;
            }

            if (laborResp.mReturnCode != CGwErrorCode.OK)
            {
                OpsLogger.LogAlways("Labor: Error Error sending clockIn details: " + laborResp.mReturnCode.ToString());
                return retVal;
            }

            retVal = Serializer.XmlToObject(laborResp.mData, typeof(ClockResult)) as ClockResult;
            if (retVal == null)
            {
                OpsLogger.LogAlways("Labor: Error retrieving clock in status: null data returned");
                retVal = new ClockResult();
                retVal.ErrorCode = ClockErrorCode.Technical;
            }

            return retVal;
        }

        /// <summary>
        /// Fetches the employee's summary labor for the requested pay period. On any failure it
        /// returns an empty SummaryLaborInfo rather than null, after logging the stage that failed.
        /// </summary>
        private SummaryLaborInfo GetLaborDetailsFromLaborService(EmployeeLaborRequestParams laborReq)
        {
            CGwLaborGenericReq req = new CGwLaborGenericReq();
            req.mMessageType = CGwLaborMessageType.GetEmplSummaryLabor;
            req.mData = Serializer.ObjectToXml(laborReq);

            bool respWasSerialized;
            CGwLaborGenericResp laborResp = new CGwLaborGenericResp();
            PosCoreResult result = SendRequestToLaborService(req, ref laborResp, out respWasSerialized);

            SummaryLaborInfo retVal = new SummaryLaborInfo();

            if (!result.IsSuccess)
            {
                OpsLogger.LogAlways("Labor: Error sending Employee Labor details: " + result.ToString());
                return retVal;
            }

            if (laborResp.mReturnCode != CGwErrorCode.OK)
            {
                OpsLogger.LogAlways("Labor: Error Error sending Employee Labor details: " + laborResp.mReturnCode.ToString());
                return retVal;
            }

            retVal = Serializer.XmlToObject(laborResp.mData, typeof(SummaryLaborInfo)) as SummaryLaborInfo;
            if (retVal == null)
            {
                OpsLogger.LogAlways("Labor: Error retrieving Employee Labor details: null data returned");
                retVal = new SummaryLaborInfo();
            }

            return retVal;
        }

        //****************************************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="clockInfo"></param>
        /// <returns></returns>
        private ClockOutResult SendClockOutToLaborService(ClockInOutInfo clockInfo)
        {
            if (mTestMode)
            {
                return LaborTester.SendClockOut(clockInfo);
            }

            CGwLaborGenericReq req = new CGwLaborGenericReq();
            req.mMessageType = CGwLaborMessageType.PunchOutEmployee;
            req.mData = Serializer.ObjectToXml(clockInfo);

            bool respWasSerialized;
            CGwLaborGenericResp laborResp = new CGwLaborGenericResp();
            PosCoreResult result = SendRequestToLaborService(req, ref laborResp, out respWasSerialized);

            // Same result handling as the clock-in send: every local failure becomes Technical, so
            // ClockOut falls back to a red-mode clock-out.
            ClockOutResult retVal = new ClockOutResult();
            retVal.ErrorCode = ClockErrorCode.Technical;

            if (!result.IsSuccess)
            {
                OpsLogger.LogAlways("Labor: Error sending clockIn details: " + result.ToString());
                return retVal;
            }

            if (laborResp.mReturnCode != CGwErrorCode.OK)
            {
                OpsLogger.LogAlways("Labor: Error Error sending clockIn details: " + laborResp.mReturnCode.ToString());
                return retVal;
            }

            retVal = Serializer.XmlToObject(laborResp.mData, typeof(ClockOutResult)) as ClockOutResult;
            if (retVal == null)
            {
                OpsLogger.LogAlways("Labor: Error retrieving clock in status: null data returned");
                retVal = new ClockOutResult();
                retVal.ErrorCode = ClockErrorCode.Technical;
            }

            return retVal;
        }

        /// <summary>
        /// Sends the termination without any instance state. It starts unsuccessful, and any
        /// exception is caught and logged, so the caller always gets a result object. The Messages
        /// text records which stage failed.
        /// </summary>
        public static EmployeeTerminationResult SendDeactivateToLaborService(OpsProcessor OP, EmployeeTerminationInfo terminationInfo)
        {
            EmployeeTerminationResult retVal = new EmployeeTerminationResult();
            retVal.Successful = false;
            try
            {
                CGwLaborGenericReq req = new CGwLaborGenericReq();
                req.mMessageType = CGwLaborMessageType.EmployeeTermination;
                req.mData = Serializer.ObjectToXml(terminationInfo);

                bool respWasSerialized;
                CGwLaborGenericResp laborResp = new CGwLaborGenericResp();
                PosCoreResult result;
                AppOfflineInfo offInfo = new AppOfflineInfo(OP);
                offInfo.AppCanCancel = true;
                result = OP.TransactionState.PostingInterface.SendMessage(EMsgTypes.CGwLaborGenericReq, req, laborResp, offInfo, out respWasSerialized);

                if (!result.IsSuccess)
                {
                    retVal.Messages = "Labor: Error sending employee termination details: " + result.ToString();
                    return retVal;
                }

                if (laborResp.mReturnCode != CGwErrorCode.OK)
                {
                    retVal.Messages = "Labor: Error sending employee termination details: " + laborResp.mReturnCode.ToString();
                    return retVal;
                }

                retVal = Serializer.XmlToObject(laborResp.mData, typeof(EmployeeTerminationResult)) as EmployeeTerminationResult;
                if (retVal == null)
                {
                    retVal = new EmployeeTerminationResult();
                    retVal.Messages = "Labor: Error retrieving termination status: null data returned";
                    retVal.Successful = false;
                }
            }
            catch (Exception ex)
            {
                OpsLogger.LogAlways("Labor: Error in deactivating employee: " + ex.ToString());
            }

            return retVal;
        }



        //**********************************************
        /// <summary>
        /// sets class static state that affects all ops
        /// tests the current OP.EmplSession.Employee for clocked in status
        /// </summary>
        /// <returns></returns>
        public static CommandResult CheckClockedIn(OpsProcessor OP)
        {
            // Checks the employee signed in on the session. The offline flag and state are
            // discarded.
            bool offline = false;
            EmployeeClockInState clockInState = null;

            return CheckClockedIn(OP, OP.EmplSession.Employee, out offline, ref clockInState);
        }

        //**********************************************
        /// <summary>
        /// sets class static state that affects all ops
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="employee"></param>
        /// <param name="offline"></param>
        /// <param name="clockInState"></param>
        /// <returns></returns>
        public static CommandResult CheckClockedIn(OpsProcessor OP, DbEmployee employee, out bool offline, ref EmployeeClockInState clockInState)
        {
            offline = false;

            // Returns success without touching clockInState when the timeclock is disabled or the
            // workstation is offline. Exceptions from the internal check are swallowed as success
            // too, so a failure to check never blocks the caller.
            if (!OP.CheckSession.PropertyParm.Timeclock.TimeClockEnabled)
            {
                return CommandResult.Success;  // employee is clocked in as far as system is concerned
            }

            if (OP.OfflineState.IsOfflineState)
            {
                return CommandResult.Success;  // employee is clocked in as far as system is concerned
            }

            try
            {
                CLogger logger = new CLogger("CheckClockedIn");
                offline = false;
                CommandResult cmdRes = LaborCheckerInternal.CheckClockedIn(OP, employee, ref offline, ref clockInState);

                logger.End(cmdRes);

                return cmdRes;
            }
            catch
            {
                return CommandResult.Success;
            }
        }

        //*****************************************************
        /// <summary>
        /// sets class static state that affects all ops
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="employee"></param>
        /// <param name="rvcParm"></param>
        /// <returns></returns>
        internal static CommandResult ClockOutAndInAuto(OpsProcessor OP,
                                                        DbEmployee employee,
                                                        DbRevenueCenterParameter rvcParm,
                                                        out bool incrementedEmpShift,
                                                        out bool incrementedCashierShift)
        {
            incrementedEmpShift = false;
            incrementedCashierShift = false;

            //***** test to see current on-line clock status and retrieve the job information

            bool offline = false;
            EmployeeClockInState clockInState = new EmployeeClockInState();
            CommandResult result = CheckClockedIn(OP, employee, out offline, ref clockInState);

            // if the Emplyoee is not clocked in, then we don't need to do anything

            if (result.IsFailed && result.Id != EErrorIds.EmployeeMustBeClockedIn)
                return result;

            if (clockInState == null || !clockInState.ClockedIn)
            {
                return CommandResult.Success;
            }

            CLogger logger = new CLogger("ClockOutAndInAuto");
            LaborSupport labourSupport = new LaborSupport(OP, new KeyboardData(), logger);
            // The flags are copied from the temporary instance before it goes out of scope, so
            // callers learn whether the move saved new shift numbers.
            result = labourSupport.ClockInToNewRevenueCenter(employee, (int)employee.RevCtrID, rvcParm);
            incrementedEmpShift = labourSupport.mIncrementedEmpShift;
            incrementedCashierShift = labourSupport.mIncrementedCashierShift;
            return result;
        }

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="employee"></param>
        /// <param name="newRvcId"></param>
        /// <param name="newRvcParm"></param>
        /// <returns></returns>
        internal static CommandResult ClockInToNewRevenueCenter(OpsProcessor OP, DbEmployee employee, int newRvcId, DbRevenueCenterParameter newRvcParm, out bool incrementedEmpShift, out bool incrementedCashierShift)
        {
            CLogger logger = new CLogger("ClockInToNewRvc");
            // Same as the automatic move, but the clock-in status is not checked first. The inner
            // method still returns JobNotFound when no job is selected.
            LaborSupport labourSupport = new LaborSupport(OP, new KeyboardData(), logger);
            CommandResult result = labourSupport.ClockInToNewRevenueCenter(employee, newRvcId, newRvcParm);
            incrementedEmpShift = labourSupport.mIncrementedEmpShift;
            incrementedCashierShift = labourSupport.mIncrementedCashierShift;
            return result;
        }

        //****************************************************
        /// <summary>
        /// 
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="employeePayrollID"></param>
        /// <returns></returns>
        internal static EmployeeClockInformation GetEmployeeLabourData(OpsProcessor OP, long employeePayrollID, DateTime startDate, DateTime endDate)
        {
            // Keeps the detail row with the latest clock-in time. For example, rows for 08:00 and
            // 14:00 leave the 14:00 row's clock-in, clock-out and business date. With no details,
            // both times stay DateTime.MinValue.
            bool offline = false;
            EmployeeClockInformation emplClockInfo = new EmployeeClockInformation();
            emplClockInfo.Employee = employeePayrollID;
            emplClockInfo.ClockInDateTime = DateTime.MinValue;
            emplClockInfo.ClockOutDateTime = DateTime.MinValue;

            EmployeeLaborDetails empLabourDetails = null;
            LaborCheckerInternal.GetEmployeeLabourData(OP, employeePayrollID, startDate, endDate, ref offline, ref empLabourDetails);

            if (empLabourDetails != null)
            {
                foreach (LaborDetails details in empLabourDetails.details)
                {
                    if (details.clockInDateTime > emplClockInfo.ClockInDateTime)
                    {
                        emplClockInfo.ClockInDateTime = details.clockInDateTime;
                        emplClockInfo.ClockOutDateTime = details.clockOutDateTime;
                        emplClockInfo.BusinessDate = details.businessDate;
                    }
                }
            }

            return emplClockInfo;
        }


        //----------------------------------------------------------------------------------
        // IPrintState Support
        //----------------------------------------------------------------------------------

        #region IPrintStateProvider Members

        // When dynamic printing is invoked on the LaborSupport, it will expect to find
        // the mEmployee field filled out.
        public void GetStateInfoForPrinting(PrinterGroupStateInfo stateInfo)
        {
            // Supplies nothing until an employee has been read. The operator ID is looked up for
            // the workstation's current revenue center and is left unset when there is no operator
            // record.
            if (mEmployee != null)
            {
                stateInfo.CurrentEmployeeID = mEmployee.EmployeeID;

                if (DS != null && OP != null)
                {
                    DbOperator dbOperator = DS.ReadOperatorByEmployeeID((int)OP.CurrentWsRvcId, mEmployee.EmployeeID);
                    if (dbOperator != null)
                    {
                        stateInfo.CurrentOperatorID = dbOperator.OperatorID;
                    }
                }
            }
        }

        //*********************************************************************=
        private static DbKey.RevCtrID mZeroRvcId = new DbKey.RevCtrID();
        protected static int mTestNumber = 0;
        #endregion
    }  // LaborSupport class
}  // namespace Elmetor.Ops
