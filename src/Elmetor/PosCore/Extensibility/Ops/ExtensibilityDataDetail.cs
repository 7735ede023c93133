using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// Data an extension application stored on a guest check or one of its lines.
    /// </summary>
    public abstract class ExtensibilityDataDetail : CheckDetailItem
    {
        public abstract string ExtensibilityAppName { get; }
        public abstract string ExtensibilityDataName { get; }
        public abstract string ExtensibilityDataType { get; }
        public abstract string PrintOptionBits { get; }
        public abstract string StringData { get; }
        public abstract byte[] BinaryData { get; }
        public abstract long WsKeyId { get; }
        public abstract bool IsEncrypted { get; }
    }
}
