using System;
using Elmetor.Ops;
using Elmetor.PosCore.Text;
using Elmetor.CashManagement;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.CashManagement;

namespace Elmetor.Ops
{
    /// <summary>
    /// Ops Employee Multi Selection Request
    /// </summary>
    /// <seealso cref="Elmetor.Ops.OpsTeamMemberRequest" />
    public class OpsEmployeeMultiSelectionRequest : OpsTeamMemberRequest
    {
        /// <summary>
        /// Assign Employees Label
        /// </summary>
        private ITranslatableString mAssignEmployeesLabel;
        /// <summary>
        /// Unassign Employees Label
        /// </summary>
        private ITranslatableString mUnassignEmployeesLabel;

        /// <summary>
        /// Save With No Employees Translation ID
        /// </summary>
        /// <value>
        /// Save With No Employees Translation ID
        /// </value>
        protected override Enum _SaveWithNoEmployeesPromptID
        {
            get
            {
                return OpsText.EECMMultiUserSelectIds.EECMSaveWithNoEmployeesPromptID;
            }
        }

        /// <summary>
        /// Added Employees Label
        /// </summary>
        /// <value>
        /// Added Employees Label
        /// </value>
        protected override string _AddedEmployeesLabel
        {
            get 
            {
                // Only the label matching the constructor's type is created, so any type other
                // than Assign reads the Unassign label; for a type that is neither, that label is
                // never set.
                if (transactionType == CMTransactionType.Assign)
                {
                    return mAssignEmployeesLabel.GetString(LanguageId);
                }
                else
                {
                    return mUnassignEmployeesLabel.GetString(LanguageId);
                }
            }
        }
        /// <summary>
        /// Allow Mutliple Selection
        /// </summary>
        private bool m_AllowMutlipleSelection = true;
        /// <summary>
        /// Allow All Visibility
        /// </summary>
        private bool m_AllowAllVisibility;
        /// <summary>
        /// Transaction Type
        /// </summary>
        private CMTransactionType transactionType;
        /// <summary>
        /// Receptacle Detail
        /// </summary>
        private Elmetor.CashManagement.CGwReceptacleDetail mReceptacleDetail;

        /// <summary>
        /// Initializes a new instance of the <see cref="OpsEmployeeMultiSelectionRequest"/> class.
        /// </summary>
        internal OpsEmployeeMultiSelectionRequest(TranslatedText tt, bool allowMultiSelect, CMTransactionType type, CGwReceptacleDetail receptacleDetail)
              : base(tt)
        {
            // This runs before transactionType is stored, so it works from the argument instead.
            InitTransalatableTexts(type);
            AllowMultipleSelection = allowMultiSelect;
            transactionType = type;
            mReceptacleDetail = receptacleDetail; ;
        }

        private void InitTransalatableTexts(CMTransactionType type)
        {
            if (type == CMTransactionType.Assign)
            {
                mAssignEmployeesLabel = new TransTextString(OpsText.EECMMultiUserSelectIds.EECMAssignedEmployeeLabelID, _TranslatedText);
            }
            else if (type == CMTransactionType.Unassign)
            {
                mUnassignEmployeesLabel = new TransTextString(OpsText.EECMMultiUserSelectIds.EECMUnassignedEmployeeLabelID, _TranslatedText);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow multiple selection]. Will
        /// Dis-enable the Add/Remove All buttons when not applicable if set to false.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow multiple selection]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowMultipleSelection
        {
            get
            {
                return m_AllowMutlipleSelection;
            }
            // Also shows or hides the Add All and Remove All buttons and notifies the view about
            // both.
            set
            {
                m_AllowMutlipleSelection = value;
                ShowRemoveAllButton = value;
                ShowAddAllButton = value;
                OnPropertyChanged("ShowRemoveAllButton");
                OnPropertyChanged("ShowAddAllButton");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [allow all visibility].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [allow all visibility]; otherwise, <c>false</c>.
        /// </value>
        public bool AllowAllVisibility
        {
            get
            {
                return m_AllowAllVisibility;
            }
            // Also shows or hides the Allow All button.
            set
            {
                m_AllowAllVisibility = value;
                ShowAllowAllButton = value;
                OnPropertyChanged("ShowAllowAllButton");
            }
        }

        /// <summary>
        /// Adds the selected employee to team mememberlist.
        /// </summary>
        public override CommandResult AddSelectedEmployeeToTeamMememberList()
        {
            // Checks run in order: no employees available, nothing selected, then the
            // single-selection limit.
            if (_EmployeeList.Count == 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.ETouchAddTeamMemberNoEmployeesForSelectionError);
                return CommandResult.Cancelled;
            }

            if (SelectedEmployee == null)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.ECashGenericFunctionalityNotYetSupportedError);
                return CommandResult.Cancelled;
            }

            // In single-selection mode a second team member is refused once one is already in the
            // list.
            if (!AllowMultipleSelection && _EmployeeTeamMemberList.Count > 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.ECMAssignTeamMemberTransactionNotAllowedToAddMultiEmployeesError);
                return CommandResult.Cancelled;
            }

            if (SelectedEmployee != null)
            {
                // New team members go to the top of the list, and the employee leaves the
                // available list, so no one appears in both lists.
                _EmployeeTeamMemberList.Insert(0, SelectedEmployee as EmployeeSelectionRequestEntry);
                _EmployeeList.Remove(SelectedEmployee as EmployeeSelectionRequestEntry);

                _EmployeeList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
                _EmployeeTeamMemberList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();

                // The selection is cleared so a repeated Add cannot move the same entry again.
                SelectedEmployee = null;
            }

            return CommandResult.Success;
        }

        /// <summary>
        /// Remove selected employee to team mememberlist.
        /// </summary>
        public override CommandResult RemoveSelectedEmployeeFromTeamMememberList()
        {
           if (_EmployeeTeamMemberList.Count == 0)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.ECMUnassignTeamMemberListEmptyError);
                return CommandResult.Cancelled;
            }

            // An empty selection reports the generic error message rather than a specific one.
            if (SelectedEmployeeToRemove == null)
            {
                OpsContext.OpsProcessor.ShowMessage(OpsText.EErrorIds.ECashGenericFunctionalityNotYetSupportedError);
                return CommandResult.Cancelled;
            }

            if (SelectedEmployeeToRemove != null)
            {
                // The removed employee goes back to the top of the available list.
                _EmployeeList.Insert(0, SelectedEmployeeToRemove as EmployeeSelectionRequestEntry);
                _EmployeeTeamMemberList.Remove(SelectedEmployeeToRemove as EmployeeSelectionRequestEntry);

                _EmployeeList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();
                _EmployeeTeamMemberList.RenderingUIListAfterEmployeeAddedRemovedAsTeamMember();

                SelectedEmployeeToRemove = null;
            }

            return CommandResult.Success;
        }
    }
}
