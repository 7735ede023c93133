/*
 * Shared flow for the tax-exempt commands. AllowCommand refuses the command in waste mode or when
 * TaxOpVat is set, tests the transaction state, and then calls the CanRateBeExempted hook.
 * RunCommand checks the employee's tax-exempt privilege and then works at check level or item
 * level. It falls back to check level when no current parent item is found. Either path calls the
 * matching ToggleExemptState overload, flags totals for recalculation and builds LastAction from
 * the resulting exempt set. In every bit string, table index i is bit i + 1.
 */
using System.Text;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;
using DS = Elmetor.PosCore.DataStore;
using Elmetor.Ops.PosCoreText;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    ///   This class handles the Tax Exempt command.
    /// </summary>
    abstract class TaxExemptBase : CommandHandlerBase
    {
        /// <summary>
        /// Check-level toggle. A failed result aborts before totals are flagged or LastAction is
        /// set.
        /// </summary>
        protected abstract CommandResult ToggleExemptState();

        /// <summary>
        /// Item-level toggle. Implementations may move the detail into the current round.
        /// </summary>
        protected abstract CommandResult ToggleExemptState(DS.DbRecords.DbMenuItemDetail miDtl);

        protected override CommandResult AllowCommand()
        {
            if (CS.GuestCheck.IsWasteActive)
            {
                return new CommandResult(EErrorIds.eidInvalidInWasteMode);
            }
            // When TaxOpVat is set, the command reports that no tax exemption is possible.
            if (CS.TaxParm.TaxOpVat)
            {
                return new CommandResult(EErrorIds.eidNoTaxExemption);
            }

            CommandResult result = TestState(TestTransFullyStartedAndIdle
                                             | TestNotItemWeighed
                                             | TestNotCreditCardPosting
                                             | TestNoChangeOnCheck);
            if (result.IsFailed)
            {
                return result;
            }

            // The rate hook runs last, and only after every state test has passed.
            result = CanRateBeExempted();
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// True here, so commands default to check level; TaxExemptItem and TaxExemptItemAll return
        /// false to work on the selected item.
        /// </summary>
        protected virtual bool IsCheckOperation
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        ///   Flip the appropriate tax exempt bit (check level or line item level) 
        ///   on the current check.
        /// </summary>
        protected override CommandResult RunCommand()
        {
            // A missing tax-exempt privilege returns Cancelled rather than an error.
            if (!OP.CheckEmployeeTransAuth(PosCore.DataStore.TransactionPrivileges.tpTaxExempt,
                                           EAuthorizationIds.eidDiscounts))
            {
                return CommandResult.Cancelled;
            }

            CommandResult result = CommandResult.Success;
            if (IsCheckOperation)
            {
                result = ToggleCheckExemptState();
            }
            else
            {
                // In item mode the current parent item is looked up. When it can't be found, the
                // toggle applies to the whole check instead.
                DS.DbRecords.CheckDetailItem selectedDetail = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentParentItem);
                if (selectedDetail != null)
                {
                    result = ToggleItemExemptState(selectedDetail);
                }
                else
                {
                    result = ToggleCheckExemptState();
                }
            }
            
            if (result.IsFailed)
            {
                return result;
            }

            // These run only after a successful toggle; a failure returns before them and leaves
            // both unchanged.
            CS.GuestCheck.WasTaxExemptStateChange = true;
            TransState = ETransState.AssembleLine;
            return CommandResult.Success;
        }

        private CommandResult ToggleCheckExemptState()
        {
            CommandResult result = ToggleExemptState();
            if (result.IsFailed)
            {
                return result;
            }

            CS.DoCalculateTotals = true;
            // LastAction is built from the check's TaxExempt bits, in which a set bit means
            // exempt.
            SetLastAction(CS.GuestCheck.TaxExempt);
            return CommandResult.Success;
        }

        private CommandResult ToggleItemExemptState(DS.DbRecords.CheckDetailItem selectedDetail)
        {
            // Only menu item lines can be exempted; any other detail type fails.
            DS.DbRecords.DbMenuItemDetail miDtl = selectedDetail as DS.DbRecords.DbMenuItemDetail;
            if (miDtl == null)
            {
                return new CommandResult(EErrorIds.eidNoTaxExemption);
            }

            // We need to remove any automatic discounts on the current round,
            // since flipping the tax exempt flags may change their values.
            // But we don't want the check detail to be resorted, because that
            // will prevent the MoveToCurrentRound from working.
            CS.RemoveCurrentRoundAutomaticDiscountsTemporarily();

            // PrevRnd is read before the toggle, because the toggle may move the item into the
            // current round.
            bool previousRound = miDtl.PrevRnd;

            CommandResult result = ToggleExemptState(miDtl);
            if (result.IsFailed)
            {
                return result;
            }

            OP.CheckDetailChanged = true;
            // An item from an earlier round calls for a full resort. A current-round item only has
            // its parent entry refreshed in the sorted detail.
            if (previousRound)
            {
                CS.DoSortCheckDetail = true;
            }
            else
            {
                CS.SortedDetail.ParentChanged(selectedDetail);
            }
            CS.DoCalculateTotals = true;
            SetLastAction(miDtl);
            return CommandResult.Success;
        }

        protected CommandResult GetCheckReferenceInfo()
        {
            // The prompt appears only when the revenue center requires a reference and none is
            // stored. The entry is then kept in TaxExemptRefNum for later calls until TaxExemptAll
            // blanks it.
            if (CS.RvcParm.Tax.TxExmptRefReqd &&
                StringUtils.IsBlank(CS.TaxExemptRefNum))
            {
                string refNumStr;
                CommandResult result = GetReferenceEntry(ETitlesIds.etidTaxExemptReferenceNum,
                                                         EPromptsIds.eidTaxExemptRefNum,
                                                         out refNumStr);
                if (result.IsFailed)
                {
                    return result;
                }
                CS.TaxExemptRefNum = refNumStr;
                CS.DoSortCheckDetail = true;
            }
            return CommandResult.Success;
        }

        protected CommandResult GetTaxExemptReference(DS.DbRecords.DbMenuItemDetail miDtl,
                                                      ref string refString)
        {
            // refString stays empty when no reference is required or the item already has one;
            // AddTaxExemptReference then adds nothing.
            refString = string.Empty;
            if (CS.RvcParm.Tax.TxExmptRefReqd &&
                !CS.GuestCheck.HasTaxExemptReference(miDtl))
            {
                CommandResult result = GetReferenceEntry(ETitlesIds.etidTaxExemptReferenceNum,
                                                         EPromptsIds.eidTaxExemptRefNum,
                                                         out refString);
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Test whether any tax is enabled on the item detail and returns true if found any enabled drop taxes else false.
        /// </summary>
        protected bool AddOnTaxesEnabled(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            // Returns true at the first add-on rate whose bit is set; bits of other rates are
            // ignored. Example: rate 1 is not add-on but its bit is set, and rate 2 is add-on but
            // clear, so the result is false.
            for (int rateNum = 0; rateNum < MaxTaxRates; ++rateNum)
            {
                if (CS.TaxParm.Taxes.TaxRate[rateNum].IsAddOn &&
                    miDtl.TaxEnabled.CheckBit(1 + rateNum))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This function resets all Add On tax bit from the TaxEnabled bit string.
        /// </summary>
        protected bool ClearAllAddOnTaxes(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            // Clears only add-on bits and reports whether any was set. Bits of other rates are
            // left as they are.
            bool anyTaxesWereRemoved = false;
            for (int rateNum = 0; rateNum < MaxTaxRates; ++rateNum)
            {
                if (CS.TaxParm.Taxes.TaxRate[rateNum].IsAddOn &&
                    miDtl.TaxEnabled.CheckBit(1 + rateNum))
                {
                    anyTaxesWereRemoved = true;
                    miDtl.TaxEnabled.ResetBit(1 + rateNum);
                }
            }

            return anyTaxesWereRemoved;
        }

        protected void SetLastAction(DS.DbRecords.TaxRates taxRates)
        {
            // base off TaxExempt bit string.
            bool nonDropFound = false;
            // allTaxesSet stays true only when every configured rate (TaxType not None) is add-on
            // and its bit is set. With no configured rates at all, it stays true as well.
            bool allTaxesSet = true;
            StringBuilder rateList = new StringBuilder();
            for (int i = 0; i < MaxTaxRates; ++i)
            {
                DS.DbRecords.TaxRateDef taxRate = CS.TaxParm.Taxes.TaxRate[i];
                if (taxRate.TaxType != PosCore.DataStore.DbRecords.ETaxType.None)
                {
                    if (!taxRate.IsAddOn)
                    {
                        allTaxesSet = false;
                    }
                    else
                    {
                        if (!taxRates.CheckBit(i + 1))
                        {
                            allTaxesSet = false;
                        }
                        else
                        {
                            // Collects the set add-on bits as a comma list. Example: bits 1 and 4
                            // set and bit 2 clear give "1,4" and the exempt-rates message. All set
                            // gives the plain exempt message, and none set gives the cleared
                            // message.
                            if (nonDropFound)
                            {
                                rateList.Append(",");
                                rateList.Append(i + 1);
                            }
                            else
                            {
                                rateList.Append(i + 1);
                                nonDropFound = true;
                            }
                        }
                    }
                }
            }

            if (allTaxesSet)
            {
                OP.LastAction = new State.ActionTaxExempt(OP.Text, EActionIds.eidTaxExempt);
            }
            else
            {
                if (nonDropFound)
                {
                    OP.LastAction = new State.ActionTaxExempt(OP.Text, EActionIds.eidTaxExemptRates, rateList.ToString());
                }
                else
                {
                    OP.LastAction = new State.ActionTaxExempt(OP.Text, EActionIds.eidTaxExemptCleared);
                }
            }
        }

        /// <summary>
        /// TaxEnabled holds set bits for charged rates, so a copy has bits 1 to Count inverted. The
        /// result uses the same set-means-exempt form as the check's TaxExempt bits.
        /// </summary>
        private void SetLastAction(DS.DbRecords.DbMenuItemDetail miDtl)
        {
            // base off toggance of TaxEnabled field
            DS.DbRecords.TaxRates taxRates = new DS.DbRecords.TaxRates(miDtl.TaxEnabled.ToString());
            for (int i = 0; i < taxRates.Count; ++i)
            {
                taxRates.ToggleBit(i + 1);
            }
            SetLastAction(taxRates);
        }

        protected CommandResult GetTaxRates(DS.DbRecords.DbMenuItemDetail miDtl, ref DS.DbRecords.TaxRates taxRates)
        {
            // The tax rates come from a chain of lookups: item definition, then the item's
            // revenue-center menu item class, then its tax class. A missing definition or class
            // reports unable to load item, and a missing tax class reports an invalid tax class.
            // On failure taxRates is left as it was passed in.
            var itemDefinition = DS.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, miDtl.MenuItemDefID);
            if (itemDefinition == null)
            {
                return new CommandResult(EErrorIds.eidUnableToLoadItem);
            }
            var revenueCenterItemClass = DS.ReadMenuItemClassByNum((int)miDtl.RevCtrID, itemDefinition.MenuItemClassObjNum);
            if (revenueCenterItemClass == null)
            {
                return new CommandResult(EErrorIds.eidUnableToLoadItem);
            }
            var taxClass = DS.ReadTaxClassByNum(revenueCenterItemClass.TaxClassObjNum);
            if (taxClass == null)
            {
                return new CommandResult(EErrorIds.eidInvalidSelectedTaxClass);
            }
            taxRates = taxClass.Taxes;
            return CommandResult.Success;
        }

        /// <summary>
        /// This method is called imediately before performing a tax exempt action.  It can be overridden
        /// by the command handler to check for additional validation.
        /// </summary>
        protected virtual CommandResult CanRateBeExempted()
        {
            return CommandResult.Success;
        }

        protected DS.DbRecords.DbMenuItemDetail AddTaxExemptReference(DS.DbRecords.DbMenuItemDetail miDtl,
                                                                      ref CommandResult result)
        {
            // The outcome is returned through result. On failure the detail comes back unchanged
            // and is not moved.
            string refString = string.Empty;
            result = GetTaxExemptReference(miDtl, ref refString);
            if (result.IsFailed)
            {
                return miDtl;
            }
            // The item is moved first, so the reference is attached to the detail that is
            // returned. A blank reference adds nothing.
            miDtl = CS.MoveToCurrentRoundIfNecessary(miDtl, OP, true, false, true);
            if (!StringUtils.IsBlank(refString))
            {
                CS.GuestCheck.CreateAndAddNewReference(miDtl,
                                                       refString,
                                                       PosCore.DataStore.DbRecords.DbReferenceDetail.RefSubType.AccessTaxExemptRef);
            }
            return miDtl;
        }

        /// <summary>
        /// This method will be used i.e. only called for the check sub type reference 
        /// insertion for the "Check Tax Exempt" entire order operation.
        /// </summary>
        /// <param name="refString"> Reference string to be added to the reference. </param>
        public void AddTaxExemptCheckReference(string refString)
        {
            // Any tender media line that is a service total sets isService, and then no check
            // reference is added.
            bool isService = false;

            var detailItems = CS.GuestCheck.Detail.GetTenderMediaList();
            foreach (DS.DbRecords.CheckDetailItem detailItem in detailItems)
            {
                DS.DbRecords.DbTenderMediaDetail tenderMediaDetail = detailItem as DS.DbRecords.DbTenderMediaDetail;
                // Check whether the check is service 
                if (tenderMediaDetail.IsServiceTotal())
                {
                    isService = true;
                }
            }

            if (!isService)
            {
                // For tendered checked operation, Add a reference of type "TaxExcemptRef" 
                // with refString as TaxExemptionRefNumber.
                // Example: CHECK TX EXMPT [NOKINNO]
                // Similar to tendered operation, add a reference for the non-tendered operation also.

                DS.DbRecords.DbReferenceDetail refDtl = new DS.DbRecords.DbReferenceDetail(PosCoreTransText.Text.GetString(EPrintingIds.eidTaxExemptRef),
                                            PosCore.DataStore.DbRecords.CheckDetailItem.StatusValue.OK,
                                            PosCore.DataStore.DbRecords.DbReferenceDetail.RefSubType.CheckTaxExemptRef);

                // The entered reference, when not empty, is added as a reference under this new
                // parent line.
                DS.DbRecords.CheckDetailItem detailItem = CS.GuestCheck.AddParentItem(refDtl);  // new parent
                if (!string.IsNullOrEmpty(refString))
                {
                    DS.DbRecords.DbReferenceDetail newRfDt = new DS.DbRecords.DbReferenceDetail(refString,
                                                            PosCore.DataStore.DbRecords.CheckDetailItem.StatusValue.OK,
                                                            PosCore.DataStore.DbRecords.DbReferenceDetail.RefSubType.CheckTaxExemptRef);
                    CS.GuestCheck.AddReference(detailItem, newRfDt);
                }
            }
        }

        /// <summary>
        /// Stays -1 until TaxExempt.CanRateBeExempted stores the 1-based command number.
        /// </summary>
        protected int mExemptRate = -1;

        /// <summary>
        /// Table size for every rate loop; bit positions run from 1 to 64.
        /// </summary>
        protected const int MaxTaxRates = 64;
    }
}
