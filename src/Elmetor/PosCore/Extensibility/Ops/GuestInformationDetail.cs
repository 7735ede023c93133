/*
 * Links one guest information entry to its check line: its own key, the CheckDetailID of the line
 * and the GuestInfoID of the information, all typed DbKey values.
 */
using System;
using System.Collections;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// One guest information entry of a guest check.
    /// </summary>
    public abstract class GuestInformationDetail
    {
        public abstract GuestInfoDtlID GuestInfoDtlID { get; }
        public abstract CheckDetailID CheckDetailID { get; }
        public abstract GuestInfoID GuestInfoID { get; }
    }
}
