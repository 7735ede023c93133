// Stand-in for the payment router: runs each payment through its states (rest, request data, PMS posting, complete) and authorises card payments locally from the card data and amount given.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Payment
{
    /// <summary>A level of the payment router's log messages.</summary>
    public struct LogLevel
    {
        private readonly ELogLevel m_Level;

        public LogLevel(ELogLevel level)
        {
            m_Level = level;
        }

        public static implicit operator ELogLevel(LogLevel level)
        {
            return level.m_Level;
        }

        public static implicit operator LogLevel(ELogLevel level)
        {
            return new LogLevel(level);
        }

        public override string ToString()
        {
            return m_Level.ToString();
        }
    }

    public delegate void PaymentLogMessageHandler(object sender, LogLevel level, string zone, string message);

    public delegate void RegisterExtensibilityEventHandler(object sender, EventArgs e);

    /// <summary>One state of a payment module's state machine.</summary>
    public class ModuleState
    {
        public ModuleState(string name, int num)
        {
            Name = name;
            Num = num;
        }

        public string Name { get; private set; }

        public int Num { get; private set; }
    }

    /// <summary>The states of a payment module, by name and by number.</summary>
    public class ModuleStateList
    {
        private readonly List<ModuleState> m_States = new List<ModuleState>();

        public ModuleStateList(params ModuleState[] states)
        {
            m_States.AddRange(states);
        }

        /// <summary>The number of the named state; -1 when the module has no such state.</summary>
        public int GetNum(string name)
        {
            ModuleState state = m_States.Find(s => s.Name == name);
            return state == null ? -1 : state.Num;
        }

        public ModuleState StateByNum(int num)
        {
            return m_States.Find(s => s.Num == num);
        }
    }

    /// <summary>The payment configuration read from the data store.</summary>
    public class PaymentConfig
    {
        public PaymentConfig(string directory)
        {
            Directory = directory;
        }

        public string Directory { get; private set; }

        public int RevenueCenterId { get; set; }

        public object Workstation { get; set; }
    }

    /// <summary>The configuration of one payment module.</summary>
    public class PaymentConfigBase
    {
        public bool DoNotBatch { get; set; }

        public ModuleStateList ModuleStates { get; set; }
    }

    /// <summary>The configuration of a credit card module.</summary>
    public class CommonCreditCardModuleConfigBase : PaymentConfigBase
    {
        public bool IncrementalAuthorizations { get; set; }
    }

    /// <summary>A translated text file handed to the payment modules.</summary>
    public class PaymentTranslatedText
    {
        public PaymentTranslatedText(string description, byte[] textFile)
        {
            Description = description;
            TextFile = textFile;
        }

        public string Description { get; private set; }

        public byte[] TextFile { get; private set; }
    }

    /// <summary>The payment service the workstation talks to.</summary>
    public interface IPayment
    {
        int DefaultLangId { get; set; }

        event PaymentUIEventHandler DisplayPaymentUI;

        event PaymentErrorEventHandler PaymentError;

        event PaymentStateChangedEventHandler AfterPaymentStateChange;

        event PaymentStateChangingEventHandler BeforePaymentStateChange;

        event PaymentStateStatusEventHandler PaymentStateStatusChanged;

        PayableBase BeginPayment(object client, string[] args, out Guid paymentId, out ModuleStateList moduleStates);

        PayableBase ContinuePayment(object client, PayableBase data);

        PayableBase AbortPayment(Guid paymentId);

        bool CanPerformPaymentAction(PaymentActionType action, PayableBase data);

        PaymentConfigBase GetConfiguration(PaymentModuleName module, Guid paymentId);

        PaymentConfigBase GetPaymentConfig(string[] args);
    }

    /// <summary>
    /// Runs payments on this workstation. Each payment moves REST_STATE → REQUEST_DATA →
    /// (PMS_POSTING_STATE for room charges) → COMPLETE_STATE → REST_STATE. A card payment is
    /// authorised when it carries an account number and a positive amount; the authorization code
    /// is derived from the card data and amount.
    /// </summary>
    public class PaymentRouter : IPayment
    {
        private const int RestState = 0;
        private const int RequestDataState = 1;
        private const int PmsPostingState = 2;
        private const int CompleteState = 3;
        private const int DescendentStart = 10;

        private static readonly ModuleStateList s_States = new ModuleStateList(
            new ModuleState("REST_STATE", RestState),
            new ModuleState("REQUEST_DATA", RequestDataState),
            new ModuleState("PMS_POSTING_STATE", PmsPostingState),
            new ModuleState("COMPLETE_STATE", CompleteState),
            new ModuleState("DESCENDENT_START", DescendentStart));

        private readonly object m_Owner;
        private readonly Dictionary<Guid, PayableBase> m_Payments = new Dictionary<Guid, PayableBase>();
        private readonly List<LanguageInfo> m_Languages = new List<LanguageInfo>();
        private PaymentConfig m_Config;

        public PaymentRouter(object owner)
        {
            m_Owner = owner;
        }

        public event PaymentUIEventHandler DisplayPaymentUI;

        public event PaymentErrorEventHandler PaymentError;

        public event PaymentStateChangedEventHandler AfterPaymentStateChange;

        public event PaymentStateChangingEventHandler BeforePaymentStateChange;

        public event PaymentStateStatusEventHandler PaymentStateStatusChanged;

        public event PaymentLogMessageHandler LogMessage;

        public event RegisterExtensibilityEventHandler RegisterExtensibility;

        public int DefaultLangId { get; set; }

        public string Directory { get; private set; }

        public void SetConfigurationDirectory(string directory)
        {
            Directory = directory;
        }

        public void AddLanguage(LanguageInfo language)
        {
            m_Languages.Add(language);
        }

        public void Initialize(PaymentConfig config)
        {
            m_Config = config;
            if (config != null)
            {
                Directory = config.Directory;
            }
            Log("Payment router initialized from " + Directory);
        }

        public ModuleFunction GetPaymentModuleFunction(string paymentModuleKey, string functionName)
        {
            return new ModuleFunction(functionName, functionName);
        }

        public PaymentConfigBase GetPaymentConfig(string[] args)
        {
            // No payment module configuration is installed here: every module runs the same states and batches (DoNotBatch false).
            return new PaymentConfigBase { ModuleStates = s_States };
        }

        public PaymentConfigBase GetConfiguration(PaymentModuleName module, Guid paymentId)
        {
            // No payment module configuration is installed here: every module runs the same states and batches (DoNotBatch false).
            return new PaymentConfigBase { ModuleStates = s_States };
        }

        /// <summary>
        /// Starts a payment. args[0] names the module as "Category:Type"; args[1], when given,
        /// names the function.
        /// </summary>
        public PayableBase BeginPayment(object client, string[] args, out Guid paymentId, out ModuleStateList moduleStates)
        {
            string moduleKey = args != null && args.Length > 0 ? args[0] : string.Empty;
            string functionName = args != null && args.Length > 1 ? args[1] : "Payment";
            string[] parts = moduleKey.Split(':');
            var module = new PaymentModuleName(parts[0], parts.Length > 1 ? parts[1] : parts[0]);

            PayableBase data = CreatePayable(module);
            data.PaymentModule = module;
            data.CurrentFunction = new ModuleFunction(functionName, functionName);
            data.PaymentAction = PaymentActionType.Payment;
            data.LanguageId = DefaultLangId;
            var card = data as PayableCCDebit;
            if (card != null)
            {
                card.PayCommand = CardCommand(functionName);
            }
            data.State = data.PriorState = RestState;
            data.NextState = RequestDataState;
            data.ResultCode = (int)PayableBase.EPaymentResult.ResultCodeStart;

            lock (m_Payments)
            {
                m_Payments[data.PaymentID] = data;
            }
            paymentId = data.PaymentID;
            moduleStates = s_States;
            Log("Begin payment " + paymentId + " " + module);
            return data;
        }

        public PayableBase ContinuePayment(object client, PayableBase data)
        {
            if (data == null)
            {
                return null;
            }

            lock (m_Payments)
            {
                m_Payments[data.PaymentID] = data;
            }

            var changing = new PaymentStateChangingEventArgs(data);
            if (BeforePaymentStateChange != null)
            {
                BeforePaymentStateChange(this, changing);
            }

            if (data.State == RestState && data.NextState == RestState && data.PriorState == RestState)
            {
                // A payment handed back with its states reset (one finalised from its authorisation)
                // starts over.
                data.NextState = RequestDataState;
            }
            data.PriorState = data.State;
            data.State = data.NextState;

            switch (data.State)
            {
                case RequestDataState:
                    RequestData(data);
                    break;
                case PmsPostingState:
                    data.NextState = CompleteState;
                    break;
                case CompleteState:
                    // The payment settles in the complete state for one step (the workstation adds it to
                    // the check), then goes back to rest.
                    if (data.PriorState != CompleteState)
                    {
                        Complete(data);
                    }
                    else
                    {
                        data.NextState = RestState;
                    }
                    break;
                default:
                    data.State = RestState;
                    data.NextState = RestState;
                    break;
            }

            if (AfterPaymentStateChange != null)
            {
                AfterPaymentStateChange(this, new PaymentStateChangedEventArgs(data));
            }
            return data;
        }

        public PayableBase AbortPayment(Guid paymentId)
        {
            PayableBase data;
            lock (m_Payments)
            {
                if (!m_Payments.TryGetValue(paymentId, out data))
                {
                    return null;
                }
                m_Payments.Remove(paymentId);
            }
            data.ResultCode = (int)PayableBase.EPaymentResult.ResultCancel;
            data.State = data.NextState = data.PriorState = RestState;
            Log("Abort payment " + paymentId);
            return data;
        }

        public bool CanPerformPaymentAction(PaymentActionType action, PayableBase data)
        {
            return data != null && action != PaymentActionType.ActionNone;
        }

        private static PayableBase CreatePayable(PaymentModuleName module)
        {
            string name = (module.PaymentCategory + " " + module.PaymentType).ToUpperInvariant();
            if (name.Contains("PMS") || name.Contains("ROOM"))
            {
                return new PayablePms();
            }
            if (name.Contains("SVC") || name.Contains("STORED"))
            {
                return new PayableSVC();
            }
            if (name.Contains("CREDIT") || name.Contains("DEBIT") || name.Contains("CARD") || name.Contains("CC"))
            {
                return new PayableCCDebit();
            }
            if (name.Contains("CHECK") || name.Contains("CHEQUE"))
            {
                return new PayablePersCheck();
            }
            if (name.Contains("CASH"))
            {
                return new PayableCash();
            }
            return new PayableTenderedBase();
        }

        /// <summary>
        /// What a card payment does, from the function named with the module (the command's second
        /// argument): an authorisation only, a finalisation, a refund, or by default an
        /// authorisation that pays.
        /// </summary>
        private static PayableCCDebit.ECommand CardCommand(string functionName)
        {
            switch (functionName)
            {
                case "CreditAuthOnly":
                    return PayableCCDebit.ECommand.Authorize;
                case "CreditCardFinalize":
                    return PayableCCDebit.ECommand.Finalize;
                case "CreditCardRefund":
                    return PayableCCDebit.ECommand.Return;
                default:
                    return PayableCCDebit.ECommand.CreditAuthAndPay;
            }
        }

        /// <summary>Checks the data a payment needs; a card payment needs an account number.</summary>
        private void RequestData(PayableBase data)
        {
            data.IsConfigured = true;
            var card = data as ElectronicCardPaymentBase;
            if (card != null && (card.AccountNumber == null || card.AccountNumber.Length == 0))
            {
                // Asks the workstation for the card number; the answer is set on AccountNumber.
                data.ResultPropertyName = "AccountNumber";
                data.CurrentPropertyName = "AccountNumber";
                if (DisplayPaymentUI != null)
                {
                    DisplayPaymentUI(this, new PaymentUIEventArgs(data, EDisplayUIType.DataEntryRequest, EDataEntryType.StringData, null, null));
                }
                data.ResultPropertyName = null;
                if (data.ResultCode < (int)PayableBase.EPaymentResult.ResultCodeStart)
                {
                    return;
                }
                if (card.AccountNumber == null || card.AccountNumber.Length == 0)
                {
                    Fail(data, EPaymentError.ConfigurationError, "AccountNumber");
                    return;
                }
            }

            var pms = data as PayablePms;
            if (pms != null)
            {
                pms.PmsData["PmsResult"] = "Success";
                pms.PmsData["PmsResponse"] = pms.RoomNumber ?? string.Empty;
                data.NextState = PmsPostingState;
                return;
            }
            data.NextState = CompleteState;
        }

        /// <summary>Authorises and completes the payment.</summary>
        private void Complete(PayableBase data)
        {
            var tendered = data as PayableTenderedBase;
            decimal amount = tendered != null && tendered.TenderedAmount != 0 ? tendered.TenderedAmount : data.PaymentAmount;
            var finalized = data as PayableCCDebit;
            if (amount == 0 && finalized != null && finalized.PayCommand == PayableCCDebit.ECommand.Finalize)
            {
                // A finalisation sends no amount of its own: it settles the amount authorised.
                amount = finalized.InitialAuthorizationAmount;
            }
            if (finalized != null && finalized.PayCommand == PayableCCDebit.ECommand.Finalize && data.PaymentAction == PaymentActionType.CreditFinalization)
            {
                // Once finalised the authorisation is the payment of the check.
                data.PaymentAction = PaymentActionType.Payment;
            }
            if (tendered != null && tendered.TenderedAmount == 0 && tendered.TenderAmountAction != TenderAmountAction.EnterAmountRequired)
            {
                // No amount was typed and none is required: the payment tenders the default amount
                // (the check's due), which Ops reads back as the tendered amount.
                tendered.TenderedAmount = amount;
            }

            var card = data as ElectronicCardPaymentBase;
            if (card != null)
            {
                if (amount <= 0 && data.PaymentAction == PaymentActionType.Payment)
                {
                    Fail(data, EPaymentError.GenericError, "Amount");
                    return;
                }
                bool finalizing = finalized != null && finalized.PayCommand == PayableCCDebit.ECommand.Finalize;
                if (!finalizing || string.IsNullOrEmpty(card.AuthorizationCode))
                {
                    // A finalisation keeps the code of the authorisation it settles.
                    card.AuthorizationCode = AuthorizationCode(card.AccountNumber.ToString(), amount);
                }
                card.InitialAuthorizationAmount = amount;
                string account = card.AccountNumber.ToString();
                card.AccountNumberMasked = new string('*', Math.Max(0, account.Length - 4)) + account.Substring(Math.Max(0, account.Length - 4));
                Console.WriteLine("[payment] card {0} {1} {2:0.00} code {3}", card.AccountNumberMasked, finalizing ? "finalised" : "authorised", amount, card.AuthorizationCode);
            }

            var cash = data as PayableCash;
            if (cash != null && cash.TotalDue > 0 && cash.TenderedAmount > cash.TotalDue)
            {
                cash.ChangeDue = cash.TenderedAmount - cash.TotalDue;
            }

            data.ResultCode = (int)PayableBase.EPaymentResult.ResultSuccess;
            data.NextState = CompleteState;
            if (PaymentStateStatusChanged != null)
            {
                PaymentStateStatusChanged(this, new PaymentStateStatusEventArgs(data));
            }
            Log("Complete payment " + data.PaymentID + " " + amount);
        }

        private void Fail(PayableBase data, EPaymentError error, string textId)
        {
            data.ResultCode = (int)PayableBase.EPaymentResult.ResultError;
            data.NextState = RestState;
            if (PaymentError != null)
            {
                PaymentError(this, new PaymentErrorEventArgs(data, error, new PaymentTextData(textId, string.Empty, textId)));
            }
            Log("Payment " + data.PaymentID + " failed: " + error + " " + textId);
        }

        /// <summary>Six digits taken from a hash of the account number and amount.</summary>
        private static string AuthorizationCode(string account, decimal amount)
        {
            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(account + "|" + amount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture)));
                return (BitConverter.ToUInt32(hash, 0) % 1000000).ToString("000000");
            }
        }

        private void Log(string message)
        {
            if (LogMessage != null)
            {
                LogMessage(this, ELogLevel.INFO, "Payment", message);
            }
        }
    }
}
