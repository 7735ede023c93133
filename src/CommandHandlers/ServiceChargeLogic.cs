/*
 * Runs a service charge command against the shared state exposed by IGlobals. It checks the
 * employee privilege, then takes either the credit card posting (non-revenue) path or the normal
 * path, which may hand off to the automatic service charge. Unless the price is overridden, it
 * gets the price from a fixed amount, keyboard entry or a percentage of the itemizer total, and
 * signs it for voids. It then starts a fast transaction and assigns the detail. Failures are
 * thrown as CommandResultException and returned as the command result.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops;
using Elmetor.Ops.OpsText;

namespace Elmetor.Ops.CommandHandlers
{
    class ServiceChargeLogic
    {
        private IDbServiceCharge IServiceCharge;
        private IServiceChargeGlobals IGlobals;

        public ServiceChargeLogic(IServiceChargeGlobals cmdHandler, IDbServiceCharge ISvcCharge)
        {
            IGlobals = cmdHandler;
            IServiceCharge = ISvcCharge;
        }


        public CommandResult RunServiceCharge()
        {
            CommandResult oResult = CommandResult.Success;

            try
            {
                StopAllDirectTips();

                ValidateEmployeePrivledge();

                // Credit card posting charges are set up as non-revenue. Other charges may be
                // processed entirely by the automatic service charge logic.
                if (IServiceCharge.CrdtCardPosting)
                {
                    SetUpNonRevenueGeneratingCharge();
                }
                else
                {
                    //POS-41292 When we pick up quick food check and using the payment flow it doesnt calculate service charge amount.
                    IGlobals.TestForCheckPickedUpAndNormalPosting();
                    
                    // When this charge is the automatic service charge, that processing produces
                    // the result. The price, reference and detail steps below are then skipped.
                    if (IGlobals.AutoSvcObjNum == IServiceCharge.ObjectNum)
                    {
                        //EXM-39337  Service charge module error breaks service charge processing
                        return IGlobals.ProcessAutoSvcChg();
                    }
                }

                IGlobals.TestCoverEntry();

                // A transaction void also marks this entry as a void, so the price computed below
                // is negated.
                if (IGlobals.TF_TRANS_VOID)
                {
                    IGlobals.TF_VOID = true;
                }

                // With an overridden price, the Total already in IGlobals is used unchanged.
                if (!IGlobals.OverridePrice)
                {
                    decimal Price = GetPrice();

                    if (IServiceCharge.CrdtCardPosting)
                    {
                        IGlobals.TF_NON_REVENUE_SVC_POSTING = true;
                    }

                    Price = IGlobals.RoundCurrency(Price);
                    if (IServiceCharge.ChgTip)
                    {
                        ((ServiceChargeBase)IGlobals).OP.SetPromptArea(EPromptsIds.TIP_AMT_OWE_PROMPT);
                    }

                    TestHalo(Price);
                    //POS-14098 Use TF_VOID flag instead of Count field to check if service charge is void
                    IGlobals.Total = IGlobals.TF_VOID ? -Price : Price;
                    //POS-14830 Multiply Total by count to void the transaction properly
                    IGlobals.Total *= System.Math.Abs(IGlobals.Count);
                }


                if (IServiceCharge.RefReqd)
                {
                    IGlobals.GetReferenceEntry();
                }

                // Count and Total are saved around StartFastTransaction and written back, so the
                // values computed above reach AssignDetailCalculateTotals even if starting the
                // transaction changes them.
                int iCount = IGlobals.Count;
                decimal dTotal = IGlobals.Total;

                IGlobals.StartFastTransaction();

                IGlobals.Count = iCount;
                IGlobals.Total = dTotal;

                ////EXM-39337  Service charge module error breaks service charge processing
                return IGlobals.AssignDetailCalculateTotals();
            }
            catch (CommandResultException ex)
            {
                // Only CommandResultException is turned into a result; other exceptions propagate
                // to the caller.
                oResult = ex.CmdResult;
            }
            return oResult;
        }


        internal void SetUpNonRevenueGeneratingCharge()
        {
            IGlobals.CashierActive();
            IGlobals.TenderMediaRequired();

            // Rejects the charge unless it is open or a rental deposit, is a fixed-amount charge,
            // does not charge a tip and does not post to covers.
            if (( !(IServiceCharge.Open || IServiceCharge.RentalDeposit) ) || ( !IServiceCharge.Amt || IServiceCharge.ChgTip || IServiceCharge.PostToCovers ))
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SVC_CHG_COULD_NOT_UPDATE_CHK_ACT));
            }

            SetCheckSessionState();
        }


        public void ValidateEmployeePrivledge()
        {
            if (IServiceCharge.PrivGrp > 0)
            {
                // Privilege groups map onto consecutive enum values: PrivGrp 1 gives
                // SVC_CHG_PRIVGRP and 2 gives the next value. A PrivGrp of zero or less skips the
                // check.
                Elmetor.PosCore.DataStore.TransactionPrivileges priv =
                    (Elmetor.PosCore.DataStore.TransactionPrivileges)((int)Elmetor.PosCore.DataStore.TransactionPrivileges.SVC_CHG_PRIVGRP +
                    IServiceCharge.PrivGrp - 1);
                if (!IGlobals.CheckEmployeeTransAuth(priv, EAuthorizationIds.SVC_CHG_FAILED_PRIVILEGE_CHECK))
                {
                    throw new CommandResultException(CommandResult.Cancelled);
                }
            }
        }

        public void StopAllDirectTips()
        {
        }

        public void TestHalo(decimal Price)
        {
            // The absolute price is compared, so a voided -60 against a lockout of 50 still needs
            // authorization. A lockout of zero disables the check.
            if (IServiceCharge.HighAmtLockout > 0 && System.Math.Abs(Price) > IServiceCharge.HighAmtLockout)
            {
                if (!IGlobals.CheckEmployeeTransAuth(Elmetor.PosCore.DataStore.TransactionPrivileges.SVC_CHG_OVER_HIGH_AMT, EAuthorizationIds.SVC_CHG_OVER_HIGH_AMT))
                {
                    throw new CommandResultException(CommandResult.Cancelled);
                }
            }
        }

        internal void SetCheckSessionState()
        {
            // Stored value takes precedence over gift certificate. Any other non-revenue charge is
            // refused when a regular, non-fast transaction already has detail entries.
            if (IServiceCharge.StoredValue)
            {
                IGlobals.TF_GIFT_CARD_TRANSACTION = true;
            }
            else if (IServiceCharge.GiftCert)
            {
                IGlobals.TF_GIFT_CERT_TRANSACTION = true;
            }
            else if (IGlobals.TransactionActive && !IGlobals.FastTransactionActive &&
                IGlobals.DetailCount > 0)
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SVC_CHG_NONREVENUE_SVC_CHG_ONLY));
            }
        }

        private decimal GetPrice()
        {
            if (IServiceCharge.Amt)
            {
                return GetAmount();
            }
            else
            {
                return GetPriceFromPercentage();
            }
        }

        internal decimal GetAmount()
        {
            decimal Amount;
            // Open charges ask the operator for the amount; fixed charges use the configured
            // amount.
            if (IServiceCharge.Open)
            {
                Amount = IGlobals.GetPriceFromKeyboard(ETitlesIds.SERVICE_CHARGE,
                    IServiceCharge.SvcChgName);
            }
            else
            {
                Amount = IServiceCharge.SvcChgAmount;
            }
            return Amount;
        }

        internal decimal GetPriceFromPercentage()
        {

            decimal SubTotal = IGlobals.ItemizerTotal;

            /*Nothing to be percentaged*/
            if (SubTotal == 0)
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SVC_CHG_ONLY_VALID_IN_CHK_CONTEXT));
            }

            // Percentage charges cannot be used in a transaction void or with a quantity entry.
            if (IGlobals.TF_TRANS_VOID) //TR - transaction void
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SVC_CHG_CHK_PERCENT_CANT_VOID));
            }
            if (IGlobals.AT_QTY)
            {
                throw new CommandResultException(new CommandResult(EErrorIds.SVC_CHG_MENUITM_QTY));
            }

            decimal Percent;
            if (IServiceCharge.Open)
            {
                Percent = IGlobals.GetPercentageFromKeyboard(
                    ETitlesIds.SERVICE_CHARGE, IServiceCharge.SvcChgName);
            }
            else
            {
                Percent = IServiceCharge.Percent;
            }

            // With an itemizer total of 33.37 and a Percent of 0.1, the raw 3.337 becomes 3.34
            // when rounded or 3.33 when truncated to two decimal places.
            decimal Amount = (SubTotal * Percent);
            if (IGlobals.JapaneseTruncation)
            {
                //WPM - Japanese
                Amount = Elmetor.PosCore.Common.CurrencyUtil.TruncateCurrency(Amount, IGlobals.DecimalPlaces);
            }
            else
            {
                Amount = Elmetor.PosCore.Common.CurrencyUtil.RoundCurrency(Amount, IGlobals.DecimalPlaces);
            }

            return Amount;
        }
    }
}
