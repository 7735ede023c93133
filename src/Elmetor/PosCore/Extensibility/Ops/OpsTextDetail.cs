/*
 * Wraps a stored text detail record for extension code. The two id getters return a cached id once
 * it is valid, and otherwise copy it from the record when the record exists and its id is valid.
 * Text and LangID read straight from the record on each call. A null record gives empty ids, null
 * text and language 0, without raising an error.
 */
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsTextDetail : TextDetail {
        private DbTextDetail mDtl;
        private TextDtlID mTextDtlID = new TextDtlID();
        private CheckDetailID mCheckDetailID = new CheckDetailID();
        /// <summary>
        /// The record may be null; each getter guards against it.
        /// </summary>
        public OpsTextDetail(DbTextDetail dtl) {
            this.mDtl = dtl;
        }
        public override TextDtlID TextDtlID {
            get {
                if (this.mTextDtlID.Valid) {
                    return this.mTextDtlID;
                }
                // A missing record or an invalid stored id leaves the empty id uncached, so the
                // record is checked again on the next read.
                if ((this.mDtl != null) 
                            && this.mDtl.TextDtlID.Valid) {
                    this.mTextDtlID = TextDtlID.FromValue(this.mDtl.TextDtlID.Value);
                }
                return this.mTextDtlID;
            }
        }
        public override CheckDetailID CheckDetailID {
            get {
                if (this.mCheckDetailID.Valid) {
                    return this.mCheckDetailID;
                }
                if ((this.mDtl != null) 
                            && this.mDtl.CheckDetailID.Valid) {
                    this.mCheckDetailID = CheckDetailID.FromValue(this.mDtl.CheckDetailID.Value);
                }
                return this.mCheckDetailID;
            }
        }
        /// <summary>
        /// Not cached, so each read reflects the record's current text.
        /// </summary>
        public override string Text {
            get {
                if ((this.mDtl != null)) {
                    return this.mDtl.Text;
                }
                return null;
            }
        }
        /// <summary>
        /// Returns 0 when there is no record, the same value OpsSessionState uses when the language
        /// cannot be found.
        /// </summary>
        public override int LangID {
            get {
                if ((this.mDtl != null)) {
                    return this.mDtl.LangID;
                }
                return 0;
            }
        }
    }
}
