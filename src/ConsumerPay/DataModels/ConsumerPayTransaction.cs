/*
 * Holds the state of one consumer payment: amounts, tip, receipt choices, card-reader data,
 * signature and share-payment flags, with change notices for bound views. TotalDue has a private
 * setter that only the constructor and TipAmount use, so it always equals the starting total plus
 * the current tip. Some setters notify only on a real change, others on every assignment, and
 * MsrData, SignatureBytes and the auto-properties never notify.
 */
using Elmetor.PosCore.Common.Classes;
using System;

namespace Elmetor.Ops.ConsumerPay.DataModels
{
    public class ConsumerPayTransaction : NotificationHelper
    {
        /// <summary>
        /// Chains to the decimal constructor with a zero total due.
        /// </summary>
        public ConsumerPayTransaction()
            : this(0)
        {
        }

        /// <summary>
        /// Starts as an empty array rather than null, so readers get a zero-length signature until
        /// one is assigned.
        /// </summary>
        private byte[] _signatureBytes = new byte[0];

        /// <summary>
        /// The tip field starts at zero, so TotalDue equals totalDue here until TipAmount is first
        /// set.
        /// </summary>
        public ConsumerPayTransaction(decimal totalDue)
        {
            this.ChangeDue = 0;                                 
            this.PaymentAmount = 0;
            this.TotalDue = totalDue;
        }

        private decimal _paymentAmount;
        private decimal _changeDue;
        private decimal _tipAmount;
        private String _emailAddress;
        private string _paymentCommand;
        private MagStripeReaderData _msrData;
        private Boolean _sharePaymentRequested = false;
        private bool _sharePaymentActive = false;

        public String PaymentCommand
        {
            get { return _paymentCommand; }
            set
            {
                if (this._paymentCommand != value)
                {
                    this._paymentCommand = value;
                    RaisePropertyChanged("PaymentCommand");
                }
            }
        }

        public decimal PaymentAmount
        {
            get { return _paymentAmount; }
            set
            {
                if (this._paymentAmount != value)
                {
                    this._paymentAmount = value;
                    RaisePropertyChanged("PaymentAmount");
                }
            }
        }        

        public decimal ChangeDue 
        { 
            get
            {
                return this._changeDue;
            }
            set
            {
                if (this._changeDue != value)
                {
                    this._changeDue = value;
                    RaisePropertyChanged("ChangeDue");
                }
            }
        }

        /// <summary>
        /// Raises its notice on every assignment, even when the value is unchanged.
        /// </summary>
        public String EmailAddress 
        { 
            get
            {
                return this._emailAddress;
            }
            set
            {
                this._emailAddress = value;
                this.RaisePropertyChanged("EmailAddress");
            }
        }

        public MagStripeReaderData MsrData
        {
            get { return this._msrData; }
            set { this._msrData = value; }
        }

        public bool EmailReceipt { get; set; }

        public Boolean PrintReceipt { get; set; }       

        public bool PreviousPanelRequested { get; set; }

        public Boolean SharePaymentRequested
        {
            get
            {
                return _sharePaymentRequested;
            }
            set
            {
                this._sharePaymentRequested = value;
                this.RaisePropertyChanged("SharePaymentRequested");
            }
        }

        public bool Complete { get; set; }         

        /// <summary>
        /// The comparison is by array reference, not content, and no change notice is raised.
        /// </summary>
        public byte[] SignatureBytes
        {
            get { return _signatureBytes; }
            set
            {
                if (value != this._signatureBytes)
                {
                    this._signatureBytes = value;
                }
            }
        }
        
        public decimal TipAmount
        {
            get
            {
                return this._tipAmount;
            }
            set
            {
                if (this._tipAmount != value)
                {
                    // Takes out the old tip before adding the new one: a base of 20.00 with tip
                    // 3.00 holds 23.00; setting the tip to 5.00 goes 23.00, then 20.00, then
                    // 25.00, and both TipAmount and TotalDue are announced.
                    this.TotalDue -= this._tipAmount;
                    this._tipAmount = value;
                    this.TotalDue += this._tipAmount;
                    RaisePropertyChanged("TipAmount");
                    RaisePropertyChanged("TotalDue");
                }
            }
        }
        /// <summary>
        /// Only the constructor and the TipAmount setter change this value.
        /// </summary>
        public decimal TotalDue { get; private set; }

        public bool SharePaymentActive
        {
            get
            {
                return _sharePaymentActive;
            }
            set
            {
                _sharePaymentActive = value;
                this.RaisePropertyChanged("SharePaymentActive");
            }
        }
    }
}
