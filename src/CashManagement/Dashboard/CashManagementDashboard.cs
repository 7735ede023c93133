/*
 * Runs a cash management dashboard page. The constructor that takes a processor copies
 * revenue-center and operator display settings into the shared dashboard context, then builds its
 * receptacle lists. Commands arrive through HandleCommand, and all of them except timer ticks are
 * first checked by CommandAllowed against how many rows are selected in the matching list. A
 * command is then forwarded to the prior processor, either once per selected receptacle or once
 * with a list of them. Actions that change receptacles mark which lists to reload, and timer ticks
 * reload all lists at most once a minute, tracked by _lastRefreshDone.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.CashManagement;

namespace Elmetor.Ops.CashManagement.Dashboard
{
    class CashManagementDashboard : Elmetor.Ops.PMC.BaseForm
    {
        #region Private Member Variables

        /// <summary>
        /// Time of the last timer-driven refresh. Refreshes that HandleCommand triggers after an
        /// action do not update it, so a manual action does not delay the next timed refresh.
        /// </summary>
        private DateTime _lastRefreshDone;

        #endregion Private Member Variables

        #region Constructors / Destructors

        #region CashManagementDashboard
        /// <summary>
        /// Sets no processor and copies no display settings into the context; only the timestamp
        /// and the inherited flag are initialised.
        /// </summary>
        public CashManagementDashboard ()
        {
            SetupCashManagementDashboard ();
        }
        #endregion CashManagementDashboard

        #region CashManagementDashboard
        public CashManagementDashboard (OpsProcessor OP)
        {
            SetupCashManagementDashboard ();
            this.OpsProcessor = OP;

            // The employee-first setting for tills comes from the revenue-center cash parameters,
            // while blind-total visibility comes from the signed-in operator.
            CashManagementInfo.DisplayEmployeeFirstForTillsOnDashboard = OP.CheckSession.RvcParm.CmParameter.DisplayEmployeeFirstForTillsOnDashboard;
            CashManagementInfo.ViewBlindTotals = OP.EmplSession.Operator.ViewBlindTotals;
            // The parameters store Hide flags, so each is negated into a View flag: a
            // HideBankDepositsOnDashboard of false gives ViewBankDepositTab true.
            CashManagementInfo.ViewBankDepositTab = !(OP.CheckSession.RvcParm.CmParameter.HideBankDepositsOnDashboard);
            CashManagementInfo.ViewPettyCashTab = !(OP.CheckSession.RvcParm.CmParameter.HidePettyCashDepositsOnDashboard);
            CashManagementInfo.ViewSafeTab = !(OP.CheckSession.RvcParm.CmParameter.HideSafesOnDashboard);
            CashManagementInfo.ViewServerBankTab = !(OP.CheckSession.RvcParm.CmParameter.HideServerBanksOnDashboard);
            CashManagementInfo.ViewTillTab = !(OP.CheckSession.RvcParm.CmParameter.HideTillsOnDashboard);

            // Called only after every display setting has been copied, so the currency class and
            // the receptacle lists are set up with the context already holding them.
            CashManagementInfo.SetPrimaryCurrencyClass ();
            CashManagementInfo.RebuildReceptacleLists (false);
        }
        #endregion CashManagementDashboard

        #region SetupCashManagementDashboard
        private void SetupCashManagementDashboard ()
        {
            // Starting the clock at construction means RefreshReceptacleLists ignores timer ticks
            // for the first minute, while the constructor has just built the lists.
            _lastRefreshDone = DateTime.Now;
            _putMeInTheCache = true;
        }
        #endregion SetupCashManagementDashboard

        #endregion Constructors / Destructors

        #region Public Properties

        /// <summary>
        /// Opscontext property
        /// Just helps to make the following properties cleaner
        /// </summary>
        private OpsContext OC
        {
            get
            {
                // Every context access in this class, including CashManagementInfo and Title, goes
                // through this getter and so through OP.
                return this.OP.OpsContext;
            }
        }

        /// <summary>
        /// Gets the CashManagementInfo instance from the OpsContext
        /// </summary>
        public CashManagementDashboardContext CashManagementInfo
        {
            get
            {
                return this.OC.CashManagementInfo;
            }
        }

        /// <summary>
        /// The title of the page as obtained from the title of the engineering name
        /// </summary>
        public override string Title
        {
            get
            {
                // Falls back to an empty string, not null, when the context has no text loaded.
                if (this.OC.CashManagementInfo.Text != null)
                {
                    return this.OC.CashManagementInfo.Text.DashboardTitle;
                }
                return "";
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Called by OPS to determine if this page wants a timer.
        /// </summary>
        /// 
        /// <returns>true if the page wants a timer</returns>
        public override Boolean WantTimer () { return true; }

        #region Close
        /// <summary>
        /// Called when the page is closing
        /// </summary>
        public override void Close ()
        {
            try
            {
                // Cleared before ClosePage, so the flag is reset even when ClosePage throws.
                this.OP.CashManagementDashboardPageActivated = false;

                ClosePage ();
            }
            catch (Exception ex)
            {
                // Any exception is caught and never leaves Close; it is logged only when a
                // processor is set, otherwise it is dropped.
                if (this.OpsProcessor != null)
                {
                    this.OpsProcessor.LogException (ex, "Stackable Request Warning");
                }
            }
        }
        #endregion Close

        #region HandleCommand
        /// <summary>
        /// All Ops commands are passed into this call.
        /// </summary>
        /// <param name="command">command passed in from Ops</param>
        /// <returns>the success or failure result (see CommandResult)</returns>
        public override CommandResult HandleCommand (OpsCommand command)
        {
            // Set by any branch whose action changes receptacle state. refreshTypes narrows which
            // lists are reloaded, and when this flag is set with refreshTypes still empty, every
            // list is reloaded.
            bool callRefreshLists = false;
            List<CMReceptacleType> refreshTypes = new List<CMReceptacleType>();
            OpsCommand forwardedCommand;
            // Stays Success when the command matches no case, or when a per-receptacle loop finds
            // no selected row.
            CommandResult result = CommandResult.Success;

            //Dont include the refresh function.
            if (command.Command != OpsCommandType.Timer)
            {
                // Timer ticks skip the selection check; any other command that fails the check
                // returns here, before anything is forwarded or refreshed.
                result = CommandAllowed(command);
                if (result.IsFailed) return result;
            }

            switch (command.Command)
            {
                case OpsCommandType.Timer:
                    // Throttled to once a minute inside RefreshReceptacleLists.
                    RefreshReceptacleLists ();
                    break;

                case OpsCommandType.ActivateSafe:
                case OpsCommandType.ActivatePettyCash:
                case OpsCommandType.OpenBankDeposit:
                    // These need no selected row and go through unchanged. On success refreshTypes
                    // stays empty, so the refresh stage reloads every list.
                    result = this.OpsProcessor.ProcessCommandPriorProcessor(command);

                    if (result.IsSuccess)
                    {
                        callRefreshLists = true;
                    }
                    break;

                case OpsCommandType.DeactivatePettyCash:
                case OpsCommandType.CountPettyCashSession:

                    // Forwards the command once per selected row, with that row's receptacle
                    // detail as Data. result is overwritten on each pass, so with several selected
                    // the method returns the last outcome, while a refresh still happens if any
                    // one succeeded. CommandAllowed limits CountPettyCashSession to one selected
                    // row but places no limit on deactivation.
                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.PettyCashList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            forwardedCommand = command;
                            forwardedCommand.Data = dptc.ReceptacleDetail;
                            result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                            if (result.IsSuccess)
                            {
                                callRefreshLists = true;
                                // Added once per successful receptacle, so the same type can
                                // appear several times and its list is then refreshed that many
                                // times.
                                refreshTypes.Add(CMReceptacleType.PettyCashSession);
                            }
                        }
                    }

                    break;

                case OpsCommandType.CountSafe:
                case OpsCommandType.DeactivateSafe:

                    // Same per-row pattern as petty cash; CountSafe is limited to one selected row
                    // by CommandAllowed, DeactivateSafe is not.
                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.SafeList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            forwardedCommand = command;
                            forwardedCommand.Data = dptc.ReceptacleDetail;
                            result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                            if (result.IsSuccess)
                            {
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.Safe);
                            }
                        }
                    }
                    break;

                case OpsCommandType.ReconcileBankDeposit:

                    // Reconciliation has no selection limit in CommandAllowed, so each selected
                    // deposit is forwarded in turn.
                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.BankDepositList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            forwardedCommand = command;
                            forwardedCommand.Data = dptc.ReceptacleDetail;
                            result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                            if (result.IsSuccess)
                            {
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.BankDeposit);
                            }
                        }
                    }
                    break;

                case OpsCommandType.CloseTill:
                case OpsCommandType.CountTill:
                case OpsCommandType.AdjustTillCount:

                    // A successful till action also reloads the bank deposit and safe lists, not
                    // just the till list.
                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.TillList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            forwardedCommand = command;
                            forwardedCommand.Data = dptc.ReceptacleDetail;
                            result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                            if (result.IsSuccess)
                            {
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.Till); 
                                refreshTypes.Add(CMReceptacleType.BankDeposit);
                                refreshTypes.Add(CMReceptacleType.Safe);
                            }
                            else if (command.Command == OpsCommandType.CountTill)
                            {
                                // A failed CountTill still reloads the till list alone, while a
                                // failed CloseTill or AdjustTillCount adds nothing for that till.
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.Till);
                            }
                        }
                    }

                    break;

                case OpsCommandType.DepositMultipleTillFunds:
                case OpsCommandType.DepositTillFundsAndClose:

                    // All selected tills go in one forwarded command as a list of their receptacle
                    // details. The list can be empty, because CommandAllowed does not check these
                    // two commands.
                    List<CGwReceptacleDetail> dptsdCol = new List<CGwReceptacleDetail>();

                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.TillList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            dptsdCol.Add(dptc.ReceptacleDetail);
                        }
                    }

                    forwardedCommand = command;
                    forwardedCommand.Data = dptsdCol;
                    result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                    // Set whatever the result, so tills and bank deposits are reloaded even after
                    // a failed deposit.
                    callRefreshLists = true;
                    refreshTypes.Add(CMReceptacleType.Till);
                    refreshTypes.Add(CMReceptacleType.BankDeposit);
                    break;

                case OpsCommandType.DisplayMultipleTillDetail:
                    // Forwards the dashboard rows themselves rather than their receptacle details.
                    // CommandAllowed has already rejected an empty selection, and no list is
                    // refreshed afterwards.
                    List<DashboardReceptacleDetail> dptlCol = new List<DashboardReceptacleDetail>();

                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.TillList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            dptlCol.Add(dptc);
                        }
                    }

                    forwardedCommand = command;
                    forwardedCommand.Data = dptlCol;
                    result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);
                    break;


                case OpsCommandType.CloseServerBank:
                case OpsCommandType.CountServerBank:
                case OpsCommandType.AdjustServerBankCount:

                    // Mirrors the till branch: success reloads server banks, bank deposits and
                    // safes, and a failed CountServerBank still reloads server banks alone.
                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.ServerBankList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            forwardedCommand = command;
                            forwardedCommand.Data = dptc.ReceptacleDetail;
                            result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                            if (result.IsSuccess)
                            {
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.ServerBank);
                                refreshTypes.Add(CMReceptacleType.BankDeposit);
                                refreshTypes.Add(CMReceptacleType.Safe);
                            }
                            else if (command.Command == OpsCommandType.CountServerBank)
                            {
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.ServerBank);
                            }
                        }
                    }

                    break;

                case OpsCommandType.DepositMultipleServerBankFunds:

                    // Like the till deposit, the selected server banks go as one list, which can
                    // be empty. Server banks and bank deposits are reloaded regardless of the
                    // result.
                    List<CGwReceptacleDetail> sbrdCol = new List<CGwReceptacleDetail>();

                    foreach (DashboardReceptacleDetail sbrc in CashManagementInfo.ServerBankList)
                    {
                        if (sbrc.IsSelected == true)
                        {
                            sbrdCol.Add(sbrc.ReceptacleDetail);
                        }
                    }

                    forwardedCommand = command;
                    forwardedCommand.Data = sbrdCol;
                    result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                    callRefreshLists = true;
                    refreshTypes.Add(CMReceptacleType.ServerBank);
                    refreshTypes.Add(CMReceptacleType.BankDeposit);
                    break;

                case OpsCommandType.DisplayMultipleServerBankDetail:
                    // Forwards the selected dashboard rows; CommandAllowed has rejected an empty
                    // selection, and nothing is refreshed.
                    List<DashboardReceptacleDetail> sbrlCol = new List<DashboardReceptacleDetail>();

                    foreach (DashboardReceptacleDetail dbrd in CashManagementInfo.ServerBankList)
                    {
                        if (dbrd.IsSelected == true)
                        {
                            sbrlCol.Add(dbrd);
                        }
                    }

                    forwardedCommand = command;
                    forwardedCommand.Data = sbrlCol;
                    result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);
                    break;


                case OpsCommandType.AdjustBankDepositAmount:

                    // CommandAllowed allows at most one selected deposit for this command, so this
                    // loop forwards the command zero times or once.
                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.BankDepositList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            forwardedCommand = command;
                            forwardedCommand.Data = dptc.ReceptacleDetail;
                            result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);

                            if (result.IsSuccess)
                            {
                                callRefreshLists = true;
                                refreshTypes.Add(CMReceptacleType.BankDeposit);
                            }
                        }
                    }
                    break;

                case OpsCommandType.DisplayMultipleBankDepositDetail:
                    // Like the other detail displays, the selected rows are forwarded, an empty
                    // selection is already rejected, and nothing is refreshed.
                    List<DashboardReceptacleDetail> bdlCol = new List<DashboardReceptacleDetail>();

                    foreach (DashboardReceptacleDetail dptc in CashManagementInfo.BankDepositList)
                    {
                        if (dptc.IsSelected == true)
                        {
                            bdlCol.Add(dptc);
                        }
                    }

                    forwardedCommand = command;
                    forwardedCommand.Data = bdlCol;
                    result = this.OpsProcessor.ProcessCommandPriorProcessor(forwardedCommand);
                    break;
            }

            // Example: a successful CountSafe leaves refreshTypes holding only Safe, so only the
            // safe list is reloaded. A successful ActivateSafe leaves refreshTypes empty, so all
            // lists are reloaded.
            if (callRefreshLists)
            {
                if (refreshTypes.Count == 0)
                {
                    // Passes false here, while the timed refresh in RefreshReceptacleLists passes
                    // true.
                    CashManagementInfo.RefreshReceptacleLists(false);
                }
                else
                {
                    foreach (CMReceptacleType rt in refreshTypes)
                    {
                        CashManagementInfo.RefreshList(rt, false);
                    }
                }
            }

            // Returns the single forwarding result, or the last one when several receptacles were
            // forwarded in turn.
            return result;
        }
        #endregion HandleCommand
        
        #endregion Public Methods

        #region Private Methods
        /// <summary>
        /// Checks only the selection count in the list that matches the command. Single-receptacle
        /// commands fail with the multiple-selection error when more than one row is selected, and
        /// the multi-detail displays fail with the invalid-key error when none is. Zero selected
        /// passes for single-receptacle commands, and unlisted commands always pass. Example: two
        /// tills selected with CountTill gives the multiple-selection error, while zero tills gives
        /// Success and HandleCommand then forwards nothing.
        /// </summary>
        private CommandResult CommandAllowed(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;


            switch (command.Command)
            {
                case OpsCommandType.CountPettyCashSession:
                    if (CashManagementInfo.PettyCashList.Where(i => i.IsSelected == true).Count() > 1)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eCM921MultipleRecptSetError);
                    }
                    break;

                case OpsCommandType.CountSafe:
                    if (CashManagementInfo.SafeList.Where(i => i.IsSelected == true).Count() > 1)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eCM921MultipleRecptSetError);
                    }
                    break;

                case OpsCommandType.CountServerBank:
                case OpsCommandType.AdjustServerBankCount:
                    // Counting and adjusting share the one-row rule; CloseServerBank is not
                    // listed, so several server banks can be closed at once.
                    if (CashManagementInfo.ServerBankList.Where(i => i.IsSelected == true).Count() > 1)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eCM921MultipleRecptSetError);
                    }
                    break;

                case OpsCommandType.CountTill:
                case OpsCommandType.AdjustTillCount:
                    if (CashManagementInfo.TillList.Where(i => i.IsSelected == true).Count() > 1)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eCM921MultipleRecptSetError);
                    }
                    break;

                case OpsCommandType.AdjustBankDepositAmount:
                    if (CashManagementInfo.BankDepositList.Where(i => i.IsSelected == true).Count() > 1)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eCM921MultipleRecptSetError);
                    }
                    break;

                case OpsCommandType.DisplayMultipleServerBankDetail:
                    // Display commands need at least one selected row but have no upper limit.
                    if (CashManagementInfo.ServerBankList.Where(i => i.IsSelected == true).Count() == 0)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eOPSCM215InvalidCommandKey);
                    }
                    break;

                case OpsCommandType.DisplayMultipleTillDetail:
                    if (CashManagementInfo.TillList.Where(i => i.IsSelected == true).Count() == 0)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eOPSCM215InvalidCommandKey);
                    }
                    break;

                case OpsCommandType.DisplayMultipleBankDepositDetail:
                    if (CashManagementInfo.BankDepositList.Where(i => i.IsSelected == true).Count() == 0)
                    {
                        result = new CommandResult(OpsText.EErrorIds.eOPSCM215InvalidCommandKey);
                    }
                    break;
            }

            return result;
        }

        #region Private Functions
        /// <summary>
        /// Runs only on timer ticks. Example: if the last refresh was 45 seconds ago nothing
        /// happens; at 65 seconds the lists are reloaded and the timestamp reset, so the next
        /// reload needs another full minute.
        /// </summary>
        private void RefreshReceptacleLists ()
        {
            //We want to save CPU resources.  Just check every minute for changed data to the dashboard
            //CHanges made from other stations that dont show up on this workstation until
            //after the operator manually refreshes

            if (_lastRefreshDone.AddMinutes(1) < DateTime.Now)
            {
                CashManagementInfo.RefreshReceptacleLists(true);
                // Taken after the refresh finishes, so a slow refresh pushes the next one later by
                // its own duration.
                _lastRefreshDone = DateTime.Now ;
            }

        }
        #endregion Private Functions
        #endregion Private Methods
    }
}
