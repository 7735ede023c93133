using System.Collections.Generic;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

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

    /// <summary>
    /// What an adjustment of a session's starting amount works on: the session, the class and the
    /// amounts, the source receptacle the difference comes from (if any) and the reason.
    /// </summary>
    internal class CMAdjustStartingAmountInfo
    {
        internal CGwReceptacleDetail ReceptacleDetail;
        internal ITranslatableString ReceptacleName;
        internal int DrawerNumber;
        internal DbCmItem AdjustedClass;
        internal int DecimalPlaces;
        internal decimal PreviousAmount;
        internal decimal StartAmount;
        internal decimal AdjustmentAmount { get { return StartAmount - PreviousAmount; } }
        internal DbCmReceptacle SourceCmReceptacle;
        internal CGwReceptacleDetail SourceDetail;
        internal ITranslatableString SourceName;
        internal Descriptor Reason;

        /// <summary>
        /// Whether the session's starting amount came from a source receptacle, so the adjustment is a transfer with it.
        /// </summary>
        internal bool HasStartingAmountSource
        {
            get { return SourceCmReceptacle != null; }
        }
    }
}
