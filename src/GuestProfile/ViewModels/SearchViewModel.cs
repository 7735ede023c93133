/*
 * Holds the state of the guest search screen: the criteria entry fields and the result list.
 * SearchCriteriaViewModel builds five labelled entry items, seeding phone and names from the open
 * check info in the operation's context. Each text change re-checks whether any criterion is set,
 * and that result enables or disables the search. Focusing an entry asks the search view model to
 * show the on-screen keyboard. SearchResultViewModel holds the matching people and a count
 * summary, and routes its order, edit and new-customer commands to the search operation and its
 * SearchViewModel.
 */
using System;
using Elmetor.Ops.GuestProfile.Models;
using Elmetor.Ops.Operations;
using Simphony.Customer.Data;
using System.Collections.ObjectModel;

namespace Elmetor.Ops.GuestProfile.ViewModels
{
    public class SearchCriteriaViewModel : BaseViewModel
    {
        #region constructor and destructor
        /// <summary>
        /// Reads CurrentOpenDTOCheckInfo through the operation, so that chain must be non-null when
        /// the screen is built; address and email start empty.
        /// </summary>
        internal SearchCriteriaViewModel(GuestProfileText transText, GuestProfileSearchOperation operation)
        {
            _operation = operation;
            this.Text = transText;
            this.Phone = this.CreateValueEntryItem(this.Text.Phone,
                                                    this._operation.OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.PhoneNumber);
            this.FirstName = this.CreateValueEntryItem(this.Text.FirstName,
                                                        this._operation.OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.FirstName);
            this.LastName = this.CreateValueEntryItem(this.Text.LastName,
                                                        this._operation.OP.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.LastName);
            this.Address = this.CreateValueEntryItem(this.Text.Address, string.Empty);
            this.Email = this.CreateValueEntryItem(this.Text.Email, string.Empty);
        }

        /// <summary>
        /// Every entry gets its own command instances, but all of them share the same two handlers,
        /// so a change to any field re-evaluates the whole set of criteria.
        /// </summary>
        private ValueEntryItem CreateValueEntryItem(string label, string value)
        {
            return new ValueEntryItem()
            {
                LabelText = label,
                Entry = value,
                EntryChangedCommand = new RelayCommand(OnTextChanged),
                GotFocusCommand = new RelayCommand(OnEntryTextGotFocus)
            };
        }
        #endregion

        #region private properties
        private GuestProfileSearchOperation _operation;
        private string _moreLessButtonText;
        private bool _moreLessIsChecked;
        #endregion

        #region public properties

        public GuestProfileText Text { get; set; }

        public ValueEntryItem Phone { get; set; }

        public ValueEntryItem FirstName { get; set; }

        public ValueEntryItem LastName { get; set; }

        public ValueEntryItem Address { get; set; }

        public ValueEntryItem Email { get; set; }

        #region more less button
        /// <summary>
        /// Falls back to the More text while nothing, or an empty string, has been set, so the
        /// label is right before the toggle is first used.
        /// </summary>
        public string MoreLessButtonText
        {
            get
            {
                if (!string.IsNullOrEmpty(_moreLessButtonText))
                {
                    return _moreLessButtonText;
                }

                return this.Text.More;
            }

            set
            {
                SetProperty(ref _moreLessButtonText, value);
            }
        }

        /// <summary>
        /// The label follows the flag: checked reads Less, unchecked reads More.
        /// </summary>
        public bool MoreLessIsChecked
        {
            get
            {
                return _moreLessIsChecked;
            }

            set
            {
                SetProperty(ref _moreLessIsChecked, value);
                this.MoreLessButtonText = value ? Text.Less : Text.More;
            }
        }
        #endregion

        /// <summary>
        /// Builds a new object from the current entries on every read, so it always reflects what
        /// is typed, but changes made to a returned object are not kept.
        /// </summary>
        public SearchCriteria SearchCriteria
        {
            get
            {
                return new SearchCriteria()
                {
                    PhoneNumber = this.Phone.Entry,
                    FirstName = this.FirstName.Entry,
                    LastName = this.LastName.Entry,
                    Address = this.Address.Entry,
                    EmailAddress = this.Email.Entry
                };
            }
        }

        /// <summary>
        /// Empties every entry, including those seeded from the open check.
        /// </summary>
        public void ClearSearch()
        {
            this.Phone.Entry = string.Empty;
            this.FirstName.Entry = string.Empty;
            this.LastName.Entry = string.Empty;
            this.Address.Entry = string.Empty;
            this.Email.Entry = string.Empty;
        }
        #endregion

        #region commands handlers
        /// <summary>
        /// Enables the search only when the criteria built from the current entries are not
        /// reported as NotSpecified.
        /// </summary>
        private void OnTextChanged()
        {
            _operation.SearchViewModel.ExecuteSearchEnabled = !SearchCriteria.NotSpecified;
        }

        /// <summary>
        /// Opening the on-screen keyboard is left to the search view model.
        /// </summary>
        private void OnEntryTextGotFocus()
        {
            _operation.SearchViewModel.ShowOnScreenKeyboard();
        }

        #endregion
    }

    public class SearchResultViewModel : BaseViewModel
    {
        #region consructor
        /// <summary>
        /// Customers is assigned before IsVisible is set to false, because the Customers setter
        /// forces IsVisible to true; the reverse order would show an empty result panel.
        /// </summary>
        internal SearchResultViewModel(GuestProfileText text, GuestProfileSearchOperation operation)
        {
            this._searchOperation = operation;
            this.Text = text;

            this.NewOrderCommand = new RelayCommand<SearchResultPerson>(OnNewOrder,
                                                          (SearchResultPerson arg) => { return true; });

            this.EditCustomerCommand = new RelayCommand<SearchResultPerson>(OnEditCustomer,
                                                                (SearchResultPerson arg) => { return true; });

            this.NewCustomerCommand = new RelayCommand(OnNewCustomer);

            this.Customers = new ObservableCollection<SearchResultPerson>();
            this.IsVisible = false;
        }
        #endregion

        #region private properties
        private GuestProfileSearchOperation _searchOperation;
        private string _searchResultDescription;
        private ObservableCollection<SearchResultPerson> _customers;
        private bool _isVisible;

        private OpsProcessor OpsProcessor
        {
            get
            {
                return this._searchOperation.OpsProcessor;
            }
        }

        private OpsContext OpsContext
        {
            get
            {
                return this._searchOperation.OpsContext;
            }
        }
        #endregion

        #region public properties
        public GuestProfileText Text { get; set; }
        /// <summary>
        /// The label depends on whether the context has an active check, the same rule the details
        /// screen uses.
        /// </summary>
        public string OrderButtonText
        {
            get
            {
                if (!this.OpsContext.CheckActive)
                {
                    return this.Text.NewOrder;
                }

                return this.Text.AddToOrder;
            }
        }

        public string SearchResultDescription
        {
            get
            {
                return _searchResultDescription;
            }

            set
            {
                SetProperty(ref _searchResultDescription, value);
            }
        }
        #endregion

        #region commands
        #region new order
        public RelayCommand<SearchResultPerson> NewOrderCommand { get; set; }

        /// <summary>
        /// The chosen result is passed on to the search view model, which starts the order.
        /// </summary>
        private void OnNewOrder(SearchResultPerson customer)
        {
            this._searchOperation.SearchViewModel.StartOrderForSearchResultItem(customer);
        }
        #endregion
        #region edit customer
        public RelayCommand<SearchResultPerson> EditCustomerCommand { get; set; }

        /// <summary>
        /// Passes only the result's PersonSummary to the operation's EditPersonDetails.
        /// </summary>
        private void OnEditCustomer(SearchResultPerson customer)
        {
            this._searchOperation.EditPersonDetails(customer.PersonSummary);
        }
        #endregion
        #region new customer
        public RelayCommand NewCustomerCommand { get; set; }

        private void OnNewCustomer()
        {
            this._searchOperation.SearchViewModel.CreateNewCustomerFromSearchCriteria();
        }
        #endregion

        #region clear search
        /// <summary>
        /// Same ordering as the constructor: the new empty list sets IsVisible to true, so it is
        /// reset to false afterwards.
        /// </summary>
        public void ClearSearch()
        {
            Customers = new ObservableCollection<Elmetor.Ops.GuestProfile.Models.SearchResultPerson>();
            IsVisible = false;
        }
        #endregion
        #endregion

        #region common events

        /// <summary>
        /// Assigning any list, even an empty one, makes the results visible. A non-empty list fills
        /// the description template with its count, for example 3 for three people, and an empty
        /// list blanks the description. Items added to the collection later do not update the
        /// summary, since only this setter computes it.
        /// </summary>
        public ObservableCollection<SearchResultPerson> Customers
        {
            get
            {
                return _customers;
            }
            set
            {
                SetProperty(ref _customers, value);
                this.IsVisible = true;

                //summary text
                if (_customers.Count > 0)
                {
                    this.SearchResultDescription = string.Format(this.Text.SearchResultDescription, _customers.Count);
                }
                else
                {
                    this.SearchResultDescription = string.Empty;
                }
            }
        }

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                SetProperty(ref _isVisible, value);
            }
        }
        #endregion
    }
}
