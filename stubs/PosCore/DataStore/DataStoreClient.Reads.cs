// Stand-in for the data store client: the record reads, each a lookup in the loaded configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.DataStore
{
    public partial class DataStoreClient
    {
        public DbActiveKdsTheme ReadActiveKdsThemeByID(ActiveKdsThemeID value)
        {
            return First<DbActiveKdsTheme>(null, "ActiveKdsThemeID", value);
        }

        public List<DbBarcode> ReadAllBarcodes(long rvcId)
        {
            return AllIn<DbBarcode>(rvcId);
        }

        public List<DbCashier> ReadAllCashiers(long rvcId)
        {
            return AllIn<DbCashier>(rvcId);
        }

        public List<DbCmAccount> ReadAllCmAccounts(long rvcId)
        {
            return AllIn<DbCmAccount>(rvcId);
        }

        public List<DbCmItem> ReadAllCmItems(long rvcId)
        {
            return AllIn<DbCmItem>(rvcId);
        }

        public List<DbCmVendor> ReadAllCmVendors(long rvcId)
        {
            return AllIn<DbCmVendor>(rvcId);
        }

        public List<DbComboGroupMenuItem> ReadAllComboGroupMenuItems(long rvcId)
        {
            return AllIn<DbComboGroupMenuItem>(rvcId);
        }

        public List<DbCountsheet> ReadAllCountsheets(long rvcId)
        {
            return AllIn<DbCountsheet>(rvcId);
        }

        public List<DbCurrency> ReadAllCurrency()
        {
            return AllIn<DbCurrency>(null);
        }

        public List<DbCustomReport> ReadAllCustomReports(long rvcId)
        {
            return AllIn<DbCustomReport>(rvcId);
        }

        public List<DbDiningCourse> ReadAllDiningCourses()
        {
            return AllIn<DbDiningCourse>(null);
        }

        public List<DbDiningTable> ReadAllDiningTables(long rvcId)
        {
            return DiningTablesIn(rvcId);
        }

        /// <summary>The dining tables of a revenue center: a table is defined in its revenue center's hierarchy.</summary>
        private List<DbDiningTable> DiningTablesIn(object rvcId)
        {
            long hier = RevCtrID_To_HierStrucID(AsNumber(rvcId) ?? 0);
            return AllIn<DbDiningTable>(null).Where(t => hier == 0 || t.HierStrucID.Value == hier).ToList();
        }

        public List<DbDiscount> ReadAllDiscounts()
        {
            return AllIn<DbDiscount>(null);
        }

        public List<DbEmployee> ReadAllEmployees()
        {
            return AllIn<DbEmployee>(null);
        }

        public List<DbExtensionApplication> ReadAllExtensionApplications(long rvcId)
        {
            return AllIn<DbExtensionApplication>(rvcId);
        }

        public List<DbFamilyGroup> ReadAllFamilyGroups()
        {
            return AllIn<DbFamilyGroup>(null);
        }

        public List<DbGMSReason> ReadAllGMSReason()
        {
            return AllIn<DbGMSReason>(null);
        }

        public List<DbGMSTablePreferenceAttribute> ReadAllGMSTablePreferenceAttributes(long rvcId)
        {
            return AllIn<DbGMSTablePreferenceAttribute>(rvcId);
        }

        public List<DbTMSTargetTurnTime> ReadAllGMSTargetTurnTime(long rvcId)
        {
            return AllIn<DbTMSTargetTurnTime>(rvcId);
        }

        public List<DbKdsRevenueCenter> ReadAllKdsRevenueCenters()
        {
            return AllIn<DbKdsRevenueCenter>(null);
        }

        public List<DbKdsThemePeriod> ReadAllKdsThemePeriods(long rvcId)
        {
            return AllIn<DbKdsThemePeriod>(rvcId);
        }

        public List<DbKdsTheme> ReadAllKdsThemes()
        {
            return AllIn<DbKdsTheme>(null);
        }

        public List<DbMajorGroup> ReadAllMajorGroups()
        {
            return AllIn<DbMajorGroup>(null);
        }

        public List<DbMenuItemDefinition> ReadAllMenuItemDefinitions(long rvcId)
        {
            return AllIn<DbMenuItemDefinition>(rvcId);
        }

        public List<DbMenuItemGroup> ReadAllMenuItemGroups(long rvcId)
        {
            return AllIn<DbMenuItemGroup>(rvcId);
        }

        public List<DbMenuItemMaster> ReadAllMenuItemMasters()
        {
            return AllIn<DbMenuItemMaster>(null);
        }

        public DbCollection<DbMultiMedia> ReadAllMultiMedia()
        {
            return new DbCollection<DbMultiMedia>(AllIn<DbMultiMedia>(null));
        }

        public List<DbNumberLookup> ReadAllNumberLookups(long rvcId)
        {
            return AllIn<DbNumberLookup>(rvcId);
        }

        public List<DbOperator> ReadAllOperators(long rvcId)
        {
            return AllIn<DbOperator>(rvcId);
        }

        public List<DbOrderType> ReadAllOrderType()
        {
            return AllIn<DbOrderType>(null);
        }

        public List<DbPage> ReadAllPages(long rvcId)
        {
            return AllIn<DbPage>(rvcId);
        }

        public List<DbPrintClass> ReadAllPrintClasses(long rvcId)
        {
            return AllIn<DbPrintClass>(rvcId);
        }

        public List<DbServiceCharge> ReadAllServiceCharges()
        {
            return AllIn<DbServiceCharge>(null);
        }

        public List<DbService> ReadAllServices()
        {
            return AllIn<DbService>(null);
        }

        public List<DbTMSSection> ReadAllTMSSections(long rvcId)
        {
            return AllIn<DbTMSSection>(rvcId);
        }

        public List<DbTeamDef> ReadAllTeamsFilteredPerRVC(long rvcId)
        {
            return AllIn<DbTeamDef>(rvcId);
        }

        public List<DbTenderMedia> ReadAllTenderMedia()
        {
            return AllIn<DbTenderMedia>(null);
        }

        public List<DbVHierarchy> ReadAllVHierarchy()
        {
            return AllIn<DbVHierarchy>(null);
        }

        public List<DbVoidReason> ReadAllVoidReason()
        {
            return AllIn<DbVoidReason>(null);
        }

        public List<DbWorkstation> ReadAllWorkstations()
        {
            return AllIn<DbWorkstation>(null);
        }

        public DbBarcode ReadBarcodeByNum(long rvcId, object value)
        {
            return First<DbBarcode>(rvcId, "ObjectNumber", value);
        }

        public DbBarcodeFormatSet ReadBarcodeFormatSetByNum(object value)
        {
            return First<DbBarcodeFormatSet>(null, "ObjectNumber", value);
        }

        public List<DbBarcode> ReadBarcodesByCode(long rvcId, long value)
        {
            return Where<DbBarcode>(rvcId, "Code", value);
        }

        public DbCashier ReadCashierByID(long rvcId, CashierID value)
        {
            return First<DbCashier>(rvcId, "CashierID", value);
        }

        public DbCashier ReadCashierByNum(long rvcId, long value)
        {
            return First<DbCashier>(rvcId, "ObjectNumber", value);
        }

        public DbCmAccount ReadCmAccountById(long rvcId, CmAccountID value)
        {
            return First<DbCmAccount>(rvcId, "CmAccountID", value);
        }

        public DbCmAccount ReadCmAccountByNum(long rvcId, object value)
        {
            return First<DbCmAccount>(rvcId, "ObjectNumber", value);
        }

        public DbCmCashCountThreshold ReadCmCashCountThresholdByNum(long rvcId, object value)
        {
            return First<DbCmCashCountThreshold>(rvcId, "ObjectNumber", value);
        }

        public DbCmCashPullThreshold ReadCmCashPullThresholdByNum(long rvcId, object value)
        {
            return First<DbCmCashPullThreshold>(rvcId, "ObjectNumber", value);
        }

        public DbCmItem ReadCmItemByID(long rvcId, CmItemID value)
        {
            return First<DbCmItem>(rvcId, "CmItemID", value);
        }

        public DbCmItem ReadCmItemByNum(long rvcId, object value)
        {
            return First<DbCmItem>(rvcId, "ObjectNumber", value);
        }

        public DbCmItemItem ReadCmItemUnitByID(long rvcId, object value)
        {
            return First<DbCmItemItem>(rvcId, "CmItemItemID", value);
        }

        public DbCmParLevel ReadCmParLevelByNum(long rvcId, object value)
        {
            return First<DbCmParLevel>(rvcId, "ObjectNumber", value);
        }

        public DbCmReceptacle ReadCmReceptacleByID(long rvcId, CmReceptacleID value)
        {
            return First<DbCmReceptacle>(rvcId, "CmReceptacleID", value);
        }

        public DbCmReceptacle ReadCmReceptacleByNum(long rvcId, long value)
        {
            return First<DbCmReceptacle>(rvcId, "ObjectNumber", value);
        }

        public DbCmReceptacleTemplate ReadCmReceptacleTemplateByNum(long rvcId, long value)
        {
            return First<DbCmReceptacleTemplate>(rvcId, "ObjectNumber", value);
        }

        public DbCmVendor ReadCmVendorById(long rvcId, CmVendorID value)
        {
            return First<DbCmVendor>(rvcId, "CmVendorID", value);
        }

        public DbComboGroup ReadComboGroupByID(long rvcId, object value)
        {
            return First<DbComboGroup>(rvcId, "ComboGroupID", value);
        }

        public DbComboGroup ReadComboGroupByNum(long rvcId, long value)
        {
            return First<DbComboGroup>(rvcId, "ObjectNumber", value);
        }

        public DbComboGroupMenuItem ReadComboGroupMenuItemByID(long rvcId, ComboGroupDetailID value)
        {
            return First<DbComboGroupMenuItem>(rvcId, "ComboGroupDetailID", value);
        }

        public List<DbComboGroupMenuItemPrice> ReadComboGroupMenuItemPriceByDetailID(long rvcId, ComboGroupDetailID value)
        {
            return Where<DbComboGroupMenuItemPrice>(rvcId, "ComboGroupDetailID", value);
        }

        public List<DbComboGroupMenuItem> ReadComboGroupMenuItemsByGroup(long rvcId, object value)
        {
            return Where<DbComboGroupMenuItem>(rvcId, "ComboGroupID", value);
        }

        public List<DbComboSidePrice> ReadComboSidePriceBySideID(long rvcId, ComboSideID value)
        {
            return Where<DbComboSidePrice>(rvcId, "ComboSideID", value);
        }

        public List<DbComboSide> ReadComboSidesByComboId(long rvcId, object value)
        {
            return Where<DbComboSide>(rvcId, "ComboID", value);
        }

        /// <summary>The content record; content kept as a file in the configuration folder (FileNameOrigin) is served
        /// as the database keeps a script, as Unicode text.</summary>
        public DbContentData ReadContentDataByID(long rvcId, object value)
        {
            DbContentData content = First<DbContentData>(rvcId, "ContentDataID", value);
            if (content != null && content.DataBlob == null && !string.IsNullOrEmpty(content.FileNameOrigin))
            {
                string file = System.IO.Path.Combine(ResolveDataFolder(), content.FileNameOrigin);
                if (System.IO.File.Exists(file))
                {
                    content.DataBlob = System.Text.Encoding.Unicode.GetBytes(System.IO.File.ReadAllText(file));
                }
            }
            return content;
        }

        public DbCountsheet ReadCountsheetByID(long rvcId, CmCountSheetID value)
        {
            return First<DbCountsheet>(rvcId, "CmCountSheetID", value);
        }

        public DbCountsheet ReadCountsheetByNum(long rvcId, object value)
        {
            return First<DbCountsheet>(rvcId, "ObjectNumber", value);
        }

        public List<DbCountsheetGroup> ReadCountsheetGroupsByPageID(long rvcId, object value)
        {
            return Where<DbCountsheetGroup>(rvcId, "CmCountsheetPageID", value);
        }

        public DbCountsheetPage ReadCountsheetPageByID(long rvcId, CmCountsheetPageID value)
        {
            return First<DbCountsheetPage>(rvcId, "CmCountsheetPageID", value);
        }

        public DbCountsheetPage ReadCountsheetPageByNum(long rvcId, long value)
        {
            return First<DbCountsheetPage>(rvcId, "ObjectNumber", value);
        }

        public DbCurrency ReadCurrencyByID(object value)
        {
            return First<DbCurrency>(null, "CurrencyID", value);
        }

        public DbCurrency ReadCurrencyByNum(long rvcId, long value)
        {
            return First<DbCurrency>(rvcId, "ObjectNumber", value);
        }

        public DbCurrencyInstance ReadCurrencyInstanceByCurrencyID(CurrencyID value)
        {
            return First<DbCurrencyInstance>(null, "CurrencyID", value);
        }

        public DbCurrencyInstance ReadCurrencyInstanceByIndex(long value)
        {
            return First<DbCurrencyInstance>(null, "Index", value);
        }

        public DbCustomReport ReadCustomReportByNum(long rvcId, long value)
        {
            return First<DbCustomReport>(rvcId, "ObjectNumber", value);
        }

        public DbDiningTable ReadDiningTableByID(long rvcId, DiningTableID value)
        {
            return Found(DiningTablesIn(rvcId).FirstOrDefault(t => FieldEquals(t, "DiningTableID", value)));
        }

        public DbDiningTable ReadDiningTableByNum(long rvcId, long value)
        {
            return Found(DiningTablesIn(rvcId).FirstOrDefault(t => FieldEquals(t, "ObjectNumber", value)));
        }

        public DbDiscount ReadDiscountByID(DscntID value)
        {
            return First<DbDiscount>(null, "DscntID", value);
        }

        public List<DbDiscount> ReadDiscountByNlu(long value)
        {
            return Where<DbDiscount>(null, "Nlu", value);
        }

        public DbDiscount ReadDiscountByNum(long value)
        {
            return First<DbDiscount>(null, "ObjectNumber", value);
        }

        public DbEmployee ReadEmployeeByAlternateIdNumber(long value)
        {
            return First<DbEmployee>(null, "AlternateIdNumber", value);
        }

        public DbEmployee ReadEmployeeByID(EmployeeID value)
        {
            return First<DbEmployee>(null, "EmployeeID", value);
        }

        public DbEmployee ReadEmployeeByNum(long value)
        {
            return First<DbEmployee>(null, "ObjectNumber", value);
        }

        public DbEmployee ReadEmployeeByPayrollID(string value)
        {
            return First<DbEmployee>(null, "PayrollID", value);
        }

        public DbEmployeeClass ReadEmployeeClassByID(object value)
        {
            return First<DbEmployeeClass>(null, "EmpClassID", value);
        }

        /// <summary>The operator options of the employee class (its id given) in the revenue center.</summary>
        public DbEmployeeClassOperator ReadEmployeeClassOperatorByID(long rvcId, object value)
        {
            return First<DbEmployeeClassOperator>(rvcId, "EmpClassID", value);
        }

        public DbExtensionApplication ReadExtensionApplicationByName(long rvcId, string value)
        {
            return First<DbExtensionApplication>(rvcId, "Name", value);
        }

        public DbGroupEventArea ReadGroupEventAreaByID(GroupEventAreaID value)
        {
            return First<DbGroupEventArea>(null, "GroupEventAreaID", value);
        }

        public DbGroupEventDef ReadGroupEventDefByID(GroupEventDefID value)
        {
            return First<DbGroupEventDef>(null, "GroupEventDefID", value);
        }

        public DbGroupEventDefDtl ReadGroupEventDefDtlByID(GroupEventDefDtlID value)
        {
            return First<DbGroupEventDefDtl>(null, "GroupEventDefDtlID", value);
        }

        public DbGroupEventSubType ReadGroupEventSubTypeByID(GroupEventSubTypeID value)
        {
            return First<DbGroupEventSubType>(null, "GroupEventSubTypeID", value);
        }

        public DbGroupEventType ReadGroupEventTypeByID(GroupEventTypeID value)
        {
            return First<DbGroupEventType>(null, "GroupEventTypeID", value);
        }

        public DbInterface ReadInterfaceByID(InterfaceID value)
        {
            return First<DbInterface>(null, "InterfaceID", value);
        }

        public DbInterface ReadInterfaceByNum(InterfaceID value)
        {
            return First<DbInterface>(null, "InterfaceID", value);
        }

        public DbJobCode ReadJobCodeByNum(long value)
        {
            return First<DbJobCode>(null, "ObjectNumber", value);
        }

        public DbKdsController ReadKdsControllerByID(KdsControllerID value)
        {
            return First<DbKdsController>(null, "KdsControllerID", value);
        }

        public DbKdsRevenueCenter ReadKdsRevenueCenterByRvcHierID(HierStrucID value)
        {
            return First<DbKdsRevenueCenter>(null, "HierStrucID", value);
        }

        public DbKdsTheme ReadKdsThemeByID(KdsThemeID value)
        {
            return First<DbKdsTheme>(null, "KdsThemeID", value);
        }

        public List<DbLanguageInformation> ReadLanguageInformation()
        {
            return AllIn<DbLanguageInformation>(null);
        }

        public DbLanguageInformation ReadLanguageInformationByID(object value)
        {
            return First<DbLanguageInformation>(null, "LangID", value);
        }

        public List<DbLanguageProperty> ReadLanguageProperty()
        {
            return AllIn<DbLanguageProperty>(null);
        }

        public DbLoyaltySettings ReadLoyaltySettingsByID(LoyaltyConfigID value)
        {
            return First<DbLoyaltySettings>(null, "LoyaltyConfigID", value);
        }

        public DbLoyaltySettings ReadLoyaltySettingsByNum(long value)
        {
            return First<DbLoyaltySettings>(null, "ObjectNumber", value);
        }

        public DbMacro ReadMacroByNum(long rvcId, long value)
        {
            return First<DbMacro>(rvcId, "ObjectNumber", value);
        }

        public DbMainMenuLevel ReadMainMenuLevelByID(long rvcId, MainMenuLvlID value)
        {
            return First<DbMainMenuLevel>(rvcId, "MainMenuLvlID", value);
        }

        public List<DbMainMenuLevel> ReadMainMenuLevels(long rvcId)
        {
            return AllIn<DbMainMenuLevel>(rvcId);
        }

        public DbMajorGroup ReadMajorGroupByNum(object value)
        {
            return First<DbMajorGroup>(null, "ObjectNumber", value);
        }

        public DbMenuItemClass ReadMenuItemClassByNum(long rvcId, object value)
        {
            return First<DbMenuItemClass>(rvcId, "ObjectNumber", value);
        }

        public DbMenuItemDefinition ReadMenuItemDefinitionByID(long rvcId, MenuItemDefID value)
        {
            return First<DbMenuItemDefinition>(rvcId, "MenuItemDefID", value);
        }

        public List<DbMenuItemDefinition> ReadMenuItemDefsByMaster(long rvcId, MenuItemMasterID value)
        {
            return Where<DbMenuItemDefinition>(rvcId, "MenuItemMasterID", value);
        }

        public DbMenuItemGroup ReadMenuItemGroupByNum(object value)
        {
            return First<DbMenuItemGroup>(null, "ObjectNumber", value);
        }

        public DbMenuItemMaster ReadMenuItemMasterByID(MenuItemMasterID value)
        {
            return First<DbMenuItemMaster>(null, "MenuItemMasterID", value);
        }

        public DbMenuItemMaster ReadMenuItemMasterByNum(long value)
        {
            return First<DbMenuItemMaster>(null, "ObjectNumber", value);
        }

        public DbMenuItemMasterGroup ReadMenuItemMasterGroupByNum(long value)
        {
            return First<DbMenuItemMasterGroup>(null, "ObjectNumber", value);
        }

        public List<DbMenuItemMaster> ReadMenuItemMastersByMasterGroupNum(object value)
        {
            return Where<DbMenuItemMaster>(null, "MasterGroupObjNum", value);
        }

        public DbMenuItemPrice ReadMenuItemPriceByID(long rvcId, MenuItemPriceID value)
        {
            return First<DbMenuItemPrice>(rvcId, "MenuItemPriceID", value);
        }

        public List<DbMenuItemPrice> ReadMenuItemPricesByDef(long rvcId, MenuItemDefID value)
        {
            return Where<DbMenuItemPrice>(rvcId, "MenuItemDefID", value);
        }

        public DbCollection<DbMenuItemPrice> ReadMenuItemPricesByDefCached(long rvcId, MenuItemDefID value)
        {
            return new DbCollection<DbMenuItemPrice>(Where<DbMenuItemPrice>(rvcId, "MenuItemDefID", value));
        }

        public DbOperator ReadOperatorByEmployeeID(long rvcId, EmployeeID value)
        {
            return First<DbOperator>(rvcId, "EmployeeID", value);
        }

        public DbOperator ReadOperatorByID(long rvcId, OperatorID value)
        {
            return First<DbOperator>(rvcId, "OperatorID", value);
        }

        public DbOrderDevice ReadOrderDeviceByID(long rvcId, OrderDeviceID value)
        {
            return First<DbOrderDevice>(rvcId, "OrderDeviceID", value);
        }

        public List<DbOrderDevice> ReadOrderDeviceList(long rvcId)
        {
            return AllIn<DbOrderDevice>(rvcId);
        }

        public DbOrderMethod ReadOrderMethodByNum(long rvcId, long value)
        {
            return First<DbOrderMethod>(rvcId, "ObjectNumber", value);
        }

        public DbOrderType ReadOrderTypeByID(OrdTypeID value)
        {
            return First<DbOrderType>(null, "OrdTypeID", value);
        }

        public List<DbOrderType> ReadOrderTypes()
        {
            return AllIn<DbOrderType>(null);
        }

        public DbPage ReadPageByID(long rvcId, PageID value)
        {
            return First<DbPage>(rvcId, "PageID", value);
        }

        public DbPage ReadPageByObjectNumber(long rvcId, long value)
        {
            return First<DbPage>(rvcId, "ObjectNumber", value);
        }

        public DbInterface ReadPmsInterfaceByIndex(long rvcId, long value)
        {
            return First<DbInterface>(rvcId, "Index", value);
        }

        /// <summary>The interface the revenue center links at the index given (null when none is linked there).</summary>
        public DbInterface ReadPmsInterfaceByIndex(List<DbInterfaceLink> links, long index)
        {
            DbInterfaceLink link = links == null ? null : links.Find(l => l.LinkIndex == index);
            return link == null ? null : First<DbInterface>(null, "InterfaceID", link.InterfaceID);
        }

        public DbPrinter ReadPrinterByID(PrinterID value)
        {
            return First<DbPrinter>(null, "PrinterID", value);
        }

        public DbPrinter ReadPrinterByNumber(long value)
        {
            return First<DbPrinter>(null, "ObjectNumber", value);
        }

        public List<DbPrinter> ReadPrinters()
        {
            return AllIn<DbPrinter>(null);
        }

        public DbProperty ReadPropertyByID(long value)
        {
            return First<DbProperty>(null, "PropertyID", value);
        }

        public DbReportGroup ReadReportGroupByNum(object value)
        {
            return First<DbReportGroup>(null, "ObjectNumber", value);
        }

        public List<DbRequiredCondiment> ReadRequiredCondimentsByMiClassIDCached(long rvcId, object value)
        {
            return Where<DbRequiredCondiment>(rvcId, "MenuItemClassID", value);
        }

        public DbRoutingGroup ReadRoutingGroupByNum(long rvcId, object value)
        {
            return First<DbRoutingGroup>(rvcId, "ObjectNumber", value);
        }

        /// <summary>The configuration of the revenue center of the id given.</summary>
        public DbRvcConfiguration ReadRvcConfigurationByID(RevCtrID value)
        {
            return First<DbRvcConfiguration>(null, "RevCtrID", value);
        }

        public List<DbRvcConfiguration> ReadRvcConfigurations()
        {
            return AllIn<DbRvcConfiguration>(null);
        }

        public DbService ReadServiceByID(ServiceID value)
        {
            return First<DbService>(null, "ServiceID", value);
        }

        public List<DbServiceCharge> ReadServiceChargeByNlu(long value)
        {
            return Where<DbServiceCharge>(null, "Nlu", value);
        }

        public DbServiceCharge ReadServiceChargeByNum(long value)
        {
            return First<DbServiceCharge>(null, "ObjectNumber", value);
        }

        public DbServiceChareGroup ReadServiceChargeGroupByNum(object value)
        {
            return First<DbServiceChareGroup>(null, "ObjectNumber", value);
        }

        public DbServiceHost ReadServiceHostByID(object value)
        {
            return First<DbServiceHost>(null, "ServiceHostID", value);
        }

        public DbServingPeriod ReadServingPeriodByID(long rvcId, ServingPeriodID value)
        {
            return First<DbServingPeriod>(rvcId, "ServingPeriodID", value);
        }

        public List<DbServingPeriod> ReadServingPeriods(long rvcId)
        {
            return AllIn<DbServingPeriod>(rvcId);
        }

        public DbStoredValueSettings ReadStoredValueSettingsByID(object value)
        {
            return First<DbStoredValueSettings>(null, "StoredValueSettingsID", value);
        }

        public DbSubMenuLevel ReadSubMenuLevelByID(long rvcId, SubMenuLvlID value)
        {
            return First<DbSubMenuLevel>(rvcId, "SubMenuLvlID", value);
        }

        public List<DbSubMenuLevel> ReadSubMenuLevels(long rvcId)
        {
            return AllIn<DbSubMenuLevel>(rvcId);
        }

        public DbTMSSection ReadTMSSectionByID(long rvcId, SectionID value)
        {
            return First<DbTMSSection>(rvcId, "SectionID", value);
        }

        public DbTMSSection ReadTMSSectionByNum(long rvcId, long value)
        {
            return First<DbTMSSection>(rvcId, "ObjectNumber", value);
        }

        public DbTaxClass ReadTaxClassByNum(long value)
        {
            return First<DbTaxClass>(null, "ObjectNumber", value);
        }

        public DbTeamDef ReadTeamByObjectNumber(long value)
        {
            return First<DbTeamDef>(null, "ObjectNumber", value);
        }

        public DbTenderMedia ReadTenderMediaByID(TendMedID value)
        {
            return First<DbTenderMedia>(null, "TendMedID", value);
        }

        public List<DbTenderMedia> ReadTenderMediaByNlu(long value)
        {
            return Where<DbTenderMedia>(null, "Nlu", value);
        }

        public DbWorkstation ReadWorkstationByID(WorkstationID value)
        {
            return First<DbWorkstation>(null, "WorkstationID", value);
        }

        // ---- reads that combine tables or filter in their own way ----

        public DbRolePrivilegeSet ReadRolePrivilegesByEmployee(object employeeId)
        {
            List<DbRole> roles = ReadRolesByEmployee(employeeId);
            DbRolePrivilegeSet set = Table<DbRolePrivilegeSet>().FirstOrDefault(p => roles.Any(r => FieldEquals(p, "RoleID", r.RoleID)));
            return Found(set);
        }

        public DbRolePrivilegeSet ReadRolePrivilegesByRole(object roleId)
        {
            return First<DbRolePrivilegeSet>(null, "RoleID", roleId);
        }

        public List<DbRole> ReadRolesByEmployee(object employeeId)
        {
            DbEmployee employee = First<DbEmployee>(null, "EmployeeID", employeeId);
            if (employee == null)
            {
                return new List<DbRole>();
            }
            List<DbRole> roles = Table<DbRole>().Where(r => employee.RoleIDs != null && employee.RoleIDs.Contains(r.RoleID)).ToList();
            LastDataStoreResult = new DataStoreResult(roles.Count > 0, "DbRole");
            return roles;
        }

        public List<DbDiscount> ReadDiscountsByTypeManual(object activation)
        {
            return Where<DbDiscount>(null, "Activation", activation);
        }

        public List<DbCmReceptacle> ReadCmReceptaclesByType(long rvcId, byte receptacleType)
        {
            return Where<DbCmReceptacle>(rvcId, "CmReceptacleType", receptacleType);
        }

        public List<DbAssemblyConfig> ReadAssemblyConfigByType(long rvcId, long moduleType)
        {
            return Where<DbAssemblyConfig>(rvcId, "Type", moduleType);
        }

        public List<DbCountsheetPage> ReadCountsheetPagesByID(long rvcId, object countSheetId)
        {
            return Where<DbCountsheetPage>(rvcId, "CmCountSheetID", countSheetId);
        }

        public List<DbCountsheetGroupItems> ReadCountsheetGroupItems(long rvcId, object groupId)
        {
            return Where<DbCountsheetGroupItems>(rvcId, "CmCountsheetGroupID", groupId);
        }

        public List<DbCmItemItem> ReadAllCmItemUnitsByItem(long rvcId, object cmItemId)
        {
            return Where<DbCmItemItem>(rvcId, "CmItemID", cmItemId);
        }

        public DbCurrencyConversion ReadCurrencyConversion(object fromCurrencyId, object toCurrencyId)
        {
            return Found(Table<DbCurrencyConversion>().FirstOrDefault(c => FieldEquals(c, "FromCurrencyID", fromCurrencyId) && FieldEquals(c, "ToCurrencyID", toCurrencyId)));
        }

        public List<DbTeamMemberDef> ReadTeamMemberByObjectNumber(long teamObjectNumber)
        {
            return Where<DbTeamMemberDef>(null, "TeamObjectNumber", teamObjectNumber);
        }

        public List<DbTeamMemberDef> ReadTeamMemberListByTeamID(long teamObjectNumber)
        {
            return Where<DbTeamMemberDef>(null, "TeamObjectNumber", teamObjectNumber);
        }

        public List<DbCombo> ReadComboDefsByMaster(long rvcId, long masterObjectNumber)
        {
            return Where<DbCombo>(rvcId, "MenuItemMasterObjNum", masterObjectNumber);
        }

        public DbCollection<DbCombo> ReadAllComboMeals(long rvcId)
        {
            DbCollection<DbCombo> combos = new DbCollection<DbCombo>();
            combos.AddRange(AllIn<DbCombo>(rvcId));
            return combos;
        }

        /// <summary>A tender by its object number (a TendMedID here carries the object number).</summary>
        public DbTenderMedia ReadTenderMediaByNum(object objectNumber)
        {
            return First<DbTenderMedia>(null, "ObjectNumber", objectNumber);
        }

        public DbEmployee ReadEmployeeByIdNumber(long idNumber)
        {
            return First<DbEmployee>(null, "IdNumber", idNumber);
        }

        /// <summary>The value of the extension data property kept for the table (null when none is kept).</summary>
        public object ReadExtensionDataProperty(DbTableID tableId, string propertyName)
        {
            DbExtensionDataProperty property = Table<DbExtensionDataProperty>().FirstOrDefault(p => p.Name == propertyName && GetTableSchemaID(p.TableName).Value == tableId.Value);
            return property == null ? null : property.Value;
        }

        public int ReadMenuItemMasterObjNumByIDCached(object masterId)
        {
            DbMenuItemMaster master = First<DbMenuItemMaster>(null, "MenuItemMasterID", masterId);
            return master == null ? 0 : master.ObjectNumber;
        }

        /// <summary>The KDS controller serving the revenue center (the first configured where none names it).</summary>
        public DbKdsController ReadCurrentKDSController(long rvcId)
        {
            DbKdsRevenueCenter kdsRvc = Table<DbKdsRevenueCenter>().FirstOrDefault(k => k.HierStrucID == RevCtrID_To_HierStrucID(rvcId));
            DbKdsController controller = kdsRvc == null ? null : First<DbKdsController>(null, "KdsControllerID", kdsRvc.KdsControllerID);
            return controller ?? FirstIn<DbKdsController>(null);
        }

        public List<DbScreenLookup> ReadAllScreenLookups(long rvcId, long lookupType, long deviceType)
        {
            List<DbScreenLookup> rows = Table<DbScreenLookup>().Where(s => InRvc(s, rvcId) && s.LookupType == lookupType).ToList();
            LastDataStoreResult = new DataStoreResult(true, "DbScreenLookup");
            return rows;
        }

        public List<DbScreenLookup> ReadAllScreenLookupsCached(long rvcId, long lookupType, long deviceType)
        {
            return ReadAllScreenLookups(rvcId, lookupType, deviceType);
        }

        public DbDiningTable ReadDiningTableByName(string tableName, object rvcId, int langId)
        {
            return Found(DiningTablesIn(rvcId).FirstOrDefault(t => FieldEquals(t, "Name", tableName)));
        }

        public DbRevenueCenterParameter ReadRevenueCenterParameter(object rvcId)
        {
            return First<DbRevenueCenterParameter>(null, "RevCtrID", rvcId);
        }

        public DbRevenueCenterDescriptor ReadRevenueCenterDescriptors(object rvcId)
        {
            return First<DbRevenueCenterDescriptor>(null, "RevCtrID", rvcId) ?? new DbRevenueCenterDescriptor();
        }

        public DbPageAssignment ReadPageAssignment(object rvcId)
        {
            return First<DbPageAssignment>(null, "RevCtrID", rvcId);
        }

        public DbUserExpAssignment ReadUserExpAssignment(object rvcId)
        {
            return First<DbUserExpAssignment>(null, "RevCtrID", rvcId);
        }

        public DbCurrencyParameters ReadCurrencyParameter()
        {
            return FirstIn<DbCurrencyParameters>(null);
        }

        public DbApplicationText ReadAppTextByName(long rvcId, byte appKey, string name)
        {
            return Found(Table<DbApplicationText>().FirstOrDefault(t => InRvc(t, rvcId) && t.AppKey == appKey && string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase)));
        }

        public DbWsHeuAlgConfig ReadPropertyWSConfig(long propertyHierStrucId, int workstationId, string name)
        {
            return Found(Table<DbWsHeuAlgConfig>().FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>The configured languages by id; the first one is the default.</summary>
        public DbLanguages ReadLanguages()
        {
            DbLanguages languages = new DbLanguages();
            foreach (DbLanguageInformation info in Table<DbLanguageInformation>())
            {
                languages[info.LangID.Value] = info;
            }
            return languages;
        }

        public DbOrderDevices ReadOrderDevices(object rvcId)
        {
            DbOrderDevices devices = new DbOrderDevices();
            foreach (DbOrderDevice device in AllIn<DbOrderDevice>(rvcId))
            {
                devices[device.ObjectNumber] = device;
            }
            return devices;
        }

        /// <summary>The condiments a menu item definition comes with by default.</summary>
        public DefaultCondimentData ReadDefaultCondimentData(object rvcId, DbMenuItemDefinition definition)
        {
            DefaultCondimentData data = new DefaultCondimentData();
            if (definition == null)
            {
                return data;
            }
            foreach (DbCondimentSetCondiment condiment in Table<DbCondimentSetCondiment>().Where(c => c.MenuItemDefID == definition.MenuItemDefID))
            {
                data.Add(condiment);
            }
            return data;
        }

        public List<DbDiningTableClass> ReadAllDiningTableClasses(long rvcId)
        {
            return AllIn<DbDiningTableClass>(rvcId);
        }

        public List<DbGMSSuggestionFactor> ReadAllSuggestionFactors(long rvcId)
        {
            return AllIn<DbGMSSuggestionFactor>(rvcId);
        }

        public DbPropertyParameter ReadPropertyParameter()
        {
            return FirstIn<DbPropertyParameter>(null);
        }
    }
}
