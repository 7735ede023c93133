/*
 * Runs the guest profile search page and acts on what the user picks from it. The constructor
 * builds the localized text and the search view model and remembers the page panel that was
 * current; closing returns to that panel. From a result, EditPersonDetails checks edit rights and
 * opens a details operation that shares this search's customer provider and order callback.
 * StartOrderForCustomer applies the chosen customer either to the check already open or to a new
 * check of the selected order type, then closes the search page.
 */
using System;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops.GuestProfile.Models;
using Elmetor.Ops.GuestProfile.ViewModels;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Elmetor.PosCore.GuestProfile;
using Elmetor.Common;
using Elmetor.Ops.DTO;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Simphony.Customer.Data;

namespace Elmetor.Ops.Operations
{
    internal class GuestProfileSearchOperation : BaseOperations
    {
        #region Private Fields

        private Elmetor.Ops.State.PagePanel _lastPagePanel;

        #endregion

        #region Properties
        public GuestProfile.Models.GuestProfileText Text { get; set; }
        public GuestProfile.ViewModels.SearchViewModel SearchViewModel { get; set; }
        #endregion

        #region Constructors
        public GuestProfileSearchOperation(OpsProcessor opsProcessor)
        {
            OpsProcessor = opsProcessor ?? throw new ArgumentNullException(nameof(opsProcessor));

            try
            {
                Text = new GuestProfileText(OP);
                SearchViewModel = new SearchViewModel(Text, this);

                // Remembered so that closing the search returns to whatever page panel was showing
                // when the search opened.
                _lastPagePanel = OP.GetCurrentPagePanel();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the caller still gets an instance even when
                // Text or SearchViewModel was never set.
                LogUtils.LogException(@"Exception occured loading GuestProfileSearchOperation: ", ex, ErrorCode.SystemFailure);
                this.OpsProcessor.ShowError(EGuestProfileIds.GS_CANT_LOG_INIT);
            }
        }

        #endregion

        #region Overrides

        public override void Init()
        {
            base.Init();
        }

        public override void Close()
        {
            OnCloseForm();
        }
        #endregion

        #region BaseOperators Overrides
        public override string SystemTemplate
        {
            get
            {
                return @"GuestProfile.Views.GuestProfileSearchUI";
            }
        }
        public override string Title
        {
            get { return Text.SearchGuest; }
        }
        #endregion

        #region Private Methods
        private void OnCloseForm()
        {
            try
            {
                // The page is closed first, then the saved panel is shown again; a failure in
                // either step is logged and shown as a close error instead of propagating.
                ClosePage();
                OP.GoToPagePanel(_lastPagePanel);
            }
            catch (Exception ex)
            {
                LogUtils.LogException(@"Exception while executing OpsCommandType.Close : ", ex, ErrorCode.SystemFailure);
                OP.ShowError(EGuestProfileIds.GS_CANT_CLOSE);
            }
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Only Close is acted on, and every command returns Success regardless.
            switch (command.Command)
            {
                case OpsCommandType.Close:
                    OnCloseForm();
                    break;
            }
            return CommandResult.Success;
        }
        #endregion

        #region Operations
        internal void StartOrderForCustomer(PosCore.GuestProfile.Customer orderCustomer)
        {
            if (OpsContext.CheckActive) //We have to decide wether to switch ordertype because we are in the middle of an order, or because we are not in an order.
            {
                // With a check already open, the customer is sanitized into the guest check before
                // anything else, because every later call reads CustomerDetails rather than
                // orderCustomer.
                CS.GuestCheck.CustomerDetails = CS.GuestCheck.SanitizeCustomerDetails(orderCustomer);
                var currentDTOCheck = OpsContext.DeliveryTakeoutInfo.CurrentOpenDTOCheckInfo;
                // Guest, vehicle and address info are copied into the open delivery/takeout check
                // and each detail is refreshed; a RefreshQuote command is then processed through
                // the prior processor.
                currentDTOCheck.SetGuestInfo(CS.GuestCheck.CustomerDetails);
                currentDTOCheck.SetVehicleInfo(CS.GuestCheck.CustomerDetails);
                currentDTOCheck.SetAddressInfo(CS.GuestCheck.CustomerDetails);
                currentDTOCheck.RefreshGuestNameDetail();
                currentDTOCheck.RefreshGuestPhoneNumberDetail();
                currentDTOCheck.RefreshGuestVehicleDetail();
                currentDTOCheck.RefreshAllProperties();
                
                var command = new OpsCommand(OpsCommandType.RefreshQuote);
                OP.ProcessCommandPriorProcessor(command);
            }
            else
            {
                OpsContext.DeliveryTakeoutInfo.CheckInfoViewModel.SelectedCheck = null; //Reset the checkinfovm so the select check by ordertype will go through.
                // The guest fields are filled before the check begins, and the command's Number is
                // the key of the selected check list. If beginning the check fails, the fields are
                // cleared again so the customer does not remain on the form.
                OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.SetAllFields(orderCustomer);
                var command = new OpsCommand
                {
                    Command = OpsCommandType.BeginCheckByOrderType,
                    Number = OpsContext.DeliveryTakeoutInfo.SelectedCheckList.Key
                };
                var processorResult = OP.ProcessCommandPriorProcessor(command);

                if (!processorResult.IsSuccess)
                {
                    OpsContext.DeliveryTakeoutInfo.GuestInfoViewModel.ClearAllFields();
                }
            }

            // Both branches close the search page and return to the saved panel, even when the new
            // check failed to begin.
            Close();
        }

        internal void EditPersonDetails(PersonSummary personSummary)
        {
            // Editing is allowed outright when the signed-in employee's role grants it. Otherwise
            // an authorization for EditGuestProfile is requested, and a refusal returns here
            // without opening anything.
            var rolePrivileges = OP.DataStore.ReadRolePrivilegesByEmployee(OP.EmplSession.Employee.EmployeeID);
            if (!rolePrivileges.AllowEditOfGuestProfile)
            {
                if (!OP.CheckEmployeeTransAuth(
                    Elmetor.PosCore.DataStore.TransactionPrivileges.EditGuestProfile,
                    EAuthorizationIds.TF_GUEST_PROFILE_EDIT_AUTHORIZATION))
                {
                    return;
                }
            }

            // The details page receives this operation's StartOrderForCustomer and the search view
            // model's provider. It is pushed only if its constructor caught no exception, because
            // a failed one has already shown its own error.
            GuestProfileDetailsOperation operation = new GuestProfileDetailsOperation (OP, personSummary, StartOrderForCustomer, SearchViewModel.CustomerInformationProvider);
            if (!operation.ExceptionRaised)
            {
                OP.PushStackableRequest(operation);
            }
        }
        #endregion
    }
}
