/*
 * Drives a cash-management change-order dialog in which the operator enters, per unit of one cash
 * class, either a piece count or a money amount for a chosen day of the week. The constructor
 * calls Initialize, which resolves the receptacle, par level, cash class and the server's
 * transaction list in sequence; any failure leaves the request uninitialized so Update builds
 * nothing. Update turns the par level items for the selected day into DenominatedEntry rows,
 * prefilling each with the par value minus what the server reports, or with the quantities of an
 * existing change order for that day. Commands from the dialog move through the rows, validate the
 * entry buffer back into the selected row and recompute the grand Total, while Save and OK are
 * gated by privilege, offline and zero-total checks.
 */
using Elmetor.CashManagement;
using Elmetor.LES.EGateway;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.IntegratedCashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.Ops.PosCoreText;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Elmetor.Ops
{
    //-----------------------------------------------------------------------------------
    public class OpsChangeOrderRequest : OpsEntryRequest
    {
        private DataStoreClient mDS;
        private OpsProcessor mOP;

        /// <summary>
        /// Backing list for the day-of-week selector, exposed untyped through DaysOfWeek; nothing
        /// in this class fills it.
        /// </summary>
        private ObservableCollection<OpsSelectionEntry> m_DayOfWeekList = new ObservableCollection<OpsSelectionEntry>();
        /// <summary>
        /// Index of the selected day; it is cast straight to EDaysOfWeekIds, so index and enum
        /// value must line up.
        /// </summary>
        private int m_SelectedDayOfWeekIndex;
        private int m_SelectedIndex;
        /// <summary>
        /// One row per unit of the cash class for the selected day; Update replaces it each time it
        /// runs.
        /// </summary>
        private ObservableCollection<DenominatedEntry> m_DenominatedEntries = new ObservableCollection<DenominatedEntry>();
        private decimal m_Total;
        private string m_TotalText = string.Empty;
        private DbCmItem m_Item;
        /// <summary>
        /// Existing change order passed in by the caller; its item id sets the decimal places in
        /// the constructor, so it must be non-null there, and Update reuses its quantities when its
        /// day matches.
        /// </summary>
        private CGwChangeOrder m_ChangeOrder;
        /// <summary>
        /// Transaction list returned by the cash management service; Update subtracts its per-unit
        /// quantities from the par values.
        /// </summary>
        private CGwICMCountResp m_CountResp;
        /// <summary>
        /// Set by Initialize only when every lookup succeeded; Update does nothing while it is
        /// false.
        /// </summary>
        private bool m_Initialized;
        private EDaysOfWeekIds m_DayOfWeek;
        private CGwReceptacleDetail m_ReceptacleDetail;
        private DbCmReceptacle m_Receptacle;
        /// <summary>
        /// May arrive null from the caller, in which case Initialize loads it through the
        /// receptacle's template.
        /// </summary>
        private DbCmParLevel m_ParLevel;
        //-------------------------------------------------------------------------------
        private int m_MaxCountSize = 7;
        /// <summary>
        /// Turned "Red" whenever a typed value is rejected and back to "Black" once one is
        /// accepted.
        /// </summary>
        private string m_CurrentOperationTextColor = "Black";

        //-----------------------------------------------------------------------------------

        private bool m_nextEnabled = true;
        private bool m_previousEnabled;
        private int m_DecimalPlaces;

        /// <summary>
        /// Stores the context and its data store and processor before anything else, because
        /// Initialize reads them; trackChanges decides whether the Save button is shown, which in
        /// turn switches on the extra checks applied to DialogOk.
        /// </summary>
        public OpsChangeOrderRequest(OpsContext context, Elmetor.PosCore.Text.ITranslatableString title, CGwReceptacleDetail receptacleDetail,
            EDaysOfWeekIds dayOfWeek, CGwChangeOrder changeOrder, bool trackChanges, DbCmParLevel parLevel)
        {
            OpsContext = context;
            mDS = this.OpsContext.DataStore;
            mOP = this.OpsContext.OpsProcessor;
            TranslatableTitle = title;
            m_DayOfWeek = dayOfWeek;
            m_ReceptacleDetail = receptacleDetail;
            m_ChangeOrder = changeOrder;
            ShowSaveButton = trackChanges;
            m_ParLevel = parLevel;
            // Decimal places come from the change order's cash class, so this dereference needs a
            // non-null change order.
            m_DecimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(mOP, m_ChangeOrder.mCmItemID);
            RequestType = OpsRequestType.CountSheetRequest;
            TemplateName = "Request.ChangeOrder";
            ResourceName = "ChangeOrderDialog";

            SetBufferLength(m_MaxCountSize);

            // Runs last, once every field it depends on has been set.
            Initialize(receptacleDetail);
        }

        // Enable/Disable Next Screen
        //-----------------------------------------------------------------------
        public bool NextEnabled
        {
            get
            {
                return m_nextEnabled;
            }
            set
            {
                // Raises the notification only on an actual change, so repeated assignments from
                // the navigation code cause no extra UI refreshes.
                if (m_nextEnabled != value)
                {
                    m_nextEnabled = value;
                    OnPropertyChanged("NextEnabled");
                }
            }
        }

        // Enable/Disable Previous Screen
        //-----------------------------------------------------------------------
        public bool PreviousEnabled
        {
            get
            {
                return m_previousEnabled;
            }
            set
            {
                if (m_previousEnabled != value)
                {
                    m_previousEnabled = value;
                    OnPropertyChanged("PreviousEnabled");
                }
            }
        }

        /// <summary>
        /// Stays true unless the Save command succeeds, which sets it false before closing the
        /// request.
        /// </summary>
        private bool m_submit = true;
        public bool Submit
        {
            get { return m_submit; }
        }

        public int CountingMethod
        {
            // Read live on each access; elsewhere in this class 1 is treated as count-by-unit and
            // 2 as count-by-total.
            get { return this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod; }
        }

        public bool IsInitialized
        {
            get { return m_Initialized; }
        }

        public ObservableCollection<DenominatedEntry> DenominatedEntries
        {
            get { return m_DenominatedEntries; }
            set
            {
                m_DenominatedEntries = value;
                OnPropertyChanged("DenominatedEntries");
            }
        }

        public object DaysOfWeek
        {
            get { return m_DayOfWeekList; }
        }

        public decimal Total
        {
            get { return m_Total; }
            set
            {
                if (m_Total != value)
                {
                    m_Total = value;
                    OnPropertyChanged("Total");
                }
            }
        }

        public string CurrentOperationTextColor
        {
            get
            {
                return m_CurrentOperationTextColor;
            }
            private set
            {
                m_CurrentOperationTextColor = value;
                OnPropertyChanged("CurrentOperationTextColor");
            }
        }

        /// <summary>
        /// Uses the stored index as the enum value to look up its translated name.
        /// </summary>
        public string GetSelectedDayOfWeek()
        {
            return PosCoreTransText.Text.GetString((EDaysOfWeekIds)SelectedDayOfWeek, LanguageId);
        }

        public string TotalText
        {
            get
            {
                TransTextString totalTextItem = new TransTextString(EECMChangeOrderRequestIds.TotalText, OpsContext.OpsProcessor.Text);
                return totalTextItem.GetString(LanguageId);
            }
        }

        public string SelectDayOfWeekTitle
        {
            get
            {
                TransTextString t = new TransTextString(ESelectMenuItemIds.SelectDayText, OpsContext.OpsProcessor.Text);
                return t.GetString(LanguageId);
            }
        }

        public string SelectDayOfWeekText
        {
            get
            {
                TransTextString selectDayOfWeekText = new TransTextString (EPromptsIds.SelectDayOfWeek, OpsContext.OpsProcessor.Text);
                return selectDayOfWeekText.GetString(LanguageId);
            }
        }

        public string EntryAreaText
        {
            get
            {
                TransTextString entryTextItem = null;
                // Method 1 prompts for a count; any other method prompts for an amount.
                if (this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 1) // CountByUnit
                {
                    entryTextItem = new TransTextString(EECMChangeOrderRequestIds.CountText, OpsContext.OpsProcessor.Text);
                }
                else
                {
                    entryTextItem = new TransTextString(EECMChangeOrderRequestIds.AmountText, OpsContext.OpsProcessor.Text);
                }

                if (entryTextItem == null)
                {

                    return string.Empty;
                }

                return entryTextItem.GetString(LanguageId);
            }
        }

        public int SelectedDayOfWeek
        {
            get
            {
                return m_SelectedDayOfWeekIndex;
            }
            // Changing the day rebuilds the rows through Update, which returns at once until
            // Initialize has marked the request as initialized.
            set
            {
                if (m_SelectedDayOfWeekIndex != value)
                {
                    m_SelectedDayOfWeekIndex = value;
                    // Keeps the enum copy in step because Update and the change-order match read
                    // m_DayOfWeek, not the index.
                    m_DayOfWeek = (EDaysOfWeekIds)value;

                    Update();

                    OnPropertyChanged("SelectedDayOfWeekIndex");
                }
            }
        }

        public int SelectedIndex
        {
            get { return m_SelectedIndex; }
            // Runs every time, even for the same index, so the buffer is refilled from the row and
            // the navigation flags recomputed.
            set
            {
                m_SelectedIndex = value;
                UpdateEntryArea();
                UpdateNavigationStatus();
                OnPropertyChanged("SelectedIndex");
            }
        }

        public DenominatedEntry SelectedEntry
        {
            get
            {
                // Returns null for out-of-range indices, such as -1 or an index on an empty list,
                // and the update methods treat that as nothing to save.
                if (SelectedIndex < 0 || SelectedIndex >= DenominatedEntries.Count)
                    return null;
                return DenominatedEntries[SelectedIndex];
            }
        }

        //-----------------------------------------------------------------------
        protected override CommandResult OnProcessCommand(OpsCommand command)
        {
            // A null command fails at once without reaching the base handler.
            if (command == null)
            {
                return CommandResult.Failure;
            }

            CommandResult result = CommandResult.Success;

            // Perform command specific actions
            switch (command.Command)
            {
                case OpsCommandType.ClearKey:
                    {
                        // Resets the buffer to a zero value matching the counting method rather
                        // than leaving it blank.
                        ClearEntryArea();
                        break;
                    }

                case OpsCommandType.DialogNext:
                    {
                        // The typed value is written back first and the move happens only if that
                        // succeeded, so a rejected entry keeps the operator on the same row.
                        if (UpdateSelectedEntry() == true)
                        {
                            MoveToNextEntry();
                        }

                        //For S4
                        if (OpsContext.GetDisplayType() == DisplayType.HTML)
                        {
                            // On HTML displays the row number carried in the arguments also
                            // reselects the row, after the move above.
                            ProcessDataGridRowSelectedCommand(command);
                        }

                        break;
                    }

                case OpsCommandType.DialogPrev:
                    {
                        // Same validate-then-move order as DialogNext, but without the HTML row
                        // handling.
                        if (UpdateSelectedEntry() == true)
                        {
                            MoveToPreviousEntry();
                        }
                        break;
                    }

                case OpsCommandType.DataGridRowSelected:
                    {
                        ProcessDataGridRowSelectedCommand(command);
                        break;
                    }

                case OpsCommandType.Save:
                    {
                        // Saving requires the edit-change-order privilege; without it nothing
                        // changes and the request stays open.
                        if (mOP.CheckEmployeeTransAuth(
                               TransactionPrivileges.CashManagement_Edit_ChangeOrder,
                               EAuthorizationIds.AuthOpName_CMEditChangeOrder))
                        {
                            // Marks that the caller should not submit the change order; Success
                            // and the close then end the dialog.
                            m_submit = false;                        
                            Success = true;
                            OpsContext.CloseCurrentRequest();
                        }
                        break;
                    }

                case OpsCommandType.DialogOk:
                   {
                        // The checks below run in order and each one after a failure is skipped,
                        // so at most one error is shown and the base handler runs only if all
                        // pass.
                        bool authorised = true;

                        // If the device is taken offline and a change order "Save" button is selected, 
                        // do not allow the the Save operation.
                        if (authorised && ShowSaveButton && mOP.OfflineState.IsOfflineState)
                        {
                            authorised = false;
                            this.OpsContext.OpsProcessor.ShowError(EErrorIds.CannotEditChangeOrderOffline);
                        }

                        // Check to see if the total is Zero. If it is, then the user should not be saving the change order.
                        if (authorised && ShowSaveButton && Total == decimal.Zero)
                        {
                            authorised = false;
                            this.OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidChangeOrderCount);
                        }

                        // The create-change-order privilege is checked last, only after the
                        // offline and zero-total checks have passed.
                        if (authorised && ShowSaveButton)
                        {
                            authorised = mOP.CheckEmployeeTransAuth(
                                TransactionPrivileges.CashManagement_Create_ChangeOrder,
                                EAuthorizationIds.AuthOpName_CMCreateChangeOrder);
                        }

                        // Only an authorised OK is handed to the base class; otherwise the result
                        // stays Success and the dialog stays open.
                        if (authorised)
                        {
                            result = base.OnProcessCommand(command);
                        }

                        break;
                    }

                default:
                    {
                        result = base.OnProcessCommand(command);
                        break;
                    }
            }

            return result;
        }

        public void ProcessDataGridRowSelectedCommand(OpsCommand command)
        {
            // Commands without arguments carry no row number and are ignored.
            if (String.IsNullOrEmpty(command.Arguments))
            {
                return;
            }

            //For S4 
            if (command.Sender.ToString() == "datagridcontent")
            {
                // Arguments hold a 1-based row number, so "3" selects index 2; the assignment also
                // refreshes the buffer and navigation flags.
                SelectedIndex = Convert.ToInt16(command.Arguments) - 1;
            }
        }

        //-----------------------------------------------------------------------
        private void ClearEntryArea()
        {
            // Count-by-unit shows a plain "0"; count-by-total shows zero formatted in base
            // currency.
            string clearString = "0";
            if (this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 2) // CountByTotal
            {
                clearString = this.OpsContext.ConvertToBaseCurrencyString(0m);
            }
            // The buffer is emptied first so the second call writes the zero value into a blank
            // buffer.
            StuffBuffer(string.Empty);
            StuffBuffer(clearString, true);
        }

        private void MoveToPreviousEntry()
        {
            // On the first row the target is -1; only Previous is disabled and the selection stays
            // put.
            int selectedIndex = SelectedIndex - 1;
            if (selectedIndex < 0)
            {
                PreviousEnabled = false;
                return;
            }

            // Next is re-enabled whenever the target row is not the last one, so leaving the end
            // of the list unlocks it again.
            NextEnabled = selectedIndex < (DenominatedEntries.Count - 1);
            PreviousEnabled = selectedIndex >= 0;
            SelectedIndex = selectedIndex;
        }

        //-----------------------------------------------------------------------
        private void MoveToNextEntry()
        {
            int selectedIndex = SelectedIndex + 1;

            // Past the last row the selection is pinned to the last index, which reruns the
            // SelectedIndex setter, and then Next is switched off; with an empty list this assigns
            // -1.
            if (selectedIndex > (DenominatedEntries.Count - 1) ) {
                SelectedIndex = DenominatedEntries.Count - 1;
                NextEnabled = false;
                return;
            }

            SelectedIndex = selectedIndex;
        }

        //-----------------------------------------------------------------------
        private void UpdateEntryArea()
        {
            // The buffer is cleared even when no row is selected, so an empty list shows an empty
            // entry area.
            StuffBuffer(string.Empty);

            if (SelectedEntry != null)
            {
                if (this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 1) // CountByUnit
                {
                    StuffBuffer(SelectedEntry.Count.ToString(), true);
                }
                else if (this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 2) // CountByTotal
                {
                    // Count-by-total shows the row's money total in formatted form instead of the
                    // piece count.
                    StuffBufferWithFormatedAmount(SelectedEntry.Total);
                }
            }
        }


        /// <summary>
        /// Updates the SelectedEntry : the CM Item that is currently displayed.
        /// </summary>
        /// <returns>False if entry could not be updated. </returns>
        public bool UpdateSelectedEntry()
        {
            // Returns false when no row is selected or the counting method is neither 1 nor 2,
            // which blocks the move in DialogNext and DialogPrev.
            if (SelectedEntry != null)
            {
                if (this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 1) // CountByUnit
                {
                    return UpdateEntryCount();
                }
                else if (this.OpsContext.OpsProcessor.TransactionState.RvcParm.CmParameter.CountingMethod == 2) // CountByTotal
                {
                    return UpdateEntryTotal();
                }
            }

            return false;
        }

        private bool UpdateEntryTotal()
        {
            if (SelectedEntry == null)
            {
                return false;
            }

            decimal amount = 0;
   
            // An unparsable amount restores the row's previous total to the buffer and rejects the
            // entry.
            if (!CF.TryParse(EntryArea, out amount))
            {
                CurrentOperationTextColor = "Red";
                StuffBufferWithFormatedAmount(SelectedEntry.Total);
                return false;
            }

            if (amount < 0)
            {
                CurrentOperationTextColor = "Red";
                StuffBufferWithFormatedAmount(SelectedEntry.Total);
                return false;
            }
            // Derives the piece count from the amount, and the check below rejects amounts that
            // are not whole multiples. Example: multiplier 0.25 and amount 1.10 give 4 pieces, 4 x
            // 0.25 = 1.00 differs from 1.10, so it is rejected; amount 1.00 gives 4 and is kept.
            long quantity = CalculateCount(SelectedEntry, amount);

            if (amount != (quantity * SelectedEntry.Multiplier))
            {
                CurrentOperationTextColor = "Red";
                // Unlike the two checks above, this restores the previous total with plain
                // ToString rather than the formatted amount.
                StuffBuffer(SelectedEntry.Total.ToString(), true);
                return false;
            }

            CurrentOperationTextColor = "Black";
            // The row is updated before the grand total is recomputed, so the sum includes the new
            // value.
            SelectedEntry.Count = quantity;
            SelectedEntry.Total = amount;
            try
            {
                // Summing decimals can throw OverflowException; then Total is set to zero, an
                // error is shown and the move is refused, although the row keeps its new values.
                Total = DenominatedEntries.Sum(e => e.Total);
            }
            catch (OverflowException)
            {
                Total = 0;
                this.OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
                CMLogger.LogAlways("CountSheet: decimal overflow!");
                return false;
            }

            return true;
        }

        private bool UpdateEntryCount()
        {
            if (SelectedEntry == null)
            {
                return false;
            }

            long count = 0;
            // An unparsable count restores the row's previous count and rejects the entry.
            if (!CF.TryParse(EntryArea, out count))
            {
                CurrentOperationTextColor = "Red";
                StuffBuffer(SelectedEntry.Count.ToString(), true);
                return false;
            }

            if (count < 0 ) 
            {
                CurrentOperationTextColor = "Red";
                StuffBuffer(SelectedEntry.Count.ToString(), true);
                return false;

            }

            CurrentOperationTextColor = "Black";
            // The total comes from multiplier x count, so count 12 of a 0.05 unit gives 0.60; a
            // zero denominator makes it 0.
            decimal total = CalculateTotal(SelectedEntry, count);
            SelectedEntry.Count = count;
            SelectedEntry.Total = total;
            try
            {
                Total = DenominatedEntries.Sum(e => e.Total);
            }
            catch (OverflowException)
            {
                Total = 0;
                this.OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
                CMLogger.LogAlways("CountSheet: decimal overflow!");
                return false;
            }

            return true;

        }

        private void UpdateNavigationStatus()
        {
            // Next stays enabled for any index up to the last row; MoveToNextEntry is what
            // switches it off at the end. Previous is enabled for any row after the first.
            NextEnabled = (SelectedIndex <= (DenominatedEntries.Count - 1));
            PreviousEnabled = (SelectedIndex > 0);
        }

        public long CalculateCount(DenominatedEntry entry, decimal amount)
        {
            long count = 0;
            // A zero or negative multiplier cannot divide the amount, so zero pieces are returned
            // and logged.
            if (entry.Multiplier <= 0)
            {
                CMLogger.LogAlways("CountSheet: Denominated Entry: Invalid multiplier.");
                return count;
            }

            if (amount < 0)
            {
                CMLogger.LogAlways("CountSheet: Denominated Entry: Amount entered invalid.");
                return count;
            }

            // The division truncates toward zero through an int cast, so 1.10 / 0.25 = 4.4 becomes
            // 4.
            count = (int)(amount / entry.Multiplier);

            return count;
        }

        private decimal CalculateTotal(DenominatedEntry entry, long count)
        {
            decimal total = 0.0m;

            // The guard tests the Denominator, yet the total below is computed from the
            // Multiplier.
            if (entry.Denominator == 0)
            {
                CMLogger.LogAlways("CountSheet: Denominated Entry: Denominator invalid.");
                return total;
            }
            else if (count < 0)
            {
                // Unlike the other guards here, a negative count also shows an error to the
                // operator.
                this.OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
                CMLogger.LogAlways("CountSheet: Denominated Entry: Invalid quantity entered.");
                return total;
            }

            try
            {
                // If the product overflows, the error is shown and the total stays 0.
                total = entry.Multiplier * count;
            }
            catch (OverflowException)
            {
                this.OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
                CMLogger.LogAlways("CountSheet: DenominatedEntry decimal overflow!");
            }

            return total;
        }


        // Called whenever the selected day of week changes
        private void Update()
        {
            if (!IsInitialized)
            {
                return;

            }

            // This control does not use EDaysOfWeekIds.None, therefore it wont match up for the DB days of week.
            int dayOfWeek = (m_DayOfWeek == EDaysOfWeekIds.None) ? 7 : (int)m_DayOfWeek;
            List<DbCmParLevelItem> todaysParLevelItems = m_ParLevel.ParLevelItems.Where(item => item.DayOfWeek == dayOfWeek).ToList();
       
            bool editExistingRecord = false;
            // An existing change order is reused only if it is for the selected day, has a
            // non-zero id and has at least one item line; otherwise rows start from par minus
            // counted quantities.
            if (m_ChangeOrder != null && m_ChangeOrder.mDayOfWeek == (int)m_DayOfWeek && m_ChangeOrder.mCmChangeOrderID != 0 && m_ChangeOrder.mItemDetailsCount != 0)
            {
                editExistingRecord = true;
            }

           
            //Get Item Units for the given Parameters
            List<DbCmItemItem> items = mDS.ReadAllCmItemUnitsByItem(mOP.CurrentWsRvcId, m_Item.CmItemID);

            List<DbCmItemItem> todaysUnitItems = new List<DbCmItemItem>();
            if (items != null)
            {
                // Keeps only units of the cash class that have a par value on the selected day,
                // matched by object number.
                todaysUnitItems = items.Where(u => todaysParLevelItems.Any(dbitem => dbitem.CmItemUnitObjNum == u.ObjectNumber)).ToList();
            }

            if (m_CountResp.mUnitDetails == null)
            {
                CMLogger.LogAlways("ChangeOrderRequest: The count response received from the server is null!");
                // A missing detail array is replaced by an empty one so the filters below run and
                // every row falls back to the plain par value.
                m_CountResp.mUnitDetails = new CGwICMCountUnitDetail[0];
            }

            // Keeps the server's unit counts only for units present today, matched by unit id.
            List<CGwICMCountUnitDetail> todaysDetails = m_CountResp.mUnitDetails.Where(dtl => todaysUnitItems.Any(dbUnit =>  dbUnit.CmItemUnitID == dtl.mItemUnitID )).ToList();

            m_DenominatedEntries = new ObservableCollection<DenominatedEntry>();

            // The cash class is read again from the par level here; Initialize already read it
            // into m_Item.
            DbCmItem item = mDS.ReadCmItemByNum(mOP.CurrentWsRvcId, m_ParLevel.CmItemObjNum);
            List<DbCmItemItem> itemUnits = mDS.ReadAllCmItemUnitsByItem(mOP.CurrentWsRvcId, item.CmItemID);

            int decimalPlaces = ReceptacleHelper.GetClassDecimalPlaces(OpsContext.OpsProcessor, item);

            foreach (DbCmParLevelItem parLevelItem in todaysParLevelItems)
            {
                // Par items whose unit object number is not among the class's units are skipped,
                // so no row is created for them.
                DbCmItemItem itemUnit = itemUnits.Where(iu => iu.ObjectNumber == parLevelItem.CmItemUnitObjNum).FirstOrDefault();
                if (itemUnit == null)
                {
                    continue;
                }

                CGwICMCountUnitDetail countUnitDetail = todaysDetails.Where(dtl => dtl.mItemUnitID == itemUnit.CmItemUnitID.Value).FirstOrDefault();
                DenominatedEntry entry = new DenominatedEntry(OpsContext.OpsProcessor, OpsContext.OpsProcessor.CurrentWsRvcId, itemUnit, decimalPlaces);
                
                int count = parLevelItem.Value;
                if (countUnitDetail != null)
                {
                    // Prefills the amount still needed to reach par: par 20 with 15 counted gives
                    // 5, and par 20 with 25 counted is clamped to 0.
                    count = parLevelItem.Value - (int)countUnitDetail.mQuantity;
                    count = count > 0 ? count : 0;
                }
                
                entry.Count = count;

                // If the change order exists, retrieve units from that change order and set the count and total values
                if (editExistingRecord)
                {
                    foreach (CGwChangeOrderItems itemCount in m_ChangeOrder.mItemDetails)
                    {
                        if (itemCount.mCmItemUnitID == itemUnit.CmItemUnitID)
                        {
                            // Quantities from the existing change order replace the computed
                            // count; if several lines share the unit, the last one wins.
                            entry.Count = itemCount.mQuantity;
                        }
                    }
                }

                // The row total is recomputed from the final count, so prefilled and reused rows
                // both carry consistent totals.
                entry.Total = CalculateTotal(entry, entry.Count);
          
                DenominatedEntries.Add(entry);
            }

            // Selecting the first row fills the buffer from it, or clears the buffer when no rows
            // were built.
            SelectedIndex = 0;
            PreviousEnabled = false;
            NextEnabled = DenominatedEntries.Count > 0;

            try
            {
                // The grand total is recalculated from the new rows; an overflow zeroes it and
                // shows an error but still publishes the rows.
                Total = DenominatedEntries.Sum(d => d.Total);
            }
            catch (OverflowException)
            {
                Total = 0;
                this.OpsContext.OpsProcessor.ShowError(EErrorIds.InvalidValue);
                CMLogger.LogAlways("OpsRequest: decimal overflow!");
            }

            // Raised explicitly because the new collection was assigned to the field, bypassing
            // the DenominatedEntries setter.
            OnPropertyChanged("DenominatedEntries");
        }

        //-----------------------------------------------------------------------
        private void Initialize(CGwReceptacleDetail receptacleDetail)
        {
            // Starts true and is cleared by the first failing step; each later block tests it, so
            // steps after a failure are skipped.
            m_Initialized = true;

            if (receptacleDetail == null)
            {
                CMLogger.LogAlways("OpsChangeOrderRequest: The receptacle detail returned from the Cash Managment Service was null.");
                m_Initialized = false;
            }

            // Get the Receptacle
            if (m_Initialized)
            {
                // The receptacle id from the service detail must exist in the local data store.
                m_Receptacle = mDS.ReadCmReceptacleByID(mOP.CurrentWsRvcId, new CmReceptacleID(receptacleDetail.mReceptacleID));

                if(m_Receptacle == null)
                {
                    this.OpsContext.OpsProcessor.ShowError(new CommandResult(EErrorIds.InvalidReceptacle));
                    CMLogger.LogAlways("OpsChangeOrderRequest: The receptacle returned from the Integrated Cash Managment Service receptacle detail was not found in the local datastore.");
                    m_Initialized = false;
                }
            }

            if (m_Initialized)
            {
                // Get the receptacle's template
                if (m_ParLevel == null)
                {
                    // The par level is resolved through the receptacle's template only when the
                    // caller did not pass one.
                    DbCmReceptacleTemplate template = mDS.ReadCmReceptacleTemplateByNum(mOP.CurrentWsRvcId, m_Receptacle.CmReceptacleTemplateObjNum);

                    if(template == null)
                    {
                        this.OpsContext.OpsProcessor.ShowError(new CommandResult(EErrorIds.NoTemplateForReceptacle));
                        CMLogger.LogAlwaysError(string.Format("OpsChangeOrderRequest: There was no template for the receptacle. TillID: {0}", m_Receptacle.CmReceptacleID));
                        m_Initialized = false;
                    }

                    if (m_Initialized)
                    {
                        m_ParLevel = mDS.ReadCmParLevelByNum(mOP.CurrentWsRvcId, template.CmParLevelObjNum);
                    
                        if(m_ParLevel == null)
                        {
                            this.OpsContext.OpsProcessor.ShowError(new CommandResult(EErrorIds.NoParLevelFoundForReceptacle));
                            CMLogger.LogAlways(string.Format("OpsChangeOrderRequest: The receptacle ({0}) template does not have a cofingured Par Level", m_Receptacle.GetName()));
                            m_Initialized = false;
                        }
                    }
                }
            }

            if (m_Initialized)
            {
                // GetDbItemFromDb
                m_Item = mDS.ReadCmItemByNum(mOP.CurrentWsRvcId, m_ParLevel.CmItemObjNum);

                if(m_Item == null )
                {
                    this.OpsContext.OpsProcessor.ShowError(new CommandResult(EErrorIds.InvalidCashClass));
                    CMLogger.LogAlways(string.Format("OpsChangeOrderRequest: The cash management class specified in the par level set ({0}) was not configured.", m_ParLevel.GetName()));
                    m_Initialized = false;
                }
            }

            if (m_Initialized)
            {
                // Ask for the count sheet to begin count.
                CGwGetTransactionListReq transactionRequest = new CGwGetTransactionListReq();
                // The transaction list is requested for the receptacle session identified by its
                // guid.
                transactionRequest.mReceptacleSessionGuid = m_ReceptacleDetail.mGuid;
                transactionRequest.mOperationType = (int)Elmetor.LES.EGateway.EOperationType.COPS_CM_GET_TRANSACTIONLIST;

                CGwICMCountResp transactionResponse = new CGwICMCountResp();
                // The response object is filled in place and its return code is passed by
                // reference; on failure the method returns at once, skipping the day selection and
                // initial Update.
                CommandResult result = ReceptacleHelper.ReadFromCmServiceDatabase(mOP, EMsgTypes.MSG_CGW_ICM_GET_TRANSACTIONLIST_REQUEST, transactionRequest, transactionResponse, ref transactionResponse.mReturnCode);
                if (result.IsFailed) { m_Initialized = false; return; }

                m_CountResp = transactionResponse;

                if (m_CountResp == null)
                {
                    CMLogger.LogAlways("OpsChangeOrderRequest: The count response from the Integrated Cash Management Service was null.");
                    m_Initialized = false;
                }

            }

            // Set initial day of week and do initial update
            SelectedDayOfWeek = (int)m_DayOfWeek;
            Update();
        }

        public int DecimalPlaces {
            get
            {
                return m_DecimalPlaces;
            }
        }
    }
}
//-----------------------------------------------------------------------
