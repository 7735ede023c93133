using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Elmetor.Les.PosDevices;
using Elmetor.Ops.CommandHandlers;
using Elmetor.Ops.Common;
using Elmetor.Ops.ComboMeal;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Operations
{
    internal partial class MenuItemOrderer
    {
        private CommandResult GetWeightAndPriceFromScale(IDetailPriceTotal target, DbMenuItemClass miClass, ref decimal unitTotal, out bool scaleAvail)
        {
            string strWeight;
            string strUnit;
            string additionalData;
            ScaleResponseStatusType status;
            ScaleResponseType       resp;

            OpsLogger.LogDetailFlow(() => "Attempting to read weight from scale");

            scaleAvail = false;

            // The fake reading uses the normal Weight/Normal path, so it still goes through the
            // unit checks and the conversion.
            if (OP.FakeWeightFromScale == true)
            { // For testing
                strWeight = "1.2";
                strUnit = WEIGH_UNIT_OUNCE;
                additionalData = string.Empty;
                resp = ScaleResponseType.Weight;
                status = ScaleResponseStatusType.Normal;
            }
            else
                resp = OP.DeviceManager.GetWeight(out strWeight, out additionalData, out strUnit, out status);

            // The label "unitTotal" in this message is actually filled with strUnit, not the
            // price.
            OpsLogger.LogDetailFlow(() => string.Format("Weight = {0}, unitTotal = {1}, status = ScaleResponseStatusType{2}, resp = ScaleResponseType{3}: 1 or 4 are good",
                StringUtils.BlankIfNull(strWeight), StringUtils.BlankIfNull(strUnit), status.ToString(), resp.ToString()));

            switch (resp)
            {
                case ScaleResponseType.Weight:
                case ScaleResponseType.UnqualifiedWeight:
                    if (status == ScaleResponseStatusType.Normal)
                        scaleAvail = true;
                    else if (status == ScaleResponseStatusType.Overload)
                        return new CommandResult(EErrorIds.WEIGHT_OVERLOAD);
                    else if (status == ScaleResponseStatusType.Underload)
                        return new CommandResult(EErrorIds.WEIGHT_UNDERLOAD);
                    else if (status == ScaleResponseStatusType.Motion)
                        return new CommandResult(EErrorIds.WEIGHTING_DEVICE_MOTION);
                    else if (status == ScaleResponseStatusType.Stable)
                        return new CommandResult(EErrorIds.WEIGHTING_DEVICE_STABLE);
                    else if (status == ScaleResponseStatusType.Timeout)
                        OP.ShowError(EErrorIds.WEIGHT_TIMEOUT);
                    else if (status == ScaleResponseStatusType.ZeroFailure)
                        OP.ShowError(EErrorIds.WEIGHT_ZERO_FAIL);
                    else
                        OP.ShowError(EErrorIds.WEIGHT_FAIL);
                    break;
                case ScaleResponseType.CentreOfZeroRestored:
                    OP.ShowError(EErrorIds.WEIGHT_COZ_RESTORED);
                    break;
                case ScaleResponseType.Overload:
                    OP.ShowError(EErrorIds.WEIGHT_OVERLOAD);
                    break;
                case ScaleResponseType.Zero:
                    OP.ShowError(EErrorIds.WEIGHT_INVALID);
                    break;
                case ScaleResponseType.Underload:
                    OP.ShowError(EErrorIds.WEIGHT_UNDERLOAD);
                    break;
                // Noise is dropped without a message, so the caller sees success with scaleAvail
                // false and nothing shown to the user.
                case ScaleResponseType.Noise:
                    break;
                // Any response type not listed, including ones added to ScaleResponseType later,
                // is reported as a general weight failure and leaves scaleAvail false.
                default:
                    OP.ShowError(EErrorIds.WEIGHT_FAIL);
                    break;
            }

            // A success with scaleAvail false lets the caller fall back to another way of getting
            // the weight; only the statuses above that return early stop the order.
            if(scaleAvail == false)
                return CommandResult.Success;

            CommandResult cmdResult = GetWeightFromScaleResponse(target, strWeight, ref strUnit);
            if (cmdResult.IsFailed)
                return cmdResult;

            // For a non-open class, a numeric value in additionalData replaces unitTotal, so the
            // scale's price overrides the configured one. Open classes keep the price they already
            // have.
            if (!miClass.Open && !StringUtils.IsBlank(additionalData))
            {
                // If the text does not parse, decimal.Parse throws, the catch swallows it and
                // unitTotal keeps its incoming value.
                try
                {
                    decimal weightPrice = decimal.Parse(additionalData);
                    unitTotal = weightPrice;
                }
                catch
                {
                    //this is a numeric value and must be able to cast, if not we'll just
                    //allow the existing value to continue on.
                }
            }

            return CommandResult.Success;
        }
        private CommandResult GetWeightFromScaleResponse(IDetailPriceTotal target, string strWeight, ref string strUnit)
        {
            bool bWeightsOk = true;

            try
            {
             // The weight is set on target before the unit checks. A failed unit check below still
             // leaves this unconverted value on target.
             target.Weight = decimal.Parse(strWeight); 
            }
            catch(Exception ex)
            {
                string strBaseError = new TransTextString(EErrorIds.WEIGHT_INVALID, OP.Text).GetString(OP.CurrentLangId);
                string errorMessage = string.Format("{0}: {1}", strBaseError,ex.Message);
                Log(errorMessage); 

                return new CommandResult(EErrorIds.WEIGHT_INVALID);
            }

            // When the RVC converts the scale's unit system, any unit is accepted. Otherwise the
            // unit the scale reports must be enabled in the property settings.
            if(!OP.TransactionState.RvcParm.Confirm.ConvertWeightSystemUOM) //the scale prompts to convert this do not check if it is converted
            {
                // Grams have no check here, so a gram reading always passes and goes straight to
                // the multiplier.
                if (strUnit == WEIGH_UNIT_OUNCE && OP.TransactionState.PropertyParm.General.ItemWeightsInOunces == false)
                    bWeightsOk = false;
                else if (strUnit == WEIGH_UNIT_KILO && OP.TransactionState.PropertyParm.General.ItemWeightsInKg == false)
                    bWeightsOk = false;
                else if (strUnit == WEIGH_UNIT_POUND && OP.TransactionState.PropertyParm.General.ItemWeightsInLbs == false)
                    bWeightsOk = false;
            }
                        

            if (bWeightsOk == false)
            {
                // The error names the unit that was rejected; any unit that is neither ounce nor
                // kilo is reported as pounds.
                ITranslatableString ts = new TransTextString(strUnit == WEIGH_UNIT_OUNCE ? EPrintingIds.OZ :
                                                             strUnit == WEIGH_UNIT_KILO  ? EPrintingIds.KG : EPrintingIds.LBS, PosCoreTransText.Text);
                return new CommandResult(EErrorIds.INVALID_WEIGHT_UNIT_CONFIG, ts);
            }

            decimal dMultiplier = GetScaleWeightMultiplier(ref strUnit);

            // Example: 2 kg from the scale with pounds configured becomes 2 * 2.205 = 4.41.
            if (dMultiplier != 1.0M)
                target.Weight = target.Weight * dMultiplier;

            return CommandResult.Success;
        }
        private CommandResult AskUserForWeightAndCalculatePrice(IDetailPriceTotal target, MenuItemNumberParameters parameters)
        {
            // Pounds is the fallback mask. Ounces win over kilograms if both property flags are
            // set, which is the same order GetScaleWeightMultiplier uses.
            int iWeighedItemIdMask = (int)EItemIdMask.WeighedPound;
            //Prompt for ounces
            if (OP.TransactionState.PropertyParm.General.ItemWeightsInOunces)
                iWeighedItemIdMask = (int)EItemIdMask.WeighedOunce;
            else if (OP.TransactionState.PropertyParm.General.ItemWeightsInKg)
                iWeighedItemIdMask = (int)EItemIdMask.WeighedKilo;
            //default is pounds

            AmountRequest   amtReq = new AmountRequest();
            amtReq.Init(OP.Text, ETitlesIds.ENTER_AMOUNT, EPromptsIds.ENTER_AMOUNT_EXT, iWeighedItemIdMask);

            if (!OP.RunRequest(amtReq))
                return CommandResult.Cancelled;

            target.Weight = amtReq.Value;
            // This marks the detail as manually entered; AddItemToCheck later copies the flag to
            // miDetail.ManEntered.
            parameters.ManuallyEntered = true;

            return CommandResult.Success;
        }

        /// <summary>
        /// Get the multiplier that will convert items from the scale sent weight unit to 
        /// what EMC is configured to use - using pounds internally and will convert if other units are in use
        /// </summary>
        /// <param name="strUnit">Weight unit, will return match to what EMC use</param>
        /// <returns>Weight multiplier</returns>
        private decimal GetScaleWeightMultiplier(ref string strUnit)
        {
            // A unit that already matches the configured one, or an unknown unit, keeps 1.0, so
            // the weight is left as it is.
            decimal dWeightMultiplier = 1.0M;

            // The factors are rounded approximations. For example, 500 g in pounds gives 500 *
            // 0.002205 = 1.1025, not 1.1023, so small rounding errors grow with the weight.
            if (OP.TransactionState.PropertyParm.General.ItemWeightsInOunces)
            {
                if (strUnit == WEIGH_UNIT_GRAM)
                    dWeightMultiplier = .0353M;
                if (strUnit == WEIGH_UNIT_KILO)
                    dWeightMultiplier = 35.27M;
                if (strUnit == WEIGH_UNIT_POUND)
                    dWeightMultiplier = 16.0M;
            }
            else if (OP.TransactionState.PropertyParm.General.ItemWeightsInKg)
            {
                if (strUnit == WEIGH_UNIT_GRAM)
                    dWeightMultiplier = 0.001M;
                if (strUnit == WEIGH_UNIT_POUND)
                    dWeightMultiplier = 0.454M;
                if (strUnit == WEIGH_UNIT_OUNCE)
                    dWeightMultiplier = 0.028M;
            }
            else
            {
                if (strUnit == WEIGH_UNIT_GRAM)
                    dWeightMultiplier = 0.002205M;
                if (strUnit == WEIGH_UNIT_KILO)
                    dWeightMultiplier = 2.205M;
                if (strUnit == WEIGH_UNIT_OUNCE)
                    dWeightMultiplier = .063M;
            }
            return dWeightMultiplier;
        }

        private CommandResult AssembleMenuItemData(MenuItemInstanceData miData, CountSpecification kb, MenuItemNumberParameters parameters)
        {
            MiInstancePriceTotal   mips = new MiInstancePriceTotal(miData, m_ParentMiDetail);

            // Combo handling sets the count and price before the totals are calculated, so
            // CalculateCountTotal works from the combo-adjusted values.
            CS.ComboMeal.SetMenuItemCountAndPrice(miData, kb);

            CommandResult cmdResult = CalculateCountTotal(mips, kb, miData.MiClass, miData.UnitTotal, parameters, miData);
            if (cmdResult.IsFailed)
                return cmdResult;

            miData.SalesCountTrueCount = (miData.MiClass.CountDisplayType == CountDisplayType.Actual);

            // These are read from mips after CalculateCountTotal, which fills in weight, tare and
            // unit price for weighed items.
            miData.ItemWeight = mips.Weight;
            miData.TareWeight = mips.Tare;
            miData.WeighedItemsUnitPrice = mips.WeighedItemsUnitPrice;

            CS.LineTotals.Count  = miData.Count;
            CS.LineTotals.Price  = miData.MiPrice.Price;
            CS.LineTotals.Total  = miData.Total;
            CS.LineTotals.Weight = miData.ItemWeight;
            CS.LineTotals.Tare   = miData.TareWeight;

            miData.MainLevelIndex = (short)CS.ActiveMainLevel;
            miData.SubLevelIndex  = (short)CS.ActiveSubLevel;

            SetDiscountAndServiceChargeData(miData, CS);
            SetCustomLevels(miData, CS);

            // The reference prompt runs last. Cancelling it returns that result, but by then the
            // line totals and levels have already been written to CS.
            if (miData.MiClass.RefReqd && !miData.MiClass.IsACondimentPrefix)
            {
                cmdResult = OP.GetReferenceEntry(ETitlesIds.ITEM_MODIFIER, EPromptsIds.ENTER_ITEM_REFERENCE, out miData.Reference);
                if (cmdResult.IsSuccess == false)
                    return cmdResult;
            }
            return CommandResult.Success;
        }

        internal static void SetDiscountAndServiceChargeData(MenuItemInstanceData miData, CheckSession CS)
        {
            miData.DiscItmzrID = CS.PropertyDesc.DiscountItemizers.IndexToId((short)miData.MiClass.DscntItmzrIndex);
            miData.DiscItmzrIndex = (short)miData.MiClass.DscntItmzrIndex;

            miData.SvcChgItmzrID = CS.PropertyDesc.ServiceChargeItemizers.IndexToId((short)miData.MiClass.SvcChgItmzrIndex);
            miData.SvcChgItmzrIndex = (short)miData.MiClass.SvcChgItmzrIndex;

            miData.SlsItmzrIndex = miData.MiClass.SlsItmzrIndex;

            miData.NluIndex = (short)miData.MiDefinition.NluGroupIndex;
        }
        internal static void SetTranslations(CheckSession CS, DbMenuItemDetail miDtl, DataStoreClient DS)
        {
            miDtl.DscntItmzrID    = CS.PropertyDesc.DiscountItemizers.IndexToId(miDtl.DscntItmzrIndex);            
            miDtl.SvcChgItmzrID   = CS.PropertyDesc.ServiceChargeItemizers.IndexToId(miDtl.SvcChgItmzrIndex);
        }
        internal static void SetCustomLevels(MenuItemInstanceData miData, CheckSession CS)
        {
            miData.CustomLevels = new CustomLevelStateList();

            // Only custom menu levels are recorded, each with whichever level is active in this
            // session right now.
            foreach (DbMenuLevel menuLevel in CS.TransState.RvcMenuLevels.MenuLevels)
                if (menuLevel.MenuLevelType == MenuLevelType.Custom)
                {
                    int activeMenuLevel = CS.GetActiveMenuLevel(menuLevel.ObjectNumber);
                    miData.CustomLevels.Add(menuLevel.ObjectNumber, activeMenuLevel);
                }
        }

        #region (ItemRelated)

        #region (Extensibility Context Handling)

        /// <summary>
        /// Raises one of the extenbility events that are tasked with adjusting properties of potential menu items before they are added to the check
        /// after which there is still a chance the item will be cancelled.
        /// </summary>
        /// <param name="args">derived from EventMonitorArgs</param>
        /// <returns></returns>
        private bool RaiseEvent(EventMonitorArgs args)
        {
            bool retVal = true;

            if(args != null)
            {
                Log("Running event: {0} ({1})", args.EventID, args.EventName);

                // Selected-item events go through RaiseEvent; menu item events go through the
                // preview path. Any other argument type is only logged and counts as success.
                if (args is OpsSelectedItemCompleteQueryEventArgs || args is OpsSelectedItemChangedEventArgs)
                {
                    if (!OP.RaiseEvent(args))
                    {
                        OpsLogger.LogAlways("MI Event Name=" + args.Name +
                             " Script Failed");
                        retVal = false;
                    }
                }
                else if (args is OpsMenuItemEventArgs)
                {
                    OpsMenuItemEventArgs mi = args as OpsMenuItemEventArgs;
                    if (!OP.RaisePreviewEvents(args))
                    {
                        OpsLogger.LogAlways("MI Event Name=" + args.Name + " Count=" + mi.Count +
                             " Total=" + mi.Total + " Script Failed");
                        retVal = false;
                    }
                }

                Log("Event complete: {0} ({1})", args.EventID, args.EventName);
            }

            return retVal;
        }


        private CommandResult RaisePreviewEvent(MenuItemInstanceData miData, out OpsMenuItemEventArgs eventArgs)
        {
            eventArgs = new OpsMenuItemEventArgs(miData, false, OP.ExtensibilityDataStore);

            if (!OP.RaisePreviewEvents(eventArgs))
            {
                OpsLogger.LogAlways("MI Event Name=" + eventArgs.Name + " Count=" + eventArgs.Count +
                     " Total=" + eventArgs.Total + " Cancelled by Script");
                return CommandResult.Cancelled;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// An extensibility hook that is tasked with taking actions after an item has already been added to the check. The item will be
        /// updated with changes to its properties based on the output of the script but the script itself will not cancel the item.
        /// </summary>
        /// <param name="miData"></param>
        /// <param name="miDetail"></param>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        private CommandResult ExtMenuItemEvent(MenuItemInstanceData miData, DbMenuItemDetail miDetail, OpsMenuItemEventArgs eventArgs)
        {
            if (eventArgs == null)
                eventArgs = new OpsMenuItemEventArgs(miData, false, OP.ExtensibilityDataStore);
            // SetEvent is called on every path. A null detail marks the event as cancelled, but
            // scripts are still raised.
            eventArgs.SetEvent();

            if (miDetail == null)
                eventArgs.SetCancelledEvent();
            else
                //DetailLink of the parent detail for  parent MI, the condiment detail link for an item condiment, 
                //and zero for an MI condiment, a combo item or an openity with condiments.
                eventArgs.DetailLink = miDetail.DetailLink;

            // A failed script does not undo the item, because it has already been added.
            // AddItemToCheck also ignores this result.
            if (!RaiseEvent(eventArgs))
            {
                OpsLogger.LogAlways("MI Event Name=" + eventArgs.Name + " Count=" + eventArgs.Count +
                     " Total=" + eventArgs.Total + " Cancelled by Script");
                return CommandResult.Cancelled;
            }

            // The script's return context is attached to the detail only when a detail exists.
            if (miDetail != null)
                CS.AddExtensibilityOrReferenceDetail(eventArgs.ReturnContext, OP, miDetail, true);

            return CommandResult.Success;
        }
        /// <summary>
        /// An extensibility hook that informs scripts about a selected item change
        /// </summary>
        /// <returns></returns>
        private CommandResult ExtSelectedItemChanged()
        {
            OpsSelectedItemChangedEventArgs eventArgs = new OpsSelectedItemChangedEventArgs();
            // The result is ignored, so a failing script never blocks a selection change.
            RaiseEvent(eventArgs);

            return CommandResult.Success;
        }
        #endregion

        /// <summary>
        /// Adds an item to the check.
        /// </summary>
        /// <param name="miData"></param>
        /// <param name="eventArgs"></param>
        /// <returns></returns>
        private CommandResult AddItemToCheck(MenuItemInstanceData miData, out DbMenuItemDetail miDetail, OpsMenuItemEventArgs eventArgs)
        {
            Log("Adding item to check");

            miDetail = null;

            CommandResult cmdResult;
            // For a condiment, OkToChangeCurrentItem must allow changing the current parent before
            // anything is built.
            if (miData.MiClass.Cndmnt == true)
            {
                cmdResult = OkToChangeCurrentItem();
                if (cmdResult.IsFailed)
                    return cmdResult;
            }

            if (miData.FamGrpID == 0)
                return new CommandResult(EErrorIds.UNKNOWN_FAMILY_GROUP);
            if (miData.MajGrpID == 0)
                return new CommandResult(EErrorIds.UNKNOWN_MAJOR_GROUP);

            bool bVoid = miData.Void;

            // A return flips the void sign, so a voided return adds positive amounts again.
            if (miData.Return == true)
                bVoid = !bVoid;

            // When an anonymous or switched parent is being replaced, a void parent is not
            // negated, because it takes over the existing parent's place.
            if (!miData.MiClass.Cndmnt)
                bVoid = bVoid && !ReplacingExistingParent();

            if (bVoid == true)
            {
                // Count, total and numerator are negated together so that fractional counts keep
                // the same sign as the count.
                miData.Count = -miData.Count;
                miData.Total = -miData.Total;
                miData.Numerator = -miData.Numerator;
            }

            miDetail = CreateMenuItemDetail(miData);

            miDetail.SkuEntry = m_Parameters.IsSku;
            miDetail.BarcodeEntry = m_Parameters.Barcode != null;
            miDetail.ManEntered = m_Parameters.ManuallyEntered;
            if (miDetail.BarcodeEntry)
                miDetail.barcode = m_Parameters.Barcode.Code;

            SetHoldState(miDetail);

            miDetail.isWasteItem = CS.GuestCheck.IsWasteActive;
            miDetail.disablePriceForWasteCheck = CS.RvcParm.Format.DisablePriceDataForWasteCheck;
            
            // Only parent items prompt for a waste reason. Condiments inherit the parent's
            // ReasonID in the else branch, which needs m_ParentMiDetail to be set.
            if                                     (CS.GuestCheck.IsWasteActive && !miData.MiClass.Cndmnt)
            {
                SelectionRequest req = DeclareWaste.GetWasteReasonCode(OP, DS, CS.GuestCheck.RevenueCenterID);
                // With no reason selected the add is cancelled, and no detail reaches the check.
                if (req.SelectedEntry == null)
                {
                    cmdResult = CommandResult.Cancelled;
                    return cmdResult;
                }
                else
                {
                    DbReferenceDetail rptVar = new DbReferenceDetail();
                    rptVar.Descriptor = "[" + req.SelectedEntry.Name.ToString() + "]";
                    rptVar.DetailType = DtlType.REF_WASTE;
                    CheckDetailItem rdi = miDetail;
                    OP.CheckSession.GuestCheck.Detail.AddReference(rdi, rptVar);
                    rdi.ReasonID = (int)req.SelectedEntry.ID;
                }
            }
            else if (CS.GuestCheck.IsWasteActive)
                miDetail.ReasonID = m_ParentMiDetail.ReasonID;

            //After prompt logic
            if (CS.GuestCheck.TF_BEVERAGE_PROMPTED && miData.MiClass.BeverageItem)
                miDetail.BvgAftPrompt = true;

            miDetail.CountManuallyEntered = m_CountSpecification.HadEntry;
            // Example: a 0.50 surcharge with an entered count of 3 becomes 1.50. The surcharge is
            // scaled here only by the count that was keyed in.
            if (m_CountSpecification.HadEntry == true)
                //We don't want to include the counts with the surcharges
                //Any surcharges that were reduced by a modifier price multiplier will be reduced, but not further reduced by the count.
                miDetail.Surcharge = miDetail.Surcharge * m_CountSpecification.Value;

            miDetail.Void = miData.Void;
            miDetail.Return = miData.Return;
            miDetail.AuthEmployeeID = m_AuthEmployeeId;

            if (m_VoidReason != null)
            {
                miDetail.VoidReasonID = m_VoidReason.VoidReasonID;
                miDetail.VoidReasonIndex = m_VoidReason.VoidReasonIndex;
            }
            // This is reset before the add so that a condiment merged into an existing item can
            // set it, which decides CurrentChildItem below.
            m_ReusedExistingItem = false;

            CS.ComboMeal.InsertMenuInformationIntoDtl(m_Parameters, miDetail, miData, m_ParentMiDetail);
            miDetail.SetExpandedName(OP.CurrentLangId,
                                     CS.RvcDesc,
                                     CS.RvcConfig,
                                     DS,
                                     miDetail.Name2OnTs,
                                     miDetail.Name3OnTs);

            if (miData.MiClass.Cndmnt)
                cmdResult = AddCondimentToCheck(miDetail);
            else if (miDetail.ComboMealGroupNumber != 0)
            {
                cmdResult = CS.ComboMeal.AddComboSideToCheck(miDetail, miData, this);
                // The cached prefix is cleared after parents and combo sides, but kept for
                // condiments, so it can go on to the next condiment.
                CS.CachedPrefix = null;
            }
            else
            {
                cmdResult = AddParentToCheck(miDetail);
                CS.CachedPrefix = null;
            }

            if (cmdResult.IsFailed)
                return cmdResult;

            if (!StringUtils.IsBlank(miData.Reference))
            {
                CS.GuestCheck.CreateAndAddNewReference(miDetail, miData.Reference);
                CS.SortedDetail.ParentChanged(miDetail);
            }

            //Add KDS data to the check item
            CS.KdsState.Update(miDetail, MICompleteness.IsItemComplete(OP, miDetail.GetTopLevelParent() as DbMenuItemDetail, true).IsSuccess);

            if (m_Parameters.NluNumber != 0)
            {
                CS.GuestCheck.CreateAndAddNewReference(miDetail, m_Parameters.NluNumber.ToString());
                CS.SortedDetail.ParentChanged(miDetail);
            }

            //Set the total to 0.00 on a waste check when price data is disabled for waste checks
            if (CS.GuestCheck.IsWasteActive && CS.RvcParm.Format.DisablePriceDataForWasteCheck)
                miDetail.Total = 0.00M;

            // For pickup checks, recalculating the totals must not reset the previous balance.
            CS.DoCalculateTotals = true;
            if (CS.GuestCheck.IsPickup)
                CS.GuestCheck.DoNotResetPreviousBalance = true;

            if (miDetail.Cndmnt)
            {
                if (!miDetail.IsComboMealAllowedCondiment)
                {
                    //Ensure only top level detail link is returned
                    if (m_ReusedExistingItem)
                        CS.CurrentChildItem = m_ReusedMiDetail.DetailLink;
                    else if (miDetail.DetailLink != 0)
                        CS.CurrentChildItem = miDetail.DetailLink;
                }
                else
                {
                    if (miDetail.DetailLink != 0)
                    {
                        CS.CurrentParentItem = miDetail.ParentDetailLink;
                        CS.CurrentChildItem = miDetail.DetailLink;
                    }
                }
            }
            else if (miDetail.IsComboMealMainOrSide)
            {
                CS.CurrentParentItem = miDetail.ParentDetailLink;
                CS.CurrentChildItem = miDetail.DetailLink;
            }
            else
            {
                CS.CurrentParentItem = miDetail.DetailLink;

                CS.CurrentChildItem = CS.CurrentParentItem;
            }

            // The total is captured so that a change made by a script during the post-add event
            // can be logged.
            decimal origTotal = miDetail.Total;
            ExtMenuItemEvent(miData, miDetail, eventArgs);
            if (miDetail.Total != origTotal)
                Log("Extensibility has changed the price of [{0}] from [{1}] to [{2}] in the OpsMenuItemEvent event", miDetail, origTotal, miDetail.Total);

            if (!m_Parameters.ComboMeal.AutogeneratedItem)
                OP.LastAction = new ActionMenuItem(OP.Text, miData.MiClass.Cndmnt, miDetail, miDetail.Name, CS.BaseCurrencyDp, OP.OpsNumberFormatInfo, true);

            Log("Item added to check");

            CS.ComboMeal.ProcessNewMenuItem(miDetail);
            return CommandResult.Success;
        }

        private void SetHoldState(DbMenuItemDetail miDetail)
        {
            //--------------------------------------------------------------------
            // Test to see if this is an item that should be placed on hold
            if ((CS.ComboMeal.State.State == COMBO_STATE.COMBO_ORDER_PENDING ||
                CS.ComboMeal.State.State == COMBO_STATE.COMBO_INACTIVE) &&
                 !miDetail.Cndmnt) //Check to make sure it isn't a condiment
            {
                //Is the item on this check set to prevent or allow holding and have you already selected an item,
                //if so hold can no longer be altered
                if (CS.TF_HOLD_ACTIVE && miDetail.PreventMenuItemsFromBeingHeld)
                {
                    //"Item can't be held
                    OP.ShowError(EErrorIds.ITEM_CANT_BE_HELD);
                    // The item is still added to the check; it is just not held.
                    return;
                }
                else
                    miDetail.SetItemHoldStatus(CS.TF_HOLD_ACTIVE);
            }
        }

        private DbMenuItemDetail CreateMenuItemDetail(MenuItemInstanceData miData)
        {
            DbMenuItemDetail miDetail = new DbMenuItemDetail(miData, CS.UwsDef.GetPrintOptionBits(miData.GetPrintClass(DS, OP.CurrentWsRvcId)));
            
            // A condiment that matches the parent's default set starts at its default settings
            // with the default count from that set.
            if (miData.MiClass.Cndmnt && m_ParentDefaultCondimentData.Contains(miDetail))
            {
                DbCondimentSetCondiment cnd = m_ParentDefaultCondimentData.FindDefaultCondimentEntry(miDetail);
                miDetail.IsDefault = true;
                miDetail.AtDefaultSettings = true;
                miDetail.ManualCondimentEntry = false;
                miDetail.DefaultCount = cnd.DefaultCount;
            }

            return miDetail;
        }

        /// <summary>
        /// Function will either switch the parent or add as the current new parent
        /// </summary>
        /// <param name="parentDetail"></param>
        /// <returns></returns>
        private CommandResult AddParentToCheck(DbMenuItemDetail parentDetail)
        {
            CommandResult cmdResult;

            if (LogEnabled)
            {
                StringBuilder logMsg = new StringBuilder();
                logMsg.Append("Adding parent to check: ");
                logMsg.Append("m_SwitchingParent " + m_SwitchingParent.ToString());
                if (m_ParentMiDetail != null)
                    logMsg.Append(", parent IsAnonymousItem " + m_ParentMiClass.IsAnonymousItem.ToString());
                else
                    logMsg.Append(", no parent ");

                Log(logMsg.ToString());
            }
            // A placeholder parent, meaning an anonymous item or a switch in progress, is replaced
            // in place so its condiments move to the new parent.
            if (ReplacingExistingParent())
            {
                // Must switch out the current "empty" parent
                if (m_ParentMiDetail.PrevRnd && !CS.RvcParm.Confirm.AllowPrevRoundChanges)
                    return new CommandResult(EErrorIds.CONDIMENTS_ARE_FROM_PREV_ROUND);

                // Checking the condiments first to make sure that they are allowed
                // before the parent is added.
                cmdResult = CheckIfCondimentsOkForParent(m_ParentMiDetail);
                // The condiments are checked before the replacement, because afterwards the old
                // parent is no longer on the check.
                if (cmdResult.IsFailed)
                    return cmdResult;

                // The detail is reassigned because moving it to the current round can give back a
                // different detail object.
                m_ParentMiDetail = MoveToCurrentRoundIfNecessary(m_ParentMiDetail);

                //Replace the parent but retain the condiments and timing link              
                CS.GuestCheck.ReplaceParentItem(m_ParentMiDetail, parentDetail, true);

                //Recalculate the default condiments for the new modifier if there was a default count change for the modifier
                int diffCount = parentDetail.SalesCount - m_ParentMiDetail.SalesCount;

                //Update default condiment quantities and take into account any count changes
                cmdResult = UpdateCondimentCountsForParent(parentDetail, diffCount); 

                if (cmdResult.IsFailed)
                    return cmdResult;

                //Merge any defaults that are on the new item but not on the existing item (don't merge the count)
                cmdResult = MergeWithDefaultCondiments(parentDetail); 
                if (cmdResult.IsFailed)
                    return cmdResult;

                // The replaced parent keeps its old position, so the detail has to be re-sorted.
                CS.DoSortCheckDetail = true;
            }
            else
            {
                cmdResult = AddItemToDetail(parentDetail, out cmdResult);
                if (cmdResult.IsFailed)
                    return cmdResult;
            }

            return CommandResult.Success;
        }

        private CommandResult AddItemToDetail(DbMenuItemDetail parentDetail, out CommandResult result)
        {
            // The tax mask is applied before the item is added, so the check never holds the item
            // without its serving-period taxes.
            CS.CurrentServingPeriod.ApplyTaxMask(parentDetail);

            //Add the main item to the check
            CS.GuestCheck.AddNewParentItem(parentDetail);

            //If the item is autogenerated by the combo meal process we don't want to accidentally add it to the check. 
            //Allow the properties to pass to ComboMealHandler where it will look for the autogenerated item in the active combo state.
            if (!m_Parameters.ComboMeal.AutogeneratedItem || !parentDetail.IsComboMealParent)
            {
                Log("Adding item to sorted detail");
                CS.SortedDetail.AddParent(parentDetail, CS.BaseCurrencyDp);
                Log("Item added to sorted detail");
            }
                   
            // The defaults come from the current m_MiData definition, not from parentDetail.
            Elmetor.PosCore.DataStore.DbRecords.DefaultCondimentData defaultCondimentData = DS.ReadDefaultCondimentData(OP.CurrentWsRvcId, m_MiData.MiDefinition);

            result = AddDefaultCondiments(m_MiData.MiDefinition, parentDetail, defaultCondimentData);
            if (result.IsFailed)
                return result;

            return CommandResult.Success;
        }

        private bool ReplacingExistingParent()
        {
            // An anonymous parent on the check is always treated as a placeholder to replace, even
            // when no switch was asked for.
            if (m_SwitchingParent ||
               (m_ParentMiDetail != null && m_ParentMiClass.IsAnonymousItem))
                return true;

            return false;
        }

        //This function checks that none of the current condiments are too many for a specific parent
        //Also checks to make sure the condiments are eligabile specified by any price sets or KeyboardTypes
        private CommandResult CheckIfCondimentsOkForParent(DbMenuItemDetail parentDetail)
        {
            Log("Checking if current condiments ok for parent");

            //Check to make sure that the condiments added are valid, specified by price sets and keyboard groups
            CommandResult cmdResult;
            foreach (DbMenuItemDetail condiment in parentDetail.Condiments)
            {
                // The first condiment that is not allowed stops the check, and its failure is
                // returned unchanged.
                cmdResult = m_ParentCondimentsSage.CheckAllowedCondimentValidForParent(condiment);
                if (!cmdResult.IsSuccess)
                    return cmdResult;
                if (LogEnabled)
                    Log("   Condiment {0} is ok", Format(condiment));
            }

            return CommandResult.Success;
        }
    }
    #endregion
}
