/*
 * Edits the barcode records of a revenue center by keeping an editable working copy of one barcode
 * and a local list of that center's barcodes sorted by object number. The Find command and scanner
 * input look a barcode up through an enterprise request and can create one when none is found.
 * Prev and Next walk the local list, and Cancel, Prev and Next first offer to save pending edits.
 * Save sends the record to the enterprise, then through check-and-posting, then writes it to the
 * local database. It then reloads the local list and copies the saved values back so navigation
 * includes the result.
 */
namespace Elmetor.Ops.Operations.MenuItem
{
    using Elmetor.Ops.State;
    using Elmetor.LES.EGateway;
    using Elmetor.PosCore.DataStore.DbRecords;
    using Elmetor.Ops;
    using Elmetor.PosCore.Common;
    using Elmetor.TotalsPosting;
    using System.Collections.Generic;
    using System;
    using Elmetor.PosCore.Common.Classes;
    using Elmetor.PosCore.DataStore;
    using Elmetor.Ops.Communications;
    using Elmetor.Ops.Input;
    using Elmetor.PosCore.DataStore.DbRecords.DbKey;
    using Elmetor.PosCore.Printing;

    /// <summary>
    /// EditBarcode represents the 'associated' UI class and is used to
    /// map UI controls to class properties.
    /// A layout class is also associated with this class that defines
    /// the disposition of controls -- WSO_EditBarcode.
    /// </summary>
    internal class EditBarcode : BaseOperations
    {        
        // Data fields
        private int maxObjectNumber;
        // Data fields
        private Amount m_Price;
        private Amount m_PrepCost;
        /// <summary>
        /// Holds the price sequence numbers of the current menu item definition, not price amounts.
        /// </summary>
        private List<int> m_prices;
        /// <summary>
        /// Three states: null before any search, true after a hit, a navigation or a created
        /// record, and false after a search that found nothing.
        /// </summary>
        private bool? m_RecordFound;
        /// <summary>
        /// Set when the loaded barcode had definition sequence 0 and the first definition was
        /// substituted, so IsBarcodeChanged does not treat that substitution as a user edit.
        /// </summary>
        private bool forcedChangedMiDefSeqNum;
        // helper variables
        private int m_SelectedRecord;
        private int m_SelectedRevenueCenterID;
        /// <summary>
        /// Working copy of the barcode being edited; it stays null until a record is loaded or
        /// created, and many members do nothing or return defaults while it is null.
        /// </summary>
        private BarcodeData m_BarcodData;
        /// <summary>
        /// Display text keeps leading zeros, while the search text is converted with
        /// Convert.ToInt64 and so must be numeric.
        /// </summary>
        protected string m_DisplayedBarcodeText = "0";
        protected string m_BarcodeTextForSearch = "0";
        /// <summary>
        /// Keyed by object number, so its Values come in ascending object-number order and list
        /// positions follow that order.
        /// </summary>
        public SortedList<long, DbBarcode> m_Barcodes;
        private MenuItemInfo m_MenuItemInfo;
        private DbEmployee m_AuthEmployee;
        /// <summary>
        /// -1 means no price entry is selected.
        /// </summary>
        private int m_SelectedMenuItemPriceIndex = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        public EditBarcode(OpsProcessor op)
        {
            OpsProcessor = op;
            // Editing starts in the workstation's own revenue center.
            m_SelectedRevenueCenterID = (int)OP.CurrentWsRvcId;
            m_SelectedRecord = 0;
            m_AuthEmployee = OP.CheckSession.EmplSession.Employee;
            // These privileges decide CanEditBarcode and how CheckPrivilege treats barcodes from
            // another hierarchy level.
            RolePrivilegeSet = OP.DataStore.ReadRolePrivilegesByEmployee(m_AuthEmployee.EmployeeID);
            // Only the list is loaded here; m_BarcodData stays null, so Save returns Cancelled
            // until a record has been found, navigated to or created.
            ReadBarcodeEntries(m_SelectedRevenueCenterID);
        }

        public override string Title { get { return OP.Text.GetString(OpsText.EEditBarcodeIds.Title, OP.CurrentLangId); } }

        public override string SystemTemplate { get { return "Operations.MenuItem.EditBarcode"; } }

        /// <summary>
        /// Returns the object number associated with a barcode
        /// </summary>
        public int ObjectNumber
        {
            get
            {
                // With no record loaded the object number reads as 0.
                if(m_BarcodData == null)
                {
                    return 0;
                }
                return m_BarcodData.ObjectNumber;
            }
            set
            {
                // Assignment is silently ignored while no record exists, so callers must create
                // m_BarcodData before setting this, as SetNewRecord does.
                if (m_BarcodData != null)
                {
                    m_BarcodData.ObjectNumber = value;
                    OnPropertyChanged("ObjectNumber");
                }
            }

        }

        public int SelectedRevenueCenterID
        {
            get { return m_SelectedRevenueCenterID; }
            set
            {
                // Re-selecting the same center does nothing, so no reload or search happens.
                if (value != m_SelectedRevenueCenterID)
                {
                    m_SelectedRevenueCenterID = value;
                    // Reloads the local list for the new center and starts an empty record, then
                    // repeats the last search in the new center's hierarchy so the view matches
                    // that center.
                    ReadBarcodeEntries(m_SelectedRevenueCenterID);
                    m_BarcodData = new BarcodeData();
                    ClearBarcodeInfo();
                    long hierID = OP.DataStore.RevCtrID_To_HierStrucID(m_SelectedRevenueCenterID);
                    RecordFound = FindBarcodeByCode(Convert.ToInt64(m_BarcodeTextForSearch), hierID);                   
                    OnPropertyChanged("SelectedRevenueCenterID");                   
                }
            }
        }

        /// <summary>
        /// Gets and sets the MenuItemInfo object.
        /// </summary>
        public MenuItemInfo MenuItemInfo
        {
            get { return m_MenuItemInfo; }

            set
            {
                // Assigning a non-null value copies its master and definition numbers into
                // m_BarcodData and reloads the price list, so a record must already be loaded.
                m_MenuItemInfo = value;
                SetMenuItemMasterDefinitionAndPrices();
            }
        }

        public bool? RecordFound
        {
            get { return m_RecordFound; }
            set
            {
                m_RecordFound = value;
                OnPropertyChanged("RecordFound");
                OnPropertyChanged("NoRecordFound");
            }
        }

        /// <summary>
        /// True only after a search explicitly failed; the null state before any search gives
        /// false.
        /// </summary>
        public bool NoRecordFound { get { return (RecordFound == false) ? true : false; } }

        public Amount Price { get { return m_Price; } }
        public Amount PrepCost { get { return m_PrepCost; } }

        public string MenuItem
        {
            get
            {
                if(m_BarcodData == null || OP == null || m_MenuItemInfo == null)
                {
                    return "";
                }
                // For master 12 and definition 3 this yields "12:3 " followed by the menu item
                // name.
                return m_BarcodData.MiMasterObjNumber + ":" + m_BarcodData.MiDefSeqNum + " " + m_MenuItemInfo.MenuItemName;
            }
        }

        /// <summary>
        /// The setter raises a change so the bound price list refreshes.
        /// </summary>
        public List<int> MiPrices { get { return m_prices; } set { m_prices = value; OnPropertyChanged("MiPrices"); } }

        public int SelectedMenuItemPriceIndex
        {
            get { return m_SelectedMenuItemPriceIndex; }
            set
            {
                m_SelectedMenuItemPriceIndex = value;
                // Only a non-negative index into a non-empty list copies that price sequence
                // number into the record; -1 just records that nothing is selected, and the index
                // must be below MiPrices.Count.
                if(MiPrices != null && MiPrices.Count > 0 && value >= 0)
                {
                    m_BarcodData.MiPriceSeqNum = MiPrices[value];
                }
                OnPropertyChanged("SelectedMenuItemPriceIndex");
            }
        }

        public bool CanEditBarcode { get { return RolePrivilegeSet.EditBarcode; } }

        /// <summary>
        /// Handle incoming commands from Ops.
        /// </summary>
        /// <param name="command">The OpsCommand.</param>
        /// <returns>A CommandResult object.</returns>
        public override CommandResult HandleCommand(OpsCommand command)
        {
            // OK returns Save's own result, while Cancel, Prev and Next first offer to save
            // pending edits and then carry on whatever the save did.
            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                    return Save();

                case OpsCommandType.DialogCancel:
                    CheckToSave();
                    ClosePage();
                    break;
                case OpsCommandType.DialogPrev:
                    CheckToSave();
                    PreviousBarcodeItem();
                    break;
                case OpsCommandType.DialogNext:
                    CheckToSave();
                    NextBarcodeItem();
                    break;
                case OpsCommandType.PMCCommand:
                    // Button commands arrive as PMC commands and are told apart by their text.
                    if (command.Text == "Select")
                    {
                        OpenSelectMenuItemDialog();
                    }      
                    else if (command.Text == "Find")
                    {
                        return FindBarcode();
                    }
                    else if (command.Text == "ScanBarcode")
                    {
                        return AssignNewBarcode();
                    }
                    else if ((command.Text == "Clear") && OP.AskQuestion(OpsText.EPromptsIds.DataClear))
                    {
                        ClearBarcodeInfo();
                    }
                    break;
                // Scanner input is validated and then searched like a typed code.
                case OpsCommandType.Scanner:
                    return FindScannedBarcodeInput(command);
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Check to save if modification has been made from previous call.
        /// </summary>
        private void CheckToSave()
        {
            // Save's result is ignored here, so the following close or navigation happens even if
            // saving failed or was cancelled.
            if (IsDirty())
            {
                if (OP.AskQuestion(OpsText.ESelectMenuItemIds.BarcodeDirtyQuestion))
                { 
                    Save(); 
                }                  
            }
        }

        private bool IsDirty()
        {
            if (m_BarcodData == null) { return false; }
            // A record that is not yet stored never counts as dirty, so Cancel, Prev and Next do
            // not prompt to save it.
            if (m_BarcodData.IsAddBarcode) { return false; }

            return IsBarcodeChanged(m_BarcodData);
        }

        /// <summary>
        /// Compare a BarcodeData with the stored barcode of the same object number.
        /// </summary>
        /// <param name="m_BarcodData">The BarcodeData to compare.</param>
        /// <returns>True if the barcode has been changed.</returns>
        private bool IsBarcodeChanged(BarcodeData m_BarcodData)
        {
            // If no stored entry shares the object number, the record is compared with a default
            // DbBarcode.
            DbBarcode barcode = new DbBarcode();
            foreach (var mi in m_Barcodes.Values)
            {
                if (m_BarcodData.ObjectNumber == mi.ObjectNumber)
                {
                    barcode = mi;
                }
            }

            // Copies the edited Price and PrepCost amounts into the record first, so price edits
            // are part of the comparison; this also changes m_BarcodData itself.
            UpdatePrices();
            if (m_BarcodData.Code != barcode.Code)
            {
                return true;
            }
            if (m_BarcodData.MiMasterObjNumber != barcode.MiMasterObjNum)
            {
                return true;
            }

            // Definition and price sequence differences are ignored when SetCurrentBarcodeInfo
            // substituted the definition itself.
            if (m_BarcodData.MiDefSeqNum != barcode.MiDefSeqNum && !forcedChangedMiDefSeqNum)
            {
                return true;
            }
            if (m_BarcodData.MiPriceSeqNum != barcode.MiPriceSeqNum && !forcedChangedMiDefSeqNum)
            {
                return true;
            }   

            if (m_BarcodData.Price != barcode.Price)
            {
                return true;
            }
            if (m_BarcodData.PrepCost != barcode.PrepCost)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Read all barcodes from DB by Revenue Center ID and sort it.
        /// </summary>
        /// <param name="rvcId"></param>
        private void ReadBarcodeEntries(int rvcId)
        {
            List<DbBarcode> barcodeList = OpsProcessor.DataStore.ReadAllBarcodes(rvcId);
            // The whole list is replaced, so entries held from the earlier list are no longer part
            // of it.
            m_Barcodes = new SortedList<long, DbBarcode>();
            foreach (DbBarcode barcode in barcodeList)
            {
                // If two barcodes share an object number, the later one in the result replaces the
                // earlier one.
                if (m_Barcodes.ContainsKey(barcode.ObjectNumber))
                {
                    m_Barcodes[barcode.ObjectNumber] = barcode;
                }
                else
                {
                    m_Barcodes.Add(barcode.ObjectNumber, barcode);
                }
            }
        }
        /// <summary>
        /// Read barcode and update the barcode id for data in memory.
        /// </summary>
        private void ReadFromMemory()
        {
            // After a save, a newly added barcode may not be in the list yet, so an empty entry is
            // created under its object number before the saved values are copied in.
            if (!m_Barcodes.ContainsKey(ObjectNumber))
            {
                DbBarcode newBarode = new DbBarcode();
                m_Barcodes.Add(ObjectNumber, newBarode);
            }
            // Copies every stored field, including the id returned by the host, and then reloads
            // the displayed data from that entry.
            m_Barcodes[ObjectNumber].BarcodeID = new BarcodeID(m_BarcodData.BarcodeID);
            m_Barcodes[ObjectNumber].ObjectNumber = m_BarcodData.ObjectNumber;
            m_Barcodes[ObjectNumber].HierStrucID = new HierStrucID(m_BarcodData.HierStrucID);
            m_Barcodes[ObjectNumber].PrepCost = m_BarcodData.PrepCost;
            m_Barcodes[ObjectNumber].Price = m_BarcodData.Price;
            m_Barcodes[ObjectNumber].Code = m_BarcodData.Code;
            m_Barcodes[ObjectNumber].MiDefSeqNum = m_BarcodData.MiDefSeqNum;
            m_Barcodes[ObjectNumber].MiMasterObjNum = m_BarcodData.MiMasterObjNumber;
            m_Barcodes[ObjectNumber].MiPriceSeqNum = m_BarcodData.MiPriceSeqNum;
            m_Barcodes[ObjectNumber].LeadNumZeros = m_BarcodData.LeadingNumZeros;
            SetCurrentBarcodeInfo(m_Barcodes[ObjectNumber]);
        }

        /// <summary>
        /// Find barcode, if it doesn't exist - prompt user to create a new one and save it.
        /// </summary>
        /// <returns></returns>
        private CommandResult FindBarcode()
        {
            long hierID = OP.DataStore.RevCtrID_To_HierStrucID(m_SelectedRevenueCenterID);
            // Searches only within the hierarchy level of the selected revenue center.
            RecordFound = FindBarcodeByCode(Convert.ToInt64(m_BarcodeTextForSearch), hierID);
            // On a miss the user may create a barcode with the searched code and the next free
            // object number, which is saved at once.
            if ((RecordFound == false) && OP.AskQuestion(OpsText.EPromptsIds.BarcodeNotFound))
            {
                RecordFound = SetNewRecord(true);
                CommandResult result = Save();
                if (result.IsSuccess) { RecordFound = true; }
                return result;
            }
            return CommandResult.Success;
        }
        /// <summary>
        /// Set new record state to save as a new barcode.
        /// </summary>
        /// <param name="isNotOverride">False through CheckPrivilege method.</param>
        private bool SetNewRecord(bool isNotOverride)
        {
            long hierID = OP.DataStore.RevCtrID_To_HierStrucID(m_SelectedRevenueCenterID);
            // True starts a fresh record from the search text; false, used by CheckPrivilege,
            // keeps the current field values and only turns the record into an add for this
            // hierarchy level.
            if (isNotOverride)
            {
                m_BarcodData = new BarcodeData();
                // If the last object number reported is 41, the new barcode gets 42.
                maxObjectNumber = FindMaxObjectNumber(hierID);
                // Set only after the new record exists, because the ObjectNumber setter ignores a
                // null record.
                ObjectNumber = maxObjectNumber;
                // Clears the menu item, prices and display text; the display text is rebuilt from
                // the code just below.
                ClearBarcodeInfo();

                m_BarcodData.Code = Convert.ToInt64(m_BarcodeTextForSearch);
                // For search text "00123" the code becomes 123 with 2 leading zeros, and the
                // display text is rebuilt as "00123".
                m_BarcodData.LeadingNumZeros = ParseLeadingZeros(m_BarcodeTextForSearch);
                m_DisplayedBarcodeText = CreateBarcodeWithLeadingZeros(m_BarcodData);
               
                OnPropertyChanged("DisplayedBarcodeText");
            }

            // Places the selection one past the last list index.
            m_SelectedRecord = m_Barcodes.Count;
            // An id of 0 together with IsAddBarcode sends Save down its add path.
            m_BarcodData.BarcodeID = 0;
            m_BarcodData.HierStrucID = hierID;
            m_BarcodData.IsAddBarcode = true;

            return true;
        }
        /// <summary>
        /// Search for a barcode by its code.
        /// </summary>
        /// <param name="barcode">Barcode.</param>
        /// <param name="hierID">HierID.</param>
        private bool FindBarcodeByCode(long barcode, long hierID)
        {
            // Delegates to GetBarcodeByCode; the result becomes RecordFound at each caller.
            return GetBarcodeByCode(barcode, hierID);
        }
        /// <summary>
        /// Retrieve the Barcode by its code from the enterprise.
        /// </summary>
        /// <param name="barcode">Barcode.</param>
        /// <param name="hierID">HierID.</param>
        private bool GetBarcodeByCode(long barcode, long hierID)
        {
            PostingInterface PI = OP.TransactionState.PostingInterface;

            CGwFindBarcodeByCodeReq req = new CGwFindBarcodeByCodeReq();
            req.HierID = hierID;
            req.Code = barcode;
            CGwObjEnvelope oe = new CGwObjEnvelope();

            //Send to Host
            PosCoreResult result = PI.SendToEnterprise(EMsgTypes.BarcodeByCodeReq, req, oe);
            // A failed send is logged and returns false, which callers handle the same way as a
            // barcode that does not exist.
            if (!result.IsSuccess)
            {
                OpsLogger.LogAlways("AddUpdateBarcode: Error Cannot FIND BARCODE BY CODE " + result.ToString());
                return false;
            }
            else
            {
                //deserialize
                BarcodeData data = (BarcodeData)Serializer.XmlToObject(oe.serializedObject, typeof(BarcodeData));
                // An unreadable response is also reported as not found.
                if (data == null)
                {
                    OpsLogger.LogAlways("AddUpdateBarcode: Error Cannot FIND BARCODE BY CODE: Cannot deserialize returned object");
                    return false; // exit
                }
                // Builds a DbBarcode from the response so it loads through the same
                // SetCurrentBarcodeInfo path as local list entries.
                DbBarcode barcodeData = new DbBarcode();
                barcodeData.BarcodeID = new BarcodeID(data.BarcodeID);
                barcodeData.Code = data.Code;
                barcodeData.HierStrucID = new HierStrucID(data.HierStrucID);
                barcodeData.LeadNumZeros = data.LeadingNumZeros;
                barcodeData.MiDefSeqNum = data.MiDefSeqNum;
                barcodeData.MiMasterObjNum = data.MiMasterObjNumber;
                barcodeData.MiPriceSeqNum = data.MiPriceSeqNum;
                barcodeData.ObjectNumber = data.ObjectNumber;
                barcodeData.PrepCost = data.PrepCost;
                barcodeData.Price = data.Price;
                ObjectNumber = data.ObjectNumber;
                SetCurrentBarcodeInfo(barcodeData);
                // Aligns Prev and Next with the found barcode; if it is not in the local list the
                // position falls back to 0.
                m_SelectedRecord = GetCurrentBarcodeIndex();
                return true;               
            }
        }
        /// <summary>
        /// Call MaxObjectNumber command to get the largest number and plus 1 as new number for the barcode.
        /// </summary>
        /// <param name="hierID">HierID.</param>
        /// <returns></returns>
        private int FindMaxObjectNumber(long hierID)
        {
            // A failed request gives 0, so the new number is then 1.
            maxObjectNumber = GetLastObjNumber(hierID) + 1;
            return maxObjectNumber;
        }
        /// <summary>
        /// Return the MaxObjectNumber for HOST command.
        /// </summary>
        /// <param name="hierID">HierID.</param>
        /// <returns></returns>
        private int GetLastObjNumber(long hierID)
        {
            PostingInterface PI = OP.TransactionState.PostingInterface;
            CGwGetLastBarcodeObjNumReq req = new CGwGetLastBarcodeObjNumReq();
            req.HierID = hierID;
            CGwGetLastBarcodeObjNumRsp rsp = new CGwGetLastBarcodeObjNumRsp();

            //Send to Host
            PosCoreResult result = PI.SendToEnterprise(EMsgTypes.MaxBarcodeObjNumReq, req, rsp);
            if (!result.IsSuccess)
            {
                OpsLogger.LogAlways("AddUpdateBarcode: Error Cannot Get Last ObjectNumber " + result.ToString());
                // Zero on failure, which FindMaxObjectNumber turns into 1.
                return 0; // last obj number
            }
            else
            {
                return rsp.BarcodeObjNum;
            }            
        }
        /// <summary>
        /// Through sorted barcode object lists cycle, to get current barcode and return its index.
        /// </summary>
        /// <returns></returns>
        private int GetCurrentBarcodeIndex()
        {
            // Counts positions in ascending object-number order until the current object number is
            // found.
            int index = 0;
            foreach (var barcode in m_Barcodes.Values)
            {
                if (ObjectNumber == barcode.ObjectNumber)
                {
                    return index;
                }
                index++;
            }
            // An absent object number gives 0, the same as the first entry.
            return 0;
        }

        /// <summary>
        /// If the given barcode is not null update the current barcode information to the barcode and update the UI accordingly with the barcode information
        /// </summary>
        /// <param name="barcode"></param>
        private void SetCurrentBarcodeInfo(DbBarcode barcode)
        {
            // A null barcode leaves the current record and display unchanged.
            if (barcode == null)
            {
                return;
            }
            // Replaces the working copy, so any unsaved edits to the previous record are
            // discarded.
            m_BarcodData = new BarcodeData();
            m_BarcodData.BarcodeID = (long)barcode.BarcodeID;
            m_BarcodData.Code = barcode.Code;
            m_BarcodData.LeadingNumZeros = barcode.LeadNumZeros;
            // Set after the new record exists, since the setter ignores a null record.
            ObjectNumber = barcode.ObjectNumber;

            // The bound amounts are rebuilt with the current currency's decimal places and then
            // given the stored values.
            m_Price = new Amount(0, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            m_PrepCost = new Amount(0, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);

            m_Price.Value = barcode.Price;
            m_PrepCost.Value = barcode.PrepCost;

            // The record gets the same prices as the displayed amounts, so IsBarcodeChanged sees
            // no difference until the user edits them.
            m_BarcodData.Price = barcode.Price;
            m_BarcodData.PrepCost = barcode.PrepCost;

            m_BarcodData.MiMasterObjNumber = barcode.MiMasterObjNum;
            m_BarcodData.MiDefSeqNum = barcode.MiDefSeqNum;
            m_BarcodData.MiPriceSeqNum = barcode.MiPriceSeqNum;
            m_BarcodData.IsAddBarcode = false;            
            m_BarcodData.HierStrucID = (long)barcode.HierStrucID;
            
            // The master is looked up by its object number; if it or its validation comes back
            // null, no menu item or prices are loaded.
            DbMenuItemMaster DBMIMaster = OP.DataStore.ReadMenuItemMasterByNum(barcode.MiMasterObjNum);
            // Resets the menu item, prices and substitution flag so nothing from the previous
            // record remains.
            m_MenuItemInfo = null;
            MiPrices = null;
            int defCount = 0;
            forcedChangedMiDefSeqNum = false;
            int tempDef = 0;
            if (DBMIMaster != null)
            {
                DBMIMaster = OP.DataStore.ValidateMenuItemMaster(DBMIMaster.MenuItemMasterID);
                // if post master def combination is found
                if (DBMIMaster != null)
                {
                    List<DbMenuItemDefinition> miDefs = OP.DataStore.ReadMenuItemDefsByMaster(m_SelectedRevenueCenterID, DBMIMaster.MenuItemMasterID);
                    foreach (DbMenuItemDefinition MIDef in miDefs)
                    {
                        // The first definition is always loaded, and later ones only when their
                        // sequence matches the barcode. With definitions 1, 2, 3 and barcode
                        // definition 2, definition 1 loads, then 2 loads and the loop stops. With
                        // barcode definition 5 only definition 1 stays loaded.
                        if (!(MIDef.SequenceNum == barcode.MiDefSeqNum || defCount == 0))
                        {
                            defCount++;
                            continue;
                        }
                        m_MenuItemInfo = new MenuItemInfo(MIDef, OP.DataStore, OP.CurrentLangId, m_SelectedRevenueCenterID);
                        SetPricesByDef();
                        SetSelectedMenuItemPriceIndex();
                        // A stored definition sequence of 0 is replaced by the first definition's
                        // sequence and flagged as a forced change.
                        if (barcode.MiDefSeqNum == 0) { tempDef = MIDef.SequenceNum; forcedChangedMiDefSeqNum = true; }
                        if(MIDef.SequenceNum == barcode.MiDefSeqNum)
                        {
                            break;
                        }
                        defCount++;
                    }
                    // For a forced definition the record takes the substituted sequence and the
                    // first price entry, because the stored price sequence refers to no chosen
                    // definition.
                    if (forcedChangedMiDefSeqNum)
                    {
                        m_BarcodData.MiDefSeqNum = tempDef;
                        if (MiPrices.Count > 0)
                        {
                            SelectedMenuItemPriceIndex = 0;
                        }
                    }
                }               
            }

            // Rebuilds the display text from the loaded code and its count of leading zeros.
            m_DisplayedBarcodeText = CreateBarcodeWithLeadingZeros(m_BarcodData);
            OnPropertyChanged("DisplayedBarcodeText");
     
            OnPropertyChanged("Price");
            OnPropertyChanged("PrepCost");
            OnPropertyChanged("MenuItem");
        }

        /// <summary>
        /// Clear the current barcode information and clear the UI accordingly.
        /// </summary>
        private void ClearBarcodeInfo()
        {
            m_MenuItemInfo = null;
            // Uses an empty list rather than null, so the price list shows no entries.
            MiPrices = new List<int>();
            m_Price = new Amount(0, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            m_PrepCost = new Amount(0, OP.OpsContext.CurrentCurrencyDp, OP.OpsNumberFormatInfo);
            // Only the menu item link is cleared; the code, object number and prices already in
            // the record are kept.
            if (m_BarcodData != null)
            {
                m_BarcodData.MiMasterObjNumber = 0;
                m_BarcodData.MiDefSeqNum = 0;
            }
            // Setting -1 goes through the property, which raises the change but leaves the
            // record's price sequence as it was.
            SelectedMenuItemPriceIndex = -1;

            // The display falls back to "0", the same text the field starts with.
            m_DisplayedBarcodeText = "0";
            OnPropertyChanged("DisplayedBarcodeText");

            OnPropertyChanged("MenuItem");
            OnPropertyChanged("Price");
            OnPropertyChanged("PrepCost");
        }

        /// <summary>
        /// Open the Select Menu Item Dialog
        /// </summary>
        private CommandResult OpenSelectMenuItemDialog()
        {
            // Select New Menu Item for Barcode, to re-edit
            SelectMenuItem selectMenuItem = new SelectMenuItem(OP, NextPageType.EditBarcode, MenuItemInfoListType.AllDefinitions, SelectedRevenueCenterID, this);
            // Resets the flag so a definition chosen in the dialog counts as a real change in
            // IsBarcodeChanged.
            forcedChangedMiDefSeqNum = false;
            // The dialog is pushed onto the request stack, and this method returns without waiting
            // for it.
            OP.PushStackableRequest(selectMenuItem);

            return CommandResult.Success;
        }

        /// <summary>
        /// Set the menu item master and definition numbers in the barcode data and load the menu item prices
        /// </summary>
        private void SetMenuItemMasterDefinitionAndPrices()
        {
            // A null menu item leaves the record unchanged.
            if (m_MenuItemInfo != null)
            {
                m_BarcodData.MiMasterObjNumber = m_MenuItemInfo.MenuItemMasterNumber;
                m_BarcodData.MiDefSeqNum = m_MenuItemInfo.SequenceNumber;
                // add menu item prices
                SetPricesByDef();
                // Runs after SetPricesByDef, so it indexes the new item's price list.
                SelectedMenuItemPriceIndex = 0;
                OnPropertyChanged("MenuItem");
            }
        }
        /// <summary>
        /// Read menu item price list from DB by menu item def id
        /// </summary>
        private void SetPricesByDef()
        {
            // Needs m_MenuItemInfo to be set, because the definition id comes from it.
            List<DbMenuItemPrice> miPrices = OpsProcessor.DataStore.ReadMenuItemPricesByDef(m_SelectedRevenueCenterID, new MenuItemDefID(m_MenuItemInfo.MenuItemDefId));
            // A null result keeps the previous price list.
            if (miPrices != null)
            {
                List<int> prices = new List<int>();
                foreach (DbMenuItemPrice miPrice in miPrices)
                {
                    // Only sequence numbers are kept; the selected one is later stored as the
                    // record's price sequence.
                    prices.Add(miPrice.SequenceNum);
                }
                MiPrices = prices;
            }
        }
        /// <summary>
        /// Select the menu item price that matches the price sequence number of the barcode
        /// </summary>
        public void SetSelectedMenuItemPriceIndex()
        {
            // Selects the first entry equal to the record's price sequence; with no match the
            // selection stays as it was.
            for (int i = 0; i < MiPrices.Count; i++)
            {
                if (MiPrices[i] == m_BarcodData.MiPriceSeqNum)
                {
                    SelectedMenuItemPriceIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Shows the previous barcode in the list
        /// </summary>
        private void PreviousBarcodeItem()
        {
            // Works only after a found record and never moves before position 0; for example, from
            // position 3 it loads the entry at position 2.
            if (RecordFound == true && m_Barcodes != null && m_Barcodes.Count > 0 && m_SelectedRecord > 0)
            {
                m_SelectedRecord--;
                int i = 0;
                // SortedList values are walked up to the target position to fetch that entry.
                foreach (var barcode in m_Barcodes.Values)
                {
                    if (i++ == m_SelectedRecord)
                    {
                        SetCurrentBarcodeInfo(barcode);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the next barcode in the list
        /// </summary>
        private void NextBarcodeItem()
        {
            if (m_Barcodes != null && m_Barcodes.Count > 0)
            {
                // When nothing is found yet, the position restarts at -1 so Next shows the first
                // entry.
                if (RecordFound == false || RecordFound == null)
                {
                    m_SelectedRecord = -1;
                }
                // Stops at the last entry; Next at the end of the list does nothing.
                if (m_SelectedRecord < m_Barcodes.Count - 1)
                {
                    m_SelectedRecord++;
                    int i = 0;
                    foreach (var barcode in m_Barcodes.Values)
                    {
                        if (i++ == m_SelectedRecord)
                        {
                            SetCurrentBarcodeInfo(barcode);
                            // to prevent resetting the references
                            RecordFound = true;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Update price and prepcost.
        /// </summary>
        private void UpdatePrices()
        {
            // The bound Price and PrepCost amounts must already exist; SetCurrentBarcodeInfo and
            // ClearBarcodeInfo create them.
            m_BarcodData.Price = Price.Value;
            m_BarcodData.PrepCost = PrepCost.Value;
        }

        private bool CheckDuplicateBarcode(long barcode)
        {
            foreach (DbBarcode barcodeData in m_Barcodes.Values)
            {
                // Checks only this revenue center's local list, and a code of 0 is never reported
                // as a duplicate.
                if (barcodeData.Code == barcode && barcode != 0) { return true; }
            }
            return false;
        }

        private OpsAskYesNoCancelRequest.Result CheckPrivilege()
        { 
            // A record from another hierarchy level than the selected center is handled specially;
            // a record from this level returns YES and is saved as is.
            long hierId = OP.DataStore.RevCtrID_To_HierStrucID(m_SelectedRevenueCenterID);
            // With this privilege the user chooses: YES saves a new copy at this level, NO returns
            // NO so Save still goes ahead with the existing record, and CANCEL stops the save.
            if (RolePrivilegeSet.EditOriginalBarcode)
            {
                // override
                if (m_BarcodData.HierStrucID != hierId)
                {
                    OpsAskYesNoCancelRequest.Result result = OP.AskYesNoCancelQuestion(OpsText.EPromptsIds.BarcodeCreateNewQuestion);
                    if (result == OpsAskYesNoCancelRequest.Result.YES)
                    {
                        SetNewRecord(false);
                    }
                    return result;
                }
            }
            else
            {
                // not overridden
                if (m_BarcodData.HierStrucID != hierId)
                {
                    // Without the privilege such a record is always saved as a new barcode at this
                    // level.
                    SetNewRecord(false);
                }
            }           
            return OpsAskYesNoCancelRequest.Result.YES;
        }

        /// <summary>
        /// Save barcode data to DB and in memory.
        /// </summary>
        private CommandResult Save()
        {
            // Saving with no loaded record is treated as a cancel.
            if (m_BarcodData == null) { return CommandResult.Cancelled; }

            CLogger log = new CLogger("Add Update Barcode");
            try
            {
                // check privilage
                if (CheckPrivilege() == OpsAskYesNoCancelRequest.Result.CANCEL)
                {
                    // Only CANCEL stops the save; YES and NO both continue.
                    return CommandResult.Cancelled;
                }
                // Prepare to post to enterprise.
                PostingInterface PI = OP.TransactionState.PostingInterface;
                // Update prices of barcode data.
                UpdatePrices();
                // Create a CGwObjEnvelope with specified object to ensure both host and client can communicate.
                CGwObjEnvelope req = new CGwObjEnvelope();
                // Assign attributes to BarcodeData for audit trail.
                m_BarcodData.CreateAuditTrailEntry = true;
                // Stamps the request with the workstation and the employee from the session.
                m_BarcodData.DontNotify = false;
                m_BarcodData.WorkstationID = (int)OP.UwsDef.WorkstationID;
                m_BarcodData.EmployeeId = (long)m_AuthEmployee.EmployeeID;
                // convert BarcodeData into xml format.
                req.serializedObject = Serializer.ObjectToXml(m_BarcodData);
                // Create a CGwObjEnvelope with specified object to ensure both host and client can communicate.
                CGwObjEnvelope rsp = new CGwObjEnvelope();
                // Send EditBarcode request to host to update barcode in DB.
                PosCoreResult result = PI.SendToEnterprise(EMsgTypes.MsgTypeEditBarcodeReq, req, rsp);
                // If the enterprise rejects the save, nothing is changed locally.
                if (!result.IsSuccess)
                {
                    OpsLogger.LogAlways("AddUpdateBarcode: Error modifying Barcode " + result.ToString());
                    return new CommandResult(result);
                }
                else
                {
                    //deserialize
                    BarcodeData data = (BarcodeData)Serializer.XmlToObject(rsp.serializedObject, typeof(BarcodeData));
                    if (data == null)
                    {
                        OpsLogger.LogAlways("AddUpdateBarcode: Error modifying Barcode: Cannot deserialize returned object");
                        return CommandResult.Failure; // exit
                    }
                    //return m_BarcodData, adjust localdb
                    m_BarcodData = data;
                    // The flag is turned off so only the enterprise request carries the
                    // audit-trail flag.
                    m_BarcodData.CreateAuditTrailEntry = false;
                    req.serializedObject = Serializer.ObjectToXml(m_BarcodData);

                    Communications.AppOfflineInfo appInfo = new Communications.AppOfflineInfo(OP);

                    // A failure here does not stop the local save; it only produces a warning
                    // after the local database is updated.
                    result = PI.SendToCheckAndPosting(EMsgTypes.MsgTypeEditBarcodeReq, req, rsp, appInfo);
                    bool isWarning = result.IsFailed;
                    //check if barcode record currently exists in local DB, if not insert barcode record
                    PosCoreResult base_result;
                    // The add or update choice uses IsAddBarcode as it came back in the host's
                    // record.
                    if (m_BarcodData.IsAddBarcode)
                    {
                        base_result = OP.TransactionState.PostingInterface.AddBarcode(m_BarcodData);
                    }
                    else
                    {
                        // An existing barcode missing from the local database is inserted first,
                        // so the update that follows has a row to change.
                        base_result = OP.TransactionState.PostingInterface.CheckIfBarcodeExistedInLocalDbIfNotInsert(data);
                        if (base_result.IsFailed)
                        {
                            return new CommandResult(base_result);
                        }
                        base_result = OP.TransactionState.PostingInterface.UpdateBarcode(m_BarcodData);
                    }
                    if (base_result.IsFailed)
                    {
                        return new CommandResult(base_result);
                    }
                    if (isWarning)
                    {
                        OP.ShowMessage(OpsText.EErrorIds.ErrorReportingHost);
                    }
                }
                // load barcode information in Local DB
                DbBarcode.ReloadFile(OP.DataStore);
                // update the list so the navigation works and the data is loaded with the new id
                ReadBarcodeEntries(m_SelectedRevenueCenterID);
                ReadFromMemory();
                // Records the save as the last action.
                OP.LastAction = new Elmetor.Ops.State.Action(OP.Text, ActionConstants.BarcodeSaved);
            }
            catch (Exception ex)
            {
                // Any exception is logged and reported as Failure, and none of the later reload
                // steps run.
                OpsLogger.LogDetailFlow(() => "AddUpdateBarcode: Exception updating barcode " + ex.Message);
                return CommandResult.Failure;
            }
            log.End();
            return CommandResult.Success;
        }

        public string DisplayedBarcodeText
        { 
            get 
            { 
                return m_DisplayedBarcodeText; 
            } 
            set 
            { 
                m_DisplayedBarcodeText = value; 
                OnPropertyChanged("DisplayedBarcodeText"); 
            } 
        }
        /// <summary>
        /// This text is converted to a long for every search, so it must contain only digits.
        /// </summary>
        public string BarcodeTextForSearch
        {
            get
            {
                return m_BarcodeTextForSearch;
            }
            set
            {
                m_BarcodeTextForSearch = value;
                OnPropertyChanged("BarcodeTextForSearch");
            }
        }

        protected virtual string CreateBarcodeWithLeadingZeros(BarcodeData barcodeData) 
        {
            if (barcodeData != null)
            {
                // Code 123 with 2 leading zeros gives "123" padded to "00123".
                string barcode = barcodeData.Code.ToString();

                if (barcodeData.LeadingNumZeros > 0)
                {
                    barcode = barcode.PadLeft(barcode.Length + barcodeData.LeadingNumZeros, '0');
                }
                return barcode;

            }
            // With no record the display shows "0".
            return "0";
        }
        protected virtual int ParseLeadingZeros(string value)
        {
            // "00123" trims to "123", so 5 - 3 = 2 leading zeros; "000" trims to empty and counts
            // 3.
            string tmpBarcodeString = value.TrimStart('0');
            int numOfZeros = value.Length - tmpBarcodeString.Length;

            return numOfZeros;
        }       
        protected virtual CommandResult AssignNewBarcode() 
        {
            CommandResult result = CommandResult.Cancelled;
            // A barcode can only be assigned to a loaded or newly created record.
            if (m_BarcodData == null) { return result; }
            NumericRequest numericRequest = new NumericRequest();
            // Asks for a numeric value in the barcode range, accepts scanned input and rejects
            // negative numbers.
            numericRequest.Init(OpsProcessor.Text, OpsText.ETitlesIds.EditBarcode, OpsText.EPromptsIds.BarcodeEnter, NumberRange.BarcodeRange2);
            numericRequest.AllowBarcode = true;
            numericRequest.Minimum = 0;

            if (OpsProcessor.RunRequest(numericRequest))
            {
                // The duplicate check uses the numeric value, while the stored code and leading
                // zeros come from the entered text, so entered zeros are kept.
                if (!CheckDuplicateBarcode(numericRequest.Value))
                {
                    if (!string.IsNullOrEmpty(numericRequest.Text))
                    {
                        m_BarcodData.Code = Convert.ToInt64(numericRequest.Text);
                        m_BarcodData.LeadingNumZeros = ParseLeadingZeros(numericRequest.Text);
                        // Only the working copy changes here; the new code reaches the database
                        // only when the record is saved.
                        m_DisplayedBarcodeText = numericRequest.Text;
                        OnPropertyChanged("DisplayedBarcodeText");
                        result = CommandResult.Success;
                    }
                }
                else
                {
                    OpsProcessor.ShowError(OpsText.EErrorIds.DuplicateBarcode);
                }
            }
            return result;
        }
        protected virtual CommandResult FindScannedBarcodeInput(OpsCommand command) 
        {
            CommandResult result = CommandResult.Failure;
            // Data that is not scanner data returns Failure without touching the current search.
            if (command.Data is ScannerReaderData)
            {
                ScannerReaderData barcodeScannerData = command.Data as ScannerReaderData;
                // The not-found state is set first, so a rejected scan leaves the view in that
                // state.
                RecordFound = false;
                BarcodeValidationData barcodeValidationData = BarcodeProcessor.ValidateBarcodeData(barcodeScannerData, CS, DS);
                if (barcodeValidationData.ValidationResult.IsSuccess)
                {
                    // A valid scan becomes the search text and then goes through the same Find
                    // flow, including the offer to create a missing barcode.
                    m_BarcodeTextForSearch = barcodeScannerData.BarcodeString;
                    OnPropertyChanged("BarcodeTextForSearch");
                    result = FindBarcode();
                }
                else if (!barcodeValidationData.ValidationResult.IsSuccess)
                {                   
                    // A failed validation returns the validator's own result to the caller.
                    result = barcodeValidationData.ValidationResult;                   
                }
            }
            return result;
        }
    }
}
