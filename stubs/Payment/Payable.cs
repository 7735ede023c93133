// Stand-in for the payment library's payable objects: the data of one payment (cash, card, check, room charge, stored value) as it moves through the payment states.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Xml.Serialization;

namespace Elmetor.Payment
{
    /// <summary>How the account number of a payment was entered.</summary>
    public enum AccountNumberEntryMethod
    {
        Manual,
        Swiped,
        Void,
    }

    public enum PaymentActionType
    {
        ActionNone,
        Payment,
        Void,
        Cancel,
        CreditFinalization,
        OPI_REVERSAL,
    }

    /// <summary>Translates a module's texts (implemented by modules that carry their own texts).</summary>
    public interface ITranslator
    {
    }

    /// <summary>The module a payment belongs to.</summary>
    public class PaymentModuleName
    {
        public PaymentModuleName()
        {
        }

        public PaymentModuleName(string paymentCategory, string paymentType)
        {
            PaymentCategory = paymentCategory;
            PaymentType = paymentType;
        }

        public string PaymentCategory { get; set; }

        public string PaymentType { get; set; }

        public override string ToString()
        {
            return PaymentCategory + ":" + PaymentType;
        }
    }

    /// <summary>A function of a payment module (for example authorize, or authorize and pay).</summary>
    public class ModuleFunction
    {
        private readonly List<string> m_Aliases = new List<string>();

        public ModuleFunction()
        {
        }

        public ModuleFunction(string name, string description, params string[] aliases)
        {
            Name = name;
            Description = description;
            TextId = name;
            m_Aliases.AddRange(aliases ?? new string[0]);
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public string TextId { get; set; }

        public int ConfigurationId { get; set; }

        public EConfigurationType ConfigurationType { get; set; }

        [XmlIgnore]
        public Type[] ParameterTypes { get; set; }

        public bool HasAlias(string alias)
        {
            return string.Equals(Name, alias, StringComparison.OrdinalIgnoreCase)
                || m_Aliases.Exists(a => string.Equals(a, alias, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>The data of one payment, from its start to its completion.</summary>
    [XmlInclude(typeof(PayableTenderedBase))]
    [XmlInclude(typeof(PayableCash))]
    [XmlInclude(typeof(PayablePersCheck))]
    [XmlInclude(typeof(PayableSVC))]
    [XmlInclude(typeof(PayablePms))]
    [XmlInclude(typeof(ElectronicPaymentBase))]
    [XmlInclude(typeof(ElectronicCardPaymentBase))]
    [XmlInclude(typeof(PayableCCDebit))]
    public class PayableBase : IAcceptsData
    {
        public enum EPaymentResult
        {
            ResultError = -2,
            ResultCancel = -1,
            ResultCodeStart = 0,
            ResultSuccess = 1,
        }

        private bool m_Initializing;

        public PayableBase()
        {
            PaymentID = Guid.NewGuid();
            NumFmtInfo = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            CurrencyNumberDecimals = NumFmtInfo.CurrencyDecimalDigits;
            Version = "1.0";
        }

        public Guid PaymentID { get; set; }

        public PaymentModuleName PaymentModule { get; set; }

        public ModuleFunction CurrentFunction { get; set; }

        public PaymentActionType PaymentAction { get; set; }

        public long ConfigurationId { get; set; }

        public string ConfigurationName { get; set; }

        /// <summary>Set once the workstation has configured this payment; not stored with it.</summary>
        [XmlIgnore]
        public bool IsConfigured { get; set; }

        /// <summary>The name of the property the current data entry screen fills.</summary>
        public string CurrentPropertyName { get; set; }

        public int State { get; set; }

        public int PriorState { get; set; }

        public int NextState { get; set; }

        public int TempState { get; set; }

        public int ResultCode { get; set; }

        [XmlIgnore]
        public object ResultData { get; set; }

        [XmlIgnore]
        public object ResultObject { get; set; }

        public string ResultPropertyName { get; set; }

        public bool ReprocessRequired { get; set; }

        public bool EncryptData { get; set; }

        public string Version { get; set; }

        [XmlIgnore]
        public object InitiatingData { get; set; }

        public int LanguageId { get; set; }

        public decimal PaymentAmount { get; set; }

        public int PaymentAmountCurrencyID { get; set; }

        public decimal PaymentAmountCurrency { get; set; }

        public bool IsFinalPayment { get; set; }

        public bool IsPartyCheckPayment { get; set; }

        public bool EmployeeCanVoid { get; set; }

        public bool EmployeeCanPayPartyCheck { get; set; }

        public bool NoCheckDetail { get; set; }

        [XmlIgnore]
        public NumberFormatInfo NumFmtInfo { get; set; }

        public string CurrencySymbol { get; set; }

        public bool CurrencySymbolOnRight { get; set; }

        public bool UseThousandChar { get; set; }

        public int CurrencyNumberDecimals { get; set; }

        public int DisplayCurrencyID { get; set; }

        public short DisplayCurrencyDecimalPlaces { get; set; }

        public decimal DisplayCurrencyConversionRate { get; set; }

        public bool RoundToNextDollar { get; set; }

        public bool RoundChangeDueDown { get; set; }

        public bool RoundTenders { get; set; }

        public bool Rounding { get; set; }

        public bool RoundToTheTens { get; set; }

        public bool Round2ndLeastSignificantDigit { get; set; }

        /// <summary>Marks the start of a batch of property changes.</summary>
        public void BeginInit()
        {
            m_Initializing = true;
        }

        /// <summary>Ends the batch of property changes begun by BeginInit.</summary>
        public void EndInit()
        {
            m_Initializing = false;
        }

        /// <summary>Data handed to the payment by the workstation (for example a card read), kept for the module.</summary>
        [XmlIgnore]
        public object AcceptedData { get; private set; }

        public virtual void SetData(object data)
        {
            AcceptedData = data;
        }

        /// <summary>The payment is valid once its module has been configured.</summary>
        public bool Validate()
        {
            return IsConfigured;
        }

        /// <summary>
        /// Sets the named public property of the payable to the value, converting it to the
        /// property's type (through a constructor taking the value, an enum name, or a plain
        /// conversion); false when there is no such writable property or the value does not fit.
        /// </summary>
        public static bool SetProperty(PayableBase payable, string propertyName, object value)
        {
            if (payable == null || string.IsNullOrEmpty(propertyName))
            {
                return false;
            }
            PropertyInfo property = payable.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
            if (property == null || !property.CanWrite)
            {
                return false;
            }
            try
            {
                object converted = value;
                Type target = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                if (value != null && !target.IsInstanceOfType(value))
                {
                    ConstructorInfo constructor = target.GetConstructor(new[] { value.GetType() });
                    if (constructor != null)
                    {
                        converted = constructor.Invoke(new[] { value });
                    }
                    else
                    {
                        converted = target.IsEnum
                            ? Enum.Parse(target, value.ToString(), true)
                            : Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
                    }
                }
                property.SetValue(payable, converted, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>A payment that tenders an amount against the check.</summary>
    public class PayableTenderedBase : PayableBase
    {
        public PayableTenderedBase()
        {
            PmsData = new SerializableDictionary<string, string>();
            PmsTotals = new SerializableDictionary<string, string>();
            PmsInterfaceDefinition = new SerializableDictionary<string, string>();
        }

        public decimal TenderedAmount { get; set; }

        public int TenderedAmountCurrencyID { get; set; }

        public decimal TotalDue { get; set; }

        public decimal ChangeDue { get; set; }

        public decimal ChargeTip { get; set; }

        public bool ChargeTipHalo { get; set; }

        public bool ChargeTipIsManualServiceCharge { get; set; }

        public bool ChargedTipLessThanPayment { get; set; }

        public bool LinkedToChargedTip { get; set; }

        public bool PromptForChargedTip { get; set; }

        public bool AllowDifferingCurrencies { get; set; }

        public bool MustPayInFull { get; set; }

        public bool OverTenderNotAllowed { get; set; }

        public bool ReferenceEntryRequired { get; set; }

        public string ReferenceString { get; set; }

        public TenderAmountAction TenderAmountAction { get; set; }

        public HaloAction HighAmountLockoutAction { get; set; }

        public HaloType HighAmountLockoutType { get; set; }

        public decimal HighAmountLockoutAmount { get; set; }

        public int HighAmountLockoutAmountCurrencyID { get; set; }

        public bool IsHighAmountLockoutAuthorized { get; set; }

        public bool IsPayNegativeBalanceAuthorized { get; set; }

        public bool IsPayZeroBalanceAuthorized { get; set; }

        public bool IsPostPaymentAuthorized { get; set; }

        [XmlIgnore]
        public SerializableDictionary<string, string> PmsData { get; set; }

        [XmlIgnore]
        public SerializableDictionary<string, string> PmsTotals { get; set; }

        [XmlIgnore]
        public SerializableDictionary<string, string> PmsInterfaceDefinition { get; set; }
    }

    public class PayableCash : PayableTenderedBase
    {
    }

    public class PayablePersCheck : PayableTenderedBase
    {
    }

    public class PayableSVC : PayableTenderedBase
    {
    }

    /// <summary>A room charge posted to the property management system.</summary>
    public class PayablePms : PayableTenderedBase
    {
        public string RoomNumber { get; set; }

        public string GuestName { get; set; }

        public decimal Amount { get; set; }

        public decimal Tip { get; set; }

        public int LangID { get; set; }

        public int PostNumber { get; set; }

        public byte[] SignatureImage { get; set; }

        public VoucherStatus VoucherPrintStatus { get; set; }
    }

    /// <summary>A payment with an account number.</summary>
    public class ElectronicPaymentBase : PayableTenderedBase
    {
        [XmlIgnore]
        public SafeByteArray AccountNumber { get; set; }

        /// <summary>AccountNumber as text, the form in which the payment is stored with the check.</summary>
        public string AccountNumberText
        {
            get { return AccountNumber == null ? null : AccountNumber.ToString(); }
            set { AccountNumber = value == null ? null : new SafeByteArray(value); }
        }

        public string AccountNumberMasked { get; set; }

        public AccountNumberEntryMethod AccountNumberEntry { get; set; }

        public bool AccountNumberModified { get; set; }

        public bool AccountNumberValid { get; set; }

        public bool MaskAccountNumber { get; set; }
    }

    /// <summary>A card payment: card data, amounts and the authorization.</summary>
    public class ElectronicCardPaymentBase : ElectronicPaymentBase
    {
        public string CardName { get; set; }

        public DateTime ExpirationDate { get; set; }

        public bool CheckExpirationDate { get; set; }

        public bool CheckMod10Checksum { get; set; }

        public decimal BaseAmount { get; set; }

        public decimal TipAmount { get; set; }

        public bool TipAmountWasEstimated { get; set; }

        public decimal InitialAuthorizationAmount { get; set; }

        public string AuthorizationCode { get; set; }

        public bool PromptForChargeTip { get; set; }

        public bool CheckTipAmountZero { get; set; }

        [XmlIgnore]
        public object CheckTipLessThanPayment { get; set; }

        public decimal FloorLimit { get; set; }

        public decimal FloorLimitOffline { get; set; }

        /// <summary>The raw magnetic stripe data read from the card; null when the card was keyed.</summary>
        public string MSRData { get; set; }

        public bool IsMagCardDataEncryptedData { get; set; }

        /// <summary>The text the user entered in the card entry area.</summary>
        public string EntryArea { get; set; }

        public string PrintableAccountNumberMasked { get; set; }

        public byte[] SignatureImage { get; set; }

        public VoucherStatus VoucherPrintStatus { get; set; }

        /// <summary>
        /// A card read handed to the payment (a swipe) gives it the card: the account number and the
        /// expiration date (YYMM) of track 2 ("account=YYMM...", between its start and end sentinels).
        /// </summary>
        public override void SetData(object data)
        {
            base.SetData(data);
            var swipe = data as MagStripeReaderData;
            if (swipe == null || swipe.Track2Data == null || swipe.Track2Data.Length == 0)
            {
                return;
            }
            string track2 = swipe.Track2Data.ToString().Trim().TrimStart(';').TrimEnd('?');
            MSRData = track2;
            int sep = track2.IndexOf('=');
            AccountNumber = new SafeByteArray(sep >= 0 ? track2.Substring(0, sep) : track2);
            AccountNumberModified = true;
            DateTime expiry;
            if (sep >= 0 && track2.Length >= sep + 5
                && DateTime.TryParseExact(track2.Substring(sep + 1, 4), "yyMM", CultureInfo.InvariantCulture, DateTimeStyles.None, out expiry))
            {
                ExpirationDate = expiry;
            }
        }
    }

    /// <summary>A credit or debit card payment.</summary>
    public class PayableCCDebit : ElectronicCardPaymentBase
    {
        public enum ECommand
        {
            Authorize,
            AUTH,
            CheckForAuthorization,
            CreditAuthAndPay,
            ReauthHotel,
            Void,
            PreauthOnly,
            PartialAuthorization,
            IncrementalAuthorization,
            Finalize,
            Return,
            VoidTransaction,
            DeletePayments,
        }

        public enum ECVVResponse
        {
            NotChecked,
            Match,
            NoMatch,
        }

        public enum CVVConfigurationState
        {
            CvvNothing,
            CvvManual,
            CvvSwipe,
            CvvAll,
        }

        public enum AddressVerificationConfigurationState
        {
            AvsNothing,
            AvsManual,
            AvsSwipe,
            AvsAll,
        }

        public ECommand PayCommand { get; set; }

        public string CardAlias { get; set; }

        public string CVVNumber { get; set; }

        public ECVVResponse CVVResponse { get; set; }

        public CVVConfigurationState CVVConfiguration { get; set; }

        public AddressVerificationConfigurationState AvsConfiguration { get; set; }

        public string AddressVerification { get; set; }

        public bool AvsRequiresFullAddress { get; set; }

        public string PinBlock { get; set; }

        public bool AllowPartialAuthorization { get; set; }

        public decimal CashBackAmount { get; set; }

        public decimal CheckSubtotal { get; set; }

        public decimal CheckTax { get; set; }

        public string CashierID { get; set; }

        public string EmployeeID { get; set; }

        public string EmployeeName { get; set; }

        [XmlIgnore]
        public object CheckNumber { get; set; }

        [XmlIgnore]
        public object GuestCount { get; set; }

        public string TableNumber { get; set; }

        public string InvoiceNumber { get; set; }

        public string EmailAddress { get; set; }

        public int PaTTLangID { get; set; }

        public long RevenueCenterID { get; set; }

        public long WorkstationId { get; set; }

        public long WorkstationNumber { get; set; }

        public bool DisplayGuestNameLookup { get; set; }

        public bool DisplayPhoneNumberLookup { get; set; }

        public bool RequireIssueNumber { get; set; }

        public bool RequireStartDate { get; set; }

        public bool HasExistingAuth { get; set; }

        public bool IsManualAuthorization { get; set; }

        public bool IsReversalSucessful { get; set; }

        public uint NumberOfCaOfflineAuths { get; set; }

        public string ProviderToken { get; set; }

        public bool ShowSignature { get; set; }

        /// <summary>The labels of the card data the module gathered (none by default).</summary>
        public string[] DataLabels { get; set; } = new string[0];

        [XmlIgnore]
        public AbbreviatedCheckItemDescriptors ProductDescriptors { get; set; }
    }
}
