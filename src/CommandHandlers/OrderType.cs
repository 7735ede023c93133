/*
 * Handles the order type command. The pressed number, from 1 to 32, picks an order type from the
 * revenue center parameters. GetConfirmation applies the check's blocking rules and operator
 * prompts, and a preview event lets listeners cancel. OrderTypeBusinessLogic then performs the
 * change by calling back into this class through IOrderTypeGlobals. ChangeOrderType swaps the type
 * on the guest check, re-quotes fulfillment when an order method is involved, runs auto combo
 * recognition and refreshes KDS state, and CalculateTotalsSetLastAction recomputes totals. The
 * target number is kept in newOrderTypeNumber across these calls, so RunCommand sets it before
 * anything reads it.
 */
namespace Elmetor.Ops.CommandHandlers
{
    using Elmetor.PosCore.Extensibility.Ops;
    using System;
    using System.Collections.Generic;

    using Elmetor.Ops.ComboMeal;
    using Elmetor.Ops.OpsText;
    using Elmetor.PosCore.Checks;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using static Elmetor.PosCore.FulfillmentOrderTypes.CommonFulfillmentUtils;
    using static Elmetor.PosCore.Printing.KdsDom;
    using Elmetor.PosCore.Text;
    using EMC.Data.Constants;

    internal class OrderType : CommandHandlerBase, IOrderTypeGlobals
    {
        /// <summary>
        /// Index of the requested order type. RunCommand sets it first, and GetConfirmation,
        /// CalculateTotalsSetLastAction and the events read it.
        /// </summary>
        private short newOrderTypeNumber;
        public static List<int> list;

        /// <summary>
        /// Lets the command run with no open check; in that case GetConfirmation applies none of
        /// its check rules.
        /// </summary>
        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        #region Validation

        /// <summary>
        /// Rejects command numbers outside 1 to 32 with OrderTypeInvalid, so the cast to short in
        /// RunCommand cannot overflow.
        /// </summary>
        protected override CommandResult ValidateCommandNumber() => this.ValidateNumberRange(1L, 32L, EErrorIds.OrderTypeInvalid);

        protected override CommandResult AllowCommand()
        {
            // With an active check, the transaction must be fully started and idle; with none, a
            // cashier must be active. Credit card posting blocks the command in both cases.
            return CS.GuestCheck.CheckTransactionIsActive ? TestState(CommandHandlerBase.TestTransFullyStartedAndIdle | CommandHandlerBase.TestNotCreditCardPosting)
                                                           : TestState(CommandHandlerBase.TestCashierActive | CommandHandlerBase.TestNotCreditCardPosting);
        }

        #endregion Validation

        protected override CommandResult RunCommand()
        {
            this.newOrderTypeNumber = (short)this.InitiatingCommand.Number;
            // A failed or cancelled confirmation returns before any event is raised or the check
            // is changed.
            CommandResult confirmation = this.GetConfirmation();
            if (confirmation.IsFailed)
            {
                return confirmation;
            }

            var _event = new OpsOrderTypeChangedEventArgs(this.newOrderTypeNumber);
            _event.SetPreviewEvent();

            // Preview listeners can veto the change; returning Cancelled here leaves the check
            // untouched.
            if (!this.OP.RaisePreviewEvents(_event))
            {
                return CommandResult.Cancelled;
            }

            // GetByIndex can yield null for an unconfigured slot; OrderTypeBusinessLogic reports
            // that as OrderTypeInvalid.
            var businessLogic = new OrderTypeBusinessLogic(CS.RvcParm.OrderTypes.GetByIndex(this.newOrderTypeNumber), this);
            confirmation = businessLogic.RunOrderType();

            if (confirmation.IsSuccess)
            {
                // The same args object is switched from preview to final form, so listeners see
                // the same order type number in both events.
                _event.SetEvent();
                this.OP.RaiseEvent(_event);
            }

            // This is set whether or not the change succeeded.
            CS.DoSortCheckDetail = true;
            return confirmation;
        }

        protected override void PostCommand()
        {
            // For an open delivery/takeout check, the cached DTO info is rewritten from the guest
            // check after the command runs.
            if(OP.OpsContext.DTOCheckActive)
            {
                OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.SetAllFields(CS.GuestCheck);
            }
        }

        /// <summary>
        /// Rules apply only when a check is open and its order type is active; otherwise the result
        /// is Success. An unconfigured target slot also returns Success here, so the business logic
        /// can report it as invalid.
        /// </summary>
        private CommandResult GetConfirmation()
        {
            if (this.OP.CheckTransactionIsActive && CS.GuestCheck.TF_ORDR_TYPE_ACTIVE)
            {
                if (CS.GuestCheck.OrderType.OrdTypeIndex != this.newOrderTypeNumber)
                {
                    if (CS.RvcParm.OrderTypes.GetByIndex(this.newOrderTypeNumber) == null)
                    {
                        return CommandResult.Success;
                    }

                    // Despite the variable name, this reads the database record of the requested
                    // order type; its name fills the prompts below.
                    DbOrderType oldOrderType = DS.ReadOrderTypeByID(CS.RvcParm.OrderTypes.GetByIndex(this.newOrderTypeNumber).OrdTypeID);

                    ITranslatableString oldOrderTypeName = new FixedString(string.Empty);
                    if (oldOrderType != null)
                    {
                        oldOrderTypeName = oldOrderType.Name;
                    }

                    var emptyCheckError = string.Empty;

                    if(CS.GuestCheck.IsDTOCheck) {
                        // The DTO check is looked up by the guest check GUID. A check missing from
                        // the master list skips all prompts.
                        var dtoCheck = OP.OpsContext.DeliveryTakeoutInfo.FetchDtoCheckFromMasterList(CS.GuestCheck.Guid.ToString());

                        if(dtoCheck is null) {
                            return CommandResult.Success;
                        } else {
                            // A confirmed DTO check whose order status ID is 50 or more cannot
                            // change type. The error shows the status as its ProductionEvent enum
                            // name.
                            if (CS.GuestCheck.IsConfirmed && dtoCheck.CheckSummaryData.OrderStatusID >= 50) {
                                this.OP.ShowError(EErrorIds.CannotChangeOrderType, Enum.GetName(typeof(ProductionEvent), dtoCheck.CheckSummaryData.OrderStatusID));
                                return CommandResult.Cancelled;
                            } else if (CS.GuestCheck.IsTakeoutCheck) {
                                if (CS.RvcParm.OrderTypes.GetByIndex(this.newOrderTypeNumber).OrderMethodObjectNumber == (int)EMC.Data.Constants.DTOMethod.Takeout) {
                                    if (!this.OP.AskQuestion(EConfirmIds.ReTransmitChangeTypeConfirmationCarryout, oldOrderTypeName)) {
                                        return CommandResult.Cancelled;
                                    }
                                } else {
                                    if (!this.OP.AskQuestion(EConfirmIds.ReTransmitChangeTypeConfirmationDelivery, oldOrderTypeName)) {
                                        return CommandResult.Cancelled;
                                    }
                                }
                            } else {
                                if (!this.OP.AskQuestion(EConfirmIds.ReTransmitChangeTypeConfirmation, oldOrderTypeName)) {
                                    return CommandResult.Cancelled;
                                }
                            }
                        }
                    } else {
                        // Ensure that no items have "Exempt inclusive tax" enabled prior to switching to an order type that has "Exempt inclusive tax" enabled.
                        if (CS.GuestCheck.OrderType.ExemptInclusiveTax && !CS.RvcParm.OrderTypes.GetByIndex(this.newOrderTypeNumber).ExemptInclusiveTax && CS.GuestCheck.HasAnyInclusiveTaxExemptedItems())
                        {
                            // Leaving an exempting order type while exempted items remain is a
                            // hard stop. The opposite move below only asks, and only after its tax
                            // conditions hold, since AskQuestion is last in the && chain.
                            this.OP.ShowError(EErrorIds.CannotChangeOrderTypeWithExemptInclusiveTax);
                            return CommandResult.Cancelled;
                        }
                        // Ensure that no items have "Inclusive Tax Exempt" disabled prior to switch to an order type that has "Exempt inclusive tax" disabled.
                        else if (!CS.GuestCheck.OrderType.ExemptInclusiveTax && CS.RvcParm.OrderTypes.GetByIndex(this.newOrderTypeNumber).ExemptInclusiveTax && CS.GuestCheck.HasAnyInclusiveTaxExemptedItems() && !this.OP.AskQuestion(EConfirmIds.ChangeOrderType, oldOrderTypeName))
                        {
                            return CommandResult.Cancelled;
                        }
                    }
                }
                else if (CS.GuestCheck.IsDTOCheck) {
                    // When changing the same order type for a DTO, no need to send to CAP, so return Cancelled without doing anything else
                    return CommandResult.Cancelled;
                }
            }
            
            // Reached when no check is open, the order type flag is inactive, or every rule above
            // passed.
            return CommandResult.Success;
        }

        #region Abstract Command Properties //AbstractCommand

        /// <summary>
        /// The change is journaled only when the check already had an active order type and the new
        /// one differs. Fulfillment re-quoting runs only with an open check and may throw
        /// CommandResultException after rolling back the type. That exception reaches
        /// OrderTypeBusinessLogic.RunOrderType.
        /// </summary>
        public void ChangeOrderType(RvcOrderType ot)
        {
            if (CS.GuestCheck.TF_ORDR_TYPE_ACTIVE && ot != null && CS.GuestCheck.OrderType != ot)
            {
                this.OP.Journal.LogOrderTypeChangeJournal(CS.GuestCheck, CS.GuestCheck.OrderType, ot);
            }

            // Captured before the check changes, because ChangeFulfillmentMethod needs the old
            // type to compare order methods and to roll back.
            var prevOrderType = CS.GuestCheck.OrderType;
            CS.GuestCheck.ChangeOrderType(ot);

            if(OP.CheckTransactionIsActive) ChangeFulfillmentMethod(prevOrderType, ot);

            // Auto combo recognition runs after the type change, with confirmation required and
            // meal choices shown.
            if (ot.AutoComboRecognition)
            {
                var autoCombo = new AutoComboRecognition(this.OP)
                {
                    ConfirmationRequired = true,
                    ShowMealChoices = true
                };

                autoCombo.Execute();
            }

            // KDS entries are updated last, after the type and any combo changes are on the check.
            this.FormatSubOrderInfo();
        }

        /// <summary>
        /// Re-quotes only when the old or new type has an order method number above 0. For delivery
        /// checks, a requested pickup time takes priority over a quoted one. The delivery time
        /// becomes pickup plus promised minutes: pickup 18:00 with 25 promised minutes gives 18:25.
        /// If the quote call fails, delivery equals pickup. ProcessFulfillmentMethodChange runs in
        /// every case that does not throw.
        /// </summary>
        private void ChangeFulfillmentMethod(RvcOrderType prevOrderType, RvcOrderType newOrderType) {

            if(CS.GuestCheck.OrderType.OrderMethodObjectNumber > 0 || prevOrderType.OrderMethodObjectNumber > 0) {

                if(CS.GuestCheck.IsDeliveryCheck) {

                    if(CS.GuestCheck.RequestedPickupDateTime != DateTime.MinValue) {

                        int promisedTime = 0;
                        DTODeliveryQuoteType quoteType = 0;
                        int reEnteredTime = 0;

                        // Only a user-entered quote passes its time as the re-entered value; other
                        // quote types pass 0.
                        if(CS.GuestCheck.DeliveryQuoteType == DTODeliveryQuoteType.UserEntered) {
                            reEnteredTime = CS.GuestCheck.DeliveryQuoteTime;
                        }

                        var result = new CommandResult(GetDTODeliveryQuoteTimeAndFee(CS.GuestCheck.OrderMethod, 
                                                                    false, 
                                                                    reEnteredTime,
                                                                    out promisedTime,
                                                                    out quoteType, 
                                                                    OP.EmplSession, 
                                                                    OP.GetNumberFromUser, 
                                                                    OP.AskYesNoCancelQuestionRetInt));

                        if(result.IsSuccess) {
                            CS.GuestCheck.RequestedDeliveryDateTime = CS.GuestCheck.RequestedPickupDateTime.AddMinutes(promisedTime);
                        } else {
                            CS.GuestCheck.RequestedDeliveryDateTime = CS.GuestCheck.RequestedPickupDateTime;
                        }
                    } else if(CS.GuestCheck.QuotedPickupDateTime != DateTime.MinValue) {

                        int promisedTime = 0;
                        DTODeliveryQuoteType quoteType = 0;
                        int reEnteredTime = 0;

                        if(CS.GuestCheck.DeliveryQuoteType == DTODeliveryQuoteType.UserEntered) {
                            reEnteredTime = CS.GuestCheck.DeliveryQuoteTime;
                        }

                        var result = new CommandResult(GetDTODeliveryQuoteTimeAndFee(CS.GuestCheck.OrderMethod, 
                                                                    false, 
                                                                    reEnteredTime,
                                                                    out promisedTime,
                                                                    out quoteType, 
                                                                    OP.EmplSession, 
                                                                    OP.GetNumberFromUser, 
                                                                    OP.AskYesNoCancelQuestionRetInt));

                        if(result.IsSuccess) {
                            // The quoted delivery time is built from the local quoted pickup time,
                            // unlike the requested branch, which uses RequestedPickupDateTime
                            // directly.
                            CS.GuestCheck.QuotedDeliveryDateTime = CS.GuestCheck.QuotedPickupDateTimeLocal.AddMinutes(promisedTime);
                        } else {
                            CS.GuestCheck.QuotedDeliveryDateTime = CS.GuestCheck.QuotedPickupDateTimeLocal;
                        }
                    }
                }

                var prevOrderConfirmedDateTime = CS.GuestCheck.OrderConfirmedDateTime;
                // Cleared before RefreshQuote and put back only if the quote fails; on success it
                // stays MinValue.
                CS.GuestCheck.OrderConfirmedDateTime = DateTime.MinValue;
                var quote = RefreshQuote();

                if(quote.IsFailed)
                {
                    var newOrderTypeData = DS.ReadOrderTypeByID(newOrderType.OrdTypeID);
                    if(newOrderTypeData != null)
                    {
                        // The parameters are the new type's name in the current language and the
                        // quote's formatted text, or an empty FixedString when the quote result
                        // has no ID.
                        object[] parameters = { newOrderTypeData.Name.GetText(OP.CurrentLangId), !quote.HasId ? new FixedString(string.Empty) : quote.Format() };
                        quote = new CommandResult(EErrorIds.ChangeOrderTypeRestriction, (object)parameters);
                    }

                    // Restores the order type and confirmed time before throwing. RunOrderType
                    // returns the thrown result as the command's result.
                    CS.GuestCheck.ChangeOrderType(prevOrderType);
                    CS.GuestCheck.OrderConfirmedDateTime = prevOrderConfirmedDateTime;

                    throw new CommandResultException(quote);
                }
            }

            // Receives the previous order method number so the check can handle the change from
            // the old fulfillment method.
            CS.GuestCheck.ProcessFulfillmentMethodChange(prevOrderType.OrderMethodObjectNumber);
        }

        /// <summary>
        /// Walks the flattened menu item list, so nested items are included, and updates KDS state
        /// for each item that is not a condiment.
        /// </summary>
        private void FormatSubOrderInfo()
        {
            foreach (var d in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
            {
                if (!(d as DbMenuItemDetail).IsACondiment)                     // Update KDS only menu item detail
                {
                    CS.KdsState.Update(d as DbMenuItemDetail);
                }
            }
        }

        /// <summary>
        /// Totals work runs only while a check transaction is active. The last-action text is
        /// always set, using the property-level name for the order type number.
        /// </summary>
        public void CalculateTotalsSetLastAction()
        {
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                if (CS.RvcParm.Confirm.OrderTypeSubttl)  // Last round is flagged as accessing restricted functions: void requires authorization
                {
                    foreach (var d in CS.GuestCheck.Detail.GetActiveCurrentRoundParentList())
                    {
                        d.VoidRequiresPreviousRoundVoidPrivilege = true;
                    }
                }

                CS.GuestCheck.CalculateTotals(CS.CurrencyParm, CS.TaxParm);
                
                if (!CS.TaxParm.EnableCanadaGst && CS.TaxParm.TaxOpAddOn)
                {
                    // Runs only for add-on tax operation with Canadian GST off, and only after
                    // CalculateTotals.
                    this.RecalculateDiscountInclusiveTaxes(CS.GuestCheck);
                }

                UpdateOrderStatus(CS);
            }

            this.OP.LastAction = new Elmetor.Ops.State.ActionSetOrderType(this.OP.Text, CS.PropertyParm.OrderTypes.GetName(this.newOrderTypeNumber));
        }

        /// <summary>
        /// Each of the 64 tax slots is checked, and slot index i maps to bit i + 1 in the check,
        /// discount and item tax masks, so slot 0 is bit 1. A tax counts only when it is inclusive,
        /// active on the check, enabled on the discount and enabled on the allocated item. Matching
        /// taxes on the allocation total are summed.
        /// </summary>
        public void RecalculateDiscountInclusiveTaxes(GuestCheck GC)
        {
            foreach (var ad in GC.Detail.GetActiveDiscountList())
            {
                foreach (var da in ad.DiscAllocations)
                {
                    // Resetting first means an allocation that matches no tax ends with zero tax
                    // and IncludesMenuItemTax false.
                    da.InclusiveTax = Decimal.Zero;
                    da.IncludesMenuItemTax = false;

                    for (int i = 0; i < 64; i++)
                    {
                        var taxDef = CS.TaxParm.Taxes.TaxRate[i];
                        if (taxDef.IsInclusiveTax && GC.TaxRateActive(i + 1) && ad.Taxes.CheckBit(i + 1) &&
                            // Confirm that the allocation item is subject to this inclusive tax 
                            // (the tax could have been set to 'Active' without any items subjected to that tax)
                            GC.Detail.GetItemFromDetailLink(da.MenuItemDetailLink) is DbMenuItemDetail item && item.TaxEnabled.CheckBit(i + 1))
                        {
                            da.InclusiveTax += TaxCalc.TaxAlg(da.Total, taxDef, CS.TaxParm, CS.BaseCurrencyDp);
                            da.IncludesMenuItemTax = da.InclusiveTax != Decimal.Zero;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Despite its name, returns the revenue center's order type subtotal confirm option;
        /// RunOrderType uses it to decide whether to set TF_NO_CNCL_STTL.
        /// </summary>
        public bool DontDisplaySubTotalIfOrderTypeInActive
        {
            get { return CS.RvcParm.Confirm.OrderTypeSubttl; }
        }

        /// <summary>
        /// Passes straight through to the shared CS flag.
        /// </summary>
        public bool TF_NO_CNCL_STTL
        {
            get { return CS.TF_NO_CNCL_STTL;  }
            set { CS.TF_NO_CNCL_STTL = value; }
        }

        public bool CheckEmployeeTransAuth(TransactionPrivileges privilege, EAuthorizationIds authId)
        {
            return OP.CheckEmployeeTransAuth(privilege, authId);
        }
        
        #endregion  Abstract Command Abstract
    }
}
