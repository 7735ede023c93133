namespace Elmetor.Ops.CashManagement
{
    using Elmetor.CashManagement;
    using Elmetor.PosCore;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.Text;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.Ops;
    using System;
    using System.Collections.Generic;

    internal abstract partial class BaseReceptacle
    {
        /// <summary>
        /// THIS IS USED FOR VALIDATING NEW BALANCE AGAINST THE RECEPTACLE TEMPLATE'S MIN AND MAX LEVELS.
        /// IF THE NEW BALANCE FALLS SHORT OF THE TEMPLATE'S MIN LEVEL OR EXCEEDS ITS MAX LEVEL THEN SET A FRIENDLY ERROR MESSAGE AND CANCEL THE COMMAND.
        /// </summary>
        protected CommandResult CheckTemplateMinMax(byte receptacleType, DbCmReceptacleTemplate receptacleTemplate, CmItemID cmItemId, decimal newBalance, OpsText.EErrorIds errorMessageMinimum, OpsText.EErrorIds errorMessageMaximum, ITranslatableString receptacleName)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.CheckTemplateMinMax()");
            CMLogger.UltimateDebugLog(() => $"Parameters - receptacleType: {receptacleType}; receptacleTemplate: {receptacleTemplate}; " +
                                            $"cmItemID: {cmItemId}; newBalance: {newBalance}; errorMessageMinimum: {errorMessageMinimum}; " +
                                            $"errorMessageMaximum: {errorMessageMaximum}; receptacleName: {receptacleName}");
            if (receptacleType != (byte)CMReceptacleType.BankDrtwBills && receptacleType != (byte)CMReceptacleType.BankDrtwCoin)
            {
                // Minimum and Maximum level validations are applicable only for Bank Media Drawers
                return CommandResult.Success;
            }
            decimal  minimum = 0, maximum = 0;
            DbCmItem currencyClass = null, serverBankCurrencyClass = null;
            CommandResult result = CommandResult.Success;
            // The server bank class is needed even when the ID belongs to another class, so a
            // lookup failure ends the whole check.
            result = ReceptacleHelper.GetCashCmClass(mOP, ref serverBankCurrencyClass);
            if (result.IsFailed)
            {
                return result;
            }
            // Template-level limits are used only for the server bank currency class; for any
            // other class, minimum and maximum stay zero unless a template class matches below,
            // which skips both checks.
            if (cmItemId == serverBankCurrencyClass.CmItemID)
            {
                // newBalance is for Server Bank Currency Class
                minimum = receptacleTemplate.Minimum;
                maximum = receptacleTemplate.Maximum;
                currencyClass = serverBankCurrencyClass;
            }
            // A matching template class overrides the drawer-level limits set above, so when the
            // server bank class also appears in the template classes, the class limits win.
            if (receptacleTemplate.TemplateClasses.Count != 0)
            {
                // Minimum and Maximum level validations, at currency class level, are applicable only when template has started classes
                var cmItem = mOP.DataStore.ReadCmItemByID((int)mOP.CurrentWsRvcId, cmItemId);
                DbCmTemplateClass templateClass = null;
                foreach (DbCmTemplateClass tclass in receptacleTemplate.TemplateClasses)
                {
                    // Template classes are matched by object number, so the item is read first to
                    // turn the ID into its object number.
                    if (tclass.CmItemObjNum == cmItem.ObjectNumber)
                    {
                        templateClass = tclass;
                        break;
                    }
                }
                if (templateClass != null)
                {
                    minimum = templateClass.Minimum;
                    maximum = templateClass.Maximum;
                    currencyClass = cmItem;
                }
            }
            // Runs after the class lookup so a class-level minimum is also cleared for coin
            // drawers.
            if (receptacleType == (byte)CMReceptacleType.BankDrtwCoin)
            {
                // Minimum level is not relevant for Coin Drawer
                minimum = 0;
            }
            // A minimum only applies to a positive balance, so a zero or negative balance never
            // fails the minimum check, and a zero minimum (including the coin drawer reset above)
            // turns the check off.
            if ((minimum != 0) && (newBalance > 0) && (newBalance < minimum))
            {
                // With no currency class resolved there is no class name to show, so the caller's
                // message is used with only the limit amount.
                if (currencyClass == null)
                {
                    result = new CommandResult(errorMessageMinimum, new object[] { mOP.CurrencyToString(minimum) });
                }
                else if (errorMessageMinimum == OpsText.EErrorIds.ERROR_CASH_MGMT_BAG_TOTAL_SERVER_BANK_LESS_THEN_TREMPLATE_SERVER_BANK_MINIMUM)
                {
                    // Message when the sum of coins and bills in the scale bag is less than the server bank template’s minimum for server bank (denominations included during initialization).
                    result = new CommandResult(OpsText.EErrorIds.ERROR_SERVER_BANK_TOTAL_LESS_THEN_TREMPLATE_MINIMUM, new object[] { mOP.CurrencyToString(minimum), currencyClass.GetName() });
                }
                else if (errorMessageMinimum == OpsText.EErrorIds.ERROR_CASH_MGMT_BAG_COIN_TOTAL_LESS_THEN_CLASS_MINIMUM)
                {
                    // Message when the total value of loose coins in the scale bag is less than the Class’ (coins) template minimum
                    result = new CommandResult(OpsText.EErrorIds.ERROR_CASH_MGMT_CALCULATION_BAG_COIN_TOTAL_LESS_THEN_CLASS_MINIMUM_WITH_CASH_DRAWER, new object[] { receptacleName, currencyClass.GetName(), mOP.CurrencyToString(minimum) });
                }
                else
                {
                    result = new CommandResult(errorMessageMinimum, new object[] { mOP.CurrencyToString(minimum) });
                }
                // Returns at once so a failed minimum check is reported instead of being
                // overwritten by the maximum check.
                if (result.IsFailed)
                {
                    return result;
                }
            }
            // A zero maximum means no upper limit; unlike the minimum check, a negative balance is
            // still compared here.
            if ((maximum != 0) && (newBalance > maximum))
            {
                if (currencyClass == null)
                {
                    result = new CommandResult(errorMessageMaximum, new object[] { mOP.CurrencyToString(maximum) });
                }
                else if (errorMessageMaximum == OpsText.EErrorIds.ERROR_CASH_MGMT_BAG_TOTAL_SERVER_BANK_MORE_THEN_TREMPLATE_SERVER_BANK_MAXIMUM)
                {
                    // Message when the sum of coins and bills in the scale bag is more than the server bank template’s maximum for server bank (denominations included during initialization).
                    result = new CommandResult(OpsText.EErrorIds.ERROR_SERVER_BANK_TOTAL_MORE_THEN_TREMPLATE_MAXIMUM, new object[] { mOP.CurrencyToString(maximum), currencyClass.GetName() });
                }
                else if (errorMessageMaximum == OpsText.EErrorIds.ERROR_CASH_MGMT_BAG_COIN_TOTAL_MORE_THEN_CLASS_MAXIMUM)
                {
                    // Message when the total value of loose coins in the scale bag is more than the Class’ (coins) template maximum
                    result = new CommandResult(OpsText.EErrorIds.ERROR_CASH_MGMT_CALCULATION_BAG_COIN_TOTAL_MORE_THEN_CLASS_MAXIMUM_WITH_CASH_DRAWER, new object[] { receptacleName, currencyClass.GetName(), mOP.CurrencyToString(maximum) });
                }
                else
                {
                    result = new CommandResult(errorMessageMaximum, new object[] { mOP.CurrencyToString(maximum) });
                }
                if (result.IsFailed)
                {
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Validates various scenarios of open reciptacle command against offline mode and Insight mode
        /// </summary>
        protected virtual CommandResult ValidateRemoteOperations(OpsProcessor mOP, CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.ValidateRemoteOperations()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - mOP; receptacleDetail: {0}", receptacleDetail));
            return CommandResult.Success;
        }

        /// <summary>
        /// PREPARES A NEW RECEPTACLE DETAIL OBJECT WITH HIERARCHSEC, TYPE, CHANGE ORDER VALUE, WORKSTATIONID, STATE AND REFERENCE
        /// </summary>
        protected CommandResult PrepareChangeOrderReceptacleDetail(CGwReceptacleDetail sourceReceptacleDetail, decimal changeOrderValue, String referenceEntry, out CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.PrepareChangeOrderReceptacleDetail()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - sourceReceptacleDetail: {0}; changeOrderValue: {1}; referenceEntry: {2}",
                sourceReceptacleDetail, changeOrderValue, referenceEntry));
            receptacleDetail = new CGwReceptacleDetail();
            // Each change order record gets a new unique identifier.
            receptacleDetail.mGuid = new Druid().ToString();
            // With no source, the record belongs to the workstation's own hierarchy, which is the
            // receive case.
            receptacleDetail.mHierStrucID = sourceReceptacleDetail == null ? mOP.UwsDef.HierStrucID : sourceReceptacleDetail.mHierStrucID; // Account (Ex: Store, Workstation OR Employee Account)
            receptacleDetail.mReceptacleType = (byte)CMReceptacleType.BankChOrder;// Change Order type
            receptacleDetail.mWorkstationID = (int)mOP.UwsDef.WorkstationID;
            receptacleDetail.mState = (byte)CMObjectState.Active;
            // Only issue-type orders get a start amount and a source ID; for receive orders both
            // keep their default values.
            if (sourceReceptacleDetail != null) // Issue type change order
            {
                receptacleDetail.mStartAmount = changeOrderValue;
                receptacleDetail.mSourceReceptacleID = sourceReceptacleDetail.mReceptacleID;
            }
            if (referenceEntry != null) // Receive or Issue type change order
            {
                receptacleDetail.mReference = referenceEntry;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// THIS METHOD OBTAINS START AMOUNT OF THE GIVEN TEMPLATE AND ITS CLASSES AND RETURNS THE LIST OF TEMPLATE CLASS START AMOUNT OBJECTS
        /// </summary>
        protected CommandResult GetTemplateAndClassStartingAmounts(long receptacleID, out DbCmReceptacleTemplate template, out List<ClassStartAmount> startAmounts)
        {
            CMLogger.BufferDumpsLog(() => "BaseReceptacle.GetTemplateAndClassStartingAmounts()");
            CMLogger.UltimateDebugLog(() => String.Format("Parameters - receptacleID: {0}", receptacleID));
            template = null;
            startAmounts = new List<ClassStartAmount>();
            DbCmReceptacle sourceReceptacle = null;
            CGwReceptacleDetail sourceReceptacleDetail;
            // The server bank template is found directly; other receptacles read their template
            // through the stored receptacle's template number.
            if (mReceptacleType == CMReceptacleType.BankCashDrtw) // Server Bank
            {
                // Identify the Server Bank Template
                template = ReceptacleHelper.GetServerBankTemplate(mOP);
            }
            else
            {
                // Obtain the receptacle from local database
                DbCmReceptacle receptacle = mOP.DataStore.ReadCmReceptacleByID((int)mOP.CurrentWsRvcId, new CmReceptacleID(receptacleID));
                if (receptacle != null)
                {
                    template = mOP.DataStore.ReadCmReceptacleTemplateByNum((int)mOP.CurrentWsRvcId, receptacle.CmReceptacleTemplateObjNum);
                }
            }
            if (template != null)
            {
                // The start amount source is read only when a template was found; otherwise a null
                // template and null source are both passed on.
                sourceReceptacle = mOP.DataStore.ReadCmReceptacleByNum((int)mOP.CurrentWsRvcId, template.StartAmtSourceReceptacleObjNum);
            }
            // The source detail produced here is not used; only the class start amounts are
            // returned.
            CommandResult result = GetClassStartingAmounts(template, sourceReceptacle, false, false, null, out sourceReceptacleDetail, out startAmounts);
            if (result.IsFailed)
            {
                return result;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// THIS METHOD OBTAINS TEMPLATE'S MININUM,MAXIMUM AND CURRENCY CLASS VALUE FOR A SELECTED CURRENCY CLASS
        /// </summary>
        protected CommandResult GetClassMinMax(DbCmReceptacleTemplate receptacleTemplate, out decimal minimum, out decimal maximum, out DbCmItem currencyClass, CmItemID cmItemId)
        {
            // Template-level limits are the default when there are no template classes or none
            // matches; currencyClass stays null in those cases.
            minimum = receptacleTemplate.Minimum;
            maximum = receptacleTemplate.Maximum;// Check for class minimum and class maximum values
            currencyClass = null;
            if (receptacleTemplate.TemplateClasses.Count == 0)
            {
                return CommandResult.Success;
            }
            DbCmTemplateClass templateClass = null;
            // The item is read first to turn the ID into its object number; an item that cannot
            // be read matches no template class.
            var cmItem = mOP.DataStore.ReadCmItemByID((int)mOP.CurrentWsRvcId, cmItemId);
            foreach (DbCmTemplateClass tclass in receptacleTemplate.TemplateClasses)
            {
                if (cmItem != null && tclass.CmItemObjNum == cmItem.ObjectNumber)
                {
                    templateClass = tclass;
                    break;
                }
            }
            if (templateClass == null)
            {
                return CommandResult.Success;
            }
            minimum = templateClass.Minimum;
            maximum = templateClass.Maximum;
            // The currency class is read only when a template class matched, so a null here points
            // to a failed read, not a missing match.
            currencyClass = mOP.DataStore.ReadCmItemByNum((int)mOP.CurrentWsRvcId, templateClass.CmItemObjNum);
            return CommandResult.Success;
        }

        /// <summary>
        /// THIS METHOD DISPLAY TRANSFER NOT COMPLETED OFFLINE MESSAGE FOR FAILED SOURCE RECEPTACLE UPDATE IN OFFLINE MODE
        /// </summary>
        protected void DisplaySourceTransferNotCompletedOfflineMessage()
        {
            // The flag is cleared after showing, so the message appears once until the flag is set
            // again.
            if (mDisplaySourceTransferNotCompletedOfflineMessage)
            {
                mOP.ShowError(OpsText.EErrorIds.ERROR_NO_POS_LOG_SERVICE_FALLBACK_PENDING);
                mDisplaySourceTransferNotCompletedOfflineMessage = false;
            }
        }
    }
}
