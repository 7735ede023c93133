/*
 * Base class for indexed detail variables. A subclass indexer calls GetDetailValue with the
 * script's index, which stores the found detail in checkDetailItem; the subclass then reads that
 * field directly or through the helpers here. GetMenuItemClass and GetMenuItemMaster read the
 * shared field and query OP.DataStore, so they depend on a prior true GetDetailValue. The static
 * helpers take the item as an argument and are also used by OpsTrDtlSystemVariable to build its
 * delimited list.
 */
using Elmetor.EGatewayHandlerCommon;
using Elmetor.PosCore.DataStore.DbRecords;
using CheckDetailItem = Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.SIM.SystemVariables
{
    abstract class OpsDtlSystemVariable : OpsSystemVariable
    {
        /// <summary>
        /// Detail found by the last GetDetailValue call. When the index exceeds
        /// NumTransactionDetail, the field is not reassigned and keeps the earlier item, so
        /// subclasses read it only after a true result.
        /// </summary>
        internal CheckDetailItem checkDetailItem;

        /// <summary>
        /// True for all detail variables, each of which answers through an int indexer rather than
        /// Value.
        /// </summary>
        internal override bool IsArray => true;

        /// <summary>
        /// Passes the index with bounds 1 and GetNumTransactionDetail() to
        /// CheckSystemVariableTokenIndex first. An index above NumTransactionDetail then returns
        /// false without loading anything; otherwise the result is whether GetDetailItem returned a
        /// non-null item.
        /// </summary>
        protected bool GetDetailValue(int index)
        {
            CheckSystemVariableTokenIndex(index, 1, OpsSimGlobal.GetNumTransactionDetail());

            if (index <= OpsSimGlobal.NumTransactionDetail)
            {
                checkDetailItem = OpsSimGlobal.GetDetailItem(index);
                return checkDetailItem != null;
            }
            return false;
        }

        /// <summary>
        /// Resolves the class in two reads: first the menu item definition by OP.CurrentWsRvcId and
        /// MenuItemDefID, then the class by the same id and the definition's MenuItemClassObjNum.
        /// The result is null when the detail is not a DbMenuItemDetail or the definition read
        /// gives null.
        /// </summary>
        protected DbMenuItemClass GetMenuItemClass()
        {
            var menuItemDetail = checkDetailItem as DbMenuItemDetail;
            DbMenuItemClass menuItemClass = null;
            if (menuItemDetail != null)
            {
                var dbMenuItemDefinition = OP.DataStore.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, menuItemDetail.MenuItemDefID);
                if (dbMenuItemDefinition != null)
                {
                    menuItemClass = OP.DataStore.ReadMenuItemClassByNum((int)OP.CurrentWsRvcId, dbMenuItemDefinition.MenuItemClassObjNum);
                }
            }

            return menuItemClass;
        }

        /// <summary>
        /// Uses the same first read as GetMenuItemClass, but fetches the master by the definition's
        /// MenuItemMasterID alone, without OP.CurrentWsRvcId.
        /// </summary>
        protected DbMenuItemMaster GetMenuItemMaster()
        {
            var menuItemDetail = checkDetailItem as DbMenuItemDetail;
            DbMenuItemMaster menuItemMaster = null;
            if (menuItemDetail != null)
            {
                var dbMenuItemDefinition = OP.DataStore.ReadMenuItemDefinitionByID((int)OP.CurrentWsRvcId, menuItemDetail.MenuItemDefID);
                if (dbMenuItemDefinition != null)
                {
                    menuItemMaster = OP.DataStore.ReadMenuItemMasterByID(dbMenuItemDefinition.MenuItemMasterID);
                }
            }

            return menuItemMaster;
        }

        public static string GetDetailType(CheckDetailItem item)
        {
            switch (item.DetailType)
            {
                case DtlType.MenuItem:
                    return "M";
                case DtlType.Discount:
                    return "D";
                case DtlType.ServiceCharge:
                    return "S";
                case DtlType.TenderMedia:
                    return "T";
                case DtlType.Reference:
                    return "R";
                default:
                    if (PrintCommon.IsCheckInfo(item))
                    {
                        return "I";
                    }
                    return "?";
            }
        }

        /// <summary>
        /// Hex text of the item's Status bytes from ConvertUtils.BytesToHex, with 8 passed as the
        /// second argument.
        /// </summary>
        public static string GetDetailStatus(CheckDetailItem item)
        {
            return ConvertUtils.BytesToHex(item.Status, 8);
        }

        /// <summary>
        /// MiObjNum for menu items and ObjectNumber for discounts, service charges and tenders. It
        /// is 0 for other types or when the runtime type does not match DetailType.
        /// </summary>
        public static long GetDetailObjNum(CheckDetailItem item)
        {
            long dtlObjNum = 0;

            switch (item.DetailType)
            {
                case DtlType.MenuItem:
                    DbMenuItemDetail menuItemDetail = item as DbMenuItemDetail;
                    if (menuItemDetail != null)
                    {
                        dtlObjNum = menuItemDetail.MiObjNum;
                    }

                    break;

                case DtlType.Discount:
                    DbDiscountDetail dscDetail = item as DbDiscountDetail;
                    if (dscDetail != null)
                    {
                        dtlObjNum = dscDetail.ObjectNumber;
                    }

                    break;

                case DtlType.ServiceCharge:
                    DbServiceChargeDetail svcChrgDetail = item as DbServiceChargeDetail;
                    if (svcChrgDetail != null)
                    {
                        dtlObjNum = svcChrgDetail.ObjectNumber;
                    }

                    break;

                case DtlType.TenderMedia:
                    DbTenderMediaDetail tmDetail = item as DbTenderMediaDetail;
                    if (tmDetail != null)
                    {
                        dtlObjNum = tmDetail.ObjectNumber;
                    }

                    break;
            }

            return dtlObjNum;
        }

        /// <summary>
        /// SalesCount for the four priced types; references and all other types give 0.
        /// </summary>
        public static int GetDetailQty(CheckDetailItem item)
        {
            int dtlQty = 0;
            switch (item.DetailType)
            {
                case DtlType.MenuItem:
                case DtlType.Discount:
                case DtlType.ServiceCharge:
                case DtlType.TenderMedia:
                    dtlQty = item.SalesCount;
                    break;

                default:
                    break;
            }
            return dtlQty;
        }

        /// <summary>
        /// Main menu level of a menu item detail. Null items and other types give 0, so any list
        /// entry can be passed.
        /// </summary>
        public static int GetDetailMLvl(CheckDetailItem item)
        {
            int menuLevel = 0;
            if (item != null)
            {
                if (item.DetailType == DtlType.MenuItem)
                {
                    DbMenuItemDetail mi = item as DbMenuItemDetail;
                    if (mi != null)
                    {
                        menuLevel = mi.MainMenuLvlIndex;
                    }
                }
            }
            return menuLevel;
        }
        /// <summary>
        /// Sub menu level counterpart of GetDetailMLvl, with the same null and type handling.
        /// </summary>
        public static int GetDetailSLvl(CheckDetailItem item)
        {
            int menuLevel = 0;
            if (item != null)
            {
                if (item.DetailType == DtlType.MenuItem)
                {
                    DbMenuItemDetail mi = item as DbMenuItemDetail;
                    if (mi != null)
                    {
                        menuLevel = mi.SubMenuLvlIndex;
                    }
                }
            }
            return menuLevel;
        }

        public decimal GetDetailTotal()
        {
            return 0m;
        }

        /// <summary>
        /// Starts from Name in currentLangId for every type, then replaces it with Descriptor for
        /// reference details or StringData for extensibility data details. Name is read first, so
        /// the item must not be null.
        /// </summary>
        public static string GetDetailName(CheckDetailItem item, int currentLangId)
        {
            string dtlName = string.Empty;

            dtlName = item.Name.GetText(currentLangId);
            switch (item.DetailType)
            {
                case DtlType.Reference:
                    DbReferenceDetail refDetail = item as DbReferenceDetail;
                    if (refDetail != null)
                    {
                        dtlName = refDetail.Descriptor;
                    }
                    break;

                case DtlType.ExtensibilityData:
                    DbExtensibilityDataDetail extdtaDetail = item as DbExtensibilityDataDetail;
                    if (extdtaDetail != null)
                    {
                        dtlName = extdtaDetail.StringData;
                    }
                    break;

                default:
                    break;
            }

            return dtlName;
        }
    }
}
