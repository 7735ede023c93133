/*
 * View model for the tip panel. It keeps three linked values in step: tip percentage, tip amount
 * and the total to pay, all measured against the guest check in the OpsContext check session.
 * Setting any one through its property recomputes the other two directly into their backing
 * fields, refreshes their display text through the ConsumerPayText held in TransText, and copies
 * the tip to ActiveTransaction. ManualEntry routes a typed number to one of these setters
 * according to TipType, and the plus and minus commands step the percentage. OpsContext and
 * TransText must be set before any of these setters run.
 */
using System.Windows;
using System.Windows.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.ConsumerPay.Utility;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;


namespace Elmetor.Ops.ConsumerPay.ViewModels
{
    public class TipSelectorModel : ConsumerPayBase
    {
        public TipSelectorModel()
        {
        }

        public TipOption TipType { get; set; }


        private decimal _manualTip;
        public virtual decimal ManualEntry
        {
            get { return _manualTip; }
            set
            {
                // The typed value is stored even when the AfterTotal branch rejects it.
                _manualTip = value;
                if (TipType == TipOption.Percentage)
                {
                    // The cast to uint drops any fraction, so an entry of 15.7 sets 15 percent.
                    TipPercentage = (uint)_manualTip;
                }
                else if (TipType == TipOption.Amount)
                {
                    TipAmount = _manualTip;
                }
                else if (TipType == TipOption.AfterTotal)
                {
                    //Tip should be 0 or greater
                    if (_manualTip >= OpsContext.OpsProcessor.CheckSession.GuestCheck.TotalDue)
                    {
                        // A total equal to TotalDue is accepted and gives a zero tip. Anything
                        // lower shows the over-tender warning and leaves TotalAmount unchanged.
                        TotalAmount = _manualTip;
                    }
                    else
                    {
                        ConsumerPayText payText = TransText as ConsumerPayText;
                        OpsContext.OpsProcessor.ShowError(payText.OverTenderWarning);
                    }
                }
            }
        }

        /// <summary>
        /// Read from the base currency of the check session and passed to the rounding helpers.
        /// </summary>
        public int ScaleFactor
        {
            get
            {
                return OpsContext.OpsProcessor.CheckSession.CurrencyParm.BaseCurrency.ScaleFactor;
            }
        }
        /// <summary>
        /// When param.Round is set, rounds up to the configured five or ten step using ROUND_UP.
        /// Otherwise rounds to the base currency scale factor.
        /// </summary>
        private decimal RoundTip(decimal amount, DbCurrencyParameters param)
        {
            if (param.Round)
            {
                amount = CurrencyUtil.RoundCurrencyFiveOrTen(amount, ScaleFactor, param.RoundToSecondLeastSignificant, param.RoundToNearest0, MathUtils.RoundingType.ROUND_UP);
            }
            else
            {
                amount = CurrencyUtil.RoundCurrency(amount, ScaleFactor);
            }
            return amount;
        }

        private string _checkTotalText;
        public string CheckTotalText
        {
            get { return _checkTotalText; }
            set
            {
                _checkTotalText = value;
                RaisePropertyChanged("CheckTotalText");
            }
        }


        private decimal _totalAmount;
        public decimal TotalAmount
        {
            get { return _totalAmount; }
            set
            {
                _totalAmount = value;
                ConsumerPayText payText = TransText as ConsumerPayText;
                TotalDueText = payText.DisplayAmount(_totalAmount, true);
                _tipAmount = RoundTip((_totalAmount - OpsContext.OpsProcessor.CheckSession.GuestCheck.TotalDue), OpsContext.OpsProcessor.CheckSession.CurrencyParm);
                TotalTipText = payText.DisplayAmount(_tipAmount, true);
                if (ActiveTransaction != null) ActiveTransaction.TipAmount = _tipAmount;
                // The percentage base is SalesTotal plus Tax, not TotalDue. decimal.Round uses
                // banker's rounding by default. A zero SalesTotal plus Tax makes this division
                // throw.
                _tipPercentage = (ulong)decimal.Round(_tipAmount / (OpsContext.OpsProcessor.CheckSession.GuestCheck.SalesTotal + OpsContext.OpsProcessor.CheckSession.GuestCheck.Tax) * 100);
                TipPercentText = payText.GetTranslatedNumerals(_tipPercentage.ToString()) + payText.PercentSign;
            }
        }

        private string _totalDueText;
        public string TotalDueText
        {
            get { return _totalDueText; }
            set
            {
                _totalDueText = value;
                RaisePropertyChanged("TotalDueText");
            }
        }

        private decimal _tipAmount;
        public decimal TipAmount
        {
            get { return _tipAmount; }
            set
            {
                _tipAmount = value;
                ConsumerPayText payText = TransText as ConsumerPayText;
                TotalTipText = payText.DisplayAmount(_tipAmount, true);
                if (ActiveTransaction != null) ActiveTransaction.TipAmount = _tipAmount;
                // Here the tip is taken as entered, without rounding, and the total is TotalDue
                // plus the tip.
                _totalAmount = OpsContext.OpsProcessor.CheckSession.GuestCheck.TotalDue + _tipAmount;
                TotalDueText = payText.DisplayAmount(_totalAmount, true);
                _tipPercentage = (ulong)decimal.Round(_tipAmount / (OpsContext.OpsProcessor.CheckSession.GuestCheck.SalesTotal + OpsContext.OpsProcessor.CheckSession.GuestCheck.Tax) * 100);
                TipPercentText = payText.GetTranslatedNumerals(_tipPercentage.ToString()) + payText.PercentSign;
            }
        }

        private string _totalTipText;
        public string TotalTipText
        {
            get { return _totalTipText; }
            set
            {
                _totalTipText = value;
                RaisePropertyChanged("TotalTipText");
            }
        }

        private ulong _tipPercentage;
        public ulong TipPercentage
        {
            get { return _tipPercentage; }
            set
            {
                // For example, SalesTotal plus Tax of 40.00 at 15 percent gives 40.00 × 15 × 0.01
                // = 6.00 before rounding. The total is then TotalDue plus 6.00.
                _tipPercentage = value;
                ConsumerPayText payText = TransText as ConsumerPayText;
                //get and set new text
                TipPercentText = payText.GetTranslatedNumerals(_tipPercentage.ToString()) + payText.PercentSign;
                //update amount
                _tipAmount = RoundTip(((decimal)(OpsContext.OpsProcessor.CheckSession.GuestCheck.SalesTotal + OpsContext.OpsProcessor.CheckSession.GuestCheck.Tax) * _tipPercentage * (decimal)0.01), OpsContext.OpsProcessor.CheckSession.CurrencyParm);
                TotalTipText = payText.DisplayAmount(_tipAmount, true);
                // This reads the TipAmount getter, which returns the _tipAmount just computed. It
                // does not run the TipAmount setter.
                _totalAmount = OpsContext.OpsProcessor.CheckSession.GuestCheck.TotalDue + TipAmount;
                TotalDueText = payText.DisplayAmount(_totalAmount, true);
                if (ActiveTransaction != null) ActiveTransaction.TipAmount = TipAmount;
            }

        }

        private string _tipPercentText;
        public string TipPercentText
        {
            get { return _tipPercentText; }
            set
            {
                _tipPercentText = value;
                RaisePropertyChanged("TipPercentText");
            }
        }


        private ICommand _tipPlusPressed;
        public ICommand TipPlusPressed
        {
            get
            {
                if (_tipPlusPressed == null)
                {
                    _tipPlusPressed = new RelayCommand<object>(OnTipPlusPressed);
                }
                return _tipPlusPressed;
            }
        }
        /// <summary>
        /// Stops at 99. Each step goes through the TipPercentage setter, so the amount and total
        /// are recomputed.
        /// </summary>
        protected void OnTipPlusPressed(object o)
        {
            if (TipPercentage < 99)
            {
                TipPercentage++;
            }
        }
        private ICommand _tipMinusPressed;
        public ICommand TipMinusPressed
        {
            get
            {
                if (_tipMinusPressed == null)
                {
                    _tipMinusPressed = new RelayCommand<object>(OnTipMinusPressed);
                }
                return _tipMinusPressed;
            }
        }
        /// <summary>
        /// Stops at 0, so the unsigned percentage never wraps around.
        /// </summary>
        protected void OnTipMinusPressed(object o)
        {
            if (TipPercentage > 0)
            {
                TipPercentage--;
            }
        }
        /// <summary>
        /// Only stored and raised for binding. Nothing here reads it.
        /// </summary>
        private DbLanguageInformation _languageInfo;
        public DbLanguageInformation LanguageInfo
        {
            get { return _languageInfo; }
            set
            {
                _languageInfo = value;
                RaisePropertyChanged("LanguageInfo");
            }
        }
    }
}
