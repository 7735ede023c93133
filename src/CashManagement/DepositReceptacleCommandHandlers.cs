using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// class that contains the attribues of the Deposit entered by the user in the CASH_MGMT_BANKDEPOSIT_SCREEN screen
    /// </summary>
    internal class ClassDeposit
    {
        /// <summary>
        /// the class to be deposited
        /// </summary>
        internal DbCmItem CmItem;

        /// <summary>
        /// Configuration Reference : Each deposit is considered as a Deposit Receptacle Detail, 
        /// which will later determine what all ITEMS will go into the BANK BAG and what goes into the Safe Template. 
        /// </summary>
        internal CGwReceptacleDetail DepositReceptacleDetail;

        /// <summary>
        /// Create new ClassDeposit object
        /// </summary>
        /// <param name="item">the item that represents a class to be deposited</param>
        /// <param name="receptacle">the receptacle form which the class will be deposited</param>
        internal ClassDeposit(DbCmItem item, CGwReceptacleDetail receptacle)
        {
            // Both references are stored as passed, and null is not rejected.
            CmItem = item;
            DepositReceptacleDetail = receptacle;
        }
    }

    /// <summary>
    /// Represents the selected template, cmItem, and receptacle for deposits from a template
    /// </summary>
    internal struct TemplateClassDepositSelection
    {
        /// <summary>
        /// Template containing the amounts to deposit
        /// </summary>
        internal DbCmReceptacleTemplate SourceTemplate;

        /// <summary>
        /// The class of items containing the amounts to deposit
        /// </summary>
        internal DbCmItem SourceClass;

        /// <summary>
        /// The receptacle to deposit the money into
        /// </summary>
        internal CGwReceptacleDetail DestinationReceptacle;

        /// <summary>
        /// Create new TemplateClassDepositSelection object
        /// </summary>
        /// <param name="template">the template containing the money to be deposited</param>
        /// <param name="item">the item in the template containing the money to be deposited</param>
        /// <param name="detail">the receptacle where the money will be deposited</param>
        internal TemplateClassDepositSelection(DbCmReceptacleTemplate template, DbCmItem item,
            CGwReceptacleDetail detail)
        {
            // Fields are assigned as given, with no validation.
            SourceTemplate = template;
            SourceClass = item;
            DestinationReceptacle = detail;
        }
    }
}
