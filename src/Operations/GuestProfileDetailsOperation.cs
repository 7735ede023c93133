/*
 * Shows the details of one guest profile as a stackable page. The constructor turns a
 * search-result summary into a full person record, builds the text and the details view model
 * around it, and remembers the page panel that was current. Closing, by Close or by a Close
 * command, shuts the page and returns to that panel. Construction errors are caught and flagged
 * through ExceptionRaised instead of being thrown, so callers check that flag before pushing the
 * operation.
 */
using System;
using Elmetor.EGatewayHandlerCommon;
using Elmetor.LES.EGateway;
using Elmetor.Ops.GuestProfile.Models;
using Elmetor.Ops.GuestProfile.ViewModels;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.State;
using Simphony.Customer;
using Simphony.Customer.Data;
using Elmetor.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.GuestProfile;
using Person = Simphony.Customer.Data.Person;

namespace Elmetor.Ops.Operations
{
    internal class GuestProfileDetailsOperation : BaseOperations
    {
        #region Private Fields

        private Elmetor.Ops.State.PagePanel _lastPagePanel;
        private ICustomerInformationProvider _provider;
        /// <summary>
        /// Set only when the constructor catches an exception, and exposed read-only through
        /// ExceptionRaised.
        /// </summary>
        private bool _exceptionRaised;

        #endregion

        /// <summary>
        /// Stored unchanged from the constructor and never invoked inside this class; anything
        /// holding the operation can reach it, such as the view model that is given this instance.
        /// </summary>
        internal Action<PosCore.GuestProfile.Customer> StartOrderForCustomer;

        #region Properties
        public GuestProfile.Models.GuestProfileText Text { get; set; }
        public object ViewModel { get; set; }
        public Person Person { get; private set; }
        public bool ExceptionRaised { get { return _exceptionRaised; } }
        #endregion

        #region Constructors
        public GuestProfileDetailsOperation(OpsProcessor opsProcessor, PersonSummary personSummary, Action<PosCore.GuestProfile.Customer> startOrderForCustomer, ICustomerInformationProvider provider)
        {
            OpsProcessor = opsProcessor ?? throw new ArgumentNullException(nameof(opsProcessor));
            _provider = provider;
            _exceptionRaised = false;
            StartOrderForCustomer = startOrderForCustomer;

            try
            {
                // A summary with no provider id has no backing record to fetch, so the person is
                // built locally from the summary's names. A phone or email entry is added only
                // when that field is non-empty; otherwise the full details come from GetDetails.
                if (String.IsNullOrEmpty(personSummary.ProviderId))
                {
                    Person = new Person();

                    Person.Name.First = personSummary.FirstName;
                    Person.Name.Last = personSummary.LastName;

                    if (!String.IsNullOrEmpty(personSummary.Phone))
                    {
                        Person.Phones.Add(new Phone() { PhoneNumber = personSummary.Phone });
                    }

                    if (!String.IsNullOrEmpty(personSummary.Email))
                    {
                        Person.Emails.Add(new EmailAddress() { Address = personSummary.Email });
                    }
                }
                else
                {
                    Person = personSummary.GetDetails();
                }
                Text = new GuestProfileText(OP);
                ViewModel = new DetailsViewModel(Text, this, Person, _provider);

                // Captured after the view model exists, so OnCloseForm can return to the page that
                // was showing before this one opened; if an earlier step throws, it stays unset.
                _lastPagePanel = OP.GetCurrentPagePanel();
            }
            catch (Exception ex)
            {
                // The exception is not rethrown, so the object still exists while Text, ViewModel
                // or Person may be unset; EditPersonDetails checks ExceptionRaised and skips
                // pushing such an instance.
                this._exceptionRaised = true;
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
                return @"GuestProfile.Views.GuestProfileDetailsUI";
            }
        }
        public override string Title
        {
            get { return Text.ViewDetail; }
        }
        #endregion

        #region Private Methods
        private void OnCloseForm()
        {
            try
            {
                // The page is closed before navigating back to the saved panel; if either step
                // fails, it is logged and reported with a close error rather than propagated.
                ClosePage();
                OP.GoToPagePanel(_lastPagePanel);
            }
            catch (Exception ex)
            {
                LogUtils.LogException(@"Exception while executing OpsCommandType.Close : ", ex, ErrorCode.SystemFailure);
                OP.ShowError(EGuestProfileIds.GS_CANT_CLOSE);
            }
        }

        /// <summary>
        /// Only Close is acted on, and every command, recognized or not, returns Success.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.Close:
                    OnCloseForm();
                    break;
            }
            return CommandResult.Success;
        }
        #endregion
    }
}
