/*
 * Adds a deposit to the open guest check to cover its rental items. AllowCommand checks the
 * transaction state, the deposit setup and that the check has no active deposit, then totals the
 * rental items and builds a description from their names. RunCommand shows a dialog prefilled with
 * that total and description. If the dialog is accepted, it builds a deposit detail, copies the
 * customer fields into it, and adds it to the check and its sorted detail. The amount and
 * description are instance state that AllowCommand fills, so it has to run before RunCommand.
 */
using System;
using System.Text;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Creates a deposit on a guest check.
    /// </summary>
    internal class ApplyDeposit: CommandHandlerBase
    {
        /// <summary>
        /// Names of the flagged rental items joined by " + ", built up by
        /// AddNameToDepositDescription.
        /// </summary>
        StringBuilder m_Description = new StringBuilder();
        decimal m_DepositAmount;
        /// <summary>
        /// The deposit id keeps the check number below 10^6, the day at 10^6, the month at 10^8 and
        /// the iteration at 10^10.
        /// </summary>
        const long DAY_MULTIPLIER = 1000000;
        const long MONTH_MULTIPLE = 100000000;
        const long ITERATION_MULTIPLIER = 10000000000;

        protected override bool AllowedWithNoTransaction()  { return false; }

        protected override CommandResult AllowCommand()
        {
            CommandResult res = TestState(TestTransFullyStartedAndIdle);
            if (res.IsFailed)
                return res;

            // An object number of zero means no deposit menu item is configured for this revenue
            // center.
            if (CS.RvcParm.General.DepositMenuItemObjNum == 0)
            {
                return new CommandResult(EErrorIds.DepositsNotSetUp);
            }

            if (CS.GuestCheck.HasActiveDeposit)
            {
                return new CommandResult(EErrorIds.DepositAlreadyOnCheck);
            }

            m_DepositAmount = CS.GuestCheck.GetRentalItemTotal();
            // A zero rental total means there is nothing to take a deposit for.
            if (m_DepositAmount != decimal.Zero)
            {
                foreach (DbMenuItemDetail item in CS.GuestCheck.Detail.GetActiveMenuItemList())
                {
                    // Only items flagged as rental deposits add their names, so the description
                    // matches what was totalled.
                    if (item.RentalDeposit)
                    {
                        AddNameToDepositDescription(item, item.ExpandedName);
                    }
                }
                foreach (DbServiceChargeDetail item in CS.GuestCheck.Detail.GetServiceChargeList())
                {
                    if (item.RentalDeposit)
                    {
                        AddNameToDepositDescription(item, item.Name.GetText(OP.CurrentLangId));
                    }
                }
            }
            else
            {
                return new CommandResult(EErrorIds.NoRentalItemsOnCheck);
            }
            // Here res still holds the successful state test.
            return res;
        }

        /// <summary>
        /// Overridable Do Command for derived classes
        /// </summary>
        protected override CommandResult RunCommand()
        {
            CommandResult res = CommandResult.Success;
            try
            {
                // Show the Apply Deposit dialog box
                OpsApplyDepositRequest request = new OpsApplyDepositRequest(OP.Text);
                GuestCheck check = CS.GuestCheck;
                request.Description = m_Description.ToString();
                request.DepositAmount = new Amount(m_DepositAmount, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
                // A false result means the dialog was dismissed, which gives Cancelled.
                if (OP.RunRequest(request))
                {
                    DbDepositDetail deposit = new DbDepositDetail();
                    deposit.Data.mCheckNumber = check.CheckNumber;
                    deposit.Data.mCheckGuid = check.Guid;
                    // The deposit's time is the check's open time, which also supplies the month
                    // and day in its id.
                    deposit.Data.mDateTimeUtc = check.CheckOpenTime;
                    deposit.Data.mStatus = CGwDepositStatus.Applied;
                    deposit.Data.mDepositId = GetUniqueDepositId(); ;
                    deposit.SalesCount = 1;
                    deposit.Numerator = 1;
                    deposit.Denominator = 1;

                    SaveCustomerInformation(request, deposit);
                    check.HasActiveDeposit = true;
                    check.OutstandingDeposit = true;
                    check.AddNewParentItem(deposit);

                    // add to the sorted list
                    CS.SortedDetail.AddDeposit(deposit, CS.BaseCurrencyDp, CS.CurrentLangId);
                    // Setting this flag makes the check detail get re-sorted with the new deposit.
                    CS.DoSortCheckDetail = true;
                }
                else
                {
                    res = CommandResult.Cancelled;
                }
            }
            catch (CommandResultException cre)
            {
                res = cre.CmdResult;
            }
            return res;
        }

        /// <summary>
        /// determine a unique Id for the deposit, using DepositID.
        /// DepositID.Data.mDepositId = {Iteration, Month, Day, CheckNumber}
        /// </summary>
        private long GetUniqueDepositId()
        {
            int iteration = 0;
            foreach (CheckDetailItem item in CS.GuestCheck.Detail.GetDepositList())
            {
                // Integer division leaves only the iteration part of each existing id, and the
                // loop keeps the largest.
                int thisIteration = (int)(((DbDepositDetail)item).Data.mDepositId / ITERATION_MULTIPLIER);
                if (thisIteration > iteration)
                {
                    iteration = thisIteration;
                }
            }
            // Worked example: with one earlier deposit of iteration 1 on check 1234 opened 14
            // March, this gives 2*10^10 + 3*10^8 + 14*10^6 + 1234 = 20314001234. With no deposits
            // on the check, the iteration is 1.
            iteration++;
            long iterationPart = iteration * ITERATION_MULTIPLIER;
            long monthPart = iterationPart + (CS.GuestCheck.CheckOpenTime.Date.Month * MONTH_MULTIPLE);
            long dayPart = monthPart + (CS.GuestCheck.CheckOpenTime.Date.Day * DAY_MULTIPLIER);
            long uniqueDepositId = dayPart + CS.GuestCheck.CheckNumber;
            return uniqueDepositId;
        }

        private void AddNameToDepositDescription(CheckDetailItem item, string name)
        {
            // Blank names are skipped, so they add no stray separator.
            if (StringUtils.IsBlank(name))
            {
                return;
            }

            if (m_Description.Length > 0)
            {
                m_Description.Append(" + ");
            }
            // A count is shown only when there is more than one unit, either sold or returned, for
            // example "2 Skates + Helmet".
            if (Math.Abs(item.SalesCount) > 1)
            {
                m_Description.Append(item.SalesCount);
                m_Description.Append(" ");
            }
            m_Description.Append(name);
        }
        
        private static void SaveCustomerInformation(OpsApplyDepositRequest req, DbDepositDetail depositDetail)
        {
            // The amount is rounded to the base currency's decimal places; Math.Round defaults to
            // banker's rounding, so 12.345 at two places gives 12.34.
            depositDetail.Data.mDepositAmount = Math.Round(req.DepositAmount.Value, req.OpsContext.OpsProcessor.CheckSession.BaseCurrencyDp);
            depositDetail.Data.mFirstname = req.CustomerFirstName;
            depositDetail.Data.mLastname = req.CustomerLastName;
            depositDetail.Data.mAddress = req.CustomerAddress1;
            depositDetail.Data.mPhoneNumber1 = req.CustomerPhone;
            depositDetail.Data.mPhoneNumber2 = req.CustomerAltPhone;
            depositDetail.Data.mDescription = req.Description;
            depositDetail.Data.mDepositNotes = req.Notes;
        }
    }
};
