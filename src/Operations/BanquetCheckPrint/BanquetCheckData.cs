/*
 * Builds a two-table DataSet for one banquet guest check and sends it to a network page printer,
 * all from the constructor. The constructor first defines the summary and detail table schemas. It
 * then walks the session's sorted detail to add menu item, condiment, tender and charge-tip rows,
 * and walks the flattened guest check detail to add or merge discount and service charge rows.
 * Next it fills one summary row from configurable prompt answers, session totals and translated
 * labels cut to twenty characters. Finally it checks that a banquet printer is configured,
 * reachable over HTTP and set up for custom pages, sends the DataSet, and records the result in
 * PrintStatus for the caller to read after construction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using SimphonyUtilities.Settings;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.Operations.BanquetCheckPrint
{
    /// <summary>
    /// Class to handle logic to populate BanqCheckData
    /// </summary>
    class BanquetCheckData
    {
        /// <summary>
        /// Maximum number of characters kept from each configurable prompt answer before it is
        /// copied into the summary row; a 55-character organization name keeps only its first 40
        /// characters.
        /// </summary>
        private const int DATA_LIMIT = 40;
        /// <summary>
        /// Maximum number of characters kept from each translated label placed in the summary row,
        /// applied through GetTruncatedString.
        /// </summary>
        private const int TITLE_LIMIT = 20;
        /// <summary>
        /// Holds the BanquetCheckSummary and BanquetCheckDetails tables built by the constructor;
        /// the same instance is passed to the print request and exposed through
        /// BanquetCheckDataSet.
        /// </summary>
        DataSet banquetChqDataSet;
        /// <summary>
        /// Stays false unless the print request is actually sent and reports success; every early
        /// exit in the constructor leaves or sets it false.
        /// </summary>
        private bool _printStatus = false;

        /// <summary>
        /// Returns Dataset data for Banquet Check Printing
        /// </summary>
        public DataSet BanquetCheckDataSet 
        {
            get { return banquetChqDataSet; }
        }

        /// <summary>
        /// Returns flag indicating Printing state
        /// </summary>
        public bool PrintStatus
        {
            // Meaningful only after the constructor returns, because printing happens inside the
            // constructor.
            get { return _printStatus; }
        }

        /// <summary>
        /// Get amount formatted with two decimals
        /// </summary>        
        /// <returns></returns>
        private string getFormattedAmount(decimal amt)
        {
            // Produces exactly two decimal places using the current culture, so 12.5 gives "12.50"
            // and 3.333 gives "3.33"; the string is then written into decimal-typed columns or
            // added to totals after conversion.
            return string.Format("{0:0.00}", amt);
        }

        /// <summary>
        /// Get Simphony Root using SimphonySettings DefaultRootPath
        /// </summary>        
        /// <returns></returns>
        public static string GetSimphonyRoot()
        {
            // Returns the parent folder of the configured default root path, so a root of C:\A\B
            // yields C:\A; the configured path must have a parent directory.
            DirectoryInfo dinfo = new DirectoryInfo(SimphonySettings.DefaultRootPath);            
            return dinfo.Parent.FullName;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="cs">The CheckSession.</param>
        /// <param name="tmedInfo">The DbTenderMedia containing the contents of the configured Check tender.</param>        
        /// <returns></returns>
        public BanquetCheckData(CheckSession cs, DbTenderMedia tmedInfo) 
        {
            // The session's processor supplies the data store, translated text, printer
            // definitions and error display used throughout the rest of the constructor.
            OpsProcessor oOPC = cs.OpsProc;
            // A new DataSet is created for every instance, so each banquet check print gets its
            // own tables and rows.
            banquetChqDataSet = new DataSet();

            // The table names given here are the keys used later in Tables["..."] lookups;
            // renaming one requires changing every lookup that uses it.
            DataTable dtDetails = new DataTable("BanquetCheckDetails");
            DataTable dt = new DataTable("BanquetCheckSummary");

            // Summary table columns begin here; the check number is an integer, and the same
            // column name is also used in the detail table below.
            DataColumn totalCheck = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cheque_Number,
                                            typeof(System.Int32)
                                        );
            dt.Columns.Add(totalCheck);

            DataColumn customerOrg = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_Organization,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerOrg);

            DataColumn customerName = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_Name,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerName);

            DataColumn customerAddress1 = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_Address1,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerAddress1);

            DataColumn customerAddress2 = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_Address2,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerAddress2);

            DataColumn customerCity = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_City,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerCity);       

            DataColumn customerState = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_State,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerState);

            DataColumn customerZip = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_Zip,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerZip);             

            DataColumn customerEvent = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cust_Event,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(customerEvent);

            DataColumn chkFunctionRoom = new DataColumn
                                        (
                                            (string)CheckDatasetID.Function_Room,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkFunctionRoom);

            DataColumn chkAccountNumber = new DataColumn
                                        (
                                            (string)CheckDatasetID.Account_Num,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkAccountNumber);

            DataColumn chkMealPeriod = new DataColumn
                                        (
                                            (string)CheckDatasetID.Meal_Period,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkMealPeriod);

            DataColumn chkDate = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cheque_Date,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkDate);     

            DataColumn chkTime = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cheque_Time,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkTime); 

            DataColumn chkSalesPerson = new DataColumn
                                        (
                                            (string)CheckDatasetID.Sales_Person,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkSalesPerson);                    

            DataColumn chkMaitreD = new DataColumn
                                        (
                                            (string)CheckDatasetID.MaitreD,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkMaitreD);                        

            DataColumn chkAttendance = new DataColumn
                                        (
                                            (string)CheckDatasetID.Attendence,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkAttendance);

            DataColumn chkGuarantee = new DataColumn
                                        (
                                            (string)CheckDatasetID.Gurantee,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkGuarantee);             

            // Monetary totals are decimal columns; they receive values formatted by
            // getFormattedAmount that are converted on assignment.
            DataColumn grossTotal = new DataColumn
                                        (
                                            (string)CheckDatasetID.Total_Gross,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(grossTotal);

            DataColumn Tax = new DataColumn
                                        (
                                            (string)CheckDatasetID.Tax,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(Tax);

            DataColumn asc = new DataColumn
                                        (
                                            (string)CheckDatasetID.AutoServiceCharge,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(asc);

            DataColumn otherCharge = new DataColumn
                                        (
                                            (string)CheckDatasetID.OtherCharge,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(otherCharge);

            DataColumn totalDiscount = new DataColumn
                                        (
                                            (string)CheckDatasetID.TotalDiscount,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(totalDiscount);

            DataColumn totalGratuities = new DataColumn
                                        (
                                            (string)CheckDatasetID.Gratuities,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(totalGratuities);
            
            DataColumn totalPaid = new DataColumn
                                        (
                                            (string)CheckDatasetID.Total_Paid,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(totalPaid);
                                    

            DataColumn totalNet = new DataColumn
                                        (
                                            (string)CheckDatasetID.Total_Net,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(totalNet);

            DataColumn totalRemaining = new DataColumn
                                        (
                                            (string)CheckDatasetID.Total_Due,
                                            typeof(System.Decimal)
                                        );
            dt.Columns.Add(totalRemaining);

            // Notes is filled only when the computed net total differs from the session's total
            // due.
            DataColumn chkNotes = new DataColumn
                                        (
                                            (string)CheckDatasetID.Notes,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(chkNotes);

            // The lbl* columns hold translated caption text rather than check data, so the summary
            // row carries its own labels.
            DataColumn lblTitle = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblTitle,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblTitle);

            DataColumn lblCheckID = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblCheckID,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblCheckID);

            DataColumn lblPropturesName = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblPropertyName,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblPropturesName);

            DataColumn lblPropertyAddress = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblPropertyAddress,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblPropertyAddress);

            DataColumn lblOrganization = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblOrganization,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblOrganization);

            DataColumn lblAcct = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblAcct,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblAcct);

            DataColumn lblMealPeriod = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblMealPeriod,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblMealPeriod);

            DataColumn lblCustName = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblCustName,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblCustName);

            DataColumn lblCustAddress = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblCustAddressRptOnly,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblCustAddress);

            DataColumn lblCustCity = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblCustCity,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblCustCity);

            DataColumn lblStateZip = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblStateZipRptOnly,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblStateZip);

            DataColumn lblDate = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblDate,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblDate);

            DataColumn lblTime = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblTime,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblTime);

            DataColumn lblEvent = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblEvent,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblEvent);

            DataColumn lblFunctionRoom = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblFunctionRoom,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblFunctionRoom);

            DataColumn lblSalesPerson = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblSalesperson,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblSalesPerson);

            DataColumn lblMaitreD = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblMaitred,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblMaitreD);

            DataColumn lblAttendance = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblAttendance,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblAttendance);

            DataColumn lblGuarantee = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblGuarantee,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblGuarantee);

            DataColumn lblBEO = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblBEO,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblBEO);

            DataColumn lblSignature = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblSignature,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblSignature);

            DataColumn lblManagerSignature = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblManagerSignature,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblManagerSignature);

            DataColumn lblGrossTotal = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblGrossTotal,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblGrossTotal);
            
            DataColumn lblTax = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblTax,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblTax);

            DataColumn lblAutoServiceCh = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblAutoServiceCh,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblAutoServiceCh);

            DataColumn lblServiceCh = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblServiceCh,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblServiceCh);

            DataColumn lblDiscount = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblDiscount,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblDiscount);

            DataColumn lblNetTotal = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblNetTotal,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblNetTotal);

            DataColumn lblPaid = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblPaid,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblPaid);

            DataColumn lblDue = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblDue,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblDue);

            DataColumn lblThyMsg1 = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblThankYouMessage1,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblThyMsg1);        

            DataColumn lblThyMsg2 = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblThankYouMessage2,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblThyMsg2);

            DataColumn lblThyMsg3 = new DataColumn
                                        (
                                            (string)CheckDatasetID.lblThankYouMessage3,
                                            typeof(System.String)
                                        );
            dt.Columns.Add(lblThyMsg3);

            // The summary table is added before its row exists; the row is built and added near
            // the end of the constructor.
            banquetChqDataSet.Tables.Add(dt);

            // Detail table columns begin here; each detail row repeats the guest check number.
            DataColumn chequeNumber = new DataColumn
                                        (
                                            (string)CheckDatasetID.Cheque_Number,
                                            typeof(System.Int32)
                                        );
            dtDetails.Columns.Add(chequeNumber);

            DataColumn catName = new DataColumn
                                        (
                                            (string)CheckDatasetID.Group_Name,
                                            typeof(System.String)
                                        );
            dtDetails.Columns.Add(catName);

            DataColumn itemName = new DataColumn
                                        (
                                            (string)CheckDatasetID.Item_Name,
                                            typeof(System.String)
                                        );
            dtDetails.Columns.Add(itemName);

            DataColumn itemUnits = new DataColumn
                                        (
                                            (string)CheckDatasetID.Units,
                                            typeof(System.Int32)
                                        );
            dtDetails.Columns.Add(itemUnits);

            DataColumn itemUnitPrice = new DataColumn
                                        (
                                            (string)CheckDatasetID.PriceUnit,
                                            typeof(System.Decimal)
                                        );
            dtDetails.Columns.Add(itemUnitPrice);

            DataColumn itemTotalPrice = new DataColumn
                                        (
                                            (string)CheckDatasetID.PriceTotal,
                                            typeof(System.Decimal)
                                        );
            dtDetails.Columns.Add(itemTotalPrice); 

            // HideCondiment is set to true on menu item and condiment rows and to false on tender,
            // charge tip, discount and service charge rows.
            DataColumn hideCondiment = new DataColumn
                                        (
                                            (string)CheckDatasetID.HideCondiment,
                                            typeof(System.Boolean)
                                        );
            dtDetails.Columns.Add(hideCondiment);

            // For rows that are not menu items, CondimentDetail holds the printed name and
            // CondimentTotal holds the amount, while PriceTotal is set to zero.
            DataColumn condimentDetail = new DataColumn
                                        (
                                            (string)CheckDatasetID.CondimentDetail,
                                            typeof(System.String)
                                        );
            dtDetails.Columns.Add(condimentDetail);

            DataColumn condimentTotal = new DataColumn
                                        (
                                            (string)CheckDatasetID.CondimentTotal,
                                            typeof(System.Decimal)
                                        );
            dtDetails.Columns.Add(condimentTotal);

            // Group_Order receives ItemGroupOrder values that place rows into the menu, service
            // charge, discount and tender sections.
            DataColumn itemGroupOrder = new DataColumn
                                        (
                                            (string)CheckDatasetID.Group_Order,
                                            typeof(System.Int16)
                                        );
            dtDetails.Columns.Add(itemGroupOrder);

            DataColumn itemSubGroupOrder = new DataColumn
                                        (
                                            (string)CheckDatasetID.Sub_Group_Order,
                                            typeof(System.Int16)
                                        );
            dtDetails.Columns.Add(itemSubGroupOrder);

            DataColumn hideItemRow = new DataColumn
                                        (
                                            (string)CheckDatasetID.HideItemRow,
                                            typeof(System.Boolean)
                                        );
            dtDetails.Columns.Add(hideItemRow);

            // Item_id is set only on discount and service charge rows, and the Select filters
            // below use it to find an earlier row for the same object.
            DataColumn itemId = new DataColumn
                                        (
                                            (string)CheckDatasetID.Item_id,
                                            typeof(System.Int64)
                                        );
            dtDetails.Columns.Add(itemId);

            // The detail table must be registered before rows are created through
            // Tables["BanquetCheckDetails"].NewRow().
            banquetChqDataSet.Tables.Add(dtDetails);

            // totalPitem becomes the gross total, totalTnd becomes the paid amount, and
            // totalDeposit adds up tenders whose report group is marked as a deposit.
            SortedCheckDetail scd = cs.SortedDetail;
            SortedCheckDetailList sortedlist = cs.SortedDetail.List;
            decimal totalPitem = 0;
            decimal totalDiscItems = 0;
            decimal totalTnd = 0;
            decimal totalDeposit = 0;

            // Load extensibility data
            PrintDefinitions pdLoader = GetPrintDefinitions(oOPC.GetGuestCheckPrintParameters(tmedInfo));            
            // When set, every printed name is read in the language held by pdLoader.LangId instead
            // of the default name text.
            bool bPrintSecondaryLanguage = ((pdLoader.RvcParm.Format.PrintSecondaryLanguage));

            //Need to show Discount/Service Charge as PLU
            DbRvcFormatParameter rvcParam = oOPC.CheckSession.RvcParm.Format;
            // Set when any of the check, receipt or screen sort settings on the session's format
            // parameters is odd; for example, CheckSort 3 gives 3 % 2 == 1, which enables merging
            // of preset amount discounts and service charges.
            bool bShowDiscSCAsPlu = false;
            if ((rvcParam.CheckSort % 2 == 1) || (rvcParam.ReceiptSort % 2 == 1) || (rvcParam.ScreenSort % 2 == 1))
            {
                bShowDiscSCAsPlu = true;
            }

            // With an empty sorted list the constructor stops here, so no detail rows, discount
            // rows or summary row are added, no print is attempted, and PrintStatus stays false.
            if (sortedlist.Count <= 0)
                return;

            // Each entry is checked as a menu item and then separately as a tender, so one pass
            // fills the item and payment sections.
            for (int n = 0; n < sortedlist.Count; n++)
            {
                // Menu item rows are always shown; HideItemRow is false for them and for their
                // condiment rows.
                if (sortedlist[n].DetailItem.IsMi)
                {
                    DataRow dr = banquetChqDataSet.Tables["BanquetCheckDetails"].NewRow();

                    decimal condimentSubTotal = 0;

                    //retrieves the category of the menu item
                    DbMenuItemDetail menuItemDetail = sortedlist[n].DetailItem as DbMenuItemDetail;

                    dr[hideItemRow] = false;
                    // The major group name is read from the data store for each menu item and
                    // stored as the row's group name.
                    dr[itemGroupOrder] = ItemGroupOrder.MENU_ITEM;
                    dr[catName] = oOPC.DataStore.ReadMajorGroupByNum(menuItemDetail.MajGrpObjNum).Name.ToString();
                    // With secondary language printing enabled, the name comes from the configured
                    // language id; otherwise the default name text is used.
                    dr[itemName] = bPrintSecondaryLanguage ? menuItemDetail.Name.GetString(pdLoader.LangId) : menuItemDetail.Name.ToString();
                    dr[itemUnits] = menuItemDetail.SalesCount;

                    // Unit price is set only when SalesCount is positive, so a zero count leaves
                    // the column DBNull instead of dividing by zero; a total of 45.00 with a count
                    // of 3 gives 15.00.
                    if (menuItemDetail.SalesCount > 0)
                        dr[itemUnitPrice] = getFormattedAmount(menuItemDetail.Total / menuItemDetail.SalesCount);
                    
                    dr[itemTotalPrice] = getFormattedAmount(menuItemDetail.Total);
                    // The check number is read from the sorted detail for every row so that detail
                    // rows line up with the summary row's number.
                    dr[chequeNumber] = scd.GetGuestCheckNumber();
                    dr[hideCondiment] = true;
                    dr[condimentTotal] = 0;
                    
                    banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.Add(dr);                        
                    
                    // Menu item totals feed the gross total; condiment totals are added separately
                    // below.
                    totalPitem += menuItemDetail.Total;

                    // Process Condiments
                    if (menuItemDetail.HasCondiments)
                    {
                        // Use flattened child list
                        IReadOnlyList<CheckDetailItem> flattenedCondimentList = menuItemDetail.GetFlattenedCondiments();
                        // Flattened condiments include nested condiments at every level, so each
                        // one is checked on its own.
                        foreach (CheckDetailItem condiment in flattenedCondimentList)
                        {
                            //Only print if there is a condiment subtotal
                            if (condiment.Total > 0)
                            {
                                DataRow cond = banquetChqDataSet.Tables["BanquetCheckDetails"].NewRow();
                                cond[hideItemRow] = false;
                                cond[itemGroupOrder] = ItemGroupOrder.MENU_ITEM;
                                cond[catName] = oOPC.DataStore.ReadMajorGroupByNum(menuItemDetail.MajGrpObjNum).Name.ToString();

                                string strPrintItemName = bPrintSecondaryLanguage ? condiment.Name.GetString(pdLoader.LangId) : condiment.Name.ToString();
                                // The " - " prefix puts the condiment name under its parent item;
                                // only condiments with a positive total reach this point.
                                cond[itemName] = " - " + strPrintItemName;
                                cond[itemUnits] = condiment.SalesCount;

                                if (condiment.SalesCount > 0)
                                    cond[itemUnitPrice] = getFormattedAmount(condiment.Total / condiment.SalesCount);
                                
                                cond[itemTotalPrice] = getFormattedAmount(condiment.Total);
                                cond[chequeNumber] = scd.GetGuestCheckNumber();
                                cond[hideCondiment] = true;
                                cond[condimentTotal] = 0;
                                banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.Add(cond);
                                // Positive condiment totals are added to the gross total in the
                                // same way as menu items, so a 40.00 item with a 5.00 condiment
                                // adds 45.00.
                                totalPitem += condiment.Total;
                            }
                        }
                    }
                    // add condiment sub-total to item price subtotal calc
                    totalPitem += condimentSubTotal;
                }
                // Tender rows are built only for detail entries reported as tenders, and the cast
                // relies on that flag.
                if (sortedlist[n].DetailItem.IsTnd)
                {
                    DbTenderMediaDetail tndDetail = sortedlist[n].DetailItem as DbTenderMediaDetail;
                    // Tenders with a zero or negative currency amount produce no row and add
                    // nothing to the paid or deposit totals, because the whole block is skipped.
                    if (tndDetail.CurrencyAmount > 0) // Refund amount should not be shown
                    {
                        DataRow dr = banquetChqDataSet.Tables["BanquetCheckDetails"].NewRow();

                        // Tender rows set HideItemRow to true and place the tender name and amount
                        // in CondimentDetail and CondimentTotal, under the translated payment
                        // summary title.
                        dr[hideItemRow] = true;
                        dr[itemGroupOrder] = ItemGroupOrder.TENDER_MEDIA;
                        dr[catName] = oOPC.OpsContext.OpsTranslatedText.GetString(OpsText.EBanquetCheckPrintingIds.BanquetPaymentSummaryTitle);

                        // Add condiments section
                        string strPrintTndName = bPrintSecondaryLanguage ? tndDetail.Name.GetString(pdLoader.LangId) : tndDetail.Name.ToString();
                        dr[condimentDetail] = strPrintTndName;
                        dr[itemTotalPrice] = 0;
                        dr[condimentTotal] = getFormattedAmount(tndDetail.CurrencyAmount);
                        dr[chequeNumber] = scd.GetGuestCheckNumber();

                        // Add Charge Tips
                        if (tndDetail.ChargeTip > 0m)
                        {
                            // A charge tip on a tender gets its own row in the service charge
                            // section, headed by the translated service charge title.
                            DataRow chargeTipDataRow = banquetChqDataSet.Tables["BanquetCheckDetails"].NewRow();
                            chargeTipDataRow[hideItemRow] = true;
                            chargeTipDataRow[itemGroupOrder] = ItemGroupOrder.SERVICE_CHARGE;
                            chargeTipDataRow[catName] = oOPC.OpsContext.OpsTranslatedText.GetString(OpsText.EBanquetCheckPrintingIds.BanquetCheckServiceChargeTitle);
                            decimal chargeTipPercentage;
                            // The percentage is read through an out parameter; a value of zero or
                            // less prints the tip service name alone.
                            tndDetail.GetChargeTipPercentage(out chargeTipPercentage);
                            string tipServiceName = bPrintSecondaryLanguage ? tndDetail.ChargeTipServiceDef.Name.GetString(pdLoader.LangId) : tndDetail.ChargeTipServiceDef.Name.ToString();
                            
                            if (chargeTipPercentage > 0)
                            {
                                // The percentage is scaled by 100 and followed by "% " and the
                                // name, so 0.15 is printed as 15.00 followed by "% " and the name.
                                chargeTipDataRow[condimentDetail] = (chargeTipPercentage*100) + "% " + tipServiceName;
                            }
                            else
                            {
                                chargeTipDataRow[condimentDetail] = tipServiceName;
                            }

                            chargeTipDataRow[itemTotalPrice] = 0;
                            chargeTipDataRow[condimentTotal] = getFormattedAmount(tndDetail.ChargeTip);
                            chargeTipDataRow[chequeNumber] = scd.GetGuestCheckNumber();
                            chargeTipDataRow[hideCondiment] = false;
                            // The tip row is added to the table before its tender row, which is
                            // added further down in this block.
                            banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.Add(chargeTipDataRow);
                        }
                        
                        dr[hideCondiment] = false;
                        // Paid uses the sorted list entry's Amount rather than the tender detail's
                        // CurrencyAmount.
                        totalTnd += sortedlist[n].Amount;
                           
                        // Track deposit tender amounts
                        DbTenderMedia tenderMedia = oOPC.DataStore.ReadTenderMediaByNum((int)tndDetail.ItemObjectNumber);
                        // A tender counts as a deposit only when its report group exists, has type
                        // 1 and has the Deposit flag set.
                        DbReportGroup rpGroup = oOPC.DataStore.ReadReportGroupByNum(tenderMedia.RptGrpObjNum);
                        if (rpGroup != null)
                        {
                            if (rpGroup.RptGrpType == 1 && rpGroup.Deposit)
                            {
                                totalDeposit += sortedlist[n].Amount;
                            }
                        }

                        // The tender row is added last, after the optional charge tip row and the
                        // deposit check.
                        banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.Add(dr);                        
                    }
                }
            }

            // Discounts and service charges come from the flattened guest check detail, not from
            // the sorted list used above.
            CheckDetail chkDetail = cs.GuestCheck.Detail;
            var listChkDetailDiscounts = chkDetail.GetFlattenedList();
            foreach (var chkDetailItem in listChkDetailDiscounts)
            {
                if (chkDetailItem is DbDiscountDetail)
                {
                    bool bItemExist = false;
                    DbDiscountDetail detailPreDsc = chkDetailItem as DbDiscountDetail;
                    // Merging into an existing row is allowed only when all three conditions hold:
                    // bShowDiscSCAsPlu, Preset and Amt; otherwise every discount gets its own row.
                    if (bShowDiscSCAsPlu && (detailPreDsc.Preset) && (detailPreDsc.Amt))
                        bItemExist = true;

                    string strPrintDscName = bPrintSecondaryLanguage ? detailPreDsc.Name.GetString(pdLoader.LangId) : detailPreDsc.Name.ToString();
                    // Finds an earlier row with the same object number and the same printed name;
                    // single quotes are doubled for the filter syntax, so Chef's becomes
                    // 'Chef''s'. Menu, condiment, tender and tip rows leave Item_id DBNull, so
                    // they never match.
                    DataRow drCurDsc = banquetChqDataSet.Tables["BanquetCheckDetails"].Select(
                                        (string)CheckDatasetID.Item_id + " = " + detailPreDsc.ObjectNumber + "" +
                                        " and " + (string)CheckDatasetID.CondimentDetail + " = '" + (strPrintDscName ?? "").Replace("'", "''") + "'"
                                        ).FirstOrDefault();

                    decimal nCurDsc = 0;
                    // When merging, the existing CondimentTotal is converted back to decimal and
                    // this discount's total is added, so 5.00 already shown plus another 5.00
                    // gives "10.00".
                    if (bItemExist && (drCurDsc != null))
                    {
                        int nIndex = banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.IndexOf(drCurDsc);
                        nCurDsc = Convert.ToDecimal(drCurDsc[condimentTotal]);
                        banquetChqDataSet.Tables["BanquetCheckDetails"].Rows[nIndex][condimentTotal] = getFormattedAmount(nCurDsc + detailPreDsc.Total);
                    }
                    else
                    {
                        // A new discount row stores the object number in Item_id so that later
                        // matching discounts can be merged into it.
                        DataRow dr = banquetChqDataSet.Tables["BanquetCheckDetails"].NewRow();
                        nCurDsc = 0;
                        dr[itemId] = detailPreDsc.ObjectNumber;
                        dr[hideItemRow] = true;
                        dr[itemGroupOrder] = ItemGroupOrder.DISCOUNT;
                        dr[catName] = oOPC.OpsContext.OpsTranslatedText.GetString(OpsText.EBanquetCheckPrintingIds.BanquetCheckDiscountTitle);
                        dr[itemTotalPrice] = 0;
                        dr[condimentDetail] = strPrintDscName;
                        dr[condimentTotal] = getFormattedAmount(detailPreDsc.Total);
                        dr[chequeNumber] = scd.GetGuestCheckNumber();
                        dr[hideCondiment] = false;
                        nCurDsc = detailPreDsc.Total;
                        banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.Add(dr);
                    }
                }
                if (chkDetailItem is DbServiceChargeDetail)
                {
                    bool bItemExist = false;
                    DbServiceChargeDetail detailPreSvc = chkDetailItem as DbServiceChargeDetail;
                    if (bShowDiscSCAsPlu && (detailPreSvc.Preset) && (detailPreSvc.Amt))
                        bItemExist = true;
                    string strPrintSvcName = bPrintSecondaryLanguage ? detailPreSvc.Name.GetString(pdLoader.LangId) : detailPreSvc.Name.ToString();
                    // A positive percentage is multiplied by 100 and put directly in front of the
                    // name with no separator, so 0.18 with the name Service gives "18.00Service";
                    // that prefixed text is also what the merge filter compares against.
                    if (detailPreSvc.Percentage > 0)
                        strPrintSvcName = (detailPreSvc.Percentage * 100).ToString() + strPrintSvcName;
                    // Uses the same matching rule as discounts: same object number and same
                    // printed name, with single quotes doubled.
                    DataRow drCurSvc = banquetChqDataSet.Tables["BanquetCheckDetails"].Select(
                                        (string)CheckDatasetID.Item_id + " = " + detailPreSvc.ObjectNumber + "" +
                                        " and " + (string)CheckDatasetID.CondimentDetail + " = '" + (strPrintSvcName ?? "").Replace("'", "''") + "'"
                                        ).FirstOrDefault();

                    decimal nCurSvc = 0;
                    // Service charges merge only under the same three-way condition as discounts;
                    // in every other case a new row is added.
                    if (bItemExist && (drCurSvc != null))
                    {
                        int nIndex = banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.IndexOf(drCurSvc);
                        nCurSvc = Convert.ToDecimal(drCurSvc[condimentTotal]);
                        banquetChqDataSet.Tables["BanquetCheckDetails"].Rows[nIndex][condimentTotal] = getFormattedAmount(nCurSvc + detailPreSvc.Total);
                    }
                    else
                    {
                        DataRow dr = banquetChqDataSet.Tables["BanquetCheckDetails"].NewRow();
                        nCurSvc = 0;
                        dr[itemId] = detailPreSvc.ObjectNumber;
                        dr[hideItemRow] = true;
                        dr[itemGroupOrder] = ItemGroupOrder.SERVICE_CHARGE;
                        // Service charge rows set Sub_Group_Order to 2; charge tip rows in the
                        // same section leave it DBNull.
                        dr[itemSubGroupOrder] = 2;
                        dr[catName] = oOPC.OpsContext.OpsTranslatedText.GetString(OpsText.EBanquetCheckPrintingIds.BanquetCheckServiceChargeTitle);
                        dr[itemTotalPrice] = 0;
                        dr[chequeNumber] = scd.GetGuestCheckNumber();
                        dr[hideCondiment] = false;
                        dr[condimentDetail] = strPrintSvcName;
                        dr[condimentTotal] = getFormattedAmount(detailPreSvc.Total);
                        nCurSvc = detailPreSvc.Total;
                        banquetChqDataSet.Tables["BanquetCheckDetails"].Rows.Add(dr);
                    }
                }
            }

            // Every summary text field starts empty, so a prompt that was never answered, or that
            // was skipped, prints as blank.
            DataRow chequeRow = banquetChqDataSet.Tables["BanquetCheckSummary"].NewRow();
            string strOrgValue = "";
            string strCustName = "";
            string strCustomerAddress1 = "";
            string strCustomerAddress2 = "";
            string strCustomerCity = "";
            string strCustomerState = "";
            string strCustomerZip= "";
            string strEvent = "";
            string strSalesPerson = "";
            string strMaitreD = "";   
            string strGuarantee = ""; 
            string strDate = ""; 
            string strTime = "";
            string strAcctnbr = "";

            // Only the top-level items of the guest check detail are scanned here, and only
            // configurable extensibility entries are read.
            foreach (CheckDetailItem item in scd.GetGuestCheckDetail().Items)
            {
                DbExtensibilityDataDetail detailPExt = item as DbExtensibilityDataDetail;
                // The cast yields null for items of other types, so they are skipped along with
                // extensibility entries that are not configurable.
                if (detailPExt != null && detailPExt.ConfigurableDetail)
                {
                    using (StringReader reader = new StringReader(detailPExt.StringData))
                    {
                        // The entry's StringData is deserialized as a ConfigurablePrompt;
                        // malformed XML throws from Deserialize, and nothing here catches it, so
                        // the constructor ends before printing.
                        XmlSerializer deserializer = new XmlSerializer(typeof(ConfigurablePrompt));
                        ConfigurablePrompt prompt = (ConfigurablePrompt)deserializer.Deserialize(reader);
                         
                        // An answer that equals its own title, ignoring case, is skipped, so a
                        // title Event answered with EVENT leaves the event field unchanged.
                        if (prompt.returnValue.ToUpper().Equals(prompt.title.ToUpper()))
                            continue;

                        // Keeps at most DATA_LIMIT characters of the answer.
                        string dataValue = new string(prompt.returnValue.Take(DATA_LIMIT).ToArray());

                        // Titles are compared case-insensitively with each BanquetPrompts name; if
                        // two entries share a title, the one processed last wins.
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Organization.ToUpper()))
                            strOrgValue = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.CustName.ToUpper()))
                            strCustName = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.CustAddress1.ToUpper()))
                            strCustomerAddress1 = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.CustAddress2.ToUpper()))
                            strCustomerAddress2 = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.CustCity.ToUpper()))
                            strCustomerCity = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.State.ToUpper()))
                            strCustomerState = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Zip.ToUpper()))
                            strCustomerZip = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Event.ToUpper()))
                            strEvent = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Salesperson.ToUpper()))
                            strSalesPerson = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Maitred.ToUpper()))
                            strMaitreD = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Guarantee.ToUpper()))
                            strGuarantee = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Date.ToUpper()))
                            strDate = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Time.ToUpper()))
                            strTime = dataValue;
                        if (prompt.title.ToUpper().Equals(BanquetPrompts.Acct.ToUpper()))
                            strAcctnbr = dataValue;
                    }
                }
            }

            // The summary row combines the session's check number with the prompt answers
            // collected above.
            chequeRow[totalCheck] = scd.GetGuestCheckNumber();
            chequeRow[customerOrg] = strOrgValue;
            chequeRow[customerName] = strCustName;
            chequeRow[customerAddress1] = strCustomerAddress1;
            chequeRow[customerAddress2] = strCustomerAddress2;
            chequeRow[customerCity] = strCustomerCity;
            chequeRow[customerState] = strCustomerState;
            chequeRow[customerZip] = strCustomerZip;
            chequeRow[customerEvent] = strEvent;
            chequeRow[chkAccountNumber] = strAcctnbr;
            // Meal period, attendance and, further down, function room come from the sorted detail
            // rather than from prompts.
            chequeRow[chkMealPeriod] = scd.GetGuestCheckServingPeriod();
            chequeRow[chkDate] = strDate;
            chequeRow[chkTime] = strTime;
            chequeRow[chkSalesPerson] = strSalesPerson;
            chequeRow[chkMaitreD] = strMaitreD;
            chequeRow[chkAttendance] = scd.GetGuestCheckAttendence();
            chequeRow[chkGuarantee] = strGuarantee;

            // Every caption is translated text cut to TITLE_LIMIT characters, so a 25-character
            // caption keeps its first 20.
            chequeRow[lblTitle] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetCheckTitle, TITLE_LIMIT);
            chequeRow[lblCheckID] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblCheckID, TITLE_LIMIT);
            chequeRow[lblPropturesName] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblPropertyName, TITLE_LIMIT);
            chequeRow[lblPropertyAddress] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblPropertyAddress, TITLE_LIMIT);            
            chequeRow[lblOrganization] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetOrganizationTitle, TITLE_LIMIT);
            chequeRow[lblAcct] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetAccountTitle, TITLE_LIMIT);            
            chequeRow[lblMealPeriod] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblMealPeriod, TITLE_LIMIT);
            chequeRow[lblCustName] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetCustomerTitle, TITLE_LIMIT);
            chequeRow[lblCustAddress] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblCustAdressRptOnlyText, TITLE_LIMIT);
            chequeRow[lblCustCity] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetCustomerCityTitle, TITLE_LIMIT);     
            chequeRow[lblStateZip] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblStateZipRptOnly, TITLE_LIMIT);
            chequeRow[lblDate] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblDate, TITLE_LIMIT);            
            chequeRow[lblTime] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblTime, TITLE_LIMIT);            
            chequeRow[lblEvent] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblEvent, TITLE_LIMIT);            
            chequeRow[lblFunctionRoom] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetFunctionRoomTitle, TITLE_LIMIT);            
            chequeRow[lblSalesPerson] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetSalespersonTitle, TITLE_LIMIT);            
            chequeRow[lblMaitreD] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetMaitredTitle, TITLE_LIMIT);            
            chequeRow[lblAttendance] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblAttendance, TITLE_LIMIT);            
            chequeRow[lblGuarantee] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.BanquetGuaranteeTitle, TITLE_LIMIT);            
            chequeRow[lblBEO] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblBEO, TITLE_LIMIT);
            chequeRow[lblSignature] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblSignature, TITLE_LIMIT);            
            chequeRow[lblManagerSignature] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblManagerSignature, TITLE_LIMIT);            
            chequeRow[lblGrossTotal] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblGrossTotal, TITLE_LIMIT);            
            chequeRow[lblTax] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblTax, TITLE_LIMIT);            
            chequeRow[lblAutoServiceCh] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblAutoServiceCh, TITLE_LIMIT);            
            chequeRow[lblServiceCh] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblServiceCh, TITLE_LIMIT);            
            chequeRow[lblDiscount] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblDiscount, TITLE_LIMIT);            
            chequeRow[lblNetTotal] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblNetTotal, TITLE_LIMIT);            
            chequeRow[lblPaid] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblPaid, TITLE_LIMIT);            
            chequeRow[lblDue] = GetTruncatedString(oOPC, OpsText.EBanquetCheckPrintingIds.lblDue, TITLE_LIMIT);
            // The function room name comes straight from the session with no length limit.
            chequeRow[chkFunctionRoom] = scd.GetGuestCheckRoomName();

            // Tax, auto service charge, other charges and discount are read from the session, not
            // added up from the detail rows built above.
            decimal tcTax = scd.GetGuestCheckTax();
            chequeRow[Tax] = getFormattedAmount(tcTax);

            decimal tcASC = scd.GetGuestCheckAutoServiceAmount();
            chequeRow[asc] = getFormattedAmount(tcASC);  

            decimal tcOtherCharges = scd.GetGuestCheckOtherCharges();
            chequeRow[otherCharge] = getFormattedAmount(tcOtherCharges);          

            decimal tcDiscount = scd.GetGuestCheckDiscount(); ;                                    
            chequeRow[totalDiscount] = getFormattedAmount(tcDiscount);

            // Gratuity is fixed at zero, so it contributes nothing to the net total.
            decimal tcGratuity = 0;

            chequeRow[totalGratuities] = getFormattedAmount(tcGratuity);
            chequeRow[grossTotal] = getFormattedAmount(totalPitem);

            // For example, items 100.00, tax 8.00, auto service charge 18.00, other charges 0 and
            // a discount value of -10.00 give a net total of 116.00; the discount is added with
            // whatever sign the session reports.
            decimal netTotal = totalPitem + tcTax + tcGratuity + tcASC + tcOtherCharges + tcDiscount;
            // Remaining due is the net total minus the tender amounts collected above, so 116.00
            // net with 50.00 paid leaves 66.00.
            decimal remTotal = netTotal - totalTnd;
            
            chequeRow[totalNet] = getFormattedAmount(netTotal);
            chequeRow[totalPaid] = getFormattedAmount(totalTnd);
            chequeRow[totalRemaining] = getFormattedAmount(remTotal);

            // When the locally computed net total differs from the session's total due, the
            // session value is written into Notes after the text "Err in Calc: "; the row is still
            // added and printing continues.
            if (netTotal != scd.GetGuestCheckTotalDue())
            {
                chequeRow[chkNotes] ="Err in Calc: " + scd.GetGuestCheckTotalDue();
            }

            // The summary table holds exactly one row per DataSet, added only after all detail
            // rows exist.
            banquetChqDataSet.Tables["BanquetCheckSummary"].Rows.Add(chequeRow);

            OpsLogger.LogAlways("Starting Banquet Print Check#" + scd.GetGuestCheckNumber());

            // The banquet printer id comes from the workstation definition; if no printer record
            // is found, the user sees an error and nothing is sent.
            DbPrinter dbPrintZ = oOPC.DataStore.ReadPrinterByID(oOPC.UwsDef.Printers.BanquetCheckPrinterId());
            if (dbPrintZ == null)
            {
                _printStatus = false;
                oOPC.ShowError(OpsText.EBanquetCheckPrintingIds.BanquetCheckPrinterIDMissing);
                OpsLogger.LogAlways("Banquet Printer not set");
                return;
            }

            // The printer's URL is used both for the reachability check and as the destination of
            // the print request.
            PrinterInfo printerZInfo = new PrinterInfo(dbPrintZ);
            string url = printerZInfo.GetUrl();

            // The reachability check runs before sending; when it fails, the error shown includes
            // the service host id, name and host name to help locate the printer service.
            if (!IsUrlAvailable(url))
            {
                _printStatus = false;
                oOPC.ShowError(OpsText.EBanquetCheckPrintingIds.BanquetCheckPrintingFailed, dbPrintZ.ServiceHost.ServiceHostID + "-" + dbPrintZ.ServiceHost.Name + "@" + dbPrintZ.ServiceHost.HostName);
                OpsLogger.LogAlways(url + " not available");
                return;
            }

            // Only printers whose connection string contains "Printer.CustomPage" (ordinal,
            // case-sensitive match) are accepted for banquet check printing.
            if (!printerZInfo.Printer.ConnectionString.Contains("Printer.CustomPage"))
            {
                _printStatus = false;
                oOPC.ShowError(OpsText.EBanquetCheckPrintingIds.PageFormatNotSuppoted, printerZInfo.Printer.Name);
                OpsLogger.LogAlways("Not a page printer");
                return;
            }

            // The print instance uses the processor's current language id and is passed straight
            // to the custom page print request.
            PrintGeneric printerZInstance = new PrintGeneric(oOPC.DataStore, dbPrintZ, null, oOPC.UwsDef, oOPC.CurrentLangId, string.Empty);
            // PrintStatus takes the result of the request, so true means the request reported
            // success.
            _printStatus = NetworkPrintManager.SendPrintRequestToCustomPagePrinter(printerZInstance, banquetChqDataSet, url);
            OpsLogger.LogAlways("Banquet Print Request Sent to " + url + "@" + dbPrintZ.Name);

            // On failure PrintStatus is already false from the line above; only the error message
            // and log entry are added here.
            if (!_printStatus)
            {
                oOPC.ShowError(OpsText.EBanquetCheckPrintingIds.BanquetCheckPrintingFailed);
                OpsLogger.LogAlways("Banquet Check Printing Failed");
                return;
            }
        }               

        private PrintDefinitions GetPrintDefinitions(GuestCheckPrintParameters parameters)
        {
            PrintDefinitions pd = new PrintDefinitions();
            // Printer definitions are initialized with the guest check and customer display
            // language id from the print parameters.
            parameters.PrintInfo.InitPrinterDefinitions(pd, parameters.PrintInfo.GuestCheckAndCustomerDisplayLangId);

            // LangId is assigned explicitly only when that language id is non-zero; with zero it
            // keeps whatever InitPrinterDefinitions set.
            if (parameters.PrintInfo.GuestCheckAndCustomerDisplayLangId != 0)
            {
                pd.LangId = parameters.PrintInfo.GuestCheckAndCustomerDisplayLangId;
            }
            
            // The extensibility and SIM events are copied from the parameters, and the detail-data
            // delegate points at the print info's AddPrinterExtensibilityData.
            pd.ExtensibilityEvent = parameters.ExtensibilityEvent;
            pd.SimEvent = parameters.SimEvent;
            pd.ExtensibilityModifyDetailData = new DelegateModifyDetailData(parameters.PrintInfo.AddPrinterExtensibilityData);

            return pd;
        }

        /// <summary>
        /// Get chracter limited translated text
        /// </summary>
        /// <param name="oOPC"></param>
        /// <param name="ePrintId"></param>
        /// <param name="nLimit"></param>
        /// <returns></returns>
        public string GetTruncatedString(OpsProcessor oOPC, OpsText.EBanquetCheckPrintingIds ePrintId, int nLimit)
        {
            // Looks up the translated text for the id and keeps at most nLimit characters, so
            // shorter text is returned unchanged.
            return new string(oOPC.OpsContext.OpsTranslatedText.GetString(ePrintId).Take(nLimit).ToArray());
        }

        /// <summary>
        /// Ping URL to check if URL available, returns false if not available
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public bool IsUrlAvailable(string url)
        {
            // Returns true only for an HTTP 200 response; any other outcome returns false or
            // throws.
            try
            {
                // WebRequest.Create can throw for a malformed or unsupported URL; those exceptions
                // are not WebException, so they are not caught here.
                var request = (HttpWebRequest)WebRequest.Create(url);
                // The one-second timeout limits how long the constructor waits on an unreachable
                // printer service before reporting failure.
                request.Timeout = 1000; // set the timeout to 1 second

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    // A success response with any status other than 200 falls through to return
                    // false after the response is disposed.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        return true;
                    }
                }
            }
            catch (WebException)
            {
                // The url is not available
            }
            // Reached for non-200 responses and for any WebException, which covers timeouts,
            // connection failures and error status codes thrown by GetResponse.
            return false;
        }

        /// <summary>
        /// Values are stored in the Int16 Group_Order column; charge tip rows use SERVICE_CHARGE,
        /// so they share a section with service charge rows.
        /// </summary>
        private enum ItemGroupOrder
        {
            /// <summary>
            /// To try and keep correct layout order
            ///     1.  Any menu first
            ///     2.  Any Service Charges
            ///     3.  Any Discounts
            ///     4.  Any Tenders Media
            /// </summary>
            MENU_ITEM           = 1,
            SERVICE_CHARGE      = 2,
            DISCOUNT            = 3,
            TENDER_MEDIA        = 4
        }
    }
}
