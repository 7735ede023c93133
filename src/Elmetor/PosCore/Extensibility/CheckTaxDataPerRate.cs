using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// Tax of a whole check for one tax rate.
    /// </summary>
    public abstract class CheckTaxDataPerRate
    {
        public abstract int Index { get; }
        public abstract decimal Tax { get; }
        public abstract bool Exempt { get; }
        public abstract bool AnyApplied { get; }
    }
}
