/*
 * Handles the guest (cover) count command. It checks whether a count may be entered, delegates the
 * prompt and validation to GuestCountLogic, then recalculates totals, applies cover-based service
 * charges and journals the change. The class also implements IGuestCountGlobal, which gives
 * GuestCountLogic access to prompts, authorization and check fields, so the logic reads and writes
 * the guest check only through these members. Subclasses can allow use outside a transaction
 * through OutsideTransactionOk and can replace the journal step by overriding AddChangeToJournal.
 */
using System;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    class GuestCount : CommandHandlerBase, IGuestCountGlobal
    {
        /// <summary>
        /// Set this to true from subclasses that need to run without a transaction.
        /// </summary>
        public bool OutsideTransactionOk = false;

        /// <summary>
        /// condition under which command does not require a transaction
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return OutsideTransactionOk;
        }

        /// <summary>
        /// Determines if the command can be executed
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            // Waste mode is refused before any state test, so it reports its own error rather than
            // a generic state failure.
            if (CS.GuestCheck.IsWasteActive)
                return new CommandResult(EErrorIds.NoSeatWithinCheckDuringWaste);

            ulong flags = TestCoversOrTableNumber;

            // The transaction-begun test is added only when the command must run inside a
            // transaction, which matches AllowedWithNoTransaction.
            if (!OutsideTransactionOk)
                flags |= CommandHandlerBase.TestTransBegun;

            CommandResult cr = TestState(flags);
            if (cr.IsFailed)
                return cr;

            if (CS.GuestCheck.FilteringActive)
                return new CommandResult(EErrorIds.CommandNotAllowedTransSplit);

            // When covers come from seats the manual count is not used, so the command is refused.
            if (CS.RvcParm.General.UseSeatsForCov)
                return new CommandResult(EErrorIds.CommandNotAllowedCovSeats);

            return CommandResult.Success;
        }

        /// <summary>
        /// Runs the command
        /// </summary>
        protected override CommandResult RunCommand()
        {
            GuestCountLogic logic = new GuestCountLogic(this);

            CommandResult cmdResult = logic.RunGuestCount();

            // A failed or cancelled entry returns before totals or the journal are touched,
            // leaving the check unchanged.
            if (cmdResult.IsFailed)
                return cmdResult;

            OP.CheckSession.DoCalculateTotals = true;

            // Runs after the covers are stored, so a cover-count service charge sees the new
            // value.
            CS.ApplyAutoServiceChargeByCoverCount();

            AddChangeToJournal();

            return cmdResult;

        }

        /// <summary>
        /// Writes the guest count change to the journal.  Seated Cover Count changes can throw off the SSCO AA journal sequence, so we need to be able to override to alter it.
        /// </summary>
        protected virtual void AddChangeToJournal()
        {
            OP.Journal.LogGuestCountChangedJournal(CS.GuestCheck);
        }

        public void EnsureSeatCountLessThanOrEqualToGuestCount(int guestCount)
        {
            // For example, three open seats and a count of 2 fail with a seat/cover mismatch,
            // while a count of 3 passes.
            int nSeatsUsed = CS.GuestCheck.GetOpenSeats().Count;
            if (nSeatsUsed > guestCount)
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SeatCoversMismatch));
            }
        }

        public int GetGuestCount()
        {
            //Ask for Number
            int guestCount = 0;
            // Accepts 0 to 9999 from the keyboard area or a prompt; a cancelled prompt becomes a
            // Cancelled result thrown to the caller.
            if (!OP.GetNumberFromKeyboardAreaOrUser(ETitlesIds.CovCount, EPromptsIds.CovEnterCount, KeyboardData, 0, 9999, out guestCount))
            {
                throw new CommandResultException(CommandResult.Cancelled);
            }
            return guestCount;
        }

        public bool AskQuestion(Enum e, Int32 i)
        {
            return OP.AskQuestion(e, i);
        }

        public bool CheckEmployeeTransAuth(TransactionPrivileges privilege, EAuthorizationIds authId)
        {
            return OP.CheckEmployeeTransAuth(privilege, authId);
        }

        public void SetLastAction(int guestCount)
        {
            OP.LastAction = new ActionGuestCount(OP.Text, guestCount);
        }
        
        #region IGuestCountGlobal implementations
        public int MaxGuest
        {
            get { return CS.RvcParm.Confirm.MaxGuest; }
        }

        public bool ChkSeatWCovCnt
        {
            get { return CS.RvcParm.General.ChkSeatWCovCnt; }
        }

        public bool TF_COVERS_ENTERED
        {
            get { return CS.GuestCheck.TF_COVERS_ENTERED; }
        }

        public bool TF_NEW_CHK
        {
            get { return CS.GuestCheck.TF_NEW_CHK; }
        }

        public int Covers
        {
            get { return CS.GuestCheck.ManualCovers; }
            set
            {
                // Both the manual covers and the primary check's manual covers are set, so they
                // stay equal after every assignment through this property.
                CS.GuestCheck.ManualCovers = value;
                CS.GuestCheck.PrimaryCheckManualCovers = value;
            }
        }

        public bool TF_COVER_KEY_USED
        {
            get { return CS.GuestCheck.TF_COVER_KEY_USED; }
            set { CS.GuestCheck.TF_COVER_KEY_USED = value; }
        }
        #endregion
    }
}
