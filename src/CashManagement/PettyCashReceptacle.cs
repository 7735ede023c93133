/*
 * Specialises BaseReceptacle for petty cash by overriding only its configuration properties: the
 * receptacle type, the errors for none configured and none available, the selection prompt and the
 * type prompt. The constructor hands the processor and title straight to the base class. Every
 * override returns a fixed value and no other members are added, so any operation this type runs
 * is inherited from BaseReceptacle.
 */
using System.Windows;
using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.CashManagement;
using Ionic.Zip;
using Elmetor.Ops.Hardware;

namespace Elmetor.Ops.CashManagement
{
    /// <summary>
    /// Class for orchestrating Petty Cash Receptacle Operation
    /// </summary>
    internal class PettyCashReceptacle : BaseReceptacle
    {
        internal PettyCashReceptacle(OpsProcessor OP, ETitlesIds titleId) : base(OP, titleId)
        { }

        #region Base class virtual operation and events implementation

        protected override CMReceptacleType mReceptacleType { get { return CMReceptacleType.PETTY_CASH; } }

        /// <summary>
        /// Two separate errors distinguish "no petty cash receptacles configured" from "configured,
        /// but none available".
        /// </summary>
        protected override EErrorIds mNoneConfiguredErrorId { get { return EErrorIds.CM_NO_PETTY_CASH_RECEPTACLES; } }

        protected override EErrorIds mNoneAvailableErrorId { get { return EErrorIds.CM_NO_PETTY_CASH_RECEPTACLES_AVAILABLE; } }

        protected override EPromptsIds mSelectPromptId { get { return EPromptsIds.SELECT_A_PC_RECEPTACLE; } }

        protected override EPromptsIds mReceptacleTypePromptID { get { return EPromptsIds.PETTY_CASH
            ; } }

        #endregion
    }
}
