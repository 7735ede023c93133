// Stand-in for the loyalty command module: the module data, the module interface, the router, and a local loyalty host that keeps accounts (in memory and in Output/Loyalty.<module id>.json, read back when made) and answers from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Xml.Serialization;

namespace Elmetor.CommandModule.Loyalty
{
    public enum LoyaltyFunction
    {
        IssuePoints,
        VoidIssuePoints,
        RequestAvailableBalance,
        IssueCoupons,
        AcceptCoupons,
        VoidAcceptCoupons,
        RequestAvailableCoupons,
        BalanceTransfer,
        RequestUniqueItems,
        VoidRedeemPoints,
        ApplyCardToCheck,
        LookUpPatron,
        LookUpCRMCustomer,
        LoadConfiguration,
        SelectAccount,
        AddAccountToCheck,
        SilentCheck,
        UpdateCustomerProfile,
        IssuingPoints,
        IssuingPointsForSignature,
        CLA_PtsAccrue,
        CLA_PtsAdjust,
        CLA_PtsBalance,
        CLA_PtsEarnAndBalance,
        CLA_PtsPost,
        CLA_PtsRedeem,
        CLA_PtsRedeemVoid,
        CLA_PtsRewRedeem,
        CLA_PtsSplit,
        CLA_PtsTransfer,
        // Earning points, as the privilege checks name it: the same function as issuing points.
        CLA_PtsEarn = IssuePoints,
        // Redeeming a coupon, as the privilege checks name it: the same function as accepting coupons.
        CLA_PtsCpnRedeem = AcceptCoupons,
    }

    public enum LoyaltyStates
    {
        NoState,
    }

    public enum LoyaltyTransitions
    {
        NoTransition,
    }

    public class LoyaltyModuleConfiguration : CommandModuleConfiguration
    {
        public string CurrencyISOCode { get; set; }

        public string LanguageISOCode { get; set; }

        /// <summary>The rewards the host offers for points.</summary>
        public List<LoyaltyReward> Rewards { get; set; } = new List<LoyaltyReward>();
    }

    /// <summary>A reward of the host: its coupon code, the points it costs and the discount it posts on the check (0: none).</summary>
    public class LoyaltyReward
    {
        public string Code { get; set; }

        public decimal Points { get; set; }

        public int Discount { get; set; }
    }

    /// <summary>A guest known to the loyalty host.</summary>
    public class LoyaltyModulePatron
    {
        public string AccountNumber { get; set; }

        public long CRMCustomerID { get; set; }

        public string GuestName { get; set; }

        public string PhoneNumber { get; set; }
    }

    /// <summary>One row of a guest lookup.</summary>
    public class LoyaltyLookup
    {
        [XmlIgnore]
        public SafeByteArray AccountNumber { get; set; }

        public string GuestName { get; set; }

        public string PhoneNumber { get; set; }

        public string PostalCode { get; set; }
    }

    /// <summary>A coupon or reward offered to the guest.</summary>
    public class LoyaltyActionItem
    {
        public string Text { get; set; }
    }

    /// <summary>The balance of one programme after a transaction.</summary>
    public class LoyaltyLocalBalance
    {
        public string ProgramName { get; set; }

        public decimal Balance { get; set; }

        public decimal LastTransactionAmount { get; set; }
    }

    /// <summary>A loyalty option kept on the check.</summary>
    public class LoyaltyPOSOption
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>An item the host asks the workstation to post: "D" discount, "T" tender, "S" service charge.</summary>
    public class LoyaltyPostingItem
    {
        public string ItemType { get; set; }

        public int ItemNumber { get; set; }

        public decimal Amount { get; set; }
    }

    public class LoyaltyCheckSummaryDetailMenuItem
    {
        public int number { get; set; }

        public decimal total { get; set; }

        public int quantity { get; set; }

        public int MainLevel { get; set; }

        public int SubLevel { get; set; }

        public string DisplayName { get; set; }

        public string StatusBits { get; set; }

        public int SeatNumber { get; set; }
    }

    public class LoyaltyCheckSummaryDetailDiscount
    {
        public int number { get; set; }

        public decimal total { get; set; }

        public int quantity { get; set; }

        public string DisplayName { get; set; }

        public string StatusBits { get; set; }

        public int SeatNumber { get; set; }
    }

    public class LoyaltyCheckSummaryDetailServiceCharge
    {
        public int number { get; set; }

        public decimal total { get; set; }

        public int quantity { get; set; }

        public string DisplayName { get; set; }

        public string StatusBits { get; set; }

        public int SeatNumber { get; set; }
    }

    public class LoyaltyCheckSummaryDetailPayment
    {
        public int number { get; set; }

        public decimal total { get; set; }

        public int quantity { get; set; }

        public string DisplayName { get; set; }

        public string StatusBits { get; set; }

        public int SeatNumber { get; set; }
    }

    public class LoyaltyCheckSummaryDetailSalesItemizer
    {
        public int number { get; set; }

        public decimal total { get; set; }

        public int SeatNumber { get; set; }
    }

    /// <summary>The data of one loyalty operation, passed to the module and back.</summary>
    public class LoyaltyModuleData : MagneticStripeCardModuleData
    {
        public enum AccountNumberFoundInCheckStatusEnum
        {
            NotFound,
            Found,
        }

        public enum AccountNumberSelectionStatusEnum
        {
            SelectedAccount,
            AddNewAccountOption,
        }

        public enum SeatAvailabilityEnum
        {
            SeatsAvailable,
            SeatsNotAvailable,
            SingleAccountPresentOnCheck,
            SingleAccountNotPresentOnCheck,
        }

        public enum TransactionStatusEnum
        {
            NoTransactionInProgress,
            TransactionInProgress,
        }

        public LoyaltyModuleData()
        {
            SeatNumbers = new List<int>();
            PatronList = new List<LoyaltyModulePatron>();
        }

        public LoyaltyFunction CurrentFunction { get; set; }

        public LoyaltyStates CurrentState { get; set; }

        public LoyaltyTransitions CurrentTransition { get; set; }

        public AccountNumberFoundInCheckStatusEnum AccountNumberFoundInCheckStatus { get; set; }

        public AccountNumberSelectionStatusEnum AccountNumberSelectionStatus { get; set; }

        public SeatAvailabilityEnum SeatAvailability { get; set; }

        public TransactionStatusEnum TransactionStatus { get; set; }

        public bool AlwaysPrintLoyaltyResults { get; set; }

        public bool NeverDisplayLoyaltyResults { get; set; }

        public bool RemoveLoyaltyResultsPrintButton { get; set; }

        public bool UseELMETORStandardColor { get; set; }

        public LoyaltyModulePatron CRMLookupSearch { get; set; }

        public List<LoyaltyModulePatron> PatronList { get; set; }

        public List<LoyaltyLocalBalance> LocalBalance { get; set; }

        public List<LoyaltyPostingItem> LoyaltyPostingItems { get; set; }

        public List<LoyaltyPOSOption> LoyaltyPOSOptions { get; set; }

        public List<string> MessageBody { get; set; }

        public List<string> UIDisplayMessage { get; set; }

        public List<int> SeatNumbers { get; set; }

        public bool SendAllMenuItemsOnCheck { get; set; }

        public List<LoyaltyActionItem> LoyaltyActionItems { get; set; }

        public List<int> SelectedCoupons { get; set; }

        public LoyaltyActionItem SelectedActionItem { get; set; }

        public LoyaltyLookup SelectedLoyaltyLookup { get; set; }

        public string CouponCode { get; set; }

        public decimal CouponValueAmount { get; set; }

        public string LoyaltyNumberEntryResult { get; set; }

        public decimal PreviousTotalDue { get; set; }

        public List<LoyaltyCheckSummaryDetailMenuItem> CheckDetailMenuItem { get; set; }

        public List<LoyaltyCheckSummaryDetailDiscount> CheckDetailDiscount { get; set; }

        public List<LoyaltyCheckSummaryDetailServiceCharge> CheckDetailServiceCharge { get; set; }

        public List<LoyaltyCheckSummaryDetailPayment> CheckDetailPayment { get; set; }

        public List<LoyaltyCheckSummaryDetailSalesItemizer> CheckDetailSalesItemizer { get; set; }

        public string CheckSummaryTotalsAmountDue { get; set; }

        [XmlIgnore]
        public Dictionary<int, decimal> CheckSummaryTotalsAmountDueBySeat { get; set; }

        public string CheckSummaryTotalsDiscounts { get; set; }

        public string CheckSummaryTotalsPayments { get; set; }

        /// <summary>Already formatted ("0.0000"), as are the other check totals.</summary>
        public string CheckSummaryTotalsServiceCharges { get; set; }

        public string CheckSummaryTotalsTaxes { get; set; }

        [XmlIgnore]
        public Dictionary<int, decimal> CheckSummaryTotalsTaxesBySeat { get; set; }

        public DateTime CheckSummaryCheckOpenTime { get; set; }
    }

    /// <summary>A loyalty module: runs loyalty functions and raises events back into the workstation.</summary>
    public interface ILoyaltyModule : Elmetor.Payment.ITranslator
    {
        object Configuration { get; }

        T GetNewDataObject<T>() where T : CommandModuleData, new();

        LoyaltyModuleData ExecuteService(LoyaltyModuleData data);

        void NotifyOpsEventFired(object sender, Elmetor.PosCore.Extensibility.EventMonitorArgs args);

        void SubscribeToDisplayLoyaltyUIEvent(EventHandler<DisplayLoyaltyUIEventArgs> handler);

        void UnsubscribeFromDisplayLoyaltyUIEvent(EventHandler<DisplayLoyaltyUIEventArgs> handler);

        void SubscribeToLoyaltyErrorEvent(EventHandler<LoyaltyErrorEventArgs> handler);

        void UnsubscribeFromLoyaltyErrorEvent(EventHandler<LoyaltyErrorEventArgs> handler);

        void SubscribeToLoyaltyExtensibilityEvent(EventHandler<LoyaltyExtensibilityEventArgs> handler);

        void UnsubscribeFromLoyaltyExtensibilityEvent(EventHandler<LoyaltyExtensibilityEventArgs> handler);

        void SubscribeToDisplayLoyaltySelectionEvent(EventHandler<DisplayLoyaltySelectionEventArgs> handler);

        void UnsubscribeFromDisplayLoyaltySelectionEvent(EventHandler<DisplayLoyaltySelectionEventArgs> handler);

        void SubscribeToDisplayLoyaltyMultipleSelectionEvent(EventHandler<DisplayLoyaltyMultipleSelectionEventArgs> handler);

        void UnsubscribeFromDisplayLoyaltyMultipleSelectionEvent(EventHandler<DisplayLoyaltyMultipleSelectionEventArgs> handler);

        void SubscribeToDisplayLoyaltyAskYesNoEvent(EventHandler<DisplayLoyaltyAskYesNoEventArgs> handler);

        void UnsubscribeFromDisplayLoyaltyAskYesNoEvent(EventHandler<DisplayLoyaltyAskYesNoEventArgs> handler);

        void SubscribeToLoyaltyPrintDataEvent(EventHandler<LoyaltyPrintDataEventArgs> handler);

        void UnsubscribeFromLoyaltyPrintDataEvent(EventHandler<LoyaltyPrintDataEventArgs> handler);

        void SubscribeToDisplayLoyaltyCouponNumberEvent(EventHandler<DisplayLoyaltyCouponNumberEventArgs> handler);

        void UnsubscribeFromDisplayLoyaltyCouponNumberEvent(EventHandler<DisplayLoyaltyCouponNumberEventArgs> handler);

        void SubscribeToLoyaltyProcessOffline(EventHandler<LoyaltyProcessOfflineEventArgs> handler);

        void UnsubscribeFromLoyaltyProcessOffline(EventHandler<LoyaltyProcessOfflineEventArgs> handler);

        void SubscribeToRetrieveLoyaltyOpsLanguageEvent(EventHandler<RetrieveLoyaltyOpsLanguageEventArgs> handler);

        void UnsubscribeFromRetrieveLoyaltyOpsLanguageEvent(EventHandler<RetrieveLoyaltyOpsLanguageEventArgs> handler);

        void SubscribeToLoyaltyAmountEntryEvent(EventHandler<DisplayAmountLoyaltyUIEventArgs> handler);

        void UnsubscribeFromLoyaltyAmountEntryEvent(EventHandler<DisplayAmountLoyaltyUIEventArgs> handler);

        void SubscribeToDisplayLoyaltyNumberEntryEvent(EventHandler<DisplayLoyaltyNumberEntryEventArgs> handler);

        void UnsubscribeFromDisplayLoyaltyNumberEntryEvent(EventHandler<DisplayLoyaltyNumberEntryEventArgs> handler);

        void SubscribeToLoyaltyModifyCheckDetailEvent(EventHandler<LoyaltyModifyCheckDetialEventArgs> handler);

        void UnsubscribeFromLoyaltyModifyCheckDetailEvent(EventHandler<LoyaltyModifyCheckDetialEventArgs> handler);

        void SubscribeToLoyaltyProcessSVCRequestedFunction(EventHandler<LoyaltyStoredValueOperationRequestEventArgs> handler);

        void UnsubscribeFromLoyaltyProcessSVCRequestedFunction(EventHandler<LoyaltyStoredValueOperationRequestEventArgs> handler);

        void SubscribeToLoyaltyProcessLoyaltyFunction(EventHandler<LoyaltyProcessLoyaltyFunctionEventArgs> handler);

        void UnsubscribeFromLoyaltyProcessLoyaltyFunction(EventHandler<LoyaltyProcessLoyaltyFunctionEventArgs> handler);

        void SubscribeToCurrencyDataEvent(EventHandler<LoyaltyCurrencyDataEventArgs> handler);

        void UnsubscribeFromCurrencyDataEvent(EventHandler<LoyaltyCurrencyDataEventArgs> handler);

        void SubscribeToLoyaltyPromptForPINEvent(EventHandler<LoyaltyPromptForPINEventArgs> handler);

        void UnsubscribeFromLoyaltyPromptForPINEvent(EventHandler<LoyaltyPromptForPINEventArgs> handler);

        void SubscribeToRetrieveTransactionStatusEvent(EventHandler<RetrieveTransactionStatusEventArgs> handler);

        void UnsubscribeFromRetrieveTransactionStatusEvent(EventHandler<RetrieveTransactionStatusEventArgs> handler);

        void SubscribeToDisplayAccountSelectionEvent(EventHandler<DisplayAccountSelectionEventArgs> handler);

        void UnsubscribeFromDisplayAccountSelectionEvent(EventHandler<DisplayAccountSelectionEventArgs> handler);

        void SubscribeToRetrieveSeatAvailabilityEvent(EventHandler<RetrieveSeatAvailabilityEventArgs> handler);

        void UnsubscribeFromRetrieveSeatAvailabilityEvent(EventHandler<RetrieveSeatAvailabilityEventArgs> handler);

        void SubscribeToDisplaySeatSelectionEvent(EventHandler<DisplaySeatSelectionEventArgs> handler);

        void UnsubscribeFromDisplaySeatSelectionEvent(EventHandler<DisplaySeatSelectionEventArgs> handler);

        void SubscribeToFindAccountNumberInCheckEvent(EventHandler<FindAccountNumberInCheckEventArgs> handler);

        void UnsubscribeFromFindAccountNumberInCheckEvent(EventHandler<FindAccountNumberInCheckEventArgs> handler);

        void SubscribeToAddCRMLinkDataToCheckDetailEvent(EventHandler<AddCRMLinkDataToCheckDetailEventArgs> handler);

        void UnsubscribeFromAddCRMLinkDataToCheckDetailEvent(EventHandler<AddCRMLinkDataToCheckDetailEventArgs> handler);

        void SubscribeToDisplayPatronSelectionEvent(EventHandler<DisplayPatronSelectionEventArgs> handler);

        void UnsubscribeFromDisplayPatronSelectionEvent(EventHandler<DisplayPatronSelectionEventArgs> handler);

        void SubscribeToAddLoyaltyPOSOptionsToCheckEvent(EventHandler<AddLoyaltyPOSOptionsToCheckEventArgs> handler);

        void UnsubscribeFromAddLoyaltyPOSOptionsToCheckEvent(EventHandler<AddLoyaltyPOSOptionsToCheckEventArgs> handler);

        void SubscribeToRetrieveLoyaltyPOSOptionsFromCheckEvent(EventHandler<RetrieveLoyaltyPOSOptionsFromCheckEventArgs> handler);

        void UnsubscribeFromRetrieveLoyaltyPOSOptionsFromCheckEvent(EventHandler<RetrieveLoyaltyPOSOptionsFromCheckEventArgs> handler);
    }

    public interface ILoyaltyRouter
    {
        ILoyaltyModule GetLoyaltyModule(string moduleId);
    }

    /// <summary>
    /// Gives the loyalty module of an id: a loaded module when there is one, else this
    /// workstation's local loyalty host for that id.
    /// </summary>
    public class LoyaltyRouter : CommandModuleRouter, ILoyaltyRouter
    {
        private readonly Dictionary<string, ILoyaltyModule> m_LocalModules = new Dictionary<string, ILoyaltyModule>();

        public LoyaltyRouter(IDictionary<string, ICommandModule> modules)
            : base(modules)
        {
        }

        public ILoyaltyModule GetLoyaltyModule(string moduleId)
        {
            ICommandModule module;
            if (moduleId != null && Modules.TryGetValue(moduleId, out module) && module is ILoyaltyModule)
            {
                return (ILoyaltyModule)module;
            }

            lock (m_LocalModules)
            {
                string key = moduleId ?? string.Empty;
                ILoyaltyModule local;
                if (!m_LocalModules.TryGetValue(key, out local))
                {
                    local = new LocalLoyaltyModule(key);
                    m_LocalModules.Add(key, local);
                }
                return local;
            }
        }
    }

    /// <summary>
    /// The local loyalty host: accounts (points and issued coupons) are kept by account number, in
    /// memory and in Output/Loyalty.&lt;module id&gt;.json (read back when made). Points are earned one per whole unit of the amount. When no account number is
    /// given, the module asks for one through the number entry event.
    /// </summary>
    public class LocalLoyaltyModule : ILoyaltyModule
    {
        private class Account
        {
            public decimal Points;
            public decimal LastIssued;
            public decimal LastRedeemed;
            public readonly List<string> Coupons = new List<string>();
        }

        private readonly string m_ModuleId;
        private readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        private readonly ModuleEvents m_Events = new ModuleEvents();

        public LocalLoyaltyModule(string moduleId)
        {
            m_ModuleId = moduleId;
            var configuration = new LoyaltyModuleConfiguration
            {
                DriverID = moduleId,
                ModuleName = new CommandModuleName(CommandModuleClassType.Performance, CommandModuleCategoryType.Service, moduleId),
            };

            // The module's configuration text, as a loaded module gets it: Data/Modules/<module id>.json.
            string file = Path.Combine(Path.GetDirectoryName(typeof(LocalLoyaltyModule).Assembly.Location) ?? string.Empty, "Data", "Modules", moduleId + ".json");
            if (File.Exists(file))
            {
                configuration.Deserialize(File.ReadAllText(file));
            }
            Configuration = configuration;
            if (File.Exists(AccountsFile))
            {
                m_Accounts = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(AccountsFile)) ?? m_Accounts;
                foreach (Account account in m_Accounts.Values)
                {
                    // Written as 9.0, the points are read back without the trailing zero they were kept without.
                    account.Points /= 1.000000000000000000000000000000000m;
                }
            }
        }

        private string AccountsFile
        {
            get { return Path.Combine(Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "Loyalty." + m_ModuleId + ".json"); }
        }

        public object Configuration { get; private set; }

        public T GetNewDataObject<T>() where T : CommandModuleData, new()
        {
            return new T();
        }

        public void NotifyOpsEventFired(object sender, Elmetor.PosCore.Extensibility.EventMonitorArgs args)
        {
            // This local host keeps nothing per check (points and coupons are settled in ExecuteService), so a closing check leaves nothing to process.
        }

        public LoyaltyModuleData ExecuteService(LoyaltyModuleData data)
        {
            string accountNumber = GetAccountNumber(data);
            if (accountNumber == null)
            {
                return data;
            }

            Account account;
            lock (m_Accounts)
            {
                if (!m_Accounts.TryGetValue(accountNumber, out account))
                {
                    account = new Account();
                    m_Accounts.Add(accountNumber, account);
                }

                decimal points = Math.Truncate(Math.Abs(data.Amount));
                switch (data.CurrentFunction)
                {
                    case LoyaltyFunction.IssuePoints:
                    case LoyaltyFunction.IssuingPoints:
                    case LoyaltyFunction.IssuingPointsForSignature:
                    case LoyaltyFunction.CLA_PtsEarnAndBalance:
                    case LoyaltyFunction.CLA_PtsAccrue:
                    case LoyaltyFunction.CLA_PtsPost:
                        account.Points += points;
                        account.LastIssued = points;
                        SetBalance(data, account, points);
                        break;

                    case LoyaltyFunction.VoidIssuePoints:
                        account.Points -= account.LastIssued;
                        SetBalance(data, account, -account.LastIssued);
                        account.LastIssued = 0;
                        break;

                    case LoyaltyFunction.CLA_PtsRedeem:
                    case LoyaltyFunction.CLA_PtsRewRedeem:
                        if (points > account.Points)
                        {
                            Fail(data, "Balance " + account.Points + " is less than " + points);
                            return data;
                        }
                        account.Points -= points;
                        account.LastRedeemed = points;
                        SetBalance(data, account, -points);
                        break;

                    case LoyaltyFunction.VoidRedeemPoints:
                    case LoyaltyFunction.CLA_PtsRedeemVoid:
                        account.Points += account.LastRedeemed;
                        SetBalance(data, account, account.LastRedeemed);
                        account.LastRedeemed = 0;
                        break;

                    case LoyaltyFunction.CLA_PtsAdjust:
                        account.Points += data.Amount;
                        SetBalance(data, account, data.Amount);
                        break;

                    case LoyaltyFunction.IssueCoupons:
                        if (!string.IsNullOrEmpty(data.CouponCode))
                        {
                            account.Coupons.Add(data.CouponCode);
                        }
                        SetCoupons(data, account);
                        break;

                    case LoyaltyFunction.AcceptCoupons:
                        if (!AcceptCoupon(data, account, accountNumber))
                        {
                            return data;
                        }
                        SetCoupons(data, account);
                        break;

                    case LoyaltyFunction.VoidAcceptCoupons:
                        if (!string.IsNullOrEmpty(data.CouponCode))
                        {
                            account.Coupons.Add(data.CouponCode);
                        }
                        SetCoupons(data, account);
                        break;

                    case LoyaltyFunction.RequestAvailableCoupons:
                        SetCoupons(data, account);
                        break;

                    case LoyaltyFunction.LookUpPatron:
                        data.PatronList = new List<LoyaltyModulePatron> { new LoyaltyModulePatron { AccountNumber = accountNumber } };
                        SetBalance(data, account, 0);
                        break;

                    default:
                        SetBalance(data, account, 0);
                        break;
                }
                File.WriteAllText(AccountsFile, Newtonsoft.Json.JsonConvert.SerializeObject(m_Accounts, Newtonsoft.Json.Formatting.Indented));
            }

            data.ReprocessRequired = false;
            data.ResultCode = 0;
            data.UIDisplayMessage = data.LocalBalance == null ? null
                : data.LocalBalance.Select(b => string.Format("{0}: {1} ({2:+0;-0;0})", b.ProgramName, b.Balance, b.LastTransactionAmount)).ToList();
            Console.WriteLine("[loyalty {0}] {1} account {2}: balance {3}", m_ModuleId, data.CurrentFunction, accountNumber, account.Points);
            return data;
        }

        /// <summary>The account number of the data, asked for through the number entry event when missing; null when none is given.</summary>
        private string GetAccountNumber(LoyaltyModuleData data)
        {
            if (data.AccountNumber != null && data.AccountNumber.Length > 0)
            {
                return data.AccountNumber.ToString();
            }

            var args = new DisplayLoyaltyNumberEntryEventArgs(data)
            {
                AmountInputTitle = m_ModuleId,
                AmountInputPrompt = data.CurrentFunction.ToString(),
            };
            if (m_Events.Raise(this, args) && data.ResultCode == 0 && !string.IsNullOrEmpty(data.LoyaltyNumberEntryResult))
            {
                data.AccountNumber = new SafeByteArray(data.LoyaltyNumberEntryResult);
                return data.LoyaltyNumberEntryResult;
            }

            if (data.ResultCode == 0)
            {
                data.ResultCode = -3;
            }
            data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, "No account number");
            return null;
        }

        /// <summary>
        /// Takes the coupon given (asked for through the coupon number event when missing): one the
        /// account holds, or a reward bought with the account's points. A reward with a discount
        /// posts it on the open check; when the workstation refuses it, nothing is taken.
        /// </summary>
        private bool AcceptCoupon(LoyaltyModuleData data, Account account, string accountNumber)
        {
            if (string.IsNullOrEmpty(data.CouponCode)
                && (!m_Events.Raise(this, new DisplayLoyaltyCouponNumberEventArgs(data)) || data.ResultCode != 0 || string.IsNullOrEmpty(data.CouponCode)))
            {
                if (data.ResultCode == 0)
                {
                    data.ResultCode = -3;
                }
                data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, "No coupon");
                return false;
            }

            LoyaltyReward reward = ((LoyaltyModuleConfiguration)Configuration).Rewards.FirstOrDefault(r => string.Equals(r.Code, data.CouponCode, StringComparison.OrdinalIgnoreCase));
            bool held = account.Coupons.Contains(data.CouponCode);
            if (!held && (reward == null || reward.Points > account.Points))
            {
                Fail(data, reward == null
                    ? "Coupon " + data.CouponCode + " is not held by account " + accountNumber
                    : "Balance " + account.Points + " is less than " + reward.Points);
                return false;
            }

            if (reward != null && reward.Discount > 0 && data.IsCheckActive)
            {
                data.ItemType = "D";
                data.ItemNumber = reward.Discount;
                data.Amount = 0;
                // The type the workstation keeps the data under on the check: class, category,
                // module, driver, program and function, '|' separated.
                data.ModuleDriverPreamble = string.Join("|", CommandModuleClassType.Performance, CommandModuleCategoryType.Service, m_ModuleId, ((LoyaltyModuleConfiguration)Configuration).DriverID, m_ModuleId, data.CurrentFunction);
                if (!m_Events.Raise(this, new LoyaltyModifyCheckDetialEventArgs(data)) || data.ResultCode != 0)
                {
                    data.ResultCode = -3;
                    data.LastError = new CommandModuleException(CommandModuleError.DiscountPostingFailure, "Discount " + reward.Discount + " not posted");
                    return false;
                }
            }

            if (held)
            {
                account.Coupons.Remove(data.CouponCode);
                SetBalance(data, account, 0);
            }
            else
            {
                account.Points -= reward.Points;
                account.LastRedeemed = reward.Points;
                SetBalance(data, account, -reward.Points);
            }
            return true;
        }

        /// <summary>Refuses the function: the error is raised to the workstation (which shows it), then the data answers failure.</summary>
        private void Fail(LoyaltyModuleData data, string message)
        {
            data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, message);
            m_Events.Raise(this, new LoyaltyErrorEventArgs(data) { LoyaltyException = data.LastError });
            data.ResultCode = -3;
        }

        private void SetBalance(LoyaltyModuleData data, Account account, decimal change)
        {
            data.LocalBalance = new List<LoyaltyLocalBalance>
            {
                new LoyaltyLocalBalance { ProgramName = m_ModuleId, Balance = account.Points, LastTransactionAmount = change },
            };
        }

        private static void SetCoupons(LoyaltyModuleData data, Account account)
        {
            data.LoyaltyActionItems = account.Coupons.Select(c => new LoyaltyActionItem { Text = c }).ToList();
        }

        public void SubscribeToDisplayLoyaltyUIEvent(EventHandler<DisplayLoyaltyUIEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayLoyaltyUIEvent(EventHandler<DisplayLoyaltyUIEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyErrorEvent(EventHandler<LoyaltyErrorEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyErrorEvent(EventHandler<LoyaltyErrorEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyExtensibilityEvent(EventHandler<LoyaltyExtensibilityEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyExtensibilityEvent(EventHandler<LoyaltyExtensibilityEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayLoyaltySelectionEvent(EventHandler<DisplayLoyaltySelectionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayLoyaltySelectionEvent(EventHandler<DisplayLoyaltySelectionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayLoyaltyMultipleSelectionEvent(EventHandler<DisplayLoyaltyMultipleSelectionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayLoyaltyMultipleSelectionEvent(EventHandler<DisplayLoyaltyMultipleSelectionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayLoyaltyAskYesNoEvent(EventHandler<DisplayLoyaltyAskYesNoEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayLoyaltyAskYesNoEvent(EventHandler<DisplayLoyaltyAskYesNoEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyPrintDataEvent(EventHandler<LoyaltyPrintDataEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyPrintDataEvent(EventHandler<LoyaltyPrintDataEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayLoyaltyCouponNumberEvent(EventHandler<DisplayLoyaltyCouponNumberEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayLoyaltyCouponNumberEvent(EventHandler<DisplayLoyaltyCouponNumberEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyProcessOffline(EventHandler<LoyaltyProcessOfflineEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyProcessOffline(EventHandler<LoyaltyProcessOfflineEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToRetrieveLoyaltyOpsLanguageEvent(EventHandler<RetrieveLoyaltyOpsLanguageEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromRetrieveLoyaltyOpsLanguageEvent(EventHandler<RetrieveLoyaltyOpsLanguageEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyAmountEntryEvent(EventHandler<DisplayAmountLoyaltyUIEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyAmountEntryEvent(EventHandler<DisplayAmountLoyaltyUIEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayLoyaltyNumberEntryEvent(EventHandler<DisplayLoyaltyNumberEntryEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayLoyaltyNumberEntryEvent(EventHandler<DisplayLoyaltyNumberEntryEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyModifyCheckDetailEvent(EventHandler<LoyaltyModifyCheckDetialEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyModifyCheckDetailEvent(EventHandler<LoyaltyModifyCheckDetialEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyProcessSVCRequestedFunction(EventHandler<LoyaltyStoredValueOperationRequestEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyProcessSVCRequestedFunction(EventHandler<LoyaltyStoredValueOperationRequestEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyProcessLoyaltyFunction(EventHandler<LoyaltyProcessLoyaltyFunctionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyProcessLoyaltyFunction(EventHandler<LoyaltyProcessLoyaltyFunctionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToCurrencyDataEvent(EventHandler<LoyaltyCurrencyDataEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromCurrencyDataEvent(EventHandler<LoyaltyCurrencyDataEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyPromptForPINEvent(EventHandler<LoyaltyPromptForPINEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyPromptForPINEvent(EventHandler<LoyaltyPromptForPINEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToRetrieveTransactionStatusEvent(EventHandler<RetrieveTransactionStatusEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromRetrieveTransactionStatusEvent(EventHandler<RetrieveTransactionStatusEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayAccountSelectionEvent(EventHandler<DisplayAccountSelectionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayAccountSelectionEvent(EventHandler<DisplayAccountSelectionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToRetrieveSeatAvailabilityEvent(EventHandler<RetrieveSeatAvailabilityEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromRetrieveSeatAvailabilityEvent(EventHandler<RetrieveSeatAvailabilityEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplaySeatSelectionEvent(EventHandler<DisplaySeatSelectionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplaySeatSelectionEvent(EventHandler<DisplaySeatSelectionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToFindAccountNumberInCheckEvent(EventHandler<FindAccountNumberInCheckEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromFindAccountNumberInCheckEvent(EventHandler<FindAccountNumberInCheckEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToAddCRMLinkDataToCheckDetailEvent(EventHandler<AddCRMLinkDataToCheckDetailEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromAddCRMLinkDataToCheckDetailEvent(EventHandler<AddCRMLinkDataToCheckDetailEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayPatronSelectionEvent(EventHandler<DisplayPatronSelectionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayPatronSelectionEvent(EventHandler<DisplayPatronSelectionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToAddLoyaltyPOSOptionsToCheckEvent(EventHandler<AddLoyaltyPOSOptionsToCheckEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromAddLoyaltyPOSOptionsToCheckEvent(EventHandler<AddLoyaltyPOSOptionsToCheckEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToRetrieveLoyaltyPOSOptionsFromCheckEvent(EventHandler<RetrieveLoyaltyPOSOptionsFromCheckEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromRetrieveLoyaltyPOSOptionsFromCheckEvent(EventHandler<RetrieveLoyaltyPOSOptionsFromCheckEventArgs> handler)
        {
            m_Events.Remove(handler);
        }
    }
}
