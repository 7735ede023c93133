/*
 * Runs the tip declaration command at a POS workstation, in either a standard mode or a tip-track
 * mode that moves tips between employees and edits earlier tip records. Execute checks the
 * privilege first, then picks the flow: standard declare, tip-track tip-out, or tip-track edit.
 * Each flow fills the inherited declaration fields on this object and then calls PostTipTotals.
 * PostTipTotals passes the whole object to the totals posting service, and the chits and journal
 * are printed afterwards. Failures and cancels are thrown as CommandResultException and turned
 * into the command result in Execute. Because these fields are shared, each public posting or
 * printing method sets them before it posts or prints.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Elmetor.PosCore;
using Elmetor.PosCore.Posting;
using Elmetor.PosCore.Printing;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.TotalsPosting;

using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;

namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Extends the gateway tip declaration record, so the inherited fields set here (amount,
    /// employee IDs, direct flag) are the payload that PostTotals.PosTipDeclared sends.
    /// </summary>
    internal class TipSupport : CGwTipDeclared
    {
        /// <summary>
        /// Chooses whether the standard flow uses the signed-in employee or asks for another
        /// employee.
        /// </summary>
        public enum EmployeeType
        {
            SignedInUser,
            PromptForEmployee,
        }

        /// <summary>
        /// Direct gives direct tips; Indirect, Edit and EditMyTips all leave the inherited direct
        /// flag false in the constructor.
        /// </summary>
        public enum TipType
        {
            Direct,
            Indirect,
            Edit,
            EditMyTips,
        }

        /// <summary>
        /// Upper limit checked after each amount entry; a larger entry such as 10000000.00 shows an
        /// error and asks again.
        /// </summary>
        private const decimal MaxTipTotal = 9999999.99m;

        private OpsProcessor OP;
        private CheckSession CS;
        private KeyboardData mKeyboardData;
        private bool mPromptForEmployee;
        private bool mTipTrackSupport = false;
        /// <summary>
        /// Employee the tip is posted to; it is used for chit routing, the tip-out question and the
        /// last-action text.
        /// </summary>
        private DbEmployee mTransEmployeeDef;
        /// <summary>
        /// Employee the tip comes from in tip-track flows; in the standard flow nothing here sets
        /// it.
        /// </summary>
        private DbEmployee mSendingEmployeeDef;
        private TipType mTipType;
        /// <summary>
        /// Extra amount passed to chit printing and the journal; null means no adjusted figure is
        /// shown.
        /// </summary>
        private decimal? mAdjustedTipTotal = null;

        public TipSupport(OpsProcessor op, KeyboardData keyboardData, TipType tipType, EmployeeType employeeType)
        {
            OP = op;
            CS = op.CheckSession;
            mKeyboardData = keyboardData;
            mIsDirect = (tipType == TipType.Direct);
            mPromptForEmployee = (employeeType == EmployeeType.PromptForEmployee);

            // Copies the serving period, revenue center and workstation IDs into the inherited
            // fields that go out with every posting.
            mSprdDbId = (int)CS.CurrentServingPeriod.DbId;
            mRvcDbId = (int)CS.RvcConfig.RevCtrID;
            mUwsID = (int)OP.UwsDef.WorkstationID;

            mTipType = tipType;
        }

        /// <summary>
        /// Enables the tip-track flows; without this overload, mTipTrackSupport stays false and
        /// only the standard declaration runs.
        /// </summary>
        public TipSupport(OpsProcessor op, KeyboardData keyboardData, TipType tipType, EmployeeType employeeType, bool supportsTipTrack)
            : this(op, keyboardData, tipType, employeeType)
        {
            mTipTrackSupport = supportsTipTrack;
        }

        private bool IsEditType
        {
            get { return mTipType == TipType.Edit || mTipType == TipType.EditMyTips; }
        }

        /// <summary>
        /// The caller passes in the signed-in employee; when prompting is set, it is replaced by
        /// the chosen employee through the ref parameter.
        /// </summary>
        private void ExecuteStandardTip(ref DbEmployee employee)
        {
            // get the amount 
            do
            {
                // A negative amount from a voided entry always passes this check, so only positive
                // overflows cause a new prompt.
                mTipTotal = GetTipAmount();
                if (mTipTotal > MaxTipTotal)
                    OP.ShowMessage(EErrorIds.CannotExceed99999Pt99);
            } while (mTipTotal > MaxTipTotal);

            if (mPromptForEmployee)
                employee = GetEmployee();

            // Zero marks a plain declaration with no sending employee.
            mXferFromEmployeeId = 0;
            mTransEmplDbId = (long)employee.EmployeeID;
            mTransEmployeeDef = employee;

            PostTipTotals();
            PrintChitsAndJournal();
        }
        /// <summary>
        /// Tip-out loop: the signed-in employee is the sender, and each pass asks for an amount and
        /// a recipient, then confirms, posts and prints.
        /// </summary>
        private void ExecuteTipTrackTip(ref DbEmployee employee)
        {
            mXferFromEmployeeId = (long)employee.EmployeeID;
            mSendingEmployeeDef = employee;
            bool process = true;
            while (process)
            {
                // get the amount 
                do
                {
                    mTipTotal = GetTipAmount();
                    if (mTipTotal > MaxTipTotal)
                        OP.ShowMessage(EErrorIds.CannotExceed99999Pt99);
                } while (mTipTotal > MaxTipTotal);

                // Cleared at the start of each pass, so the loop only continues if the user agrees
                // to tip another employee.
                process = false; 
                employee = GetEmployee();
                mTransEmployeeDef = employee;
                mTransEmplDbId = (long)employee.EmployeeID;
                // Tip-track tip-outs are always posted as indirect, whatever type was given to the
                // constructor.
                mIsDirect = false;
            
                // A refusal here throws Cancelled out of the loop, but tip-outs posted in earlier
                // passes stay posted.
                VerifyTipOutAmount();
                PostTipTotals();
                PrintChitsAndJournal();

                if (TipAnotherEmployee())
                {
                    // Records each finished tip-out before the next pass overwrites mTipTotal and
                    // mTransEmployeeDef; Execute records only the last one.
                    SetLastAction();
                    process = true;
                }
            }
        }
        /// <summary>
        /// Loads tip records from posting, removes ones that do not apply, and opens the edit
        /// dialog on what is left; any posting happens later through the public methods below.
        /// </summary>
        private void ExecuteTipTrackTipEdit(ref DbEmployee employee)
        {
            mEditingEmployeeId = (long)employee.EmployeeID;
            mSendingEmployeeDef = employee;
            List<TipTrackData> records = ReadTipsInTotalsTable();
            if (!records.Any())
                throw new CommandResultException(new CommandResult(EErrorIds.NoTipsWithinTimePeriod));

            FinancialCalendarData fc = new FinancialCalendarData(OP.DataStore);
            DateTime currentDate = OP.GetCurrentBusinessDate(fc);
            // Keeps records from the current business date onward; for example, with a business
            // date of the 10th, a record from the 9th is dropped.
            var filteredRecords = records.Where(item => item.TransTime >= currentDate).ToList();
            // Negative edit records are reversal entries; they are removed from the list but kept
            // aside so they can cancel the positive records they match.
            var blackList = filteredRecords.Where(edit => edit.TipEditRecord && edit.TipTotal < decimal.Zero).ToList();
            filteredRecords.RemoveAll(item => blackList.Contains(item));

            // this is for removing edit record entries which have an edit amount corresponding to a negated edit record
            foreach (TipTrackData tip in filteredRecords)
            {
                // A record matches when its amount equals the reversal's absolute amount for the
                // same employee; for example, a 15.00 tip matches a -15.00 edit.
                TipTrackData blackListEdit = blackList.FirstOrDefault(blackListItem => tip.TipTotal == blackListItem.AbsTipTotal &&
                                                                      blackListItem.TransEmplDbId == tip.TransEmplDbId);
                if (blackListEdit != null)
                {
                    tip.TipTotal = 0.0m; // just zero these out for now
                    blackListEdit.TipTotal = 0.0m;
                }
            }
            // Removes the cancelled pairs together with any record whose amount was already zero.
            filteredRecords.RemoveAll(item => item.TipTotal == 0.0m);
            if (!filteredRecords.Any())
                throw new CommandResultException(new CommandResult(EErrorIds.NoTipsWithinTimePeriod));

            var request = new OpsEditTipTrackRequest(OP.Text, this);
            // EditMyTips limits the records to the signed-in employee and lists every operator as
            // a possible target; the full edit lists all operators as sources and only tip-track
            // participants as targets.
            if (mTipType == TipType.EditMyTips)
            {
                request.OperatorRecords = new List<EmployeeInfo> { new EmployeeInfo(employee, OP) };
                request.AllTipTrackOperators = TipTrackOperators(false);
            }
            else
            {
                request.OperatorRecords = TipTrackOperators(false);
                request.AllTipTrackOperators = TipTrackOperators(true);
            }
            request.TipData = filteredRecords;
            OP.RunRequest(request);
        }

        /// <summary>
        /// Builds the dialog line for one record: the employee's last name and the amount with the
        /// currency symbol on the configured side, for example 12.50 with a left symbol becoming
        /// symbol plus 12.50.
        /// </summary>
        public TranslatableFormatter FormatTipTrackData(TipTrackData tip)
        {
            string amount = OP.CurrencyToString(tip.TipTotal);
            if (OP.OpsContext.CurrencySymbolOnRight)
                amount = amount + OP.OpsContext.CheckCurrencySymbol;
            else
                amount = OP.OpsContext.CheckCurrencySymbol + amount;

            long employeeID = tip.TransEmplDbId;

            DbEmployee name = OP.DataStore.ReadEmployeeByID(new EmployeeID(employeeID));
            // An employee ID that cannot be read gives an empty last name instead of failing.
            string lastName = String.Empty; // just default string
            if (name != null)
                lastName = name.LastName;

            return new TranslatableFormatter(new TransTextString(ETipEditDialogIds.EmployeeAmountFormat, OP.Text), lastName, amount);
        }

        /// <summary>
        /// Starts with the signed-in employee as the target; any CommandResultException from the
        /// chosen flow becomes the returned result.
        /// </summary>
        public CommandResult Execute()
        {
            DbEmployee employee = OP.EmplSession.Employee;
            mTransEmplDbId = (long)employee.EmployeeID;

            try
            {
                // verify privilege
                CheckPrivilege();

                if (mTipTrackSupport)
                {
                    if (IsEditType)
                        ExecuteTipTrackTipEdit(ref employee);
                    else
                        ExecuteTipTrackTip(ref employee);
                }
                else
                {
                    ExecuteStandardTip(ref employee);
                }

            }
            catch (CommandResultException exc)
            {
                return exc.CmdResult;
            }

            // These closing steps run only when no CommandResultException escaped the flow.
            OP.OptionallyPopUpOperatorAfterTransaction(OpsSignOutPreviewEventArgs.SignOutEventRaisedFrom.TipAction);

            SetLastAction();
            // Turn off the void switch now, after everything is complete and we're returning to upper level handlers
            OP.CheckSession.LineFlags.TF_VOID = false;

            return CommandResult.Success;
        }

        /// <summary>
        /// Text for the last-action display: the direct or indirect amount prompt normally, and the
        /// tip-out prompt in tip-track mode.
        /// </summary>
        private EPromptsIds LastActionPrompt
        {
            get
            {
                EPromptsIds prompt = (mIsDirect) ? EPromptsIds.EnterDirectAmount : EPromptsIds.EnterIndirectAmount;
                if (mTipTrackSupport)
                {
                    prompt = EPromptsIds.VerfiyTipOut;
                    if (IsEditType)
                        prompt = EPromptsIds.LastTipAmountEditedTo;
                }
                return prompt;
            }
        }
        /// <summary>
        /// Asks for the amount with the keyboard data as the first source, and throws the failed
        /// result so the flow stops.
        /// </summary>
        private decimal GetTipAmount()
        {
            EPromptsIds prompt = (mIsDirect) ? EPromptsIds.EnterDirectAmount : EPromptsIds.EnterIndirectAmount;
            decimal amount = 0;
            CommandResult cmdResult = OP.GetAmountFromKeyboardAreaOrUser(mKeyboardData, ETitlesIds.DeclareTip, new TransTextString(prompt, OP.Text), ref amount);
            if (cmdResult.IsFailed)
            {
                throw new CommandResultException(cmdResult);
            }

            // when tender is void'ed tip becomes negative
            if (OP.CheckSession.LineFlags.TF_VOID)
                amount = -amount;
            // Clears the keyboard data so the digits are not read again as an employee number or a
            // second amount.
            mKeyboardData.Clear();

            return amount;
        }

        /// <summary>
        /// Tip-track uses a search dialog; otherwise the revenue center option decides whether the
        /// employee is entered by object number or by ID number.
        /// </summary>
        private DbEmployee GetEmployee()
        {
            mKeyboardData.Clear();

            if (mTipTrackSupport)
                return this.GetEmployeeWithSearch();

            DbEmployee employee = null;
            if (CS.RvcParm.General.TipsUseEmplNum)
            {
                CommandResult cmdResult = OP.GetEmployeeFromUserByObjNum(mKeyboardData, ETitlesIds.DeclareTip,
                                                                        EPromptsIds.EnterEmployeeObjNum, ref employee);
                if (cmdResult.IsSuccess)
                    return employee;

                throw new CommandResultException(cmdResult);
            }
            else
            {
                CommandResult cmdResult = OP.GetEmployeeFromUserByIdNumber(mKeyboardData, ETitlesIds.DeclareTip,
                                                                            EPromptsIds.EnterEmployeeIDNum, ref employee);
                if (cmdResult.IsSuccess)
                    return employee;

                throw new CommandResultException(cmdResult);
            }
        }
        /// <summary>
        /// Shows the tip-track participants in a pick list; an empty list, a cancelled dialog or a
        /// missing selection each end the command.
        /// </summary>
        private DbEmployee GetEmployeeWithSearch()
        {
            var log = new CLogger("Get Employee");

            OpsEmployeeOkCancelRequest employeeRequest = new OpsEmployeeOkCancelRequest(OP.Text);
            employeeRequest.EmployeeList.PopulateRevenueCenters(OP);

            var opers = this.TipTrackOperators(true);
            opers.ForEach(oper => employeeRequest.EmployeeList.Add(oper));
            if (employeeRequest.EmployeeList == null || !employeeRequest.EmployeeList.Any())
                throw new CommandResultException(new CommandResult(EErrorIds.NoOtherEmployee));

            OP.RunRequest(log, employeeRequest);

            if (!employeeRequest.Success || employeeRequest.SelectedEmployee == null)
                throw new CommandResultException(CommandResult.Cancelled);

            // Loads the selected entry's employee definition before m_emplDef is read.
            employeeRequest.SelectedEmployee.GetEmployeeInfo();
            DbEmployee employeeDef = employeeRequest.SelectedEmployee.m_emplDef;

            if (employeeDef == null)
                throw new CommandResultException(CommandResult.Cancelled);

            return employeeDef;
        }

        /// <summary>
        /// Collects employees who are operators in the workstation's current revenue center and
        /// have a role privilege set, each with the revenue centers from the operator map.
        /// </summary>
        private List<EmployeeInfo> TipTrackOperators(bool verifyParticipation)
        {
            List<EmployeeInfo> empList = new List<EmployeeInfo>();
            var allEmployees = OP.DataStore.ReadAllEmployees();
            var empOperatorList = OP.DataStore.ReadAllOperators((int)OP.CurrentWsRvcId);
            var operatorMap = OP.DataStore.GetOperatorList(); // this is done to get the revenue centers the employees related to

            allEmployees.Where(e => empOperatorList.Any(eo => eo.EmployeeID == e.EmployeeID))
                    .ToList()
                    .ForEach(e =>
                    {
                        DbRolePrivilegeSet privs = OP.DataStore.ReadRolePrivilegesByEmployee(e.EmployeeID);
                        if (privs != null)
                        {
                            bool shouldAdd = true;
                            // When true, only employees whose role allows claiming tip-track tips
                            // are kept.
                            if (verifyParticipation)
                                shouldAdd = privs.TipTrackClaimTip;

                            if (shouldAdd)
                            {
                                EmployeeInfo ei = new EmployeeInfo(e, OP);
                                ei.RevenueCenters = operatorMap[e.EmployeeID.Value];
                                empList.Add(ei);
                            }
                        }
                    });
            return empList;
        }

        /// <summary>
        /// Picks the one transaction privilege that matches the mode and type; a failed
        /// authorization is returned as Cancelled.
        /// </summary>
        private void CheckPrivilege()
        {
            if (mTipTrackSupport)
            {
                if (IsEditType)
                    CheckForTipTrackEdit();
                else
                    CheckForTipTrackPrivilege();
            }
            else
            {
                if (mPromptForEmployee)
                    CheckForOtherEmployeesPrivilege();
                else
                    CheckSignedInUserPrivilege();
            }
        }
        private void CheckSignedInUserPrivilege()
        {
            if (OP.CheckEmployeeTransAuth(TransactionPrivileges.DeclareTips, EAuthorizationIds.TipDeclareAuthCaption) == false)
                throw new CommandResultException(CommandResult.Cancelled);
        }
        private void CheckForOtherEmployeesPrivilege()
        {
            if (OP.CheckEmployeeTransAuth(TransactionPrivileges.TransferTips, EAuthorizationIds.TipDeclareForOtherEmployee) == false)
                throw new CommandResultException(CommandResult.Cancelled);
        }

        private void CheckForTipTrackPrivilege()
        {
            if (OP.CheckEmployeeTransAuth(TransactionPrivileges.TipTrackClaimTip, EAuthorizationIds.TipTracDeclare) == false)
                throw new CommandResultException(CommandResult.Cancelled);
        }
        private void CheckForTipTrackEdit()
        {
            if (mTipType == TipType.EditMyTips)
                this.CheckForTipTrackEditMyTips();
            else
            {
                if (OP.CheckEmployeeTransAuth(TransactionPrivileges.TipTrackEditAllTips, EAuthorizationIds.TipTracEditTip) == false)
                    throw new CommandResultException(CommandResult.Cancelled);
            }
        }
        private void CheckForTipTrackEditMyTips()
        {
            if (OP.CheckEmployeeTransAuth(TransactionPrivileges.TipTrackEditMyTips, EAuthorizationIds.TipTracEditTip) == false)
                throw new CommandResultException(CommandResult.Cancelled);
        }

        /// <summary>
        /// Prints the chit and journal for a stored record, with the signed-in employee as sender;
        /// a transfer target switches the journal text from a posting to a transfer.
        /// </summary>
        public void PrintChitsAndJournal(TipTrackData ttd, DbEmployee xferToEmployee)
        {
            this.mTipTotal = ttd.TipTotal;
            this.mTransEmployeeDef = OP.DataStore.ReadEmployeeByID(new EmployeeID(ttd.TransEmplDbId));
            this.mSendingEmployeeDef = OP.EmplSession.Employee;
            this.PrintChitsAndJournal((xferToEmployee == null) ? PosCoreText.EJournalIds.DeclaredTipsPosting : PosCoreText.EJournalIds.TipTransfer, xferToEmployee);
        }

        public void PrintChitsAndJournal()
        {
            this.PrintChitsAndJournal(this.JournalText, null);
        }

        /// <summary>
        /// Does nothing for a zero amount, so a zero result after a void produces neither a chit
        /// nor a journal line.
        /// </summary>
        private void PrintChitsAndJournal(PosCoreText.EJournalIds jrnlId, DbEmployee xferToEmployee)
        {
            // record is stillbornsince no anount - typically void case
            if (mTipTotal == 0.0m)
                return;

            DbEmployee employeeToPrintChitsTo = mTransEmployeeDef; // (bug 6291) the chits need to print to the employee whose tip is being declared
            DbEmployee tipDeclaredByEmpl = mSendingEmployeeDef;
            // In tip-track the chit goes to the sending employee and the recipient appears as the
            // declaring employee, the reverse of the standard flow.
            if (mTipTrackSupport)
            {
                employeeToPrintChitsTo = mSendingEmployeeDef; // when using tiptrack the "from" employee needs to be honored
                tipDeclaredByEmpl = mTransEmployeeDef;
            }

            // Only TipType.Edit is flagged as an edit here; EditMyTips prints as a normal
            // declaration.
            TipPrinting.Print(OP.CheckSession, employeeToPrintChitsTo, mIsDirect, mTipTotal, tipDeclaredByEmpl, mTipType == TipType.Edit, xferToEmployee, mAdjustedTipTotal);
            var offlineInfo = new Communications.AppOfflineInfo(OP);
            OP.Journal.LogDeclareTipJournal(employeeToPrintChitsTo, mTipTotal, jrnlId, xferToEmployee, tipDeclaredByEmpl, mAdjustedTipTotal);
        }
        /// <summary>
        /// Journal text for the current flow: direct or indirect declared tips, replaced by the
        /// posting text for Edit.
        /// </summary>
        private PosCoreText.EJournalIds JournalText
        {
            get
            {
                PosCoreText.EJournalIds jrnlId = (mIsDirect) ? PosCoreText.EJournalIds.DeclaredDirectTips : PosCoreText.EJournalIds.DeclaredIndirectTips;
                if (mTipType == TipType.Edit)
                    jrnlId = PosCoreText.EJournalIds.DeclaredTipsPosting;

                return jrnlId;
            }
        }

        /// <summary>
        /// Sends the inherited fields of this object to posting; a zero amount is skipped, and a
        /// failed post is thrown as a command result.
        /// </summary>
        public void PostTipTotals()
        {
            // record is stillborn, since no amount - typically void case
            if (this.mTipTotal == 0.0m)
                return;

            var offlineInfo = new Communications.AppOfflineInfo(OP);
            offlineInfo.AppCanCancel = true;

            // Clear Guid
            mRequestGuid = Guid.Empty;

            // Display prompt of Posting Totals
            OP.SetPromptArea(EPromptsIds.PostingTotals);

            PosCoreResult pc = PostTotals.PosTipDeclared(offlineInfo, this, OP.TransactionState.PostingInterface, IsEditType);

            // Set prompt back to Ready
            OP.SetReadyPrompt();

            if (pc.IsFailed)
                throw new CommandResultException(new CommandResult(pc));
        }

        /// <summary>
        /// Asks the user to confirm the amount and the recipient's full name; a No answer ends the
        /// flow as Cancelled.
        /// </summary>
        private void VerifyTipOutAmount()
        {
            if (!OP.AskQuestion(new TranslatableFormatter(EPromptsIds.VerfiyTipOut, OP.Text,
                                                    OP.CurrencyToString(mTipTotal),
                                                    mTransEmployeeDef.FullName)))
                throw new CommandResultException(CommandResult.Cancelled);
        }
        private bool TipAnotherEmployee()
        {
            return OP.AskQuestion(EPromptsIds.TipAnotherEmployee);
        }
        /// <summary>
        /// Sets nothing for tip-track edits; tip-track tip-outs also show the recipient's name.
        /// </summary>
        private void SetLastAction()
        {
            if (mTipTrackSupport)
            {
                if (IsEditType)
                    return;

                OP.LastAction = new State.Action(OP.Text, LastActionPrompt, OP.CurrencyToString(mTipTotal),
                                        mTransEmployeeDef.FullName);
            }
            else
                OP.LastAction = new State.Action(OP.Text, LastActionPrompt, OP.CurrencyToString(mTipTotal));
        }

        /// <summary>
        /// Reads the tip edit records from posting with an empty request envelope, and uses the
        /// same envelope for the XML reply; being offline or a failed exchange both give
        /// FailedDataExchangeWithPosting.
        /// </summary>
        private List<TipTrackData> ReadTipsInTotalsTable()
        {
            List<TipTrackData> records = null;
            if (OP.CommState.IsConnected())
            {
                CGwObjEnvelope objIn = new CGwObjEnvelope();
                objIn.serializedObject = "";
                if (OP.TransactionState.PostingInterface.SendToCheckAndPosting(Elmetor.LES.EGateway.EMsgTypes.EGWT_TIPTRACK_READ_TIP_EDITS, objIn, objIn, new Communications.AppOfflineInfo(OP)).IsSuccess &&
                    objIn != null)
                {
                    records = Serializer.XmlToObject(objIn.serializedObject, typeof(List<TipTrackData>)) as List<TipTrackData>;
                }
                else
                    throw new CommandResultException(new CommandResult(EErrorIds.FailedDataExchangeWithPosting));
            }
            else
            {
                throw new CommandResultException(EErrorIds.FailedDataExchangeWithPosting);
            }
            return records;
        }

        /// <summary>
        /// Static path for printing a declaration outside this class's state, with no transfer
        /// target and direct or indirect journal text.
        /// </summary>
        public static void PrintTipChitAndJournal(OpsProcessor OP, DbEmployee employee, bool directTips, decimal amount)
        {
            PrintTipChitAndJournal(OP, employee, directTips, amount, null);
        }
        public static void PrintTipChitAndJournal(OpsProcessor OP, DbEmployee employee, bool directTips, decimal amount, DbEmployee tipDeclaredByEmpl)
        {
            // record is stillborn, since no amount - typically void case
            if (amount == 0.0m)
                return;

            // print tip chits
            TipPrinting.Print(OP.CheckSession, employee, directTips, amount, tipDeclaredByEmpl);
            OP.Journal.LogDeclareTipJournal(employee, amount, (directTips) ? PosCoreText.EJournalIds.DeclaredDirectTips : 
                                                                           PosCoreText.EJournalIds.DeclaredIndirectTips, 
                                                          null, tipDeclaredByEmpl);
        }

        /// <summary>
        /// 08/2015 - Generally users want the most recent digit's tip to reflect into the employee's account. However if the chits
        ///           have been printed later down the day, the user will be in trouble if the amounts do not match. This method
        ///           gets around all of this by allowing us to process chits on the original amount, and on a separate getting the
        ///           the amount.
        /// NOTE: This method needs to be called only after the amounts are confirmed for edit.
        /// </summary>
        public void ReversePosting(TipTrackData tipTotalSelected, decimal newTotal, bool printChits, long xferToEmployeeID = 0)
        {
            // Posts the negated amount to cancel the original, then puts the record's amount back,
            // so the caller's object ends up unchanged; for example, 40.00 posts -40.00 and the
            // record reads 40.00 again.
            decimal originalTip = tipTotalSelected.TipTotal;
            tipTotalSelected.TipTotal *= -1;
            this.PostTipTotals(tipTotalSelected);
            if (printChits)
            {
                // old is new here, since we are printing old, temporarily set this, but reset immediately
                decimal? stash = mAdjustedTipTotal;
                // PostTipTotals has just set the adjusted amount to the negated total, so this
                // lets the chit show the new figure (for example 30.00) next to the -40.00
                // reversal, and the next line restores that negated value.
                mAdjustedTipTotal = newTotal;
                DbEmployee xferToEmployee = xferToEmployeeID == 0 ? null : OP.DataStore.ReadEmployeeByID(new EmployeeID(xferToEmployeeID));
                this.PrintChitsAndJournal(tipTotalSelected, xferToEmployee);  // print the old amount
                mAdjustedTipTotal = stash; // it is expected after this method to print old chits then new, so stash it
            }
            tipTotalSelected.TipTotal = originalTip;
        }
        /// <summary>
        /// Fills the inherited fields from a stored record (indirect, not received, adjusted amount
        /// equal to the amount) and posts it.
        /// </summary>
        public void PostTipTotals(TipTrackData tipTotalSelected)
        {
            mIsDirect = false;
            mIsTipReceived = false;
            mTipTotal = tipTotalSelected.TipTotal;
            mAdjustedTipTotal = mTipTotal;
            mTransEmplDbId = tipTotalSelected.TransEmplDbId;
            mXferFromEmployeeId = tipTotalSelected.XferFromEmployeeId;
            PostTipTotals();
        }
        /// <summary>
        /// Moves a record to another employee: the original employee gets the reversal and a
        /// transfer chit, the record is reassigned, and the same amount is posted to the new
        /// employee with no adjusted figure; for example, 40.00 from A to B posts -40.00 for A and
        /// +40.00 for B.
        /// </summary>
        public void PostTransfer(TipTrackData tipTotalSelected, long xferToEmployeeID)
        {
            this.ReversePosting(tipTotalSelected, tipTotalSelected.TipTotal, true, xferToEmployeeID);
            tipTotalSelected.TransEmplDbId = xferToEmployeeID;
            mTipTotal = tipTotalSelected.TipTotal;
            mAdjustedTipTotal = null;
            mTransEmplDbId = tipTotalSelected.TransEmplDbId;
            mXferFromEmployeeId = tipTotalSelected.XferFromEmployeeId;
            PostTipTotals();
        }
    }
}
