/*
 * Gives guest count handling the state and calls it needs from the surrounding transaction. These
 * are employee authorization checks, questions to the user, reading the guest count, keeping the
 * seat count within it, and flags for covers.
 */
using Elmetor.PosCore.DataStore;
using System;

namespace Elmetor.Ops.CommandHandlers
{
    interface IGuestCountGlobal
    {
        bool CheckEmployeeTransAuth(TransactionPrivileges tp, OpsText.EAuthorizationIds authId);
        bool AskQuestion(Enum e, int i);

        int GetGuestCount();

        void EnsureSeatCountLessThanOrEqualToGuestCount(int guestCount);

        void SetLastAction(int guestCount);

        #region Properties
        bool ChkSeatWCovCnt { get; }
        bool TF_COVERS_ENTERED { get; }
        bool TF_NEW_CHK { get; }
        int Covers { get; set; }
        int MaxGuest { get; }
        bool TF_COVER_KEY_USED { get; set; }
        #endregion Properties
    }
}
