/*
 * Reopens the popup page of the nearest parent item that has a popup condiment orderer, searching
 * the check detail backward. If there is none, the operator is told so.
 */
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CommandHandlers
{
    /// <summary>
    /// 
    /// </summary>
    class RecallPopupCondimentOrderer : CommandHandlerBase
    {             
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoEmployee()
        {
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override bool AllowedWithNoTransaction()
        {
            return false;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult AllowCommand()
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        protected override CommandResult RunCommand()
        {
            DbMenuItemClass OrdMiClass = null;
            //search backward for the first popup Condiment
            int OrdPageObj = CS.GetCurrentParentPopupPageObjNum(true, out OrdMiClass);
            if (OrdPageObj > 0)
            {
                // The menu item class is stored only when none is stored yet, so an earlier stored
                // class takes precedence over the one just found.
                if (OP.popupStoredMiClass == null)
                {
                    OP.popupStoredMiClass = OrdMiClass;
                }

                OP.ApplicationContext.DisplayPopupPage(OrdPageObj, true);
            }
            else
            {
                // A page number of 0 or less means no such parent was found. The command still
                // succeeds.
                OP.ShowMessage(OpsText.EErrorIds.EmptyOrdererPopup);
            }
            return CommandResult.Success;
        }
    }
}
