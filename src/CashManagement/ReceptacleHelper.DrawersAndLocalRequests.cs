/*
 * Picks the cash drawers for a cash management item, decides whether change is issued in a foreign
 * currency, looks up currency formatting and receptacle templates, writes assign/unassign journal
 * entries, and waits for queued local MREQUESTS messages. GetCashManagementDrawers is the core
 * path: it loads the primary currency class with GetCashCmClass, filters the assigned tills by
 * their template's class exclusions through IsClassExcluded, and sets
 * TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY on the check session's line flags, a flag
 * CheckServerBankChange also writes. Several methods ask the operator yes/no questions through
 * OP.AskQuestion and block until answered. CheckLocalMRequestsProcessed polls
 * LocalMRequestsPosted, sleeping between checks.
 */
using Elmetor.CashManagement;
using Elmetor.Ops.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common;
using Elmetor.Ops.PosCoreText;
using System.Windows.Forms;

namespace Elmetor.Ops.CashManagement
{
    internal static partial class ReceptacleHelper
    {
        /// <summary>
        /// Writes one journal entry in a fixed order: the header from the receptacle name and
        /// drawer, then one line per receptacle balance, then one line per start amount, then the
        /// post under the given journal id and type. Lines must be added after the header is built
        /// and before LogICMAssignUnassignTillOrUser is called. The returned result is never
        /// changed from Success, so journal problems are not reported through it.
        /// </summary>
        internal static CommandResult AssignUnnasignTillOrUserJournalLog(
          OpsProcessor mOP
        , ITranslatableString receptacleName
        , int drawerNumber
        , CGwReceptacleDetail receptacleDetail
        , List<ClassStartAmount> startAmounts
        , EJournalIds journalID
        , PosCore.DataStore.JournalType journalType)

        {
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.AssignUnassignTillOrUserJournalLog()");
            CMLogger.UltimateDebugLog(() => $"Parameters - " +
                            $"mOP; " +
                            $"receptacleName: {receptacleName}; " +
                            $"drawerNumber: {drawerNumber}; " +
                            $"receptacleDetail: {receptacleDetail}; " +
                            $"startAmounts: {startAmounts}; " +
                            $"journalID: {journalID}; " +
                            $"journalType: {journalType}");

            // Start
            CommandResult result = CommandResult.Success;

            // Build the journal header
            mOP.Journal.BuildICMAssignToTill(receptacleName, drawerNumber);

            // Get the cash management item classes and balances
            if (receptacleDetail.mReceptacleBalancesCount > 0)
            {
                // Each balance is added with the decimal places of its own class, looked up per
                // item id, so amounts in different currencies keep their own precision.
                foreach (CGwReceptacleDetailBalance clsInfo in receptacleDetail.mReceptacleBalances)
                {
                    // Add each balance
                    mOP.Journal.AddICMClassBalances(GetClassName(mOP, clsInfo.mCmItemID)
                                                        , clsInfo.mBalance
                                                        , GetClassDecimalPlaces(mOP, clsInfo.mCmItemID));
                }
            }

            // Get the starting amounts
            foreach (ClassStartAmount startAmount in startAmounts)
            {
                // Add each balance
                mOP.Journal.AddICMStartingAmount(startAmount.CmItem.GetName()
                                                    , startAmount.Amount
                                                    , GetClassDecimalPlaces(mOP, startAmount.CmItem.CmItemID));
            }

            // Write the journal entry using the posting interface
            mOP.Journal.LogICMAssignUnassignTillOrUser(journalID, journalType);
            return result;
        }

        /// <summary>
        /// Get the cash management drawer number for the given cash management item.
        /// </summary>
        /// <param name="OP">op processor object refernece</param>
        /// <param name="cmItemId">id of the cash management item for which to query the drawer number</param>
        /// <returns></returns>
        internal static int GetCashManagementDrawer(OpsProcessor OP, CmItemID cmItemId)
        {
            // The CommandResult is discarded and only the till drawer is returned, so a failure
            // shows only in the value the output was left at, which is 0 on the early exits.
            int tillDrawerNumber, changeDrawerNumber;
            GetCashManagementDrawers(OP, cmItemId, out tillDrawerNumber, out changeDrawerNumber);
            return tillDrawerNumber;
        }

        /// <summary>
        /// Finds the till drawer for the tendered item and the drawer that change comes from, and
        /// returns early at each decision point. Both outputs start at 0. Example: the item is the
        /// primary currency and the first matching till is on drawer 1, so both outputs are 1. An
        /// error result can still come back with drawerNumber set, as in the NotEnoughCAInDrawer
        /// case.
        /// </summary>
        internal static CommandResult GetCashManagementDrawers(OpsProcessor OP, CmItemID cmItemId, out int drawerNumber, out int changeDrawerNumber)
        {
            CommandResult result = CommandResult.Success;
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (1)");
            CMLogger.BufferDumpsLog(() => string.Format("cmItemId: {0}", cmItemId.Value));
            CMLogger.BufferDumpsLog(() => string.Format("OP.CurrentWsRvcId: {0}", OP.CurrentWsRvcId.Value));

            // Setting the outputs first means every early return leaves them at 0 unless a branch
            // sets them.
            drawerNumber = 0;
            changeDrawerNumber = 0;
            // A zero or negative item id is not an error: Success is returned with both drawers 0.
            if (cmItemId.Value <= 0)
            {
                // No drawer available
                return result;
            }
            else if (OP.UwsDef.CashDrawers != 1 && OP.UwsDef.CashDrawers != 2)
            {
                // Invalid system setting for cash drawers
                return new CommandResult(OpsText.EErrorIds.InvalidCashDrawers);
            }

            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (2)");

            // With cash management off, only the till drawer is chosen, by the hardware selection,
            // and the change drawer stays 0.
            if (!OP.TransactionState.RvcParm.CmParameter.EnableCashManagement)
            {
                // Cash Management not enabled, call regular functionality for Hardware, Null, File and only one drawer
                drawerNumber = Hardware.CashDrawers.SelectCashDrawer(OP);
                return CommandResult.Success;
            }
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (3)");
            // Success with both drawers 0, because no receptacle search is needed.
            if (OP.CheckSession.GuestCheck.AccountingMethod == CMAccountingMethod.NoCMTransaction)
            {
                // If No CM Transaction , then no need to search the receptacles, since no transaction will be posted to CM. 
                return CommandResult.Success;
            }
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (4)");
            DbCmItem primaryCurrencyClass = null;
            // A failure from GetCashCmClass is passed back unchanged. A null class is only logged
            // below, so the code after this point runs with a null primary class.
            result = GetCashCmClass(OP, ref primaryCurrencyClass);
            if (result.IsFailed)
            {
                return result;
            }

            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (5)");
            if (primaryCurrencyClass == null)
            {
                CMLogger.BufferDumpsLog(() => "primaryCurrencyClass is null");
            }

            // Get Server Bank Template
            DbCmReceptacleTemplate serverBankTemplate = null;

            // Get the cash management item
            DbCmItem cmItem = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, cmItemId);

            // Check for Tills assigned
            IList<CGwReceptacleDetail> tillReceptacleDetailsFull;
            // The first list holds tills whose template allows the tendered item. The second holds
            // tills whose template allows the primary currency, filled only when the item is not
            // the primary class; change drawers are chosen from it.
            List<CGwReceptacleDetail> tillReceptacleDetailsFilteredList = new List<CGwReceptacleDetail>();
            List<CGwReceptacleDetail> serverBankReceptacleDetailsFilteredList = new List<CGwReceptacleDetail>();

            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (6)");
            if (cmItem == null)
            {
                CMLogger.BufferDumpsLog(() => "cmItem is null");
            }

            // The till list is only used when the lookup succeeds and returns at least one entry;
            // otherwise both filtered lists stay empty.
            if (VerifyTillAssigned(OP, out tillReceptacleDetailsFull, false).IsSuccess && tillReceptacleDetailsFull != null && tillReceptacleDetailsFull.Count > 0)
            {
                // Check to make sure the class allows the cash item
                foreach (CGwReceptacleDetail tillDetail in tillReceptacleDetailsFull)
                {
                    // Till details whose receptacle record cannot be read are skipped and join
                    // neither list.
                    DbCmReceptacle receptacle = OP.DataStore.ReadCmReceptacleByID((int)OP.CurrentWsRvcId, new CmReceptacleID(tillDetail.mReceptacleID));
                    if (receptacle != null)
                    {
                        // Get the template
                        serverBankTemplate = OP.DataStore.ReadCmReceptacleTemplateByNum((int)OP.CurrentWsRvcId, receptacle.CmReceptacleTemplateObjNum);
                        // Filter by cmItemId
                        if (!IsClassExcluded(cmItem, serverBankTemplate))
                        {
                            // The first entry of this list decides the till drawer, so the order
                            // from VerifyTillAssigned matters.
                            tillReceptacleDetailsFilteredList.Add(tillDetail);
                        }

                        // Filter by change type (will need this later)
                        if (cmItem != primaryCurrencyClass && !IsClassExcluded(primaryCurrencyClass, serverBankTemplate))
                        {
                            serverBankReceptacleDetailsFilteredList.Add(tillDetail);
                        }
                    }
                }
            }

            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (7)");
            // Make sure we have at least one Till
            if (tillReceptacleDetailsFilteredList.Count == 0)
            {
                // No till accepts the item: plain Failure with both drawers still 0.
                return CommandResult.Failure;
            }
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (8)");
            // Get the till drawer
            drawerNumber = Hardware.CashDrawers.GetTillDrawerNumber(OP, tillReceptacleDetailsFilteredList[0].mGuid);
            // The till drawer comes from the guid of the first allowed till.
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (9)");
            // Recomputed on every call, overwriting any earlier value: true only when currency
            // conversion is active and the currency instance is set to issue change in the other
            // currency.
            OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = OP.CheckSession.LineFlags.TF_CUR_CNV_ACTIVE && OP.CheckSession.CurrConv.CurrencyInstance.IssueChangeInOther;
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (10)");
            // Check for Primary Currency Item equal to class
            if (cmItem == primaryCurrencyClass || OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY)
            {
                // Change is part of the same tranasction, so use the same drawers as till start amounts (cash out uses the same drawer)
                changeDrawerNumber = drawerNumber;
                // Change comes from the same drawer as the till, so changeDrawerNumber equals
                // drawerNumber.
                return result;
            }

            // Prompt the user if they are trying to issue an item not equal to the Primary Currency Item
            // "XXXX currency selected for tendering. Will you be issuing change in XXXX?"
            // Allow user to select cash management location and repeat the receptacle search if they select the wrong location
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (11)");
            // focusCurrencyName stays null when conversion is inactive, and skipPrompting stops
            // the same question being asked a second time after the operator has said no.
            string focusCurrencyName = null;
            bool skipPrompting = false;
            if (OP.CheckSession.LineFlags.TF_CUR_CNV_ACTIVE)
            {
                CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (12)");
                focusCurrencyName = OP.CheckSession.CurrConv.Currency.Name.GetText(OP.CurrentLangId);

                if (OP.CheckSession.CurrConv.CurrencyInstance.PromptForIssingChange)
                {
                    string prompt = StringUtils.SafeStringFormat(OP.Text.GetString(OpsText.EPromptsIds.PromptCurrChgInOther), focusCurrencyName);
                    // A yes sets the flag and makes the change drawer the till drawer.
                    if (OP.AskQuestion(prompt))
                    {
                        // Change is being issued in same customer's currency so no need to perform a deposit inside of the bank change operation
                        OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = true;
                        changeDrawerNumber = drawerNumber;
                        return result;
                    }
                    else
                    {
                        // A no falls through to the search for a primary currency drawer without
                        // asking again below.
                        skipPrompting = true;
                    }
                }
            }

            // Locate a receptacle that is NOT the the primary currency item for the trasnaction
            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (13)");
            // If the chosen till also allows the primary currency, that one drawer serves both the
            // tender and the change.
            CGwReceptacleDetail receptacleDetail = serverBankReceptacleDetailsFilteredList.Find(i => i.mGuid == tillReceptacleDetailsFilteredList[0].mGuid);
            if (receptacleDetail != null)
            {
                // Till is the only available till
                changeDrawerNumber = drawerNumber;
            }
            else
            {
                // Find available till
                receptacleDetail = serverBankReceptacleDetailsFilteredList.Count > 0 ? serverBankReceptacleDetailsFilteredList.First() : null;
                // No till allows the primary currency, so there is no drawer to give change from.
                if (receptacleDetail == null)
                {
                    CMLogger.BufferDumpsLog(() => "No receptacle available for change currency");
                    // The operator is asked only if not already asked; a yes ends here as in the
                    // branch above.
                    if (!skipPrompting)
                    {
                        string prompt = StringUtils.SafeStringFormat(OP.Text.GetString(OpsText.EPromptsIds.PromptCurrChgInOther), focusCurrencyName);
                        if (OP.AskQuestion(prompt))
                        {
                            // Change is being issued in same customer's currency so no need to perform a deposit inside of the bank change operation
                            OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = true;
                            changeDrawerNumber = drawerNumber;
                            return result;
                        }
                    }

                    // Get the primary currency
                    DbCurrency primaryCurrency = OP.DataStore.ReadCurrencyByNum((int)OP.CurrentWsRvcId, primaryCurrencyClass.CurrencyObjNum);
                    // A missing currency is only logged. The ?. then passes a null name into the
                    // NotEnoughCAInDrawer result, which returns with drawerNumber set and
                    // changeDrawerNumber still 0.
                    if (primaryCurrency == null)
                    {
                        CMLogger.BufferDumpsLog(() => "currency is null");
                    }
                    
                    // Return the primary currency name to be displayed in the error message if the drawer balances is not enough.
                    result = new CommandResult(OpsText.EErrorIds.NotEnoughCAInDrawer, primaryCurrency?.Name);
                }
                else
                {
                    // Get the second drawer
                    CMLogger.BufferDumpsLog(() => "Receptacle available for change currency");
                    // The change drawer is the drawer of the first till that allows the primary
                    // currency.
                    changeDrawerNumber = Hardware.CashDrawers.GetTillDrawerNumber(OP, receptacleDetail.mGuid);

                    // Check for possible swap
                    if (tillReceptacleDetailsFilteredList.Find(i => i.mGuid == receptacleDetail.mGuid) != null)
                    {
                        // Example: till A on drawer 1 allows only the item, and till B on drawer 2
                        // allows the item and the primary currency. A is first in the till list
                        // but not in the change list, B is chosen for change, and B is also in the
                        // till list, so both outputs become 2.
                        drawerNumber = changeDrawerNumber;
                    }
                }
            }

            CMLogger.BufferDumpsLog(() => "ReceptacleHelper.GetCashManagementDrawers (14)");
            return result;
        }

        /// <summary>
        /// Decides only the foreign currency change flag, without choosing drawers. The flag is
        /// reset to false first. It stays false when the item is the primary class. It is set
        /// without asking when the currency instance always issues change in the other currency, or
        /// when the server bank template excludes the primary class. Otherwise it is set on a yes
        /// to the prompt. The result is Success unless GetCashCmClass fails.
        /// </summary>
        internal static CommandResult CheckServerBankChange(OpsProcessor OP, CmItemID cmItemId)
        {
            CommandResult result = CommandResult.Success;

            // Default
            OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = false;

            // Check configuration and if appropriate then prompt for issuing change in foreign currency
            DbCmItem primaryCurrencyClass = null;
            result = GetCashCmClass(OP, ref primaryCurrencyClass);
            if (result.IsFailed)
            {
                return result;
            }

            // Get the cash management item
            DbCmItem cmItem = OP.DataStore.ReadCmItemByID((int)OP.CurrentWsRvcId, cmItemId);
            if (cmItem == primaryCurrencyClass)
            {
                return result;
            }

            if (OP.CheckSession.LineFlags.TF_CUR_CNV_ACTIVE && OP.CheckSession.CurrConv.CurrencyInstance.IssueChangeInOther)
            {
                OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = true;
                return result;
            }

            if (OP.CheckSession.LineFlags.TF_CUR_CNV_ACTIVE && OP.CheckSession.CurrConv.CurrencyInstance.PromptForIssingChange)
            {
                // Get Server Bank Template
                DbCmReceptacleTemplate serverBankTemplate = GetServerBankTemplate(OP);
                // When the server bank cannot hold the primary currency, change can only be issued
                // in the foreign currency, so the operator is not asked.
                if (IsClassExcluded(primaryCurrencyClass, serverBankTemplate))
                {
                    OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = true;
                    return result;
                }
                else
                {
                    string prompt;
                    string focusCurrencyName = OP.CheckSession.CurrConv.Currency.Name.GetText(OP.CurrentLangId);
                    prompt = StringUtils.SafeStringFormat(OP.Text.GetString(OpsText.EPromptsIds.PromptCurrChgInOther), focusCurrencyName);
                    if (OP.AskQuestion(prompt))
                    {
                        OP.CheckSession.LineFlags.TF_ISSUE_CHANGE_IN_FOREIGN_CURRENCY = true;
                        return result;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Fills the decimal places, symbol, symbol position and thousands separator for a class.
        /// -1 marks decimal places as not yet found. The class's linked currency is used when
        /// CurrencyObjNum &gt; 0. If decimal places are still negative afterwards, all four values
        /// are replaced with the base currency's. Example: a class with CurrencyObjNum 0 gets
        /// BaseCurrencyDP and the base symbol. The result is always Success.
        /// </summary>
        internal static CommandResult GetCurrencyDetailsFromClass(OpsProcessor mOP, DbCmItem cmClass, out int decimalPlaces, out string currencySymbol, out bool trailingSymbol, out bool useThousandsChar)
        {
            CMLogger.BufferDumpsLog(() => $"ReceptacleHelper.GetCurrencyDetailsFromClass()");
            CMLogger.UltimateDebugLog(() => $"Parameters - " +
                $"mOP; " +
                $"cmClass: {cmClass}");

            // Because all four outputs are overwritten together below whenever decimal places are
            // negative, a partly filled set from the class is never mixed with base values.
            decimalPlaces = -1;
            currencySymbol = string.Empty;
            trailingSymbol = false;
            useThousandsChar = false;

            // Look for a linked currency
            if (cmClass != null && cmClass.CurrencyObjNum > 0)
            {
                decimalPlaces = cmClass.DecimalPlaces(mOP.DataStore, (int)mOP.CurrentWsRvcId);
                currencySymbol = cmClass.CurrencySymbol(mOP.DataStore, (int)mOP.CurrentWsRvcId).GetString(mOP.CurrentLangId);
                trailingSymbol = cmClass.CurrencySymbolAfter(mOP.DataStore, (int)mOP.CurrentWsRvcId);
                useThousandsChar = cmClass.ThousandsSeperator(mOP.DataStore, (int)mOP.CurrentWsRvcId);
            }

            // Use the base currency if needed
            if (decimalPlaces < 0)
            {
                // Get it the standard way
                decimalPlaces = mOP.TransactionState.BaseCurrencyDP;
                currencySymbol = mOP.TransactionState.CurrencyParm.BaseCurrency.Symbol.GetString(mOP.CurrentLangId);
                trailingSymbol = mOP.TransactionState.CurrencyParm.BaseCurrency.TrailingSymbol;
                useThousandsChar = mOP.TransactionState.CurrencyParm.BaseCurrency.UseThousandChar;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// True only when a template is given and it holds an exclusion whose CmItemObjNum equals
        /// the class's ObjectNumber. A null template gives false. First() throws when nothing
        /// matches, and the catch turns that into "not excluded". The catch also takes any other
        /// exception, such as one from a null class or a null exclusion list, so those give false
        /// too.
        /// </summary>
        internal static bool IsClassExcluded(DbCmItem cmClass, DbCmReceptacleTemplate template)
        {
            bool excluded = false;
            if (template != null)
            {
                DbCmTemplateClassExclusion exclusion;
                try
                {
                    exclusion = template.TemplateClassExclusions
                                    .Where(i => i.CmItemObjNum == cmClass.ObjectNumber)
                                    .First();
                }
                catch
                {
                    exclusion = null;
                }

                if (exclusion != null)
                {
                    excluded = true;
                }
            }
            return excluded;
        }

        /// <summary>
        /// Maps a drawer to its till: the session guid stored for the drawer is read, then the till
        /// detail is read by that guid with the primary class id. A blank guid gives
        /// DrawerTillNotAssigned. receptacleDetail stays null on these early failures, and the
        /// read's own result is returned whether it succeeded or failed.
        /// </summary>
        internal static CommandResult GetTillSession(OpsProcessor mOP, int drawerNumber, out CGwReceptacleDetail receptacleDetail)
        {
            receptacleDetail = null;

            // Get the Guid of the session from the cash drawer
            string receptacleGuid = Hardware.CashDrawers.GetTillSessionGuid(mOP, drawerNumber);
            if (StringUtils.IsBlank(receptacleGuid))
            {
                return new CommandResult(OpsText.EErrorIds.DrawerTillNotAssigned);
            }

            // Get the primary currency item
            DbCmItem primaryCurrencyClass = null;
            CommandResult result = GetCashCmClass(mOP, ref primaryCurrencyClass);
            if (result.IsFailed)
            {
                return result;
            }

            // Read the receptacle from CAPS
            result = ReadReceptacleDetailFromDatabase(CMReceptacleType.Till, false, receptacleGuid,
                                                      primaryCurrencyClass.CmItemID,
                                                      mOP, false, out receptacleDetail);
            if (result.IsFailed)
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Resolves the template for a receptacle detail. Server banks use GetServerBankTemplate,
        /// and that path returns Success even if the template is null. Other receptacles go detail,
        /// then receptacle record, then template. A null detail or a missing receptacle returns the
        /// caller's error id, and a missing template returns CashMgmtNoTemplateAssigned. A null
        /// detail fails the ?. type check and so reaches the null check in the else branch.
        /// </summary>
        internal static CommandResult GetTemplate(CGwReceptacleDetail receptacleDetail, OpsProcessor op, OpsText.EErrorIds noneAvailableErrorId, out DbCmReceptacleTemplate template)
        {
            CMLogger.BufferDumpsLog(() => $"ReceptacleHelper.GetTemplate()");
            CMLogger.UltimateDebugLog(() => $"Parameters - " +
                            $"receptacleDetail: {receptacleDetail?.mCmReceptacleDetailID}; " +
                            $"op; " +
                            $"noneAvailableErrorId: {noneAvailableErrorId}");

            //Start
            template = null;

            // Get the template that is linked to the last transaction
            if (receptacleDetail?.mReceptacleType == (byte)CMReceptacleType.ServerBank)
            {
                // Get the special template used for Server Banks
                template = GetServerBankTemplate(op, receptacleDetail);
            }
            else
            {
                if (receptacleDetail == null)
                {
                    // No receptacle available
                    return new CommandResult(noneAvailableErrorId);
                }
                // Get the receptacle
                DbCmReceptacle receptacle = op.DataStore.ReadCmReceptacleByID((int)op.CurrentWsRvcId, new CmReceptacleID(receptacleDetail.mReceptacleID));
                if (receptacle == null)
                {
                    return new CommandResult(noneAvailableErrorId);
                }

                // Get the template
                template = op.DataStore.ReadCmReceptacleTemplateByNum((int)op.CurrentWsRvcId, receptacle.CmReceptacleTemplateObjNum);
                if (template == null)
                {
                    return new CommandResult(OpsText.EErrorIds.CashMgmtNoTemplateAssigned);
                }
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Asks the cash management service for the revenue centers of an employee at a property
        /// for a privilege number. The response's return code field is passed by ref so the write
        /// call can fill it. A failed write or an empty response gives an empty list, never null,
        /// so callers cannot tell the two apart.
        /// </summary>
        internal static List<long> GetCmReportingRevenueCentersForEmployee(OpsProcessor OP, long employeeID, long propertyID, long privilegeNumber)
        {
            // Build for House logon
            List<long> revenueCenterList = new List<long>();

            // Write the request to the message buffer
            CGwGetEmployeeCMRevenueCentersReq cgwGetRevenueCentersForEmployeeReq = new CGwGetEmployeeCMRevenueCentersReq();
            cgwGetRevenueCentersForEmployeeReq.mEmployeeID = employeeID;
            cgwGetRevenueCentersForEmployeeReq.mPropertyID = propertyID;
            cgwGetRevenueCentersForEmployeeReq.mPrivilegeNumber = privilegeNumber;
            CGwGetEmployeeCMRevenueCentersResp cgwGetRevenueCentersForEmployeeResp = new CGwGetEmployeeCMRevenueCentersResp();

            // Write the message to the CAPS database
            if (WriteToCmServiceDatabase(OP, CGWMessageTypes.kGetEmployeeCMRevenueCentersReq, cgwGetRevenueCentersForEmployeeReq, cgwGetRevenueCentersForEmployeeResp, ref cgwGetRevenueCentersForEmployeeResp.mReturnCode).IsSuccess)
            {
                // The count field guards the loop, and each entry contributes its revenue center
                // id.
                if (cgwGetRevenueCentersForEmployeeResp.mRvcCount > 0)
                {
                    foreach (CGwCmRevenueCenters chksInfo in cgwGetRevenueCentersForEmployeeResp.mRvcList)
                    {
                        revenueCenterList.Add(chksInfo.mRvcID);
                    }
                }
            }
            return revenueCenterList;
        }

        /// <summary>
        /// Returns false only when online and at least one pending local request of the relevant
        /// message types exists. Offline, or with no types chosen, it returns true without
        /// querying. Server, TillPool and Till add the two reconcile types. Till adds six assign,
        /// loan and print types. ChangeDrawer adds three drop and audit notifications. Example:
        /// Till with Audit queries 8 types.
        /// </summary>
        internal static bool LocalMRequestsPosted(OpsProcessor OP, CMReceptacleType receptacleType, CMTransactionType transType)
        {
            CMLogger.BufferDumpsLog(() => $"ReceptacleHelper.LocalMRequestsPosted");
            CMLogger.UltimateDebugLog(() => $"Parameters - " +
                $"OP; " +
                $"receptacleType: {receptacleType}; " +
                $"transType: {transType}");

            CMLogger.GeneralLog(() => "Checking for unprocessed messages in MREQUESTS");

            //Start
            bool localMRequestsPosted = true;

            if (!OP.OfflineState.IsOfflineState)
            {
                // Check for unprocessed messages in MREQUESTS
                List<long> messageTypeIDs = new List<long>();
                if (receptacleType == CMReceptacleType.Server || receptacleType == CMReceptacleType.TillPool || receptacleType == CMReceptacleType.Till)
                {
                    // Reconcilation requests
                    messageTypeIDs.Add((long)CGWMessageTypes.kServerBankReconcileReq);
                    messageTypeIDs.Add((long)CGWMessageTypes.kTillStatusReconcileReq);
                }
                if (receptacleType == CMReceptacleType.Till)
                {
                    // Assign/Unassign requests
                    messageTypeIDs.Add((long)CGWMessageTypes.kAssociateTillReq);
                    messageTypeIDs.Add((long)CGWMessageTypes.kDisssociateTillReq);
                    messageTypeIDs.Add((long)CGWMessageTypes.kTillLoanReq);
                    messageTypeIDs.Add((long)CGWMessageTypes.kTillUnloanReq);
                    messageTypeIDs.Add((long)CGWMessageTypes.kPrepareTillForPrintingReq);
                    messageTypeIDs.Add((long)CGWMessageTypes.kPrintTillWorkSheetReq);
                }
                if (transType == CMTransactionType.ChangeDrawer)
                {
                    // (Cash) Drop requests
                    messageTypeIDs.Add((long)CGWMessageTypes.kGuestCheckWithDropTransNotif);
                    messageTypeIDs.Add((long)CGWMessageTypes.kGuestCheckWithAuditTransNotif);
                    messageTypeIDs.Add((long)CGWMessageTypes.kTenderArrayWithDropTransNotif);
                }

                // Query to check to see if there are any messages with specific types at all
                // query the local MREQUESTS database to see if there are messages of the specific message type not processed yet. 
                if (messageTypeIDs.Count > 0)
                {
                    // One count across all chosen types; any value above zero means the local
                    // requests are not yet posted.
                    int outstandingMessages = OP.PostingInterface.GetPendingMRequestsByMessageType(messageTypeIDs);
                    CMLogger.DetailLog(() => $"There are {outstandingMessages} outstanding messages to be processed to CAPS");
                    if (outstandingMessages > 0)
                    {
                        localMRequestsPosted = false;
                    }
                }
            }

            return localMRequestsPosted;
        }

        /// <summary>
        /// Audit is passed as the transaction type, so no drop notification types are checked.
        /// </summary>
        internal static CommandResult CheckLocalMRequestsProcessed(OpsProcessor OP, CMReceptacleType receptacleType)
        {
            CMLogger.BufferDumpsLog(() => $"ReceptacleHelper.CheckLocalMRequestsProcessed(OP, receptacleType)");
            CMLogger.UltimateDebugLog(() => $"Parameters - " +
                $"OP; " +
                $"receptacleType: {receptacleType}");
            return CheckLocalMRequestsProcessed(OP, receptacleType, CMTransactionType.Audit);
        }

        /// <summary>
        /// Waits until the relevant local requests have been posted before a cash management
        /// function goes on. Offline, or for TipPool and VoucherBank receptacles, it returns
        /// Success at once. After a failed first check a dialog is shown and up to four more checks
        /// run one second apart, five checks in all. If requests are still pending after that,
        /// PendingRequests is returned.
        /// </summary>
        internal static CommandResult CheckLocalMRequestsProcessed(OpsProcessor OP, CMReceptacleType receptacleType, CMTransactionType transType)
        {
            CMLogger.BufferDumpsLog(() => $"ReceptacleHelper.CheckLocalMRequestsProcessed(OP, receptacleType, transType)");
            CMLogger.UltimateDebugLog(() => $"Parameters - " +
                $"OP; " +
                $"receptacleType: {receptacleType}; " +
                $"transType: {transType}");

            //Start
            CommandResult result = CommandResult.Success;

            if (!OP.OfflineState.IsOfflineState)
            {
                if ((receptacleType == CMReceptacleType.TipPool) || (receptacleType == CMReceptacleType.VoucherBank))
                {
                    return result;
                }

                CMLogger.GeneralLog(() => "Check to see if there are any unprocessed messages in MREQUESTS");
                short mRequestAttempts = 0;
                short maxMRequestAttempts = 5;

                // Query to check to see if there are any messages with specific types at all
                // query the local MREQUESTS database to see if there are messages of the specific message type not processed yet. 
                bool requestsProcessed = LocalMRequestsPosted(OP, receptacleType, transType);
                if (!requestsProcessed)
                {
                    mRequestAttempts++;
                    CMLogger.GeneralLog(() => $"Attempt {mRequestAttempts} showed unprocessed messages in MREQUESTS");
                    object messageDialog = null;
                    try
                    {
                        messageDialog = OP.ApplicationContext.StartMessageDialogExt(OP.GetOpsText(OpsText.ETitlesIds.RequestPending), OP.GetOpsText(OpsText.EPromptsIds.PromptOutstandingMsg));
                        while (mRequestAttempts < maxMRequestAttempts)
                        {
                            CMLogger.GeneralLog(() => "Check to see if there are any unprocessed messages in MREQUESTS");
                            mRequestAttempts++;
                            // Blocks the calling thread for a second between checks, so the dialog
                            // stays up for about four seconds at most.
                            Thread.Sleep(1000);

                            requestsProcessed = LocalMRequestsPosted(OP, receptacleType, transType);
                            if (requestsProcessed)
                            {
                                break;
                            }
                            CMLogger.GeneralLog(() => $"Attempt {mRequestAttempts} showed unprocessed messages in MREQUESTS");
                        }
                    }
                    finally
                    {
                        // Runs even if a check throws, so the dialog is always ended;
                        // messageDialog is still null here if StartMessageDialogExt itself threw.
                        OP.ApplicationContext.EndProgress(messageDialog);

                        if (!requestsProcessed)
                        {
                            // User must re-trigger the Cash Management function
                            CMLogger.GeneralLog(() => $"Unprocessed messages in MREQUESTS after {maxMRequestAttempts} attempts, show error message to user");
                            result = new CommandResult(OpsText.EErrorIds.PendingRequests);
                        }
                    }
                }
            }
            return result;
        }
    }
}
