/*
 * Wraps a stored guest information detail record for extension code, exposing its guest info
 * detail, check detail and guest info ids. Each getter returns its cached id once it is valid.
 * Otherwise it copies the id from the record when the record exists and its own id is valid. A
 * null record or an invalid id yields the initial empty id with no error raised, and because that
 * id is not cached, a later read checks the record again.
 */
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsGuestInformationDetail : GuestInformationDetail {
        private GuestCheck mGuestCheck;
        private DbGuestInformationDetail mDtl;
        private CheckDetailID mCheckDetailID = new CheckDetailID();
        private GuestInfoDtlID mGuestInfoDtlID = new GuestInfoDtlID();
        private GuestInfoID mGuestInfoID = new GuestInfoID();
        /// <summary>
        /// Either argument may be null; the getters guard against a null record.
        /// </summary>
        public OpsGuestInformationDetail(DbGuestInformationDetail dtl, GuestCheck gc) {
            this.mDtl = dtl;
            this.mGuestCheck = gc;
        }
        public override GuestInfoDtlID GuestInfoDtlID {
            get {
                if (this.mGuestInfoDtlID.Valid) {
                    return this.mGuestInfoDtlID;
                }
                // Both tests are needed: a missing record or an invalid stored id leaves the empty
                // id in place.
                if ((this.mDtl != null) 
                            && this.mDtl.GuestInfoDtlID.Valid) {
                    this.mGuestInfoDtlID = GuestInfoDtlID.FromValue(this.mDtl.GuestInfoDtlID.Value);
                }
                return this.mGuestInfoDtlID;
            }
        }
        public override CheckDetailID CheckDetailID {
            get {
                if (this.mCheckDetailID.Valid) {
                    return this.mCheckDetailID;
                }
                if ((this.mDtl != null) 
                            && this.mDtl.CheckDetailID.Valid) {
                    // An id copied once stays cached, so later changes to the record's id are not
                    // seen.
                    this.mCheckDetailID = CheckDetailID.FromValue(this.mDtl.CheckDetailID.Value);
                }
                return this.mCheckDetailID;
            }
        }
        public override GuestInfoID GuestInfoID {
            get {
                if (this.mGuestInfoID.Valid) {
                    return this.mGuestInfoID;
                }
                if ((this.mDtl != null) 
                            && this.mDtl.GuestInfoID.Valid) {
                    this.mGuestInfoID = GuestInfoID.FromValue(this.mDtl.GuestInfoID.Value);
                }
                return this.mGuestInfoID;
            }
        }
    }
}
