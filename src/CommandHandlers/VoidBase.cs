/*
 * Runs the shared after-command step for void handlers: totals work happens only while a check
 * transaction is active, and then the voider's guest check flags are reset. Within that step,
 * pending automatic discounts are reapplied, or else totals are recalculated and detail sorted if
 * a subclass flagged it.
 */
using System;
using System.Windows.Forms;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.CommandHandlers
{
    internal class VoidBase : CommandHandlerBase
    {
        /// <summary>
        /// One-shot request; cleared when honoured, and ignored while automatic discounts are
        /// pending.
        /// </summary>
        protected bool mCalculateTotalsAndSort;

        protected Elmetor.Ops.Void.Voider mVoider;

        protected bool IsInTestMode;

        protected bool _postCommandShouldRun = true;

        protected override void PostCommand()
        {
            if (_postCommandShouldRun)
            {
                ReapplyDiscountsAndOrCalculateTotals();
            }

            if (mVoider != null)
            {
                mVoider.ResetGuestCheckFlags();
            }
        }

        protected void ReapplyDiscountsAndOrCalculateTotals()
        {
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                if (CS.AddAutomaticDiscounts)
                {
                    if (!CS.GuestCheck.FilteringActive)
                    {
                        // Left set while filtering is active, so discounts are reapplied again on
                        // later passes.
                        CS.AddAutomaticDiscounts = false;
                    }

                    OpsLogger.LogDetailFlow(() => "Void: reapplying automatic discounts");
                    ApplyAutomaticUpdates();
                }
                else
                {
                    if (this.mCalculateTotalsAndSort)
                    {
                        this.mCalculateTotalsAndSort = false;
                        CS.DoCalculateTotals = true;
                        CS.SortCheckDetail();
                    }
                }
            }
        }

        protected void RunPostCommandNow()
        {
            PostCommand();
            // Cleared after the call so this call still runs; a later PostCommand then only resets
            // voider flags.
            _postCommandShouldRun = false;
        }
    }
}
