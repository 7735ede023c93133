using System;
using System.Text;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.FulfillmentOrderTypes;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;
using Elmetor.Ops.Void;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Refreshes the pickup/delivery quote of the check and reapplies the fulfillment method fee.
    /// </summary>
    internal class RefreshQuote : Elmetor.Ops.CommandHandlers.CommandHandlerBase
    {
        /// <summary>
        /// When set, the fee is re-added even after it has been voided from the check.
        /// </summary>
        public bool IgnoreFulfillmentMethodFeeVoidFlag = false;
        /// <summary>
        /// When set, only the quote is refreshed and the fulfillment fee is left unchanged.
        /// </summary>
        public bool IgnoreFulfillmentMethodUpdate = false;

        #region Overrides

        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CLogger logger = new CLogger("Refresh Quote");
            CommandResult cr = RefreshQuoteAndFee();
            logger.End(cr);
            return cr;
        }

        protected override void PostCommand()
        {
            // The collection time shown for the open delivery or takeout check comes from the
            // refreshed quote.
            if(OP.OpsContext.DTOCheckActive)
            {
                OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.RefreshCollectionDateTime();
            }
        }

        #endregion

        #region Refresh Quote

        private CommandResult RefreshQuoteAndFee()
        {
            // Confirmed checks and closed-check edits keep their quote and fee, and return success
            // without any change.
            if (CS.GuestCheck.IsConfirmed || CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return CommandResult.Success;
            }

            CommandResult cr = ParentDetailIsComplete();

            if (cr.IsFailed)
            {
                return cr;
            }

            // Quoting runs only when the order type has an order method object number above zero.
            if (CS.GuestCheck.OrderType.OrderMethodObjectNumber > 0)
            {
                cr = RefreshQuoteCheck(cr);
                if (cr.IsFailed)
                {
                    return cr;
                }
            }

            if (!IgnoreFulfillmentMethodUpdate)
            {
                cr = ProcessFulfillmentMethodFee();
                if (cr.IsFailed)
                {
                    return cr;
                }
            }

            return cr;
        }
        #endregion

        #region Common Refresh Pickup/Delivery DateTime method
        internal static PosCoreResult RefreshQuoteCheckWithPickupDateTime(OpsProcessor OP, ref DTOQuotingResultCode dtoQuotingResult)
        {
            return CommonFulfillmentUtils.RefreshQuoteCheckWithPickupDateTime(
                OP.CheckSession.GuestCheck,
                OP.DataStore,
                OP.TransactionState,
                OP.CheckEmployeeTransAuth,
                OP.GetNumberFromUser,
                OP.AskYesNoCancelQuestionRetInt,
                OP.OfflineState.IsOfflineState,
                OP.Text.GetString,
                OpsLogger.LogAlways,
                ref dtoQuotingResult);
        }

        internal static PosCoreResult RefreshQuoteCheckWithNoPickupOrDeliveryDateTime(OpsProcessor OP, ref DTOQuotingResultCode dtoQuotingResult)
        {
            return CommonFulfillmentUtils.RefreshQuoteCheckWithNoPickupOrDeliveryDateTime(
                OP.CheckSession.GuestCheck,
                OP.DataStore,
                OP.TransactionState,
                OP.CheckEmployeeTransAuth,
                OP.GetNumberFromUser,
                OP.AskYesNoCancelQuestionRetInt,
                ref dtoQuotingResult);        
        }

        internal static PosCoreResult AllowPickupOrDeliveryDateTime(OpsProcessor OP, System.DateTime deliveryDateTimeLocal)
        {            
            return CommonFulfillmentUtils.AllowPickupOrDeliveryDateTime(
                OP.DataStore,
                OP.DataStore.RevCtrID_To_HierStrucID(OP.CurrentWsRvcId),
                OP.DataStore.ReadPropertyByID(OP.OpsContext.PropertyID),
                deliveryDateTimeLocal,
                OP.CheckSession.GuestCheck,
                OP.CurrentCultureInfo);
        }

        private CommandResult RefreshQuoteCheck(CommandResult result)
        {
            DTOQuotingResultCode dtoQuotingResult = DTOQuotingResultCode.None;
            
            if (CS.GuestCheck.IsTakeoutCheck || CS.GuestCheck.IsCurbsideCheck)
            {
                // A requested time, or an order status past 20, means a time has already been set,
                // so that time is quoted again.
                if (CS.GuestCheck.RequestedPickupDateTime != DateTime.MinValue || CS.GuestCheck.OrderStatusID > 20)
                {
                    result = new CommandResult(RefreshQuoteCheckWithPickupDateTime(OP, ref dtoQuotingResult));
                }
                else
                {
                    result = new CommandResult(RefreshQuoteCheckWithNoPickupOrDeliveryDateTime(OP, ref dtoQuotingResult));                    
                }                                
            }
            else if (CS.GuestCheck.IsDeliveryCheck)
            {
                // Delivery follows the same rule as pickup but uses the delivery time.
                result = new CommandResult(CS.GuestCheck.RequestedDeliveryDateTime != DateTime.MinValue || CS.GuestCheck.OrderStatusID > 20
                    ? RefreshQuoteCheckWithDeliveryDateTime(ref dtoQuotingResult)
                    : RefreshQuoteCheckWithNoPickupOrDeliveryDateTime(OP, ref dtoQuotingResult));
            }

            // For a check that is neither takeout, curbside nor delivery, the result passed in is
            // returned unchanged.
            return result;
        }
        #endregion

        #region Delivery Request/Quote/Reserve

        private PosCoreResult RefreshQuoteCheckWithDeliveryDateTime(ref DTOQuotingResultCode dtoQuotingResult)
        {
            return CommonFulfillmentUtils.RefreshQuoteCheckWithDeliveryDateTime(
                OP.CheckSession.GuestCheck,
                OP.DataStore,
                OP.TransactionState,
                OP.CheckEmployeeTransAuth,
                OP.GetNumberFromUser,
                OP.AskYesNoCancelQuestionRetInt,                
                ref dtoQuotingResult,
                OP.OfflineState.IsOfflineState,
                OP.Text.GetString,
                OpsLogger.LogAlways);
        }
        #endregion

        #region FulfillmentMethodFee

        private CommandResult ProcessFulfillmentMethodFee()
        {
            // A fee the operator voided is not put back unless the caller overrides that.
            if (!IgnoreFulfillmentMethodFeeVoidFlag && CS.GuestCheck.FulfillmentMethodFeeVoided)
            {
                return CommandResult.Success;
            }


            // Removing before adding keeps exactly one fulfillment fee on the check when the time
            // is entered again.
            CommandResult cr = RemoveFulfillmentMethodFeeFromCheck();
            if (cr.IsFailed)
            {
                return cr;
            }

            cr = AddFulfillmentMethodFeeToCheck();
            if (cr.IsFailed)
            {
                return cr;
            }
            
            return CommandResult.Success;
        }

        private CommandResult RemoveFulfillmentMethodFeeFromCheck()
        {
            DbServiceChargeDetail chargeDef = null;

            //The Fulfillment Method Fee is added to the guest check as a service charge
            //structure and thus we must search the guest check detail for the service charge
            //and remove it if it is there since the user might be overriding or
            //resubmitting the Pickup/Delivery date time
            foreach (DbServiceChargeDetail item in CS.GuestCheck.Detail.GetServiceChargeListIgnoringSeatFilter())
            {
                if (item.FulfillmentMethodFee)
                {
                    chargeDef = item;
                    break;
                }
            }

            if (chargeDef != null)
            {
                // A fee from the current round is simply removed; a fee from an earlier round was
                // already sent, so it has to be voided.
                if (chargeDef.PrevRnd == false)
                {
                    CS.GuestCheck.RemoveFulfillmentMethodFee(chargeDef);                   
                }
                else
                {
                    CommandResult cr = RemovePreviousRoundFulfillmentMethodFee(chargeDef); 
                    if (cr.IsFailed)
                    {
                        return cr;
                    }
                }

                //Stay in this block to turn off auto svc if needed
                // When user enters the IDB_PICKUP_DELIVERY_DATE_TIME prompt, CS.DisableAutoService() gets called which sets 
                // AutoServiceChargeActive to false. The scenario is: first time user enters the IDB_PICKUP_DELIVERY_DATE_TIME,
                // CS.DisableAutoService() sets AutoServiceChargeActive to false. Now the previous Auto Sevice will get removed
                // as the above code to remove the Fulfillment dees gets called. We then check whether AutoServiceChargeActive is on
                // or not, incase the user enter the IDB again, if AutoServiceChargeActive is off and check with store's RVC param
                // AutoSvcDefltToOff, we then call the SetAutogratuityFromTransState to see if Auto Service should be deactivated. 
                if (!CS.RvcParm.General.AutoSvcDefltToOff && !CS.GuestCheck.AutoServiceChargeActive)
                {
                    CS.GuestCheck.SetAutogratuityFromTransState();
                }
                else
                {
                    CS.ApplyAutoServiceChargeByCoverCount();
                }
                
                // Totals are recalculated and the detail is sorted only when a fee was removed.
                CS.CalculateTotals();
                CS.SortCheckDetail();                
            }
            
            return CommandResult.Success;
        }
        
        private CommandResult RemovePreviousRoundFulfillmentMethodFee(DbServiceChargeDetail fee)
        {
            Voider Voider = new Voider(this, OpsVoidReason.InvalidPreviousOrderStatusNoException);
            return Voider.VoidAll(fee);
        }

        private CommandResult AddFulfillmentMethodFeeToCheck()
        {
            // A service charge object number of 0, or no order method, means there is no fee to
            // add.
            int fulfillmentCharge = CS.GuestCheck.OrderMethod != null
                                     ? CS.GuestCheck.OrderMethod.ServiceChargeObjNum
                                     : 0;

            if (fulfillmentCharge > 0)
            {
                //Check to see if the fulfillment method is
                //confirmation only orders where by services
                //should be exempt by default unless the user
                //turns services on
                if (CS.GuestCheck.OrderMethodConfirmationServiceExempt(OP.OpsContext.DataStore))
                {
                    CS.GuestCheck.DisableAutogratuity();
                }

                ServiceCharge serviceItem = new ServiceCharge();
                serviceItem.OpsProcessor = OP;
                serviceItem.CommandProcessor = this.CommandProcessor;
                serviceItem.InitiatingCommand = new OpsCommand(OpsCommandType.ServiceCharge);
                serviceItem.InitiatingCommand.Number = fulfillmentCharge;
                serviceItem.FulfillmentMethodFee = true;

                // The fee is added through the standard service charge command, so the usual rules
                // and totals apply to it.
                CommandResult result = serviceItem.Run();

                //If adding the fee failed while it is the active auto service charge, report that the section limit was exceeded
                if (result.IsFailed && CS.GuestCheck.AutoServiceChargeActive && CS.GuestCheck.AutoServiceCharge.ObjectNum == fulfillmentCharge)
                {
                    result = new CommandResult(EErrorIds.TRANS_AUTOGRAT_SVC_CHG_NOT_ALLOWED_SECT_XCEEDED);
                }
                return result;       
            }

            return CommandResult.Success;
        }
        #endregion
    }
}
