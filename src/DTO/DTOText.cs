/*
 * Holds the localized strings shown on the operations screens and hands them out as read-only
 * string properties for data binding. The constructor stores the OpsProcessor and runs Initialize,
 * which builds one TransTextString per field from an id in one of the OpsText enums plus the
 * processor's Text. Each property getter then asks its TransTextString for the string in the
 * processor's current language at the moment of the read, so nothing is cached here. After the
 * language changes, Refresh raises a single PropertyChanged with a null name so bound views
 * re-read every property and pick up the new language.
 */
using Elmetor.PosCore.Text;
using System.ComponentModel;

namespace Elmetor.Ops.DTO
{
	/// <summary>
	/// Implements INotifyPropertyChanged only so that Refresh can tell bound views to re-read; the
	/// individual properties are read-only and never raise their own change events.
	/// </summary>
	public class DTOText : INotifyPropertyChanged
	{
		/// <summary>
		/// Source of both the text table passed to each TransTextString and the CurrentLangId read
		/// by every getter. It is set only in the constructor; while it is null, Initialize leaves
		/// the fields null and every getter returns null without touching it.
		/// </summary>
		private OpsProcessor _OpsProcessor;

		/// <summary>
		/// These fields stay null until Initialize passes its guard; the getters below turn a null
		/// field into a null string instead of throwing.
		/// </summary>
		private ITranslatableString _SearchGuestProfileButton;
		private ITranslatableString _KeyboardButton;

		/// <summary>
		/// Guest, vehicle and address fields, built mostly from EDTOLabelsIds; _GuestTitle is the
		/// only one here built from EDTOGuestInformationIds.
		/// </summary>
		private ITranslatableString _GuestTitle;
		private ITranslatableString _Guest;
		private ITranslatableString _Telephone;
		private ITranslatableString _FirstName;
		private ITranslatableString _LastName;
		private ITranslatableString _Vehicle;
		private ITranslatableString _VehicleDescription;
		private ITranslatableString _VehiclePlate;
		private ITranslatableString _Address;
		private ITranslatableString _PostalCode;
		private ITranslatableString _City;
		private ITranslatableString _Address1;
		private ITranslatableString _Address2;
		private ITranslatableString _State;
		private ITranslatableString _Country;
		private ITranslatableString _OrderNotes;

		/// <summary>
		/// Fields built from EDTOCheckFilterIds in Initialize, apart from _AllChecks through
		/// _UpdateStatus at the end of this group, which come from EDTOLabelsIds.
		/// </summary>
		private ITranslatableString _CheckFilterTitle;
		private ITranslatableString _CheckFilter;
		private ITranslatableString _CheckNumberFilter;
		private ITranslatableString _GuestFilter;
		private ITranslatableString _FirstNameFilter;
		private ITranslatableString _LastNameFilter;
		private ITranslatableString _TelephoneFilter;
		private ITranslatableString _VehicleFilter;
		private ITranslatableString _VehicleDescriptionFilter;
		private ITranslatableString _VehiclePlateFilter;
		private ITranslatableString _DeliveryFilter;
		private ITranslatableString _PostalCodeFilter;
		private ITranslatableString _CourierNameFilter;
		private ITranslatableString _OrderStatusFilter;
		private ITranslatableString _SelectOrderStatus;
		private ITranslatableString _All;
		private ITranslatableString _ApplyFilter;
		private ITranslatableString _ClearFilter;
		private ITranslatableString _AllChecks;
		private ITranslatableString _FutureChecks;
		private ITranslatableString _PickupPay;
		private ITranslatableString _AssignDeliveryEmployee;
		private ITranslatableString _UpdateStatus;

		/// <summary>
		/// Fields built from EDTOHomeDashboardIds; the two pending-check fields further down come
		/// from the same enum.
		/// </summary>
		private ITranslatableString _ActiveChecks;
		private ITranslatableString _LateChecks;
		private ITranslatableString _QuoteTime;
		private ITranslatableString _QuoteTimeDelivery;
		private ITranslatableString _QuoteTimeInvalid;

		/// <summary>
		/// The four *Required fields and _OrderType, _OrderPayment and _OrderStatus use
		/// EDTOTransactionDashboardIds; the button fields below them use EDTOLabelsIds.
		/// </summary>
		private ITranslatableString _GuestNameRequired;
		private ITranslatableString _GuestPhoneNumberRequired;
		private ITranslatableString _GuestVehicleRequired;
		private ITranslatableString _GuestAddressRequired;
		private ITranslatableString _OrderType;
		private ITranslatableString _OrderPayment;
		private ITranslatableString _OrderStatus;
		private ITranslatableString _ChangeDateTimeButton;
		private ITranslatableString _CancelOrderButton;
		private ITranslatableString _ConfirmOrderButton;
		private ITranslatableString _ReprintOrderChitButton;

		/// <summary>
		/// _NoCourier uses EDTOLabelsIds, while the *OrderStatus fields that follow are built from
		/// EOrderStatusNamesIds, one id per field.
		/// </summary>
		private ITranslatableString _NoCourier;
		private ITranslatableString _UninitializedOrderStatus;
		private ITranslatableString _OpenOrderStatus;
		private ITranslatableString _QueuedOrderStatus;
		private ITranslatableString _SubmittedOrderStatus;
		private ITranslatableString _PreparedOrderStatus;
		private ITranslatableString _PackagedOrderStatus;
		private ITranslatableString _InTransitOrderStatus;
		private ITranslatableString _FullyDeliveredOrderStatus;
		private ITranslatableString _PartiallyDeliveredOrderStatus;
		private ITranslatableString _NotDeliveredOrderStatus;
		private ITranslatableString _CancelledOrderStatus;
		private ITranslatableString _CompleteOrderStatus;
		private ITranslatableString _FutureOrderStatus;
		private ITranslatableString _LateOrderStatus;
		private ITranslatableString _WaitingOrderStatus;
		/// <summary>
		/// Payment wording fields, built from EDTOLabelsIds in the same block as the order status
		/// names.
		/// </summary>
		private ITranslatableString _Authorized;
		private ITranslatableString _PrePaid;
		private ITranslatableString _Cash;
		private ITranslatableString _Credit;
		private ITranslatableString _Intended;

		/// <summary>
		/// Built from EDTOLabelsIds alongside the other *_OPTION_LABEL ids such as _PickupPay and
		/// _UpdateStatus.
		/// </summary>
		private ITranslatableString _PickupPersonArrival;

		/// <summary>
		/// Both built from EDTOHomeDashboardIds, like _ActiveChecks and _LateChecks above.
		/// </summary>
		private ITranslatableString _PendingTodayChecks;
		private ITranslatableString _AllPendingChecks;

		/// <summary>
		/// Tab, estimate, amount and payment button texts, all built from EDTOLabelsIds.
		/// </summary>
		private ITranslatableString _ConfirmOrderTab;
		private ITranslatableString _GuestInfoTab;
		private ITranslatableString _OrderNotesTab;
		private ITranslatableString _DeliveryInfoTab;
		private ITranslatableString _PickupDate;
		private ITranslatableString _EstOrderReady;
		private ITranslatableString _EstDeliveryQuote;
		private ITranslatableString _EstDeliveryTime;
		private ITranslatableString _Subtotal;
		private ITranslatableString _ServiceFee;
		private ITranslatableString _Total;
		private ITranslatableString _CashIntendedButton;
		private ITranslatableString _CreditIntendedButton;
		private ITranslatableString _TakePreAuthButton;
		private ITranslatableString _TakePrePayButton;

		/// <summary>
		/// The first three fields here come from EErrorIds rather than a label enum; the delivery,
		/// courier and button fields after them come from EDTOLabelsIds.
		/// </summary>
		private ITranslatableString _GuestInformationRequired;
		private ITranslatableString _VehicleInformationRequired;
		private ITranslatableString _DeliveryAddressRequired;
		private ITranslatableString _DeliveryProvider;
		private ITranslatableString _DeliveryCompanyName;
		private ITranslatableString _CourierName;
		private ITranslatableString _CourierPhone;
		private ITranslatableString _LocateButton;
		private ITranslatableString _ClearButton;
		private ITranslatableString _SaveButton;
		private ITranslatableString _CancelButton;
		private ITranslatableString _PreAuthDescriptor;
		private ITranslatableString _PrePayDescriptor;
		
		/// <summary>
		/// Built from EDTOLabelsIds near the end of Initialize.
		/// </summary>
		private ITranslatableString _NewOrderButton;
		private ITranslatableString _SearchBoxInstructionText;
		private ITranslatableString _ClearAllLink;
		private ITranslatableString _SearchButton;
		private ITranslatableString _PayandConfirmOrderButton;

		/// <summary>
		/// Column and control labels from EDTOLabelsIds. _OrderTypeLabel and _OrderStatusLabel use
		/// ids separate from those of _OrderType and _OrderStatus, so editing the text for one
		/// leaves the other unchanged.
		/// </summary>
		private ITranslatableString _PhoneLabel;
		private ITranslatableString _CourierLabel;
		private ITranslatableString _CheckLabel;
		private ITranslatableString _GuestNameLabel;
		private ITranslatableString _OrderTypeLabel;
		private ITranslatableString _OrderTotalLabel;
		private ITranslatableString _IntendedPaymentTypeLabel;
		private ITranslatableString _OrderStatusLabel;
		private ITranslatableString _DateTimeLabel;
		/// <summary>
		/// Exposed through the AdjustCancelledCheck property; _PreviewOrder below is exposed under
		/// the property name ViewOrder.
		/// </summary>
		private ITranslatableString _AdjustCancelledCheck;
		private ITranslatableString _PreviewOrder;
		private ITranslatableString _CourierStatusLabel;
		private ITranslatableString _ItemCountLabel;
		private ITranslatableString _CheckTotalLabel;
		private ITranslatableString _DeliveryDateTimeLabel;
		private ITranslatableString _PickupDateTimeLabel;
		private ITranslatableString _PostalLabel;
		/// <summary>
		/// The three driver status labels map to the COURIER_CHOICES_ANY, COURIER_CHOICES_ASSIGNED
		/// and COURIER_CHOICES_UNASSIGNED ids respectively.
		/// </summary>
		private ITranslatableString _AnyDriverStatusLabel;
		private ITranslatableString _AssignedDriverStatusLabel;
		private ITranslatableString _UnassignedDriverStatusLabel;
		private ITranslatableString _CourierControlLabel;
		private ITranslatableString _CourierSearchBoxText;
		private ITranslatableString _ViewButtonLabel;

		/// <summary>
		/// Built from the ATTENTION and REQUIRED ids of EDTOLabelsIds.
		/// </summary>
		private ITranslatableString _AttentionLabel;
		private ITranslatableString _RequiredLabel;

		/// <summary>
		/// Raised only by Refresh, through OnPropertyChanged, and always with a null property name.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Internal, so instances are created only inside this assembly. Initialize runs right
		/// away; if op or op.Text is null at this point the object is still created, but all of its
		/// strings read as null until Initialize is called again with a usable Text.
		/// </summary>
		internal DTOText(OpsProcessor op)
		{
			_OpsProcessor = op;
			Initialize();
		}

		/// <summary>
		/// Builds each TransTextString from its id and the processor's Text table. Calling it again
		/// replaces the existing instances with new ones but raises no change event, so bound views
		/// keep showing old values until Refresh is called. Fields are only ever assigned non-null
		/// instances, never cleared.
		/// </summary>
		internal void Initialize()
		{
			// Guards both references: without a processor or a text table there is nothing to
			// build from, so every field keeps its current value, which is null on the first call,
			// and the getters return null.
			if (_OpsProcessor == null || _OpsProcessor.Text == null)
				return;

			// Each TransTextString keeps the id and the shared Text table; the actual lookup of
			// the string happens later, in GetString, when a property is read.
			_KeyboardButton = new TransTextString(OpsText.EDTOLabelsIds.KEYBOARD_BUTTON, _OpsProcessor.Text);
			_ClearButton = new TransTextString(OpsText.EDTOLabelsIds.CLEAR_BUTTON, _OpsProcessor.Text);
			_SaveButton = new TransTextString(OpsText.EDTOLabelsIds.SAVE_BUTTON, _OpsProcessor.Text);
			_CancelButton = new TransTextString(OpsText.EDTOLabelsIds.CANCEL_BUTTON, _OpsProcessor.Text);
			_SearchGuestProfileButton = new TransTextString(OpsText.EDTOLabelsIds.SEARCH_GUEST_PROFILE_BUTTON, _OpsProcessor.Text);
			// These three use EErrorIds, not EDTOLabelsIds; their texts live among the error
			// messages of OpsText, not among the labels.
			_GuestInformationRequired = new TransTextString(OpsText.EErrorIds.ERROR_GI_DATA_REQUIRED, _OpsProcessor.Text);
			_VehicleInformationRequired = new TransTextString(OpsText.EErrorIds.ERROR_VI_DATA_REQUIRED, _OpsProcessor.Text);
			_DeliveryAddressRequired = new TransTextString(OpsText.EErrorIds.ERROR_AI_DATA_REQUIRED, _OpsProcessor.Text);
			// GUEST_TITLE comes from EDTOGuestInformationIds; the guest, vehicle and address
			// labels after it use EDTOLabelsIds.
			_GuestTitle = new TransTextString(OpsText.EDTOGuestInformationIds.GUEST_TITLE, _OpsProcessor.Text);
			_Guest = new TransTextString(OpsText.EDTOLabelsIds.GUEST_LABEL, _OpsProcessor.Text);
			_Telephone = new TransTextString(OpsText.EDTOLabelsIds.TELEPHONE_LABEL, _OpsProcessor.Text);
			_FirstName = new TransTextString(OpsText.EDTOLabelsIds.FIRSTNAME_LABEL, _OpsProcessor.Text);
			_LastName = new TransTextString(OpsText.EDTOLabelsIds.LASTNAME_LABEL, _OpsProcessor.Text);
			_Vehicle = new TransTextString(OpsText.EDTOLabelsIds.VEHICLE_LABEL, _OpsProcessor.Text);
			_VehicleDescription = new TransTextString(OpsText.EDTOLabelsIds.VEHICLE_DESCRIPTION_LABEL, _OpsProcessor.Text);
			_VehiclePlate = new TransTextString(OpsText.EDTOLabelsIds.VEHICLE_PLATE_LABEL, _OpsProcessor.Text);
			_Address = new TransTextString(OpsText.EDTOLabelsIds.ADDRESS_LABEL, _OpsProcessor.Text);
			_PostalCode = new TransTextString(OpsText.EDTOLabelsIds.POSTAL_CODE_LABEL, _OpsProcessor.Text);
			_City = new TransTextString(OpsText.EDTOLabelsIds.CITY_LABEL, _OpsProcessor.Text);
			_Address1 = new TransTextString(OpsText.EDTOLabelsIds.ADDRESS1_LABEL, _OpsProcessor.Text);
			_Address2 = new TransTextString(OpsText.EDTOLabelsIds.ADDRESS2_LABEL, _OpsProcessor.Text);
			_State = new TransTextString(OpsText.EDTOLabelsIds.STATE_LABEL, _OpsProcessor.Text);
			_Country = new TransTextString(OpsText.EDTOLabelsIds.COUNTRY_LABEL, _OpsProcessor.Text);
			_OrderNotes = new TransTextString(OpsText.EDTOLabelsIds.ORDER_NOTES_LABEL, _OpsProcessor.Text);

			// Built here, apart from the other courier texts further down.
			_NoCourier = new TransTextString(OpsText.EDTOLabelsIds.NO_COURIER, _OpsProcessor.Text);

			// Ids in this block come from EDTOCheckFilterIds; the field _CheckNumberFilter is
			// built from the ORDER_NUMBER_FILTER_LABEL id.
			_CheckFilterTitle = new TransTextString(OpsText.EDTOCheckFilterIds.CHECK_FILTER_TITLE, _OpsProcessor.Text);
			_CheckFilter = new TransTextString(OpsText.EDTOCheckFilterIds.CHECK_FILTER_LABEL, _OpsProcessor.Text);
			_CheckNumberFilter = new TransTextString(OpsText.EDTOCheckFilterIds.ORDER_NUMBER_FILTER_LABEL, _OpsProcessor.Text);
			_GuestFilter = new TransTextString(OpsText.EDTOCheckFilterIds.GUEST_FILTER_LABEL, _OpsProcessor.Text);
			_FirstNameFilter = new TransTextString(OpsText.EDTOCheckFilterIds.GUEST_FIRSTNAME_FILTER_LABEL, _OpsProcessor.Text);
			_LastNameFilter = new TransTextString(OpsText.EDTOCheckFilterIds.GUEST_LASTNAME_FILTER_LABEL, _OpsProcessor.Text);
			_TelephoneFilter = new TransTextString(OpsText.EDTOCheckFilterIds.TELEPHONE_FILTER_LABEL, _OpsProcessor.Text);
			_VehicleFilter = new TransTextString(OpsText.EDTOCheckFilterIds.VEHICLE_FILTER_LABEL, _OpsProcessor.Text);
			_VehicleDescriptionFilter = new TransTextString(OpsText.EDTOCheckFilterIds.VEHICLE_DESCRIPTION_FILTER_LABEL, _OpsProcessor.Text);
			_VehiclePlateFilter = new TransTextString(OpsText.EDTOCheckFilterIds.VEHICLE_PLATE_FILTER_LABEL, _OpsProcessor.Text);
			_DeliveryFilter = new TransTextString(OpsText.EDTOCheckFilterIds.DELIVERY_FILTER_LABEL, _OpsProcessor.Text);
			_PostalCodeFilter = new TransTextString(OpsText.EDTOCheckFilterIds.POSTAL_CODE_FILTER_LABEL, _OpsProcessor.Text);
			_CourierNameFilter = new TransTextString(OpsText.EDTOCheckFilterIds.COURIER_NAME_FILTER_LABEL, _OpsProcessor.Text);
			_OrderStatusFilter = new TransTextString(OpsText.EDTOCheckFilterIds.ORDER_STATUS_FILTER_LABEL, _OpsProcessor.Text);
			_SelectOrderStatus = new TransTextString(OpsText.EDTOCheckFilterIds.SELECT_ORDER_STATUS_LABEL, _OpsProcessor.Text);
			_All = new TransTextString(OpsText.EDTOCheckFilterIds.ALL_LABEL, _OpsProcessor.Text);
			_ApplyFilter = new TransTextString(OpsText.EDTOCheckFilterIds.APPLY_FILTER_LABEL, _OpsProcessor.Text);
			_ClearFilter = new TransTextString(OpsText.EDTOCheckFilterIds.CLEAR_FILTER_LABEL, _OpsProcessor.Text);

			// The *_OPTION_LABEL ids from EDTOLabelsIds, followed by ADJUST_CANCELLED_CHECK and
			// PREVIEW_ORDER.
			_AllChecks = new TransTextString(OpsText.EDTOLabelsIds.ALL_CHECKS_OPTION_LABEL, _OpsProcessor.Text);
			_FutureChecks = new TransTextString(OpsText.EDTOLabelsIds.FUTURE_CHECKS_OPTION_LABEL, _OpsProcessor.Text);
			_PickupPay = new TransTextString(OpsText.EDTOLabelsIds.PICKUP_PAY_OPTION_LABEL, _OpsProcessor.Text);
			_AssignDeliveryEmployee = new TransTextString(OpsText.EDTOLabelsIds.ASSIGN_DELIVERY_EMPLOYEE_OPTION_LABEL, _OpsProcessor.Text);
			_UpdateStatus = new TransTextString(OpsText.EDTOLabelsIds.UPDATE_STATUS_OPTION_LABEL, _OpsProcessor.Text);
			_PickupPersonArrival = new TransTextString(OpsText.EDTOLabelsIds.PICKUP_PERSON_ARRIVAL_OPTION_LABEL, _OpsProcessor.Text);
			_AdjustCancelledCheck = new TransTextString(OpsText.EDTOLabelsIds.ADJUST_CANCELLED_CHECK, _OpsProcessor.Text);
			// Backs the ViewOrder property, not a property named PreviewOrder.
			_PreviewOrder = new TransTextString(OpsText.EDTOLabelsIds.PREVIEW_ORDER, _OpsProcessor.Text);

			// All seven ids in this block come from EDTOHomeDashboardIds, including the two
			// pending-check texts.
			_ActiveChecks = new TransTextString(OpsText.EDTOHomeDashboardIds.ACTIVE_CHECKS, _OpsProcessor.Text);
			_LateChecks = new TransTextString(OpsText.EDTOHomeDashboardIds.LATE_CHECKS, _OpsProcessor.Text);
			_QuoteTime = new TransTextString(OpsText.EDTOHomeDashboardIds.QUOTE_TIME, _OpsProcessor.Text);
			_QuoteTimeDelivery = new TransTextString(OpsText.EDTOHomeDashboardIds.QUOTE_TIME_DELIVERY, _OpsProcessor.Text);
			_QuoteTimeInvalid = new TransTextString(OpsText.EDTOHomeDashboardIds.QUOTE_TIME_INVALID, _OpsProcessor.Text);
			_PendingTodayChecks = new TransTextString(OpsText.EDTOHomeDashboardIds.PENDING_TODAY_CHECKS, _OpsProcessor.Text);
			_AllPendingChecks = new TransTextString(OpsText.EDTOHomeDashboardIds.ALL_PENDING_CHECKS, _OpsProcessor.Text);

			// The required-field texts and the order type, payment and status labels use
			// EDTOTransactionDashboardIds; from _ChangeDateTimeButton on, this block switches to
			// EDTOLabelsIds.
			_GuestNameRequired = new TransTextString(OpsText.EDTOTransactionDashboardIds.GUEST_NAME_REQUIRED, _OpsProcessor.Text);
			_GuestPhoneNumberRequired = new TransTextString(OpsText.EDTOTransactionDashboardIds.GUEST_PHONENUMBER_REQUIRED, _OpsProcessor.Text);
			_GuestVehicleRequired = new TransTextString(OpsText.EDTOTransactionDashboardIds.GUEST_VEHICLE_REQUIRED, _OpsProcessor.Text);
			_GuestAddressRequired = new TransTextString(OpsText.EDTOTransactionDashboardIds.GUEST_ADDRESS_REQUIRED, _OpsProcessor.Text);
			_OrderType = new TransTextString(OpsText.EDTOTransactionDashboardIds.ORDER_TYPE_LABEL, _OpsProcessor.Text);
			_OrderPayment = new TransTextString(OpsText.EDTOTransactionDashboardIds.ORDER_PAYMENT_LABEL, _OpsProcessor.Text);
			_OrderStatus = new TransTextString(OpsText.EDTOTransactionDashboardIds.ORDER_STATUS_LABEL, _OpsProcessor.Text);
			// Button, tab, amount and payment texts from EDTOLabelsIds; the order of these lines
			// does not matter, since each creates an independent instance.
			_ChangeDateTimeButton = new TransTextString(OpsText.EDTOLabelsIds.CHANGE_DATETIME_BUTTON, _OpsProcessor.Text);
			_CancelOrderButton = new TransTextString(OpsText.EDTOLabelsIds.CANCEL_ORDER_BUTTON, _OpsProcessor.Text);
			_ReprintOrderChitButton = new TransTextString(OpsText.EDTOLabelsIds.REPRINT_ORDER_CHIT_BUTTON, _OpsProcessor.Text);
			_ConfirmOrderButton = new TransTextString(OpsText.EDTOLabelsIds.CONFIRM_ORDER_BUTTON, _OpsProcessor.Text);
			_ConfirmOrderTab = new TransTextString(OpsText.EDTOLabelsIds.CONFIRM_ORDER_TAB, _OpsProcessor.Text);
			_GuestInfoTab = new TransTextString(OpsText.EDTOLabelsIds.GUEST_INFO_TAB, _OpsProcessor.Text);
			_OrderNotesTab = new TransTextString(OpsText.EDTOLabelsIds.ORDER_NOTES_TAB, _OpsProcessor.Text);
			_DeliveryInfoTab = new TransTextString(OpsText.EDTOLabelsIds.DELIVERY_INFO_TAB, _OpsProcessor.Text);
			_PickupDate = new TransTextString(OpsText.EDTOLabelsIds.PICKUP_DATE, _OpsProcessor.Text);
			_EstOrderReady = new TransTextString(OpsText.EDTOLabelsIds.EST_ORDER_READY, _OpsProcessor.Text);
			_EstDeliveryQuote = new TransTextString(OpsText.EDTOLabelsIds.EST_DELIVERY_QUOTE, _OpsProcessor.Text);
			_EstDeliveryTime = new TransTextString(OpsText.EDTOLabelsIds.EST_DELIVERY_TIME, _OpsProcessor.Text);
			// The amount labels use ids named with an _ID suffix: SUBTOTAL_ID, SERVICE_FEE_ID and
			// TOTAL_ID.
			_Subtotal = new TransTextString(OpsText.EDTOLabelsIds.SUBTOTAL_ID, _OpsProcessor.Text);
			_ServiceFee = new TransTextString(OpsText.EDTOLabelsIds.SERVICE_FEE_ID, _OpsProcessor.Text);
			_Total = new TransTextString(OpsText.EDTOLabelsIds.TOTAL_ID, _OpsProcessor.Text);
			_CashIntendedButton = new TransTextString(OpsText.EDTOLabelsIds.INTEND_CASH_BUTTON, _OpsProcessor.Text);
			_CreditIntendedButton = new TransTextString(OpsText.EDTOLabelsIds.INTEND_CREDIT_BUTTON, _OpsProcessor.Text);
			_TakePreAuthButton = new TransTextString(OpsText.EDTOLabelsIds.TAKE_AUTHORIZATION_BUTTON, _OpsProcessor.Text);
			_TakePrePayButton = new TransTextString(OpsText.EDTOLabelsIds.TAKE_PRE_PAY_BUTTON, _OpsProcessor.Text);
			// PROVIDER_LABEL and COMPANY_NAME_LABEL back the DeliveryProvider and
			// DeliveryCompanyName properties.
			_DeliveryProvider = new TransTextString(OpsText.EDTOLabelsIds.PROVIDER_LABEL, _OpsProcessor.Text);
			_DeliveryCompanyName = new TransTextString(OpsText.EDTOLabelsIds.COMPANY_NAME_LABEL, _OpsProcessor.Text);
			_CourierName = new TransTextString(OpsText.EDTOLabelsIds.COURIER_NAME_LABEL, _OpsProcessor.Text);
			_CourierPhone = new TransTextString(OpsText.EDTOLabelsIds.COURIER_PHONE_LABEL, _OpsProcessor.Text);
			_LocateButton = new TransTextString(OpsText.EDTOLabelsIds.LOCATE_BUTTON, _OpsProcessor.Text);

			//Attention and required text
			_AttentionLabel = new TransTextString(OpsText.EDTOLabelsIds.ATTENTION, _OpsProcessor.Text);
			_RequiredLabel = new TransTextString(OpsText.EDTOLabelsIds.REQUIRED, _OpsProcessor.Text);

			//order status
			_UninitializedOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.UNINITIALIZED, _OpsProcessor.Text);
			// Each order status field takes the EOrderStatusNamesIds member of the same position
			// in this list; the FullyDelivered field uses the id FULLY_DELIRED as it is spelled in
			// that enum.
			_OpenOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.OPEN, _OpsProcessor.Text);
			_QueuedOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.QUEUED, _OpsProcessor.Text);
			_SubmittedOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.SUBMITTED, _OpsProcessor.Text);
			_PreparedOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.PREPARED, _OpsProcessor.Text);
			_PackagedOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.PACKAGED, _OpsProcessor.Text);
			_InTransitOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.INTRANSIT, _OpsProcessor.Text);
			_FullyDeliveredOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.FULLY_DELIRED, _OpsProcessor.Text);
			_PartiallyDeliveredOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.PARTIALLY_DELIVERED, _OpsProcessor.Text);
			_NotDeliveredOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.NOT_DELIVERED, _OpsProcessor.Text);
			_CancelledOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.CANCELLED, _OpsProcessor.Text);
			_CompleteOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.COMPLETE, _OpsProcessor.Text);
			_FutureOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.FUTURE, _OpsProcessor.Text);
			_LateOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.LATE, _OpsProcessor.Text);
			_WaitingOrderStatus = new TransTextString(OpsText.EOrderStatusNamesIds.WAITING, _OpsProcessor.Text);
			// Payment words come from EDTOLabelsIds again, not from EOrderStatusNamesIds like the
			// lines above.
			_Authorized = new TransTextString(OpsText.EDTOLabelsIds.AUTHORIZED, _OpsProcessor.Text);
			_PrePaid = new TransTextString(OpsText.EDTOLabelsIds.PREPAID, _OpsProcessor.Text);
			_Cash = new TransTextString(OpsText.EDTOLabelsIds.CASH, _OpsProcessor.Text);
			_Credit = new TransTextString(OpsText.EDTOLabelsIds.CREDIT, _OpsProcessor.Text);
			_Intended = new TransTextString(OpsText.EDTOLabelsIds.INTENDED, _OpsProcessor.Text);
			
			// Descriptors, the pay-and-confirm button and the search texts, all from
			// EDTOLabelsIds.
			_PreAuthDescriptor = new TransTextString(OpsText.EDTOLabelsIds.PREAUTH_DESCRIPTOR, _OpsProcessor.Text);
			_PrePayDescriptor = new TransTextString(OpsText.EDTOLabelsIds.PREPAY_DESCRIPTOR, _OpsProcessor.Text);
			_PayandConfirmOrderButton = new TransTextString(OpsText.EDTOLabelsIds.PAY_AND_CONFIRM_ORDER_BUTTON, _OpsProcessor.Text);
			_NewOrderButton = new TransTextString(OpsText.EDTOLabelsIds.NEW_ORDER_BUTTON, _OpsProcessor.Text);
			_SearchBoxInstructionText = new TransTextString(OpsText.EDTOLabelsIds.SEARCH_BOX_INSTRUCTION_TEXT, _OpsProcessor.Text);
			_ClearAllLink = new TransTextString(OpsText.EDTOLabelsIds.CLEAR_ALL_LINK, _OpsProcessor.Text);
			_SearchButton = new TransTextString(OpsText.EDTOLabelsIds.SEARCH_BUTTON, _OpsProcessor.Text);
			// Label texts for the properties ending in Label; ORDER_TYPE_LABEL and
			// ORDER_STATUS_LABEL here are the EDTOLabelsIds members, distinct from the
			// EDTOTransactionDashboardIds members used earlier.
			_CheckLabel = new TransTextString(OpsText.EDTOLabelsIds.CHECK_LABEL, _OpsProcessor.Text);
			_GuestNameLabel = new TransTextString(OpsText.EDTOLabelsIds.GUEST_NAME_LABEL, _OpsProcessor.Text);
			_OrderTypeLabel = new TransTextString(OpsText.EDTOLabelsIds.ORDER_TYPE_LABEL, _OpsProcessor.Text);
			_OrderTotalLabel = new TransTextString(OpsText.EDTOLabelsIds.ORDER_TOTAL_LABEL, _OpsProcessor.Text);
			_IntendedPaymentTypeLabel = new TransTextString(OpsText.EDTOLabelsIds.INTENDED_PAYMENT_TYPE_LABEL, _OpsProcessor.Text);
			_OrderStatusLabel = new TransTextString(OpsText.EDTOLabelsIds.ORDER_STATUS_LABEL, _OpsProcessor.Text);
			_DateTimeLabel = new TransTextString(OpsText.EDTOLabelsIds.DATE_TIME_LABEL, _OpsProcessor.Text);
			_PhoneLabel = new TransTextString(OpsText.EDTOLabelsIds.PHONE_LABEL, _OpsProcessor.Text);
			_CourierLabel = new TransTextString(OpsText.EDTOLabelsIds.COURIER_LABEL, _OpsProcessor.Text);
			_CourierStatusLabel = new TransTextString(OpsText.EDTOLabelsIds.COURIER_STATUS_LABEL, _OpsProcessor.Text);
			_ItemCountLabel = new TransTextString(OpsText.EDTOLabelsIds.ITEM_COUNT_LABEL, _OpsProcessor.Text);
			_CheckTotalLabel = new TransTextString(OpsText.EDTOLabelsIds.CHECK_TOTAL_LABEL, _OpsProcessor.Text);
			_DeliveryDateTimeLabel = new TransTextString(OpsText.EDTOLabelsIds.DELIVERY_DATE_TIME_LABEL, _OpsProcessor.Text);
			_PickupDateTimeLabel = new TransTextString(OpsText.EDTOLabelsIds.PICKUP_DATE_TIME_LABEL, _OpsProcessor.Text);
			_PostalLabel = new TransTextString(OpsText.EDTOLabelsIds.POSTAL_LABEL, _OpsProcessor.Text);
			// The three COURIER_CHOICES_* ids back the Any, Assigned and Unassigned driver status
			// properties.
			_AnyDriverStatusLabel = new TransTextString(OpsText.EDTOLabelsIds.COURIER_CHOICES_ANY, _OpsProcessor.Text);
			_AssignedDriverStatusLabel = new TransTextString(OpsText.EDTOLabelsIds.COURIER_CHOICES_ASSIGNED, _OpsProcessor.Text);
			_UnassignedDriverStatusLabel = new TransTextString(OpsText.EDTOLabelsIds.COURIER_CHOICES_UNASSIGNED, _OpsProcessor.Text);
			// ASSIGN_COURIER_CONTROL_STRING backs the CourierControlLabel property.
			_CourierControlLabel = new TransTextString(OpsText.EDTOLabelsIds.ASSIGN_COURIER_CONTROL_STRING, _OpsProcessor.Text);
			_CourierSearchBoxText = new TransTextString(OpsText.EDTOLabelsIds.COURIER_SEARCH_BOX_TEXT, _OpsProcessor.Text);
			// The only id in this method taken from EDialogIds.
			_ViewButtonLabel = new TransTextString(OpsText.EDialogIds.VIEW_BUTTON_LABEL, _OpsProcessor.Text);
		}

		/// <summary>
		/// Call after CurrentLangId changes, or after a repeat Initialize, so that bound views
		/// re-read their texts. It changes no data itself; it only raises the event.
		/// </summary>
		internal void Refresh()
		{
			// A null property name in PropertyChangedEventArgs means all properties have changed,
			// so a listener gets one event instead of one per property and re-reads every getter,
			// each of which resolves against the current language.
			OnPropertyChanged(null);
		}

		/// <summary>
		/// Raises PropertyChanged with the given name; Refresh is its only caller here.
		/// </summary>
		private void OnPropertyChanged(string name)
		{
			// With no subscribers the event field is null, so the check makes a call without
			// listeners do nothing instead of throwing.
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		#region properties

		/// <summary>
		/// Every getter follows one pattern: a null field yields null, otherwise GetString is
		/// called with the CurrentLangId read at that moment. Because a field can only be non-null
		/// after Initialize saw a non-null processor, a null _OpsProcessor is never dereferenced
		/// here.
		/// </summary>
		public string SearchGuestProfileButton => _SearchGuestProfileButton == null ? null : _SearchGuestProfileButton.GetString(_OpsProcessor.CurrentLangId);
		public string KeyboardButton => _KeyboardButton == null ? null : _KeyboardButton.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// Order status names, one property per EOrderStatusNamesIds entry built in Initialize;
		/// switching the language changes what these return on the next read, with no rebuild
		/// needed.
		/// </summary>
		public string UninitializedOrderStatus => _UninitializedOrderStatus == null ? null : _UninitializedOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string OpenOrderStatus => _OpenOrderStatus == null ? null : _OpenOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string QueuedOrderStatus => _QueuedOrderStatus == null ? null : _QueuedOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string SubmittedOrderStatus => _SubmittedOrderStatus == null ? null : _SubmittedOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string PreparedOrderStatus => _PreparedOrderStatus == null ? null : _PreparedOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string PackagedOrderStatus => _PackagedOrderStatus == null ? null : _PackagedOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string InTransitOrderStatus => _InTransitOrderStatus == null ? null : _InTransitOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string FullyDeliveredOrderStatus => _FullyDeliveredOrderStatus == null ? null : _FullyDeliveredOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string PartiallyDeliveredOrderStatus => _PartiallyDeliveredOrderStatus == null ? null : _PartiallyDeliveredOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string NotDeliveredOrderStatus => _NotDeliveredOrderStatus == null ? null : _NotDeliveredOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string CancelledOrderStatus => _CancelledOrderStatus == null ? null : _CancelledOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string CompleteOrderStatus => _CompleteOrderStatus == null ? null : _CompleteOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string FutureOrderStatus => _FutureOrderStatus == null ? null : _FutureOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string LateOrderStatus => _LateOrderStatus == null ? null : _LateOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		public string WaitingOrderStatus => _WaitingOrderStatus == null ? null : _WaitingOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// Payment wording; these return separate short strings that callers can show on their own
		/// or alongside other texts.
		/// </summary>
		public string Authorized => _Authorized == null ? null : _Authorized.GetString(_OpsProcessor.CurrentLangId);
		public string PrePaid => _PrePaid == null ? null : _PrePaid.GetString(_OpsProcessor.CurrentLangId);
		public string Cash => _Cash == null ? null : _Cash.GetString(_OpsProcessor.CurrentLangId);
		public string Credit => _Credit == null ? null : _Credit.GetString(_OpsProcessor.CurrentLangId);
		public string Intended => _Intended == null ? null : _Intended.GetString(_OpsProcessor.CurrentLangId);

		/// <summary>
		/// Guest, vehicle and address labels; GuestTitle resolves an EDTOGuestInformationIds id,
		/// the rest resolve EDTOLabelsIds ids.
		/// </summary>
		public string GuestTitle => _GuestTitle == null ? null : _GuestTitle.GetString(_OpsProcessor.CurrentLangId);
		public string Guest => _Guest == null ? null : _Guest.GetString(_OpsProcessor.CurrentLangId);
		public string Telephone => _Telephone == null ? null : _Telephone.GetString(_OpsProcessor.CurrentLangId);
		public string FirstName => _FirstName == null ? null : _FirstName.GetString(_OpsProcessor.CurrentLangId);
		public string LastName => _LastName == null ? null : _LastName.GetString(_OpsProcessor.CurrentLangId);
		public string Vehicle => _Vehicle == null ? null : _Vehicle.GetString(_OpsProcessor.CurrentLangId);
		public string VehicleDescription => _VehicleDescription == null ? null : _VehicleDescription.GetString(_OpsProcessor.CurrentLangId);
		public string VehiclePlate => _VehiclePlate == null ? null : _VehiclePlate.GetString(_OpsProcessor.CurrentLangId);
		public string Address => _Address == null ? null : _Address.GetString(_OpsProcessor.CurrentLangId);
		public string PostalCode => _PostalCode == null ? null : _PostalCode.GetString(_OpsProcessor.CurrentLangId);
		public string City => _City == null ? null : _City.GetString(_OpsProcessor.CurrentLangId);
		public string Address1 => _Address1 == null ? null : _Address1.GetString(_OpsProcessor.CurrentLangId);
		public string Address2 => _Address2 == null ? null : _Address2.GetString(_OpsProcessor.CurrentLangId);
		public string State => _State == null ? null : _State.GetString(_OpsProcessor.CurrentLangId);
		public string Country => _Country == null ? null : _Country.GetString(_OpsProcessor.CurrentLangId);
		public string OrderNotes => _OrderNotes == null ? null : _OrderNotes.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// Delivery and courier texts, resolved like the others at read time.
		/// </summary>
		public string DeliveryProvider => _DeliveryProvider == null ? null : _DeliveryProvider.GetString(_OpsProcessor.CurrentLangId);
		public string DeliveryCompanyName => _DeliveryCompanyName == null ? null : _DeliveryCompanyName.GetString(_OpsProcessor.CurrentLangId);
		public string CourierName => _CourierName == null ? null : _CourierName.GetString(_OpsProcessor.CurrentLangId);
		public string CourierPhone => _CourierPhone == null ? null : _CourierPhone.GetString(_OpsProcessor.CurrentLangId);
		public string LocateButton => _LocateButton == null ? null : _LocateButton.GetString(_OpsProcessor.CurrentLangId);
		public string NoCourier => _NoCourier == null ? null : _NoCourier.GetString(_OpsProcessor.CurrentLangId);
		
		/// <summary>
		/// These three resolve EErrorIds texts, so their wording comes from the error list of
		/// OpsText.
		/// </summary>
		public string GuestInformationRequired => _GuestInformationRequired == null ? null : _GuestInformationRequired.GetString(_OpsProcessor.CurrentLangId);
		public string VehicleInformationRequired => _VehicleInformationRequired == null ? null : _VehicleInformationRequired.GetString(_OpsProcessor.CurrentLangId);
		public string DeliveryAddressRequired => _DeliveryAddressRequired == null ? null : _DeliveryAddressRequired.GetString(_OpsProcessor.CurrentLangId);
		
		/// <summary>
		/// Generic button captions shared by any view bound to this object.
		/// </summary>
		public string ClearButton => _ClearButton == null ? null : _ClearButton.GetString(_OpsProcessor.CurrentLangId);
		public string SaveButton => _SaveButton == null ? null : _SaveButton.GetString(_OpsProcessor.CurrentLangId);
		public string CancelButton => _CancelButton == null ? null : _CancelButton.GetString(_OpsProcessor.CurrentLangId);
		
		/// <summary>
		/// Texts built from EDTOCheckFilterIds; CheckNumberFilter resolves the
		/// ORDER_NUMBER_FILTER_LABEL id.
		/// </summary>
		public string CheckFilterTitle => _CheckFilterTitle == null ? null : _CheckFilterTitle.GetString(_OpsProcessor.CurrentLangId);
		public string CheckFilter => _CheckFilter == null ? null : _CheckFilter.GetString(_OpsProcessor.CurrentLangId);
		public string CheckNumberFilter => _CheckNumberFilter == null ? null : _CheckNumberFilter.GetString(_OpsProcessor.CurrentLangId);
		public string GuestFilter => _GuestFilter == null ? null : _GuestFilter.GetString(_OpsProcessor.CurrentLangId);
		public string FirstNameFilter => _FirstNameFilter == null ? null : _FirstNameFilter.GetString(_OpsProcessor.CurrentLangId);
		public string LastNameFilter => _LastNameFilter == null ? null : _LastNameFilter.GetString(_OpsProcessor.CurrentLangId);
		public string TelephoneFilter => _TelephoneFilter == null ? null : _TelephoneFilter.GetString(_OpsProcessor.CurrentLangId);
		public string VehicleFilter => _VehicleFilter == null ? null : _VehicleFilter.GetString(_OpsProcessor.CurrentLangId);
		public string VehicleDescriptionFilter => _VehicleDescriptionFilter == null ? null : _VehicleDescriptionFilter.GetString(_OpsProcessor.CurrentLangId);
		public string VehiclePlateFilter => _VehiclePlateFilter == null ? null : _VehiclePlateFilter.GetString(_OpsProcessor.CurrentLangId);
		public string DeliveryFilter => _DeliveryFilter == null ? null : _DeliveryFilter.GetString(_OpsProcessor.CurrentLangId);
		public string PostalCodeFilter => _PostalCodeFilter == null ? null : _PostalCodeFilter.GetString(_OpsProcessor.CurrentLangId);
		public string CourierNameFilter => _CourierNameFilter == null ? null : _CourierNameFilter.GetString(_OpsProcessor.CurrentLangId);
		public string OrderStatusFilter => _OrderStatusFilter == null ? null : _OrderStatusFilter.GetString(_OpsProcessor.CurrentLangId);
		public string SelectOrderStatus => _SelectOrderStatus == null ? null : _SelectOrderStatus.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// All, ApplyFilter and ClearFilter also come from EDTOCheckFilterIds, unlike AllChecks
		/// below, which comes from EDTOLabelsIds.
		/// </summary>
		public string All => _All == null ? null : _All.GetString(_OpsProcessor.CurrentLangId);
		public string ApplyFilter => _ApplyFilter == null ? null : _ApplyFilter.GetString(_OpsProcessor.CurrentLangId);
		public string ClearFilter => _ClearFilter == null ? null : _ClearFilter.GetString(_OpsProcessor.CurrentLangId);

		/// <summary>
		/// Option texts built from the *_OPTION_LABEL ids of EDTOLabelsIds, plus
		/// AdjustCancelledCheck.
		/// </summary>
		public string AllChecks => _AllChecks == null ? null : _AllChecks.GetString(_OpsProcessor.CurrentLangId);
		public string FutureChecks => _FutureChecks == null ? null : _FutureChecks.GetString(_OpsProcessor.CurrentLangId);
		public string PickupPay => _PickupPay == null ? null : _PickupPay.GetString(_OpsProcessor.CurrentLangId);
		public string AssignDeliveryEmployee => _AssignDeliveryEmployee == null ? null : _AssignDeliveryEmployee.GetString(_OpsProcessor.CurrentLangId);
		public string UpdateStatus => _UpdateStatus == null ? null : _UpdateStatus.GetString(_OpsProcessor.CurrentLangId);
		public string PickupPersonArrival => _PickupPersonArrival == null ? null : _PickupPersonArrival.GetString(_OpsProcessor.CurrentLangId);
		public string AdjustCancelledCheck => _AdjustCancelledCheck == null ? null : _AdjustCancelledCheck.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// The property name differs from its field: ViewOrder returns the text of _PreviewOrder,
		/// which holds the PREVIEW_ORDER id, so bindings must use ViewOrder.
		/// </summary>
		public string ViewOrder => _PreviewOrder == null ? null : _PreviewOrder.GetString(_OpsProcessor.CurrentLangId);

		/// <summary>
		/// EDTOHomeDashboardIds texts; each read performs a fresh lookup rather than returning a
		/// stored string.
		/// </summary>
		public string ActiveChecks => _ActiveChecks == null ? null : _ActiveChecks.GetString(_OpsProcessor.CurrentLangId);
		public string LateChecks => _LateChecks == null ? null : _LateChecks.GetString(_OpsProcessor.CurrentLangId);
		public string QuoteTime => _QuoteTime == null ? null : _QuoteTime.GetString(_OpsProcessor.CurrentLangId);
		public string QuoteTimeDelivery => _QuoteTimeDelivery == null ? null : _QuoteTimeDelivery.GetString(_OpsProcessor.CurrentLangId);
		public string QuoteTimeInvalid => _QuoteTimeInvalid == null ? null : _QuoteTimeInvalid.GetString(_OpsProcessor.CurrentLangId);
		public string PendingTodayChecks => _PendingTodayChecks == null ? null : _PendingTodayChecks.GetString(_OpsProcessor.CurrentLangId);
		public string AllPendingChecks => _AllPendingChecks == null ? null : _AllPendingChecks.GetString(_OpsProcessor.CurrentLangId);

		/// <summary>
		/// EDTOTransactionDashboardIds texts for the required-field messages and the order type,
		/// payment and status captions.
		/// </summary>
		public string GuestNameRequired => _GuestNameRequired == null ? null : _GuestNameRequired.GetString(_OpsProcessor.CurrentLangId);
		public string GuestPhoneNumberRequired => _GuestPhoneNumberRequired == null ? null : _GuestPhoneNumberRequired.GetString(_OpsProcessor.CurrentLangId);
		public string GuestVehicleRequired => _GuestVehicleRequired == null ? null : _GuestVehicleRequired.GetString(_OpsProcessor.CurrentLangId);
		public string GuestAddressRequired => _GuestAddressRequired == null ? null : _GuestAddressRequired.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// OrderType and OrderStatus resolve ids separate from those behind OrderTypeLabel and
		/// OrderStatusLabel further down, so the two pairs can show different wording.
		/// </summary>
		public string OrderType => _OrderType == null ? null : _OrderType.GetString(_OpsProcessor.CurrentLangId);
		public string OrderPayment => _OrderPayment == null ? null : _OrderPayment.GetString(_OpsProcessor.CurrentLangId);
		public string OrderStatus => _OrderStatus == null ? null : _OrderStatus.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// Order action button captions from EDTOLabelsIds; PayandConfirmOrderButton keeps that
		/// exact casing, which bindings must match.
		/// </summary>
		public string ChangeDateTimeButton => _ChangeDateTimeButton == null ? null : _ChangeDateTimeButton.GetString(_OpsProcessor.CurrentLangId);
		public string CancelOrderButton => _CancelOrderButton == null ? null : _CancelOrderButton.GetString(_OpsProcessor.CurrentLangId);
		public string ReprintOrderChitButton => _ReprintOrderChitButton == null ? null : _ReprintOrderChitButton.GetString(_OpsProcessor.CurrentLangId);
		public string ConfirmOrderButton => _ConfirmOrderButton == null ? null : _ConfirmOrderButton.GetString(_OpsProcessor.CurrentLangId);
		public string PayandConfirmOrderButton => _PayandConfirmOrderButton == null ? null : _PayandConfirmOrderButton.GetString(_OpsProcessor.CurrentLangId);

		/// <summary>
		/// Tab, estimate, amount and payment button captions, each resolved against the current
		/// language on every read.
		/// </summary>
		public string ConfirmOrderTab => _ConfirmOrderTab == null ? null : _ConfirmOrderTab.GetString(_OpsProcessor.CurrentLangId);
		public string GuestInfoTab => _GuestInfoTab == null ? null : _GuestInfoTab.GetString(_OpsProcessor.CurrentLangId);
		public string OrderNotesTab => _OrderNotesTab == null ? null : _OrderNotesTab.GetString(_OpsProcessor.CurrentLangId);
		public string DeliveryInfoTab => _DeliveryInfoTab == null ? null : _DeliveryInfoTab.GetString(_OpsProcessor.CurrentLangId);
		public string PickupDate => _PickupDate == null ? null : _PickupDate.GetString(_OpsProcessor.CurrentLangId);
		public string EstOrderReady => _EstOrderReady == null ? null : _EstOrderReady.GetString(_OpsProcessor.CurrentLangId);
		public string EstDeliveryQuote => _EstDeliveryQuote == null ? null : _EstDeliveryQuote.GetString(_OpsProcessor.CurrentLangId);
		public string EstDeliveryTime => _EstDeliveryTime == null ? null : _EstDeliveryTime.GetString(_OpsProcessor.CurrentLangId);
		public string Subtotal => _Subtotal == null ? null : _Subtotal.GetString(_OpsProcessor.CurrentLangId);
		public string ServiceFee => _ServiceFee == null ? null : _ServiceFee.GetString(_OpsProcessor.CurrentLangId);
		public string Total => _Total == null ? null : _Total.GetString(_OpsProcessor.CurrentLangId);
		public string CashIntendedButton => _CashIntendedButton == null ? null : _CashIntendedButton.GetString(_OpsProcessor.CurrentLangId);
		public string CreditIntendedButton => _CreditIntendedButton == null ? null : _CreditIntendedButton.GetString(_OpsProcessor.CurrentLangId);
		public string TakePreAuthButton => _TakePreAuthButton == null ? null : _TakePreAuthButton.GetString(_OpsProcessor.CurrentLangId);
		public string TakePrePayButton => _TakePrePayButton == null ? null : _TakePrePayButton.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// Descriptor texts, followed by the attention and required labels built from the ATTENTION
		/// and REQUIRED ids.
		/// </summary>
		public string PreAuthDescriptor => _PreAuthDescriptor == null ? null : _PreAuthDescriptor.GetString(_OpsProcessor.CurrentLangId);
		public string PrePayDescriptor => _PrePayDescriptor == null ? null : _PrePayDescriptor.GetString(_OpsProcessor.CurrentLangId);
		public string AttentionLabel => _AttentionLabel == null ? null : _AttentionLabel.GetString(_OpsProcessor.CurrentLangId);
		public string RequiredLabel => _RequiredLabel == null ? null : _RequiredLabel.GetString(_OpsProcessor.CurrentLangId);

		/// <summary>
		/// Search and new-order texts built near the end of Initialize.
		/// </summary>
		public string NewOrderButton => _NewOrderButton == null ? null : _NewOrderButton.GetString(_OpsProcessor.CurrentLangId);
		public string SearchBoxInstructionText => _SearchBoxInstructionText == null ? null : _SearchBoxInstructionText.GetString(_OpsProcessor.CurrentLangId);
		public string ClearAllLink => _ClearAllLink == null ? null : _ClearAllLink.GetString(_OpsProcessor.CurrentLangId);
		public string SearchButton => _SearchButton == null ? null : _SearchButton.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// Captions for the properties ending in Label, resolved from EDTOLabelsIds.
		/// </summary>
		public string CheckLabel => _CheckLabel == null ? null : _CheckLabel.GetString(_OpsProcessor.CurrentLangId);
		public string GuestNameLabel => _GuestNameLabel == null ? null : _GuestNameLabel.GetString(_OpsProcessor.CurrentLangId);
		public string OrderTypeLabel => _OrderTypeLabel == null ? null : _OrderTypeLabel.GetString(_OpsProcessor.CurrentLangId);
		public string OrderTotalLabel => _OrderTotalLabel == null ? null : _OrderTotalLabel.GetString(_OpsProcessor.CurrentLangId);
		public string IntendedPaymentTypeLabel => _IntendedPaymentTypeLabel == null ? null : _IntendedPaymentTypeLabel.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// OrderStatusLabel resolves EDTOLabelsIds.ORDER_STATUS_LABEL, not the
		/// EDTOTransactionDashboardIds id behind OrderStatus.
		/// </summary>
		public string OrderStatusLabel => _OrderStatusLabel == null ? null : _OrderStatusLabel.GetString(_OpsProcessor.CurrentLangId);
		public string DateTimeLabel => _DateTimeLabel == null ? null : _DateTimeLabel.GetString(_OpsProcessor.CurrentLangId);
		public string PhoneLabel => _PhoneLabel == null ? null : _PhoneLabel.GetString(_OpsProcessor.CurrentLangId);
		public string CourierLabel => _CourierLabel == null ? null : _CourierLabel.GetString(_OpsProcessor.CurrentLangId);
		public string CourierStatusLabel => _CourierStatusLabel == null ? null : _CourierStatusLabel.GetString(_OpsProcessor.CurrentLangId);
		public string ItemCountLabel => _ItemCountLabel == null ? null : _ItemCountLabel.GetString(_OpsProcessor.CurrentLangId);
		public string CheckTotalLabel => _CheckTotalLabel == null ? null : _CheckTotalLabel.GetString(_OpsProcessor.CurrentLangId);
		public string DeliveryDateTimeLabel => _DeliveryDateTimeLabel == null ? null : _DeliveryDateTimeLabel.GetString(_OpsProcessor.CurrentLangId);
		public string PickupDateTimeLabel => _PickupDateTimeLabel == null ? null : _PickupDateTimeLabel.GetString(_OpsProcessor.CurrentLangId);
		public string PostalLabel => _PostalLabel == null ? null : _PostalLabel.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// CourierControlLabel resolves ASSIGN_COURIER_CONTROL_STRING; the three driver status
		/// labels resolve the COURIER_CHOICES_* ids.
		/// </summary>
		public string CourierControlLabel => _CourierControlLabel == null ? null : _CourierControlLabel.GetString(_OpsProcessor.CurrentLangId);
		public string AnyDriverStatusLabel => _AnyDriverStatusLabel == null ? null : _AnyDriverStatusLabel.GetString(_OpsProcessor.CurrentLangId);
		public string AssignedDriverStatusLabel => _AssignedDriverStatusLabel == null ? null : _AssignedDriverStatusLabel.GetString(_OpsProcessor.CurrentLangId);
		public string UnassignedDriverStatusLabel => _UnassignedDriverStatusLabel == null ? null : _UnassignedDriverStatusLabel.GetString(_OpsProcessor.CurrentLangId);
		public string CourierSearchBoxText => _CourierSearchBoxText == null ? null : _CourierSearchBoxText.GetString(_OpsProcessor.CurrentLangId);
		/// <summary>
		/// The only property backed by an EDialogIds id; like the rest, it returns null until
		/// Initialize has run with a usable Text.
		/// </summary>
		public string ViewButtonLabel => _ViewButtonLabel == null ? null : _ViewButtonLabel.GetString(_OpsProcessor.CurrentLangId);
		#endregion
	}
}
