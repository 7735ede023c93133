using System.Collections.Generic;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Struct whose fields are mostly references. Copying it copies the references, so the detail
    /// and par level lists are shared between copies.
    /// </summary>
    internal struct ChangeOrderParameters
    {
        internal CGwReceptacleDetail     changeOrderReceptacleDetail;
        internal CGwReceptacleDetail     sourceReceptacleDetail;
        internal CGwChangeOrder          changeOrder;
        internal OpsChangeOrderRequest   changeOrderRequest;
        internal List<CGwChangeOrderItems> detailList;
        internal DbCmReceptacle          receptacle;
        internal CGwReceptacleDetail     bankReceptacleDetail;
        internal Descriptor              reason;
        internal TransferInfo            transferInfo;
        internal DbCmItem                cmClass;
        internal List<DbCmParLevel>      allowedParLevels;
    }

    /// <summary>
    /// A default value has every flag false, and both title IDs at the zero value of ETitlesIds.
    /// </summary>
    internal struct OperationalParameters
    {
        internal bool RequireOperatorToBeAssigned;
        internal bool RequireWorkstationAssignment;
        internal bool ServerBankOfflineSupported;
        internal OpsText.ETitlesIds TitleId;
        internal OpsText.ETitlesIds TransferID;
    }
}
