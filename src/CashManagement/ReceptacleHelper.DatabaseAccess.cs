/*
 * Routes cash-management reads and writes either to the workstation's local store or to the remote
 * cash management service, depending on offline state, receptacle type and message type. The
 * public Read/Write wrappers all end in the private SendToLocalDatabase or
 * SendToCashManagementService. Both take a request and a response object and pass a CGwErrorCode
 * by ref, so callers see the gateway's code after the call. The remaining helpers find the cash
 * class, choose where a deposit or dive goes (from a template, a configured receptacle or a user
 * prompt), list depositable receptacles, and build till data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Posting;
using static Elmetor.PosCore.Posting.JournalFormatter;
using Elmetor.PosCore.Common;
using Elmetor.LES.EGateway;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.CashManagement;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CashManagement
{
    internal static partial class ReceptacleHelper
    {
        /// <summary>
        /// Packs the supplied employees, drawer and receptacle together with this workstation's ID
        /// into one till record. The receptacle name is resolved now through GetReceptacleName,
        /// with both of its flags false.
        /// </summary>
        internal static ICMTillTransactionData BuildTillTransactionData(OpsProcessor OP, CGwReceptacleDetail receptacleDetail, int drawerNumber, List<DbEmployee> employees)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.BuildTillTransactionData()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; receptacleDetail: {0}; drawerNumber: {1}; employees: {2}", receptacleDetail, drawerNumber, employees));

            ICMTillTransactionData tillTransactionData = new ICMTillTransactionData
            
            {
                AssignedToEmployees = employees,
                AssignedToWorkstationID = (int)OP.UwsDef.WorkstationID,
                DrawerNumber = drawerNumber,
                RecepacleDetail = receptacleDetail,
                 ReceptacleName = GetReceptacleName(receptacleDetail, OP, false, false),
            };

            return tillTransactionData;
        }

        /// <summary>
        /// Sets cmItem through the ref parameter. It first takes the current revenue center's item
        /// whose currency matches the base currency, then falls back to the configured receptacle
        /// balancing item. It fails only when both lookups give null.
        /// </summary>
        internal static CommandResult GetCashCmClass(OpsProcessor OP, ref DbCmItem cmItem)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetCashCmClass()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP"));

            // Where several items share the base currency, FirstOrDefault keeps the first one the
            // data store returns.
            cmItem = OP.DataStore.ReadAllCmItems((int)OP.CurrentWsRvcId).Where(i => i.CurrencyObjNum == OP.TransactionState.CurrencyParm.BaseCurrency.ObjectNumber).FirstOrDefault();
            if (null == cmItem)
            {
                cmItem = OP.DataStore.ReadCmItemByNum((int)OP.CurrentWsRvcId, OP.TransactionState.RvcParm.CmParameter.ReceptacleBalancingItemObjNum);
            }

            if (null == cmItem)
            {
                return new CommandResult(OpsText.EErrorIds.CMCannotbalancesincebalancingclass);
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Resolves the ID through the shared PosCore helper from the data store and transaction
        /// state, not through GetCashCmClass.
        /// </summary>
        internal static DbKey.CmItemID GetCashCmClassId(OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetCashCmClassId()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP"));

            return Elmetor.PosCore.Common.CashManagementHelper.GetCashCmClassId(OP.DataStore, OP.TransactionState);
        }

        /// <summary>
        /// When online, every request goes to the cash management service, whatever the receptacle
        /// type. When offline, only a till, a bank deposit, or a server bank with
        /// serverBankAllowedOffline set is read locally, and other types get an error.
        /// </summary>
        internal static CommandResult ReadFromLocalOrCmServiceDatabase(OpsProcessor OP, CMReceptacleType receptacleType, bool serverBankAllowedOffline, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.ReadFromLocalOrCmServiceDatabase()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; receptacleType: {0}; serverBankAllowedOffline: {1}; msgType: {2}; req: {3}; resp: {4}", receptacleType, serverBankAllowedOffline, msgType, req, resp));
            
            if (OP.OfflineState.IsOfflineState)
            {
                // Example: offline with a Safe gives CMSafeTransactionNotAllowedOffline. Offline
                // with a ServerBank and serverBankAllowedOffline false gives the same error.
                if (false == (receptacleType == CMReceptacleType.Till ||
                              receptacleType == CMReceptacleType.BankDeposit ||
                             (receptacleType == CMReceptacleType.ServerBank && serverBankAllowedOffline)))
                {
                    return new CommandResult(OpsText.EErrorIds.CMSafeTransactionNotAllowedOffline);
                }

                return SendToLocalDatabase(OP, msgType, req, resp, ref returnCode);
            }

            return SendToCashManagementService(OP, msgType, req, resp, ref returnCode);
        }

        /// <summary>
        /// Has no local fallback, so while offline it fails with the offline error from
        /// SendToCashManagementService.
        /// </summary>
        internal static CommandResult ReadFromCmServiceDatabase(OpsProcessor OP, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.ReadFromCmServiceDatabase()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; msgType: {0}; req: {1}; resp: {2}", msgType, req, resp));

            return SendToCashManagementService(OP, msgType, req, resp, ref returnCode);
        }

        /// <summary>
        /// Reads locally whatever the offline state or receptacle type.
        /// </summary>
        internal static CommandResult ReadFromLocalDatabase(OpsProcessor OP, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.ReadFromLocalDatabase()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; msgType: {0}; req: {1}; resp: {2}", msgType, req, resp));

            return SendToLocalDatabase(OP, msgType, req, resp, ref returnCode);
        }

        /// <summary>
        /// Tries the local store first and turns to the service only when the local result says the
        /// entry is not there. Other local failures are returned unchanged.
        /// </summary>
        internal static CommandResult WriteToLocalOrCmServiceDatabase(OpsProcessor OP, CMReceptacleType receptacleType, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.WriteToLocalOrCmServiceDatabase()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; receptacleType: {0}; msgType: {1}; req; resp", receptacleType, msgType));

            // Because && binds tighter than ||, this is true for Till and ServerBank with any
            // message. For BankDeposit it is true unless the message is
            // ICMGetActiveReceptacleDetail while online. Every other type goes straight to the
            // service.
            if (receptacleType == CMReceptacleType.Till                                                             ||
                receptacleType == CMReceptacleType.BankDeposit                                                      && 
                 ((msgType != EMsgTypes.ICMGetActiveReceptacleDetail)                                               ||  
                  (msgType == EMsgTypes.ICMGetActiveReceptacleDetail && OP.OfflineState.IsOfflineState))            ||
                receptacleType == CMReceptacleType.ServerBank)
            {
                CommandResult localResult = SendToLocalDatabase(OP, msgType, req, resp, ref returnCode);
                
                if (localResult.IsSuccess == true)
                {
                    return localResult;
                }

                // A resource-not-found code means the local table has no entry, so control falls
                // through to the service. Any other failure stops here.
                if (returnCode == CGwErrorCode.CGwResourceNotFound)
                { //Entry does not exist in Local Table make the call to the CmService
                    // Clears the not-found code, so the service call starts from a cleared code
                    // rather than carrying the local result into it.
                    returnCode = CGwErrorCode.CGwNoErr;
                }
                else
                {
                    return localResult;
                }
            }

            // If this runs while offline, SendToCashManagementService returns the offline error
            // without sending anything.
            return SendToCashManagementService(OP, msgType, req, resp, ref returnCode);
        }

        internal static CommandResult WriteToLocalDatabase(OpsProcessor OP, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            return SendToLocalDatabase(OP, msgType, req, resp, ref returnCode);
        }

        internal static CommandResult WriteToCmServiceDatabase(OpsProcessor OP, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            return SendToCashManagementService(OP, msgType, req, resp, ref returnCode);
        }

        /// <summary>
        /// An int with no matching enum member reaches the default case of the overload below and
        /// yields an empty string.
        /// </summary>
        internal static string TranslateCmRecetacleType(OpsProcessor OP, int type)
        {
            try
            {
                return TranslateCmRecetacleType(OP, (CMReceptacleType) type);
            }
            catch (InvalidCastException ex)
            {
                CMLogger.Log(String.Format("TranslateCmRecetacleType() failed to convert the supplied type to a valid CMReceptacleType. Type Value({0})", type), ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Maps each receptacle type to its display text from the ops text tables. Any value not
        /// listed here gives an empty string, not an error.
        /// </summary>
        internal static string TranslateCmRecetacleType(OpsProcessor OP, CMReceptacleType type)
        {
            switch (type)
            {
                case CMReceptacleType.BankDeposit:
                    return OP.GetOpsText(OpsText.EECMReceptacleTypeIds.BankDeposits);

                case CMReceptacleType.Bills:
                    return OP.GetOpsText(OpsText.EECMReceptacleTypeIds.Bills);

                case CMReceptacleType.Safe:
                    return OP.GetOpsText(OpsText.EECMReceptacleTypeIds.Safe);

                case CMReceptacleType.ServerBank:
                    return OP.GetOpsText(OpsText.EECMReceptacleTypeIds.ServerBank);

                case CMReceptacleType.Till:
                    return OP.GetOpsText(OpsText.EECMReceptacleTypeIds.Till);

                case CMReceptacleType.Virtual:
                    return OP.GetOpsText(OpsText.EECMReceptacleTypeIds.Virtual);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Refuses to send while offline and returns CMOfflineError, leaving returnCode untouched.
        /// Otherwise it hands the request to the shared PosCore helper through the posting
        /// interface and wraps that result.
        /// </summary>
        private static CommandResult SendToCashManagementService(OpsProcessor OP, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.SendToCashManagementService()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; msgType: {0}; req; resp", msgType));

            if (OP.OfflineState.IsOfflineState)
            {
                return new CommandResult(OpsText.EErrorIds.CMOfflineError);
            }

            PosCoreResult result = Elmetor.PosCore.Common.CashManagementHelper.SendToCashManagementService(OP.PostingInterface, msgType, req, resp, ref returnCode);
            return new CommandResult(result);
        }

        /// <summary>
        /// Sends the request through the posting interface's local channel, then turns some gateway
        /// codes into specific local cash-management errors.
        /// </summary>
        private static CommandResult SendToLocalDatabase(OpsProcessor OP, EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.SendToLocalDatabase()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; msgType: {0}; req; resp", msgType));

            PosCoreResult result = OP.PostingInterface.SendLocally(msgType, req, resp, ref returnCode);

            // No-modules means local cash management is not available here, so the generic result
            // is replaced with a not-supported error.
            if (returnCode == CGwErrorCode.CGwNoModules)
            {
                result = new PosCoreResult(PosCoreText.EPosCoreResultIds.LocalCashManagementOperationsNotSupportedError);
            }

            if (returnCode == CGwErrorCode.CGwTransactionDataNotFound)
            {
                result = new PosCoreResult(PosCoreText.EPosCoreResultIds.LocalCashManagementTransactionDataNotFoundError);
            }

            // An invalid receptacle type is shown to the user only as a warning. The code is then
            // reset to no-error and Success is returned, so callers such as
            // WriteToLocalOrCmServiceDatabase treat the call as done and do not retry against the
            // service.
            if (returnCode == CGwErrorCode.CGwReceptacleTypeNotValid)
            {
                PosCoreResult warningResult = new PosCoreResult(PosCoreText.EPosCoreResultIds.LocalCashManagementReceptacleTypeError);
                OP.ShowError(new CommandResult(warningResult));

                returnCode = CGwErrorCode.CGwNoErr;

                return CommandResult.Success;
            }

            return new CommandResult(result);
        }

        /// <summary>
        /// The checks run in order and the first match wins. iOS always reports not supported.
        /// Otherwise the AllowCashManagmentOnCE flag or an HTML display reports supported. Anything
        /// left is unsupported only on a platform that is not Win32.
        /// </summary>
        internal static bool CashManagementOperationsNotSupported(OpsProcessor OP)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.CashManagementOperationsNotSupported()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP"));

            if(OP.OpsContext.OperatingSystem.IsIOS)
            {
                return true;
            }

            if (OP.CashManagementData.AllowCashManagmentOnCE || OP.OpsContext.GetDisplayType() == DisplayType.HTML)
            {
                return false;
            }

            return OP.OpsContext.OperatingSystem.IsNotWin32;
        }

        /// <summary>
        /// Asks which workstation holds the given till and reports it through the two out values.
        /// These are set to false and 0 first, so they are defined even on early failure.
        /// </summary>
        internal static CommandResult GetReceptacleAssignedWorkstationDetails(String tillGuid, OpsProcessor OP, out bool assigned, out long workstationId)
        {
            assigned = false;
            workstationId = 0;

            CGwICMOperationalCheckReq req = new CGwICMOperationalCheckReq()
            {
                mReceptacleGuid = tillGuid,
            };

            CGwICMReceptacleWSDetailsResp icmWSResp = new CGwICMReceptacleWSDetailsResp();
            // The response's own mReturnCode is passed by ref, so the gateway code lands in
            // icmWSResp. Because the type is Till, the read goes local when offline and to the
            // service when online.
            CommandResult result = ReadFromLocalOrCmServiceDatabase(OP, CMReceptacleType.Till, false, EMsgTypes.ICMGetActiveReceptacleWSDetails, req, icmWSResp, ref icmWSResp.mReturnCode);

            // Not-found is tolerated rather than returned. In that case assigned ends up false,
            // and workstationId takes whatever the response holds.
            if (result.IsFailed && icmWSResp.mReturnCode != CGwErrorCode.CGwResourceNotFound)
            {
                return result;
            }

            workstationId = icmWSResp.mWorkstationId;

            // Assigned only when the call finished with no error, so a not-found till counts as
            // unassigned.
            assigned = icmWSResp.mReturnCode == CGwErrorCode.CGwNoErr;

            //Only the local till can be assigned while on the MStation
            //To ensure successfull dives for departing tills that are not assigned to any WS allow the dive, RFD 286013 
            if (OP.DeviceManager.IsDellTablet() && OP.MStation.IsAssigned(tillGuid))
            {
                // On this tablet device with the till assigned to its MStation, the reported
                // workstation becomes this one. The assigned flag is left as the gateway reported
                // it.
                workstationId = (int)OP.UwsDef.WorkstationID;
            }

            return CommandResult.Success;
        }
        
        /// <summary>
        /// Reads one employee record per entry and keeps the input order. The list must not be
        /// null, or the foreach throws.
        /// </summary>
        internal static List<DbEmployee> ConvertEmployeeInfoListToDbEmployeeList(OpsProcessor op, List<EmployeeInfo> employeeInfoList)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.ConvertEmployeeInfoListToDbEmployeeList()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - op; employeeInfoList: {0}", employeeInfoList));

            List<DbEmployee> dbEmployeeList = new List<DbEmployee>();

            foreach (EmployeeInfo empInfo in employeeInfoList)
            {
                dbEmployeeList.Add(op.DataStore.ReadEmployeeByID(new DbKey.EmployeeID(empInfo.EmployeeId)));
            }

            return dbEmployeeList;
        }

        /// <summary>
        /// Finds where a deposit or dive of the given class should go. An object number of 0 means
        /// no configured target, so the user picks one. Otherwise the configured receptacle is
        /// looked up. If it cannot be used, the user is asked whether to choose another.
        /// </summary>
        internal static CommandResult GetRoutingReceptacleDetailFromTemplate(OpsProcessor OP, int routingReceptacleObjectNumber, DbCmItem cmItem, byte receptacleType, out CGwReceptacleDetail routingReceptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetRoutingReceptacleDetailFromTemplate()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; routingReceptacleObjectNumber: {0}; cmItem.CmItemID: {1}; receptacleType: {2}", routingReceptacleObjectNumber, cmItem.CmItemID, receptacleType));

            CommandResult result = CommandResult.Success;

            routingReceptacleDetail = new CGwReceptacleDetail();

            if (routingReceptacleObjectNumber == 0)
            {
                BaseReceptacleSelector recSelector;

                // A class with a currency object number can go to bank deposits or safes, so the
                // depositable selector is used. A class without one offers safes only.
                if(cmItem.CurrencyObjNum != 0)
                {
                    recSelector = new DepositableReceptacleSelector(OP, CMReceptacleState.NotClosed, OpsText.ETitlesIds.CMDivetoReceptaclePageTitle);
                }
                else
                {
                    recSelector = new SafeSelector(OP, CMReceptacleState.NotClosed, OpsText.ETitlesIds.CMDivetoReceptaclePageTitle);
                }

                result = GetReceptacleListandSelectOne(recSelector, false, cmItem.CmItemID, out routingReceptacleDetail);                
                
                if(result.IsFailed)
                {
                    return result;
                }

                // A successful selection can still leave no detail, and that case is reported as a
                // failure to get the receptacle list.
                if(routingReceptacleDetail == null)
                {
                    CMLogger.LogAlwaysInfo("GetRoutingReceptacleDetailFromTemplate: The target receptacle detail selected is null.");
                    return new CommandResult(OpsText.EErrorIds.UnableToRetrieveReceptacleList);
                }

                return result;
            }

            // The configured object number is read in the current revenue center. A missing record
            // fails the dive outright, with no prompt.
            DbCmReceptacle routingReceptacle = OP.DataStore.ReadCmReceptacleByNum((int)OP.CurrentWsRvcId, routingReceptacleObjectNumber);

            if (null == routingReceptacle)
            {
                CMLogger.LogAlwaysInfo("GetRoutingReceptacleDetailFromTemplate: The routing receptacle object number specified was not found in the data store.");
                return new CommandResult(OpsText.EErrorIds.CMTargetReceptacleDivesFailed);
            }

            // For a safe, the first entry the by-ID selector returns is taken. An empty or null
            // list falls through to the question below instead of failing.
            if (routingReceptacle.CmReceptacleType == (int)CMReceptacleType.Safe)
            {
                IList<CGwReceptacleDetail> receptacleListToUse;

                result = GetReceptacleListFromSelector(new SelectSafeById(OP, routingReceptacle, OpsText.ETitlesIds.CMDivetoReceptaclePageTitle), false, out receptacleListToUse);

                if(result.IsFailed)
                {
                    return result;
                }

                if (receptacleListToUse != null)
                {
                    routingReceptacleDetail = receptacleListToUse.FirstOrDefault();

                    if(routingReceptacleDetail != null)
                    {
                        return CommandResult.Success;
                    }
                }
            }

            if (routingReceptacle.CmReceptacleType == (int)CMReceptacleType.BankDeposit)
            {
                BaseReceptacleSelector bankReceptacle = new SelectBankDepositById(OP, routingReceptacle, OpsText.ETitlesIds.CMDivetoReceptaclePageTitle);

                result = GetReceptacleListandSelectOne(bankReceptacle, false, cmItem.CmItemID, out routingReceptacleDetail);

                // The selector's NoneAvailable result, such as a closed bank deposit, is not
                // treated as fatal. It falls through to the prompt.
                if(result.IsFailed && result.Id != bankReceptacle.NoneAvailable)
                {
                    return result;
                }

                if(routingReceptacleDetail != null)
                {
                    return CommandResult.Success;
                }
            }

            // This is reached when the configured receptacle is a safe or bank deposit that gave
            // no detail, or is of any other type. A yes offers all depositable receptacles with
            // confirmation; a no returns Cancelled.
            if (OP.AskQuestion(OpsText.EConfirmIds.CMBankDepositIsClosedSelectNew, (ITranslatableString) routingReceptacle.Name))
            {
                return GetDepositableReceptacleDetailsAndSelectOne(OP, true, cmItem.CmItemID, out routingReceptacleDetail);
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Works out the routing object number for a class from the template, then hands it to
        /// GetRoutingReceptacleDetailFromTemplate. A null cmClass means the cash class.
        /// </summary>
        internal static CommandResult GetClassRoutingReceptacleDetailFromTemplate(OpsProcessor OP, DbCmReceptacleTemplate template, DbCmItem cmClass, out CGwReceptacleDetail routingReceptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetClassRoutingReceptacleDetailFromTemplate()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; template: {0}; cmClass: {1}", template, cmClass));

            CommandResult result = CommandResult.Success;

            routingReceptacleDetail = new CGwReceptacleDetail();

            int routingReceptacleObjectNumber = 0;
            byte receptacleType = 0;
            DbCmItem cashCmClass = null;

            // The cash class is needed both as the default class and for the template-wide
            // fallback below. If it cannot be found, routing fails here.
            result = GetCashCmClass(OP, ref cashCmClass);
			
            if(result.IsFailed)
            {
                return result;
            }

            if (null == cmClass)
            {             
                cmClass = cashCmClass;
            }

            if (null != template)
            {
                receptacleType = template.TemplateType;

                // The loop does not break, so if several template classes match, the last one's
                // routing wins.
                foreach (DbCmTemplateClass dbCmTemplateClass in template.TemplateClasses)
                {
                    if (dbCmTemplateClass.CmItemObjNum == cmClass.ObjectNumber)
                    {
                        routingReceptacleObjectNumber = dbCmTemplateClass.CashDepositRoutingObjNum;
                    }
                }

                // Only the cash class falls back to the template-wide cash routing. Example:
                // template routing 12, cash class with no class entry gives 12, while a non-cash
                // class with no entry keeps 0 and the user is prompted.
                if ((cmClass.CmItemID == cashCmClass.CmItemID) && (0 == routingReceptacleObjectNumber))
                {
                    routingReceptacleObjectNumber = template.CashDepositRoutingObjNum;
                }
            }

            // With a null template, the number stays 0 and the receptacle type 0, so the user is
            // asked to choose a receptacle.
            result = GetRoutingReceptacleDetailFromTemplate(OP, routingReceptacleObjectNumber, cmClass, receptacleType, out routingReceptacleDetail);
            return result;
        }

        /// <summary>
        /// Returns null when the item ID is not found in the current revenue center.
        /// </summary>
        internal static ITranslatableString GetClassName(OpsProcessor OP, long Cmitemid)
        {
            DbCmItem dbCmItem = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, new DbKey.CmItemID(Cmitemid));

            if (null != dbCmItem)
            {
                return dbCmItem.GetName();
            }

            return null;
        }

        /// <summary>
        /// Reads the class in the current revenue center. A missing class is handled by the
        /// overload below.
        /// </summary>
        internal static int GetClassDecimalPlaces(OpsProcessor OP, long cmItemID)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetClassDecimalPlaces()"));

            DbCmItem cmClass = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, new DbKey.CmItemID(cmItemID));
            return GetClassDecimalPlaces(OP, cmClass);
        }

        /// <summary>
        /// -1 marks no class-specific value. A null class, or a class that reports a negative
        /// count, uses the base currency's decimal places. Example: null class with base currency
        /// DP 2 gives 2.
        /// </summary>
        internal static int GetClassDecimalPlaces(OpsProcessor op, DbCmItem cmClass)
        {
            int decimalPlaces = -1;

            if(null != cmClass)
            {
                decimalPlaces = cmClass.DecimalPlaces(op.DataStore, (int)op.CurrentWsRvcId);
            }

            if(decimalPlaces < 0)
            {
                decimalPlaces = op.TransactionState.BaseCurrencyDP;
            }

            return decimalPlaces;
        }

        /// <summary>
        /// Collects open bank deposits and safes for the class. A single candidate is chosen
        /// automatically, with an optional yes/no confirmation. Otherwise the user picks from a
        /// record selector.
        /// </summary>
        internal static CommandResult GetDepositableReceptacleDetailsAndSelectOne(OpsProcessor OP, bool getConfirmation, long cmItemID, out CGwReceptacleDetail receptacleDetail)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetDepositableReceptacleDetailsAndSelectOne()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; getConformation: {0}; cmItemID: {1}", getConfirmation, cmItemID));

            receptacleDetail = null;

            IList<CGwReceptacleDetail> acitveReceptacles;

            CommandResult result = GetDepositableReceptacleDetails(OP, cmItemID, out acitveReceptacles);
            
            if(result.IsFailed)
            {
                return result;
            }

            if (acitveReceptacles != null)
            {
                // Only a count of exactly one skips the selector. An empty list and several
                // entries both go to GetValueFromRecordSelector.
                if (acitveReceptacles.Count == 1)
                {
                    receptacleDetail = acitveReceptacles.FirstOrDefault();

                    if (getConfirmation && (false == OP.AskQuestion(OpsText.EConfirmIds.CMYouHaveSelectedDepositReceptacleVerify, GetReceptacleName(receptacleDetail, OP, true, false))))
                    {
                        return CommandResult.Cancelled;
                    }

                    return CommandResult.Success;
                }


                result = CashManagementUIHelper.GetValueFromRecordSelector(acitveReceptacles, OpsText.ETitlesIds.CMDivetoReceptaclePageTitle, OpsText.EPromptsIds.CMSelectReceptaclePrompt, OP, false, ref receptacleDetail);

                return result;
            }

            return CommandResult.Cancelled;
        }

        /// <summary>
        /// Combines open bank deposits, filtered by class, with all open safes. It fails with
        /// CMNoReceptaclesFound only when both lists are null.
        /// </summary>
        internal static CommandResult GetDepositableReceptacleDetails(OpsProcessor OP, long cmItemID, out IList<CGwReceptacleDetail> acitveReceptacles)
        {
            CMLogger.BufferDumpsLog(() => string.Format("ReceptacleHelper.GetDepositableReceptacleDetails()"));
            CMLogger.UltimateDebugLog(() => string.Format("Parameters - OP; cmItemID: {0}", cmItemID));

            acitveReceptacles = new List<CGwReceptacleDetail>();

            IList<CGwReceptacleDetail> bankDepositDetailList, safeDetailList;

            CommandResult result = GetReceptacleDetailsList(OP, CMReceptacleType.BankDeposit, false, CMReceptacleState.NotClosed, null, 0, true, 0, out bankDepositDetailList);

            if(result.IsFailed)
            {
                return result;
            }

            // A cmItemID of 0 or less keeps every bank deposit. Example: cmItemID 5 keeps only
            // deposits whose BankDepositClass is 5, and the list may become empty but not null.
            if (bankDepositDetailList != null && bankDepositDetailList.Any() && cmItemID > 0)
            {
                bankDepositDetailList = bankDepositDetailList.Where(i => i.BankDepositClass == cmItemID).ToList();
            }

            // Safes are not filtered by class; unlike the bank deposit call, this one passes false
            // for the seventh argument.
            result = GetReceptacleDetailsList(OP, CMReceptacleType.Safe, false, CMReceptacleState.NotClosed, null, 0, false, 0, out safeDetailList);

            if(result.IsFailed)
            {
                return result;
            }

            if (bankDepositDetailList == null && safeDetailList != null)
            {
                acitveReceptacles = safeDetailList;
                return CommandResult.Success;
            }

            if (bankDepositDetailList != null && safeDetailList == null)
            {
                acitveReceptacles = bankDepositDetailList;
                return CommandResult.Success;
            }

            if (bankDepositDetailList != null && safeDetailList != null)
            {
                // Union puts bank deposits first and drops any safe entry that the default
                // equality comparer treats as equal to one already taken.
                acitveReceptacles = bankDepositDetailList.Union(safeDetailList).ToList();
                return CommandResult.Success;
            }

            return new CommandResult(OpsText.EErrorIds.CMNoReceptaclesFound);
        }
    }
}
