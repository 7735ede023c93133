using System;
using System.Collections;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility.Ops
{
    using DataStore = Elmetor.PosCore.Extensibility.DataStore;

    /// <summary>
    /// A reference line attached to a guest check line.
    /// </summary>
    public abstract class ReferenceEntry : CheckDetailItem
    {
        public abstract string Descriptor { get; }
        public abstract int SubTypeNum { get; }
    }
}
