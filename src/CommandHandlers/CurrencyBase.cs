/*
 * Shared steps for the currency commands. Subclasses call ReadCurrencyInformation first; it fills
 * the session's CurrConv with the currency instance, the currency and a conversion rate for the
 * command number. The conversion, display and cash-drawer methods all read those CurrConv fields,
 * so that read must succeed before they run. ConvertForeignAmount takes a foreign amount, derives
 * the matching base amount, shows both, and ends in SetCurrencyConversionState, which marks the
 * line when a check is open.
 */
using System;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.Ops.Operations.Check;
using Elmetor.Ops.Operations;

namespace Elmetor.Ops.CommandHandlers
{
    internal class CurrencyBase : CommandHandlerBase
    {
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        protected override bool AllowedWithNoTransaction()
        {
            return true;
        }

        /// <summary>
        /// Only command numbers 1 through 30 are accepted; any other number fails with the
        /// currency-not-found error before any currency table is read.
        /// </summary>
        protected override CommandResult ValidateCommandNumber()
        {
            return ValidateNumberRange(1, 30, OpsText.EErrorIds.CURRENCYNOTFOUND);
        }

        protected override CommandResult AllowCommand()
        {
            // With no check open the command is allowed outright, so a conversion can be shown
            // before a check starts; with one open, the transaction must be fully started and
            // idle.
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                CommandResult retResult = TestState(TestTransFullyStartedAndIdle);
                if (retResult.IsFailed)
                {
                    return retResult;
                }
            }

            return CommandResult.Success;
        }

        protected CommandResult ReadCurrencyInformation()
        {
            // The command number, already limited to 1 through 30, serves directly as the index of
            // the currency instance to read.
            int currencyIndex = (int)InitiatingCommand.Number;
            CS.CurrConv.CurrencyInstance = DS.ReadCurrencyInstanceByIndex(currencyIndex);
            if (CS.CurrConv.CurrencyInstance == null)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDCURRENCYINFORMATION);
            }

            CS.CurrConv.Currency = DS.ReadCurrencyByID(CS.CurrConv.CurrencyInstance.CurrencyID);
            if (CS.CurrConv.Currency == null)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDCURRENCYINFORMATION);
            }

            // Read the necessary conversion rates
            CS.CurrConv.Conversion = DS.ReadCurrencyConversion(CS.CurrencyParm.CurrencyID, CS.CurrConv.Currency.CurrencyID);
            // When no rate is stored from the base currency to the foreign one, the reverse pair
            // is tried; the read fails only when neither direction exists.
            if (CS.CurrConv.Conversion == null)
            {
                CS.CurrConv.Conversion = DS.ReadCurrencyConversion(CS.CurrConv.Currency.CurrencyID, CS.CurrencyParm.CurrencyID);
            }

            if (CS.CurrConv.Conversion == null)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDCURRENCYINFORMATION);
            }

            // Blow up in case the user tries to set the conversion rate to zero!!!
            if (CS.CurrConv.Conversion.Rate == 0)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDCONVERSIONRATE);
            }

            return CommandResult.Success;
        }

        protected CommandResult ConvertForeignAmount()
        {
            CommandResult retResult;

            // The cash drawer restriction is tested before any prompt, so a blocked configuration
            // never asks the user for an amount.
            retResult = CheckCashManagament();
            if (retResult.IsFailed)
            {
                return retResult;
            }

            // The foreign currency's scale factor is passed as its precision, and the ref argument
            // lets the call write the entered value straight into CurrConv.ForeignAmount.
            retResult = OP.GetAmountFromKeyboardAreaOrUser(KeyboardData,
                                                           OpsText.ETitlesIds.CURRENCYCONVERTER,
                                                           CS.CurrConv.Currency.Name,
                                                           CS.CurrConv.Currency.ScaleFactor,
                                                           false,
                                                           ref CS.CurrConv.ForeignAmount);
            if (retResult.IsFailed)
            {
                return retResult;
            }
            // A zero amount is refused here; a failed or cancelled entry has already returned
            // above.
            if (CS.CurrConv.ForeignAmount == 0)
            {
                return new CommandResult(OpsText.EErrorIds.INVALIDAMOUNT);
            }

            SetCurrencyConversionAmountsFromForeignAmount(CS, CS.CurrConv.ForeignAmount);

            DisplayConversion(OpsText.EPromptsIds.BASECURRENCYREQUEST, CS.CurrConv.ForeignAmount, CS.CurrConv.BaseCurrrencyAmount);

            // TF_CUR_CONVERTED is set only on this foreign-amount path; the total-due path in
            // Currency leaves it unchanged.
            CS.LineFlags.TF_CUR_CONVERTED = true;

            return SetCurrencyConversionState();
        }

        /// <summary>
        /// Static so that callers outside a handler can supply their own session. The base amount
        /// starts as the check's total due and is replaced by the converted entry only when the
        /// entered amount differs in magnitude from the total due converted to foreign. Example: if
        /// 10.00 base converts to 15.00 foreign, entering 15.00 or -15.00 keeps exactly 10.00,
        /// while entering 20.00 sets the base amount to 20.00 converted back.
        /// </summary>
        internal static void SetCurrencyConversionAmountsFromForeignAmount(CheckSession CS, decimal foreignAmount)
        {
            CS.CurrConv.ForeignAmount = foreignAmount;
            CS.CurrConv.BaseCurrrencyAmount = CS.GuestCheck.TotalDue;

            decimal convertedFromForeign = CS.ConvertCurrency(foreignAmount, false);
            decimal convertedFromBase = CS.ConvertCurrency(CS.GuestCheck.TotalDue, true);

            // If the amount entered by the user is different than the base currency that we are trying to 
            // use for conversion, don't use the entered amount
            if (Math.Abs(foreignAmount) != Math.Abs(convertedFromBase))
            {
                CS.CurrConv.BaseCurrrencyAmount = convertedFromForeign;
            }
        }

        /// <summary>
        /// Decimal places for amount1 come from the foreign currency's scale factor and those for
        /// amount2 from the base currency, so amount1 must be the foreign amount.
        /// </summary>
        protected void DisplayConversion(OpsText.EPromptsIds promptId, decimal amount1, decimal amount2)
        {
            DisplayConversion(OP, promptId, amount1, (int)CS.CurrConv.Currency.ScaleFactor, amount2, CS.BaseCurrencyDp);
        }

        /// <summary>
        /// Whatever the prompt, amount1 fills the foreign line with the foreign symbol and amount2
        /// fills the base line with the base symbol, each formatted to its own decimal places.
        /// </summary>
        internal static void DisplayConversion(OpsProcessor OP, OpsText.EPromptsIds promptId, decimal amount1, int amount1DecPlaces, decimal amount2, int amount2DecPlaces)
        {
            CheckSession CS = OP.CheckSession;

            // Show the conversion amounts to the user
            OpsCurrencyConversionRequest conversionRequest = new OpsCurrencyConversionRequest();
            conversionRequest.TranslatableTitle = new TransTextString(OpsText.ETitlesIds.CURRENCYCONVERTER, OP.Text);
            conversionRequest.TranslatablePrompt = new TransTextString(promptId, OP.Text);

            conversionRequest.TranslatableBaseCurrencyName = CS.CurrencyParm.BaseCurrency.Name;
            conversionRequest.TranslatableForeignCurrencyName = CS.CurrConv.Currency.Name;

            // Format the strings
            string numberString1 = OP.CurrencyToString(amount1, amount1DecPlaces);
            string numberString2 = OP.CurrencyToString(amount2, amount2DecPlaces);

            conversionRequest.ForeignAmountString = String.Format("{0}  {1}", CS.CurrConv.Currency.Symbol, numberString1);
            conversionRequest.BaseAmountString = String.Format("{0}  {1}", CS.CurrencyParm.BaseCurrency.Symbol, numberString2);

            conversionRequest.CashDrawerNumber = 0;
            // The translate button appears only when more than one language is defined and the
            // title or the prompt actually has a translation.
            conversionRequest.ShowTranslateButton = OP.TransactionState.Languages.MoreThanOneDefined && (conversionRequest.TranslatableTitle.HasTranslation || conversionRequest.TranslatablePrompt.HasTranslation);

            OP.RunRequest(conversionRequest);
        }

        /// <summary>
        /// The command is blocked only when all six conditions hold: cash management on, two
        /// drawers, the other-drawer option, the instance issuing change in the other drawer, till
        /// accounting, and the drawer test returning true. If any one is false, the command
        /// continues.
        /// </summary>
        protected CommandResult CheckCashManagament()
        {
            // Currency validation with cash management enabled is invalid, if one drawer is configured
            // and cash management is enabled, the drawer can only be used by one till at a time
            if (OP.TransactionState.RvcParm.CmParameter.EnableCashManagement
                && OP.UwsDef.CashDrawers == 2
                && OP.UwsDef.OtherDrwrIfCc
                && CS.CurrConv.CurrencyInstance.IssueChangeInOther
                && (OP.CheckSession.GuestCheck.AccountingMethod == CMAccountingMethod.Till)
                && Hardware.CashDrawers.DrawerAvailableForTill(OP))
            {
                return new CommandResult(OpsText.EErrorIds.GETCURRENCYDRAWERNOTAVAILABLE);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// With an active check this sets the currency-conversion line flag and moves the
        /// transaction into line assembly. With no check neither is touched, and the command still
        /// succeeds.
        /// </summary>
        protected CommandResult SetCurrencyConversionState()
        {
            // Currency needs to work if the user hasn't started a check yet.
            if (CS.GuestCheck.CheckTransactionIsActive)
            {
                // Determine the line continuation status
                CS.LineFlags.TF_CUR_CNV_ACTIVE = true;
                TransState = ETransState.AssembleLine;
            }

            return CommandResult.Success;
        }
    }
}
