/*
 * Runs a guest-facing pay-at-the-table flow for the current check. It builds one view model per
 * screen (check review, tip, share, email, payment method, card swipe, room charge, signature,
 * next payment) and wires each one's ControlComplete event to a single handler, which picks the
 * next screen. Money is tracked as a list of ConsumerPayTransaction objects, one per payer, and
 * the first incomplete one is the active transaction handed to every view model. HandleCommand
 * maps terminal commands to page moves, number pads, button presses and card swipes. Payments go
 * out as Payment commands carrying a Hashtable of tender data, and the check display is rebuilt
 * from the sorted detail in left-to-right or right-to-left layout.
 */
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES;
using Elmetor.Ops;
using Elmetor.Ops.ConsumerPay;
using Elmetor.Ops.ConsumerPay.DataModels;
using Elmetor.Ops.ConsumerPay.Utility;
using Elmetor.Ops.ConsumerPay.ViewModels;
using Elmetor.Ops.Input;
using Elmetor.Ops.State;
using Elmetor.Payment;
using Elmetor.PosCore;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Transaction;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Input;
using ScreenTypes = Elmetor.Ops.ConsumerPay.ViewModels.ConsumerPayUIModel.ScreenTypes;

namespace Elmetor.Ops.Operations.Check
{
    /// <summary>
    /// Holds the screen flow state for one check. TotalDue is captured once in the constructor,
    /// while GetPaymentAmount reads the live check total, so the two can differ if the check is
    /// recalculated after launch.
    /// </summary>
    class ConsumerPayOperation : BaseOperations
    {
        /// <summary>
        /// Backing command for CloseForm; created on first read and reused afterwards.
        /// </summary>
        private System.Windows.Input.ICommand _closeForm;
        /// <summary>
        /// Command text values that HandleCommand routes to PageNavigation, which compares against
        /// them again to tell forward moves from backward ones.
        /// </summary>
        private const string NEXT_PAGE = "NextPage";
        private const string PREVIOUS_PAGE = "PreviousPage";
        /// <summary>
        /// Prefix stripped from the signature payload before base64 decoding in PageNavigation; a
        /// payload without it is decoded unchanged.
        /// </summary>
        private const string BASE64_PREIX = "data:image/png;base64,";
        /// <summary>
        /// Prepended to number pad text before Decimal.Parse so an empty entry still parses: "0" +
        /// "" gives 0, "0" + "15" gives 15 and "0" + ".5" gives 0.5.
        /// </summary>
        private const int ZERO_VAL = 0;
        private bool _prepareFinalCheckReview;
        /// <summary>
        /// Preset guest counts in button order; UpdateShareScreen uses ShareList[i] to label
        /// DisplayItems[i].
        /// </summary>
        private List<int> ShareList;
        /// <summary>
        /// Check total due read once at construction. It seeds the first transaction, the
        /// bill-before-tip text and the tip screen total, and does not follow later changes to the
        /// check.
        /// </summary>
        private decimal TotalDue;
        /// <summary>
        /// Screen that was showing when the on-demand check popup opened, so HideOnDemandCheck can
        /// return to it.
        /// </summary>
        private ScreenTypes CurrentScreen { get; set; }
        /// <summary>
        /// Display language in effect at launch; restored when an employee closes the flow while
        /// PATTBehavior is set.
        /// </summary>
        private int OpsOrigionalLanguage { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the check has been refreshed with the signed language.
        /// </summary>
        /// <value>
        /// <c>true</c> if the check has been refreshed, otherwise, <c>false</c>.
        /// </value>
        public bool IsCheckRefreshed { get; set; }

        /// <summary>
        /// Read straight from the shared ops context; UpdateCheckView removes tender and null
        /// entries from this same list, so other readers see the trimmed list afterwards.
        /// </summary>
        public SortedCheckDetail SortedDetail
        {
            get { return OP.OpsContext.SortedDetail; }
        }

        public CheckSession Check
        {
            get { return OP.CheckSession; }
        }

        /// <summary>
        /// Set true by InitializePATTFlow and cleared as soon as any signature page command
        /// arrives. It raises a change notification on every set, even when the value does not
        /// change.
        /// </summary>
        public bool PrepareFinalCheckReview
        {
            get
            {
                return _prepareFinalCheckReview;
            }
            private set
            {
                _prepareFinalCheckReview = value;
                OnPropertyChanged("PrepareFinalCheckReview");
            }
        }

        /// <summary>
        /// Index into _languages of the guest's chosen language; -1 selects nothing.
        /// </summary>
        private int _currentLangIndex = 0;
        public int CurrentLangIndex
        {
            get { return _currentLangIndex; }
            // The language only switches when the index is non-negative and names a language other
            // than the one TransText already uses. The switch then reloads language info for the
            // tip and share views and the input culture for room charge entry, and refreshes every
            // visible text through UpdateUILanguage. An index past the end of _languages throws.
            set
            {
                _currentLangIndex = value;
                if (_currentLangIndex >= 0 && TransText.LanguageId != _languages[_currentLangIndex].LangID)
                {
                    TransText.LanguageId = _languages[_currentLangIndex].LangID;
                    TipSelectorView.LanguageInfo = OpsContext.DataStore.ReadLanguageInformationByID(new LangID(TransText.LanguageId));
                    SharePaymentView.LanguageInfo = OpsContext.DataStore.ReadLanguageInformationByID(new LangID(TransText.LanguageId));
                    RoomChargePaymentView.InputMethod = this.OpsContext.OpsProcessor.GetLanguageCulture(TransText.LanguageId);
                    
                    this.UpdateUILanguage();
                }


            }
        }

        /// <summary>
        /// Row for the language picker: the numeric language id and the name shown to the guest.
        /// </summary>
        public class LanguageInfo
        {
            public LanguageInfo() { }
            public int LangID { get; set; }
            public string LangName { get; set; }
        }

        private ObservableCollection<LanguageInfo> _languages = new ObservableCollection<LanguageInfo>();
        public ObservableCollection<LanguageInfo> Languages
        {
            // Rebuilds the list from the data store on every read and skips languages whose
            // information record is missing, so each read returns freshly filled rows.
            get
            {
                _languages.Clear();
                List<DbLanguageProperty> ldblist = OpsContext.DataStore.ReadLanguageProperty();
                int i = 0;
                foreach (var langRec in ldblist)
                {
                    var langInfo = OpsContext.DataStore.ReadLanguageInformationByID(langRec.LangID);
                    if (langInfo != null)
                    {
                        LanguageInfo newListItem = new LanguageInfo();
                        // Names are read in the operator's current language, not the guest's, and
                        // cut at the first bracket: "English (US)" becomes "English " with the
                        // trailing space kept.
                        string name = langInfo.Name.GetText(this.OpsContext.OpsProcessor.CurrentLangId);
                        int bracketLocation = name.IndexOf('(');
                        if (bracketLocation != -1)
                        {
                            name = name.Substring(0, bracketLocation);
                        }

                        newListItem.LangName = name;
                        newListItem.LangID = langRec.LangID.Value;
                        _languages.Add(newListItem);

                        // Points CurrentLangIndex at the guest's language. Because that language
                        // already matches TransText, the setter does not start a UI refresh here.
                        if (newListItem.LangID == TransText.LanguageId)
                        {
                            CurrentLangIndex = _languages.Count - 1;
                        }
                    }
                    i++;
                }
                return _languages;
            }
            set
            {
                _languages = value;
            }
        }

        private List<ConsumerPayTransaction> _transactionList = new List<ConsumerPayTransaction>();

        /// <summary>
        /// Builds every screen model, wires them together and creates one transaction for the full
        /// total. Any exception during setup is logged and shown as a tender load error instead of
        /// propagating, so the operation can be left only partly built.
        /// </summary>
        public ConsumerPayOperation(OpsProcessor OP, bool tipEnable, uint tipPercent, bool shareEnabled, System.Collections.Generic.List<int> shareList, bool demoPay, List<ConsumerTenderMedia> paymentMethodList)
        {
            try
            {
                OpsProcessor = OP;
                this.TotalDue = OP.CheckSession.GuestCheck.TotalDue;
                this.OpsOrigionalLanguage = OP.CurrentLangId;

                this.TippingActive = tipEnable;

                this.ShareList = shareList;

                TransText = new ConsumerPayText(OP);

                string totalBeforeTip = TransText.BillBeforeTip + TransText.DisplayAmount(TotalDue, true);

                MessageView = new MessageModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext,

                    DisplayMessage = TransText.TranslatableTitle
                };

                // One share button per configured guest count, followed by a GuestCount 0 item
                // that serves as the manual-entry button. UpdateShareScreen reads that item at
                // index 3, which lines up when three counts are configured.
                List<DisplayItem> displayItems = new List<DisplayItem>();
                foreach (int share in shareList)
                {
                    SharePaymentItem dispItem = new SharePaymentItem(this.OpsContext.ConvertToBaseCurrencyString, TransText)
                    {
                        GuestCount = share

                    };
                    displayItems.Add(dispItem);
                }
                displayItems.Add(new SharePaymentItem(this.OpsContext.ConvertToBaseCurrencyString, TransText)
                {
                    GuestCount = 0
                });

                CheckDetailAreaView = new ReviewModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext,
                    TippingActive = tipEnable,
                    ShowShareButton = shareEnabled
                };

                ConsumerPayView = new ConsumerPayUIModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext,
                    ShowShareButton = shareEnabled
                };
                ConsumerPayView.ReviewVisible = true;

                // With tipping off, the tip selector starts at zero percent, so GetTipAmount adds
                // nothing to payment totals.
                uint tipSeed = tipEnable ? tipPercent : 0;

                TipSelectorView = new TipSelectorModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext,
                    TipPercentage = tipSeed,
                    ShowShareButton = shareEnabled

                };
                TipSelectorView.LanguageInfo = OpsContext.DataStore.ReadLanguageInformationByID(new LangID(TransText.LanguageId));

                SharePaymentView = new SharePaymentModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext,
                    DisplayItems = displayItems
                };

                SharePaymentView.LanguageInfo = OpsContext.DataStore.ReadLanguageInformationByID(new LangID(TransText.LanguageId));

                SelectPaymentView = new SelectPaymentMethodModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext
                };

                SwipeCardView = new SwipeCardModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext,
                    DemoPay = demoPay,
                    InstructionText = TransText.SwipeCard
                };

                SignatureCaptureView = new SignatureCaptureModel
                    {
                        TransText = TransText,
                        OpsContext = OP.OpsContext
                    };

                EmailRequestView = new EmailRequestModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext
                };

                NextPaymentView = new NextPaymentModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext
                };

                RoomChargePaymentView = new RoomChargeModel
                {
                    TransText = TransText,
                    OpsContext = OP.OpsContext
                };
                RoomChargePaymentView.InputMethod = this.OpsContext.OpsProcessor.GetLanguageCulture(TransText.LanguageId);
                
                // Every panel reports completion through the same handler, which routes on the
                // model's runtime type. A new panel needs both a subscription here and a branch in
                // OnControlComplete.
                CheckDetailAreaView.ControlComplete += OnControlComplete;
                TipSelectorView.ControlComplete += OnControlComplete;
                SharePaymentView.ControlComplete += OnControlComplete;
                EmailRequestView.ControlComplete += OnControlComplete;
                SignatureCaptureView.ControlComplete += OnControlComplete;
                SwipeCardView.ControlComplete += OnControlComplete;
                NextPaymentView.ControlComplete += OnControlComplete;
                SelectPaymentView.ControlComplete += OnControlComplete;
                RoomChargePaymentView.ControlComplete += OnControlComplete;

                //Biuld the list for payment methods
                SelectPaymentView.PaymentItems.Clear();
                // paymentMethodList must hold at least five entries. Items 0 to 4 become the
                // buttons that the TenderMedia1 to TenderMedia5 commands press; fewer entries
                // throw and land in the catch below.
                for (int i = 0; i < 5; i++)
                {
                    PaymentItem tmp = new PaymentItem();
                    tmp.PaymentType = paymentMethodList[i].PayMethod;
                    tmp.PaymentCommand = paymentMethodList[i].CommandText;
                    tmp.Enabled = paymentMethodList[i].IsEnabled;
                    tmp.Selected = false;
                    SelectPaymentView.PaymentItems.Add(tmp);
                }

                UpdateCheckView();
                // Keeps the check display in step with recalculated totals;
                // CloseConsumerPayOperation removes this handler when an employee closes the flow.
                OP.CheckSession.TotalsWereCalculated += ConsumerPayOperation_TotalsUpdated;

                // Starts with a single payer owing the whole snapshot total; choosing a share
                // later replaces this list.
                _transactionList.Add(new ConsumerPayTransaction(TotalDue)
                {
                    PaymentAmount = TotalDue,
                });


                // The tip is taken from the tip selector only when tipping is enabled; otherwise
                // the transaction carries a zero tip.
                if (ActiveTransaction != null)
                {
                    ActiveTransaction.TipAmount = tipEnable ? GetTipAmount() : decimal.Zero;
                }

                // Hands the new active transaction to all panels before the first screen is used.
                SetActiveTransaction();


            }
            catch (Exception ex)
            {
                LogUtils.LogException("An exception occured while launching the PATT: ", ex, EGateway.ErrorCode.Exception);
                OP.ShowError(String.Format(OP.GetOpsText(OpsText.EErrorIds.TenderLoadError), ex.Message));
            }
        }

        /// <summary>
        /// Returns the first transaction not yet marked Complete, or null when every entry is
        /// complete or the list is empty. Marking one complete moves the active transaction to the
        /// next payer: with three shares, completing the first makes the second active.
        /// </summary>
        public ConsumerPayTransaction ActiveTransaction
        {
            get
            {
                return (this._transactionList.Count() > 0) ? this._transactionList.FirstOrDefault(t => t.Complete == false) : null;
            }
        }

        public MessageModel MessageView { get; set; }

        public ReviewModel CheckDetailAreaView { get; set; }

        public ConsumerPayUIModel ConsumerPayView { get; set; }

        public SelectPaymentMethodModel SelectPaymentView { get; set; }

        public TipSelectorModel TipSelectorView { get; set; }

        public SwipeCardModel SwipeCardView { get; set; }

        public NextPaymentModel NextPaymentView { get; set; }

        public SignatureCaptureModel SignatureCaptureView { get; set; }

        public EmailRequestModel EmailRequestView { get; set; }

        public SharePaymentModel SharePaymentView { get; set; }

        public RoomChargeModel RoomChargePaymentView { get; set; }

        public string CheckDisplayName { get; set; }

        private int TipType { get; set; }

        /// <summary>
        /// Bound close command; runs the same employee-checked close as the Close ops command.
        /// </summary>
        public ICommand CloseForm
        {
            get
            {
                if (_closeForm == null)
                {
                    _closeForm = new RelayCommand(CloseConsumerPayOperation);
                }

                return _closeForm;
            }
        }

        /// <summary>
        /// Closing needs an employee id. The entered number is looked up first as an alternate id
        /// and then as a regular id, and nothing happens if the prompt is cancelled or no employee
        /// matches. On success the method detaches the totals handler, restores the launch language
        /// when PATTBehavior was on, and closes the page.
        /// </summary>
        protected void CloseConsumerPayOperation()
        {
            try
            {
                EmployeeIDNumberRequest request = new EmployeeIDNumberRequest();
                request.Init(OP.Text, OpsText.ETitlesIds.EmployeeIDEntry, OpsText.EPromptsIds.EmployeeIDEntry);
                if (OP.RunRequest(request))
                {
                    DbEmployee employee = DS.ReadEmployeeByAlternateIdNumber((int)request.Value);
                    if (employee == null)
                    {
                        employee = DS.ReadEmployeeByIdNumber(request.Value);
                    }

                    if (employee != null)
                    {
                        //Clean up our event handler when closing
                        if (OP.CheckSession != null)
                        {
                            OP.CheckSession.TotalsWereCalculated -= ConsumerPayOperation_TotalsUpdated;
                        }

                        // PATTBehavior is cleared before SetLanguage so the language change takes
                        // the non-PATT path, which raises the check and language notifications.
                        if (OP.PATTBehavior)
                        {
                            OP.PATTBehavior = false;
                            this.SetLanguage(this.OpsOrigionalLanguage);
                        }

                        ClosePage();
                    }
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogException("An exception occured while executing command (OpsCommandType.Close) : ", ex, EGateway.ErrorCode.Exception);
                OP.ShowError(String.Format(OP.Text.GetString(OpsText.EErrorIds.CouldNotProceed),
                                           ex.Message));
            }
        }

        public override string SystemTemplate
        {
            get
            {
                return "ConsumerPay.Controls.ConsumerPayUI";
            }
        }

        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EConsumerPayIds.ConsumerPayText);
            }
        }

        public ConsumerPayText TransText { get; set; }

        /// <summary>
        /// Every panel shares the same active transaction instance. This must run whenever the list
        /// is replaced or an entry completes; otherwise panels keep a reference to the old
        /// transaction. It also raises AmountPaid.
        /// </summary>
        private void SetActiveTransaction()
        {
            this.CheckDetailAreaView.ActiveTransaction = this.ActiveTransaction;
            this.TipSelectorView.ActiveTransaction = this.ActiveTransaction;
            this.EmailRequestView.ActiveTransaction = this.ActiveTransaction;
            this.SelectPaymentView.ActiveTransaction = this.ActiveTransaction;
            SignatureCaptureView.ActiveTransaction = this.ActiveTransaction;
            SwipeCardView.ActiveTransaction = this.ActiveTransaction;
            SharePaymentView.ActiveTransaction = this.ActiveTransaction;
            NextPaymentView.ActiveTransaction = this.ActiveTransaction;
            RoomChargePaymentView.ActiveTransaction = this.ActiveTransaction;
            this.OnPropertyChanged("AmountPaid");
        }

        /// <summary>
        /// Summarises completed payments for the next-payment screen. For example, if a 30.00 check
        /// splits into three 10.00 shares and one is paid, the count is 1 and the paid text is
        /// 10.00 in base currency.
        /// </summary>
        private void SetNextPaymentScreen()
        {
            decimal paid = _transactionList.Where(t => t.Complete).Sum(Transaction => Transaction.TotalDue);

            int ptCount = _transactionList.Where(t => t.Complete).Count();
            string temp = this.OpsContext.ConvertToBaseCurrencyString(paid);
            NextPaymentView.FormatPaidDescriptor(ptCount, temp);

        }

        /// <summary>
        /// Gets the tender total payment amount ( check total + tip).
        /// </summary>
        /// <returns>the total payment amount</returns>
        public decimal GetPaymentAmount()
        {
            // Reads the check's current total rather than the TotalDue snapshot, so a
            // recalculation after launch shows up here but not in the snapshot-based texts.
            return OP.CheckSession.GuestCheck.TotalDue + this.GetTipAmount();
        }

        /// <summary>
        /// The tip always comes from the tip selector's current amount, not from any transaction's
        /// stored tip.
        /// </summary>
        private decimal GetTipAmount()
        {
            return TipSelectorView.TipAmount;
        }

        /// <summary>
        /// Central screen router. Each panel reports its transaction when it completes. The panel
        /// type, together with the transaction's PreviousPanelRequested and SharePaymentRequested
        /// flags, picks the next screen and the header and bill texts shown with it. Back moves
        /// clear PreviousPanelRequested after use, so the next completion is read as forward.
        /// </summary>
        private void OnControlComplete(ConsumerPayTransaction trans, ConsumerPayBase controlModel)
        {
            if (trans != ActiveTransaction)
            {
                //this should never happen
                throw new Exception(OP.Text.GetString(OpsText.EErrorIds.ControlComplete));
            }

            // After check review, the flow goes to the tip screen when tipping is on, otherwise
            // straight on to share or email.
            if (controlModel is ReviewModel)
            {
                OptionallyNavigateToTipScreen();
            }
            else if (controlModel is TipSelectorModel && !(controlModel is SharePaymentModel))
            {
                // The SharePaymentModel exclusion above keeps share completions out of this tip
                // branch, should that model also be a TipSelectorModel; the next branch handles
                // them. Back from tip returns to the check review with the title restored and an
                // empty bill line.
                if (trans.PreviousPanelRequested)
                {
                    this.MessageView.DisplayMessage = this.TransText.TranslatableTitle;
                    this.MessageView.BillMessage = "";
                    ConsumerPayView.SetCheckReviewVisible(null);
                    trans.PreviousPanelRequested = false;
                }
                else if (trans.SharePaymentRequested)
                {
                    // The share total shows the check plus the tip chosen so far.
                    this.SharePaymentView.TotalDueText = this.TransText.DisplayAmount(this.GetPaymentAmount(), true);
                    this.DisplayShareScreen();
                }
                else
                {
                    MessageView.DisplayMessage = TransText.EmailScreenHeader;
                    MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                    ConsumerPayView.ShowEmailOrReceipt(null);
                }
            }
            else if (controlModel is SharePaymentModel)
            {
                // Back from share discards any split. The list is reset to one transaction for the
                // snapshot total with the current tip, the share selection is cleared, and every
                // panel gets the new active transaction. OptionallyNavigateToTipScreen runs before
                // the flags are cleared, so with tipping off it still sees PreviousPanelRequested
                // and returns to the check review.
                if (trans.PreviousPanelRequested)//Back
                {
                    TipSelectorView.TotalDueText = TransText.DisplayAmount(this.GetPaymentAmount(), true);
                    this.OptionallyNavigateToTipScreen();
                    trans.PreviousPanelRequested = false;
                    trans.SharePaymentRequested = false;
                    this.SharePaymentView.SelectedItem = null;

                    _transactionList.Clear();

                    this._transactionList.Add(new ConsumerPayTransaction(TotalDue)
                    {
                        PaymentAmount = TotalDue,
                    });

                    if (this.ActiveTransaction != null)
                    {
                        this.ActiveTransaction.TipAmount = this.TippingActive ? this.GetTipAmount() : decimal.Zero;
                    }

                    this.SetActiveTransaction();
                }
                else//Set up the array for multiple transaction tendering and move to email
                {
                    // The typed email address is read before the list is replaced and written back
                    // afterwards, so it survives SetActiveTransaction handing the email view a new
                    // transaction.
                    string email = EmailRequestView.EmailAddress;
                    // Replaces the list with one transaction per guest for the selected count; the
                    // bill line then shows the first share, not the whole check.
                    SeedTheTransactionListWithShareAmounts();
                    MessageView.DisplayMessage = TransText.EmailScreenHeader;
                    MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                    ConsumerPayView.ShowEmailOrReceipt(null);
                    EmailRequestView.EmailAddress = email;
                }

            }
            else if (controlModel is EmailRequestModel && ActiveTransaction.MsrData == null)
            {
                // from the email screen we should see a back or next
                if (trans.PreviousPanelRequested)
                {
                    // Back from email returns to the share screen when the guest is splitting.
                    // Otherwise it goes to tip, or, with tipping off, to the check review, because
                    // PreviousPanelRequested is still set at that point. Email completions are
                    // handled only while the active transaction has no card data.
                    if (trans.SharePaymentRequested)
                    {
                        DisplayShareScreen();
                    }
                    else
                    {
                        this.OptionallyNavigateToTipScreen();
                    }
                    trans.PreviousPanelRequested = false;
                }
                else
                {
                    // Demo mode skips method selection by selecting a fixed PremTender item
                    // carrying the demo credit command.
                    if (SwipeCardView.DemoPay)
                    {
                        PaymentItem demo = new PaymentItem();
                        demo.PaymentType = ConsumerPayType.PremTender;
                        demo.PaymentCommand = "CreditDebit:Demo CreditAuthAndPay";
                        SelectPaymentView.SelectedItem = demo;
                    }
                    else if (SelectPaymentView.IsPaymentMethodVisible)
                    {
                        // The selection is cleared so the guest has to pick a method again on this
                        // screen.
                        ConsumerPayView.ShowPaymentMethod(null);
                        MessageView.DisplayMessage = TransText.PayMethodPrompt;
                        MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                        SelectPaymentView.SelectedItem = null;
                    }
                    else
                    {
                        // With the selection screen hidden, the first enabled method is used;
                        // First throws if no method is enabled.
                        SelectPaymentView.SelectedItem = SelectPaymentView.PaymentItems.First(x => x.Enabled);
                    }
                }
            }
            else if (controlModel is SelectPaymentMethodModel)
            {
                if (trans.PreviousPanelRequested) // Back from payment selection to the email screen
                {
                    MessageView.DisplayMessage = TransText.EmailScreenHeader;
                    MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                    ConsumerPayView.ShowEmailOrReceipt(null);
                    trans.PreviousPanelRequested = false;
                }
                else
                {
                    // Forward from method selection opens card swipe or room charge entry,
                    // depending on the selected type.
                    this.GoToPaymentScreen();
                }
            }
            else if (controlModel is SwipeCardModel)
            {
                //From here there are no previous screens, and next goes to signature capture
                MessageView.DisplayMessage = TransText.Signature;
                // After a swipe the signature screen follows, with the active transaction's total
                // as the bill line.
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                ConsumerPayView.ShowSign(null);
            }
            else if (controlModel is RoomChargeModel)
            {
                if (trans.PreviousPanelRequested)
                {
                    if (SelectPaymentView.IsPaymentMethodVisible) //payment methods are shown, go back to the payment method selection
                    {
                        ConsumerPayView.ShowPaymentMethod(null);
                        MessageView.DisplayMessage = TransText.PayMethodPrompt;
                        MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                        SelectPaymentView.SelectedItem = null;
                    }
                    else
                    {
                        // With the method screen hidden, back from room charge returns to email.
                        MessageView.DisplayMessage = TransText.EmailScreenHeader;
                        MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                        ConsumerPayView.ShowEmailOrReceipt(null);
                    }

                    trans.PreviousPanelRequested = false;
                }
                else
                {
                    //Move to signature capture on next.  No previous screens.
                    MessageView.DisplayMessage = TransText.Signature;
                    MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                    ConsumerPayView.ShowSign(null);
                }
            }
            else if (controlModel is SignatureCaptureModel)
            {
                // The processing message is set before the payment call so the guest sees it while
                // the tender runs.
                MessageView.DisplayMessage = TransText.Processing;
                OnPropertyChanged("DisplayMessage");

                //Send the active transaction to the tender command
                ConsumerPayType selectedTender = SelectPaymentView.SelectedItem.PaymentType;
                // && binds tighter than ||, so only the processor matching the selected tender
                // runs. Any other tender type, or a failed call, goes to the else branch.
                if ((selectedTender == ConsumerPayType.PremTender && ProcessCreditCardTransaction()) ||
                     selectedTender == ConsumerPayType.RoomCharge && ProcessRoomCharge())
                {
                    // Marking complete moves ActiveTransaction to the next incomplete payer, so
                    // the null check below means every share is paid.
                    ActiveTransaction.Complete = true;


                    if (ActiveTransaction == null)
                    {
                        //We;re DONE!
                        MessageView.DisplayMessage = TransText.PaymentComplete;
                        MessageView.BillMessage = "";
                        this.CheckDetailAreaView.Paid = true;
                        ConsumerPayView.SetCheckReviewVisible(null);
                    }
                    else
                    {
                        // More shares remain: panels get the next payer, every transaction is
                        // flagged share-active, and the next-payment screen shows the count and
                        // amount paid so far.
                        this.SetActiveTransaction();
                        _transactionList.ForEach(t => t.SharePaymentActive = true);
                        MessageView.DisplayMessage = "";
                        MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                        SetNextPaymentScreen();
                        ConsumerPayView.ShowPayNext(null);
                    }

                    // Runs on both outcomes above; it only changes the display once the check is
                    // marked paid.
                    UpdateCheckTotalWithTip();
                }
                else
                {
                    //Clean the sig   
                    ActiveTransaction.SignatureBytes = new byte[0];
                    // After a failed payment the signature is cleared, and the guest returns to
                    // swipe or room charge entry for the same transaction.
                    GoToPaymentScreen();
                }
            }
            else if (controlModel is NextPaymentModel)
            {
                // The next payer starts again at the email screen, with the bill showing that
                // payer's share.
                MessageView.DisplayMessage = TransText.EmailScreenHeader;
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                ConsumerPayView.ShowEmailOrReceipt(null);//No back button on transaction 2
            }
        }

        /// <summary>
        /// Recomputes every possible split from the live check and tip before the share screen is
        /// shown, then relabels the preset buttons.
        /// </summary>
        private void DisplayShareScreen()
        {
            MessageView.DisplayMessage = TransText.SharePrompt;
            MessageView.BillMessage = "";
            this.SharePaymentView.TotalDueText = TransText.DisplayAmount(this.GetPaymentAmount(), true);
            SetShareAmountsForShareModel();
            ConsumerPayView.ShowShare(null);
            this.UpdateShareScreen();
        }

        /// <summary>
        /// Without tipping, this picks the screen the tip step would have led to. A back move goes
        /// to the check review; a forward move goes to share or email, depending on the active
        /// transaction's flags.
        /// </summary>
        private void OptionallyNavigateToTipScreen()
        {
            if (TippingActive)
            {
                ConsumerPayView.ShowTip(null);
                MessageView.DisplayMessage = TransText.SelectTip;
                MessageView.BillMessage = TransText.BillBeforeTip + TransText.DisplayAmount(TotalDue, true);
                // The tip screen total is the current tip on top of the snapshot: a 40.00 check
                // with a 6.00 tip shows 46.00.
                TipSelectorView.TotalAmount = TipSelectorView.TipAmount + TotalDue;
            }
            else
            {
                if (ActiveTransaction.PreviousPanelRequested)//We came from old back button, take the check review back
                {
                    MessageView.DisplayMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(this.GetPaymentAmount(), true);
                    MessageView.BillMessage = "";
                    ConsumerPayView.SetCheckReviewVisible(null);
                }
                else //take to share/email
                {
                    if (ActiveTransaction.SharePaymentRequested)
                    {
                        DisplayShareScreen();
                    }
                    else
                    {
                        MessageView.DisplayMessage = TransText.EmailScreenHeader;
                        MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                        ConsumerPayView.ShowEmailOrReceipt(null);
                    }
                }
            }
        }

        /// <summary>
        /// Dispatches terminal commands. Close runs the employee-checked close, operation commands
        /// are matched by their text, and card reader data is acted on only on the swipe screen.
        /// Unknown operation text shows an error and returns Cancelled; every other path returns
        /// Success, including ones whose exception was caught and shown.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.Close:
                    CloseConsumerPayOperation();
                    break;
                case OpsCommandType.OperationCommand:
                    try
                    {
                        string tmpStr;
                        switch (command.Text)
                        {
                            case "Language":
                                if (string.IsNullOrEmpty(command.Data.ToString()))
                                {
                                    throw new ArgumentException("Language argument is null or empty.");
                                }

                                // The language data text is split on '-' and its leading part
                                // parsed as the id, so "3-en" gives 3. Non-numeric text throws,
                                // and the catch below reports it.
                                int langRes = Int32.Parse(command.Data.ToString().Trim().Split('-')[0].Trim());
                                this.SetLanguage(langRes);
                                break;
                            case PREVIOUS_PAGE:
                                PageNavigation(command);
                                break;
                            case NEXT_PAGE:
                                PageNavigation(command);
                                break;
                            case "ShowCheck":
                                ShowOnDemandCheck();
                                break;
                            case "HideCheck":
                                HideOnDemandCheck();
                                break;
                            case "TipByPercent":
                                // Percent entry takes up to two digits. An empty entry passes
                                // IsValidAmount and sets a 0 percent tip; a cancelled pad returns
                                // null and leaves the tip unchanged.
                                tmpStr = PopupNumberPad(RequestEntryType.Numeric, 2);
                                if (IsValidAmount(tmpStr))
                                {
                                    this.TipSelectorView.TipType = TipOption.Percent;
                                    this.TipSelectorView.ManualEntry = Decimal.Parse(ZERO_VAL + tmpStr.Trim());//Can only be postive
                                }
                                break;
                            case "TipByAmount":
                                // Amount entries allow twelve characters in decimal mode; the same
                                // empty and cancelled rules apply.
                                tmpStr = PopupNumberPad(RequestEntryType.Decimal, 12);
                                if (IsValidAmount(tmpStr))
                                {
                                    this.TipSelectorView.TipType = TipOption.Amount;
                                    this.TipSelectorView.ManualEntry = Decimal.Parse(ZERO_VAL + tmpStr.Trim());
                                }
                                break;
                            case "TipByTotalAmount":
                                tmpStr = PopupNumberPad(RequestEntryType.Decimal, 12);
                                if (IsValidAmount(tmpStr))
                                {
                                    this.TipSelectorView.TipType = TipOption.TotalAmount;
                                    this.TipSelectorView.ManualEntry = Decimal.Parse(ZERO_VAL + tmpStr.Trim());
                                }
                                break;
                            case "TipPectUp":
                                this.ExecuteCommand(this.TipSelectorView.TipPlusPressed);
                                break;
                            case "TipPectDown":
                                this.ExecuteCommand(this.TipSelectorView.TipMinusPressed);
                                break;
                            case "PaymentShareManual":
                                // Manual guest count, limited to as many digits as the share view
                                // allows.
                                tmpStr = PopupNumberPad(RequestEntryType.Numeric, this.SharePaymentView.NumDigits);
                                if (IsValidAmount(tmpStr))
                                {
                                    decimal share = Decimal.Parse(ZERO_VAL + tmpStr.Trim());
                                    this.SharePaymentView.ManualEntry = share;
                                }
                                break;
                            case "PaymentShareConfig1":
                                // Preset share buttons 1 to 3 press DisplayItems 0 to 2, the items
                                // built from ShareList in the constructor.
                                this.ExecuteCommand(this.SharePaymentView.DisplayItemPressed, this.SharePaymentView.DisplayItems[0]);
                                break;
                            case "PaymentShareConfig2":
                                this.ExecuteCommand(this.SharePaymentView.DisplayItemPressed, this.SharePaymentView.DisplayItems[1]);
                                break;
                            case "PaymentShareConfig3":
                                this.ExecuteCommand(this.SharePaymentView.DisplayItemPressed, this.SharePaymentView.DisplayItems[2]);
                                break;
                            case "PaymentShareToggle":
                                this.ExecuteCommand(this.TipSelectorView.SharePayment);
                                break;
                            case "TenderMedia1":
                                // TenderMedia1 to TenderMedia5 press PaymentItems 0 to 4 as built
                                // from paymentMethodList. ExecuteCommand skips a press silently
                                // when CanExecute is false.
                                this.ExecuteCommand(this.SelectPaymentView.PaymentItemPressed, this.SelectPaymentView.PaymentItems[0]);
                                break;
                            case "TenderMedia2":
                                this.ExecuteCommand(this.SelectPaymentView.PaymentItemPressed, this.SelectPaymentView.PaymentItems[1]);
                                break;
                            case "TenderMedia3":
                                this.ExecuteCommand(this.SelectPaymentView.PaymentItemPressed, this.SelectPaymentView.PaymentItems[2]);
                                break;
                            case "TenderMedia4":
                                this.ExecuteCommand(this.SelectPaymentView.PaymentItemPressed, this.SelectPaymentView.PaymentItems[3]);
                                break;
                            case "TenderMedia5":
                                this.ExecuteCommand(this.SelectPaymentView.PaymentItemPressed, this.SelectPaymentView.PaymentItems[4]);
                                break;
                            case "PayByDemoCard":
                                this.ExecuteCommand(this.SwipeCardView.PretendCardSwipe);
                                System.Threading.Thread.Sleep(350);
                                break;
                            default:
                                OP.ShowError(String.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.CommandWrongForPaymentMethod), command.Text));
                                return CommandResult.Cancelled;
                        }

                        // Raised with the command text as the property name after every handled
                        // case, so views bound to that name refresh.
                        this.OnPropertyChanged(command.Text);
                    }
                    catch (Exception ex)
                    {
                        LogUtils.LogException("An exception occured while executing command (" + command.Text + ") : ", ex, EGateway.ErrorCode.Exception);
                        OP.ShowError(String.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.ProcessingError),
                                                   ex.Message));
                    }
                    break;
                case OpsCommandType.MagCard:
                    try
                    {
                        bool busy = false;
                        // Card data is ignored unless the swipe screen is visible, so a swipe at
                        // any other point changes nothing.
                        if (ConsumerPayView.SwipeVisible)
                        {
                            if (command.Data is Elmetor.PosCore.Common.Classes.MagStripeReaderData)
                            {
                                var data = command.Data as Elmetor.PosCore.Common.Classes.MagStripeReaderData;
                                if (data != null && this.ActiveTransaction != null)
                                {
                                    // The swipe is accepted when either masked or raw track 2 data
                                    // is present. The card data is stored on the active
                                    // transaction and the flow moves to signature.
                                    if (data.TRK2MaskedData.Any() || (data.Track2Data != null))
                                    {
                                        this.ActiveTransaction.MsrData = data;
                                        ConsumerPayView.ShowSign(null); //Go to next screen
                                        this.MessageView.DisplayMessage = TransText.Signature;
                                        OnPropertyChanged("MagCard");
                                    }
                                    else
                                    {
                                        busy = true;
                                    }
                                }
                                else
                                {
                                    busy = true;
                                }
                            }
                            else if (command.Data is MagStripeReaderError)
                            {
                                busy = true;
                                if ((command.Data as MagStripeReaderError).IsFailedSwipe())
                                {
                                    OP.ShowError(OpsText.EErrorIds.FailedSwipe);
                                }
                                else
                                {
                                    OP.ShowError(OpsText.EErrorIds.InvalidCardData);
                                }
                            }//If we get any other response from the scanner just try again

                            // After a rejected or unreadable swipe the pin pad listener is
                            // restarted so the guest can swipe again; in demo mode nothing is
                            // restarted.
                            if (busy && !SwipeCardView.DemoPay)
                            {
                                OP.StartListeningForSpecialPinPadIfInstalled();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogUtils.LogException("An exception occured while executing command (OpsCommandType.MagCard) : ", ex, EGateway.ErrorCode.Exception);
                        OP.ShowError(String.Format(OP.Text.GetString(OpsText.ECommandErrorsIds.ParseError),
                                                   ex.Message));
                    }
                    break;
                case OpsCommandType.DialogOk:
                default:
                    break;
            }
            return CommandResult.Success;
        }

        public override void Init()
        {
            base.Init();
        }

        public bool TippingActive { get; set; }

        /// <summary>
        /// Sends a swiped-card payment for the active transaction, or returns false without sending
        /// when there is no active transaction or no card data. During the call the instruction
        /// text shows processing, and the finally block resets it to the swipe prompt whatever the
        /// outcome.
        /// </summary>
        private bool ProcessCreditCardTransaction()
        {
            try
            {
                this.SwipeCardView.InstructionText = this.TransText.Processing;
                if (this.ActiveTransaction != null && this.ActiveTransaction.MsrData != null)
                {
                    // Email receipts accumulate in the check session as a comma-terminated list,
                    // so an existing "first," plus "second" gives "first,second,". An address is
                    // added only when the guest did not ask for a printed receipt.
                    if (!ActiveTransaction.PrintReceipt && (!string.IsNullOrEmpty(ActiveTransaction.EmailAddress)))
                    {
                        string emails = OP.CheckSession.StateDonkey[CheckSession.Keys.EmailAddresses];
                        emails += ActiveTransaction.EmailAddress + ",";
                        OP.CheckSession.StateDonkey[CheckSession.Keys.EmailAddresses] = emails;
                    }

                    // Flags the session so check and voucher printing are skipped for this
                    // payment.
                    OP.CheckSession.StateDonkey[CheckSession.Keys.SkipCheckPrinting] = "1";
                    OP.CheckSession.StateDonkey[CheckSession.Keys.SkipVoucherPrinting] = "1";

                    // Tender details travel by string key in this Hashtable. The amounts are the
                    // active transaction's own payment and tip, so a split payment sends only that
                    // payer's share.
                    Hashtable hashData = new Hashtable();
                    hashData.Add("AccountNumberEntry", AccountNumberEntryMethod.Swiped);
                    hashData.Add("PayCommand", Elmetor.Payment.PayableCCDebit.ECommand.CreditAuthAndPay);
                    hashData.Add("TenderedAmount", this.ActiveTransaction.PaymentAmount);
                    hashData.Add("TipAmount", this.ActiveTransaction.TipAmount);
                    hashData.Add("PromptForChargeTip", false);
                    hashData.Add("CheckTipAmountZero", false);
                    hashData.Add("IsMagCardDataEncryptedData", OP.TransactionState.UwsDef.TurnMSREncryptionOn);
                    hashData.Add("IAcceptsData.SetData", this.ActiveTransaction.MsrData);
                    hashData.Add("SignatureImage", this.ActiveTransaction.SignatureBytes);
                    hashData.Add("EmailAddress", this.ActiveTransaction.EmailAddress);
                    hashData.Add("PaTTLangID", this.TransText.LanguageId);

                    OpsCommand tenderCommand = new OpsCommand(OpsCommandType.Payment);
                    tenderCommand.Arguments = this.ActiveTransaction.PaymentCommand;
                    tenderCommand.Data = hashData;

                    // A failed result is shown to the guest and returned as false, which makes
                    // OnControlComplete clear the signature and reopen the payment screen.
                    CommandResult cr = OP.ProcessCommandPriorProcessor(tenderCommand);
                    if (!cr.IsSuccess)
                    {

                        OP.ShowError(cr);
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            finally
            {
                this.SwipeCardView.InstructionText = this.TransText.SwipeCard;
            }
        }
        /// <summary>
        /// Room charge counterpart of the card payment. It sends the room number and guest last
        /// name from the room charge view, plus the signature, amounts and email of the active
        /// transaction, and returns false after showing the error when the command fails.
        /// </summary>
        private bool ProcessRoomCharge()
        {
            OpsCommand tenderCommand = new OpsCommand(OpsCommandType.Payment);
            tenderCommand.Arguments = this.ActiveTransaction.PaymentCommand;
            Hashtable hashData = new Hashtable();
            hashData.Add("RoomNumber", this.RoomChargePaymentView.RoomNumber);
            hashData.Add("GuestName", this.RoomChargePaymentView.LastName);
            hashData.Add("SignatureImage", this.ActiveTransaction.SignatureBytes);
            hashData.Add("TenderedAmount", this.ActiveTransaction.PaymentAmount);
            hashData.Add("TipAmount", this.ActiveTransaction.TipAmount);
            hashData.Add("EmailAddress", this.ActiveTransaction.EmailAddress);
            hashData.Add("PaTTLangID", this.TransText.LanguageId);

            tenderCommand.Data = hashData;
            CommandResult cr = OP.ProcessCommandPriorProcessor(tenderCommand);

            if (!cr.IsSuccess)
            {
                OP.ShowError(cr);
                return false;
            }
            else
            {
                return true;
            }

        }
        /// <summary>
        /// Maps one sorted detail to a display row, returning null for tender details and null so
        /// callers can drop them. Menu item names are translated into the guest's language; other
        /// details use their own name. Price keeps the formatted amount, and TotalPrice carries the
        /// same amount with translated numerals.
        /// </summary>
        private OrderItem OrderItemFromSortedDetail(SortedDetailBase sdetail)
        {
            if (sdetail is TenderSortedDetail || sdetail == null)
            {
                return null;
            }

            OrderItem order = new OrderItem();

            order.ID = sdetail.DetailItem.DetailLink;
            order.Quantity = sdetail.Count;
            if (sdetail.DetailItem is DbMenuItemDetail)
            {
                DbMenuItemDetail menuItemDetail = (DbMenuItemDetail)sdetail.DetailItem;
                order.Name = ((CheckDetailItem)menuItemDetail).Name.GetText((long)this.TransText.LanguageId, true);
            }

            else
                order.Name = sdetail.Name.ToString();

            order.Price = sdetail.FormattedAmount;
            order.TotalPrice = this.TransText.GetTranslatedNumerals(sdetail.FormattedAmount);
            return order;
        }

        /// <summary>
        /// Rebuilds the share totals for every guest count from 1 to MAX_SHARE. Each entry's
        /// per-person figure is the largest piece of its split, so an uneven split shows its
        /// biggest share.
        /// </summary>
        private void SetShareAmountsForShareModel()
        {
            this.SharePaymentView.ShareTotals.Clear();
            for (int i = 0; i < SharePaymentModel.MAX_SHARE; i++)
            {
                List<ConsumerPayTransaction> share = SetUpShareAmounts(i + 1);
                if (share != null && share.Count > 0)
                {
                    SharePaymentItem itemToAdd = new SharePaymentItem(this.OpsContext.ConvertToBaseCurrencyString, TransText)
                    {
                        GuestCount = i + 1,
                        TotalEach = share.Max(trans => trans.TotalDue),
                    };
                    this.SharePaymentView.ShareTotals.Add(itemToAdd);
                }
            }

            this.SharePaymentView.UpdateTotalsOnButtons();

        }

        /// <summary>
        /// Splits the live check total and the current tip into count pieces with equal weights.
        /// Integer division gives every weight the same value, for example 33 each for 3 guests or
        /// 14 each for 7. Totals are sorted ascending and tips descending, so the smallest total
        /// share is paired with the largest tip share. Each piece becomes a share-flagged
        /// transaction.
        /// </summary>
        private List<ConsumerPayTransaction> SetUpShareAmounts(int count)
        {
            List<decimal> weights = new List<decimal>();
            for (int i = 0; i < count; i++)
            {
                weights.Add(decimal.Parse((100 / count).ToString()));
            }

            List<decimal> totalSplit = ((IEnumerable<decimal>)Elmetor.PosCore.Common.CurrencyUtil.DistributeAmount(OP.CheckSession.GuestCheck.TotalDue, weights, OP.OpsNumberFormatInfo.CurrencyDecimalDigits)).ToList<decimal>();
            totalSplit.Sort();
            List<decimal> tipSplit = ((IEnumerable<decimal>)Elmetor.PosCore.Common.CurrencyUtil.DistributeAmount(this.GetTipAmount(), weights, OP.OpsNumberFormatInfo.CurrencyDecimalDigits)).ToList<decimal>();
            tipSplit.Sort();
            tipSplit.Reverse();

            List<ConsumerPayTransaction> newTransList = new List<ConsumerPayTransaction>();
            for (int i = 0; i < count; i++)
            {
                ConsumerPayTransaction toAdd = new ConsumerPayTransaction(totalSplit[i]);
                toAdd.PaymentAmount = totalSplit[i];
                toAdd.TipAmount = tipSplit[i];
                toAdd.SharePaymentRequested = true;
                newTransList.Add(toAdd);
            }
            return newTransList;
        }

        private void UpdateTenderTotalInSummaryArea()
        {
            var EInvoiceCharge = CheckDetailAreaView.ChargeItems.FirstOrDefault(item => item.DisplayName == OP.OpsContext.PaymentDescriptor);
            if (EInvoiceCharge != null)
            {
                EInvoiceCharge.Amount = this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.Payment);
            }
            else if (!OP.OpsContext.CheckPaymentZero)
            {
                CheckDetailAreaView.ChargeItems.Add(new ChargeItem()
                {
                    Amount = this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.Payment), // $12.34
                    DisplayName = OP.OpsContext.PaymentDescriptor,//"Check Payment"
                    ID = CheckDetailAreaView.ChargeItems.Count + 1
                });
            }

        }

        /// <summary>
        /// Reads the selected guest count from the share view and replaces the transaction list
        /// with that many share transactions. It also fills the next-payment view's split count and
        /// outstanding total, the sum of all shares' totals before tip.
        /// </summary>
        private void SeedTheTransactionListWithShareAmounts()
        {
            List<ConsumerPayTransaction> newTransList = SetUpShareAmounts(this.SharePaymentView.SelectedShareItem.GuestCount);
            NextPaymentView.SplitCount = newTransList.Count;
            decimal leftToPay = newTransList.Sum(Transaction => Transaction.TotalDue);
            NextPaymentView.TotalDue = this.OpsContext.ConvertToBaseCurrencyString(leftToPay);
            this._transactionList = newTransList;
            this.SetActiveTransaction();

        }


        /// <summary>
        /// Handler for the check session's TotalsWereCalculated event; redraws the check from the
        /// recalculated totals.
        /// </summary>
        public void ConsumerPayOperation_TotalsUpdated(GuestCheck g)
        {
            UpdateCheckView();
        }

        /// <summary>
        /// Re-reads every guest-facing text after a language change. The header and bill line
        /// follow whichever screen is visible, checked in a fixed order, and the screens after
        /// review read the active transaction's total. After that it refreshes the swipe
        /// instructions, check number, active total, next-pay text, tip texts, share labels and the
        /// check view.
        /// </summary>
        public void UpdateUILanguage()
        {
            //update current message text
            if (ConsumerPayView.ReviewVisible)
            {
                MessageView.DisplayMessage = TransText.TranslatableTitle;
                MessageView.BillMessage = "";
            }
            else if (ConsumerPayView.TipVisible)
            {
                MessageView.DisplayMessage = TransText.SelectTip;
            }
            else if (ConsumerPayView.ShareVisible)
            {
                MessageView.DisplayMessage = TransText.SharePrompt;
                MessageView.BillMessage = "";
            }
            else if (ConsumerPayView.EmailCaptureVisible)
            {
                MessageView.DisplayMessage = TransText.EmailScreenHeader;
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
            }
            else if (ConsumerPayView.SelectPayVisible)
            {
                MessageView.DisplayMessage = TransText.PayMethodPrompt;
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
            }
            else if (ConsumerPayView.SigCaptureVisible)
            {
                MessageView.DisplayMessage = TransText.Signature;
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
            }
            else if (ConsumerPayView.RoomChargeVisible)
            {
                MessageView.DisplayMessage = TransText.RoomChargeTitle;
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
            }
            else if (ConsumerPayView.PayNextVisible)
            {
                MessageView.DisplayMessage = "";
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
            }
            else if (ConsumerPayView.SwipeVisible)
            {
                this.MessageView.DisplayMessage = "";
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
            }

            //update swipe panel instructions
            this.SwipeCardView.InstructionText = this.TransText.SwipeCard;

            //update check
            this.CheckDetailAreaView.CheckNumber = TransText.GetTranslatedNumerals(OpsContext.CheckNumberText);
            // Skipped once every payment is complete and no active transaction remains.
            if (ActiveTransaction != null)
            {
                this.CheckDetailAreaView.CheckTotalDue = TransText.GetTranslatedNumerals(OpsContext.ConvertToBaseCurrencyString(ActiveTransaction.TotalDue));
            }

            //update next pay
            this.SetNextPaymentScreen();

            //update tips
            this.UpdateTipScreen();

            //update shares
            this.UpdateShareScreen();

            this.UpdateCheckView();
        }

        /// <summary>
        /// Tip texts are only touched while the tip screen is showing.
        /// </summary>
        private void UpdateTipScreen()
        {
            if (ConsumerPayView.TipVisible)
            {
                TipSelectorView.TotalAmount = TipSelectorView.TipAmount + TotalDue;
                MessageView.BillMessage = TransText.BillBeforeTip + TransText.DisplayAmount(TotalDue, true);
            }
        }

        /// <summary>
        /// Relabels share buttons only after more than one split has been computed. ShareList[i]
        /// gives the guest count for button i, and the computed total with that count fills the
        /// button's top and bottom text.
        /// </summary>
        private void UpdateShareScreen()
        {
            int totalsSize = SharePaymentView.ShareTotals.Count;

            if (totalsSize > 1)
            {
                SharePaymentView.TotalDueText = TransText.DisplayAmount(this.GetPaymentAmount(), true);

                for (int i = 0; i < ShareList.Count; i++)
                {
                    for (int j = 0; j < totalsSize; j++)
                    {
                        if (SharePaymentView.ShareTotals[j].GuestCount == ShareList[i])
                        {
                            SharePaymentView.DisplayItems[i].DisplayTop = TransText.GetTranslatedNumerals(SharePaymentView.ShareTotals[j].GuestCount.ToString());
                            SharePaymentView.DisplayItems[i].DisplayBottom = TransText.EachPersonPaysDescriptor + TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(SharePaymentView.ShareTotals[j].TotalEach));
                        }
                    }
                }

                //Update manual button if it has a value
                var temp = SharePaymentView.DisplayItems[3] as SharePaymentItem;
                // The manual button at index 3 is relabelled only after a guest count or amount
                // was entered; otherwise it keeps its current text.
                if (temp.GuestCount != 0 || temp.TotalEach != decimal.Zero)
                {
                    SharePaymentView.DisplayItems[3].DisplayTop = TransText.GetTranslatedNumerals(temp.GuestCount.ToString());
                    SharePaymentView.DisplayItems[3].DisplayBottom = TransText.EachPersonPaysDescriptor + TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(temp.TotalEach));
                }
            }
        }

        /// <summary>
        /// Returns a string of width spaces, used for check indentation; width 0 gives an empty
        /// string.
        /// </summary>
        private string IndentSpace(byte width)
        {
            var sb = new StringBuilder(width);

            for (byte i = 0; i < width; i++)
            {
                sb.Append(" ");
            }

            return sb.ToString();
        }

        /// <summary>
        /// Rebuilds the summary rows under the item list. Subtotal is always shown and discount
        /// whenever it is nonzero in either sign; tax, service charge, other and payment appear
        /// only when positive. IDs run from 1 with no gaps: with no discount and no tax, subtotal
        /// is 1 and a payment row is 2.
        /// </summary>
        private void GenerateChargeItems()
        {
            CheckDetailAreaView.ChargeItems.Clear();
            int itemId = 1;

            TransactionState state = OP.TransactionState;

            //Subtotal	$20.00
            CheckDetailAreaView.ChargeItems.Add(new ChargeItem()
            {
                Amount = TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.SalesTotal)), // $20.00
                DisplayName = state.RvcDesc.Subtotal.GetText(this.TransText.LanguageId), //"Subtotal"
                ID = itemId++
            });

            //Discount -$1.234 
            if (OP.CheckSession.GuestCheck.Discount != decimal.Zero)
            {
                CheckDetailAreaView.ChargeItems.Add(new ChargeItem()
                {
                    Amount = TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.Discount)),
                    DisplayName = state.RvcDesc.Discount.GetText(this.TransText.LanguageId),
                    ID = itemId++
                });
            }

            //Sales Tax	$2.40
            if (OP.CheckSession.GuestCheck.Tax > decimal.Zero)
            {
                CheckDetailAreaView.ChargeItems.Add(new TaxItem()
                {
                    Amount = TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.Tax)),
                    DisplayName = state.RvcDesc.Tax.GetText(this.TransText.LanguageId),
                    ID = itemId++
                });
            }

            //Autogratuity/Service Fee	$4.00
            if (OP.CheckSession.GuestCheck.AutoServiceChargeTtl > decimal.Zero)
            {
                CheckDetailAreaView.ChargeItems.Add(new ChargeItem()
                {
                    Amount = TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.AutoServiceChargeTtl)),
                    DisplayName = OP.CheckSession.GuestCheck.AutoServiceCharge.Name.GetText((long)TransText.LanguageId),
                    ID = itemId++
                });
            }

            //Other	$0.50
            if (OP.CheckSession.GuestCheck.Other > decimal.Zero)
            {
                CheckDetailAreaView.ChargeItems.Add(new ChargeItem()
                {
                    Amount = TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.Other)),
                    DisplayName = state.RvcDesc.Other.GetText(this.TransText.LanguageId),
                    ID = itemId++
                });
            }

            //Payment	-$6.28
            if (OP.CheckSession.GuestCheck.Payment > decimal.Zero)
            {
                CheckDetailAreaView.ChargeItems.Add(new ChargeItem()
                {
                    Amount = TransText.GetTranslatedNumerals(this.OpsContext.ConvertToBaseCurrencyString(OP.CheckSession.GuestCheck.Payment)),

                    DisplayName = state.RvcDesc.Payment.GetText(this.TransText.LanguageId),
                    ID = itemId++
                });
            }
        }

        private void UpdateCheckTotalWithTip()
        {
            if (CheckDetailAreaView.Paid)
            {
                DbLanguageInformation langInfo = this.OpsContext.DataStore.ReadLanguageInformationByID(new LangID(TransText.LanguageId));
                if (langInfo != null)
                {
                    //Fix it up for RTL
                    if (!langInfo.RightToLeft)
                    {
                        // In right-to-left layout the amount goes in TotalDesc because
                        // UpdateCheckViewRightToLeft swaps the label and amount fields. Nothing
                        // changes if the language record is missing or the check is not yet paid.
                        CheckDetailAreaView.CheckTotalDue = TransText.DisplayAmount(TotalDue + this.GetTipAmount(), true);
                    }
                    else
                    {
                        CheckDetailAreaView.TotalDesc = this.TransText.DisplayAmount(TotalDue + this.GetTipAmount(), true);
                    }
                }

            }
        }

        /// <summary>
        /// Rebuilds the check display in the guest's language, handing right-to-left languages to
        /// the mirrored version. The left-to-right layout gets the check number and open time,
        /// column headers, the snapshot total, and one row per order item with nested rows indented
        /// beneath it, followed by the summary rows.
        /// </summary>
        public void UpdateCheckView()
        {
            DbLanguageInformation langInfo = this.OpsContext.DataStore.ReadLanguageInformationByID(new LangID(TransText.LanguageId));
            if (langInfo != null)
            {
                if (langInfo.RightToLeft)
                {
                    this.UpdateCheckViewRightToLeft();
                    return;
                }
            }

            //Update Header info
            CheckDetailAreaView.CheckInfoRight = "";
            // Check label, one space, then the check number in translated numerals.
            CheckDetailAreaView.CheckInfoLeft = TransText.CheckDesc + IndentSpace(1) + TransText.GetTranslatedNumerals(OpsContext.CheckNumberText);

            CheckDetailAreaView.CheckTimeRight = OpsContext.CheckOpenTime;
            CheckDetailAreaView.CheckTimeLeft = "";

            CheckDetailAreaView.HeaderItem = TransText.Item;
            CheckDetailAreaView.HeaderPrice = TransText.Price;

            CheckDetailAreaView.TotalDesc = TransText.Total;
            CheckDetailAreaView.CheckTotalDue = TransText.DisplayAmount(TotalDue, true);

            CheckDetailAreaView.OrderItems.Clear();

            SortedCheckDetailList removeFromList = new SortedCheckDetailList();

            // Update the CheckView
            foreach (SortedDetailBase sd in OP.OpsContext.SortedDetail.List)
            {
                // Tender and null details yield null and are queued for removal. Every other
                // top-level row is named as quantity, two spaces, then name, so two salads read "2
                // Salad".
                OrderItem parentOrder = OrderItemFromSortedDetail(sd);

                //Check if the sortedDetail is a valid Order item, if not remove it
                if (parentOrder != null)
                {
                    //Apply text formatting here for indenting items
                    parentOrder.Name = TransText.GetTranslatedNumerals(parentOrder.Quantity.ToString()) + IndentSpace(2) + parentOrder.Name;
                    CheckDetailAreaView.OrderItems.Add(parentOrder);

                    //If the top level item is a menu item, look through all its complex data
                    if (sd is MiSortedDetail)
                    {
                        MiSortedDetail mItem = sd as MiSortedDetail;

                        //Item Bindings
                        foreach (MiSortedDetail boundItem in mItem.Condiments)
                        {
                            // Nested rows with a quantity above 1 get four spaces, the quantity
                            // and two spaces; single items get eight spaces and no quantity.
                            // Condiments of combo sides sit four spaces deeper, at 8 and 12.
                            OrderItem order = OrderItemFromSortedDetail(boundItem);
                            if (order.Quantity > 1)
                            {
                                order.Name = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                order.Name = IndentSpace(8) + order.Name;
                            }
                            CheckDetailAreaView.OrderItems.Add(order);
                        }
                        //Combo Sides
                        foreach (SortedDetailBase comboItem in mItem.ComboSides)
                        {
                            OrderItem order = OrderItemFromSortedDetail(comboItem);
                            if (order.Quantity > 1)
                            {
                                order.Name = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                order.Name = IndentSpace(8) + order.Name;
                            }

                            CheckDetailAreaView.OrderItems.Add(order);

                            if (comboItem is MiSortedDetail)
                            {
                                foreach (MiSortedDetail comboItemBinding in (comboItem as MiSortedDetail).Condiments)
                                {
                                    var condimentOrder = OrderItemFromSortedDetail(comboItemBinding);
                                    if (condimentOrder.Quantity > 1)
                                    {
                                        condimentOrder.Name = IndentSpace(8) + TransText.GetTranslatedNumerals(condimentOrder.Quantity.ToString()) + IndentSpace(2) + condimentOrder.Name;
                                    }
                                    else
                                    {
                                        condimentOrder.Name = IndentSpace(12) + condimentOrder.Name;
                                    }
                                    CheckDetailAreaView.OrderItems.Add(condimentOrder);
                                }
                            }
                        }
                        //Item Discounts
                        foreach (DscSortedDetail discountItem in mItem.Discounts)
                        {
                            OrderItem order = OrderItemFromSortedDetail(discountItem);
                            if (order.Quantity > 1)
                            {
                                order.Name = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                order.Name = IndentSpace(8) + order.Name;
                            }

                            CheckDetailAreaView.OrderItems.Add(order);
                        }
                        //Item Service Fees
                        foreach (SvcChgSortedDetail feeItem in mItem.Fees)
                        {
                            OrderItem order = OrderItemFromSortedDetail(feeItem);

                            if (order.Quantity > 1)
                            {
                                order.Name = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                order.Name = IndentSpace(8) + order.Name;
                            }

                            CheckDetailAreaView.OrderItems.Add(order);
                        }
                    }
                }
                else
                {
                    // Removal waits until after the loop so the list is not changed while it is
                    // being enumerated.
                    removeFromList.Add(sd);
                }
            }

            //Remove all non menu item order items
            foreach (SortedDetailBase sd in removeFromList)
            {
                // Removes non-item details from the shared sorted detail, so later reads of
                // SortedDetail no longer see them.
                OP.OpsContext.SortedDetail.List.Remove(sd);
            }

            this.OnPropertyChanged("CheckDetail");

            // Summary rows are rebuilt after the items on every refresh.
            this.GenerateChargeItems();
        }

        /// <summary>
        /// Right-to-left twin of UpdateCheckView. It builds the same rows and indents, then swaps
        /// each row's name and price columns. The header labels trade places, the total amount and
        /// its label trade fields, and Reverse is called on each summary row once
        /// GenerateChargeItems has filled them.
        /// </summary>
        private void UpdateCheckViewRightToLeft()
        {
            CheckDetailAreaView.CheckInfoLeft = "";
            CheckDetailAreaView.CheckInfoRight = TransText.CheckDesc + IndentSpace(1) + TransText.GetTranslatedNumerals(OpsContext.CheckNumberText);

            CheckDetailAreaView.CheckTimeRight = "";
            CheckDetailAreaView.CheckTimeLeft = OpsContext.CheckOpenTime;

            CheckDetailAreaView.HeaderItem = TransText.Price;
            CheckDetailAreaView.HeaderPrice = TransText.Item;

            CheckDetailAreaView.TotalDesc = TransText.DisplayAmount(TotalDue, true);
            CheckDetailAreaView.CheckTotalDue = TransText.Total;

            CheckDetailAreaView.OrderItems.Clear();

            SortedCheckDetailList removeFromList = new SortedCheckDetailList();

            // Update the CheckView
            foreach (SortedDetailBase sd in OP.OpsContext.SortedDetail.List)
            {
                OrderItem parentOrder = OrderItemFromSortedDetail(sd);

                //Check if the sortedDetail is a valid Order item, if not remove it
                if (parentOrder != null)
                {
                    //Apply text formatting here for indenting items
                    string tmp = TransText.GetTranslatedNumerals(parentOrder.Quantity.ToString()) + IndentSpace(2) + parentOrder.Name;
                    // Name now holds the price with translated numerals and TotalPrice holds the
                    // indented name, so the two columns appear mirrored.
                    parentOrder.Name = parentOrder.TotalPrice;
                    parentOrder.TotalPrice = tmp;

                    CheckDetailAreaView.OrderItems.Add(parentOrder);

                    //If the top level item is a menu item, look through all its complex data
                    if (sd is MiSortedDetail)
                    {
                        MiSortedDetail mItem = sd as MiSortedDetail;

                        //Item Bindings
                        foreach (MiSortedDetail boundItem in mItem.Condiments)
                        {
                            OrderItem order = OrderItemFromSortedDetail(boundItem);
                            if (order.Quantity > 1)
                            {
                                tmp = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                tmp = IndentSpace(8) + order.Name;
                            }

                            order.Name = order.TotalPrice;
                            order.TotalPrice = tmp;

                            CheckDetailAreaView.OrderItems.Add(order);
                        }
                        //Combo Sides
                        foreach (SortedDetailBase comboItem in mItem.ComboSides)
                        {
                            OrderItem order = OrderItemFromSortedDetail(comboItem);
                            if (order.Quantity > 1)
                            {
                                tmp = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                tmp = IndentSpace(8) + order.Name;
                            }

                            order.Name = order.TotalPrice;
                            order.TotalPrice = tmp;


                            CheckDetailAreaView.OrderItems.Add(order);

                            if (comboItem is MiSortedDetail)
                            {
                                foreach (MiSortedDetail comboItemBinding in (comboItem as MiSortedDetail).Condiments)
                                {
                                    var condimentOrder = OrderItemFromSortedDetail(comboItemBinding);
                                    if (condimentOrder.Quantity > 1)
                                    {
                                        tmp = IndentSpace(8) + TransText.GetTranslatedNumerals(condimentOrder.Quantity.ToString()) + IndentSpace(2) + condimentOrder.Name;
                                    }
                                    else
                                    {
                                        tmp = IndentSpace(12) + condimentOrder.Name;
                                    }

                                    condimentOrder.Name = condimentOrder.TotalPrice;
                                    condimentOrder.TotalPrice = tmp;

                                    CheckDetailAreaView.OrderItems.Add(condimentOrder);
                                }
                            }
                        }
                        //Item Discounts
                        foreach (DscSortedDetail discountItem in mItem.Discounts)
                        {
                            OrderItem order = OrderItemFromSortedDetail(discountItem);
                            if (order.Quantity > 1)
                            {
                                tmp = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                tmp = IndentSpace(8) + order.Name;

                            }

                            order.Name = order.TotalPrice;
                            order.TotalPrice = tmp;

                            CheckDetailAreaView.OrderItems.Add(order);
                        }
                        //Item Service Fees
                        foreach (SvcChgSortedDetail feeItem in mItem.Fees)
                        {
                            OrderItem order = OrderItemFromSortedDetail(feeItem);

                            if (order.Quantity > 1)
                            {
                                tmp = IndentSpace(4) + TransText.GetTranslatedNumerals(order.Quantity.ToString()) + IndentSpace(2) + order.Name;
                            }
                            else
                            {
                                tmp = IndentSpace(8) + order.Name;
                            }

                            order.Name = order.TotalPrice;
                            order.TotalPrice = tmp;

                            CheckDetailAreaView.OrderItems.Add(order);
                        }
                    }
                }
                else
                {
                    removeFromList.Add(sd);
                }
            }

            //Remove all non menu item order items
            foreach (SortedDetailBase sd in removeFromList)
            {
                OP.OpsContext.SortedDetail.List.Remove(sd);
            }

            this.OnPropertyChanged("CheckDetail");

            this.GenerateChargeItems();

            // ToList copies the rows before Reverse is called on each of them.
            CheckDetailAreaView.ChargeItems.ToList().ForEach(item => item.Reverse());
        }

        /// <summary>
        /// Starts pin pad listening before showing the swipe screen, except in demo mode.
        /// </summary>
        private void GoToSwipeScreen()
        {
            if (!SwipeCardView.DemoPay)
            {
                OP.StartListeningForSpecialPinPadIfInstalled();
            }
            ConsumerPayView.ShowSwipe(null);
        }

        /// <summary>
        /// Opens the entry screen for the selected tender and requires a selected item. Room charge
        /// fields are cleared each time, so returning after a failure starts with an empty room
        /// number and name. Other tender types leave the current screen unchanged.
        /// </summary>
        private void GoToPaymentScreen()
        {
            if (SelectPaymentView.SelectedItem.PaymentType == ConsumerPayType.PremTender)
            {
                MessageView.DisplayMessage = "";
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                this.GoToSwipeScreen();
            }
            else if (SelectPaymentView.SelectedItem.PaymentType == ConsumerPayType.RoomCharge)
            {
                MessageView.DisplayMessage = TransText.RoomChargeTitle;// "Enter Room Information";
                MessageView.BillMessage = TransText.TotalDueDescriptor + TransText.DisplayAmount(ActiveTransaction.TotalDue, true);
                ConsumerPayView.ShowRoomCharge(null);
                RoomChargePaymentView.RoomNumber = "";
                RoomChargePaymentView.LastName = "";
            }
        }
        /// <summary>
        /// Turns on PATTBehavior, which makes SetLanguage update only the top consumer pay
        /// operation and makes closing restore the launch language. It also flags the final check
        /// review.
        /// </summary>
        public void InitializePATTFlow()
        {
            OpsLogger.LogAlways("Launching MC40 PATT");
            OP.PATTBehavior = true;
            this.PrepareFinalCheckReview = true;
        }

        /// <summary>
        /// Runs a view model command only when CanExecute allows; otherwise it does nothing and
        /// reports nothing.
        /// </summary>
        private void ExecuteCommand(ICommand command)
        {
            if (command.CanExecute(null))
            {
                command.Execute(null);
            }
        }
        private void ExecuteCommand(ICommand command, object parameter)
        {
            if (command.CanExecute(parameter))
            {
                command.Execute(parameter);
            }
        }
        /// <summary>
        /// Does nothing when the id is already current; otherwise it sets the display language. In
        /// PATTBehavior mode it then pushes the id into the top command processor's TransText and
        /// refreshes its texts, but only when that processor is a consumer pay operation. Outside
        /// that mode it only raises the check and language notifications.
        /// </summary>
        private void SetLanguage(int langId)
        {
            if (OP.CurrentLangId != langId)
            {
                this.OpsContext.OpsProcessor.SetDisplayLanguage(langId);

                ICommandProcessor topProc = OP.TopCommandProcessor;

                if (OP.PATTBehavior)
                {
                    if (topProc is ConsumerPayOperation)
                    {
                        ConsumerPayOperation tmp = topProc as ConsumerPayOperation;
                        tmp.TransText.LanguageId = langId; // this is all we need
                        tmp.UpdateUILanguage();
                    }

                    return;
                }
                else
                {
                    this.OnPropertyChanged("CheckDetail"); //For the check
                    this.OnPropertyChanged("Language"); //top bar
                    return;
                }
            }
        }

        /// <summary>
        /// Determine if the input value is valid.
        /// A non-empty value is valid when it can be parsed as a decimal; an empty value is valid, null is not.
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool IsValidAmount(string input)
        {
            bool returnVal = false;
            // Traced outcomes: null gives false, blank or whitespace gives true, "12.50" gives
            // true and "abc" gives false.
            if (input != null && !input.Trim().Equals(String.Empty))
            {
                decimal Result;
                if (!decimal.TryParse(input.Trim(), out Result))
                {
                    returnVal = false;
                }
                else
                {
                    returnVal = true;
                }
            }
            else if (input != null)
            {
                returnVal = true;
            }
            return returnVal;
        }

        /// <summary>
        /// Popups up the numpad.  
        /// return the string which is displaying on the screen when the numpad popup
        /// </summary>
        /// <returns></returns>
        private string PopupNumberPad(RequestEntryType entryType, int maxLength)
        {
            // Opens a numeric pad limited to maxLength characters. It is prefilled with a zero in
            // the guest's numerals, or with a two-place zero amount in base currency for decimal
            // entry.
            OpsPopupNumericEntryRequest subRequest = new OpsPopupNumericEntryRequest(true);
            subRequest.OpsContext = this.OpsContext;
            subRequest.SetBufferLength(maxLength);
            subRequest.EntryType = entryType;
            if (entryType == RequestEntryType.Numeric)
            {
                subRequest.EntryArea = TransText.GetTranslatedNumerals("0");
            }
            else if (entryType == RequestEntryType.Decimal)
            {
                // new decimal(0, 0, 0, false, 2) is zero with scale 2, so it formats with two
                // decimal places.
                subRequest.EntryArea = TransText.GetTranslatedNumerals(OpsContext.ConvertToBaseCurrencyString(new decimal(0, 0, 0, false, 2)));
            }
            else
            {
                subRequest.EntryArea = string.Empty;
            }

            ((ICommandProcessor)subRequest).Initialize();

            // When the pad returns non-empty text, that text is also placed in the keyboard
            // buffer.
            if (OP.RunRequest(subRequest) && !string.IsNullOrEmpty(subRequest.EntryArea))
            {
                OP.SetKeyboardBuffer(subRequest.EntryArea);
            }

            if (subRequest.Success)
            {
                // Converts the guest's numerals back to ASCII digits, drops thousands separators
                // and turns the decimal separator into '.'. With '.' for thousands and ',' for
                // decimals, "1.234,50" becomes "1234.50". A pad that did not succeed returns null.
                return subRequest.EntryArea
                        .Replace(subRequest.NumeralZeroText, "0")
                        .Replace(subRequest.NumeralOneText, "1")
                        .Replace(subRequest.NumeralTwoText, "2")
                        .Replace(subRequest.NumeralThreeText, "3")
                        .Replace(subRequest.NumeralFourText, "4")
                        .Replace(subRequest.NumeralFiveText, "5")
                        .Replace(subRequest.NumeralSixText, "6")
                        .Replace(subRequest.NumeralSevenText, "7")
                        .Replace(subRequest.NumeralEightText, "8")
                        .Replace(subRequest.NumeralNineText, "9")
                        .Replace(this.OpsContext.CurrentThousandSeparator, string.Empty)
                        .Replace(this.OpsContext.CurrentDecimalSeparator, ".");
            }

            return null;
        }

        /// <summary>
        /// Caches the visible screen before the popup covers it.
        /// </summary>
        private void ShowOnDemandCheck()
        {
            //Cache the screen and overlay check, no funny business when closing..
            CurrentScreen = ConsumerPayView.CurrentVisibleScreen;
            ConsumerPayView.ShowCheckPopup(null);
        }

        /// <summary>
        /// Returns to the screen cached by ShowOnDemandCheck; a cached screen not listed here
        /// leaves the popup showing.
        /// </summary>
        private void HideOnDemandCheck()
        {
            if (CurrentScreen == ScreenTypes.InitialCheck)
            {
                ConsumerPayView.SetCheckReviewVisible(null);
            }
            else if (CurrentScreen == ScreenTypes.TipSelector)
            {
                ConsumerPayView.ShowTip(null);
            }
            else if (CurrentScreen == ScreenTypes.ShareSelector)
            {
                ConsumerPayView.ShowShare(null);
            }
            else if (CurrentScreen == ScreenTypes.EmailRequest)
            {
                ConsumerPayView.ShowEmailOrReceipt(null);
            }
            else if (CurrentScreen == ScreenTypes.SelectPaymentMethod)
            {
                ConsumerPayView.ShowPaymentMethod(null);
            }
            else if (CurrentScreen == ScreenTypes.SwipeCard)
            {
                ConsumerPayView.ShowSwipe(null);
            }
            else if (CurrentScreen == ScreenTypes.RoomCharge)
            {
                ConsumerPayView.ShowRoomCharge(null);
            }
            else if (CurrentScreen == ScreenTypes.SignatureCapture)
            {
                ConsumerPayView.ShowSign(null);
            }
            else if (CurrentScreen == ScreenTypes.NextPayScreen)
            {
                ConsumerPayView.ShowPayNext(null);
            }
        }

        /// <summary>
        /// Routes Next and Previous by comparing the sender's text with ScreenTypes names, and does
        /// nothing for a null or unmatched sender. Email and room charge require data on Next and
        /// otherwise throw ArgumentNullException, which HandleCommand reports as a processing
        /// error.
        /// </summary>
        private void PageNavigation(OpsCommand command)
        {
            if (command.Sender != null)
            {
                if (command.Sender.ToString() == ScreenTypes.InitialCheck.ToString())
                {
                    // Check review has only a forward panel, so both Next and Previous move
                    // forward.
                    ExecuteCommand(CheckDetailAreaView.NextPanel);
                }
                else if (command.Sender.ToString() == ScreenTypes.TipSelector.ToString())
                {
                    if (command.Text == NEXT_PAGE)
                    {
                        ExecuteCommand(TipSelectorView.NextPanel);
                    }
                    else
                    {
                        ExecuteCommand(TipSelectorView.PreviousPanel);
                    }
                }
                else if (command.Sender.ToString() == ScreenTypes.ShareSelector.ToString())
                {
                    if (command.Text == NEXT_PAGE)
                    {
                        ExecuteCommand(SharePaymentView.NextPanel);
                    }
                    else
                    {
                        ExecuteCommand(SharePaymentView.PreviousPanel);
                    }
                }
                else if (command.Sender.ToString() == ScreenTypes.EmailRequest.ToString())
                {
                    if (command.Data != null && command.Text == NEXT_PAGE)
                    {
                        string tmpEmailStr = command.Data.ToString();
                        this.EmailRequestView.EmailAddress = tmpEmailStr;
                        ExecuteCommand(EmailRequestView.NextPanel);
                    }
                    else if (command.Text == PREVIOUS_PAGE)
                    {
                        ExecuteCommand(EmailRequestView.PreviousPanel);
                    }
                    else
                    {
                        throw new ArgumentNullException("Email");
                    }

                }
                else if (command.Sender.ToString() == ScreenTypes.SelectPaymentMethod.ToString())
                {
                    if (command.Text == NEXT_PAGE)
                    {
                        ExecuteCommand(SelectPaymentView.NextPanel);
                    }
                    else
                    {
                        ExecuteCommand(SelectPaymentView.PreviousPanel);
                    }
                }
                else if (command.Sender.ToString() == ScreenTypes.SwipeCard.ToString())
                {
                    if (command.Text == NEXT_PAGE)
                    {
                        ExecuteCommand(SwipeCardView.NextPanel);
                    }
                    else
                    {
                        ExecuteCommand(SwipeCardView.PreviousPanel);

                    }
                }
                else if (command.Sender.ToString() == ScreenTypes.RoomCharge.ToString())
                {
                    if (command.Data != null && command.Text == NEXT_PAGE)
                    {
                        // Room data arrives as JSON mapped onto PATTData; RoomNo and LastName fill
                        // the room charge view before its panel completes.
                        var tmpCCData = JsonConvert.DeserializeObject<PATTData>(command.Data.ToString());

                        this.RoomChargePaymentView.RoomNumber = tmpCCData.RoomNo;
                        this.RoomChargePaymentView.LastName = tmpCCData.LastName;
                        ExecuteCommand(RoomChargePaymentView.NextPanel);
                    }
                    else if (command.Text == PREVIOUS_PAGE)
                    {
                        ExecuteCommand(RoomChargePaymentView.PreviousPanel);
                    }
                    else
                    {
                        throw new ArgumentNullException("RoomCard");
                    }
                }
                else if (command.Sender.ToString() == ScreenTypes.SignatureCapture.ToString())
                {
                    // Cleared on any signature page command before the data check, so it is false
                    // even when the command then throws.
                    PrepareFinalCheckReview = false;
                    if (command.Data != null && command.Text == NEXT_PAGE)
                    {
                        // The signature arrives as a PNG data URI. The prefix is stripped and the
                        // rest decoded into bytes on the active transaction; invalid base64
                        // throws, and HandleCommand reports it.
                        ActiveTransaction.SignatureBytes = Convert.FromBase64String(command.Data.ToString().Replace(BASE64_PREIX, string.Empty));

                        //This is a work around for the CheckReview to redisplay the correct language.
                        var orienLang = OP.CurrentLangId;
                        ExecuteCommand(SignatureCaptureView.NextPanel);
                        this.OpsContext.OpsProcessor.SetDisplayLanguage(orienLang);

                        // The check is rebuilt in the restored language, then IsCheckRefreshed and
                        // the Language notification let bound views redraw it.
                        this.UpdateCheckView();

                        IsCheckRefreshed = true;
                        OnPropertyChanged("Language");
                    }
                    else
                    {
                        throw new ArgumentNullException("Signature");
                    }
                }
                else if (command.Sender.ToString() == ScreenTypes.NextPayScreen.ToString())
                {
                    if (command.Text == NEXT_PAGE)
                    {
                        ExecuteCommand(NextPaymentView.NextPanel);

                    }
                    else
                    {
                        ExecuteCommand(NextPaymentView.PreviousPanel);
                    }
                }
            }
        }
    }
}
