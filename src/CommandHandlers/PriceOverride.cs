/*
 * Replaces the total of the selected menu item with a price the user enters, after checking that
 * the item may be repriced and the employee is authorized. The entered unit price is multiplied by
 * the item's sales count and given the sign of the existing total. The result is then compared
 * against the menu item class Halo limit, where the user can confirm or cancel. On success the
 * item is marked overridden, an optional reason reference is attached, totals are flagged for
 * recalculation and a price override action is recorded.
 */
using System;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.CommandHandlers
{
    class PriceOverride : CommandHandlerBase
    {
        /// <summary>
        /// The item being repriced. It is replaced by the result of MoveToCurrentRoundIfNecessary,
        /// so later steps work on that returned item.
        /// </summary>
        private DbMenuItemDetail mMiDtl;
        /// <summary>
        /// Stays empty unless GetOptionalReference fills it, and an empty value adds no reference.
        /// </summary>
        private String mReference = String.Empty;
        /// <summary>
        /// Holds the entered unit price first, then the extended, sign-adjusted total that is
        /// written to the item.
        /// </summary>
        private decimal mAmount;

        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        protected override CommandResult AllowCommand()
        {
            CommandResult result = TestState(TestTransFullyStartedAndIdle | TestNotClosedCheckAdjust | TestExemptNotAllowed);
            if (result.IsFailed)
            {
                return result;
            }
            // Refused with CheckWasSplit once TF_SEATS_PRINTED is set.
            if (CS.TF_SEATS_PRINTED)
            {
                return new CommandResult(EErrorIds.CheckWasSplit);
            }


            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            // Check if the current item may get pricechanged 
            CommandResult result = CheckPriceMayBeChanged(out mMiDtl);
            if (result.IsFailed)
            {
                return result;
            }

            //Check if employee is authorized
            if (!OP.CheckEmployeeTransAuth(TransactionPrivileges.PriceOverride, EAuthorizationIds.PriceOverride))
            {
                return CommandResult.Cancelled;
            }

            result = GetPrice(ref mAmount);
            if (result.IsFailed)
            {
                return result;
            }

            mMiDtl = CS.MoveToCurrentRoundIfNecessary(mMiDtl, OP);

            // Adjusting before CheckHalo means the Halo limit is compared with the extended total,
            // not the unit price.
            AdjustPrice();

            result = CheckHalo();
            if (result.IsFailed)
            {
                return result;
            }


            // Runs before UpdateMenuItem, so it sees the item's PriceOverride flag and Total as
            // they were before this override.
            GetOptionalReference();

            UpdateMenuItem();
            CS.SetFlagsToSortDetailAndCalcTotals();
            OP.CheckDetailChanged = true;

            OP.LastAction = new ActionMenuItemPriceOverride(OP.Text, mMiDtl.Cndmnt, mMiDtl, mMiDtl.Name, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo);
            return CommandResult.Success;
        }

        private void UpdateMenuItem()
        {
            mMiDtl.Total = mAmount;
            mMiDtl.PriceOverride = true;
            if (!StringUtils.IsBlank(mReference))
            {
                DbReferenceDetail refDtl = new DbReferenceDetail(mReference,
                                                                 CheckDetailItem.StatusValue.Normal,
                                                                 DbReferenceDetail.RefSubType.PriceOverReason);
                CS.GuestCheck.AddNewReference(mMiDtl, refDtl);
            }
        }

        private void GetOptionalReference()
        {
            // Only an item not yet overridden gets a reference, and only when PriceOverRefno is
            // set. The text is the prompt followed by the item's current, pre-override total.
            if (CS.RvcParm.Confirm.PriceOverRefno && !mMiDtl.PriceOverride)
            {
                // The item's current price is suggested to serve as a reference.
                mReference = (OP.Text.GetString(EPromptsIds.PriceOverReference, OP.CurrentLangId) + 
                              " " + OP.CurrencyToString(mMiDtl.Total));
                                
            }
        }

        private CommandResult CheckHalo()
        {
            DbMenuItemDefinition menuItemDef = DS.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, 
                                                                             new DbKey.MenuItemDefID(mMiDtl.MenuItemDefID));
            if (menuItemDef != null)
            {
                DbMenuItemClass menuItemClass = DS.ReadMenuItemClassByNum((int)mMiDtl.RevCtrID, 
                                                                          menuItemDef.MenuItemClassObjNum);
                // A Halo of zero or less disables the check. Otherwise an absolute total above it
                // needs confirmation: a Halo of 50 with a total of -60 asks the question, and
                // answering no cancels. A missing definition or class lets the price through.
                if (menuItemClass != null &&
                    menuItemClass.Halo > 0 &&
                    Math.Abs(mAmount) > menuItemClass.Halo &&
                    !OP.AskQuestion(EConfirmIds.PriceToHigh, OP.CurrencyToString(mAmount)))
                {
                    return CommandResult.Cancelled;
                }
            }

            return CommandResult.Success;
        }

        private CommandResult CheckPriceMayBeChanged(out DbMenuItemDetail menuItem)
        {
            // Get current detail
            menuItem = null;
            // menuItem is cleared first so the out parameter is null on the ItemNotFound return.
            CheckDetailItem detailItem = CS.GuestCheck.Detail.GetItemFromDetailLink(CS.CurrentChildItem);
            if (detailItem == null)
            {
                return new CommandResult(EErrorIds.ItemNotFound);
            }

            menuItem = detailItem as DbMenuItemDetail;
            if (menuItem == null)
            {
                return new CommandResult(EErrorIds.InvalidItem);
            }
            // A zero MenuItemPriceID is refused as PoOnHierarchyItem.
            if (menuItem.MenuItemPriceID == 0)
            {
                return new CommandResult(EErrorIds.PoOnHierarchyItem);
            }
            if (menuItem.PrevRnd && !CS.RvcParm.Confirm.AllowPrevRoundChanges)
            {
                return new CommandResult(EErrorIds.PoOnPreviousRndItem);
            }

            return CommandResult.Success;
        }

        private CommandResult GetPrice(ref decimal amount)
        {
            CommandResult result = OP.GetPriceFromKeyboardAreaOrUser(KeyboardData, ETitlesIds.RetailPrice, mMiDtl.Name);
            if (result.IsFailed)
            {
                return result;
            }
            // The amount is read from CS.LineTotals.Price after the entry step succeeds, not from
            // the returned result.
            amount = CS.LineTotals.Price;
            return CommandResult.Success;
        }

        private void AdjustPrice()
        {
            // Example: a unit price of 2.50 on an item with SalesCount 3 becomes 7.50. If the
            // item's Total is -9.00 the result becomes -7.50, and a zero Total leaves the sign as
            // entered.
            mAmount = mAmount * mMiDtl.SalesCount;
            if (Math.Sign(mMiDtl.Total) != 0 &&
                Math.Sign(mMiDtl.Total) != Math.Sign(mAmount))
            {
                mAmount = -mAmount;
            }
        }
    }
}
