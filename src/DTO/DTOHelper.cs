namespace Elmetor.Ops.DTO
{
    #region namespace references

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Elmetor.Ops.CommandHandlers;
    using Elmetor.Ops.Communications;
    using Elmetor.Ops.Input;
    using Elmetor.Ops.OpsText;
    using Elmetor.Ops.State;
    using Elmetor.PosCore.Common;
    using Elmetor.PosCore.DataStore;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.GuestProfile;
    using Elmetor.PosCore.Posting;
    using Elmetor.PosCore.Text;
    using Elmetor.TotalsPosting;

    #endregion

    /// <summary>
    /// Helper methods for the DTO functionality
    /// </summary>
    internal class DTOHelper
    {
        #region Check and Handle DTO Order Info Change

        /// <summary>
        /// Checks to see if we have changed some the within the DTO Order Info  
        /// </summary>
        /// <param name="opsProcessor">Ops Processor to use</param>
        /// <returns>The result of handling the change, or success if nothing was changed.</returns>
        internal static CommandResult CheckAndHandleDTOOrderInfoChange(OpsProcessor opsProcessor)
        {
            // Nothing to compare unless a DTO check is open with its context loaded. Success lets
            // the calling command carry on as though nothing changed.
            if ((opsProcessor.OpsContext.DTOCheckActive == false) ||
               (opsProcessor.OpsContext.DeliveryTakeoutInfo == null))
            {
                return CommandResult.Success;
            }

            // checkInfo.Customer holds the values edited on the DTO tabs, and customerInfo holds
            // what is on the guest check. The compare helpers take them in that order.
            DTOCheckContext checkInfo = opsProcessor.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo;
            Customer customerInfo = opsProcessor.CheckSession.GuestCheck.CustomerDetails;

            if (checkInfo == null || customerInfo == null)
            {
                return CommandResult.Success; //Success here because the cancel/save button will already be hidden from the screen
            }

            //Changed the customer information if changes were made or if vehicle information was changed
            if (HasCustomerInfoChanged(checkInfo.Customer, customerInfo) ||
                (opsProcessor.OpsContext.CurbsideCheckActive && HasVehicleInfoChanged(checkInfo.Customer, customerInfo)))
            {
                return HandleCustomerAndVehicleInfoChange(opsProcessor);
            }
            // Check and prompt the user to handle Order notes change
            else if (HasOrderNotesChanged(checkInfo.OrderNotes, opsProcessor.CheckSession.GuestCheck.OrderNotes))
            {
                return HandleOrderNotesChange(opsProcessor);
            }
            // Check and prompt the user to handle Delivery Information changes
            else if (opsProcessor.OpsContext.DeliveryCheckActive && HasAddressInfoChanged(checkInfo.Customer, customerInfo))
            {
                return HandleAddressInfoChange(opsProcessor);
            }

            return CommandResult.Success;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Picks up the DTO check from storage and updates the necesary information on the given check session
        /// </summary>
        /// <param name="dtoCheck">DTO check to pickup</param>
        /// <param name="OP">Ops Processor</param>
        /// <param name="chb">Command handler to use</param>
        /// <param name="checkSession">Ref check session to refresh</param>
        /// <returns>The operation result</returns>
        internal static CommandResult PickupDTOCheck(DTOCheck dtoCheck, OpsProcessor OP, CommandHandlerBase chb, ref CheckSession checkSession)
        {
            ReadPickupCheckParameters readParams = new ReadPickupCheckParameters();
            readParams.CheckGuid = dtoCheck.CheckSummaryData.Guid;
            readParams.ClaimOwnership = true;
            CGwCheck fullCheck = null;
            bool pickupNotRefreshed = false;
            bool sendTakeCheckover = false;

            CommandResult result = PickUpCheckUtils.ReadCheckWithOverrides(OP, chb, checkSession.GuestCheck, readParams, ref fullCheck,
                                                                           ref pickupNotRefreshed, ref sendTakeCheckover);
            if (result.IsFailed)
            {
                return result;
            }
            // Switch to the revenue center stored on the check before the check session loads it,
            // so definitions and the serving period match where the check lives. This relies on
            // fullCheck being set whenever ReadCheckWithOverrides did not fail.
            SetRevenueCenter(new RevCtrID(fullCheck.total.RevCtrDbId), OP);
            AppOfflineInfo appOfflineInfo = new AppOfflineInfo(OP);
            PosCoreResult checkResult = checkSession.PickUpCheck(appOfflineInfo, fullCheck, OP.DataStore);
            if (checkResult.IsFailed)
            {
                // The check was claimed for ownership on read, so a failed load must clear the
                // open-on-system mark, or the check stays locked to this workstation.
                ClearCheckOpenOnSystem(checkSession.GuestCheck, OP);
                OpsLogger.LogAlways(string.Format("Failed to pickup check {0} rc={1}", fullCheck.total.CheckNumber, checkResult));
                return new CommandResult(checkResult);
            }
            // The employee is set only after a successful pickup, so a failed pickup never changes
            // who owns the check.
            checkSession.GuestCheck.SetCheckEmployee(checkSession.EmplSession, false);
            return CommandResult.Success;
        }

        /// <summary>
        /// Writes the check to storage
        /// </summary>
        /// <param name="OP">Ops Processor</param>
        /// <param name="checkSession">Check session to write</param>
        /// <returns>Operation result</returns>
        internal static CommandResult WriteCheck(OpsProcessor OP, CheckSession checkSession)
        {
            PosCoreResult writeCheckResult = PostTotals.PostSaleWriteCheck(new AppOfflineInfo(OP), OP.DataStore, checkSession.TransState,
                                                                           checkSession.GuestCheck, OP.Journal);
            if (writeCheckResult.IsFailed)
            {
                // A failed write also releases the open-on-system mark, so the check is not left
                // open here. The write error is returned, not the result of clearing.
                ClearCheckOpenOnSystem(checkSession.GuestCheck, OP);
                return new CommandResult(writeCheckResult);
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Prompts the user for a delivery employee
        /// </summary>
        /// <param name="OP">Ops Processor</param>
        /// <param name="deliveryEmployeeID">Employee Id that was selected</param>
        /// <param name="addremoveentry">True or false based on whether we are adding a remove entry into the employee list.</param>
        /// <param name="showall">True or false if we will show that are non-courier employee or only courier employees</param>
        /// <returns>Ops command result</returns>
        public static CommandResult GetDeliveryEmployeeID(OpsProcessor OP, out long deliveryEmployeeID, bool addremoveentry, bool showall)
        {
            // -1 means nothing was chosen, 0 means the courier is removed, and any other value is
            // the selected employee's ID. The value is -1 on every cancel path.
            deliveryEmployeeID = -1;

            OpsCourierRequest empReq = new OpsCourierRequest(OP.Text, OP.CurrentLangId);
            empReq.ShowRemoveCourier = addremoveentry;
            empReq.EmployeeList.PopulateRevenueCenters(OP);

            List<DbEmployee> dbEmployees = OP.DataStore.ReadAllEmployees();

            for (int i = 0; i < dbEmployees.Count; i++)
            {
                DbRolePrivilegeSet rolePrivileges = OP.DataStore.ReadRolePrivilegesByEmployee(dbEmployees[i].EmployeeID);
                // Employees whose role privileges cannot be read are skipped, never shown.
                if (rolePrivileges == null) continue; // Unable able to get the role privileges for this employee, so we can't process

                // The employee record and the role must both allow delivery. A courier role on an
                // employee not flagged for delivery is left out.
                if (dbEmployees[i].AvailableForDelivery == false && rolePrivileges.AllowAsDeliveryEmployee == true)
                {
                    continue; //We don't need to continue processing this employee since the role and employee setup don't mach
                }

                // Non-courier employees are listed only when the signed-in employee may assign
                // non-couriers.
                if (rolePrivileges.AllowAsDeliveryEmployee == false && OP.EmplSession.RolePrivileges.AllowAssignNonCourier == false)
                {
                   continue; //We don't need to continue processing this employee since the role and employee setup don't mach
                }

                EmployeeInfo empInfo = new EmployeeInfo(dbEmployees[i], OP.DataStore, OP.CurrentLangId);
                // Trainees are left out unless the DoNotAutoTransferToCourier posting option is
                // set.
                if (empInfo.m_emplDef.Training && !OP.TransactionState.PropertyParm.Posting.DoNotAutoTransferToCourier)
                {
                    continue; //We don't have the AutoTransferCourier enabled and the employee is marked as a trainee so we can't propcess this employee
                }

                empInfo.IsCourier = rolePrivileges.AllowAsDeliveryEmployee;
                empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                // Only employees who work in the workstation's current revenue center are offered.
                if (empInfo.RevenueCenters.Contains(OP.CurrentWsRvcId.Value))
                {
                    empReq.EmployeeList.Add(empInfo); //The employee has everything they need to the list of selected employees
                }
            }

            // With a remove entry the list may be empty, because removing the courier is still a
            // valid choice. Without one, an empty list ends the command.
            if (!addremoveentry && empReq.EmployeeList.Count == 0)
            {
                OP.ShowError(EErrorIds.NoCourierAvailable); // No courier availiable show an error message and cancel
                return CommandResult.Cancelled;
            }
            if (OP.EmplSession.RolePrivileges.AllowAssignNonCourier)
            {
                empReq.ShowCourierFilter = true;
            }
            else
            {
                empReq.ShowCourierFilter = false;
            }

            empReq.EmployeeList.SortOrder = EmployeeInfoListSortOrder.LastName;
            OP.RunRequest(empReq);
            if (!empReq.Success) return CommandResult.Cancelled; // User hit cancel

            // Remove takes precedence over any selection. If the request succeeds with neither,
            // the ID stays -1 and the result is still Success.
            if (empReq.RemoveCourierFlag)
            {
                deliveryEmployeeID = 0;
            }
            else if (empReq.SelectedEmployee != null)
            {
                deliveryEmployeeID = empReq.SelectedEmployee.EmployeeId;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Gets the list of available couriers
        /// </summary>
        /// <param name="OP">Ops Processor</param>
        /// <param name="listFilter">Type of list being filtered</param>
        /// <returns>List of employees found</returns>
        public static List<DTOCourierInfo> GetCourierList(OpsProcessor OP, DTOCourierListFilter listFilter)
        {
            List<DTOCourierInfo> returnValue = new List<DTOCourierInfo>();

            List<DbEmployee> dbEmployees = OP.DataStore.ReadAllEmployees();
            for (int i = 0; i < dbEmployees.Count; i++)
            {
                bool checkEmp = false;

                // Unassigned means available for delivery and not already on a dispatch check.
                // Assigned means on a dispatch check, whatever the availability flag says. All is
                // the union of the two.
                if (listFilter == DTOCourierListFilter.Any || listFilter == DTOCourierListFilter.Unassigned)
                {
                    checkEmp = dbEmployees[i].AvailableForDelivery;
                    if (checkEmp && listFilter == DTOCourierListFilter.Unassigned)
                    {
                        if (EmployeeAssignedToDeliveryCheck(OP, dbEmployees[i].EmployeeID))
                        {
                            checkEmp = false;
                        }
                    }
                }

                if (listFilter == DTOCourierListFilter.Any || listFilter == DTOCourierListFilter.Assigned)
                {
                    // This runs only when the first test did not already include the employee.
                    // Under All, this adds assigned couriers who are not flagged available.
                    if (checkEmp == false)
                    {
                        checkEmp = EmployeeAssignedToDeliveryCheck(OP, dbEmployees[i].EmployeeID);
                    }
                }

                //Okay we have something to check, continue processing
                if (checkEmp)
                {
                    EmployeeInfo empInfo = new EmployeeInfo(dbEmployees[i], OP.DataStore, OP.CurrentLangId);
                    empInfo.SetEmployeeRevenueCenters(OP.TransactionState.UwsDef.RevenueCenters);
                    if (empInfo.RevenueCenters.Contains(OP.CurrentWsRvcId.Value))
                    {
                        returnValue.Add(new DTOCourierInfo(OP.OpsContext.DeliveryTakeoutInfo, dbEmployees[i]));
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Checks if the employee is already assigned to the check or one of the other checks
        /// </summary>
        /// <param name="OP">Ops Processor</param>
        /// <param name="employeeID">Employee ID to check</param>
        /// <returns>True or false based on whether the courier is already assigned to another check or not</returns>
        private static bool EmployeeAssignedToDeliveryCheck(OpsProcessor OP, EmployeeID employeeID)
        {
            bool returnValue = false;

            // With no DTO context or no dispatch list, no employee counts as assigned.
            if (OP.OpsContext.DeliveryTakeoutInfo != null && OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList != null)
            {
                foreach (DTOCheck dtoCheck in OP.OpsContext.DeliveryTakeoutInfo.DeliveryDispatchCheckList)
                {
                    // A dispatch check with no courier holds 0 or -1. Those values match no
                    // employee ID, provided real IDs are positive.
                    if (dtoCheck.DeliveryEmployeeID == (long)employeeID)
                    {
                        returnValue = true;
                        break;
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Get Order types with method set.
        /// </summary>
        /// <param name="opsProcessor">Ops Processor</param>
        /// <param name="orderType">The selected order type.</param>
        /// <returns>Operation result.</returns>
        public static CommandResult GetOrderTypesWithMethod(OpsProcessor opsProcessor, out RvcOrderType orderType)
        {
            orderType = null;

            if (opsProcessor != null)
            {
                CheckSession checkSession = opsProcessor.CheckSession;
                
                // Only active order types that have an order method are offered. A null type list
                // is treated as empty and reported as an error, not a cancel.
                var activeTypesWithMethod =
                checkSession.RvcParm.OrderTypes.RvcOrderTypeList == null ? null :
                checkSession.RvcParm.OrderTypes.RvcOrderTypeList.Where(ot => ot.IsActive && ot.OrderMethod != null);

                // Count() runs the Where query again, and the foreach below runs it a third time.
                if (activeTypesWithMethod == null || activeTypesWithMethod.Count() == 0)
                {
                    return new CommandResult(EErrorIds.CanNotFindCompatibleItem);
                }

                SelectionRequest selectReq = new SelectionRequest();

                selectReq.Title  = new TransTextString(OpsText.ETitlesIds.DESTINATION, opsProcessor.Text);
                selectReq.Prompt = new TransTextString(OpsText.EPromptsIds.DESTINATION, opsProcessor.Text);

                foreach (var ot in activeTypesWithMethod)
                {
                    SelectionRequestEntry selectEntry = new SelectionRequestEntry();
                    // The order type index serves as the entry number, the ID and the dictionary
                    // key. Two types with the same index would collide when added.
                    selectEntry.Number = ot.OrdTypeIndex;
                    selectEntry.ID = ot.OrdTypeIndex;
                    selectEntry.Data = ot;

                    DbOrderType dbOrder = opsProcessor.DataStore.ReadOrderTypeByID(ot.OrdTypeID);
                    
                    if (dbOrder == null)
                    {
                        // If the order type record cannot be read, its index is shown as the name.
                        selectEntry.Name = new FixedString(selectEntry.Number.ToString());
                    }
                    else
                    {
                        selectEntry.Name = dbOrder.Name;
                    }

                    selectReq.Entries.Add(selectEntry.Number, selectEntry);
                }

                if (opsProcessor.RunRequest(selectReq))
                {
                    orderType = (RvcOrderType)selectReq.SelectedEntry.Data;
                    return CommandResult.Success;
                }
            }

            // A null processor and a dismissed selection both return Cancelled with orderType left
            // null.
            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Confirm the order tied to the check is confirmed by the customer.
        /// </summary>
        /// <param name="opsProcessor">Ops Processor</param>
        public static void ConfirmOrderOnFullTender(OpsProcessor opsProcessor)
        {
            var checkSession = opsProcessor.CheckSession;
            // The confirmation time is in UTC, and the journal records the same value that was
            // stored on the check.
            checkSession.GuestCheck.OrderConfirmedDateTime = DateTime.UtcNow;
            opsProcessor.Journal.LogConfirmOrderJournal(checkSession.GuestCheck, checkSession.GuestCheck.OrderConfirmedDateTime);
        }

        /// <summary>
        /// Show a confirmation pop up to the user before the prompt to tender on a DTO check
        /// </summary>
        /// <param name="opsProcessor">The Ops Processor</param>
        /// <returns>Command Result</returns>
        internal static CommandResult TenderOrderConfirmationPrompt(OpsProcessor opsProcessor)
        {
            // Failure is returned only when there is no ops context or no DTO context, and then no
            // prompt is shown.
            CommandResult returnValue = CommandResult.Failure;
            OpsContext context = opsProcessor.OpsContext;
            DTOContext dtoContext = opsProcessor.OpsContext.DeliveryTakeoutInfo;

            if (context != null && dtoContext != null)
            {
                //Force a full refresh so we get the latest quote cache timings
                OpsCommand refreshQuote = new OpsCommand(OpsCommandType.RefreshQuote);
                opsProcessor.OpsContext.ProcessCommand(refreshQuote);

                StringBuilder summaryMessage = new StringBuilder();
                //Collection Date
                summaryMessage.AppendLine(StringUtils.SafeStringFormat(new TransTextString(OpsText.EConfirmIds.EST_COLLECTION_DATE, opsProcessor.Text).GetString(opsProcessor.CurrentLangId), dtoContext.CurrentOpenDTOCheckInfo.CollectionDate));
                //Collection Time
                summaryMessage.AppendLine(StringUtils.SafeStringFormat(new TransTextString(OpsText.EConfirmIds.EST_COLLECTION_TIME, opsProcessor.Text).GetString(opsProcessor.CurrentLangId), dtoContext.CurrentOpenDTOCheckInfo.CollectionTime));

                // if the check is a Delivery check
                if (opsProcessor.OpsContext.DeliveryCheckActive)
                {
                    // The delivery estimate line is added only for delivery checks. Takeout shows
                    // collection date and time only.
                    summaryMessage.AppendLine(StringUtils.SafeStringFormat(new TransTextString(OpsText.EConfirmIds.EST_DELIVERY_TIME, opsProcessor.Text).GetString(opsProcessor.CurrentLangId), dtoContext.CurrentOpenDTOCheckInfo.DeliveryDateTime));
                }

                // Prompt the user, if they select no, we can simply do nothing :) easy!
                if (opsProcessor.AskQuestion(EConfirmIds.ORDER_CONF_PMT, summaryMessage.ToString()))
                {
                    returnValue = CommandResult.Success;
                }
                else
                {
                    returnValue = CommandResult.Cancelled;
                }

                //The user has seen the summary quote so we can mark it as we have seen it on the local context
                opsProcessor.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.OrderQuoteShown = true;
            }
            return returnValue;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Set the current revenue center
        /// </summary>
        /// <param name="rvcId">Revenue center id</param>
        /// <param name="OP">Ops processor</param>
        private static void SetRevenueCenter(RevCtrID rvcId, OpsProcessor OP)
        {
            // Definitions are reloaded only when the check belongs to another revenue center than
            // the current one.
            if (OP.TransactionState.RvcId != rvcId)
            {
                OP.RefreshDefinitions(rvcId); //This will get the revenue center correct based on where the check lives
                OP.CheckSession.SetServingPeriod(); //This will get the current serving period based on what we have done
            }
        }

        /// <summary>
        /// Clears the check from the open on system table
        /// </summary>
        /// <param name="check">Check to clear open</param>
        /// <param name="OP">Ops processor</param>
        /// <returns>Result of operation</returns>
        private static CommandResult ClearCheckOpenOnSystem(GuestCheck check, OpsProcessor OP)
        {
            // A successful clear is reported as Cancelled, so callers stop the command. A failed
            // clear passes its own failure back.
            CommandResult returnValue = OP.CancelCheckOpenOnSystem(check, true);
            if (returnValue.IsSuccess)
            {
                returnValue = CommandResult.Cancelled;
            }
            return returnValue;
        }


        /// <summary>
        /// Check and compare the customer information with other information for changes
        /// </summary>
        /// <param name="customerDetail">Customer information</param>
        /// <param name="checkCustomerDetail">Customer information on check</param>
        /// <returns>true or false based on if any changes were made for any fields</returns>
        private static bool HasCustomerInfoChanged(Customer customerDetail, Customer checkCustomerDetail)
        {
            // If either side is null, no change is reported.
            if (customerDetail != null && checkCustomerDetail != null)
            {
                // Phone is compared directly, while names treat null and empty as equal. So a null
                // phone against an empty one counts as a change.
                if (customerDetail.Phone != checkCustomerDetail.Phone)
                {
                    return true;
                }

                // The names are compared with ordinal, case-sensitive string equality, so a change
                // in case alone counts as a change.
                if ((customerDetail.FirstName != null ? customerDetail.FirstName : string.Empty) != (checkCustomerDetail.FirstName != null ? checkCustomerDetail.FirstName : string.Empty))
                {
                    return true;
                }

                if ((customerDetail.LastName != null ? customerDetail.LastName : string.Empty) != (checkCustomerDetail.LastName != null ? checkCustomerDetail.LastName : string.Empty))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check and compare the customer information with other information for changes
        /// </summary>
        /// <param name="customerDetail">Customer information</param>
        /// <param name="checkCustomerDetail">Customer information on check</param>
        /// <returns>true or false based on if any changes were made for any fields</returns>
        private static bool HasVehicleInfoChanged(Customer customerDetail, Customer checkCustomerDetail)
        {
            if (customerDetail != null && checkCustomerDetail != null)
            {
                if ((customerDetail.VehicleDescription != null ? customerDetail.VehicleDescription : string.Empty) != (checkCustomerDetail.VehicleDescription != null ? checkCustomerDetail.VehicleDescription : string.Empty))
                {
                    return true;
                }

                if ((customerDetail.VehicleLicensePlate != null ? customerDetail.VehicleLicensePlate : string.Empty) != (checkCustomerDetail.VehicleLicensePlate != null ? checkCustomerDetail.VehicleLicensePlate : string.Empty))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Confirm and prompt the user to handle the change
        /// </summary>
        /// <param name="opsProcessor">The ops processor</param>
        /// <returns>Ops command result</returns>
        private static CommandResult HandleCustomerAndVehicleInfoChange(OpsProcessor opsProcessor)
        {
            // Yes saves the guest tab and No cancels the tab edits, and both results come from
            // that command. Dismissing the dialog returns Cancelled and leaves the edits in place.
            OpsAskYesNoCancelRequest.Result confirm = opsProcessor.AskYesNoCancelQuestion(EConfirmIds.DELIVERY_SAVE_CONFIRM);

            if (confirm == OpsAskYesNoCancelRequest.Result.YES)
            {
                OpsCommand command = new OpsCommand(OpsCommandType.DTOGuestInfoTabSave);
                return opsProcessor.OpsContext.ProcessCommand(command);
            }
            else if (confirm == OpsAskYesNoCancelRequest.Result.NO)
            {
                OpsCommand command = new OpsCommand(OpsCommandType.DTOGuestInfoTabCancel);
                return opsProcessor.OpsContext.ProcessCommand(command);
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Confirm and propmt the user with the order notes change
        /// </summary>
        /// <param name="opsProcessor">The Ops Processor</param>
        /// <returns>Ops command result</returns>
        private static CommandResult HandleOrderNotesChange(OpsProcessor opsProcessor)
        {
            OpsAskYesNoCancelRequest.Result confirm = opsProcessor.AskYesNoCancelQuestion(EConfirmIds.DELIVERY_SAVE_CONFIRM);

            if (confirm == OpsAskYesNoCancelRequest.Result.YES)
            {
                OpsCommand command = new OpsCommand(OpsCommandType.DTOOrderNotesTabSave);
                return opsProcessor.OpsContext.ProcessCommand(command);
            }
            else if (confirm == OpsAskYesNoCancelRequest.Result.NO)
            {
                OpsCommand command = new OpsCommand(OpsCommandType.DTOOrderNotesTabCancel);
                return opsProcessor.OpsContext.ProcessCommand(command);
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Compare the order notes from the tab and the notes on the check
        /// </summary>
        /// <param name="orderNotes">Order notes from tab</param>
        /// <param name="checkOrderNotes">Order notes from the check</param>
        /// <returns>true/false based on whether we detected a change or not</returns>
        private static bool HasOrderNotesChanged(string orderNotes, string checkOrderNotes)
        {
            // Null and empty notes count as equal. Any other difference, including whitespace or
            // case, counts as a change.
            if ((orderNotes != null ? orderNotes : string.Empty) != (checkOrderNotes != null ? checkOrderNotes : string.Empty))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Compare the address on the tab and the address on the check
        /// </summary>
        /// <param name="customerDetail"> The cusotmer object</param>
        /// <param name="checkCustomerDetail">The customer object on the check</param>
        /// <returns>true/false based on whether we detected a change or not</returns>
        private static bool HasAddressInfoChanged(Customer customerDetail, Customer checkCustomerDetail)
        {
            if (customerDetail != null && checkCustomerDetail != null)
            {
                // Every address field treats null as empty before comparing, so clearing a field
                // to empty against a null value is not a change.
                String customerPostalCode = customerDetail.PostalCode;
                if (customerPostalCode == null)
                {
                    customerPostalCode = String.Empty;
                }

                String checkPostalCode = checkCustomerDetail.PostalCode ?? String.Empty;
                if (customerPostalCode != checkPostalCode)
                {
                    return true;
                }

                if ((customerDetail.AddressLine1 != null ? customerDetail.AddressLine1 : string.Empty) != (checkCustomerDetail.AddressLine1 != null ? checkCustomerDetail.AddressLine1 : string.Empty))
                {
                    return true;
                }

                if ((customerDetail.AddressLine2 != null ? customerDetail.AddressLine2 : string.Empty) != (checkCustomerDetail.AddressLine2 != null ? checkCustomerDetail.AddressLine2 : string.Empty))
                {
                    return true;
                }

                if ((customerDetail.StateProvince != null ? customerDetail.StateProvince : string.Empty) != (checkCustomerDetail.StateProvince != null ? checkCustomerDetail.StateProvince : string.Empty))
                {
                    return true;
                }

                if ((customerDetail.City != null ? customerDetail.City : string.Empty) != (checkCustomerDetail.City != null ? checkCustomerDetail.City : string.Empty))
                {
                    return true;
                }

                if ((customerDetail.CountryRegion != null ? customerDetail.CountryRegion : string.Empty) != (checkCustomerDetail.CountryRegion != null ? checkCustomerDetail.CountryRegion : string.Empty))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prompt the user and save the address information
        /// </summary>
        /// <param name="opsProcessor">The Ops Processor</param>
        /// <returns>Ops command result</returns>
        private static CommandResult HandleAddressInfoChange(OpsProcessor opsProcessor)
        {
            // The answers work as in the guest info prompt, but run the delivery info tab save or
            // cancel commands.
            OpsAskYesNoCancelRequest.Result confirm = opsProcessor.AskYesNoCancelQuestion(EConfirmIds.DELIVERY_SAVE_CONFIRM);

            if (confirm == OpsAskYesNoCancelRequest.Result.YES)
            {
                OpsCommand command = new OpsCommand(OpsCommandType.DTODeliveryInfoTabSave);
                return opsProcessor.OpsContext.ProcessCommand(command);
            }
            else if (confirm == OpsAskYesNoCancelRequest.Result.NO)
            {
                OpsCommand command = new OpsCommand(OpsCommandType.DTODeliveryInfoTabCancel);
                return opsProcessor.OpsContext.ProcessCommand(command);
            }

            return CommandResult.Cancelled;
        }
        #endregion
    }
}
