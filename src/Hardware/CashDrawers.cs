/*
 * Chooses, validates, opens and waits on the workstation's cash drawers, numbered 1 or 2, and
 * keeps per-drawer till assignments. SelectCashDrawer picks a drawer from cash management, the
 * workstation's per-drawer employee assignments or the operator record, and may move to the other
 * drawer when change is issued in foreign currency. OpenCashDrawer records a tick count after
 * driving the device, and CompulseCashDrawerClosure records another while it waits; their
 * difference gives the open time in seconds, so these static counters are shared across calls.
 * When the device manager reports a tablet, assignments are read from and written to station RAM
 * through MStation; otherwise the workstation definition supplies them.
 */
using System;
using System.Windows.Threading;

using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Common;
using Elmetor.Ops.State;

namespace Elmetor.Ops.Hardware
{
    class CashDrawers
    {
        /// <summary>
        /// Tick count in milliseconds taken right after a drawer is opened; it stays zero until
        /// OpenCashDrawer sets it and is zeroed again by ClearOpenedTime.
        /// </summary>
        private static ulong OpenedTickCount = 0;
        /// <summary>
        /// Set at the start of each CompulseCashDrawerClosure that requires closure and again on
        /// every 100 ms poll while a drawer stays open, so it ends near the moment the drawer
        /// closed.
        /// </summary>
        public static ulong ClosedTickCount = 0;
        /// <summary>
        /// Measured from the start of CompulseCashDrawerClosure, not per drawer; once exceeded, the
        /// wait stops and the close event reports a forced close.
        /// </summary>
        private static int MaxSecondsToWaitForCashDrawerClosed = 3600;  // 1 hour

        /// <summary>
        /// A 0 from selection or a number above the configured drawer count yields the
        /// CASH_DRAWER_NOT_SPECIFIED error, with the out number reset to 0.
        /// </summary>
        public static CommandResult SelectAndValidateCashDrawer(OpsProcessor OP,
                                                                out int cashDrawerNumber)
        {
            cashDrawerNumber = SelectCashDrawer(OP);
            if (!CashDrawerNumberValid(OP, cashDrawerNumber))
            {
                cashDrawerNumber = 0;
                return new CommandResult(Elmetor.Ops.OpsText.EErrorIds.CASH_DRAWER_NOT_SPECIFIED);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Returns 1 or 2, or 0 when no drawer applies; workstations configured with other than one
        /// or two drawers always get 0.
        /// </summary>
        public static int SelectCashDrawer(OpsProcessor OP)
        {
            if ((OP.UwsDef.CashDrawers != 1) &&
                (OP.UwsDef.CashDrawers != 2))
            {
                return 0;
            }

            CheckSession cs = OP.CheckSession;
            int cashDrawerNumber = 0;

            // With cash management on, only the MyBalance accounting method uses a drawer, the
            // currently active one; any other method gets 0.
            if (cs.RvcParm.CmParameter.EnableCashManagement)
            {
                if (cs.GuestCheck.AccountingMethod == CMAccountingMethod.MyBalance)
                {
                    cashDrawerNumber = OP.CashManagementData.ActiveCashDrawer;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                if (OP.UwsDef.AssignCashDrawerByWorkstation)
                {
                    cashDrawerNumber = GetMyCashDrawerAssignment(OP, cs.EmplSession.Employee);
                }
                else
                {
                    cashDrawerNumber = cs.EmplSession.Operator.CashDrawer;
                }
            }

            if ((cashDrawerNumber != 1) &&
                (cashDrawerNumber != 2))
            {
                return 0;
            }

            // see if we need to switch to the other cash drawer because we're changing currency
            bool switchDrawers = cs.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY
                                 && OP.UwsDef.OtherDrwrIfCc
                                 && OP.UwsDef.CashDrawers == 2;

           
            // A switch only happens when the other drawer is free for this employee, meaning its
            // assigned id is 0 or equals the current employee's id.
            bool bDrawerAvailable;
            DbKey.EmployeeID drawer1EmplId;
            DbKey.EmployeeID drawer2EmplId;
            GetCashDrawerAssignments(OP, out drawer1EmplId, out drawer2EmplId);

            // Example: two drawers, employee on drawer 1, change issued in foreign currency with
            // OtherDrwrIfCc set, and drawer 2's id is 0, so 2 is returned; if drawer 2 belonged to
            // another employee, 1 is kept.
            if (cashDrawerNumber == 1)
            {
                bDrawerAvailable = drawer2EmplId == 0 || drawer2EmplId == cs.EmplSession.Employee.EmployeeID;
            }
            else
            {
                bDrawerAvailable = drawer1EmplId == 0 || drawer1EmplId == cs.EmplSession.Employee.EmployeeID;
            }


            if (switchDrawers && bDrawerAvailable)
            {
                // switch to the other cash drawer
                cashDrawerNumber = (cashDrawerNumber == 1) ? 2 : 1;
            }

            return cashDrawerNumber;
        }

        /// <summary>
        /// Accepts 1 through the configured drawer count inclusive, so on a one-drawer workstation
        /// 2 is rejected.
        /// </summary>
        private static bool CashDrawerNumberValid(OpsProcessor OP, int cashDrawerNumber)
        {
            if (cashDrawerNumber <= 0)
            {
                return false;
            }
            if (cashDrawerNumber > OP.UwsDef.CashDrawers)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whole seconds between the recorded open and close ticks, by integer division; opened at
        /// 5000 ms and closed at 65500 ms gives 60.
        /// </summary>
        public static ulong SecondsOpened          // ReadOnly Property
        {
            get 
            {
                return (ClosedTickCount - OpenedTickCount) / (ulong)1000;
            }
        }

        // Clear these because drawer will open via non-journaled commands
        public static void ClearOpenedTime()
        {
            OpenedTickCount = 0;
            ClosedTickCount = 0;
        }

        /// <summary>
        /// An invalid drawer number and training mode both return Success without raising the event
        /// or touching the device.
        /// </summary>
        public static CommandResult OpenCashDrawer(OpsProcessor OP, int cashDrawerNumber)
        {
            if (!CashDrawerNumberValid(OP, cashDrawerNumber))
            {
                return CommandResult.Success;
            }

            CLogger logger = new CLogger("Open Cash Drawer");

            if (OP.TransactionState.TrainingModeActive)
            {
                return CommandResult.Success;
            }
            OpsOpenCashDrawerEventArgs eventArgs =
                new OpsOpenCashDrawerEventArgs(cashDrawerNumber);

            OP.RaiseEvents(eventArgs);

            logger.Log("Opening");
            OP.DeviceManager.OpenCashDrawer(cashDrawerNumber);
            OpenedTickCount = (ulong)Environment.TickCount;  // Note when we opened it.

            // Polls up to 10 times at 50 ms, about half a second, for the drawer to report open.
            // bCashDrawerOpen holds the negation of IsCashDrawerOpen, so it is still true after
            // the loop only when no poll saw the drawer open.
            int tryCount = 10;
            bool bCashDrawerOpen = true;
            while ((tryCount > 0) &&
                   (bCashDrawerOpen = !OP.DeviceManager.IsCashDrawerOpen(cashDrawerNumber)))
            {
                tryCount--;
                System.Threading.Thread.Sleep(50);
            }
            // A failed verification is only logged; the result is still Success.
            if (bCashDrawerOpen)
            {
                logger.Log("Timeout waiting for open");   // Note - we couldn't verify that this actually happened.
            }

            logger.End();

            return CommandResult.Success;
        }


        private static bool AuthCashDrawerReconnect(OpsProcessor OP)
        {
            return OP.CheckEmployeeTransAuth(
                TransactionPrivileges.UnbalCashDrawer,
                EAuthorizationIds.CASH_DRAWER_RECONNECT);
        }

        /// <summary>
        /// Waits for open cash drawers to be closed
        /// </summary>
        public static int CompulseCashDrawerClosure(OpsProcessor OP,
                                            CommandHandlerBase commandHandler,
                                            int targetDrawer)
        {
            // Saved before the CloseDrawer check so the finally block can restore mouse events
            // after they are switched off for the closure request.
            bool oldEnableMouseEventValue = OP.ApplicationContext.GetEnableMouseEventValue();
            CheckSession cs = OP.CheckSession;

            // When the workstation does not require closure, nothing waits, the tick counters are
            // left untouched and 0 is returned.
            if (!(OP.UwsDef.CloseDrawer))
            {

                return 0;
            }

            // oldTime marks the start of the whole wait and every timeout below is measured from
            // it, so a second open drawer inherits the time already spent on the first.
            DateTime oldTime = DateTime.Now;
            DateTime beepTime = oldTime;
            TimeSpan span = new TimeSpan();
            ClosedTickCount = (ulong)Environment.TickCount;

            // Only one closure-detection request is sent, for the first drawer found open; a
            // non-null request later tells the finally block to end the async request.
            OpsCashDrawerClosureDetectionRequest dcReq = null;

            bool bNotified = false;
            CLogger logger = new CLogger("Close Cash Drawer");
            try
            {
                // Drawers are checked in order from 1 to CashDrawers, and each open one is waited
                // on until it closes before the next is checked.
                for (int i = 1; i <= OP.UwsDef.CashDrawers; i++)
                {
                    if (OP.DeviceManager.IsCashDrawerOpen(i))
                    {
                        OP.SetPromptArea(EPromptsIds.CLOSE_DRAWER_TARGET, new object[] { i.ToString() });

                        if (dcReq == null)
                        {
                            String promptText = OP.Text.GetString(Elmetor.Ops.OpsText.EPromptsIds.CLOSE_DRAWER, OP.CurrentLangId);
                            dcReq = new OpsCashDrawerClosureDetectionRequest();
                            dcReq.OpsContext = OP.OpsContext;
                            dcReq.CashDrawerNumber = i;
                            dcReq.CloseDrawerPrompt = promptText;
                            OP.ApplicationContext.SetEnableMouseEventValue(false);

                            // call this two-way so the main station will block until the cash drawer closed
                            OP.RunRequest(dcReq);
                        }

                        bool forcedClose = false;
                        while (OP.DeviceManager.IsCashDrawerOpen(i))
                        {
                            DateTime time;
                            time = DateTime.Now;
                            span = time - oldTime;
                            ClosedTickCount = (ulong)Environment.TickCount;  // In case we missed it before.

                            if (span.TotalSeconds > MaxSecondsToWaitForCashDrawerClosed)
                            {
                                OpsLogger.LogAlways("CompulseCashDrawerClosure(): waited too long, giving up");
                                forcedClose = true;
                                break;
                            }

                            // Beeping starts once the wait passes CashDrwrBeepTimeout seconds,
                            // with 0 disabling it, and repeats at most every 5 seconds; with a 30
                            // s timeout, beeps fall near 30, 35 and 40 s.
                            if ((OP.UwsDef.CashDrwrBeepTimeout != 0) &&
                                (span.TotalSeconds > OP.UwsDef.CashDrwrBeepTimeout))
                            {
                                if ((time - beepTime).TotalSeconds > 5)
                                {
                                    beepTime = time;
                                    Beeper.Beep();                                    
                                }
                            }

                            // bNotified is shared by all drawers in this call, so at most one
                            // unbalanced-closure journal entry is written per call, once the wait
                            // passes CashDrwrNotifyTimeout seconds (0 disables it).
                            if ((OP.UwsDef.CashDrwrNotifyTimeout != 0) &&
                                !bNotified &&
                                span.TotalSeconds > OP.UwsDef.CashDrwrNotifyTimeout)
                            {
                                bNotified = true;
                                AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);

                                OP.Journal.LogCashDrawerJournal(offlineInfo,
                                                i,
                                                cs.EmplSession.Employee,
                                                JournalType.UnbalancedCashDrawerClosure,
                                                Elmetor.Ops.PosCoreText.EJournalIds.CashDrawerOpenError);
                            }

                            System.Threading.Thread.Sleep(100);

                            // A synchronous Invoke of an empty delegate at Background priority
                            // lets this thread's dispatcher first run queued work of higher
                            // priority, such as input and rendering, so the UI keeps responding
                            // during the wait.
                            Dispatcher.CurrentDispatcher.Invoke(
                                            System.Windows.Threading.DispatcherPriority.Background,
                                            new System.Action(
                                                delegate()
                                                {
                                                })
                                            );
                        }
                        // Raised for each drawer that was found open, with forcedClose true only
                        // when the one-hour limit ended its wait.
                        OpsCloseCashDrawerEventArgs eventArgs =
                            new OpsCloseCashDrawerEventArgs(i, forcedClose);
                        OP.RaiseEvents(eventArgs);
                    }
                }
            }
            finally
            {
                // Runs on normal exit and on exceptions, so the async request, logger, ready
                // prompt and mouse setting are restored either way.
                if (dcReq != null)
                {
                    OP.ApplicationContext.EndAsyncRequest();
                }
                logger.End();
                OP.SetReadyPrompt();

                OP.ApplicationContext.SetEnableMouseEventValue(oldEnableMouseEventValue);
            }
            // OpenedTickCount is zero before any recorded open and after ClearOpenedTime, so
            // elapsed seconds are only returned when an open was recorded.
            if ((OpenedTickCount != 0) &&
                 (ClosedTickCount != 0))
            {  // then we were opened after we closed drawer, got valid close/open times
                return (int)(SecondsOpened);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Outputs start as new EmployeeID values, so when the tablet's station RAM read fails,
        /// both drawers come back with those defaults.
        /// </summary>
        internal static void GetCashDrawerAssignments(OpsProcessor OP, out DbKey.EmployeeID drawer1EmplId, out DbKey.EmployeeID drawer2EmplId)
        {
            drawer1EmplId = new DbKey.EmployeeID();
            drawer2EmplId = new DbKey.EmployeeID();

            if (OP.DeviceManager.IsDellTablet())
            {
                // only the front office can change this
                if (OP.MStation.ReadStationRam(OP.TransactionState.PropertyParm.ObjectNumber) == MSTATION_RAM_DATA_STATUS.Success)
                {
                    drawer1EmplId = new DbKey.EmployeeID(OP.MStation.CashDrawer1EmplId);
                    drawer2EmplId = new DbKey.EmployeeID(OP.MStation.CashDrawer2EmplId);
                }
            }
            else
            {
                // remote stations just getvalues from the main station
                drawer1EmplId = OP.UwsDef.CashDrwrEmpl1ID;
                drawer2EmplId = OP.UwsDef.CashDrwrEmpl2ID;
            }
        }

        /// <summary>
        /// Drawer 1 is matched before drawer 2, so an employee on both gets 1; no match gives 0.
        /// </summary>
        internal static int GetMyCashDrawerAssignment(OpsProcessor OP, DbEmployee empl)
        {
            DbKey.EmployeeID drawer1EmplId;
            DbKey.EmployeeID drawer2EmplId;
            GetCashDrawerAssignments(OP, out drawer1EmplId, out drawer2EmplId);

            if (empl.EmployeeID == drawer1EmplId)
            {
                return 1;
            }
            else if (empl.EmployeeID == drawer2EmplId)
            {
                return 2;
            }
            else
            {
                return 0;
            }
        }


        //****************************************************************
        //  Till Assignment Code
        //    Till Assignment is the new method to handle Cash Drawers

        internal static void GetUpdatedTillAssignments(OpsProcessor OP)
        {
            // On tablets the workstation definition's till guids are overwritten through ref
            // parameters with station RAM values; elsewhere they stay as stored. Every till query
            // below calls this first.
            if (OP.DeviceManager.IsDellTablet())
            {
                GetTabletTillAssignments(OP, ref OP.UwsDef.DrawerOneTillGuid, ref OP.UwsDef.DrawerTwoTillGuid);
            }
        }

        // returns true if successfully updated the tillGuids
        private static bool GetTabletTillAssignments(OpsProcessor OP,
                                                    ref string tillOneGuid,
                                                    ref string tillTwoGuid)
        {
            // A failed station RAM read returns false and leaves both guids as they were;
            // non-tablets return true without reading.
            if (OP.DeviceManager.IsDellTablet())
            {
                // only the front office can change this
                if (OP.MStation.ReadStationRam(OP.TransactionState.PropertyParm.ObjectNumber) == MSTATION_RAM_DATA_STATUS.Success)
                {
                    tillOneGuid = OP.MStation.TillOneGuid;
                    tillTwoGuid = OP.MStation.TillTwoGuid;
                    return true;
                }
                return false;
            }
            return true;
        }


        /// <summary>
        /// Any drawerNumber other than 1 writes the drawer two guid, so 0 or 3 also update drawer
        /// two. The local value is set before the tablet's station copy.
        /// </summary>
        internal static void SaveTillAssignment(OpsProcessor OP, string tillGuid, int drawerNumber)
        {
            if (drawerNumber == 1)
            {
                OP.UwsDef.DrawerOneTillGuid = tillGuid;
            }
            else
            {
                OP.UwsDef.DrawerTwoTillGuid = tillGuid;
            }
            if (OP.DeviceManager.IsDellTablet())
            {
                // call will do nothing on remote stations
                OP.MStation.UpdateTillAssignment(OP.TransactionState.PropertyParm.ObjectNumber,
                                                 tillGuid,
                                                 drawerNumber);
            }
        }

        /// <summary>
        /// returns cash drawer assigned to till
        /// </summary>
        internal static int GetTillDrawerNumber(OpsProcessor OP, string guid)
        {
            // Matches drawer one before drawer two; a guid held by neither gives 0.
            GetUpdatedTillAssignments(OP);
            if (OP.UwsDef.DrawerOneTillGuid == guid)
            {
                return 1;
            }
            else if (OP.UwsDef.DrawerTwoTillGuid == guid)
            {
                return 2;
            }

            return 0;
        }

        /// <summary>
        /// The cleared state goes to station RAM through MStation on tablets, and through the
        /// posting update of the workstation's cash drawers otherwise.
        /// </summary>
        internal static void ClearTillAssignments(OpsProcessor OP)
        {
            // clear local
            OP.UwsDef.ClearTillAssignments();

            // Update front office
            if (OP.DeviceManager.IsDellTablet())
            {
                // call will do nothing if we're on a remote
                OP.MStation.ClearTillAssignments();
            }
            else
            {
                // update main
                Elmetor.Ops.Posting.Update.UpdateUwsCashDrawers(OP);
            }
        }


        /// <summary>
        /// These queries refresh the till guids first, so on tablets they answer from the latest
        /// station RAM values.
        /// </summary>
        internal static bool DrawerOneHasTillAssigned(OpsProcessor OP)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.DrawerOneHasTillAssigned;
        }

        internal static bool DrawerTwoHasTillAssigned(OpsProcessor OP)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.DrawerTwoHasTillAssigned;
        }

        internal static bool HasTillAssigned(OpsProcessor OP)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.HasTillAssigned;
        }

        internal static int NumberTillsAssigned(OpsProcessor OP)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.NumberTillsAssigned;
        }

        internal static int NumberTillsUnassigned(OpsProcessor OP)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.NumberTillsUnassigned;
        }

        internal static bool DrawerAvailableForTill(OpsProcessor OP)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.DrawerAvailableForTill;
        }

        internal static string GetTillSessionGuid(OpsProcessor OP, int drawerNumber)
        {
            GetUpdatedTillAssignments(OP);
            return OP.UwsDef.GetTillSessionGuid(drawerNumber);
        }

        /// <summary>
        /// Clears each drawer whose till guid matches, both if both match, through
        /// SaveTillAssignment so tablets update station RAM too; returns whether any matched.
        /// </summary>
        internal static bool CloseStaleCashDrawerAssignment(OpsProcessor OP, string guid)
        {
            GetUpdatedTillAssignments(OP);
            
            bool stale = false;
            if (OP.UwsDef.DrawerOneTillGuid == guid)
            {
                stale = true;   
                SaveTillAssignment(OP, string.Empty, 1);
            }
            if (OP.UwsDef.DrawerTwoTillGuid == guid)
            {
                stale = true;
                SaveTillAssignment(OP, string.Empty, 2);
            }
            return stale;        
        }
    }
}
