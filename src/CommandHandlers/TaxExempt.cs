/*
 * Toggles the exemption of one add-on tax rate, chosen by the command number, either on the whole
 * check or on one menu item line. The number is limited to 1..MaxTaxRates, and CanRateBeExempted
 * rejects rates that aren't add-on. At check level one bit of the guest check's TaxExempt bit
 * string is flipped; a reference is added when the first exemption appears and removed when the
 * last one is cleared. At item level the rate's bit in the item's TaxEnabled bits is cleared or
 * restored, and the same change is copied onto the item's combo sides and condiments.
 */
using Elmetor.Ops.OpsText;
using DS = Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    ///   This class handles the Tax Exempt command.
    /// </summary>
    class TaxExempt : TaxExemptBase
    {
        protected override CommandResult ValidateCommandNumber()
        {
            // Passes the range 1 to MaxTaxRates (64) and the invalid-tax-rate error to
            // ValidateNumberRange.
            return ValidateNumberRange(1, MaxTaxRates, EErrorIds.eidInvalidTaxRate);
        }

        protected override CommandResult CanRateBeExempted()
        {
            // The command number is 1-based and is kept in mExemptRate; it is turned into a
            // 0-based table index here, so command number 3 reads TaxRate[2].
            mExemptRate = (int)InitiatingCommand.Number;
            int rateIdx = mExemptRate - 1;
            // The range is checked again so that an out-of-range number can never index the
            // TaxRate table.
            if ((rateIdx < 0) || (rateIdx >= MaxTaxRates))
            {
                return new CommandResult(EErrorIds.eidInvalidTaxClass);
            }
            // Only add-on rates may be exempted; any other rate reports an invalid tax class.
            if (!CS.TaxParm.Taxes.TaxRate[rateIdx].IsAddOn)
            {
                return new CommandResult(EErrorIds.eidInvalidTaxClass);
            }
            return CommandResult.Success;
        }

        /// <summary>
        ///   Flip the exempt state of the selected add on rate.
        /// </summary>
        protected override CommandResult ToggleExemptState()
        {
            // The command number is used directly as the 1-based bit in the check's TaxExempt bit
            // string. A clear bit means the rate is still charged, so this branch exempts it.
            if (!CS.GuestCheck.TaxExempt.CheckBit((int)InitiatingCommand.Number))
            {
                // About to toggle check Tax Bit from non-exempt to exempt,
                // so get reference info
                CommandResult result = GetCheckReferenceInfo();
                // If the reference prompt fails or is cancelled, the check is left unchanged.
                if (result.IsFailed)
                {
                    return result;
                }

                // want to track the tax rates so we can move
                // any (nondrop) tax for which the last one is exempted
                // back to tax any future items
                if (!CS.GuestCheck.ConfiguredTenderMediaTaxExemptStatus.LookForAdditionalSetBits(CS.GuestCheck.TaxExempt))
                {
                    // There is nothing exempted currently so, Add
                    // a reference.
                    AddTaxExemptCheckReference(CS.TaxExemptRefNum);
                }
                
                // The toggle comes after the lookup above, so that lookup saw the exempt set as it
                // was before this rate was added.
                CS.GuestCheck.TaxExempt.ToggleBit((int)InitiatingCommand.Number);
                CS.UpdateServiceTotalDisplayStatus();
            }
            else
            {
                // A rate whose exemption comes from the configured tender media status is not
                // cleared here. In that case nothing changes, yet the method still reports
                // success.
                if (!CS.GuestCheck.ConfiguredTenderMediaTaxExemptStatus.CheckBit((int)InitiatingCommand.Number))
                {
                    CS.GuestCheck.TaxExempt.ToggleBit((int)InitiatingCommand.Number);
                    CS.UpdateServiceTotalDisplayStatus();
                    // This lookup runs after the toggle, so it sees the cleared bit. The reference
                    // goes only when no exemption beyond the tender media ones is left.
                    if (!CS.GuestCheck.ConfiguredTenderMediaTaxExemptStatus.LookForAdditionalSetBits(CS.GuestCheck.TaxExempt))
                    {
                        // remove the reference
                        RemoveTaxExemptCheckReference();
                    }
                }
            }
            // Both branches set this flag, including the case where nothing changed.
            CS.DoSortCheckDetail = true;
            return CommandResult.Success;
        }

        protected override CommandResult ToggleExemptState(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            CommandResult result = CommandResult.Success;

            // The item bit strings use the same 1-based numbering as the check, so bit rateIdx + 1
            // is the command number.
            int rateIdx = (int)InitiatingCommand.Number - 1;

            // A set TaxEnabled bit means the rate is currently charged on the item, so this branch
            // exempts it.
            if (miDtl.TaxEnabled.CheckBit(rateIdx + 1))
            {
                // This may prompt for a reference and move the item into the current round. The
                // returned detail replaces miDtl, and every later change applies to it.
                miDtl = AddTaxExemptReference(miDtl, ref result);
                if (result.IsFailed)
                {
                    return result;
                }

                miDtl.TaxExempt = true;
                miDtl.TaxEnabled.ResetBit(rateIdx + 1);

                // Clears the same rate bit on each combo side and condiment of the item.
                ExemptTaxOnCondiments(miDtl, rateIdx);

                return CommandResult.Success;
            }
            else
            {
                // The bit is clear and the item carries no exemption, so there is nothing to
                // restore.
                if (!miDtl.TaxExempt)
                {
                    return new CommandResult(EErrorIds.eidNoTaxExemption);
                }

                DS.DbRecords.TaxRates taxRates = new DS.DbRecords.TaxRates();
                // The item's tax class decides whether this rate belongs to the item at all.
                result = GetTaxRates(miDtl, ref taxRates);
                if (result.IsFailed)
                {
                    return result;
                }

                // If the rate isn't in the item's tax class, nothing changes and the method still
                // succeeds.
                if (taxRates.CheckBit(rateIdx + 1))
                {
                    // we are enabling a tax that is in the tax class but is not
                    // currently applied or exempted so we need to move
                    // this item to the current round if necessary
                    miDtl = CS.MoveToCurrentRoundIfNecessary(miDtl, OP, true, false, true);

                    miDtl.TaxEnabled.SetBit(rateIdx + 1);
                    miDtl.TaxExempt = false;

                    // TaxExempt is worked out again: it stays true while any rate of the class is
                    // still disabled. Example: the class holds rates 1 and 2 and both are exempt.
                    // Restoring rate 1 leaves rate 2 off, so the flag and the reference stay;
                    // restoring rate 2 afterwards clears both.
                    for (int idx = 0; idx < MaxTaxRates; ++idx)
                    {
                        if (taxRates.CheckBit(idx + 1))
                        {
                            if (!miDtl.TaxEnabled.CheckBit(idx + 1))
                            {
                                miDtl.TaxExempt = true;
                                break;
                            }
                        }
                    }

                    if (!miDtl.TaxExempt)
                    {
                        // last exempt rate has just been enabled
                        CS.GuestCheck.RemoveTaxExemptReference(miDtl);
                    }

                    RestoreTaxOnCondiments(miDtl, rateIdx);
                }

                return CommandResult.Success;
            }
        }

        /// <summary>
        /// Clears the rate's bit on every flattened side and condiment, including those with a zero
        /// total.
        /// </summary>
        private void ExemptTaxOnCondiments(DS.DbRecords.DbMenuItemDetail miDtl, int rate)
        {
            foreach (DS.DbRecords.DbMenuItemDetail detail in miDtl.GetFlattenedListOfComboSidesAndCondiments())
            {
                detail.TaxEnabled.ResetBit(rate + 1);
            }
        }

        /// <summary>
        /// Sets the rate's bit again only on sides and condiments that have a nonzero total and
        /// whose own tax class contains the rate. A detail whose tax-class lookup fails is skipped
        /// without an error.
        /// </summary>
        private void RestoreTaxOnCondiments(DS.DbRecords.DbMenuItemDetail miDtl, int rate)
        {
            // One TaxRates instance is reused; GetTaxRates overwrites it through ref only when the
            // lookup succeeds.
            DS.DbRecords.TaxRates taxRates = new DS.DbRecords.TaxRates();
            CommandResult result = CommandResult.Success;

            foreach (DS.DbRecords.DbMenuItemDetail detail in miDtl.GetFlattenedListOfComboSidesAndCondiments())
            {
                if (detail.Total != decimal.Zero)
                {
                    result = GetTaxRates(detail, ref taxRates);
                    if (result.IsSuccess && taxRates.CheckBit(rate + 1))
                    {
                        detail.TaxEnabled.SetBit(rate + 1);
                    }
                }
            }
        }
    }
}
