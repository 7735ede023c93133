/*
 * Runs loyalty operations for a point-of-sale check and stores or reverses their results on the
 * check. ExecuteService is the entry point: it checks the employee privilege, rejects functions
 * the module does not support, fills the shared LoyaltyModuleData from the open check and business
 * calendar, resets the state machine, and hands the data to the loyalty module's driver. After a
 * successful operation, PerformOpsCheckDetailProcessing writes the outcome to the check through
 * the check-detail modifier utilities. A later void reads the data back from the item's
 * extensibility detail, runs the reversing function online, or only clears the reprocess flag when
 * the item was recorded offline. The static IsLoggingEnabled and PermissionDeniedError settings
 * are shared by every method here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using Elmetor.CommandModule;
using Elmetor.CommandModule.Loyalty;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Payment;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// Stateless static helper shared by the loyalty command handlers. Every value moves through
    /// the LoyaltyModuleData argument and the handler's OP and CS objects, except the static
    /// settings declared below.
    /// </summary>
    internal class LoyaltyFunctionsHelper
    {
		/// <summary>
		/// Key under which the serialized LoyaltyModuleData is stored on, and later looked up from,
		/// a check detail item's extensibility data.
		/// </summary>
		private const string LoyaltyExtensibilityDataName = "Loyalty:XmlSerializer";

		/// <summary>
		/// Passed to every CommandModuleCommonHelper logging and error call in this class, so
		/// setting it to false turns off their log output.
		/// </summary>
		internal static bool IsLoggingEnabled { get; set; }

		/// <summary>
		/// Message text handed to SetPermissionDeniedError whenever a privilege check here fails.
		/// </summary>
		internal static string PermissionDeniedError { get; set; }

		internal static string ExtensibilityDataName
		{
			get
			{
				return LoyaltyExtensibilityDataName;
			}
		}

		/// <summary>
		/// Gets and sets the flag that indicates whether the module is subscribed to the event.
		/// </summary>
		internal static bool IsSubscribedToModule
		{
			get;
			set;
		}

		/// <summary>
		/// Returns Success or Cancelled only when all gates pass and the driver reports that
		/// outcome. Every other path leaves Failure and records the reason as a permission, module,
		/// initialization or driver error. The final InterpretCommandResult call runs on every
		/// path, so callers always get the mapped result.
		/// </summary>
		internal static CommandResult ExecuteService(ILoyaltyModule loyaltyModule, LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			string methodName = "ExecuteService";
			CommandResult retVal = CommandResult.Failure;

			// The order matters: privilege first, then module support, then data setup. A denied
			// or unsupported function never touches the check totals and never reaches the driver.
			if(IsPrivilegeEnabled(data, loyaltyHandler))
			{
				if (IsOperationDefinedForModule(loyaltyModule, data))
				{
					if (InitializeTransactionData(data, loyaltyModule, loyaltyHandler))
					{
						// The state and transition are reset only after setup succeeds, so the
						// driver always starts from NoState and NoTransition.
						InitializeCurrentState(data);
						InitializeCurrentTransition(data);

						// The driver's outcome is not returned. It is read back from data by the
						// two CommandModuleCommonHelper checks that follow.
						ExecuteServiceInternal(loyaltyModule, data);

						if (CommandModuleCommonHelper.IsDriverOperationSuccessful(data, IsLoggingEnabled))
						{
							retVal = CommandResult.Success;
						}
						else if (CommandModuleCommonHelper.IsDriverOperationUserCanceled(data, IsLoggingEnabled))
						{
							retVal = CommandResult.Cancelled;
						}
						else
						{
							CommandModuleCommonHelper.LogError(methodName, "The driver operation failed. Ops processing will not be performed.", IsLoggingEnabled);
						}
					}
					else
					{
						CommandModuleCommonHelper.SetDriverProcessingError(methodName, "Cannot perform the driver operation because transaction data initialization failed.", IsLoggingEnabled);
					}
				}
				else
				{
					CommandModuleCommonHelper.LogError(methodName, "Module cannot handle this function.  Operation aborted.", IsLoggingEnabled);
				}
			}
			else
			{
				CommandModuleCommonHelper.SetPermissionDeniedError(methodName, data, IsLoggingEnabled, PermissionDeniedError);
			}

			retVal = CommandModuleCommonHelper.InterpretCommandResult(retVal);

			return retVal;
		}

		/// <summary>
		/// Reprocessing a stored operation and the silent check skip the employee check entirely.
		/// Every other function goes through PerformPrivilegeCheck.
		/// </summary>
		private static bool IsPrivilegeEnabled(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			bool retVal = false;

			if (IsCheckReprocessorOperation(data) || IsSilentModeEnabled(data))
			{
				retVal = true;
			}
			else
			{
				retVal = PerformPrivilegeCheck(data, loyaltyHandler);
			}

			return retVal;
		}

		internal static bool IsSilentModeEnabled(LoyaltyModuleData data)
		{
			// A null data object counts as not silent, so the caller falls through to the full
			// privilege check.
			if (data != null && data.CurrentFunction == LoyaltyFunction.SilentCheck)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only when the data carries ReprocessRequired, meaning the operation is being
		/// replayed and the privilege was already checked.
		/// </summary>
		private static bool IsCheckReprocessorOperation(LoyaltyModuleData data)
		{
			bool retVal = false;

			if (data != null && data.ReprocessRequired)
			{
				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Fails closed. A function that maps to TransactionPrivileges.Nil, including any function
		/// missing from GetTransactionPrivilegeType, is denied here. The authorizing employee
		/// returned through empAuth is discarded; only the yes or no answer is used.
		/// </summary>
		internal static bool PerformPrivilegeCheck(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			TransactionPrivileges transactionPrivilegeType = GetTransactionPrivilegeType(data);

			if (transactionPrivilegeType != TransactionPrivileges.Nil)
			{
				EAuthorizationIds eAuthorizationIdsType = GetEAuthorizationIdsType(data);

				DbKey.EmployeeID empAuth;
				int empGroup = 0;
				bool useDB = true;

				// With a signed-in employee, that session's employee group is passed and useDB is
				// false. Otherwise the group stays 0 and useDB is true.
				if (loyaltyHandler.OP.EmplSession.EmployeeSignedIn)
				{
					empGroup = loyaltyHandler.OP.TransactionState.EmployeeSession.Employee.EmplGroup;
					useDB = false;
				}

				if (loyaltyHandler.OP.CheckEmployeeTransAuth(transactionPrivilegeType, eAuthorizationIdsType, empGroup, null, useDB, out empAuth))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Maps the current loyalty function to the transaction privilege checked for it. Null data
		/// and any function without a case give Nil, which PerformPrivilegeCheck treats as a
		/// denial.
		/// </summary>
		private static TransactionPrivileges GetTransactionPrivilegeType(LoyaltyModuleData data)
		{
			TransactionPrivileges retVal = TransactionPrivileges.Nil;

			if (data != null)
			{
				switch (data.CurrentFunction)
				{
					// earn points and balance, lookup
					case LoyaltyFunction.CLA_PtsEarnAndBalance:
					// Both lookups share the earn-and-balance privilege, so an employee allowed to
					// earn and check balances can also run patron and CRM lookups.
					case LoyaltyFunction.LookUpPatron:
					case LoyaltyFunction.LookUpCRMCustomer:
						retVal = TransactionPrivileges.LoyaltyEarnAndBalance;
						break;

					// split points
					case LoyaltyFunction.CLA_PtsSplit:
						retVal = TransactionPrivileges.LoyaltySplit;
						break;

					// earn points
					case LoyaltyFunction.CLA_PtsEarn:
						retVal = TransactionPrivileges.LoyaltyEarn;
						break;

					// accrue points
					case LoyaltyFunction.CLA_PtsAccrue:
						retVal = TransactionPrivileges.LoyaltyPointsAccrue;
						break;

					// update profile
					case LoyaltyFunction.UpdateCustomerProfile:
						retVal = TransactionPrivileges.UpdateCustomerProfile;
						break;

					// redeem coupon
					case LoyaltyFunction.CLA_PtsCpnRedeem:
						retVal = TransactionPrivileges.LoyaltyCouponRedeem;
						break;

					// redeem points
					case LoyaltyFunction.CLA_PtsRedeem:
						retVal = TransactionPrivileges.LoyaltyRedeem;
						break;

					// redeem coupon/reward (void)
					case LoyaltyFunction.CLA_PtsRedeemVoid:
						retVal = TransactionPrivileges.LoyaltyRedeemVoid;
						break;

					// redeem reward
					case LoyaltyFunction.CLA_PtsRewRedeem:
						retVal = TransactionPrivileges.LoyaltyRewardRedeem;
						break;

					// adjust points
					case LoyaltyFunction.CLA_PtsAdjust:
						retVal = TransactionPrivileges.LoyaltyPointsAdjust;
						break;

					// transfer points
					case LoyaltyFunction.CLA_PtsTransfer:
						retVal = TransactionPrivileges.LoyaltyPointsTransfer;
						break;

					// calculate points, sales post
					case LoyaltyFunction.CLA_PtsBalance:
					// Balance and sales post share one privilege, but GetEAuthorizationIdsType
					// still gives them different authorization ids.
					case LoyaltyFunction.CLA_PtsPost:
						retVal = TransactionPrivileges.LoyaltyCalculate;
						break;

					// silent check
					case LoyaltyFunction.SilentCheck:
						// Nil here means a silent check would be denied by PerformPrivilegeCheck.
						// It only passes because IsPrivilegeEnabled bypasses the check for
						// SilentCheck.
						retVal = TransactionPrivileges.Nil;
						break;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Picks the authorization id passed with the privilege to CheckEmployeeTransAuth. Null
		/// data and unlisted functions keep the BeginningBalanceInqMenuItem default.
		/// </summary>
		private static EAuthorizationIds GetEAuthorizationIdsType(LoyaltyModuleData data)
		{
			EAuthorizationIds retVal = EAuthorizationIds.BeginningBalanceInqMenuItem;

			if (data != null)
			{
				switch (data.CurrentFunction)
				{
					// EARN AND BALANCE
					case LoyaltyFunction.CLA_PtsEarnAndBalance:
						retVal = EAuthorizationIds.LoyaltyEarnAndBalance;
						break;
					// PTS TRANSFER
					case LoyaltyFunction.CLA_PtsTransfer:
						retVal = EAuthorizationIds.LoyaltyPtsTransfer;
						break;
					// SPLIT
					case LoyaltyFunction.CLA_PtsSplit:
						retVal = EAuthorizationIds.LoyaltySplit;
						break;
					// ADJUST POINTS
					case LoyaltyFunction.CLA_PtsAdjust:
						retVal = EAuthorizationIds.LoyaltyPtsAdjust;
						break;
					// REDEEM
					case LoyaltyFunction.CLA_PtsRedeem:
						retVal = EAuthorizationIds.LoyaltyRedeem;
						break;
					// REWARD REDEEM
					case LoyaltyFunction.CLA_PtsRewRedeem:
						retVal = EAuthorizationIds.LoyaltyRewRedeem;
						break;
					// COUPON REDEEM
					case LoyaltyFunction.CLA_PtsCpnRedeem:
						retVal = EAuthorizationIds.LoyaltyCpnRedeem;
						break;
					// CALCULATE POINTS
					case LoyaltyFunction.CLA_PtsBalance:
						retVal = EAuthorizationIds.LoyaltyBalance;
						break;
					// REDEEM VOID
					case LoyaltyFunction.CLA_PtsRedeemVoid:
						retVal = EAuthorizationIds.LoyaltyRedeemVoid;
						break;
					// EARN
					case LoyaltyFunction.CLA_PtsEarn:
						retVal = EAuthorizationIds.LoyaltyEarn;
						break;
					// ACCRUE
					case LoyaltyFunction.CLA_PtsAccrue:
						retVal = EAuthorizationIds.LoyaltyAccrue;
						break;
					// SALES POST
					case LoyaltyFunction.CLA_PtsPost:
						retVal = EAuthorizationIds.LoyaltyPtsPost;
						break;
					// UPDATE CUSTOMER PROFILE
					case LoyaltyFunction.UpdateCustomerProfile:
						retVal = EAuthorizationIds.LoyaltyUpdateCustomerProfile;
						break;
					// LOOK UP PATRON
					case LoyaltyFunction.LookUpPatron:
						retVal = EAuthorizationIds.LoyaltyPatronLookup;
						break;
					// LOOK UP CRM CUSTOMER
					case LoyaltyFunction.LookUpCRMCustomer:
						retVal = EAuthorizationIds.LoyaltyCRMCustomerLookup;
						break;
					// SILENT CHECK
					case LoyaltyFunction.SilentCheck:
						retVal = EAuthorizationIds.LoyaltySilentCheck;
						break;
				}
			}

			return retVal;
		}

		/// <summary>
		/// Any iCareLoyaltyModule may run every function. Other modules get every function except
		/// the three listed below. data must not be null here, because CurrentFunction is read
		/// directly.
		/// </summary>
		private static bool IsOperationDefinedForModule(ILoyaltyModule loyaltyModule, LoyaltyModuleData data)
		{
			if (loyaltyModule is iCareLoyaltyModule)
			{
				return true;
			}

			switch (data.CurrentFunction)
			{
				case LoyaltyFunction.CLA_PtsRewRedeem:
				case LoyaltyFunction.CLA_PtsAdjust:
				case LoyaltyFunction.CLA_PtsPost:
					// If the module is not I*Care
					// We will want to return false to disable these operations
					return false;
			}

			// Return true by default
			return true;
		}

		/// <summary>
		/// Short-circuit order: if SetupData fails, the business date is never computed. Either
		/// failure makes ExecuteService skip the driver call.
		/// </summary>
		private static bool InitializeTransactionData(LoyaltyModuleData data, ILoyaltyModule loyaltyModule, LoyaltyFunctions commandHandler)
		{
			CommandModuleCommonHelper.LogDebug("InitializeTransactionData", "Begin setting up data.", IsLoggingEnabled);
			if (SetupData(data, loyaltyModule, commandHandler) &&
				InitializeBusinessDate(data, commandHandler))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Copies terminal, check, currency, language and check-detail information into data for
		/// the driver. Always returns true; failures surface as exceptions rather than a false
		/// result.
		/// </summary>
		private static bool SetupData(LoyaltyModuleData data, ILoyaltyModule module, LoyaltyFunctions loyaltyHandler)
		{
			// The region derived from the guest check display culture is used only as the currency
			// fallback when no currency code is configured.
			RegionInfo info = new RegionInfo(loyaltyHandler.OP.CurrentGuestCheckAndCustomerDisplayCultureInfo.LCID);

			bool retVal = true;

			// Seat numbers always start empty, so values from an earlier run of the same data
			// object are dropped.
			data.SeatNumbers = new List<int>();

			// placeholder
			data.TraceID = string.Empty;

			data.TerminalID = loyaltyHandler.OP.OpsContext.WorkstationNumber;
			data.TerminalType = "PCWS";
			data.CurrentDecimalSeparator = loyaltyHandler.OP.OpsContext.CurrentDecimalSeparator;

			// A non-zero amount set by the caller, such as one entered through
			// DisplayAmountEntryUserInterface, is kept. Only 0.00 is replaced with the check's
			// total due.
			if (data.Amount == 0.00m)
			{
				data.Amount = loyaltyHandler.CS.GuestCheck.TotalDue;
			}

			data.PreviousTotalDue = loyaltyHandler.CS.GuestCheck.TotalDue;

			// The module's configuration is cast without a type check. Configured ISO codes take
			// precedence over the culture-derived currency and language.
			LoyaltyModuleConfiguration configuration = module.Configuration as LoyaltyModuleConfiguration;
			if (!string.IsNullOrEmpty(configuration.CurrencyISOCode))
			{
				data.LocalCurrency = configuration.CurrencyISOCode;
			}
			else
			{
				data.LocalCurrency = info.ISOCurrencySymbol;
			}
			if (!string.IsNullOrEmpty(configuration.LanguageISOCode))
			{
				data.Language = configuration.LanguageISOCode;
			}
			else
			{
				data.Language = loyaltyHandler.OP.CurrentGuestCheckAndCustomerDisplayCultureInfo.Name;
			}

			// The function is compared by its enum name, so only LookUpPatron turns the standard
			// color flag on.
			if (data.CurrentFunction.ToString() == "LookUpPatron")
			{
				data.UseELMETORStandardColor = true;
			}
			else
			{
				data.UseELMETORStandardColor = false;
			}

			data.LocalDateTime = DateTime.Now;
			data.CheckNumber = loyaltyHandler.CS.GuestCheck.CheckNumber;
			data.TransactionEmployee = loyaltyHandler.OP.OpsContext.TransEmployeeID;
			data.RevenueCenter = loyaltyHandler.OP.OpsContext.RvcID;
			data.IsCheckActive = loyaltyHandler.OP.OpsContext.CheckActive;
			// Patron lookup data is reset on every call and refilled only when the initiating
			// command carries CRM lookup data.
			SetupLookupPatronData(data, module, loyaltyHandler.InitiatingCommand);
			// The per-seat dictionaries are always recreated, but they are filled only for an
			// active check. With no active check they stay empty and the detail lists are not
			// rebuilt.
			data.CheckSummaryTotalsAmountDueBySeat = new Dictionary<int, decimal>();
			data.CheckSummaryTotalsTaxesBySeat = new Dictionary<int, decimal>();

			// Builds CheckSummaryTotalsAmountDueBySeat as a running balance per seat: menu items,
			// condiments, item fees and service charges add, discount allocations and payments
			// subtract, and taxes are added last. For example, on seat 1 an item of 10.00, a
			// condiment of 1.00, a 2.00 discount allocation, a 5.00 payment and 0.80 tax give 10 +
			// 1 - 2 - 5 + 0.80 = 4.80.
			if (loyaltyHandler.OP.OpsContext.CheckActive)
			{
				data.CheckDetailMenuItem = new List<LoyaltyCheckSummaryDetailMenuItem>();
				data.CheckDetailDiscount = new List<LoyaltyCheckSummaryDetailDiscount>();
				data.CheckDetailServiceCharge = new List<LoyaltyCheckSummaryDetailServiceCharge>();
				data.CheckDetailPayment = new List<LoyaltyCheckSummaryDetailPayment>();
				data.CheckDetailSalesItemizer = new List<LoyaltyCheckSummaryDetailSalesItemizer>();

				// Shared across all detail lines so that discount allocations are applied on the
				// first discount line only.
				bool discountAllocationsAdded = false;

				foreach (Elmetor.PosCore.Extensibility.Ops.CheckDetailItem detail in loyaltyHandler.OP.OpsContext.CheckDetail)
				{
					switch (detail.DetailType)
					{
						case CheckDetailType.MenuItem:
							{
								LoyaltyCheckSummaryDetailMenuItem loyaltyCheckSummaryDetailMenuItem = new LoyaltyCheckSummaryDetailMenuItem();
								LoyaltyCheckSummaryDetailSalesItemizer loyaltyCheckSummaryDetailSalesItemizer = new LoyaltyCheckSummaryDetailSalesItemizer();

								// Cast with as and used without a null check, so a MenuItem-typed
								// detail is assumed to be an OpsMenuItemDetail.
								OpsMenuItemDetail opsMenuItemDetail = detail as OpsMenuItemDetail;

								loyaltyCheckSummaryDetailMenuItem.number = opsMenuItemDetail.MiObjNum;
								loyaltyCheckSummaryDetailMenuItem.total = opsMenuItemDetail.Total;
								loyaltyCheckSummaryDetailMenuItem.quantity = opsMenuItemDetail.SalesCount;
								loyaltyCheckSummaryDetailMenuItem.MainLevel = (int)opsMenuItemDetail.MainMenuLvlIndex;
								loyaltyCheckSummaryDetailMenuItem.SubLevel = (int)opsMenuItemDetail.SubMenuLvlIndex;
								loyaltyCheckSummaryDetailMenuItem.DisplayName = opsMenuItemDetail.Name;
								loyaltyCheckSummaryDetailMenuItem.StatusBits = opsMenuItemDetail.Status;
								loyaltyCheckSummaryDetailMenuItem.SeatNumber = detail.Seat;

								// Each menu item also produces a sales itemizer entry carrying the
								// same total and seat, keyed by the item's itemizer index.
								loyaltyCheckSummaryDetailSalesItemizer.number = (int)opsMenuItemDetail.SlsItmzrIndex;
								loyaltyCheckSummaryDetailSalesItemizer.total = opsMenuItemDetail.Total;
								loyaltyCheckSummaryDetailSalesItemizer.SeatNumber = detail.Seat;

								data.CheckDetailSalesItemizer.Add(loyaltyCheckSummaryDetailSalesItemizer);
								data.CheckDetailMenuItem.Add(loyaltyCheckSummaryDetailMenuItem);

								// Add the AmountDueBySeat
								AddAmountDueBySeat(data.CheckSummaryTotalsAmountDueBySeat, detail.Seat, opsMenuItemDetail.SalesCount, opsMenuItemDetail.Total);

								// Condiments
								if (opsMenuItemDetail.Condiments.Count > 0)
								{
									foreach (OpsMenuItemDetail condiment in opsMenuItemDetail.Condiments)
									{
										// Add the AmountDueBySeat
										data.CheckSummaryTotalsAmountDueBySeat[(int)detail.Seat] += condiment.Total;
									}
								}

								// Fees
								if (opsMenuItemDetail.Fees.Count > 0)
								{
									foreach (ServiceChargeDetail fee in opsMenuItemDetail.Fees)
									{
										// Add the AmountDueBySeat
										data.CheckSummaryTotalsAmountDueBySeat[(int)detail.Seat] += fee.Total;

										// Add to the total service charges because they are already included in the Menu Item
										if (data.CheckSummaryTotalsServiceCharges == null)
										{
											data.CheckSummaryTotalsServiceCharges = String.Format("{0:0.0000}", fee.Total); // Despite the name, this value is already formatted
										}
										else
										{
											// The running total is parsed back and reformatted on
											// each fee. For fees of 1.25 and 0.50 the string goes
											// from "1.2500" to "1.7500". Both steps use the
											// current culture.
											data.CheckSummaryTotalsServiceCharges = String.Format("{0:0.0000}", decimal.Parse(data.CheckSummaryTotalsServiceCharges) + fee.Total); // Despite the name, this value is already formatted
										}
									}
								}
							} break;
						case CheckDetailType.Discount:
							{
								LoyaltyCheckSummaryDetailDiscount loyaltyCheckSummaryDiscount = new LoyaltyCheckSummaryDetailDiscount();

								DiscountDetail opsDiscountDetail = detail as DiscountDetail;

								loyaltyCheckSummaryDiscount.number = opsDiscountDetail.ObjectNumber;
								loyaltyCheckSummaryDiscount.total = opsDiscountDetail.Total;
								loyaltyCheckSummaryDiscount.quantity = opsDiscountDetail.SalesCount;
								loyaltyCheckSummaryDiscount.DisplayName = opsDiscountDetail.Name;
								loyaltyCheckSummaryDiscount.StatusBits = opsDiscountDetail.Status;
								loyaltyCheckSummaryDiscount.SeatNumber = detail.Seat;

								data.CheckDetailDiscount.Add(loyaltyCheckSummaryDiscount);

								// Re-create AmountDueBySeat once, since it covers every discount line
								bool recreateAmountDue = !discountAllocationsAdded;
								discountAllocationsAdded = true;
								foreach (Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem checkDetailItem in loyaltyHandler.CS.GuestCheck.Detail.GetFlattenedList())
								{
									if (recreateAmountDue && checkDetailItem is DbDiscountDetail)
									{
										foreach (DiscountAllocation discountAllocation in ((DbDiscountDetail)checkDetailItem).DiscAllocations)
										{
											// Each allocation is subtracted from the seat of the
											// menu item it was allocated to, not from the seat of
											// the discount line.
											AddAmountDueBySeat(data.CheckSummaryTotalsAmountDueBySeat, discountAllocation.MenuItemDetail.Seat, discountAllocation.MenuItemDetail.SalesCount, -discountAllocation.Total);
										}
									}
								}
							} break;
						case CheckDetailType.ServiceCharge:
							{
								LoyaltyCheckSummaryDetailServiceCharge loyaltyCheckSummaryDetailServiceCharge = new LoyaltyCheckSummaryDetailServiceCharge();

								ServiceChargeDetail opsServiceChargeDetail = detail as ServiceChargeDetail;

								loyaltyCheckSummaryDetailServiceCharge.number = opsServiceChargeDetail.ObjectNumber;
								loyaltyCheckSummaryDetailServiceCharge.total = opsServiceChargeDetail.Total;
								loyaltyCheckSummaryDetailServiceCharge.quantity = opsServiceChargeDetail.SalesCount;
								loyaltyCheckSummaryDetailServiceCharge.DisplayName = opsServiceChargeDetail.Name;
								loyaltyCheckSummaryDetailServiceCharge.StatusBits = opsServiceChargeDetail.Status;
								loyaltyCheckSummaryDetailServiceCharge.SeatNumber = detail.Seat;

								data.CheckDetailServiceCharge.Add(loyaltyCheckSummaryDetailServiceCharge);

								// Add the AmountDueBySeat
								AddAmountDueBySeat(data.CheckSummaryTotalsAmountDueBySeat, detail.Seat, opsServiceChargeDetail.SalesCount, opsServiceChargeDetail.Total);
							} break;
						case CheckDetailType.Payment:
							{
								LoyaltyCheckSummaryDetailPayment loyaltyCheckSummaryDetailPayment = new LoyaltyCheckSummaryDetailPayment();

								TenderMediaDetail opsTenderMediaDetail = detail as TenderMediaDetail;

								loyaltyCheckSummaryDetailPayment.number = opsTenderMediaDetail.ObjectNumber;
								loyaltyCheckSummaryDetailPayment.total = opsTenderMediaDetail.Total;
								loyaltyCheckSummaryDetailPayment.quantity = opsTenderMediaDetail.SalesCount;
								loyaltyCheckSummaryDetailPayment.DisplayName = opsTenderMediaDetail.Name;
								loyaltyCheckSummaryDetailPayment.StatusBits = opsTenderMediaDetail.Status;
								loyaltyCheckSummaryDetailPayment.SeatNumber = detail.Seat;

								data.CheckDetailPayment.Add(loyaltyCheckSummaryDetailPayment);

								// Add the AmountDueBySeat
								AddAmountDueBySeat(data.CheckSummaryTotalsAmountDueBySeat, detail.Seat, opsTenderMediaDetail.SalesCount, -opsTenderMediaDetail.Total);
							} break;
					}
				}

				// Loop through all of the Parent Menu Items
				foreach (Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parentCheckDetailItem in loyaltyHandler.CS.GuestCheck.Detail.GetActiveParentListIgnoringSeatFilter())
				{
					// Add it to the dictionary if it is does not exist
					if (!data.CheckSummaryTotalsTaxesBySeat.ContainsKey(parentCheckDetailItem.Seat))
					{
						data.CheckSummaryTotalsTaxesBySeat.Add(parentCheckDetailItem.Seat, 0.00m);
					}

					// Add it to the dictionary if it is does not exist
					if (!data.CheckSummaryTotalsAmountDueBySeat.ContainsKey(parentCheckDetailItem.Seat))
					{
						data.CheckSummaryTotalsAmountDueBySeat.Add(parentCheckDetailItem.Seat, 0.00m);
					}

					decimal detailTaxTotal = loyaltyHandler.CS.GuestCheck.CalculateDetailTaxTotal(parentCheckDetailItem);
					decimal subMenuItemTaxTotal = 0.00m;

					// Loop through the Sub Detail (condiments)
					foreach (Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem subDetailItem in parentCheckDetailItem.GetFlattenedList())
					{
						// Add it to the dictionary if it is does not exist
						if (!data.CheckSummaryTotalsTaxesBySeat.ContainsKey(subDetailItem.Seat))
						{
							data.CheckSummaryTotalsTaxesBySeat.Add(subDetailItem.Seat, 0.00m);
						}
						// Add it to the dictionary if it is does not exist
						if (!data.CheckSummaryTotalsAmountDueBySeat.ContainsKey(subDetailItem.Seat))
						{
							data.CheckSummaryTotalsAmountDueBySeat.Add(subDetailItem.Seat, 0.00m);
						}

						// Accumulate the sub menu item taxes
						subMenuItemTaxTotal += loyaltyHandler.CS.GuestCheck.CalculateDetailTaxTotal(subDetailItem);
					}

					// Add taxes to both AmountDueBySeat and TaxesBySeat
					data.CheckSummaryTotalsTaxesBySeat[parentCheckDetailItem.Seat] += (detailTaxTotal + subMenuItemTaxTotal);
					data.CheckSummaryTotalsAmountDueBySeat[parentCheckDetailItem.Seat] += (detailTaxTotal + subMenuItemTaxTotal);
				}

				// Check-level totals come from OpsContext and are set independently of the
				// per-seat sums built above.
				data.CheckSummaryTotalsAmountDue = loyaltyHandler.OP.OpsContext.CheckTotalDue;
				data.CheckSummaryTotalsDiscounts = loyaltyHandler.OP.OpsContext.CheckDiscount;
				data.CheckSummaryTotalsPayments = loyaltyHandler.OP.OpsContext.CheckPayment;
				// Adds the automatic service charge to the fee total built up from menu item fees.
				// Convert.ToDecimal of a null string gives 0, so a check with no item fees yields
				// just the automatic charge.
				data.CheckSummaryTotalsServiceCharges = Convert.ToString(Convert.ToDecimal(loyaltyHandler.OP.OpsContext.CheckAutoServiceCharge) + Convert.ToDecimal(data.CheckSummaryTotalsServiceCharges));
				data.CheckSummaryTotalsTaxes = loyaltyHandler.OP.OpsContext.CheckTax;
				data.CheckSummaryCheckOpenTime = loyaltyHandler.CS.GuestCheck.CheckOpenTime;
			}
			return retVal;
		}

		/// <summary>
		/// Skipped during reprocessing, so a replayed operation keeps the business date already
		/// stored in data. Any exception is recorded as a command handler error and returns false,
		/// which stops ExecuteService before the driver call.
		/// </summary>
		private static bool InitializeBusinessDate(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			try
			{
				if (!data.ReprocessRequired)
				{
					FinancialCalendarData financialCalendarData = new FinancialCalendarData(loyaltyHandler.DS);
					// The calendar is scoped to the current revenue center's hierarchy node and
					// the property's node before the day's start time is looked up.
					financialCalendarData.InitHierStrucIDs(loyaltyHandler.OP.DataStore.RevCtrID_To_HierStrucID(loyaltyHandler.OP.OpsContext.RvcID), loyaltyHandler.OP.OpsContext.PropHierStrucID, 0);
					DateTime businessDate = DateTime.Now;
					// Minutes since midnight. For example, 23:15 gives 23 * 60 + 15 = 1395.
					int totalMinutesInTheDay = businessDate.Hour * 60 + businessDate.Minute;
					int startMinuteOfDay = financialCalendarData.GetStartTimeForDate(businessDate, 0);
					// A negative start minute means the business day begins before midnight of the
					// calendar date, e.g. -120 is 22:00 the evening before; from 1440 plus the start
					// minute on, the current time belongs to the next business date.
					if (startMinuteOfDay < 0)
					{
						// With a start of -120 (22:00 the previous evening), the threshold is 1440
						// - 120 = 1320. At 23:15 (1395) the business date moves to tomorrow.
						if (totalMinutesInTheDay >= 1440 + startMinuteOfDay)
							businessDate = businessDate.AddDays(1);
					}

					else if (totalMinutesInTheDay < startMinuteOfDay)
						businessDate = businessDate.AddDays(-1);
					data.BusinessDate = businessDate;
				}
			}
			catch (Exception ex)
			{
				var error = string.Format("An error occurred while attempting to initialize the business date: {0}", ex.Message);
				CommandModuleCommonHelper.SetCommandHandlerProcessingError("InitializeBusinessDate", error, IsLoggingEnabled);

				return false;
			}

			return true;
		}

		/// <summary>
		/// Creates the seat entry at 0.00 on first use, then adds total. Callers pass a negative
		/// total to subtract. The quantity argument does not affect the sum.
		/// </summary>
		private static void AddAmountDueBySeat(Dictionary<int, decimal> checkSummaryTotalsAmountDueBySeat, int seat, int quantity, decimal total)
		{
			if (!checkSummaryTotalsAmountDueBySeat.ContainsKey(seat))
			{
				checkSummaryTotalsAmountDueBySeat.Add(seat, 0.00m);
			}

			checkSummaryTotalsAmountDueBySeat[seat] += total;
		}

		/// <summary>
		/// Always resets the patron list and the CRM search to empty values, so the driver never
		/// sees a search left from a previous command. Search fields are copied only when the
		/// initiating command's Data is CRMLookUp.CRMLookUpData.
		/// </summary>
		internal static void SetupLookupPatronData(LoyaltyModuleData loyaltyModuleData, ILoyaltyModule module, OpsCommand InitiatingCommand)
		{
			loyaltyModuleData.PatronList = new List<LoyaltyModulePatron>();
			loyaltyModuleData.CRMLookupSearch = new LoyaltyModulePatron();
			loyaltyModuleData.CRMLookupSearch.CRMCustomerID = 0;
			loyaltyModuleData.CRMLookupSearch.AccountNumber = "";
			loyaltyModuleData.CRMLookupSearch.GuestName = "";
			loyaltyModuleData.CRMLookupSearch.PhoneNumber = "";
			if (InitiatingCommand != null)
			{
				if (InitiatingCommand.Data != null)
				{
					CRMLookUp.CRMLookUpData crmData = InitiatingCommand.Data as CRMLookUp.CRMLookUpData;
					if (crmData != null)
					{
						loyaltyModuleData.CRMLookupSearch.CRMCustomerID = crmData.patronSearch.CRMCustomerID;
						loyaltyModuleData.CRMLookupSearch.AccountNumber = crmData.patronSearch.AccountNumber;
						loyaltyModuleData.CRMLookupSearch.GuestName = crmData.patronSearch.GuestName;
						loyaltyModuleData.CRMLookupSearch.PhoneNumber = crmData.patronSearch.PhoneNumber;
					}
				}
			}
		}

		/// <summary>
		/// Resets the transition before the driver runs. Returns false only for null data, and
		/// ExecuteService ignores the result.
		/// </summary>
		private static bool InitializeCurrentTransition(LoyaltyModuleData data)
		{
			bool retVal = false;

			if (data != null)
			{
				data.CurrentTransition = LoyaltyTransitions.NoTransition;
				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Resets the state before the driver runs. Returns false only for null data, and
		/// ExecuteService ignores the result.
		/// </summary>
		private static bool InitializeCurrentState(LoyaltyModuleData data)
		{
			bool retVal = false;
			if (data != null)
			{
				data.CurrentState = LoyaltyStates.NoState;
				retVal = true;
			}

			return retVal;
		}

		/// <summary>
		/// Calls the module's ExecuteService with data. A null module or null data, or any
		/// exception thrown by the driver, is recorded as a driver processing error rather than
		/// propagated. ExecuteService then decides the outcome from data.
		/// </summary>
		private static void ExecuteServiceInternal(ILoyaltyModule loyaltyModule, LoyaltyModuleData data)
		{
			string methodName = "ExecuteServiceInternal";

			CommandModuleCommonHelper.LogDebug(methodName, "Call the driver and begin operations.", IsLoggingEnabled);

			if (loyaltyModule != null)
			{
				if (data != null)
				{
					try
					{
						data = loyaltyModule.ExecuteService(data);
					}
					catch (Exception ex)
					{
						var error = string.Format("An error occurred while performing the driver ExecuteService operation: {0}", ex.Message);
						CommandModuleCommonHelper.SetDriverProcessingError(methodName, error, IsLoggingEnabled);
					}
				}
				else
				{
					CommandModuleCommonHelper.SetDriverProcessingError(methodName, "ExecuteService is aborted because the given data object is null.", IsLoggingEnabled);
					return;
				}
			}
			else
			{
				CommandModuleCommonHelper.SetDriverProcessingError(methodName, "ExecuteService is aborted because the command module object is null.", IsLoggingEnabled);
			}
		}

        /// <summary>
        /// Records only the result code on data. The quantity argument is not stored.
        /// </summary>
        protected static void SetUserInputQuantity(LoyaltyModuleData data, int quantity, EResultCode eResultCode)
        {
            if (data != null)
            {
                data.ResultCode = (int)eResultCode;
            }
        }

        /// <summary>
        /// Sets ResultCode -3 and a CommandModuleException built from the given description,
        /// falling back to a generic message when the description is empty. The error is logged
        /// under methodName when one is given.
        /// </summary>
        protected static void InterpretUserInputErrorResult(string methodName, string userInputErrorDescription, LoyaltyModuleData data)
        {
            data.ResultCode = -3;
            data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, "An error occurred.  See logs for details");

            if (data != null)
            {
                data.ResultCode = -3;

                if (!string.IsNullOrEmpty(userInputErrorDescription))
                {
                    data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, userInputErrorDescription);

                    if (!string.IsNullOrEmpty(methodName))
                    {
                        CommandModuleCommonHelper.LogError(methodName, userInputErrorDescription, IsLoggingEnabled);
                    }
                    else
                    {
                        CommandModuleCommonHelper.LogError("InterpretUserInputErrorResult", userInputErrorDescription, IsLoggingEnabled);
                    }
                }
                else
                {
                    data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, "User input error occurred");
                    CommandModuleCommonHelper.LogError("InterpretUserInputErrorResult", "User input error occurred.", IsLoggingEnabled);
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError("InterpretUserInputErrorResult", "User input error occurred.", IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Shows an amount entry dialog using the base currency's decimal places. Accepting stores
        /// the value with Success, cancelling stores 0.00 with UserCancelled, and an empty title or
        /// prompt or an exception is reported through InterpretUserInputErrorResult.
        /// </summary>
        internal static void DisplayAmountEntryUserInterface(LoyaltyModuleData data, string amountInputTitle, string amountInputPrompt, LoyaltyFunctions loyaltyHandler)
        {
            string methodName = "DisplayAmountEntryUserInterface";

            if (data != null)
            {
                if (!string.IsNullOrEmpty(amountInputTitle))
                {
                    if (!string.IsNullOrEmpty(amountInputPrompt))
                    {
                        Elmetor.Ops.Input.AmountRequest amountRequest = new Elmetor.Ops.Input.AmountRequest();

                        if (amountRequest != null)
                        {
							try
							{
								amountRequest.Init(amountInputTitle, amountInputPrompt, loyaltyHandler.CS.BaseCurrencyDp);

								// RunRequest returning false is treated as a user cancel, not as
								// an error.
								if (loyaltyHandler.OP.RunRequest(amountRequest))
								{
									SetUserInputDataAmount(data, amountRequest.Value, EResultCode.Success);
								}
								else
								{
									SetUserInputDataAmount(data, 0.00m, EResultCode.UserCancelled);
								}
							}
							catch (Exception ex)
							{
								var error = string.Format("Error occurred during amount input request: {0}", ex.Message);
								InterpretUserInputErrorResult(methodName, error, data);
							}
                        }
                        else
                        {
                            InterpretUserInputErrorResult(methodName, "Input.AmountRequest object could not be created.  Aborting user input request for amount.", data);
                            return;
                        }
                    }
                    else
                    {
                        InterpretUserInputErrorResult(methodName, "The UI prompt string is null.  Aborting user input request for amount.", data);
                        return;
                    }
                }
                else
                {
                    InterpretUserInputErrorResult(methodName, "The UI title string is null.  Aborting user input request for amount.", data);
                    return;
                }
            }
            else
            {
                CommandModuleCommonHelper.LogError(methodName, "Data argument is null.  Aborting user input request for amount.", IsLoggingEnabled);
            }
        }

        /// <summary>
        /// Sets the result code, then routes the amount: coupon redemption stores it as
        /// CouponValueAmount and every other function overwrites Amount. Null data is ignored.
        /// </summary>
        protected static void SetUserInputDataAmount(LoyaltyModuleData data, decimal amount, EResultCode eResultCode)
        {
            if (data != null)
            {
                data.ResultCode = (int)eResultCode;

                switch (data.CurrentFunction)
                {
                    case LoyaltyFunction.CLA_PtsCpnRedeem:
                        {
                            data.CouponValueAmount = amount;
                        } break;
                    default:
                        {
                            data.Amount = amount;
                        } break;
                }
            }
        }

        /// <summary>
        /// Records only the confirmation result code on data. Null data is ignored.
        /// </summary>
        protected static void SetUserInputConfirmationValue(LoyaltyModuleData data, EResultCode eResultCode)
        {
            if (data != null)
            {
                data.ResultCode = (int)eResultCode;
            }
        }

		/// <summary>
		/// Writes data back to the check item's extensibility detail and sets the item's Reprocess
		/// flag. If serialization returns null or empty, the stored string is cleared before
		/// throwing with the localized serialization failure text, so the old stored data is not
		/// left behind.
		/// </summary>
		internal static void ReplaceCommandModuleData(LoyaltyModuleData data, Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parentCheckDetailItem, bool isReprocessEnabled, OpsProcessor opsProc)
		{
			parentCheckDetailItem.Reprocess = isReprocessEnabled;

			DbExtensibilityDataDetail dbExtensibilityDataDetail = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, LoyaltyFunctionsHelper.ExtensibilityDataName, opsProc);
			string serializedObject = SerializeObjectToXml(data);

			if (!string.IsNullOrEmpty(serializedObject))
			{
				dbExtensibilityDataDetail.StringData = serializedObject;
			}
			else
			{
				dbExtensibilityDataDetail.StringData = string.Empty;

				throw new Exception(opsProc.Text.GetString(ECommandErrorsIds.SerializationFailureError));
			}
		}

		/// <summary>
		/// Returns null when CommandModuleSerializer throws. The exception and any inner exception
		/// are logged unconditionally, whatever IsLoggingEnabled says, and callers treat null as a
		/// serialization failure.
		/// </summary>
		protected static string SerializeObjectToXml(LoyaltyModuleData loyaltyModuleData)
		{
			string strSerializedData = null;
			try
			{
				strSerializedData = CommandModuleSerializer.ObjectToXml(loyaltyModuleData);
			}
			catch(Exception exx)
			{
				string exMsg = "Loyalty serialization exception: " + exx.Message;

				if(exx.InnerException != null)
				{
					exMsg += " \nInnerException: " + exx.InnerException;
				}

				CoreLogging.LogAlways(exMsg);
			}
			return strSerializedData;
		}

		/// <summary>
		/// Returns null when deserialization throws, or when the object produced is not
		/// LoyaltyModuleData. Errors are logged unconditionally.
		/// </summary>
		protected static LoyaltyModuleData DeserializeXmlToObject(string stringData, Type type)
		{
			LoyaltyModuleData loyaltyModuleData = null;
			try
			{
				loyaltyModuleData = CommandModuleSerializer.XmlToObject(stringData, type) as LoyaltyModuleData;
			}
			catch(Exception exx)
			{
				string exMsg = "Loyalty serialization exception: " + exx.Message;

				if(exx.InnerException != null)
				{
					exMsg += " \nInnerException: " + exx.InnerException;
				}

				CoreLogging.LogAlways(exMsg);
			}

			return loyaltyModuleData;
		}

		/// <summary>
		/// Used after a successful void: marks the stored detail's PaymentExecuted as false, then
		/// stores the updated data. An empty serialization result clears the string and throws, as
		/// in ReplaceCommandModuleData.
		/// </summary>
		protected static void ReplaceVoidedCommandModuleData(LoyaltyModuleData data, Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parentCheckDetailItem, OpsProcessor opsProc)
		{
			DbExtensibilityDataDetail dbExtensibilityDataDetail = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, LoyaltyFunctionsHelper.ExtensibilityDataName, opsProc);
			dbExtensibilityDataDetail.PaymentExecuted = false;

			string serializedObject = SerializeObjectToXml(data);

			if (!string.IsNullOrEmpty(serializedObject))
			{
				dbExtensibilityDataDetail.StringData = serializedObject;
			}
			else
			{
				dbExtensibilityDataDetail.StringData = string.Empty;

				throw new Exception(opsProc.Text.GetString(ECommandErrorsIds.SerializationFailureError));
			}
		}

		/// <summary>
		/// The concrete data type comes from the assembly-qualified name recorded in the
		/// extensibility detail. Type.GetType with throwOnError false returns null if that type
		/// cannot be loaded, and the result may then be null.
		/// </summary>
		internal static LoyaltyModuleData ExtractCommandModuleData(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parentCheckDetailItem, OpsProcessor opsProc)
		{
			DbExtensibilityDataDetail dbExtensibilityDataDetail = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, LoyaltyFunctionsHelper.ExtensibilityDataName, opsProc);

			Type type = Type.GetType(DbExtensibilityDetailUtility.ExtractFullyQualifiedAssemblyName(dbExtensibilityDataDetail), false);

			return DeserializeXmlToObject(dbExtensibilityDataDetail.StringData, type);
		}

		/// <summary>
		/// Handles an item still marked for reprocessing. If IsOfflineVoidAllowed passes, the
		/// item's Reprocess flag is cleared and no driver call is made. Otherwise the failure
		/// result is returned after logging.
		/// </summary>
		protected static CommandResult VoidOfflineTransaction(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parentCheckDetailItem, LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler, OpsProcessor opsProc)
		{
			CommandResult isOfflineVoidAllowedResult = IsOfflineVoidAllowed(data, loyaltyHandler);

			if (isOfflineVoidAllowedResult.IsSuccess)
			{
				DbExtensibilityDataDetail dbExtensibilityDataDetail = CommandModuleCommonHelper.RetrieveExtensibilityDataDetail(parentCheckDetailItem, LoyaltyFunctionsHelper.ExtensibilityDataName, opsProc);

				parentCheckDetailItem.Reprocess = false;

				return isOfflineVoidAllowedResult;
			}

			var error = string.Format("Offline void attempt failed.");
			CommandModuleCommonHelper.LogError("VoidOfflineTransaction", error, IsLoggingEnabled);

			return isOfflineVoidAllowedResult;
		}

		/// <summary>
		/// Works only for earn-and-balance, points redeem and coupon redeem. It rewrites
		/// data.CurrentFunction in place to the reversing function, so the privilege check below is
		/// made against Earn or RedeemVoid, not the original function. Any other function returns
		/// OfflineVoidFailed. A denied privilege returns NoMessage after the permission error is
		/// set.
		/// </summary>
		protected static CommandResult IsOfflineVoidAllowed(LoyaltyModuleData loyaltyModuleData, LoyaltyFunctions loyaltyHandler)
		{
			string methodName = "IsOfflineVoidAllowed";

			// Now do priviledge check with the right function based on message
			CommandModuleCommonHelper.LogDebug(methodName, "Verifying if offline void is allowed.", IsLoggingEnabled);

			switch (loyaltyModuleData.CurrentFunction)
			{
				case LoyaltyFunction.CLA_PtsEarnAndBalance:
					{
						loyaltyModuleData.CurrentFunction = LoyaltyFunction.CLA_PtsEarn;

					} break;
				case LoyaltyFunction.CLA_PtsRedeem:
				case LoyaltyFunction.CLA_PtsCpnRedeem:
					{
						loyaltyModuleData.CurrentFunction = LoyaltyFunction.CLA_PtsRedeemVoid;

					} break;
				default:
					{
						var error = string.Format("Offline void not allowed for {0}", loyaltyModuleData.CurrentFunction);
						CommandModuleCommonHelper.LogError(methodName, error, IsLoggingEnabled);

						return new CommandResult(EErrorIds.OfflineVoidFailed);
					}
			}

			if (PerformPrivilegeCheck(loyaltyModuleData, loyaltyHandler))
			{
				return CommandResult.Success;
			}
			else
			{
				CommandModuleCommonHelper.SetPermissionDeniedError(methodName, loyaltyModuleData, IsLoggingEnabled, PermissionDeniedError);
			}

			return CommandResult.NoMessage;
		}

		/// <summary>
		/// Voids a loyalty operation stored on a check item, choosing the path from the item's
		/// Reprocess flag. Any exception, including the one thrown when rewriting stored data
		/// fails, is logged and turned into Failure.
		/// </summary>
		internal static CommandResult RunVoidCommand(Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem parentCheckDetailItem, LoyaltyFunctions loyaltyHandler, OpsProcessor opsProc)
		{
			string methodName = "RunVoidCommand";

			CommandResult retVal = CommandResult.Failure;

			try
			{
				LoyaltyModuleData data = ExtractCommandModuleData(parentCheckDetailItem, opsProc);

				// Reprocess false means the operation had completed online, so the reversing
				// function is sent to the driver now.
				if (parentCheckDetailItem.Reprocess == false)
				{
					retVal = RunVoidCommandInternal(data, loyaltyHandler);

					if (retVal.IsSuccess == true)
					{
						// After a successful reversal, the item is marked for reprocessing again
						// if the driver flagged the void itself as needing replay. The updated
						// data then replaces the stored copy.
						parentCheckDetailItem.Reprocess = IsVoidOperationOffline(data);

						ReplaceVoidedCommandModuleData(data, parentCheckDetailItem, opsProc);

						ResetGuestCheckStoredValueCardAuthPending(data);
					}
					else
					{
						var error = string.Format("An error occurred while performing the void operation.");
						CommandModuleCommonHelper.LogError(methodName, error, IsLoggingEnabled);
					}
				}
				else
				{
					// Reprocess true means the original operation never reached the loyalty
					// service, so only the offline path runs.
					retVal = VoidOfflineTransaction(parentCheckDetailItem, data, loyaltyHandler, opsProc);

					ResetGuestCheckStoredValueCardAuthPending(data);
				}
			}
			catch (Exception ex)
			{
				var error = string.Format("Fatal error occurred during void operation: {0}", ex.Message);
				CommandModuleCommonHelper.LogError(methodName, error, IsLoggingEnabled);

				retVal = CommandResult.Failure;
			}

			return retVal;
		}

		/// <summary>
		/// Voids by running the reversing function through loyaltyHandler.RunCommand with the same
		/// module id: earn-and-balance and sales post reverse through Earn, points and coupon
		/// redeem through RedeemVoid, and split through Transfer. Null data, a null processor, or
		/// any other function leaves Failure with a warning log.
		/// </summary>
		protected static CommandResult RunVoidCommandInternal(LoyaltyModuleData loyaltyModuleData, LoyaltyFunctions loyaltyHandler)
		{
			string methodName = "RunVoidCommandInternal";

			LogUtils.Log(ELogLevel.Debug, string.Format("{0}: Perform a void.", methodName));

			CommandResult retVal = CommandResult.Failure;

			if (loyaltyModuleData != null)
			{
				if (loyaltyHandler.OpsProcessor != null)
				{
					if (loyaltyHandler.CommandProcessor != null)
					{
						switch (loyaltyModuleData.CurrentFunction)
						{
							// EarnAndBalance/SalesPost => Earn (points deducted)
							case LoyaltyFunction.CLA_PtsEarnAndBalance:
							case LoyaltyFunction.CLA_PtsPost:
								{
									retVal = loyaltyHandler.RunCommand(loyaltyModuleData, LoyaltyFunction.CLA_PtsEarn, loyaltyModuleData.ModuleName.ModuleID);

									if (retVal.IsSuccess)
									{
										// Reverse the journal message
										var sb = new StringBuilder();

										// Writes one journal line per loyalty program from the
										// balances returned by the driver. For example: "Program
										// Name: Gold  Points Deducted: 50  New Balance: 200".
										// Without balance data, a single offline reversal line is
										// written instead.
										if(loyaltyModuleData.LocalBalance != null)
										{
											foreach(var localBalance in loyaltyModuleData.LocalBalance)
											{
												sb.AppendLine( string.Format("Loyalty Points reversed due to Void operation. Program Name: {0}  Points Deducted: {1}  New Balance: {2}",
																localBalance.ProgramName, localBalance.LastTransactionAmount, localBalance.Balance) );
											}
										}
										else
										{
											sb.AppendLine("Loyalty Points reversed due to Void operation offline.");
										}

										loyaltyHandler.OP.Journal.LogLoyaltyJournal(loyaltyHandler.CS.GuestCheck, sb.ToString());
									}
									break;
								}
							// RedeemPoints/RedeemCoupon => RedeemVoid
							case LoyaltyFunction.CLA_PtsCpnRedeem:
							case LoyaltyFunction.CLA_PtsRedeem:
								{
									retVal = loyaltyHandler.RunCommand(loyaltyModuleData, LoyaltyFunction.CLA_PtsRedeemVoid, loyaltyModuleData.ModuleName.ModuleID);

									break;
								}
							// Split => Transfer
							case LoyaltyFunction.CLA_PtsSplit:
								{
									retVal = loyaltyHandler.RunCommand(loyaltyModuleData, LoyaltyFunction.CLA_PtsTransfer, loyaltyModuleData.ModuleName.ModuleID);

									break;
								}
							default:
								{
									LogUtils.Log(ELogLevel.Warn, string.Format("{0}: Cannot perform void operation on the current function {1}.", methodName, loyaltyModuleData.CurrentFunction));
								}
								break;
						}
					}
					else
					{
						LogUtils.Log(ELogLevel.Warn, string.Format("{0}: Void operation aborted because CommandProcessor is null.", methodName));
					}
				}
				else
				{
					LogUtils.Log(ELogLevel.Warn, string.Format("{0}: Void operation aborted because OpsProcessor is null.", methodName));
				}
			}
			else
			{
				LogUtils.Log(ELogLevel.Warn, string.Format("{0}: Void operation aborted because the given data is null.", methodName));
			}

			return retVal;
		}

		/// <summary>
		/// A void counts as offline when the driver set ReprocessRequired on the returned data.
		/// Null data counts as online.
		/// </summary>
		protected static bool IsVoidOperationOffline(LoyaltyModuleData loyaltyModuleData)
		{
			bool retVal = false;

			if (loyaltyModuleData != null)
			{
				retVal = loyaltyModuleData.ReprocessRequired;
			}
			
			return retVal;
		}

		protected static void ResetGuestCheckStoredValueCardAuthPending(LoyaltyModuleData data)
		{
		}

		/// <summary>
		/// Posts the driver's results to the check. When the driver returned posting items, they go
		/// through the multiple-item utility; otherwise a single extensibility entry is added. data
		/// must not be null.
		/// </summary>
		internal static bool PerformOpsCheckDetailProcessing(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			CommandModuleCommonHelper.LogDebug("PerformOpsCheckDetailProcessing", "Perform Ops check detail processing.", IsLoggingEnabled);

			bool retVal = false;

			if (data.LoyaltyPostingItems != null && data.LoyaltyPostingItems.Count > 0)
			{
				retVal = AddExtensibilityDataToMultipleCheckDetail(data, loyaltyHandler);
			}
			else
			{
				retVal = AddExtensibilityDataToCheckDetail(data, loyaltyHandler);
			}

			return retVal;
		}

		/// <summary>
		/// Builds the main utility for data plus one utility for each posting item with a non-zero
		/// amount, then adds them all in one AddExtensibilityDataToMultipleItems call. On failure,
		/// the utility's own error text is preferred over the generic message.
		/// </summary>
		protected static bool AddExtensibilityDataToMultipleCheckDetail(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			string methodName = "AddExtensibilityDataToMultipleCheckDetail";

			bool retVal = false;

			CheckDetailItemModifierUtilityData<LoyaltyModuleData> dataUtility = CreateCheckDetailItemModifierUtilityData(data, loyaltyHandler);

			List<CheckDetailItemModifierUtilityData<LoyaltyModuleData>> posItemCheckDetailUtilityData = CreateCheckDetailPosItemsModifierUtilityData(data, loyaltyHandler);

			List<CheckDetailItemModifierUtilityDataBase> dataUtilityBase = new List<CheckDetailItemModifierUtilityDataBase>();

			// Copies each item into a list of the base type, which is the list type
			// AddExtensibilityDataToMultipleItems takes.
			foreach (CheckDetailItemModifierUtilityData<LoyaltyModuleData> item in posItemCheckDetailUtilityData)
			{
				dataUtilityBase.Add(item);
			}

			if (CheckDetailMultipleItemModifierUtility.AddExtensibilityDataToMultipleItems(dataUtility, dataUtilityBase))
			{
				retVal = true;
			}
			else
			{
				var error = string.Format("Error occurred while attempting to add extensibility data to the check.");
				if (!string.IsNullOrEmpty(dataUtility.CheckDetailItemModifierUtilityError))
				{
					error = dataUtility.CheckDetailItemModifierUtilityError;
				}

				CommandModuleCommonHelper.SetOpsProcessingError(methodName, error, IsLoggingEnabled);
			}

			return retVal;
		}

		/// <summary>
		/// Adds a single extensibility entry for data. A null utility means construction failed and
		/// was already reported, so only an abort is logged here.
		/// </summary>
		protected static bool AddExtensibilityDataToCheckDetail(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			string methodName = "AddExtensibilityDataToCheckDetail";

			bool retVal = false;

			CheckDetailItemModifierUtilityData<LoyaltyModuleData> dataUtility = CreateCheckDetailItemModifierUtilityData(data, loyaltyHandler);

			if (dataUtility != null)
			{
				if (CheckDetailItemModifierUtility.AddExtensibilityDataToCheckDetail(dataUtility))
				{
					retVal = true;
				}
				else
				{
					InterpretCheckModifierUtilityError(data, dataUtility);
				}
			}
			else
			{
				CommandModuleCommonHelper.LogError(methodName, "Aborting operation because the CheckDetailItemModifierUtilityData object could not be created.", IsLoggingEnabled);
			}

			return retVal;
		}

		/// <summary>
		/// Always records an ops processing error. Only the three posting privilege failures also
		/// set a specific LastError on data; any other processing error leaves LastError unchanged.
		/// </summary>
		protected static void InterpretCheckModifierUtilityError(LoyaltyModuleData data, CheckDetailItemModifierUtilityData<LoyaltyModuleData> checkDetailItemModifierUtilityData)
		{
			var error = string.Format("Error occurred while attempting to add extensibility data to the check.");
			if (!string.IsNullOrEmpty(checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError))
			{
				error = checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError;
			}

			CommandModuleCommonHelper.SetOpsProcessingError("InterpretCheckModifierUtilityError", error, IsLoggingEnabled);

			switch (checkDetailItemModifierUtilityData.UtilityProcessingError)
			{
				case CheckDetailItemModifierUtility.ProcessingErrorEnum.ServiceChargePostingPrivilegeFailure:
					{
						data.LastError = new CommandModuleException(CommandModuleError.NoPrivilegeServiceChargePosting, checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError);
					} break;
				case CheckDetailItemModifierUtility.ProcessingErrorEnum.DiscountPostingPrivilegeFailure:
					{
						data.LastError = new CommandModuleException(CommandModuleError.NoPrivilegeDiscountPosting, checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError);
					} break;
				case CheckDetailItemModifierUtility.ProcessingErrorEnum.PaymentPostingPrivilegeFailure:
					{
						data.LastError = new CommandModuleException(CommandModuleError.NoPrivilegePaymentPosting, checkDetailItemModifierUtilityData.CheckDetailItemModifierUtilityError);
					} break;
			}
		}

		/// <summary>
		/// Returns null when the utility's constructor throws, after recording the exception as an
		/// ops processing error.
		/// </summary>
		protected static CheckDetailItemModifierUtilityData<LoyaltyModuleData> CreateCheckDetailItemModifierUtilityData(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			LoyaltyCheckDetailItemModifierUtilityData utilityData = null;

			try
			{
				utilityData = new LoyaltyCheckDetailItemModifierUtilityData(loyaltyHandler, data);
			}
			catch (Exception ex)
			{
				var error = string.Format("An error occurred while attempting to create the LoyaltyCheckDetailItemModifierUtilityData object: {0}", ex.Message);
				CommandModuleCommonHelper.SetOpsProcessingError("CreateCheckDetailItemModifierUtilityData", error, IsLoggingEnabled);
			}

			return utilityData;
		}

		/// <summary>
		/// Posting items with an amount of 0 are skipped, so they never reach the check. Unlike the
		/// single-item factory, a constructor exception here is not caught and propagates to the
		/// caller.
		/// </summary>
		protected static List<CheckDetailItemModifierUtilityData<LoyaltyModuleData>> CreateCheckDetailPosItemsModifierUtilityData(LoyaltyModuleData data, LoyaltyFunctions loyaltyHandler)
		{
			List<CheckDetailItemModifierUtilityData<LoyaltyModuleData>> dataUtility = new List<CheckDetailItemModifierUtilityData<LoyaltyModuleData>>();

			foreach (LoyaltyPostingItem posItem in data.LoyaltyPostingItems)
			{
				if (posItem.Amount != 0)
				{
					LoyaltyCheckDetailItemModifierUtilityData utilityItemData = new LoyaltyCheckDetailItemModifierUtilityData(loyaltyHandler, data, posItem);
					dataUtility.Add(utilityItemData);
				}
			}

			return dataUtility;
		}
	}
}
