using Elmetor.CashManagement;

namespace Elmetor.Ops
{
    /// <summary>
    /// Transaction types of the cash management transactions that smart alerts watch.
    /// </summary>
    internal static class SmartAlertUtils
    {
        /// <summary>
        /// The transaction type of the start amount a receptacle made from a template is opened
        /// with (the template's receptacle type, and the name of the receptacle's own type).
        /// Every receptacle type starts with the same start amount transaction.
        /// </summary>
        internal static int GetTransTypeObjNum(object templateReceptacleType, string receptacleTypeName)
        {
            return (int)CMTransactionType.StartAmt;
        }
    }
}
