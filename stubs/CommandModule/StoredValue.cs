// Stand-in for the stored value command module: the module data, the module interface, the router, and a local stored value host that keeps card accounts (in memory and in Output/StoredValue.<module id>.json, read back when made) and answers from them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Xml.Serialization;

namespace Elmetor.CommandModule.StoredValue
{
    public enum StoredValueFunction
    {
        Reserved_0,
        IssueCard,
        ActivateCard,
        ReloadCard,
        RedeemCard,
        BalanceInquiry,
        CashOutCard,
        AuthorizeCard,
        BalanceTransfer,
        VoidIssueCard,
        VoidActivateCard,
        VoidReloadCard,
        VoidRedeemCard,
        VoidAuthorizeCard,
        IssueMultipleCardsCombo,
        ActivateMultipleCardsCombo,
        StoredValueRedeemAndLoyaltyPointsIssueCombo,
        SVAddValue,
        AuthorizeValue,
        Authorization,
        Deactivate,
        DecreaseValue,
        IncreaseValue,
        LinkFromAddValue,
        ManualEntryRedeem,
        PointBalanceAndPromoCode,
        PublicKeyEncrypt,
        RedeemCheckAmount,
        RedeemDetailAmount,
        RefundBalance,
        RefundBalanceWithoutOwner,
        ReloadError,
        ReloadWithoutAuth,
        TransferBalance,
        PricedItemSale,
        SaleAmountWithServiceCharge,
        SaleAmountWithMultipleServiceCharge,
        SingleItemSaleWithServiceCharge,
        SingleItemSaleWithMultipleServiceCharge,
        // The value functions as the privilege checks and voids name them: the same functions as
        // issuing, checking, redeeming and reloading a card.
        AddValue = IssueCard,
        BalanceCard = BalanceInquiry,
        RedeemValue = RedeemCard,
        ReloadValue = ReloadCard,
    }

    public enum StoredValueStates
    {
        NoState,
    }

    public enum StoredValueTransitions
    {
        NoTransition,
    }

    public class StoredValueModuleConfiguration : CommandModuleConfiguration
    {
        public string CurrencyISOCode { get; set; }

        public string LanguageISOCode { get; set; }

        /// <summary>The tender media a redemption is paid with on the open check (0: none).</summary>
        public int RedeemTenderMedia { get; set; }

        /// <summary>The payment module that posts that tender.</summary>
        public string RedeemPaymentModule { get; set; }
    }

    /// <summary>The key of a stored value configuration record.</summary>
    public class StoredValueConfigID
    {
        public StoredValueConfigID(long value)
        {
            Value = value;
        }

        public long Value { get; private set; }

        public override string ToString()
        {
            return Value.ToString();
        }
    }

    /// <summary>One line of the check as sent to the stored value host.</summary>
    public class StoredValueCheckSummaryDetail
    {
        public string Kind { get; set; }

        public object Number { get; set; }

        public object Quantity { get; set; }

        public object Total { get; set; }

        public object Status { get; set; }

        public object Name { get; set; }

        public int MainLevel { get; set; }

        public int SubLevel { get; set; }
    }

    /// <summary>The check as sent to the stored value host: its lines and its totals (formatted amounts).</summary>
    public class StoredValueCheckSummary
    {
        public StoredValueCheckSummary(int initialCapacity)
        {
            Details = new List<StoredValueCheckSummaryDetail>(initialCapacity);
        }

        public List<StoredValueCheckSummaryDetail> Details { get; private set; }

        public string TotalAmountDue { get; private set; }

        public string TotalDiscounts { get; private set; }

        public string TotalPayments { get; private set; }

        public string TotalServiceCharges { get; private set; }

        public string TotalTaxes { get; private set; }

        public DateTime CheckOpenTime { get; private set; }

        public void AddMenuItemCheckSummaryDetail(object number, object quantity, object total, object status, object name, int mainLevel, int subLevel)
        {
            Details.Add(new StoredValueCheckSummaryDetail { Kind = "M", Number = number, Quantity = quantity, Total = total, Status = status, Name = name, MainLevel = mainLevel, SubLevel = subLevel });
        }

        public void AddDiscountCheckSummaryDetail(object number, object quantity, object total, object status, object name)
        {
            Details.Add(new StoredValueCheckSummaryDetail { Kind = "D", Number = number, Quantity = quantity, Total = total, Status = status, Name = name });
        }

        public void AddServiceChargeCheckSummaryDetail(object number, object quantity, object total, object status, object name)
        {
            Details.Add(new StoredValueCheckSummaryDetail { Kind = "S", Number = number, Quantity = quantity, Total = total, Status = status, Name = name });
        }

        public void AddPaymentCheckSummaryDetail(object number, object quantity, object total, object status, object name)
        {
            Details.Add(new StoredValueCheckSummaryDetail { Kind = "T", Number = number, Quantity = quantity, Total = total, Status = status, Name = name });
        }

        public void SetCheckSummaryTotalAmountDue(string amount)
        {
            TotalAmountDue = amount;
        }

        public void SetCheckSummaryTotalDiscounts(string amount)
        {
            TotalDiscounts = amount;
        }

        public void SetCheckSummaryTotalPayments(string amount)
        {
            TotalPayments = amount;
        }

        public void SetCheckSummaryTotalServiceCharges(string amount)
        {
            TotalServiceCharges = amount;
        }

        public void SetCheckSummaryTotalAmountTaxes(string amount)
        {
            TotalTaxes = amount;
        }

        public void SetCheckOpenTime(DateTime openTime)
        {
            CheckOpenTime = openTime;
        }
    }

    /// <summary>The data of one stored value operation, passed to the module and back.</summary>
    public class StoredValueModuleData : MagneticStripeCardModuleData
    {
        public StoredValueFunction CurrentFunction { get; set; }

        public StoredValueStates CurrentState { get; set; }

        public StoredValueTransitions CurrentTransition { get; set; }

        public decimal AccountBalance { get; set; }

        public string AuthorizationCode { get; set; }

        public string ProgramName { get; set; }

        public int CardQuantity { get; set; }

        public decimal GuestCheckTotalAmountDue { get; set; }

        [XmlIgnore]
        public StoredValueCheckSummary CheckSummary { get; set; }

        [XmlIgnore]
        public List<AccountLookupDetails> AccountLookupDetailsResults { get; set; }

        public bool AlwaysPrintStoredValueResults { get; set; }

        public bool NeverDisplayStoredValueResults { get; set; }

        public bool RemoveStoredValueResultsPrintButton { get; set; }

        public bool IsLoyaltyInitiatedOperation { get; set; }

        public bool IsManualAuthorization { get; set; }

        public bool IsOfflineAutoVoid { get; set; }

        public bool IsSilentModeEnabled { get; set; }

        public bool PrintCheckVoucher { get; set; }
    }

    /// <summary>A stored value module: runs card functions and raises events back into the workstation.</summary>
    public interface IStoredValueModule : Elmetor.Payment.ITranslator
    {
        object Configuration { get; }

        T GetNewDataObject<T>() where T : CommandModuleData, new();

        StoredValueModuleData ExecuteService(StoredValueModuleData data);

        void SubscribeToDisplayStoredValueUIEvent(EventHandler<DisplayStoredValueUIEventArgs> handler);

        void UnsubscribeFromDisplayStoredValueUIEvent(EventHandler<DisplayStoredValueUIEventArgs> handler);

        void SubscribeToStoredValueAmountEntryEvent(EventHandler<DisplayAmountStoredValueUIEventArgs> handler);

        void UnsubscribeFromStoredValueAmountEntryEvent(EventHandler<DisplayAmountStoredValueUIEventArgs> handler);

        void SubscribeToStoredValueErrorEvent(EventHandler<StoredValueErrorEventArgs> handler);

        void UnsubscribeFromStoredValueErrorEvent(EventHandler<StoredValueErrorEventArgs> handler);

        void SubscribeToStoredValueExtensibilityEvent(EventHandler<StoredValueExtensibilityEventArgs> handler);

        void UnsubscribeFromStoredValueExtensibilityEvent(EventHandler<StoredValueExtensibilityEventArgs> handler);

        void SubscribeToDisplayStoredValueSelectionEvent(EventHandler<DisplayStoredValueSelectionEventArgs> handler);

        void UnsubscribeFromDisplayStoredValueSelectionEvent(EventHandler<DisplayStoredValueSelectionEventArgs> handler);

        void SubscribeToDisplayStoredValueAskYesNoEvent(EventHandler<DisplayStoredValueAskYesNoEventArgs> handler);

        void UnsubscribeFromDisplayStoredValueAskYesNoEvent(EventHandler<DisplayStoredValueAskYesNoEventArgs> handler);

        void SubscribeToStoredValueProcessOffline(EventHandler<StoredValueProcessOfflineEventArgs> handler);

        void UnsubscribeFromStoredValueProcessOffline(EventHandler<StoredValueProcessOfflineEventArgs> handler);

        void SubscribeToStoredValueQuantityEntryEvent(EventHandler<DisplayQuantityStoredValueUIEventArgs> handler);

        void UnsubscribeFromStoredValueQuantityEntryEvent(EventHandler<DisplayQuantityStoredValueUIEventArgs> handler);

        void SubscribeToRetrieveStoredValueOpsLanguageEvent(EventHandler<RetrieveStoredValueOpsLanguageEventArgs> handler);

        void UnsubscribeFromRetrieveStoredValueOpsLanguageEvent(EventHandler<RetrieveStoredValueOpsLanguageEventArgs> handler);

        void SubscribeToOpsProcessingEvent(EventHandler<StoredValueOpsProcessingEventArgs> handler);

        void UnsubscribeFromOpsProcessingEvent(EventHandler<StoredValueOpsProcessingEventArgs> handler);

        void SubscribeToSaveDataEvent(EventHandler<StoredValueSaveDataEventArgs> handler);

        void UnsubscribeFromSaveDataEvent(EventHandler<StoredValueSaveDataEventArgs> handler);

        void SubscribeToLoyaltyOperationRequestEvent(EventHandler<StoredValueLoyaltyOperationRequestEventArgs> handler);

        void UnsubscribeFromLoyaltyOperationRequestEvent(EventHandler<StoredValueLoyaltyOperationRequestEventArgs> handler);

        void SubscribeToProcessPickupItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.ProcessPickupItemEventArgs> handler);

        void UnsubscribeFromProcessPickupItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.ProcessPickupItemEventArgs> handler);

        void SubscribeToPrintDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.PrintDataEventArgs> handler);

        void UnsubscribeFromPrintDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.PrintDataEventArgs> handler);

        void SubscribeToCurrencyDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyDataEventArgs> handler);

        void UnsubscribeFromCurrencyDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyDataEventArgs> handler);

        void SubscribeToStoredValuePromptForPINEvent(EventHandler<StoredValuePromptForPINEventArgs> handler);

        void UnsubscribeFromStoredValuePromptForPINEvent(EventHandler<StoredValuePromptForPINEventArgs> handler);

        void SubscribeToLookUpItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.LookUpItemEventArgs> handler);

        void UnsubscribeFromLookUpItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.LookUpItemEventArgs> handler);
    }

    public interface IStoredValueRouter
    {
        IStoredValueModule GetStoredValueModule(string moduleId);
    }

    /// <summary>
    /// Gives the stored value module of an id: a loaded module when there is one, else this
    /// workstation's local stored value host for that id.
    /// </summary>
    public class StoredValueRouter : CommandModuleRouter, IStoredValueRouter
    {
        private readonly Dictionary<string, IStoredValueModule> m_LocalModules = new Dictionary<string, IStoredValueModule>();

        public StoredValueRouter(IDictionary<string, ICommandModule> modules)
            : base(modules)
        {
        }

        public IStoredValueModule GetStoredValueModule(string moduleId)
        {
            ICommandModule module;
            if (moduleId != null && Modules.TryGetValue(moduleId, out module) && module is IStoredValueModule)
            {
                return (IStoredValueModule)module;
            }

            lock (m_LocalModules)
            {
                string key = moduleId ?? string.Empty;
                IStoredValueModule local;
                if (!m_LocalModules.TryGetValue(key, out local))
                {
                    local = new LocalStoredValueModule(key);
                    m_LocalModules.Add(key, local);
                }
                return local;
            }
        }
    }

    /// <summary>
    /// The local stored value host: card accounts and their balances are kept by card number, in
    /// memory and in Output/StoredValue.&lt;module id&gt;.json (read back when made). Issuing, activating and reloading add the amount, redeeming and authorizing take it
    /// (never below zero), cashing out empties the card, voids reverse the card's last change.
    /// </summary>
    public class LocalStoredValueModule : IStoredValueModule
    {
        private class Account
        {
            public decimal Balance;
            public decimal LastChange;
        }

        private readonly string m_ModuleId;
        private readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        private readonly ModuleEvents m_Events = new ModuleEvents();

        public LocalStoredValueModule(string moduleId)
        {
            m_ModuleId = moduleId;
            var configuration = new StoredValueModuleConfiguration
            {
                DriverID = moduleId,
                ModuleName = new CommandModuleName(CommandModuleClassType.STORED_VALUE, CommandModuleCategoryType.ACCOUNT, moduleId),
            };

            // The module's configuration text, as a loaded module gets it: Data/Modules/<module id>.json.
            string file = Path.Combine(Path.GetDirectoryName(typeof(LocalStoredValueModule).Assembly.Location) ?? string.Empty, "Data", "Modules", moduleId + ".json");
            if (File.Exists(file))
            {
                configuration.Deserialize(File.ReadAllText(file));
            }
            Configuration = configuration;
            if (File.Exists(AccountsFile))
            {
                m_Accounts = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Account>>(File.ReadAllText(AccountsFile)) ?? m_Accounts;
            }
        }

        private string AccountsFile
        {
            get { return Path.Combine(Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "StoredValue." + m_ModuleId + ".json"); }
        }

        public object Configuration { get; private set; }

        public T GetNewDataObject<T>() where T : CommandModuleData, new()
        {
            return new T();
        }

        public StoredValueModuleData ExecuteService(StoredValueModuleData data)
        {
            if (data.AccountNumber == null || data.AccountNumber.Length == 0)
            {
                var args = new DisplayStoredValueUIEventArgs(data) { UIElement = "AccountNumber" };
                data.CurrentPropertyName = "AccountNumber";
                if (!m_Events.Raise(this, args) || data.ResultCode != 0 || data.AccountNumber == null || data.AccountNumber.Length == 0)
                {
                    if (data.ResultCode == 0)
                    {
                        data.ResultCode = -3;
                    }
                    data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, "No card number");
                    return data;
                }
            }

            // Functions that move value need an amount: asked for through the amount entry event.
            if (data.Amount == 0 && MovesValue(data.CurrentFunction))
            {
                var amountArgs = new DisplayAmountStoredValueUIEventArgs(data)
                {
                    AmountInputTitle = m_ModuleId,
                    AmountInputPrompt = data.CurrentFunction.ToString(),
                };
                if (!m_Events.Raise(this, amountArgs) || data.ResultCode != 0 || data.Amount == 0)
                {
                    if (data.ResultCode == 0)
                    {
                        data.ResultCode = -3;
                    }
                    data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, "No amount");
                    return data;
                }
            }

            string card = data.AccountNumber.ToString();
            decimal amount = Math.Abs(data.Amount);
            lock (m_Accounts)
            {
                Account account;
                bool exists = m_Accounts.TryGetValue(card, out account);
                switch (data.CurrentFunction)
                {
                    case StoredValueFunction.IssueCard:
                    case StoredValueFunction.ActivateCard:
                    case StoredValueFunction.IssueMultipleCardsCombo:
                    case StoredValueFunction.ActivateMultipleCardsCombo:
                        if (!exists)
                        {
                            account = new Account();
                            m_Accounts.Add(card, account);
                        }
                        Change(account, amount);
                        break;

                    case StoredValueFunction.ReloadCard:
                    case StoredValueFunction.SVAddValue:
                    case StoredValueFunction.IncreaseValue:
                    case StoredValueFunction.ReloadWithoutAuth:
                    case StoredValueFunction.LinkFromAddValue:
                        if (!Require(data, exists, card))
                        {
                            return data;
                        }
                        Change(account, amount);
                        break;

                    case StoredValueFunction.RedeemCard:
                    case StoredValueFunction.DecreaseValue:
                    case StoredValueFunction.ManualEntryRedeem:
                    case StoredValueFunction.AuthorizeCard:
                    case StoredValueFunction.AuthorizeValue:
                    case StoredValueFunction.Authorization:
                    case StoredValueFunction.RedeemCheckAmount:
                    case StoredValueFunction.RedeemDetailAmount:
                    case StoredValueFunction.StoredValueRedeemAndLoyaltyPointsIssueCombo:
                        if (!Require(data, exists, card))
                        {
                            return data;
                        }
                        if (amount > account.Balance)
                        {
                            data.AccountBalance = account.Balance;
                            Fail(data, "Balance " + account.Balance + " is less than " + amount);
                            return data;
                        }
                        Change(account, -amount);
                        if (!PayCheck(data, amount))
                        {
                            Change(account, amount);
                            return data;
                        }
                        break;

                    case StoredValueFunction.CashOutCard:
                    case StoredValueFunction.RefundBalance:
                    case StoredValueFunction.RefundBalanceWithoutOwner:
                        if (!Require(data, exists, card))
                        {
                            return data;
                        }
                        data.Amount = account.Balance;
                        Change(account, -account.Balance);
                        break;

                    case StoredValueFunction.VoidIssueCard:
                    case StoredValueFunction.VoidActivateCard:
                    case StoredValueFunction.VoidReloadCard:
                    case StoredValueFunction.VoidRedeemCard:
                    case StoredValueFunction.VoidAuthorizeCard:
                    case StoredValueFunction.ReloadError:
                        if (!Require(data, exists, card))
                        {
                            return data;
                        }
                        Change(account, -account.LastChange);
                        break;

                    case StoredValueFunction.Deactivate:
                        if (!Require(data, exists, card))
                        {
                            return data;
                        }
                        m_Accounts.Remove(card);
                        break;

                    default:
                        if (!Require(data, exists, card))
                        {
                            return data;
                        }
                        break;
                }

                data.AccountBalance = account.Balance;
                File.WriteAllText(AccountsFile, Newtonsoft.Json.JsonConvert.SerializeObject(m_Accounts, Newtonsoft.Json.Formatting.Indented));
            }

            data.ProgramName = m_ModuleId;
            data.AuthorizationCode = AuthorizationCode(card, data.CurrentFunction, amount);
            data.ReprocessRequired = false;
            data.ResultCode = 0;
            Console.WriteLine("[stored value {0}] {1} card {2} amount {3}: balance {4}", m_ModuleId, data.CurrentFunction, card, amount, data.AccountBalance);
            return data;
        }

        private static bool MovesValue(StoredValueFunction function)
        {
            switch (function)
            {
                case StoredValueFunction.IssueCard:
                case StoredValueFunction.ActivateCard:
                case StoredValueFunction.ReloadCard:
                case StoredValueFunction.RedeemCard:
                case StoredValueFunction.AuthorizeCard:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// A redemption on an open check pays it: the workstation is asked to post the amount with
        /// the configured tender. False when the workstation refused it.
        /// </summary>
        private bool PayCheck(StoredValueModuleData data, decimal amount)
        {
            var configuration = (StoredValueModuleConfiguration)Configuration;
            if (data.CurrentFunction != StoredValueFunction.RedeemCard || !data.IsCheckActive || configuration.RedeemTenderMedia <= 0)
            {
                return true;
            }

            StoredValueFunction function = data.CurrentFunction;
            data.CurrentFunction = StoredValueFunction.RedeemCheckAmount;
            data.ItemType = "T";
            data.ItemNumber = configuration.RedeemTenderMedia;
            data.PaymentModuleNameForOpsProcessing = configuration.RedeemPaymentModule;
            data.Amount = amount;
            // The type the workstation keeps the data under on the check: class, category, module,
            // driver, program and function, '|' separated.
            data.ModuleDriverPreamble = string.Join("|", CommandModuleClassType.STORED_VALUE, CommandModuleCategoryType.ACCOUNT, m_ModuleId, configuration.DriverID, m_ModuleId, data.CurrentFunction);
            bool paid = m_Events.Raise(this, new StoredValueOpsProcessingEventArgs(data)) && data.ResultCode == 0;
            data.CurrentFunction = function;
            if (!paid)
            {
                data.ResultCode = -3;
                data.LastError = new CommandModuleException(CommandModuleError.PaymentPostingFailure, "Tender " + configuration.RedeemTenderMedia + " not posted");
            }
            return paid;
        }

        private static void Change(Account account, decimal change)
        {
            account.Balance += change;
            account.LastChange = change;
        }

        private bool Require(StoredValueModuleData data, bool exists, string card)
        {
            if (exists)
            {
                return true;
            }
            Fail(data, "Card " + card + " is not issued");
            return false;
        }

        /// <summary>Refuses the function: the error is raised to the workstation (which shows it), then the data answers failure.</summary>
        private void Fail(StoredValueModuleData data, string message)
        {
            data.LastError = new CommandModuleException(CommandModuleError.OpsProcessing, message);
            m_Events.Raise(this, new StoredValueErrorEventArgs(data) { StoredValueException = data.LastError });
            data.ResultCode = -3;
        }

        private static string AuthorizationCode(string card, StoredValueFunction function, decimal amount)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(card + "|" + function + "|" + amount + "|" + DateTime.UtcNow.Ticks));
                return (BitConverter.ToUInt32(hash, 0) % 1000000).ToString("000000");
            }
        }

        public void SubscribeToDisplayStoredValueUIEvent(EventHandler<DisplayStoredValueUIEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayStoredValueUIEvent(EventHandler<DisplayStoredValueUIEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToStoredValueAmountEntryEvent(EventHandler<DisplayAmountStoredValueUIEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromStoredValueAmountEntryEvent(EventHandler<DisplayAmountStoredValueUIEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToStoredValueErrorEvent(EventHandler<StoredValueErrorEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromStoredValueErrorEvent(EventHandler<StoredValueErrorEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToStoredValueExtensibilityEvent(EventHandler<StoredValueExtensibilityEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromStoredValueExtensibilityEvent(EventHandler<StoredValueExtensibilityEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayStoredValueSelectionEvent(EventHandler<DisplayStoredValueSelectionEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayStoredValueSelectionEvent(EventHandler<DisplayStoredValueSelectionEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToDisplayStoredValueAskYesNoEvent(EventHandler<DisplayStoredValueAskYesNoEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromDisplayStoredValueAskYesNoEvent(EventHandler<DisplayStoredValueAskYesNoEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToStoredValueProcessOffline(EventHandler<StoredValueProcessOfflineEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromStoredValueProcessOffline(EventHandler<StoredValueProcessOfflineEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToStoredValueQuantityEntryEvent(EventHandler<DisplayQuantityStoredValueUIEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromStoredValueQuantityEntryEvent(EventHandler<DisplayQuantityStoredValueUIEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToRetrieveStoredValueOpsLanguageEvent(EventHandler<RetrieveStoredValueOpsLanguageEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromRetrieveStoredValueOpsLanguageEvent(EventHandler<RetrieveStoredValueOpsLanguageEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToOpsProcessingEvent(EventHandler<StoredValueOpsProcessingEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromOpsProcessingEvent(EventHandler<StoredValueOpsProcessingEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToSaveDataEvent(EventHandler<StoredValueSaveDataEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromSaveDataEvent(EventHandler<StoredValueSaveDataEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLoyaltyOperationRequestEvent(EventHandler<StoredValueLoyaltyOperationRequestEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLoyaltyOperationRequestEvent(EventHandler<StoredValueLoyaltyOperationRequestEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToProcessPickupItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.ProcessPickupItemEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromProcessPickupItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.ProcessPickupItemEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToPrintDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.PrintDataEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromPrintDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.PrintDataEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToCurrencyDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyDataEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromCurrencyDataEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.DbKey.CurrencyDataEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToStoredValuePromptForPINEvent(EventHandler<StoredValuePromptForPINEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromStoredValuePromptForPINEvent(EventHandler<StoredValuePromptForPINEventArgs> handler)
        {
            m_Events.Remove(handler);
        }

        public void SubscribeToLookUpItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.LookUpItemEventArgs> handler)
        {
            m_Events.Add(handler);
        }

        public void UnsubscribeFromLookUpItemEvent(EventHandler<Elmetor.PosCore.DataStore.DbRecords.LookUpItemEventArgs> handler)
        {
            m_Events.Remove(handler);
        }
    }
}
