/*
 * Edits the customer and amount fields of one deposit at a time, stepping through a filtered
 * deposit list by index. SetDepositInfo copies the selected record's detail data into bindable
 * properties, the user changes those properties through pop-up keyboards, and Save writes them
 * back onto the same in-memory detail record. IsDirty compares the properties with that record, so
 * Prev, Next and Cancel can ask whether to save before the edits are overwritten by another record
 * or the page closes. Every property setter raises a change notification so that a bound view
 * refreshes.
 */
using System;
using System.Linq;
using System.Text;
using Elmetor.PosCore.DataStore;
using AccountID = Elmetor.PosCore.DataStore.DataId<Elmetor.PosCore.DataStore.DbRecords.DbAccount>;
using TransactionID = Elmetor.PosCore.DataStore.DataId<Elmetor.PosCore.DataStore.DbRecords.DbTransaction>;
using Elmetor.PosCore;
using Elmetor.Ops.Input;
using Elmetor.Ops;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.Operations
{
    /// <summary>
    /// Holds the edited values in its own properties until Save copies them onto DepositDetail.Data
    /// of the current DepositInfo, which is replaced whenever the index moves.
    /// </summary>
    internal class EditDeposit : BaseOperations
    {
        /// <summary>
        /// Position in m_FilteredDepositList; PreviousDeposit and NextDeposit keep it within 0 to
        /// Count - 1, and SetDepositInfo ignores it when it falls outside that range.
        /// </summary>
        private int m_SelectedIndex;
        /// <summary>
        /// Chooses which field ProcessKeyBoardCommand edits; only "FirstName", "LastName",
        /// "Address", "Description" and "Notes" are handled, and any other value, including the
        /// empty default, makes the keyboard command do nothing.
        /// </summary>
        public string Sender = String.Empty;

        /// <summary>
        /// SetDepositInfo is called last because it reads the index, list and processor assigned
        /// just above; when the list or index yields no record, the depositInfo passed in is still
        /// used to fill the fields.
        /// </summary>
        public EditDeposit(int selectedIndex, OpsProcessor op, DepositInfo depositInfo, VirtualDepositInfoList depositList)
        {
            m_SelectedIndex = selectedIndex;
            m_FilteredDepositList = depositList;
            m_DepositInfo = depositInfo;
            OpsProcessor = op;
            SetDepositInfo();
        }

        private DepositInfo m_DepositInfo;
        /// <summary>
        /// DepositNumber is derived from this value, so the setter raises a change notification for
        /// it as well.
        /// </summary>
        public DepositInfo DepositInfo
        {
            get
            {
                return m_DepositInfo;
            }
            set
            {
                m_DepositInfo = value;
                OnPropertyChanged("DepositInfo");
                OnPropertyChanged("DepositNumber");
            }
        }

        public override string SystemTemplate
        {
            get
            {
                return "Operations.Deposit.EditDeposit";
            }
        }

        public override string Title
        {
            get
            {
                return OP.Text.GetString(OpsText.EEditMenuItemAvailabilityIds.ID0, OP.CurrentLangId);
            }
        }

        #region Properties
        public string CustomerFirstName
        {
            get
            {
                return _CustomerFirstName;
            }
            set
            {
                _CustomerFirstName = value;
                OnPropertyChanged("CustomerFirstName");
            }
        }
        private string _CustomerFirstName;

        public string CustomerLastName
        {
            get
            {
                return _CustomerLastName;
            }
            set
            {
                _CustomerLastName = value;
                OnPropertyChanged("CustomerLastName");
            }
        }
        private string _CustomerLastName;

        public string CustomerAddress1
        {
            get
            {
                return _CustomerAddress1;
            }
            set
            {
                _CustomerAddress1 = value;
                OnPropertyChanged("CustomerAddress1");
            }
        }
        private string _CustomerAddress1;

        public string CustomerAddress2
        {
            get
            {
                return _CustomerAddress2;
            }
            set
            {
                _CustomerAddress2 = value;
                OnPropertyChanged("CustomerAddress2");
            }
        }
        private string _CustomerAddress2;

        public string CustomerAddress3
        {
            get
            {
                return _CustomerAddress3;
            }
            set
            {
                _CustomerAddress3 = value;
                OnPropertyChanged("CustomerAddress3");
            }
        }
        private string _CustomerAddress3;

        public string CustomerPhone
        {
            get
            {
                return _CustomerPhone;
            }
            set
            {
                _CustomerPhone = value;
                OnPropertyChanged("CustomerPhone");
            }
        }
        private string _CustomerPhone;

        public string CustomerAltPhone
        {
            get
            {
                return _CustomerAltPhone;
            }
            set
            {
                _CustomerAltPhone = value;
                OnPropertyChanged("CustomerAltPhone");
            }
        }
        private string _CustomerAltPhone;

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                OnPropertyChanged("Description");
            }
        }
        private string _Description;

        public string Notes
        {
            get
            {
                return _Notes;
            }
            set
            {
                _Notes = value;
                OnPropertyChanged("Notes");
            }
        }
        private string _Notes;

        public decimal DepositAmount
        {
            get
            {
                return _DepositAmount;
            }
            set
            {
                _DepositAmount = value;
                OnPropertyChanged("DepositAmount");
            }
        }
        private decimal _DepositAmount;

        /// <summary>
        /// Read-only; gives the deposit id of the current record, or an empty string while no
        /// deposit is set.
        /// </summary>
        public string DepositNumber
        {
            get
            {
                if (DepositInfo != null)
                {
                    return DepositInfo.DepositDetail.Data.mDepositId.ToString();
                }
                return String.Empty;
            }
        }

        /// <summary>
        /// May be null, in which case PreviousDeposit and NextDeposit do nothing and SetDepositInfo
        /// only refills the fields from the existing DepositInfo.
        /// </summary>
        private VirtualDepositInfoList m_FilteredDepositList;
        #endregion

        /// <summary>
        /// Shows an alpha keyboard seeded with the chosen field's current value and stores the
        /// result only when the request runs successfully and returns a non-null value, so
        /// cancelling the keyboard leaves the field as it was.
        /// </summary>
        public void ProcessKeyBoardCommand()
        {
            AlphaRequest req = new AlphaRequest();

            if (Sender == "FirstName")
            {
                req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ID42, OpsText.EEditDepositsIds.ID4);
                req.InitialValue = CustomerFirstName;
                // Name fields accept up to 40 characters, while address, description and notes
                // accept up to 256.
                req.BufferLength = 40;

                if (OpsContext.OpsProcessor.RunRequest(req))
                {
                    if (req.Value != null)
                    {
                        CustomerFirstName = req.Value;
                    }
                }

            }
            else if (Sender == "LastName")
            {
                req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ID43, OpsText.EEditDepositsIds.ID5);
                req.InitialValue = CustomerLastName;
                req.BufferLength = 40;

                if (OpsContext.OpsProcessor.RunRequest(req))
                {
                    if (req.Value != null)
                    {
                        CustomerLastName = req.Value;
                    }
                }

            }
            else if (Sender == "Address")
            {
                // Only the first address line is edited here, which is the line SetDepositInfo
                // loads and Save writes back.
                req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ID49, OpsText.EEditDepositsIds.ID13);
                req.InitialValue = CustomerAddress1;
                req.BufferLength = 256;

                if (OpsContext.OpsProcessor.RunRequest(req))
                {
                    if (req.Value != null)
                    {
                        CustomerAddress1 = req.Value;
                    }
                }
            }
            else if (Sender == "Description")
            {
                req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ID47, OpsText.EEditDepositsIds.ID11);
                req.InitialValue = Description;
                req.BufferLength = 256;

                if (OpsContext.OpsProcessor.RunRequest(req))
                {
                    if (req.Value != null)
                    {
                        Description = req.Value;
                    }
                }
            }
            else if (Sender == "Notes")
            {
                req.Init(OpsContext.OpsProcessor.Text, OpsText.EEditDepositsIds.ID48, OpsText.EEditDepositsIds.ID12);
                req.InitialValue = Notes;
                req.BufferLength = 256;

                if (OpsContext.OpsProcessor.RunRequest(req))
                {
                    if (req.Value != null)
                    {
                        Notes = req.Value;
                    }
                }
            }
        }

        /// <summary>
        /// On the first deposit the index stays at 0 but the record is still reloaded, which
        /// replaces the properties with the record's stored values.
        /// </summary>
        private void PreviousDeposit()
        {
            if (m_FilteredDepositList != null)
            {
                if (m_SelectedIndex > 0)
                {
                    m_SelectedIndex--;
                }
                SetDepositInfo();
            }
        }

        private void NextDeposit()
        {
            if (m_FilteredDepositList != null)
            {
                // For example, with Count 3 and index 2 the index stays 2 and the same deposit is
                // reloaded.
                if (m_SelectedIndex < m_FilteredDepositList.Count - 1)
                {
                    m_SelectedIndex++;
                }
                SetDepositInfo();
            }
        }

        /// <summary>
        /// Builds a new DepositInfo from the data store for the selected list entry, then copies
        /// its detail fields into the properties; afterwards IsDirty returns false until a field is
        /// edited again.
        /// </summary>
        private void SetDepositInfo()
        {
            if (OP != null && m_FilteredDepositList != null)
            {
                // An out-of-range index or a null detail keeps the current DepositInfo, so the
                // fields below are refilled from it and any unsaved edits are discarded.
                if (m_SelectedIndex >= 0 && m_SelectedIndex < m_FilteredDepositList.Count)
                {
                    DbDepositDetail detailsDef = m_FilteredDepositList.GetSelectedDepositDef(m_SelectedIndex);
                    if (detailsDef != null)
                    {
                        DepositInfo = new DepositInfo(detailsDef.Data.mDepositId, OP.OpsContext, OP.DataStore, OP.CurrentLangId);
                    }
                }
            }
            if (m_DepositInfo != null)
            {
                CustomerFirstName = m_DepositInfo.DepositDetail.Data.mFirstname;
                CustomerLastName = m_DepositInfo.DepositDetail.Data.mLastname;
                CustomerAddress1 = m_DepositInfo.DepositDetail.Data.mAddress;
                CustomerPhone = m_DepositInfo.DepositDetail.Data.mPhoneNumber1;
                CustomerAltPhone = m_DepositInfo.DepositDetail.Data.mPhoneNumber2;
                Description = m_DepositInfo.DepositDetail.Data.mDescription;
                Notes = m_DepositInfo.DepositDetail.Data.mDepositNotes;
                DepositAmount = m_DepositInfo.DepositDetail.Data.mDepositAmount;
            }
        }

        /// <summary>
        /// Prev, Next and Cancel call CheckToSave first because the step after each of them
        /// overwrites or drops the edited properties; commands not listed still return Success.
        /// </summary>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            switch (command.Command)
            {
                case OpsCommandType.DialogPrev:
                    CheckToSave();
                    PreviousDeposit();
                    break;
                case OpsCommandType.DialogNext:
                    CheckToSave();
                    NextDeposit();
                    break;
                // Ok writes the edits and returns Save's result without asking the user and
                // without closing the page.
                case OpsCommandType.DialogOk:
                    return Save();
                case OpsCommandType.DialogCancel:
                    CheckToSave();
                    ClosePage();
                    break;
                case OpsCommandType.PopupAlphaNumericKeyboard:
                    ProcessKeyBoardCommand();
                    break;
                default:
                    break;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Copies the properties onto the current record's detail data; it returns Success whether
        /// or not a deposit is loaded.
        /// </summary>
        private CommandResult Save()
        {
            if (DepositInfo != null)
            {
                m_DepositInfo.DepositDetail.Data.mFirstname = CustomerFirstName;
                m_DepositInfo.DepositDetail.Data.mLastname = CustomerLastName;
                m_DepositInfo.DepositDetail.Data.mAddress = CustomerAddress1;
                m_DepositInfo.DepositDetail.Data.mPhoneNumber1 = CustomerPhone;
                m_DepositInfo.DepositDetail.Data.mPhoneNumber2 = CustomerAltPhone;
                m_DepositInfo.DepositDetail.Data.mDescription = Description;
                m_DepositInfo.DepositDetail.Data.mDepositNotes = Notes;
                m_DepositInfo.DepositDetail.Data.mDepositAmount = DepositAmount;
            }
            return CommandResult.Success;
        }

        /// <summary>
        /// Asks only when a field differs from the record; declining leaves the record unchanged,
        /// and the edits are then lost by the caller's next step.
        /// </summary>
        private void CheckToSave()
        {
            if (IsDirty())
            {
                bool doSave = OP.AskQuestion(OpsText.EEditDepositsIds.ID27);
                
                if (doSave)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// Compares each edited property with the record, using value equality for the strings and
        /// the decimal; with no deposit loaded nothing counts as changed.
        /// </summary>
        private bool IsDirty()
        {
            if (m_DepositInfo != null)
            {
                if (m_DepositInfo.DepositDetail.Data.mFirstname != CustomerFirstName ||
                    m_DepositInfo.DepositDetail.Data.mLastname != CustomerLastName ||
                    m_DepositInfo.DepositDetail.Data.mAddress != CustomerAddress1 ||
                    m_DepositInfo.DepositDetail.Data.mDescription != Description ||
                    m_DepositInfo.DepositDetail.Data.mDepositAmount != DepositAmount ||
                    m_DepositInfo.DepositDetail.Data.mPhoneNumber1 != CustomerPhone ||
                    m_DepositInfo.DepositDetail.Data.mPhoneNumber2 != CustomerAltPhone ||
                    m_DepositInfo.DepositDetail.Data.mDepositNotes != Notes)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
