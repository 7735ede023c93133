/*
 * Holds the editable state behind one guest check's info screens: a working Customer, order notes
 * and a quote-shown flag, plus the current GuestCheck and the OpsProcessor used for texts, errors
 * and session data. SetAllFields or SetCustomer load data. The property setters check length and
 * raise PropertyChanged for the field and for each flag that depends on it. The read-only
 * properties compute display strings and button states from the check or the processor on every
 * get, so after the check changes elsewhere, callers must raise their notifications through the
 * Refresh methods. The tab Cancel and Save flags compare the working values against a baseline
 * customer or notes, to tell whether anything was edited.
 */
namespace Elmetor.Ops.DTO
{
	#region using directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Text;

	using EMC.Data.Constants;

	using Elmetor.Ops;
	using Elmetor.PosCore;
	using Elmetor.PosCore.Checks;
	using Elmetor.PosCore.Common;
	using Elmetor.PosCore.DataStore;
	using Elmetor.PosCore.DataStore.DbRecords;
	using Elmetor.PosCore.GuestProfile;
	using Elmetor.PosCore.FulfillmentOrderTypes;
	
	#endregion	// using directives

	/// <summary>
	/// Bindable context: setters notify for their own name and for derived flags, while computed
	/// getters keep no backing state and are only re-read when a Refresh method or
	/// RefreshAllProperties raises their names.
	/// </summary>
	public class DTOCheckContext : INotifyPropertyChanged
	{       
        /// <summary>
        /// May be null. Most getters test it first and then fall back to an empty string or false.
        /// The setters still refuse over-long input when it is null, but show no error.
        /// </summary>
        private OpsProcessor _opsProcessor;
        /// <summary>
        /// The constructor sets a new GuestCheck, and SetAllFields sets either the given check or a
        /// new one, so within this file it is never left null. Computed properties read it directly
        /// on every get.
        /// </summary>
        private GuestCheck _check;
        /// <summary>
        /// Working customer edited by the name, phone, vehicle and address setters. SetAllFields
        /// and SetCustomer replace it with the Clone of an incoming Customer, or with a new
        /// Customer when there is none.
        /// </summary>
        private Customer _customer;
        /// <summary>
        /// Kept apart from _customer and capped at 255 characters by the OrderNotes setter, not the
        /// 100 used for customer fields.
        /// </summary>
        private string _orderNotes;
        /// <summary>
        /// Reset to false by the constructor and by each SetAllFields call. Otherwise only the
        /// OrderQuoteShown setter changes it.
        /// </summary>
        private bool _orderQuoteShown;
		#region constructors

		/// <summary>
		/// Constructor
		/// </summary>
		internal DTOCheckContext(OpsProcessor opsProcessor)
		{
            // Starts from an empty check and customer, so getters that dereference _check or
            // _customer do not fail before SetAllFields is first called.
            _opsProcessor = opsProcessor;
            _check = new GuestCheck();
            _customer = new Customer();
            _orderNotes = string.Empty;
            _orderQuoteShown = false;
		}

		#endregion	// constructors

		#region private member functions

        /// <summary>
        /// Finds the first credit authorization on the check.
        /// </summary>
        /// <returns>The tend.med.id of the credit card payment, 0 when none found.</returns>
        private int FindFirstCreditAuthorizationOnCheck()
        {
            // Zero means no authorization was found. PaymentDetail, IntendedPaymentPossible,
            // TakePreAuthPossible and PaymentMethodRequired all test for that value, so a missing
            // check or detail list reads the same as an empty one.
            int paymentID = 0;
            if (_check != null && _check.Detail != null)
            {
                // The search itself is done by CheckDetailUtils over the check's detail list, and
                // its result is returned unchanged.
                List<GuestCheckDetail> details = _check.Detail.GetDetailList();
                paymentID = CheckDetailUtils.FindFirstCreditAuthorizationOnCheck(details);
            }
            return paymentID;
        }

        /// <summary>
        /// Determines the tender id of the first payment on the check
        /// </summary>
        /// <returns>The tend.med.id of the payment, 0 if none found</returns>
        private int FindFirstPaymentOnCheck()
        {
            // Zero means no payment. PaymentDetail calls this first and only falls back to the
            // credit authorization search when it returns 0.
            int paymentID = 0;
            if (_check != null && _check.Detail != null)
            {
                List<GuestCheckDetail> details = _check.Detail.GetDetailList();
                paymentID = CheckDetailUtils.FindFirstPaymentOnCheck(details);
            }
            return paymentID;
        }

		#endregion	// private member functions

		#region utilities

		/// <summary>
		/// Every notification in this class goes through here. A null name follows the
		/// INotifyPropertyChanged convention meaning all properties changed, which
		/// RefreshAllProperties relies on.
		/// </summary>
		private void OnPropertyChanged(string name)
		{
			// Without subscribers nothing is raised, so setters and Refresh methods are cheap
			// before any binding attaches.
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}		
		#endregion			

		#region internal member functions

        /// <summary>
        /// Sets all of the fields of the DTO context from a check
        /// </summary>
        /// <param name="check">GuestCheck to use.</param>
        internal void SetAllFields(GuestCheck check)
        {
            // A null check resets the context to the same empty state the constructor builds,
            // including a fresh GuestCheck, so later getters still have a check to read.
            if (check == null)
            {
                _check = new GuestCheck();
                _customer = new Customer();
                _orderNotes = string.Empty;
                _orderQuoteShown = false;
            }
            else
            {
                // The check is kept by reference, so computed properties show later changes made
                // to it once the matching Refresh method raises their names.
                _check = check;
                // The customer copy and the notes both come from this branch. Without
                // CustomerDetails both are reset to empty.
                if (_check.CustomerDetails != null)
                {
                    _customer = check.CustomerDetails.Clone();
                    // Null notes become string.Empty, so the OrderNotes getter returns non-null
                    // text right after loading.
                    _orderNotes = check.OrderNotes != null ? check.OrderNotes : string.Empty;
                }
                else
                {
                    _customer = new Customer();
                    _orderNotes = string.Empty;
                }
                // The quote flag is reset on every load, whatever the check holds.
                _orderQuoteShown = false;
            }

            // The fields above were written directly rather than through the setters, so no length
            // checks ran and no per-field events fired. A single all-properties notification
            // updates every binding instead.
            RefreshAllProperties();
        }       

        /// <summary>
        /// Set the customer from a customer
        /// </summary>
        internal void SetCustomer(Customer customer)
        {
            // The incoming Customer's Clone replaces the working copy as a whole, so its values
            // skip the 100-character checks in the setters.
            if (customer != null)
            {
                _customer = customer.Clone();
                // Only the field names are raised here. The IsRequired…Missing flags and
                // tab-button flags are not, and the button flags are raised separately by
                // RefreshGuestInfoTabButtons and RefreshDeliveryInfoTabButtons.
                RefreshCustomerInformation();
            }
            else
                ClearCustomer();
        }

        /// <summary>
        /// Sets the guest info.
        /// </summary>
        /// <param name="gp">The gp.</param>
        internal void SetGuestInfo(Customer gp)
        {
            // Unlike SetCustomer, this copies through the property setters, so each value is
            // length-checked and raises its own notifications. For example, a 120-character phone
            // shows the phone-length error and keeps the previous PhoneNumber, while the names are
            // still updated.
            if (gp != null)
            {
                // Null source fields become empty strings here, unlike SetVehicleInfo and
                // SetAddressInfo, which pass values through unchanged.
                FirstName = gp.FirstName != null ? gp.FirstName : string.Empty;
                LastName = gp.LastName != null ? gp.LastName : string.Empty;
                PhoneNumber = gp.Phone != null ? gp.Phone : string.Empty;
            }
            else
            {
                // With no source, only the name and phone are cleared. Vehicle and address values
                // stay as they were.
                this.ClearName();
                this.ClearPhone();
            }
        }

        /// <summary>
        /// Sets the vehicle info.
        /// </summary>
        /// <param name="gp">The gp.</param>
        internal void SetVehicleInfo(Customer gp)
        {
            if (gp != null)
            {
                // Values are passed as they are, including null. The setters accept null because
                // their length test only applies to non-null strings.
                VehicleDescription = gp.VehicleDescription;
                VehiclePlate = gp.VehicleLicensePlate;
            }
            else
            {
                this.ClearVehicle();
            }
        }

        /// <summary>
        /// Sets the address info.
        /// </summary>
        /// <param name="gp">The gp.</param>
        internal void SetAddressInfo(Customer gp)
        {
            if (gp != null)
            {
                // Each address field goes through its setter, so each one is length-checked on its
                // own. One rejected field does not stop the others from being copied.
                Address1 = gp.AddressLine1;
                Address2 = gp.AddressLine2;
                City = gp.City;
                State = gp.StateProvince;
                PostalCode = gp.PostalCode;
                Country = gp.CountryRegion;
            }
            else
            {
                // With no source, all six location fields are set to empty through their setters.
                this.ClearLocation();
            }
        }

        /// <summary>
        /// Set Order Notes for the check
        /// </summary>
        /// <param name="orderNotes">The notes</param>
        internal void SetOrderNotes(string orderNotes)
        {
            // Goes through the OrderNotes setter, so text over 255 characters is refused with an
            // error and the previous notes remain.
            OrderNotes = orderNotes;
        }

        /// <summary>
        /// Refreshes all properties
        /// </summary>
        internal void RefreshAllProperties()
        {
            // A null name tells bindings to re-read every property, computed ones included.
            OnPropertyChanged(null);
        }
        
        /// <summary>
        /// Refreshes customer information
        /// </summary>
        private void RefreshCustomerInformation()
        {
            // Used after SetCustomer replaces _customer as a whole, so every bound customer field
            // is re-read from the new copy.
            OnPropertyChanged("FirstName");
            OnPropertyChanged("LastName");
            OnPropertyChanged("PhoneNumber");
            OnPropertyChanged("PostalCode");
            OnPropertyChanged("Address1");
            OnPropertyChanged("Address2");
            OnPropertyChanged("City");
            OnPropertyChanged("State");
            OnPropertyChanged("PostalCode");
            OnPropertyChanged("Country");
            OnPropertyChanged("AddressDescription");
            OnPropertyChanged("VehicleDescription");
            OnPropertyChanged("VehiclePlate");
        }

        /// <summary>
        /// Refreshes the order notes
        /// </summary>
        internal void RefreshOrderNotes()
        {
            // The notes binding reads _orderNotes, so this only matters when the binding must be
            // re-read without going through the setter.
            OnPropertyChanged("OrderNotes");
        }

        /// <summary>
        /// Refreshes collection date/time.
        /// </summary>
        internal void RefreshCollectionDateTime()
        {
            // The collection and delivery time getters format the check's quoted times on every
            // get. This is how bindings learn that those times or the current day have changed.
            OnPropertyChanged("CollectionDate");
            OnPropertyChanged("CollectionTime");
            OnPropertyChanged("TimeRemaining");
            OnPropertyChanged("DeliveryDateTime");
        }

        /// <summary>
        /// Refreshes the order confirmation detail
        /// </summary>
        internal void RefreshPaymentDetail()
        {
            // These names all derive from the check's payments, credit authorizations,
            // confirmation type or confirmation time. Each is recomputed from _check on get, so
            // after any of those change on the check, this method is what updates the bound
            // controls.
            OnPropertyChanged("PaymentDetail");
            OnPropertyChanged("OrderConfirmationTypeRequiredMessage");
            OnPropertyChanged("OrderConfirmationButtonEnabled");
            OnPropertyChanged("PayOrderConfirmationButtonEnabled");
            OnPropertyChanged("IsOrderConfirmationMissing");
            OnPropertyChanged("IntendedPaymentPossible");
            OnPropertyChanged("TakePreAuthPossible");
            OnPropertyChanged("TakePrePaymentPossible");
            OnPropertyChanged("PaymentMethodRequired");
        }

        /// <summary>
        /// Refreshes the guest name detail.
        /// </summary>
        internal void RefreshGuestNameDetail()
        {
            // GuestNameDetail reads the check's own CustomerDetails, not the working copy, so the
            // FirstName and LastName setters never raise it. It must be raised here after the
            // check's customer changes.
            OnPropertyChanged("GuestNameDetail");
        }

        /// <summary>
        /// Refreshes the guest phone number detail.
        /// </summary>
        internal void RefreshGuestPhoneNumberDetail()
        {
            // Like the name detail, the phone detail comes from the check's CustomerDetails, so
            // edits through PhoneNumber do not update it.
            OnPropertyChanged("GuestPhoneNumberDetail");
        }

        /// <summary>
        /// Refreshes the guest vehicle detail.
        /// </summary>
        internal void RefreshGuestVehicleDetail()
        {
            // The vehicle detail is built from the check's CustomerDetails, so the vehicle setters
            // do not raise it.
            OnPropertyChanged("GuestVehicleDetail");
        }

        /// <summary>
        /// Refreshes the guest address detail.
        /// </summary>
        internal void RefreshGuestAddressDetail()
        {
            // The address detail is built from the check's CustomerDetails, so the address setters
            // do not raise it.
            OnPropertyChanged("GuestAddressDetail");
        }

        /// <summary>
        /// Refreshes the order status detail.
        /// </summary>
        internal void RefreshOrderStatusDetail()
        {
            // PreparationPickupStatus depends on OrderStatusID, the fire time and the quoted
            // pickup time. Its Future and Late suffixes also depend on the clock, so only an
            // explicit refresh updates it.
            OnPropertyChanged("PreparationPickupStatus");
        }

        /// <summary>
        /// Refreshes the delivery provider detail.
        /// </summary>
        internal void RefreshDeliveryProviderDetail()
        {
            // These three strings come from labels and the check's delivery employee name, none of
            // which has a setter in this class.
            OnPropertyChanged("DeliveryCompanyName");
            OnPropertyChanged("DeliveryCourierName");
            OnPropertyChanged("DeliveryCourierPhone");
        }

        /// <summary>
        /// Clears the customer information
        /// </summary>
        internal void ClearCustomer()
        {
            // Each step goes through property setters, so every field that changes raises its own
            // and its dependent flags' notifications. Fields that are already empty raise nothing,
            // because the setters skip equal values.
            ClearName();
            ClearPhone();
            ClearVehicle();
            ClearLocation();
        }
        
        /// <summary>
        /// Clears the customers name
        /// </summary>
        internal void ClearName()
        {
            // Both names become empty rather than null, which the tab Clear flags test with
            // Equals("").
            this.FirstName = string.Empty;
            this.LastName = string.Empty;
        }
        
        /// <summary>
        /// Clears the customers phone number
        /// </summary>
        internal void ClearPhone()
        {
            // Empty rather than null, matching what the Clear and Cancel flags compare against.
            this.PhoneNumber = string.Empty;
        }

        /// <summary>
        /// Clears the customers vehicle
        /// </summary>
        internal void ClearVehicle()
        {
            // Clears both vehicle fields, which the curbside branch of IsGuestInfoTabClearEnabled
            // and the vehicle detail read.
            this.VehicleDescription = string.Empty;
            this.VehiclePlate = string.Empty;
        }
        
        /// <summary>
        /// Clears the customers location
        /// </summary>
        internal void ClearLocation()
        {
            // All six address fields are cleared, including Address2 and Country, which the
            // required-address check ignores but the delivery tab flags compare.
            this.Address1 = string.Empty;
            this.Address2 = string.Empty;
            this.City = string.Empty;
            this.State = string.Empty;
            this.PostalCode = string.Empty;
            this.Country = string.Empty;
        }

        /// <summary>
        /// Clears the order notes
        /// </summary>
        internal void ClearOrderNotes()
        {
            // Empty text makes IsOrderNotesTabClearEnabled false once the setter raises it.
            this.OrderNotes = string.Empty;
        }
		#endregion			
	
		#region public properties
        /// <summary>
        /// Occurs when PropertyChanged event is raised.
        /// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets first name.
        /// </summary>
        public string FirstName
        {
            // Reads straight from the working copy, so after SetCustomer or SetAllFields it shows
            // the loaded value with no separate field to sync.
            get
            {
                return _customer.FirstName;
            }
            set
            {
                // An equal value is ignored, so assigning the same name twice raises nothing.
                if (value != _customer.FirstName)
                {
                    // The limit is 100 characters and null passes. A 101-character value shows
                    // eInvalidDAndTFirstNameLength when a processor exists, returns early and
                    // leaves the old name in place.
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTFirstNameLength));
                        }
                        return;
                    }
                    // Besides the field itself, the guest required-info flag and the three
                    // guest-tab button flags depend on the name, so each is raised after the value
                    // is stored.
                    _customer.FirstName = value;
                    OnPropertyChanged("FirstName");
                    OnPropertyChanged("IsRequiredGuestInfoMissing");
                    OnPropertyChanged("IsGuestInfoTabClearEnabled");
                    OnPropertyChanged("IsGuestInfoTabCancelEnabled");
                    OnPropertyChanged("IsGuestInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets last name.
        /// </summary>
        public string LastName
        {
            get
            {
                return _customer.LastName;
            }
            set
            {
                // Same pattern as FirstName: equal values are ignored, and a non-null value over
                // 100 characters is refused with its own error text.
                if (value != _customer.LastName)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTLastNameLength));
                        }
                        return;
                    }
                    // Raises the same dependent flags as FirstName, because last name is also one
                    // of the three required guest fields.
                    _customer.LastName = value;
                    OnPropertyChanged("LastName");
                    OnPropertyChanged("IsRequiredGuestInfoMissing");
                    OnPropertyChanged("IsGuestInfoTabClearEnabled");
                    OnPropertyChanged("IsGuestInfoTabCancelEnabled");
                    OnPropertyChanged("IsGuestInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets phone number.
        /// </summary>
        public string PhoneNumber
        {
            get
            {
                return _customer.Phone;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the phone is refused and its
                // length error is shown.
                if (value != _customer.Phone)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTPhoneNumberLength));
                        }
                        return;
                    }
                    // Phone is one of the three fields IsRequiredGuestInfoMissing checks, so that
                    // flag and the guest tab flags are raised.
                    _customer.Phone = value;
                    OnPropertyChanged("PhoneNumber");
                    OnPropertyChanged("IsRequiredGuestInfoMissing");
                    OnPropertyChanged("IsGuestInfoTabClearEnabled");
                    OnPropertyChanged("IsGuestInfoTabCancelEnabled");
                    OnPropertyChanged("IsGuestInfoTabSaveEnabled");
                }
            } 
        }        

        /// <summary>
        /// Gets or sets vehicle description.
        /// </summary>
        public string VehicleDescription
        {
            get
            {
                return _customer.VehicleDescription;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the description is refused with
                // the vehicle-description error.
                if (value != _customer.VehicleDescription)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTVehicleDescriptionLength));
                        }
                        return;
                    }
                    // Raises IsRequiredVehicleInfoMissing instead of the guest flag, since only
                    // the description is required on curbside checks. The guest tab flags are
                    // raised because they also compare vehicle fields.
                    _customer.VehicleDescription = value;
                    OnPropertyChanged("VehicleDescription");
                    OnPropertyChanged("IsRequiredVehicleInfoMissing");
                    OnPropertyChanged("IsGuestInfoTabClearEnabled");
                    OnPropertyChanged("IsGuestInfoTabCancelEnabled");
                    OnPropertyChanged("IsGuestInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets vehicle plate.
        /// </summary>
        public string VehiclePlate
        {
            get
            {
                return _customer.VehicleLicensePlate;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the plate is refused with the
                // plate-length error.
                if (value != _customer.VehicleLicensePlate)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTVehiclePlateLength));
                        }
                        return;
                    }
                    // No required-info flag reads the plate, so only the field and the guest tab
                    // button flags are raised.
                    _customer.VehicleLicensePlate = value;
                    OnPropertyChanged("VehiclePlate");
                    OnPropertyChanged("IsGuestInfoTabClearEnabled");
                    OnPropertyChanged("IsGuestInfoTabCancelEnabled");
                    OnPropertyChanged("IsGuestInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets address 1.
        /// </summary>
        public string Address1
        {
            get
            {
                return _customer.AddressLine1;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the line is refused with the
                // Address1 error.
                if (value != _customer.AddressLine1)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTAddress1Length));
                        }
                        return;
                    }
                    // Address1 is one of the four fields IsRequiredAddressInfoMissing checks, so
                    // that flag and the delivery tab flags are raised.
                    _customer.AddressLine1 = value;
                    OnPropertyChanged("Address1");
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                    OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets address 2.
        /// </summary>
        public string Address2
        {
            get
            {
                return _customer.AddressLine2;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the line is refused with the
                // Address2 error.
                if (value != _customer.AddressLine2)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTAddress2Length));
                        }
                        return;
                    }
                    // Address2 is optional for the required-address check, so only the delivery
                    // tab flags are raised.
                    _customer.AddressLine2 = value;
                    OnPropertyChanged("Address2");
                    OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
                }
            } 
        }
        
        /// <summary>
        /// Gets or sets city.
        /// </summary>
        public string City
        {
            get
            {
                return _customer.City;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the city is refused with the
                // city-length error.
                if (value != _customer.City)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTCityLength));
                        }
                        return;
                    }
                    // City is required for the address check, so the required flag is raised with
                    // the delivery tab flags.
                    _customer.City = value;
                    OnPropertyChanged("City");
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                    OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets state.
        /// </summary>
        public string State
        {
            get
            {
                return _customer.StateProvince;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the state is refused with the
                // state-length error.
                if (value != _customer.StateProvince)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTStateLength));
                        }
                        return;
                    }
                    // State is required for the address check, so the required flag is raised with
                    // the delivery tab flags.
                    _customer.StateProvince = value;
                    OnPropertyChanged("State");
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                    OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets postal code.
        /// </summary>
        public string PostalCode
        {
            get
            {
                return _customer.PostalCode;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the postal code is refused with
                // the postal-code error.
                if (value != _customer.PostalCode)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTPostalCodeLength));
                        }
                        return;
                    }
                    // Postal code is required for the address check and also appears in
                    // GuestAddressDetail, but only the required flag and the delivery tab flags
                    // are raised here.
                    _customer.PostalCode = value;
                    OnPropertyChanged("PostalCode");
                    OnPropertyChanged("IsRequiredAddressInfoMissing");
                    OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets country.
        /// </summary>
        public string Country
        {
            get
            {
                return _customer.CountryRegion;
            }
            set
            {
                // Equal values raise nothing. Over 100 characters the country is refused with the
                // country-length error.
                if (value != _customer.CountryRegion)
                {
                    if (value != null && value.Length > 100)
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTCountryLength));
                        }
                        return;
                    }
                    // Country is not among the required address fields, so only the delivery tab
                    // flags follow.
                    _customer.CountryRegion = value;
                    OnPropertyChanged("Country");
                    OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
                    OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
                }
            } 
        }

        /// <summary>
        /// Gets or sets order notes.
        /// </summary>
        public string OrderNotes
        {
            get
            {
                return _orderNotes;
            }
            set
            {
                // Equal values raise nothing. Unlike the customer fields, the limit here is 255.
                // For example, 256 characters is refused and the old notes stay.
                if (value != _orderNotes)
                {
                    if (value != null && value.Length > 255)  // max order notes is 255 characters
                    {
                        if (_opsProcessor != null)
                        {
                            _opsProcessor.ShowError(_opsProcessor.GetOpsText(OpsText.EErrorIds.eInvalidDAndTOrderNotesLength));
                        }
                        return;
                    }
                    // Raises the three order-notes tab flags, which compare these notes against
                    // the check's stored notes.
                    _orderNotes = value;
                    OnPropertyChanged("OrderNotes");
                    OnPropertyChanged("IsOrderNotesTabClearEnabled");
                    OnPropertyChanged("IsOrderNotesTabCancelEnabled");
                    OnPropertyChanged("IsOrderNotesTabSaveEnabled");
                }
            } 
        }
        
        /// <summary>
        /// Gets a value indicating whether  is required guest info missing.
        /// </summary>
        public bool IsRequiredGuestInfoMissing
        {
            get
            {
                // Reads the working values through the properties, not the check's saved customer,
                // so the flag follows edits as they are typed.
                if (_check != null)
                {
                    // Only checks whose IsDTOCheck is true require guest info. Any other check
                    // reports false. For example, a phone and last name with an empty first name
                    // gives true.
                    if (_check.IsDTOCheck)
                    {
                        if (String.IsNullOrEmpty(this.PhoneNumber) || String.IsNullOrEmpty(this.LastName) || String.IsNullOrEmpty(this.FirstName)) // All three fields are required
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        } 

        /// <summary>
        /// Gets a value indicating whether this is required vehicle info missing.
        /// </summary>
        public bool IsRequiredVehicleInfoMissing
        {
            get
            {
                if (_check != null)
                {
                    // Only curbside checks require a vehicle description. The plate is never
                    // required.
                    if (_check.IsCurbsideCheck)
                    {
                        if (String.IsNullOrEmpty(this.VehicleDescription)) // Vehicle description is required for curbside
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        } 

        /// <summary>
        /// Gets a value indicating whether this is required address info missing.
        /// </summary>
        public bool IsRequiredAddressInfoMissing
        {
            get
            {
                if (_check != null)
                {
                    // On delivery checks, Address1, PostalCode, State and City must all be
                    // non-empty. Address2 and Country are optional. For example, a full address
                    // missing only the postal code gives true.
                    if (_check.IsDeliveryCheck)
                    {
                        if (String.IsNullOrEmpty(this.Address1) || String.IsNullOrEmpty(this.PostalCode) || String.IsNullOrEmpty(this.State) || String.IsNullOrEmpty(this.City)) // 4 address fields are required for delivery
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        } 

        /// <summary>
        /// Refreshes the guest info tab buttons
        /// </summary>
        internal void RefreshGuestInfoTabButtons()
        {
            // The guest tab flags also read the processor's context and session, which can change
            // with no setter here, so this raises them on demand.
            OnPropertyChanged("IsGuestInfoTabClearEnabled");
            OnPropertyChanged("IsGuestInfoTabCancelEnabled");
            OnPropertyChanged("IsGuestInfoTabSaveEnabled");
        }

        /// <summary>
        /// Refreshes the order notes tab buttons
        /// </summary>
        internal void RefreshOrderNotesTabButtons()
        {
            // The notes tab flags compare against the check's stored notes, so they need raising
            // after those notes are saved or reloaded.
            OnPropertyChanged("IsOrderNotesTabClearEnabled");
            OnPropertyChanged("IsOrderNotesTabCancelEnabled");
            OnPropertyChanged("IsOrderNotesTabSaveEnabled");
        }

        /// <summary>
        /// Refreshes the delivery  info tab buttons
        /// </summary>
        internal void RefreshDeliveryInfoTabButtons()
        {
            // The delivery tab flags depend on the session's customer and the open check's
            // confirmation state, neither of which is tracked here.
            OnPropertyChanged("IsDeliveryInfoTabClearEnabled");
            OnPropertyChanged("IsDeliveryInfoTabCancelEnabled");
            OnPropertyChanged("IsDeliveryInfoTabSaveEnabled");
        }               

        /// <summary>
        /// Gets a value indicating whether is guest info tab clear enabled.
        /// </summary>
        public bool IsGuestInfoTabClearEnabled
        {                
            get
            {
                // The active-check state is read from the processor's context, not from _check.
                // Without a processor, context or active check, the Clear button stays disabled.
                if (_opsProcessor != null && _opsProcessor.OpsContext != null && _opsProcessor.OpsContext.DTOCheckActive)
                {
                    // On curbside checks the two vehicle fields also count. For example, with only
                    // a plate filled in, this gives true on a curbside check and false otherwise.
                    if (_opsProcessor.OpsContext.CurbsideCheckActive)
                    {
                        if (this.FirstName.Equals("") && this.LastName.Equals("") && this.PhoneNumber.Equals("") && this.VehicleDescription.Equals("") && this.VehiclePlate.Equals(""))
                            return false;

                        return true;
                    }
                    else
                    {
                        if (this.FirstName.Equals("") && this.LastName.Equals("") && this.PhoneNumber.Equals(""))
                            return false;

                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is guest info tab cancel enabled.
        /// </summary>
        public bool IsGuestInfoTabCancelEnabled
        {         
            get
            {
                // The baseline for Cancel is the customer on the processor's current CheckSession,
                // not _check or the clone in _customer. A missing baseline disables the button.
                if (_opsProcessor != null && _opsProcessor.OpsContext != null && _opsProcessor.OpsContext.DTOCheckActive && _opsProcessor.CheckSession.GuestCheck.CustomerDetails != null)
                {
                    // A working value that differs from the stored one counts as changed unless
                    // the working value is empty and the stored one is null. For example, ""
                    // against null moves on to LastName, while "Ann" against null returns true.
                    if (this.FirstName.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.FirstName) == false)
                    {
                        if (this.FirstName.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.FirstName != null)
                            return true;
                    }

                    if (this.LastName.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.LastName) == false)
                    {
                        if (this.LastName.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.LastName != null)
                            return true;
                    }

                    if (this.PhoneNumber.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.Phone) == false)
                    {
                        if (this.PhoneNumber.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.Phone != null)
                            return true;
                    }

                    // Vehicle fields are compared on every check, curbside or not, so an edited
                    // plate enables Cancel even where the plate is not shown as required.
                    if (this.VehicleDescription.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleDescription) == false)
                    {
                        if (this.VehicleDescription.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleDescription != null)
                            return true;
                    }

                    if (this.VehiclePlate.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleLicensePlate) == false)
                    {
                        if (this.VehiclePlate.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleLicensePlate != null)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is guest info tab save enabled.
        /// </summary>
        public bool IsGuestInfoTabSaveEnabled
        {
            get
            {
                // Uses the same per-field comparison as IsGuestInfoTabCancelEnabled, so for the
                // same state the Save and Cancel flags always agree.
                if (_opsProcessor != null && _opsProcessor.OpsContext != null && _opsProcessor.OpsContext.DTOCheckActive && _opsProcessor.CheckSession.GuestCheck.CustomerDetails != null)
                {
                    if (this.FirstName.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.FirstName) == false)
                    {
                        if (this.FirstName.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.FirstName != null)
                            return true;
                    }

                    if (this.LastName.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.LastName) == false)
                    {
                        if (this.LastName.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.LastName != null)
                            return true;
                    }

                    if (this.PhoneNumber.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.Phone) == false)
                    {
                        if (this.PhoneNumber.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.Phone != null)
                            return true;
                    }

                    if (this.VehicleDescription.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleDescription) == false)
                    {
                        if (this.VehicleDescription.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleDescription != null)
                            return true;
                    }

                    // The first field found changed returns true. With no differences, or no
                    // baseline, the result falls through to false.
                    if (this.VehiclePlate.Equals(_opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleLicensePlate) == false)
                    {
                        if (this.VehiclePlate.Equals("") == false || _opsProcessor.CheckSession.GuestCheck.CustomerDetails.VehicleLicensePlate != null)
                            return true;
                    }
                    
                }

                return false;

            }
        }

        /// <summary>
        /// Gets a value indicating whether is order notes tab clear enabled.
        /// </summary>
        public bool IsOrderNotesTabClearEnabled
        {                
            get
            {
                // Clear is offered whenever there is any note text, regardless of what the check
                // has stored.
                if (string.IsNullOrEmpty(this.OrderNotes))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is order notes tab cancel enabled.
        /// </summary>
        public bool IsOrderNotesTabCancelEnabled
        {         
            get
            {
                // The baseline here is _check.OrderNotes, unlike the guest and delivery tabs,
                // which compare against the processor's session check.
                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    // Empty working notes against null stored notes count as unchanged. For
                    // example, "" against "" is equal and gives false, while "" against "x" falls
                    // through to true.
                    if (string.IsNullOrEmpty(this.OrderNotes) && _check.OrderNotes == null)
                        return false;
                    else if (this.OrderNotes.Equals(_check.OrderNotes))
                        return false;

                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is order notes tab save enabled.
        /// </summary>
        public bool IsOrderNotesTabSaveEnabled
        {
            get
            {
                // Same test as IsOrderNotesTabCancelEnabled, so Save and Cancel on the notes tab
                // are enabled together.
                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    if (string.IsNullOrEmpty(this.OrderNotes) && _check.OrderNotes == null)
                        return false;
                    else if (this.OrderNotes.Equals(_check.OrderNotes))
                        return false;

                    return true;                    
                }

                return false;

            }
        }

        /// <summary>
        /// Gets a value indicating whether is delivery info tab clear enabled.
        /// </summary>
        public bool IsDeliveryInfoTabClearEnabled
        {                
            get
            {
                // Once the open check's confirmation is no longer missing, Clear is disabled
                // whatever the fields hold. Without a processor or context this step is skipped
                // and only the field test applies.
                if (_opsProcessor != null && _opsProcessor.OpsContext != null && _opsProcessor.OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo.IsOrderConfirmationMissing == false)
                    return false;

                // All six fields count here, including the optional Address2 and Country, so a
                // lone country value still enables Clear.
                if (this.Address1.Equals("") && this.Address2.Equals("") && this.City.Equals("") && this.Country.Equals("") && this.PostalCode.Equals("") && this.State.Equals(""))
                    return false;

                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is delivery info tab cancel enabled.
        /// </summary>
        public bool IsDeliveryInfoTabCancelEnabled
        {         
            get
            {
                // The baseline is the session check's customer, as on the guest tab. A missing
                // baseline, processor or context, or an inactive check, disables the button.
                if (_opsProcessor != null && _opsProcessor.OpsContext != null && _opsProcessor.OpsContext.DTOCheckActive && _opsProcessor.CheckSession.GuestCheck.CustomerDetails != null)
                {
                    Customer gp = _opsProcessor.CheckSession.GuestCheck.CustomerDetails;

                    // As on the guest tab, an empty working value against a null stored value
                    // counts as unchanged, and any other difference returns true at once.
                    if (this.Address1.Equals(gp.AddressLine1) == false)
                    {
                        if (this.Address1.Equals("") == false || gp.AddressLine1 != null)
                            return true;
                    }

                    if (this.Address2.Equals(gp.AddressLine2) == false)
                    {
                        if (this.Address2.Equals("") == false || gp.AddressLine2 != null)
                            return true;
                    }

                    if (this.City.Equals(gp.City) == false)
                    {
                        if (this.City.Equals("") == false || gp.City != null)
                            return true;
                    }

                    if (this.Country.Equals(gp.CountryRegion) == false)
                    {
                        if (this.Country.Equals("") == false || gp.CountryRegion != null)
                            return true;
                    }

                    if (this.PostalCode.Equals(gp.PostalCode) == false)
                    {
                        if (this.PostalCode.Equals("") == false || gp.PostalCode != null)
                            return true;
                    }

                    if (this.State.Equals(gp.StateProvince) == false)
                    {
                        if (this.State.Equals("") == false || gp.StateProvince != null)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is delivery info tab save enabled.
        /// </summary>
        public bool IsDeliveryInfoTabSaveEnabled
        {
            get
            {
                // Same per-field comparison as IsDeliveryInfoTabCancelEnabled, so Save and Cancel
                // on the delivery tab always agree.
                if (_opsProcessor != null && _opsProcessor.OpsContext != null && _opsProcessor.OpsContext.DTOCheckActive && _opsProcessor.CheckSession.GuestCheck.CustomerDetails != null)
                {
                    Customer gp = _opsProcessor.CheckSession.GuestCheck.CustomerDetails;

                    if (this.Address1.Equals(gp.AddressLine1) == false)
                    {
                        if (this.Address1.Equals("") == false || gp.AddressLine1 != null)
                            return true;
                    }

                    if (this.Address2.Equals(gp.AddressLine2) == false)
                    {
                        if (this.Address2.Equals("") == false || gp.AddressLine2 != null)
                            return true;
                    }

                    if (this.City.Equals(gp.City) == false)
                    {
                        if (this.City.Equals("") == false || gp.City != null)
                            return true;
                    }

                    if (this.Country.Equals(gp.CountryRegion) == false)
                    {
                        if (this.Country.Equals("") == false || gp.CountryRegion != null)
                            return true;
                    }

                    if (this.PostalCode.Equals(gp.PostalCode) == false)
                    {
                        if (this.PostalCode.Equals("") == false || gp.PostalCode != null)
                            return true;
                    }

                    if (this.State.Equals(gp.StateProvince) == false)
                    {
                        if (this.State.Equals("") == false || gp.StateProvince != null)
                            return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the collection date of the check
        /// </summary>
        public string CollectionDate
        {                
            get
            {
                string sCollectionDate = string.Empty;
                
                // Empty unless there is a processor and the check reports IsDTOCheck.
                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    DateTime todaysDate = DateTime.Now;
                    DateTime quotedPickupDateTimeLocal = _check.QuotedPickupDateTimeLocal;

                    // Compares calendar dates only. For example, a pickup at 23:30 today shows the
                    // "today" text, while one at 00:10 tomorrow uses the short date pattern "d" of
                    // CurrentCultureInfo.
                    if (quotedPickupDateTimeLocal.Date == todaysDate.Date)
                    {
                        sCollectionDate = _opsProcessor.GetOpsText(OpsText.EReportLabelsIds.eToday);
                    }
                    else
                    {
                        sCollectionDate = quotedPickupDateTimeLocal.ToString("d", _opsProcessor.CurrentCultureInfo);
                    }
                }

                return sCollectionDate;
            }
        }

        /// <summary>
        /// Gets the collection time of the check
        /// </summary>
        public string CollectionTime
        {
            get
            {
                string sCollectionTime = string.Empty;

                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    DateTime quotedPickupDateTimeLocal = _check.QuotedPickupDateTimeLocal;
                    // Uses the culture's short time pattern "t" with no test for an unset time, so
                    // a DateTime.MinValue pickup is formatted as it is.
                    sCollectionTime = quotedPickupDateTimeLocal.ToString("t", _opsProcessor.CurrentCultureInfo);
                }

                return sCollectionTime;
            } 
        }

        /// <summary>
        /// Gets the guest name detail string
        /// </summary>
        public string GuestNameDetail
        {
            get
            {
                StringBuilder sGuestName = new StringBuilder();

                // Reads the check's saved CustomerDetails rather than the working copy, so typed
                // edits appear only after the check is updated and RefreshGuestNameDetail is
                // raised.
                if (_opsProcessor != null && _check.IsDTOCheck && _check.CustomerDetails != null)
                {
                    sGuestName.Append(CommonUtils.FormatName(_check.CustomerDetails.FirstName, _check.CustomerDetails.LastName, 30));
                }

                return sGuestName.ToString();
            }
        }

        /// <summary>
        /// Gets the guest phone number detail string
        /// </summary>
        public string GuestPhoneNumberDetail
        {
            get
            {
                string sGuestPhoneNumber = string.Empty;
                
                // Returns the stored phone only when it is non-null and StringUtils.IsEmpty
                // reports it non-empty. Otherwise the result is empty.
                if (_opsProcessor != null && _check.IsDTOCheck && _check.CustomerDetails != null && _check.CustomerDetails.Phone != null && StringUtils.IsEmpty(_check.CustomerDetails.Phone) == false)
                {
                    sGuestPhoneNumber = _check.CustomerDetails.Phone;
                }

                return sGuestPhoneNumber;
            }
        }

        /// <summary>
        /// Gets the guest vehicle detail string
        /// </summary>
        public string GuestVehicleDetail
        {
            get
            {
                StringBuilder sGuestVehicleDesc = new StringBuilder();

                // A description is needed before anything is shown, so a plate alone yields an
                // empty string.
                if (_opsProcessor != null && _check.IsDTOCheck && _check.CustomerDetails != null && StringUtils.IsEmpty(_check.CustomerDetails.VehicleDescription) == false)
                {
                    sGuestVehicleDesc.Append(_check.CustomerDetails.VehicleDescription);
                    // The plate is appended after " - " only when present. For example, "Red
                    // hatchback" and "XY12" give "Red hatchback - XY12".
                    if (StringUtils.IsEmpty(_check.CustomerDetails.VehicleLicensePlate) == false)
                    {
                        sGuestVehicleDesc.Append(" - ");
                        sGuestVehicleDesc.Append(_check.CustomerDetails.VehicleLicensePlate);
                    }
                }

                return sGuestVehicleDesc.ToString();
            }
        }

        /// <summary>
        /// Gets the guest address string
        /// </summary>
        public string GuestAddressDetail
        {
            get
            {
                StringBuilder sGuestAddress = new StringBuilder();

                if (_opsProcessor != null && _check.IsDTOCheck && _check.CustomerDetails != null)
                {
                    Customer gp = _check.CustomerDetails;
                    if (StringUtils.IsEmpty(gp.AddressLine1) == false && StringUtils.IsEmpty(gp.City) == false && StringUtils.IsEmpty(gp.PostalCode) == false && StringUtils.IsEmpty(gp.StateProvince) == false)
                    {
                        sGuestAddress.Append(gp.AddressLine1);
                        sGuestAddress.Append("/");
                        sGuestAddress.Append(gp.PostalCode);
                    }
                }

                return sGuestAddress.ToString();
            }
        }

        /// <summary>
        /// Gets the order confirmation detail string
        /// </summary>
        public string PaymentDetail
        {
            get
            {
                string sPaymentDetail = string.Empty;
                
                if (_opsProcessor != null && _check.IsDTOCheck)
                {                    
                    // A payment takes precedence over a credit authorization. bPayment records
                    // which kind was found, to pick the pre-payment or pre-auth label.
                    int iFirstPaymentID = FindFirstPaymentOnCheck();
                    bool bPayment = true;
                    
                    if (iFirstPaymentID == 0)
                    {
                        iFirstPaymentID = FindFirstCreditAuthorizationOnCheck();
                        bPayment = false;
                    }

                    // Any positive id is looked up as tender media, whether it came from a payment
                    // or an authorization.
                    if (iFirstPaymentID > 0) // We have an authorization
                    {
                        DbTenderMedia tenderMedia = _opsProcessor.DataStore.ReadTenderMediaByID(new DbKey.TendMedID(iFirstPaymentID));
                        // If no tender media is found for the id, the detail stays empty rather
                        // than falling through to the confirmation-type branches.
                        if (tenderMedia != null)
                        {
                            // The chosen label is a format string filled with the tender's name in
                            // the current language.
                            sPaymentDetail = string.Format(_opsProcessor.GetOpsText(bPayment ? OpsText.EDTOLabelsIds.ePrePaymentLabel : OpsText.EDTOLabelsIds.ePrePaymentPreAuthLabel), tenderMedia.Name.GetText(_opsProcessor.CurrentLangId));
                        }
                    } // No authorization
                    else if (_check.OrderConfirmationType == DTOOrderConfimationType.CustomerVerbal || _check.OrderConfirmationType == DTOOrderConfimationType.Payment)
                    {
                        sPaymentDetail = _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.ePaymentMethodUnknown); // Order is confirmed, but no payment has been taken
                    }
                    else if(_check.OrderConfirmationType == DTOOrderConfimationType.PreAuthPreBill)
                    {
                        // With no payment or authorization, PreAuthPreBill describes the intended
                        // method. Any method other than cash or credit card gets the
                        // unknown-method text.
                        switch (_check.IntendedPaymentMethod)
                        {
                            case DTOPaymentMethodType.Cash:
                                sPaymentDetail = string.Format(_opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eIntendedPaymentLabel), _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eCashLabel)); //Intended payment method is cash so you will need to pre-pay
                                break;
                            case DTOPaymentMethodType.CreditCard:
                                sPaymentDetail = string.Format(_opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eIntendedPaymentLabel), _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.ePreAuthLabel)); // Intended payment is credit card pre-auth
                                break;
                            default:
                                sPaymentDetail = _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.ePaymentMethodUnknown); // No intended payment method is known
                                break;
                        }
                    }
                    else if (_check.OrderConfirmationType == DTOOrderConfimationType.PrePayPreBill)
                    {
                        // PrePayPreBill yields the same labels for cash and credit card, but has
                        // no default case, so any other intended method leaves the detail empty.
                        switch (_check.IntendedPaymentMethod)
                        {
                            case DTOPaymentMethodType.Cash:
                                sPaymentDetail = string.Format(_opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eIntendedPaymentLabel), _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eCashLabel)); //Intended payment method is cash so you will need to pre-pay
                                break;
                            case DTOPaymentMethodType.CreditCard:
                                sPaymentDetail = string.Format(_opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eIntendedPaymentLabel), _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.ePreAuthLabel)); // Intended payment is credit card pre-auth
                                break;
                        }
                    }
                }

                return sPaymentDetail;
            }
        }

        /// <summary>
        /// Gets a value indicating whether order confirmation button is enabled.
        /// </summary>
        public bool OrderConfirmationButtonEnabled
        {
            get
            {
                // An OrderConfirmedDateTime equal to DateTime.MinValue is treated as not yet
                // confirmed. This is the same expression as IsOrderConfirmationMissing, so both
                // flags always match.
                return _opsProcessor != null && _check.IsDTOCheck && _check.OrderConfirmedDateTime == DateTime.MinValue;
            }
        }
        /// <summary>
        /// Gets the order confirmation type is required message.
        /// </summary>
        public string OrderConfirmationTypeRequiredMessage
        {
            get
            {
                string sPaymentConfirmation = string.Empty;
                
                if (_opsProcessor != null  && _check != null && _check.IsDTOCheck)
                {                 
                    // The validator for this check comes from CommonFulfillmentUtils, and its
                    // result is wrapped in a CommandResult. Only a failed result produces text,
                    // formatted by GetString with CurrentWsRvcId cast to int.
                    CommandResult result = new CommandResult(CommonFulfillmentUtils.GetDTOCheckValidator(_check).ValidatePaymentMethodRequirements(_check, false));
                    if (result.IsFailed)
                        sPaymentConfirmation = result.Format().GetString((int)_opsProcessor.CurrentWsRvcId);
                }

                return sPaymentConfirmation;
            }
        }

        /// <summary>
        /// Gets a value indicating whether order confirmation is missing.
        /// </summary>
        public bool IsOrderConfirmationMissing
        {
            get
            {
                // True only for a check with a processor, IsDTOCheck set and an
                // OrderConfirmedDateTime still at DateTime.MinValue.
                return _opsProcessor != null && _check.IsDTOCheck && _check.OrderConfirmedDateTime == DateTime.MinValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether intended payment possible.
        /// </summary>
        public bool IntendedPaymentPossible
        {
            get
            {     
                if (_opsProcessor != null && _check.IsDTOCheck)
                {                    
                    // Only the two pre-bill confirmation types allow picking an intended method,
                    // and only while the check has no credit authorization.
                    if (_check.OrderConfirmationType == DTOOrderConfimationType.PreAuthPreBill || _check.OrderConfirmationType == DTOOrderConfimationType.PrePayPreBill)
                    {
                        if (FindFirstCreditAuthorizationOnCheck() == 0) // No authorization
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether take pre auth is possible.
        /// </summary>
        public bool TakePreAuthPossible
        {
            get
            {
                bool canTakePreAuth = false;
                // Unlike most neighbouring flags, this tests neither _opsProcessor nor IsDTOCheck.
                // A pre-auth is offered whenever the confirmation type is not Payment and no
                // authorization exists.
                if (_check.OrderConfirmationType != DTOOrderConfimationType.Payment && FindFirstCreditAuthorizationOnCheck() == 0)
                        canTakePreAuth = true;
                return canTakePreAuth;
            }
        }

        /// <summary>
        /// Gets TakePrePaymentPossible
        /// </summary>
        public bool TakePrePaymentPossible
        {
            get
            {
                // Pre-payment is offered while the confirmation type is not Payment and the check
                // is not paid in full. No processor or IsDTOCheck test applies.
                return _check.OrderConfirmationType != DTOOrderConfimationType.Payment && !_check.PaidInFull;
            }
        }

        /// <summary>
        /// Gets generic flag to determine if payment method is required by the pay and confirm token.
        /// This will be used for the 'Complete Order' button to refuse to pay and confirm the
        /// order if the required payment method has not been taken.
        /// </summary>
        public bool PaymentMethodRequired
        {
            get
            {
                if (_opsProcessor != null && _check.IsDTOCheck)
                {                    
                    // For PreAuthPreBill, a chosen intended method (any value other than the enum
                    // default) removes the requirement. Otherwise a method is required only while
                    // no credit authorization exists, and with one present the result falls
                    // through to false.
                    if (_check.OrderConfirmationType == DTOOrderConfimationType.PreAuthPreBill)
                    {
                        if (_check.IntendedPaymentMethod != default(DTOPaymentMethodType))
                            return false;
                        else if (FindFirstCreditAuthorizationOnCheck() == 0) // No authorization
                            return true;
                    }
                    else if (_check.OrderConfirmationType == DTOOrderConfimationType.CustomerVerbal)
                    {
                        // A verbal confirmation still requires a method until a credit
                        // authorization is on the check.
                        if (FindFirstCreditAuthorizationOnCheck() == 0) // No authorization
                            return true;
                    }
                    else if (_check.OrderConfirmationType == DTOOrderConfimationType.Payment)
                    {
                        // A Payment confirmation requires a method until the check is paid in
                        // full. Other confirmation types never require one here.
                        if(!_check.PaidInFull)
                            return true;
                    }
                }

                return false;
            }
        }

        public bool IsFutureOrder
        {
            get
            {
                // Future means the check auto-fires, its fire time is still ahead of the local
                // clock, and its status id is below 30, which covers 0, 10 and 20 in the
                // PreparationPickupStatus mapping.
                if (_check.AutoFireCheck && _check.TimeToFire > DateTime.Now && _check.OrderStatusID < 30)
                {
                    return true;
                }

                return false;
            }
        }

        public bool IsCollectionLate
        {
            get
            {
                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    DateTime quotedPickupDateTimeLocal = _check.QuotedPickupDateTimeLocal;
                    // DateTime.MinValue is treated as no quoted pickup, so an unset time never
                    // counts as late. Any other quoted time earlier than now does.
                    if (quotedPickupDateTimeLocal != DateTime.MinValue && quotedPickupDateTimeLocal < DateTime.Now)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsCustomerWaiting
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the order status detail string.
        /// </summary>
        public string PreparationPickupStatus
        {
            get
            {
                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    string sCurrentStatus = "";

                    string sAdditionalStatus = "";

                    // Each known status id maps to one status text. Both 0 and 10 show Ready, and
                    // any unlisted id gives an empty status.
                    switch (_check.OrderStatusID)
                    {
                        case 0:
                        case 10:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eReady);
                            break;
                        case 20:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eInPreparation);
                            break;
                        case 30:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eInDelivery);
                            break;
                        case 40:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eCollected);
                            break;
                        case 50:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eDelivered);
                            break;
                        case 60:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eAtSecondaryTable);
                            break;
                        case 70:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eHold);
                            break;
                        case 80:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eClosed);
                            break;
                        case 90:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eFire);
                            break;
                        case 100:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eClear);
                            break;
                        case 110:
                            sCurrentStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eClosing);
                            break;
                        default:
                            sCurrentStatus = "";
                            sAdditionalStatus = "";
                            break;
                    }

                    // The suffix checks run in order and each one overwrites the last. A check
                    // that is both future and late therefore shows only the late text.
                    if (IsFutureOrder)
                    {
                        sAdditionalStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eFuture);
                    }

                    if (this.IsCollectionLate)
                    {
                        sAdditionalStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eLate);
                    }

                    if (this.IsCustomerWaiting)
                    {
                        sAdditionalStatus = _opsProcessor.GetOpsText(OpsText.EOrderStatusNamesIds.eCustomerWaiting);
                    }

                    // The suffix is joined with " - ". For example, status 20 on a late pickup
                    // gives the in-preparation text followed by " - " and the late text. An
                    // unknown status with a suffix starts with " - ".
                    if (sAdditionalStatus.Length > 0)
                    {
                        return sCurrentStatus + " - " + sAdditionalStatus;
                    }
                    return sCurrentStatus;
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the delivery company name string
        /// </summary>
        public string DeliveryCompanyName
        {
            get
            {
                string sDeliveryCompanyName = string.Empty;

                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    // The text comes from the label table, not from any field of the check, so it
                    // is the same for every check that qualifies.
                    sDeliveryCompanyName = _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eDeliveryCompanyName);
                }

                return sDeliveryCompanyName;
            }
        }

        /// <summary>
        /// Gets the delivery courier name string
        /// </summary>
        public string DeliveryCourierName
        {
            get
            {
                string sDeliveryCourierName = string.Empty;

                // Shows the check's delivery employee name when one is set. Otherwise the result
                // stays empty.
                if (_opsProcessor != null && _check.IsDTOCheck && string.IsNullOrEmpty(_check.DeliveryEmployeeName) == false)
                {
                    sDeliveryCourierName = _check.DeliveryEmployeeName;
                }

                return sDeliveryCourierName;
            }
        }

        /// <summary>
        /// Gets the delivery courier phone string
        /// </summary>
        public string DeliveryCourierPhone
        {
            get
            {
                string sDeliveryCourierPhone = string.Empty;

                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                        sDeliveryCourierPhone = "";
                }

                return sDeliveryCourierPhone;
            }
        }
        
        /// <summary>
        /// Gets the expected delivery date and time of the check
        /// </summary>
        public string DeliveryDateTime
        {
            get
            {
                string sDeliveryTime = string.Empty;

                if (_opsProcessor != null && _check.IsDTOCheck)
                {
                    DateTime quotedDeliveryDateTimeLocal = _check.QuotedDeliveryDateTimeLocal;
                    // Only the day of the month is compared with today's. When they match, the
                    // short time pattern "t" is used, and otherwise the general pattern "g", which
                    // includes the date.
                    if (quotedDeliveryDateTimeLocal.Day == DateTime.Now.ToLocalTime().Day)
                    {
                        sDeliveryTime = quotedDeliveryDateTimeLocal.ToString("t", _opsProcessor.CurrentCultureInfo);
                    }
                    else
                    {
                        sDeliveryTime = quotedDeliveryDateTimeLocal.ToString("g", _opsProcessor.CurrentCultureInfo);
                    }
                }

                return sDeliveryTime;
            }
        }

        /// <summary>
        /// Gets the customer.
        /// </summary>
        public Customer Customer
        {
            get
            {
                // Exposes the working customer that SetAllFields or SetCustomer loaded and the
                // property setters edit, not the check's CustomerDetails.
                return _customer;
            }
        }

        /// <summary>
        /// Gets a value indicating whether is closed check adjust.
        /// </summary>
        public bool IsClosedCheckAdjust
        {
            get
            {
                // True only while the check's transaction is active and its TF_CLSD_CHK_EDIT flag
                // is set. A null check gives false.
                return _check != null && _check.CheckTransactionIsActive && _check.TF_CLSD_CHK_EDIT;
            }
        }

        /// <summary>
        /// Gets a value indicating whether pay and confirm button is enabled.
        /// </summary>
        public bool PayandConfirmEnabled
        {
            get
            {
                // Pay-and-confirm applies only to checks whose confirmation type is Payment.
                // ConfirmOrderButtonTextOverride uses this to choose its label.
                return _check != null && _check.OrderConfirmationType == DTOOrderConfimationType.Payment;
            }
        }

        /// <summary>
        /// Gets the confirm order button text override.
        /// </summary>
        public string ConfirmOrderButtonTextOverride
        {
            get
            {
                // Chooses the pay-order label for Payment confirmations and the confirm-order
                // label for every other type. This getter reads _opsProcessor without a null test.
                if (this.PayandConfirmEnabled)
                {
                    return _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.ePayorder);
                }
                else
                {
                    return _opsProcessor.GetOpsText(OpsText.EDTOLabelsIds.eConfirmOrder);
                }
            }
        }

        /// <summary>
        /// Gets or sets OrderQuoteShown
        /// </summary>
        public bool OrderQuoteShown
        {
            get
            {
                return _orderQuoteShown;
            }
            set
            {
                // Stores the value without raising PropertyChanged, so bindings only see it after
                // another notification such as RefreshAllProperties.
                _orderQuoteShown = value;
            }
        }
		#endregion	// public properties
	}
}
