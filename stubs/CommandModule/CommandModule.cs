// Stand-in for the command module framework: module names, configurations, errors, the data object passed to modules, and the router base that holds the modules.
using System;
using System.Collections.Generic;
using Elmetor.PosCore.Common.Classes;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace Elmetor.CommandModule
{
    public enum CommandModuleClassType
    {
        Performance,
        STORED_VALUE,
    }

    public enum CommandModuleCategoryType
    {
        Service,
        ACCOUNT,
    }

    /// <summary>Driver result codes.</summary>
    public enum ResultCode
    {
        Success = 0,
        UserCanceled = -2,
    }

    public enum CommandModuleError
    {
        OpsProcessing,
        InvalidModification,
        DiscountPostingFailure,
        PaymentPostingFailure,
        SvcChargePostingFailure,
        NoPrivilegeDiscountPosting,
        NoPrivilegePaymentPosting,
        NoPrivilegeServiceChargePosting,
    }

    /// <summary>Names a module: its class, its category and its id.</summary>
    public class CommandModuleName
    {
        public CommandModuleName()
        {
        }

        public CommandModuleName(CommandModuleClassType classType, CommandModuleCategoryType categoryType, string moduleId)
        {
            ClassType = classType;
            CategoryType = categoryType;
            ModuleID = moduleId;
        }

        public CommandModuleClassType ClassType { get; set; }

        public CommandModuleCategoryType CategoryType { get; set; }

        public string ModuleID { get; set; }

        public override string ToString()
        {
            return ModuleID;
        }
    }

    public class CommandModuleException : Exception
    {
        public CommandModuleException(CommandModuleError error, string message)
            : base(message)
        {
            Error = error;
        }

        public CommandModuleError Error { get; private set; }
    }

    /// <summary>Field names shared by the command module messages (named by the code only through an alias).</summary>
    public static class Fields
    {
    }

    /// <summary>A module's configuration, read from its JSON text.</summary>
    public class CommandModuleConfiguration
    {
        public string DriverID { get; set; }

        public CommandModuleName ModuleName { get; set; }

        public void Deserialize(string text)
        {
            JsonConvert.PopulateObject(text, this);
        }
    }

    /// <summary>A driver's configuration, read from its JSON text.</summary>
    public class CommandDriverConfiguration
    {
        public string DriverID { get; set; }

        public void Deserialize(string text)
        {
            JsonConvert.PopulateObject(text, this);
        }
    }

    /// <summary>A command module loaded from a handler assembly: named, configured and tied to its driver.</summary>
    public interface ICommandModule
    {
        CommandModuleName ModuleName { get; }

        void RegisterSerializedTypes();

        T GetNewConfigurationObject<T>();

        void Initialize(CommandModuleConfiguration configuration, string localDirectory, ICommandDriver driver);
    }

    /// <summary>The driver a command module talks through, loaded from a handler assembly.</summary>
    public interface ICommandDriver
    {
        CommandModuleName DriverName { get; }

        CommandModuleConfiguration ModuleConfiguration { get; set; }

        void RegisterSerializedTypes();

        T GetNewConfigurationObject<T>();

        void Initialize(CommandDriverConfiguration configuration);
    }

    /// <summary>The data passed to a module's service and back.</summary>
    public class CommandModuleData
    {
        /// <summary>0 done, -2 cancelled by the user, -3 failed.</summary>
        public int ResultCode { get; set; }

        public int LanguageId { get; set; }

        public string Language { get; set; }

        public CommandModuleName ModuleName { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public Elmetor.Payment.ITranslator Translator { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public CommandModuleException LastError { get; set; }

        public int ConfigSettingsID { get; set; }

        public string ModuleDriverPreamble { get; set; }

        public bool EncryptData { get; set; }

        public string PaymentModuleNameForOpsProcessing { get; set; }

        public bool ReprocessRequired { get; set; }

        public bool SupportOfflineTransactions { get; set; }

        public bool ShowVoidOnGuestCheck { get; set; }

        public bool RemoveGuestNameLookupButton { get; set; }

        public bool RemovePhoneNumberLookupButton { get; set; }

        public string TraceID { get; set; }

        public long TerminalID { get; set; }

        public string TerminalType { get; set; }

        public string CurrentDecimalSeparator { get; set; }

        public string LocalCurrency { get; set; }

        public DateTime LocalDateTime { get; set; }

        public DateTime BusinessDate { get; set; }

        public long CheckNumber { get; set; }

        [XmlIgnore]
        public object TransactionEmployee { get; set; }

        public long RevenueCenter { get; set; }

        public bool IsCheckActive { get; set; }

        public decimal Amount { get; set; }

        public int ItemNumber { get; set; }

        /// <summary>"D" discount, "T" payment (tender), "S" service charge, "M" menu item.</summary>
        public string ItemType { get; set; }

        [XmlIgnore]
        public SafeByteArray AccountNumber { get; set; }

        /// <summary>AccountNumber as text, the form in which the data is stored with the check.</summary>
        [JsonIgnore]
        public string AccountNumberText
        {
            get { return AccountNumber == null ? null : AccountNumber.ToString(); }
            set { AccountNumber = value == null ? null : new SafeByteArray(value); }
        }

        public string AccountNumberMasked { get; set; }

        public Elmetor.PosCore.DataStore.DbRecords.AccountNumberContent AccountNumberContentValue { get; set; }

        public Elmetor.Payment.AccountNumberEntryMethod AccountNumberEntry { get; set; }

        public Elmetor.Payment.AccountNumberEntryMethod AccountNumberEntryRetention { get; set; }

        public bool AccountNumberModified { get; set; }

        // Card tracks are handed from one module to another but never stored with the check.
        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray AccountNumberRetention { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track1Retention { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track2 { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track2Retention { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track3 { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track3Retention { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track4 { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public SafeByteArray Track4Retention { get; set; }

        public string PinNumber { get; set; }

        public string LocalizedAmount { get; set; }

        /// <summary>The data as JSON text.</summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
    }

    /// <summary>Module data that can come from a magnetic stripe card and be looked up by guest name or phone number.</summary>
    public class MagneticStripeCardModuleData : CommandModuleData
    {
        public bool CheckExpirationDate { get; set; }

        /// <summary>The name of the data property the card entry screen fills.</summary>
        public string CurrentPropertyName { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public Action<CommandModuleData> GuestNameLookup { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public Action<CommandModuleData> PhoneNumberLookup { get; set; }
    }

    /// <summary>Holds the loaded modules by id, with the languages they are to use.</summary>
    public abstract class CommandModuleRouter
    {
        private readonly List<Elmetor.PosCore.DataStore.DbRecords.LanguageInfo> m_Languages = new List<Elmetor.PosCore.DataStore.DbRecords.LanguageInfo>();

        protected CommandModuleRouter(IDictionary<string, ICommandModule> modules)
        {
            Modules = modules ?? new Dictionary<string, ICommandModule>();
        }

        protected IDictionary<string, ICommandModule> Modules { get; private set; }

        protected IList<Elmetor.PosCore.DataStore.DbRecords.LanguageInfo> Languages
        {
            get { return m_Languages; }
        }

        public int DefaultLangId { get; set; }

        public void AddLanguage(Elmetor.PosCore.DataStore.DbRecords.LanguageInfo language)
        {
            m_Languages.Add(language);
        }

        /// <summary>Readies the modules once the languages are known.</summary>
        public virtual void PrepareModules()
        {
            Prepared = true;
        }

        protected bool Prepared { get; private set; }
    }

    /// <summary>The handlers subscribed to a module's events, by event argument type.</summary>
    internal class ModuleEvents
    {
        private readonly Dictionary<Type, Delegate> m_Handlers = new Dictionary<Type, Delegate>();

        public void Add<T>(EventHandler<T> handler)
        {
            lock (m_Handlers)
            {
                Delegate existing;
                m_Handlers.TryGetValue(typeof(T), out existing);
                m_Handlers[typeof(T)] = Delegate.Combine(existing, handler);
            }
        }

        public void Remove<T>(EventHandler<T> handler)
        {
            lock (m_Handlers)
            {
                Delegate existing;
                if (m_Handlers.TryGetValue(typeof(T), out existing))
                {
                    m_Handlers[typeof(T)] = Delegate.Remove(existing, handler);
                }
            }
        }

        /// <summary>Raises the event of this argument type; false when nobody is subscribed.</summary>
        public bool Raise<T>(object sender, T args)
        {
            Delegate handler;
            lock (m_Handlers)
            {
                m_Handlers.TryGetValue(typeof(T), out handler);
            }
            var typed = handler as EventHandler<T>;
            if (typed == null)
            {
                return false;
            }
            typed(sender, args);
            return true;
        }
    }
}
