using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// The current workstation session as extension applications see it.
    /// </summary>
    public abstract class SessionState
    {
        /// <summary>
        /// When set, reading a part of the session that does not exist (no check open, no
        /// employee signed in) throws instead of returning null or an empty id.
        /// </summary>
        public bool RaiseExceptions { get; set; }

        public abstract Elmetor.PosCore.Extensibility.DataStore.DbRecords.EmployeeSession EmplSession { get; }
        public abstract int CurrentLangID { get; }
        public abstract WorkstationID WorkstationID { get; }
        public abstract bool CheckIsOpen { get; }
        public abstract Elmetor.PosCore.Extensibility.CheckHeader Check { get; }
        public abstract Elmetor.PosCore.Extensibility.ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, Elmetor.PosCore.Extensibility.Ops.CheckDetailItem, Elmetor.PosCore.DataStore.DbRecords.GuestCheck> CheckDetail { get; }
        public abstract Elmetor.PosCore.Extensibility.Ops.CheckDetailItem CurrentParentDetailItem { get; }
        public abstract Elmetor.PosCore.Extensibility.Ops.CheckDetailItem CurrentChildDetailItem { get; }
    }
}
