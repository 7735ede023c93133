/*
 * Declares, without implementing, the operations on a check's extension data: add, update, find,
 * get by detail link and remove, each keyed by application name and, in the narrower overloads, by
 * data name as well. Every member is abstract, so a concrete subclass supplies the storage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// The extension data stored on a guest check, found and changed by application and data name.
    /// </summary>
    public abstract class CheckExtensibilityDetail
    {
        public abstract Int32 Add(String applicationName, String displayText, String dataName, String data);
        /// <summary>
        /// The longer Add and Update overloads carry print option bits and two int settings in
        /// addition to the four strings.
        /// </summary>
        public abstract Int32 Add(String applicationName, String displayText, String dataName, String data, string printOptionBits, int postToMyElmetor, int reprocess);
        public abstract bool AddExtensibilityData(Elmetor.PosCore.Extensibility.ExtensibilityDataInfo info);
        /// <summary>
        /// Find returns a non-generic ArrayList, so callers cast each element themselves.
        /// </summary>
        public abstract ArrayList Find(string applicationName);
        public abstract ArrayList Find(string applicationName, string dataName);
        public abstract Elmetor.PosCore.Extensibility.Ops.ExtensibilityDataDetail Get(int detailLink);
        public abstract int RemoveAll(string applicationName);
        public abstract int RemoveAll(string applicationName, string dataName);
        public abstract bool RemoveExtensibilityData(Elmetor.PosCore.Extensibility.Ops.ExtensibilityDataDetail item);
        public abstract Int32 Update(String applicationName, String displayText, String dataName, String data);
        public abstract Int32 Update(String applicationName, String displayText, String dataName, String data, string printOptionBits, int postToMyElmetor, int reprocess);
    }
}
