/*
 * Read-only view of one text line: abstract getters give its own key, the check detail it belongs
 * to, the text and a language number, all supplied by a concrete subclass.
 */
using System;
using System.Collections;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;

namespace Elmetor.PosCore.Extensibility
{
    /// <summary>
    /// One text line of a guest check.
    /// </summary>
    public abstract class TextDetail
    {
        public abstract TextDtlID TextDtlID { get; }
        public abstract CheckDetailID CheckDetailID { get; }
        public abstract string Text { get; }
        public abstract int LangID { get; }
    }
}
