/*
 * These helpers sit between the cash management screens and the back-end gateways, and every call
 * reads its services and context from the OperationalParameters argument: logger, data model
 * interface, totals posting gateway, UTR keys, workstation, location and revenue center numbers.
 * Receptacle queries build a CMEGatewayFilter or a request object, send it, and return the
 * response without further checks. GetReceptacleDetail and UpdateReceptacleDetails choose a
 * gateway by the length of the receptacle guid: guids longer than 35 characters go to TpEgw,
 * shorter ones go to DataModelInterface. AssignTillToCashDrawer sends a start-amount transaction
 * and, on a success code, prints a start-amount count sheet chit through the private
 * PrintCountSheetChit. SourceTransfer first refreshes both receptacles through
 * GetReceptacleDetail, then decides the transfer direction and builds one shared amount list for
 * both sides.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

using System.Diagnostics;
using System.Linq;
using System.Windows;
using Elmetor.CashManagement;
using Elmetor.CommandModule;
using Elmetor.LoyaltyCommand;
using Elmetor.Ops.CashManagement.Properties;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.Portability.Independent;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Infrastructure;
using Elmetor.PosCore.Text;
using Elmetor.TotalsPosting;
using Newtonsoft.Json;
using System.Media;
using ELMETOR.EGateway.Providers.Cash;
using Elmetor.EMarketCommand;
using static Elmetor.Ops.SmartAlertUtils;

namespace Elmetor.Ops.CashManagement
{
    internal static partial class ReceptacleHelper
    {

        #region DataModelInterface

        /// <summary>
        /// This method calls the Cash Management EGateway Request to retrieve the list of tills assigned for the Revenue Center.
        /// </summary>
        /// <param name="OP"></param>
        /// <returns></returns>
        public static CGwICMGetAssignedTillListResp GetAssignedTills(OperationalParameters OP)
        {
            // The query is scoped to the operations system location and the morning fiscal day
            // UTR. OP is dereferenced with no null check, so callers must pass a populated OP.
            CGwICMGetAssignedTillListResp devResp = OP.DataModelInterface.GetAssigned_Tills_List(CMEGatewayTransactionType.CM, 0, OP.OperationsSystemsLocationID, null, OP.FiscalDayUTRMorning, OP.SecurityValues);

            // The response is handed back as-is, with no check of its content, so callers must
            // test it before reading the till list.
            return devResp;
        }

        /// <summary>
        /// This method calls the Cash Management EGateway Request to retrieve the till assignments of an employee for the receptacle.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="dtl"></param>
        /// <param name="employee"></param>
        /// <returns>List of employees</returns>
        public static List<CGwEmployeeInformationRsp> GetEmployeeTillAssignments(OperationalParameters OP, CGwReceptacleDetail dtl, DbEmployee employee)
        {
            // The null-conditional operators only guard this log line. OP, dtl and employee are
            // all dereferenced directly below, so each must be non-null.
            OP?.Logger?.Debug($"Parameters - OP; dtl: {dtl}; employee: {employee}");

            // The method always returns this list, never null. It stays empty when the gateway
            // returns nothing or no entry matches.
            var assignedEmployeeList = new List<CGwEmployeeInformationRsp>();
            // Only the receptacle guid is sent to the gateway. The employee ID is kept on the
            // request object so the local filter below can compare against it.
            CGwICMGetAssignedEmployeesReq req = new CGwICMGetAssignedEmployeesReq
            {
                mReceptacleGuid = dtl.mGuid,
                mEmployeeID = employee.EmployeeID.Value
            };

            OP?.Logger?.Debug($"Sending CGwICMGetAssignedEmployeesReq to Cash Management. ReceptacleGuid:{req.mReceptacleGuid}");
            // The gateway returns every employee assigned to the receptacle. Narrowing to the
            // requested employee happens locally, not on the server.
            CGwICMGetAssignedEmployeesResp devResp = OP.DataModelInterface.GetAssigned_Employees(CMEGatewayTransactionType.CM, OP.SecurityValues, req.mReceptacleGuid, 0, 0, OP.OperationsSystemsLocationID, null, null);
            // A null response or a null assigned list both lead straight to the empty result.
            if (devResp?.mAssignedEmployeeList != null)
            {
                // Only the first assigned employee from the response that matches the employee
                // argument is returned, so the list holds zero or one entry.
                var employeesInfo = devResp.mAssignedEmployeeList.FirstOrDefault(e => e != null && e.mEmployeeID == req.mEmployeeID);
                if (employeesInfo != null)
                {
                    assignedEmployeeList.Add(employeesInfo);
                }
            }
            return assignedEmployeeList;
        }

        /// <summary>
        /// Gets the employees of the revenue center that are not in the list of assigned employees
        /// </summary>
        /// <param name="OP"> passed in operational parameters</param>
        /// <param name="dtl"> receptacle detail</param>
        /// <param name="revCtrID"> current revenue center for the property</param>
        /// <param name="assignedEmployeeList"> employees already assigned to a till</param>
        /// <returns>list of employees without an assigned till</returns>
        public static List<TotalsPosting.CGwEmployeeInformationRsp> GetEmployeesNotAssignedToTill(OperationalParameters OP, Elmetor.CashManagement.CGwReceptacleDetail dtl, DbKey.RevCtrID  revCtrID, List<TotalsPosting.CGwEmployeeInformationRsp> assignedEmployeeList)
        {
            // This stays null if the employee table lookup below throws.
            List<DbEmployee> employees = null;
            try
            {
                OP?.Logger?.Debug($"Parameters - OP; dtl: {dtl}; revCtrID: {revCtrID}; assignedEmployeeList: {assignedEmployeeList}");
                // Employees are read from the local employee table for the given revenue center.
                // Any exception from the lookup is written to the debug log and not rethrown.
                employees = OP.DbProvider.EmployeeTable.GetEmployees(1, revCtrID);
            }
            catch (Exception ex)
            {
                OP?.Logger?.Debug(string.Format("Exception occured. {0}", ex.ToString()));
            }

            // Iterate through all the employees and find the employees who are not assigned to a till within the list of employee information objects returned 

            return employees.Where(e =>
            {
                // An employee is kept only when no entry in assignedEmployeeList carries the same
                // ID, so assignedEmployeeList must be non-null. Example: table employees 10, 11
                // and 12 with assigned list {11} yield new response objects for 10 and 12, each
                // carrying only the ID and the name. Every employee is compared against every
                // assigned entry.
                return !assignedEmployeeList.Any(a =>
                e.EmployeeID.Value == a.mEmployeeID
                );
            }).Select(e => new TotalsPosting.CGwEmployeeInformationRsp
                    {
                        mEmployeeID = e.EmployeeID.Value,
                        mEmployeeName = e.Name
                    }).ToList();
            }

        #endregion DataModelInterface

        #region Receptacle Operations

        /// <summary>
        /// Calls Cash Management Egateway to get the list of Active Cash Management Receptacles.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="receptacleType"></param>
        /// <param name="getConfirmation"></param>
        /// <param name="titleId"></param>
        /// <param name="selectionId"></param>
        /// <param name="confirmId"></param>
        /// <param name="noneAvailable"></param>
        /// <param name="receptacle"></param>
        /// <returns></returns>
        public static CGwCMGetReceptacleListResp GetActiveReceptacleList(OperationalParameters OP,
            Elmetor.CashManagement.CMReceptacleType receptacleType,
            bool getConfirmation,
            ETitlesIds titleId,
            EPromptsIds selectionId,
            EConfirmIds confirmId,
            EErrorIds noneAvailable,
            out DbCmReceptacle receptacle)
        {
            // The out parameter is only ever set to null here, so callers always receive null and
            // must take the receptacle from the returned list.
            receptacle = null;
            OP?.Logger?.Debug($"Parameters - OP; receptacleType: {receptacleType}");

            // get list of receptacles of the selected type that are currently active
            var filter = new CMEGatewayFilter()
                .Add(DBRecords.DbCmReceptacle.ColCmReceptacleStatus.ToString(), Elmetor.CashManagement.CMReceptacleStatus.Active.ToString())
                .Add(DBRecords.DbCmReceptacleDetail.ColReceptacleType.ToString(), receptacleType.ToString())
                .Add(DBRecords.DbCmReceptacle.ColCreationObjectNum.ToString(), OP.WorkstationID.ToString());

            // The filter keeps receptacles that meet all three conditions: Active status, the
            // requested receptacle type, and a creation object number equal to this workstation's
            // ID. Active receptacles created on other workstations are therefore left out.
            var response = OP.DataModelInterface.GetReceptacleList(filter);

            // The logged count comes from mCount only when a detail list is present; otherwise it
            // logs 0.
            OP?.Logger?.Debug(string.Format("ReceptacleList received.  Count: {1}", receptacleType.ToString(), response.mReceptacleDetailList != null ? response.mCount : 0));

            return response;
        }

        /// <summary>
        /// Calls Cash Management EGateway to get the details of a specific receptable.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="dtl"></param>
        /// <returns></returns>
        public static CGwICMGetReceptacleDetailResp GetReceptacleDetail(OperationalParameters OP, CGwReceptacleDetail dtl)
        {
            // Gateway choice depends only on guid length. Example: a 36-character guid sets this
            // flag, and the lookup goes to TpEgw. A 20-character guid goes to DataModelInterface.
            // A null guid throws here.
            bool usingTotalsPostingGateway = dtl.mGuid.Length > 35;

            // Every identifying field is copied from the caller's detail. Only the revenue center
            // object number comes from OP, so the lookup always runs in the current revenue
            // center.
            var req = new CGwICMGetReceptacleDetailReq
            {
                mLocRef = dtl.mLocRef,
                mLocRef2 = dtl.mLocRef2,
                mLocRef3 = dtl.mLocRef3,
                mLocRef4 = dtl.mLocRef4,
                mLocRef5 = dtl.mLocRef5,
                mRvcObjectNum = OP.RvcObjectNumber,
                mReceptacleARN = dtl.mReceptacleARN,
                mReceptacleGuid = dtl.mGuid,
                mReceptacleID = dtl.mReceptacleID,
                mReceptacleName = dtl.mReceptacleName,
                mReceptacleNumber = dtl.mReceptacleNumber,
                mReceptacleTypeObjectNumber = dtl.mReceptacleTypeObjectNumber,
                mStatusObjectNumber = dtl.mStatusObjectNumber,
                mTemplateObjectNumber = dtl.mTemplateObjectNumber,
                mUserPublishedRef = dtl.mUserPublishedRef

            };

            // bool.Parse accepts only true or false text, ignoring case and surrounding
            // whitespace. Any other site setting value makes this line throw before a request is
            // sent.
            var serverBankAllowedOffline = bool.Parse(OP?.SiteSetting.GetValue(SiteSettingsIds.Ind_ServerBank_Offline));
            OP?.Logger?.Debug($"Parameters - OP; req: {req}; serverBankAllowedOffline: {serverBankAllowedOffline}");

            // Both gateways receive the same request type and return the same response type, so
            // callers do not need to know which one answered.
            return usingTotalsPostingGateway ? OP.TpEgw.GetReceptacleDetail(req) : OP.DataModelInterface.GetReceptacleDetail(req);
        }

        /// <summary>
        /// Calls Cash Management EGateway to get the list of Closed Cash Management Receptacles.
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="receptacleType"></param>
        /// <param name="getConfirmation"></param>
        /// <param name="titleId"></param>
        /// <param name="selectionId"></param>
        /// <param name="confirmId"></param>
        /// <param name="noneAvailable"></param>
        /// <param name="receptacle"></param>
        /// <returns></returns>
        public static CGwCMGetReceptacleListResp GetClosedReceptaclesAndSelectOne(OperationalParameters OP,
            CMReceptacleType receptacleType,
            bool getConfirmation,
            ETitlesIds titleId,
            EPromptsIds selectionId,
            EConfirmIds confirmId,
            EErrorIds noneAvailable,
            out DbCmReceptacle receptacle)
        {
            // As with the active list, the out parameter is only cleared. No receptacle is picked
            // here.
            receptacle = null;
            OP?.Logger?.Debug($"Parameters - OP; receptacleType: {receptacleType}; getConfirmation: {getConfirmation}; titleId: {titleId}; selectionId: {selectionId}; confirmId: {confirmId}; noneAvailale: {noneAvailable}");

            // get list of receptacles of the selected type that are currently closed
            var filter = new CMEGatewayFilter()
                .Add(DBRecords.DbCmReceptacle.ColCmReceptacleStatus.ToString(), Elmetor.CashManagement.CMReceptacleStatus.Closed.ToString())
                .Add(DBRecords.DbCmReceptacleDetail.ColReceptacleType.ToString(), receptacleType.ToString());

            // Unlike GetActiveReceptacleList, this filter has no workstation condition. It returns
            // closed receptacles of the type created on any workstation.
            var response = OP.DataModelInterface.GetReceptacleList(filter);

            return response;
        }

        /// <summary>
        /// Converts CMReceptacleType to ClassificationType. DbCmClass.mClassificationType is ClassificationType so we use this conversion when doing comparisons and setting the values.
        /// </summary>
        /// <param name="receptacleType"></param>
        /// <returns></returns>
        public static ClassificationType GetClassificationType(CMReceptacleType receptacleType)
        {
            // Till has no case of its own, so Till and any value not listed map to Miscellaneous.
            switch (receptacleType)
            {
                case CMReceptacleType.Server:
                    return ClassificationType.Server;
                case CMReceptacleType.Cashier:
                    return ClassificationType.Cashier;
                case CMReceptacleType.Routing:
                    return ClassificationType.Routing;
                case CMReceptacleType.Count:
                    return ClassificationType.Count;
                default:
                    return ClassificationType.Miscellaneous;
            }
        }

        /// <summary>
        /// Update Receptacle details
        /// This method uses the UpdateReceptacleDetails method
        /// (closes all open transactions and generates ICM transactions)
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="receptacleDetail"></param>
        public static void UpdateReceptacleDetails(OperationalParameters OP, CGwReceptacleDetail receptacleDetail, CMTransactionType transactionType)
        {
            // This overload sends no transaction detail and always performs the full, non-local
            // write.
            UpdateReceptacleDetails(OP, receptacleDetail, null, transactionType, false);
        }

        /// <summary>
        /// Update Receptacle details and publish update journal for local operations
        /// This method uses the UpdateReceptacleDetails method
        /// (closes all open transactions and generates ICM transactions transactions)
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="receptacleDetail"></param>
        public static void UpdateReceptacleDetails(OperationalParameters OP, CGwReceptacleDetail receptacleDetail,
            CGwICMTransactionDetail transactionDetail, 
            CMTransactionType transactionType, bool localOperationOnly)
        {
            // This is the same guid-length rule used by GetReceptacleDetail. A guid longer than 35
            // characters takes the totals posting branch below.
            bool usingTotalsPostingGateway = receptacleDetail.mGuid.Length > 35;
            OP?.Logger?.Debug($"Parameters - receptacleDetail: {receptacleDetail}; transactionDetail: {transactionDetail}; transactionType: {transactionType}; localOperationOnly: {localOperationOnly}; OP");

            OP.Logger?.Debug($"UpdateReceptacleDetails - Sending Update Receptacle Details request. Guid: " + receptacleDetail.mGuid);

            // The request carries the current revenue center, location, transaction type and
            // local-only flag. The receptacle and transaction lists are attached next.
            var req = new CGwICMWriteComboTransReq
            {
                mRvcObjNum = OP.RvcObjectNumber,
                mLocationObjNum = OP.LocationObjectNumber,
                mTransactionType = transactionType,
                mLocalOperation = localOperationOnly ? true : false,
            };
            // The request always carries exactly one receptacle: the one passed in.
            req.mReceptacleDetailList = new List<CGwReceptacleDetail>
            {
                 receptacleDetail
            };
            // The list gets one entry: the first item of any list already on the request,
            // otherwise transactionDetail. That entry is null when this method is reached through
            // the three-argument overload.
            req.mTransDetailList = new List<CGwICMTransactionDetail>
            {
                req.mTransDetailList?.FirstOrDefault() ?? transactionDetail
            };

            // Totals posting receptacles never print a count sheet chit here. Only the data model
            // branch prints.
            if (usingTotalsPostingGateway)
            {
                // For a totals posting receptacle, a local-only update is written through
                // DataModelInterface.WriteComboTransactionResult. Otherwise the combo transaction
                // goes to TpEgw.
                if (localOperationOnly)
                {
                    OP.DataModelInterface.WriteComboTransactionResult(req);
                }
                else
                {
                    OP.TpEgw.WriteComboTransaction(req);
                }
            }
            else
            {
                // Receptacles with shorter guids are always written through DataModelInterface.
                // The chit below prints only after that write returns and only when
                // OP.PrintCountSheetChit is set.
                OP.DataModelInterface.WriteReceptacleAndTransactionDetails(req);

                if (OP.PrintCountSheetChit)
                {
                    ReceptacleHelper.PrintCountSheetChit(OP, receptacleDetail);
                }
            }            
        }

        /// <summary>
        /// Gets the receptacle name for an ITranslatableString.
        /// </summary>
        /// <param name="receptacleType">Receptacle Type.</param>
        /// <param name="locRef">Loc Ref.</param>
        /// <returns>Receptacle Name</returns>
        public static ITranslatableString GetReceptacleName(CMReceptacleType receptacleType, string locRef)
        {
            // Till, Cashier and Server names are numbered. Example: Till with locRef "3" asks for
            // TillWithNumber with 3. A locRef of "0" is shown as number 1. Convert.ToInt32 throws
            // on text that is not a number. Count and Routing ignore locRef.
            switch (receptacleType)
            {
                case CMReceptacleType.Till:
                    return Res.GetByNumberWithDefaultValue(locRef == "0" ? 1 : Convert.ToInt32(locRef), EConstantValueIds.Till, ETitlesIds.TillWithNumber);

                case CMReceptacleType.Cashier:
                    return Res.GetByNumberWithDefaultValue(locRef == "0" ? 1 : Convert.ToInt32(locRef), EConstantValueIds.Cashier, ETitlesIds.CashierWithNumber);

                case CMReceptacleType.Count:
                    return Res.GetWithDefaultValue(ETitlesIds.Count, EConstantValueIds.Count);

                case CMReceptacleType.Server:
                    return Res.GetByNumberWithDefaultValue(locRef == "0" ? 1 : Convert.ToInt32(locRef), EConstantValueIds.Server, ETitlesIds.ServerWithNumber);

                case CMReceptacleType.Routing:
                    return Res.GetWithDefaultValue(ETitlesIds.Routing, EConstantValueIds.Routing);

                default:
                    // Any other receptacle type shows the locRef text itself as its name.
                    return new TranslatableString(locRef);
            }
        }

        #endregion Receptacle Operations

        #region Print Chit

        /// <summary>
        /// Prints the count sheet chit.
        /// </summary>
        /// <param name="OP">OP Object.</param>
        /// <param name="countSheet">Count Sheet Object.</param>
        /// <param name="receptacleDtl">Receptacle detail object.</param>
        /// <param name="receptacleName">TranslateableString Object for Receptacle Name.</param>
        /// <param name="reference">Count Sheet reference number.</param>
        private static void PrintCountSheetChit(OperationalParameters OP, CountSheet countSheet, CGwReceptacleDetail receptacleDtl, ITranslatableString receptacleName, string reference)
        {
            // Nothing is printed when OP has no chit printer, and in that case countSheet is left
            // untouched.
            OP?.Logger?.Debug($"Parameters - countSheet: {countSheet}; receptacleDtl: {receptacleDtl}; receptacleName: {receptacleName}; reference: {reference}; OP");

            var printer = OP.ChitPrinter;

            if (printer != null)
            {
                CountSheetCollection countSheets = new CountSheetCollection();

                // Any running totals already on the count sheet are replaced by a single entry
                // built from the sheet's own values.
                countSheet.RvcRunningTotalResult = new List<CGwICMRunningTotalInfo>();

                var runningTotal = new CGwICMRunningTotalInfo();

                //Create a running total using the CountSheet values in the pre-postings
                runningTotal.mAmount = countSheet.AmountEntered;
                // The non-rounded new balance is always copied. The rounded balance is filled only
                // when the sheet was rounded to the cash whole.
                if (countSheet.RoundedToCashWhole == true)
                {
                    runningTotal.mRoundedFiveCentBalance = countSheet.RoundedNewBalance;
                    runningTotal.mNonRoundedFiveCentBalance = countSheet.NonRoundedNewBalance;
                }
                else
                {
                    runningTotal.mNonRoundedFiveCentBalance = countSheet.NonRoundedNewBalance;
                }

                countSheet.RvcRunningTotalResult.Add(runningTotal);

                // The collection holds just this one sheet, because the report helper prints from
                // a collection.
                countSheets.Add(countSheet);

                // The receptacle name is translated at print time, and the chit is stamped with
                // the local current time.
                ReportHelper.PrintCountSheetChit(OP, printer, countSheets, receptacleDtl, receptacleName.Translate(), countSheet.CountType, DateTime.Now, reference);
            }

        }

        /// <summary>
        /// Gets the translatable Receptacle type name for printing.
        /// </summary>
        /// <param name="receptacleType">The Receptacle Type.</param>
        /// <returns>Translatable name.</returns>
        private static ITranslatableString GetTranslatableReceptacleTypeName(CMReceptacleType receptacleType)
        {
            // Till and any unlisted receptacle type both use the Till label.
            switch (receptacleType)
            {
                case CMReceptacleType.Cashier:
                    return Elmetor.Ops.PosCoreText.ECommonLabels.Cashier;

                case CMReceptacleType.Count:
                    return Elmetor.Ops.PosCoreText.ECommonLabels.Count;

                case CMReceptacleType.Routing:
                    return Elmetor.Ops.PosCoreText.ECommonLabels.Routing;

                case CMReceptacleType.Server:
                    return Elmetor.Ops.PosCoreText.ECommonLabels.Server;

                case CMReceptacleType.Till:
                default:
                    return Elmetor.Ops.PosCoreText.ECommonLabels.Till;
            }
        }

        #endregion Print Chit

        #region Transfers

        /// <summary>
        /// This method calls the Database Getter GetOpenTransactionDetails to retrieve the list of open transactions details .
        /// </summary>
        /// <param name="OP"></param>
        /// <param name="dtl"></param>
        /// <returns></returns>
        public static CGwICMGetOpenTransResp GetTransactionDetails(OperationalParameters OP, CGwReceptacleDetail dtl)
        {
            // Open transactions are looked up by the receptacle guid alone, with a transaction
            // type object number of 0 on the request.
            CGwICMGetOpenTransReq req = new Elmetor.CashManagement.CGwICMGetOpenTransReq();
            req.mCMReceptacleGuid = dtl.mGuid;
            req.mTransTypeObjNum = 0;

            CGwICMGetOpenTransResp devResp = OP.DataModelInterface.GetOpenTransactionDetails(req);

            return devResp;
        }

        #endregion Transfers

        /// <summary>
        /// Assign till or user journal log.
        /// </summary>
        /// <param name="OP">OP Object.</param>
        /// <param name="receptacleName">Receptacle Name.</param>
        /// <param name="drawerNumber">Drawer Number.</param>
        /// <param name="receptacleDetail">Receptacle Detail.</param>
        /// <param name="startAmounts">Start Amounts.</param>
        /// <param name="journalID">Journal Text Id.</param>
        /// <param name="journalType">Journal Type.</param>
        public static void AssignUnassignTillOrUserJournalLog(OperationalParameters OP,
            ITranslatableString receptacleName,
            int drawerNumber,
            CGwReceptacleDetail receptacleDetail,
            List<ClassStartAmount> startAmounts,
            EJournalIds journalID,
            JournalType journalType)
        {
            // receptacleName and receptacleDetail must be non-null: the name is translated and the
            // guid is read below.
            OP?.Logger?.Debug($"Parameters - mOP; receptacleName: {receptacleName}; drawerNumber: {drawerNumber}; receptacleDetail: {receptacleDetail}; startAmounts: {startAmounts}; journalID: {journalID}; journalType: {journalType}");
            // create args
            Arguments printingArgs = new Arguments();
            // All four values travel in one Arguments bag, which becomes the single journal entry
            // logged below.
            printingArgs.Add(ArgKeys.ReceptacleName, receptacleName.Translate());
            printingArgs.Add(ArgKeys.DrawerNumber, drawerNumber);
            printingArgs.Add(ArgKeys.ReceptacleDetail, receptacleDetail);
            printingArgs.Add(ArgKeys.StartAmnt, startAmounts);

            // log journal entry
            BusinessServicesHelper.LogJournalEntry(OP,
                journalType,
                PosCoreText.Res.GetWithDefaultValue(journalID, journalID.ToString()).Translate(),
                new List<IJournalEntry> { new JournalEntry(printingArgs) },
                receptacleDetail.mGuid);
        }

        /// <summary>
        /// Assign till to cash drawer.
        /// </summary>
        /// <param name="OP">OP object.</param>
        /// <param name="transactionType">Transaction Type.</param>
        /// <param name="template">Template object.</param>
        /// <param name="drawerNumber">Drawer Number.</param>
        /// <param name="receptacleDetail">Receptacle Detail.</param>
        /// <param name="sourceReceptacleDetail">Source Receptacle Detail.</param>
        /// <param name="startAmounts">Start Amounts.</param>
        public static void AssignTillToCashDrawer(OperationalParameters OP,
            CMTransactionType transactionType,
            DbCmReceptacleTemplate template,
            int drawerNumber,
            CGwReceptacleDetail receptacleDetail,
            CGwReceptacleDetail sourceReceptacleDetail,
            List<ClassStartAmount> startAmounts)
        {
            // The gateway request is built only when a template is present. Otherwise an error is
            // shown and nothing is sent.
            OP?.Logger?.Debug($"Parameters - OP; transactionType: {transactionType}; template: {template}; drawerNumber: {drawerNumber}; receptacleDetail: {receptacleDetail}; sourceReceptacleDetail: {sourceReceptacleDetail}; startAmounts: {startAmounts}");

            if (template != null)
            {
                // The new transaction starts Open, with zero counts and start amount, a fresh guid
                // and the current local time. Its name joins "StartAmount_", the receptacle type
                // name and another new guid. When FiscalDayUTR is null, the last-operation fields
                // fall back to id 0, object number 1 and version 0.
                var devreq = new CGwICMAssignTillToCashDrawerReq
                {
                    mTransDetail = new CGwICMTransactionDetail
                    {
                        mCashCount = 0,
                        mCmDayUTRId = OP.CashManagementUTR.CMUtrKey.UtrId,
                        mCmDayUTRObjectNum = OP.CashManagementUTR.CMUtrKey.ObjectNum,
                        mCmDayUTRVersion = OP.CashManagementUTR.CMUtrKey.Version,
                        mCompCount = 0,
                        mDrawerNumber = drawerNumber,
                        mReceptacleGuid = receptacleDetail.mGuid,
                        mGuid = Guid.NewGuid( ).ToString(),
                        mServerStatus = false,
                        mStartAmount = 0,
                        mStartDateTime = DateTime.Now,
                        mTransComment = string.Empty,
                        mTransName = $"StartAmount_{Enum.GetName(typeof(CMReceptacleType), receptacleDetail.mReceptacleTypeObjNum)}{System.Guid.NewGuid()}",
                        mTransStatusObjNum = (int)CMTransactionStatus.Open,
                        mTransTypeObjNum = GetTransTypeObjNum(template.ReceptacleType, Enum.GetName(typeof(CMReceptacleType), receptacleDetail.mReceptacleTypeObjNum)),
                        mWorkstationID = OP.WorkstationID,
                        mLastOperationUTRId = OP.FiscalDayUTR?.UtrId ?? 0,
                        mLastOperationUTRObjectNum = OP.FiscalDayUTR?.ObjectNum ?? 1,
                        mLastOperationUTRVersion = OP.FiscalDayUTR?.Version ?? 0,
                        mLocationObjectNum = OP.LocationObjectNumber,
                        mRvcObjectNum = OP.RvcObjectNumber
                    }
                };

                // Before sending, the receptacle detail is stamped as opened under the current
                // cash management UTR key.
                devreq.mReceptacleDetail = receptacleDetail;
                devreq.mReceptacleDetail.mOpenedUTRId = OP.CashManagementUTR.CMUtrKey.UtrId;
                devreq.mReceptacleDetail.mOpenedUTRObjNum = OP.CashManagementUTR.CMUtrKey.ObjectNum;
                devreq.mReceptacleDetail.mOpenedUTRVersion = OP.CashManagementUTR.CMUtrKey.Version;

                OP?.Logger?.Debug($"Sending CGwICMAssignTillToCashDrawerReq (Assignment): CashDrawerNumber:{devreq.mTransDetail.mDrawerNumber}, Receptacle ID:{devreq.mReceptacleDetail.mReceptacleID}, WorkstationID{devreq.mTransDetail.mWorkstationID}, Receptacle Guid:{devreq.mTransDetail.mReceptacleGuid}");
                // One transaction detail object is created here, and every start amount entry
                // below points to that same object.
                CGwICMTransactionDetail amountDetail = new CGwICMTransactionDetail
                {
                    mTransTypeObjNum = GetTransTypeObjNum(template.ReceptacleType, Enum.GetName(typeof(CMReceptacleType), receptacleDetail.mReceptacleTypeObjNum)),
                    mLastOperationUTRId = OP.FiscalDayUTR?.UtrId ?? 0,
                    mLastOperationUTRObjectNum = OP.FiscalDayUTR?.ObjectNum ?? 1,
                    mLastOperationUTRVersion = OP.FiscalDayUTR?.Version ?? 0
                };

                var reqAmnts = new List<CGwReceptacleAmount>();

                // With null startAmounts the amount list stays empty, and the receptacle is sent
                // with no amounts.
                if (receptacleDetail != null && startAmounts != null)
                {
                    startAmounts.ForEach(startAmnt =>
                    {
                        // Each entry's amount is units times the class's cash value. Example: 5
                        // units of a 20.00 class give an amount of 100.00 and 5 units.
                        reqAmnts.Add(new CGwReceptacleAmount
                        {
                            mAmount = Convert.ToDecimal(startAmnt.Units * startAmnt.CashValue),
                            mCmItemObjNum = startAmnt.CashClassObjectNumber,
                            mUnits = Convert.ToDecimal(startAmnt.Units),
                            mCmTransReceptacle = new List<CGwICMTransactionDetail>
                            {
                                amountDetail
                            }
                        });
                    });

                }

                devreq.mReceptacleDetail.mReceptacleAmount = reqAmnts;

                // When accrual recording is on for the Cashier classification, the template must
                // be a till or cash drawer type, or ArgumentException is thrown. The receptacle
                // guid must be non-empty, or MissingFieldException is thrown. The initial accrual
                // entries are then made before AssignTillToCashDrawer is called and do not depend
                // on its result.
                if (CMAccrualHelper.IsAccrualRecordingEnabled(OP, (int)ClassificationType.Cashier))
                {
                    if (!DbCmReceptacleTable.IsTillOrCashDrawer(template.ReceptacleType))
                    {
                        throw new ArgumentException();
                    }

                    if (string.IsNullOrEmpty(receptacleDetail.mGuid))
                    {
                        throw new MissingFieldException();
                    }

                    CMAccrualHelper.MakeInitialAccrualEntries(OP, ClassificationType.Cashier, receptacleDetail.mGuid);
                }

                // A null response or a failure code ends the method silently: no chit and no error
                // display.
                var devResp = OP.DataModelInterface.AssignTillToCashDrawer(devreq);

                if (devResp != null)
                {
                    // Either success code counts, so the check accepts the generic gateway success
                    // value as well as the cash management one.
                    if (devResp.mReturnCode == (int)GWReturnCodes.Success || devResp.mReturnCode == (int)CMEGatewayStatusCode.Success)
                    {
                        // The start-amount chit carries zero totals and the per-class start
                        // amounts. The receptacle name comes from the template's type and LocRef.
                        ReceptacleHelper.PrintCountSheetChit(OP, new CountSheet
                        {
                            AmountTotal = 0,
                            AmountEntered = 0,
                            RoundedToCashWhole = false,
                            PerClassAmounts = startAmounts,
                            CountSheetMessage = Res.PrintStartAmountString.Translate(),
                            CountType = CMCountType.StartAmount

                        }, receptacleDetail, ReceptacleHelper.GetReceptacleName(template.ReceptacleType, template.LocRef), Res.PrintStartAmountReferenceString.Translate());
                    }
                }
            }
            else
            {
                // This message is informational only, because Confirm is false.
                OP?.GlobalEventAggregator?.GetEvent<DisplayEvent>().Publish(new DisplayEventArgs { Message = Res.CashDrawerCreationErrorMsg, Confirm = false });
            }
        }

        /// <summary>
        /// Validate source receptacle request.
        /// </summary>
        /// <param name="OP">OP object.</param>
        /// <param name="sourceReceptacle">Source receptacle.</param>
        /// <param name="amount">Amount.</param>
        /// <param name="opParams">Operational parameters.</param>
        /// <param name="cmClass">CmClass.</param>
        /// <returns>CGwCMValidateSourceReceptacleResp.</returns>
        public static CGwCMValidateSourceReceptacleResp ValidateSourceReceptacle(OperationalParameters OP, 
            DbCmReceptacle sourceReceptacle, 
            decimal amount,
            OperationalParameters opParams,
            DbCmItem cmClass)
        {
            // OP supplies the communication tokens, while opParams supplies the currency and
            // revenue center. The two may be different objects.
            OP?.Logger?.Debug($"Parameters - OP; sourceReceptacle: {sourceReceptacle}; amount: {amount}; opParams: {opParams}, cmClass: {cmClass}");

            // The receptacle ID fills both the receptacle and tender receptacle fields. The cash
            // class ID and classification are cast to int for the request.
            var clRequest = new CLRequest
            {
                ReceptacleId = sourceReceptacle.CmReceptacleID.Value,
                CallingModuleName = "OpsCashManagement",
                TenderReceptacleId = sourceReceptacle.CmReceptacleID.Value,
                Amount = amount,
                CheckDate = DateTime.Now,
                TranCurrency = opParams.PluCurrency,
                RvcObjectNumber = opParams.RvcObjectNumber,
                CashClassObjectNumber = (int)cmClass.CmItemID,
                ClassificationType = (int)cmClass.Classification
            };

            // The tokens are written into the request by reference and must be set before the
            // provider validates it.
            OP.CashlessHelperFactory.SetCommTokensinClRequest(OP, ref clRequest);

            return OP.CashlessHelperFactory.CashlessProvider.ValidateSourceReceptacle(clRequest);
        }

        /// <summary>
        /// Call source transfer EGateway.
        /// </summary>
        /// <param name="OP">OP object.</param>
        /// <param name="transferInfo">Transfer info.</param>
        /// <returns>Cash management EGateway response object.</returns>
        public static CGwICMExecSourceTransferResp SourceTransfer(OperationalParameters OP, BaseTransferInfo transferInfo)
        {
            OP.Logger?.Debug($"Parameters - transferInfo: {transferInfo}");

            // Both sides are refreshed from the gateway first. When a lookup returns no response
            // or no detail, the caller's original detail is kept.
            var destinationReceptacleDetails = GetReceptacleDetail(OP, transferInfo.DestinationReceptacleDetail);
            if (destinationReceptacleDetails != null && destinationReceptacleDetails.mReceptacleDetail != null)
            {
                transferInfo.DestinationReceptacleDetail = destinationReceptacleDetails.mReceptacleDetail;
            }

            var sourceReceptacleDetails = GetReceptacleDetail(OP, transferInfo.SourceReceptacleDetail);
            if (sourceReceptacleDetails != null && sourceReceptacleDetails.mReceptacleDetail != null)
            {
                transferInfo.SourceReceptacleDetail = sourceReceptacleDetails.mReceptacleDetail;
            }

            var transferType = CMTransactionType.UnKnown;

            // Both transaction details are stamped with this workstation, location, revenue center
            // and fiscal day UTR. The fallbacks are 0, 1 and 0 when FiscalDayUTR is null. The
            // drawer number is fixed at 1 on both sides.
            transferInfo.SourceReceptacleTransDetail.mWorkstationID = OP.WorkstationID;
            transferInfo.SourceReceptacleTransDetail.mLocationObjectNum = OP.LocationObjectNumber;
            transferInfo.SourceReceptacleTransDetail.mRvcObjectNum = OP.RvcObjectNumber;
            transferInfo.SourceReceptacleTransDetail.mLastOperationUTRId = OP.FiscalDayUTR?.UtrId ?? 0;
            transferInfo.SourceReceptacleTransDetail.mLastOperationUTRObjectNum = OP.FiscalDayUTR?.ObjectNum ?? 1;
            transferInfo.SourceReceptacleTransDetail.mLastOperationUTRVersion = OP.FiscalDayUTR?.Version ?? 0;
            transferInfo.SourceReceptacleTransDetail.mDrawerNumber = 1;
            transferInfo.DestinationReceptacleTransDetail.mWorkstationID = OP.WorkstationID;
            transferInfo.DestinationReceptacleTransDetail.mLocationObjectNum = OP.LocationObjectNumber;
            transferInfo.DestinationReceptacleTransDetail.mRvcObjectNum = OP.RvcObjectNumber;
            transferInfo.DestinationReceptacleTransDetail.mLastOperationUTRId = OP.FiscalDayUTR?.UtrId ?? 0;
            transferInfo.DestinationReceptacleTransDetail.mLastOperationUTRObjectNum = OP.FiscalDayUTR?.ObjectNum ?? 1;
            transferInfo.DestinationReceptacleTransDetail.mLastOperationUTRVersion = OP.FiscalDayUTR?.Version ?? 0;
            transferInfo.DestinationReceptacleTransDetail.mDrawerNumber = 1;

            // The direction follows which guids are present. Both present gives Transfer. Only a
            // destination gives In. Otherwise, including when only a source is present, the result
            // is Out.
            if (!string.IsNullOrEmpty(transferInfo.SourceReceptacleDetail.mReceptacleGuid) && !string.IsNullOrEmpty(transferInfo.DestinationReceptacleDetail.mReceptacleGuid))
            {
                transferType = CMTransactionType.Transfer;
            }
            else if (!string.IsNullOrEmpty(transferInfo.DestinationReceptacleDetail.mReceptacleGuid))
            {
                transferType = CMTransactionType.In;
            }
            else
            {
                transferType = CMTransactionType.Out;
            }

            // The amount entries point at the destination's transaction detail for a Transfer and
            // at the source's detail for In and Out.
            var amntDetail = transferType == CMTransactionType.Transfer ? transferInfo.DestinationReceptacleTransDetail : transferInfo.SourceReceptacleTransDetail;

            var reqAmnts = new List<CGwReceptacleAmount>();

            // Cash details take precedence: coupon details are used only when there are no cash
            // details. Tender details are added in either case. Every entry counts as 1 unit.
            if (transferInfo.CashDetails != null)
            {
                transferInfo.CashDetails.ForEach(dtl => 
                {
                    reqAmnts.Add(new CGwReceptacleAmount
                    {
                        mAmount = dtl.Amount,
                        mCmItemObjNum = dtl.CmClass.CmItemID,
                        mUnits = 1,
                        mCmTransReceptacle = new List<CGwICMTransactionDetail>
                        {
                            amntDetail
                        }
                    });
                });
            }
            else if (transferInfo.CouponDetails != null)
            {
                transferInfo.CouponDetails.ForEach(dtl =>
                {
                    reqAmnts.Add(new CGwReceptacleAmount
                    {
                        mAmount = dtl.Amount,
                        mCouponObjectNum = dtl.Coupon.CouponId,
                        mUnits = 1,
                        mCmTransReceptacle = new List<CGwICMTransactionDetail>
                        {
                            amntDetail
                        }
                    });
                });
            }
            if (transferInfo.TenderDetails != null)
            {
                transferInfo.TenderDetails.ForEach(dtl =>
                {
                    reqAmnts.Add(new CGwReceptacleAmount
                    {
                        mAmount = dtl.Amount,
                        mTenderObjectNum = dtl.Tender.TenderId,
                        mUnits = 1,
                        mCmTransReceptacle = new List<CGwICMTransactionDetail>
                        {
                            amntDetail
                        }
                    });
                });
            }

            // A side without a guid is sent as null. For a present source, each amount's master
            // record is created if missing and then set to the entry's own amount and units.
            if (string.IsNullOrEmpty(transferInfo.SourceReceptacleDetail.mReceptacleGuid))
            {
                transferInfo.SourceReceptacleDetail = null;
            }
            else
            {
                reqAmnts.ForEach(dtl => 
                {
                    dtl.mMaster ??= new CGwMaster { mAmount = 0, mUnits = 0 };
                    dtl.mMaster.mAmount = dtl.mAmount;
                    dtl.mMaster.mUnits = dtl.mUnits;
                });
                // Amounts are sorted before the accrual helper prepares payout entries from the
                // source detail.
                transferInfo.SourceReceptacleDetail.mReceptacleAmount = reqAmnts;
                transferInfo.SourceReceptacleDetail.mReceptacleAmount.Sort(new ICMReceptacleAmountsSorter());

                if (CMAccrualHelper.IsAccrualRecordingEnabled(OP, (int)ClassificationType.Cashier))
                {
                    CMAccrualHelper.PrepareAccrualEntriesForPayout(OP, ClassificationType.Cashier, transferInfo.SourceReceptacleDetail);
                }
            }

            if (string.IsNullOrEmpty(transferInfo.DestinationReceptacleDetail.mReceptacleGuid))
            {
                transferInfo.DestinationReceptacleDetail = null;
            }
            else
            {
                // When a source exists, the destination gets its own list holding the same
                // entries. Sorting and accrual preparation on the destination then cannot reorder
                // the source's list. Without a source, the original list is used directly.
                transferInfo.DestinationReceptacleDetail.mReceptacleAmount = transferInfo.SourceReceptacleDetail != null ? new List<CGwReceptacleAmount>(reqAmnts) : reqAmnts;
                transferInfo.DestinationReceptacleDetail.mReceptacleAmount.Sort(new ICMReceptacleAmountsSorter());
                if (CMAccrualHelper.IsAccrualRecordingEnabled(OP, (int)ClassificationType.Cashier))
                {
                    CMAccrualHelper.PrepareAccrualEntriesForDrop(OP, ClassificationType.Cashier, transferInfo.DestinationReceptacleDetail);
                }
            }
               
            // Either receptacle may be null at this point, according to the guid checks above. The
            // computed transfer type tells the gateway which sides to expect.
            return OP.DataModelInterface.SourceTransfer(transferType, OP.SecurityValues, transferInfo.SourceReceptacleDetail, transferInfo.DestinationReceptacleDetail);
        }
    }
}
