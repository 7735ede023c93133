// Stand-in for the payment library's events and voucher data: what the router tells the workstation during a payment, and the record kept for printing a card voucher.
using System;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Payment
{
    public delegate void PaymentUIEventHandler(object sender, PaymentUIEventArgs e);

    public delegate void PaymentErrorEventHandler(object sender, PaymentErrorEventArgs e);

    public delegate void PaymentStateChangedEventHandler(object sender, PaymentStateChangedEventArgs e);

    public delegate void PaymentStateChangingEventHandler(object sender, PaymentStateChangingEventArgs e);

    public delegate void PaymentStateStatusEventHandler(object sender, PaymentStateStatusEventArgs e);

    /// <summary>A text of the payment modules: its id, its default text and its translation.</summary>
    public class PaymentTextData
    {
        public PaymentTextData(string textId, string defaultText, string translatedText)
        {
            TextId = textId;
            DefaultText = defaultText;
            TranslatedText = translatedText;
        }

        public string TextId { get; private set; }

        public string DefaultText { get; private set; }

        public string TranslatedText { get; private set; }
    }

    /// <summary>Asks the workstation to show a screen or take data for the payment.</summary>
    public class PaymentUIEventArgs : EventArgs
    {
        public PaymentUIEventArgs(PayableBase data, EDisplayUIType uiType, EDataEntryType dataEntryType, string uiElement, UIData[] uiData)
        {
            Data = data;
            UIType = uiType;
            DataEntryType = dataEntryType;
            UIElement = uiElement;
            UIData = uiData;
        }

        public PayableBase Data { get; private set; }

        public EDisplayUIType UIType { get; private set; }

        public EDataEntryType DataEntryType { get; private set; }

        public string UIElement { get; set; }

        public UIData[] UIData { get; private set; }
    }

    public class PaymentErrorEventArgs : EventArgs
    {
        public PaymentErrorEventArgs(PayableBase data, EPaymentError error, PaymentTextData errorData)
        {
            Data = data;
            Error = error;
            ErrorData = errorData;
        }

        public PayableBase Data { get; private set; }

        public EPaymentError Error { get; private set; }

        public PaymentTextData ErrorData { get; private set; }
    }

    public class PaymentStateChangingEventArgs : EventArgs
    {
        public PaymentStateChangingEventArgs(PayableBase data)
        {
            Data = data;
        }

        public PayableBase Data { get; private set; }

        public bool DoExtensibilityEvent { get; set; }
    }

    public class PaymentStateChangedEventArgs : EventArgs
    {
        public PaymentStateChangedEventArgs(PayableBase data)
        {
            Data = data;
        }

        public PayableBase Data { get; private set; }

        public bool DoExtensibilityEvent { get; set; }
    }

    /// <summary>Progress of a payment state: a title, a text and the total of the steps.</summary>
    public class PaymentStateStatusEventArgs : EventArgs
    {
        public PaymentStateStatusEventArgs(PayableBase data)
        {
            Data = data;
            string state = data == null ? string.Empty : data.State.ToString();
            TitleData = new PaymentTextData("PaymentState", state, state);
            TextData = new PaymentTextData("PaymentState", state, state);
        }

        public PayableBase Data { get; private set; }

        public PaymentTextData TitleData { get; set; }

        public PaymentTextData TextData { get; set; }

        public int Total { get; set; }
    }

    /// <summary>The payment state event passed to extension scripts.</summary>
    public class PaymentStateEventArgs : Elmetor.PosCore.Extensibility.EventMonitorArgs
    {
        /// <summary>The event of a payment's state: its id (and name) is the payment's kind and state.</summary>
        public PaymentStateEventArgs(PayableBase data)
            : base(data == null ? string.Empty : data.GetType().Name + "." + data.State)
        {
            Data = data;
        }

        public PayableBase Data { get; private set; }

        public int ProcessedCnt { get; set; }
    }

    /// <summary>What a card voucher prints: the card, the authorization and the print status.</summary>
    public class PaymentVoucherData
    {
        public PaymentVoucherData()
        {
            DriverData = new string[] { string.Empty };
        }

        public PaymentVoucherData(ElectronicCardPaymentBase payment)
        {
            Version = payment.Version;
            CardName = payment.CardName;
            AuthCode = payment.AuthorizationCode;
            AuthAmount = payment.TenderedAmount;
            MaskedCardNumber = payment.AccountNumberMasked;
            ExpDate = payment.ExpirationDate == DateTime.MinValue ? 0 : payment.ExpirationDate.Month * 100 + payment.ExpirationDate.Year % 100;
            TenderMediaId = (int)payment.ConfigurationId;
            TenderMediaName = payment.ConfigurationName;
            VoucherPrintStatus = payment.VoucherPrintStatus;
            DriverData = new string[] { string.Empty };

            var card = payment as PayableCCDebit;
            if (card != null)
            {
                CardAlias = card.CardAlias;
                ProviderToken = card.ProviderToken;
                AuthNPay = card.CurrentFunction != null && card.CurrentFunction.HasAlias("CreditAuthAndPay");
                DriverData = new string[] { card.InvoiceNumber ?? string.Empty };
            }
        }

        public PaymentVoucherData(PayablePms payment)
        {
            Version = payment.Version;
            CardName = payment.ConfigurationName;
            AuthAmount = payment.Amount;
            MaskedCardNumber = payment.RoomNumber;
            TenderMediaId = (int)payment.ConfigurationId;
            TenderMediaName = payment.ConfigurationName;
            VoucherPrintStatus = payment.VoucherPrintStatus;
            CustomerLastName = payment.GuestName;
            DriverData = new string[] { string.Empty };
        }

        public string Version { get; set; }

        public string CardName { get; set; }

        public string CardAlias { get; set; }

        public string MaskedCardNumber { get; set; }

        /// <summary>The expiration date as the number MMYY (for example 1225).</summary>
        public int ExpDate { get; set; }

        public string AuthCode { get; set; }

        public decimal AuthAmount { get; set; }

        public bool AuthNPay { get; set; }

        public string ProviderToken { get; set; }

        public int TenderMediaId { get; set; }

        public string TenderMediaName { get; set; }

        public string CustomerFirstName { get; set; }

        public string CustomerLastName { get; set; }

        public string[] DriverData { get; set; }

        public VoucherStatus VoucherPrintStatus { get; set; }
    }
}
