/*
 * Exempts or restores all add-on tax rates at once, on the whole check or on one menu item line.
 * At check level, any exemption beyond the bits set by the configured tender media makes the
 * command reset TaxExempt to those bits and remove the check reference. Otherwise it sets every
 * add-on rate that isn't exempt yet, prompting for a reference first. At item level the item's
 * TaxExempt flag decides the direction: restoring copies the tax class rates back into TaxEnabled,
 * and exempting clears every add-on bit. Both directions copy the change onto combo sides and
 * condiments with a nonzero total.
 */
using Elmetor.Ops.OpsText;
using DS = Elmetor.PosCore.DataStore;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    ///   This class handles the Tax Exempt Current command.
    /// </summary>
    class TaxExemptAll : TaxExemptBase
    {
        protected override CommandResult ToggleExemptState()
        {
            if (CS.GuestCheck.ConfiguredTenderMediaTaxExemptStatus.LookForAdditionalSetBits(CS.GuestCheck.TaxExempt))
            {
                // Returns the check to only its tender-media exemptions. Blanking TaxExemptRefNum
                // makes GetCheckReferenceInfo prompt again the next time an exemption is made.
                CS.GuestCheck.TaxExempt = CS.GuestCheck.ConfiguredTenderMediaTaxExemptStatus;
                RemoveTaxExemptCheckReference();
                CS.TaxExemptRefNum = string.Empty;
                CS.UpdateServiceTotalDisplayStatus();
            }
            else
            {
                // toggle any taxes on that aren't exempted, and don't clear
                // any that weren't already exempted
                bool justAddedATax = false;
                // GetCheckReferenceInfo prompts only while a reference is required and the stored
                // one is blank, so a reference stored on an earlier pass isn't asked for again.
                for (int rateNum = 0; rateNum < MaxTaxRates; ++rateNum)
                {
                    if (!CS.GuestCheck.TaxExempt.CheckBit(rateNum + 1) &&
                        CS.TaxParm.Taxes.TaxRate[rateNum].IsAddOn)
                    {
                        CommandResult result = GetCheckReferenceInfo();
                        if (result.IsFailed)
                        {
                            return result;
                        }
                        CS.GuestCheck.TaxExempt.SetBit(rateNum + 1);
                        justAddedATax = true;
                    }
                }
                // The check reference is added once, after the loop. If no add-on rate was left to
                // exempt, the command fails with no exemption.
                if (justAddedATax)
                {
                    AddTaxExemptCheckReference(CS.TaxExemptRefNum);
                    CS.UpdateServiceTotalDisplayStatus();
                }
                else
                {
                    return new CommandResult(EErrorIds.eidNoTaxExemption);
                }
            }

            // Set after either branch succeeds; the early error returns skip it.
            CS.DoSortCheckDetail = true;
            return CommandResult.Success;
        }

        protected override CommandResult ToggleExemptState(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            CommandResult result = CommandResult.Success;
            // A set TaxExempt flag means the item already has an exemption, so this branch
            // restores all of its taxes.
            if (miDtl.TaxExempt)
            {
                DS.DbRecords.TaxRates taxRates = new DS.DbRecords.TaxRates();
                result = GetTaxRates(miDtl, ref taxRates);
                if (result.IsFailed)
                {
                    return result;
                }

                // The item is moved into the current round before its reference is removed and its
                // bits are replaced.
                miDtl = CS.MoveToCurrentRoundIfNecessary(miDtl, OP, true, false, true);
                CS.GuestCheck.RemoveTaxExemptReference(miDtl);
                // TaxEnabled is replaced as a whole, so every rate, add-on or not, returns to the
                // tax class setting.
                miDtl.TaxEnabled = taxRates;
                miDtl.TaxExempt = false;

                RestoreTaxesOnComboMealSidesAndCondiments(miDtl);

                return CommandResult.Success;
            }
            else
            {
                // With no add-on rate enabled on the item there is nothing to exempt, so the
                // command fails.
                if (AddOnTaxesEnabled(miDtl))
                {
                    miDtl = AddTaxExemptReference(miDtl, ref result);
                    if (result.IsFailed)
                    {
                        return result;
                    }

                    miDtl = CS.MoveToCurrentRoundIfNecessary(miDtl, OP, true, false, true);
                    miDtl.TaxExempt = true;
                    // MenuItemTaxIsExempted is set only when at least one add-on bit was actually
                    // cleared.
                    if (ClearAllAddOnTaxes(miDtl))
                    {
                        CS.GuestCheck.MenuItemTaxIsExempted = true;
                    }

                    ExemptAllTaxesOnComboMealSidesAndCondiments(miDtl);

                    return CommandResult.Success;
                }
                else
                {
                    return new CommandResult(EErrorIds.eidNoTaxExemption);
                }
            }
        }

        /// <summary>
        /// For each side and condiment with a nonzero total, TaxEnabled is overwritten with that
        /// detail's own tax class rates. A detail whose lookup fails keeps its current bits.
        /// </summary>
        private void RestoreTaxesOnComboMealSidesAndCondiments(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            DS.DbRecords.TaxRates taxRates = new DS.DbRecords.TaxRates();
            CommandResult result = CommandResult.Success;

            foreach (DS.DbRecords.DbMenuItemDetail detail in miDtl.GetFlattenedListOfComboSidesAndCondiments())
            {
                if (detail.Total != decimal.Zero)
                {
                    result = GetTaxRates(detail, ref taxRates);
                    if (result.IsSuccess)
                    {
                        detail.TaxEnabled = taxRates;
                    }
                }
            }
        }

        /// <summary>
        /// Zero-total sides and condiments are skipped. Only add-on bits are cleared, so other
        /// rates stay as they were.
        /// </summary>
        private void ExemptAllTaxesOnComboMealSidesAndCondiments(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            foreach (DS.DbRecords.DbMenuItemDetail detail in miDtl.GetFlattenedListOfComboSidesAndCondiments())
            {
                if (detail.Total != decimal.Zero)
                {
                    ClearAllAddOnTaxes(detail);
                }
            }
        }
    }
}
