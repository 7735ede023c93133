/*
 * Adapts the point-of-sale check session to the SessionState view used by extension code. Setting
 * CS to a different session clears every cache and builds fresh employee, check header and check
 * detail wrappers. Setting the same session again only rebuilds the detail wrappers when its item
 * list object was replaced. The getters serve the cached wrappers, rebuilding check detail when
 * its count drifts and the current parent and child items when the session's link numbers change.
 * Missing context goes through RaiseContextNotFoundError, which throws only when RaiseExceptions
 * is set. Otherwise the getters return null, zero or an empty id.
 */
using Elmetor.Ops.State;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords.DbKey;
using System;
using System.Collections.Generic;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsSessionState : SessionState {
        private CheckSession mCS;
        private OpsEmployeeSession mEmplSession;
        private OpsCheckHeader mCheckHeader;
        private List<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem> mCheckDetailBase;
        private OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, CheckDetailItem, GuestCheck> mCheckDetail;
        private OpsCheckDetailItem mCurrentChildDetailItem;
        private OpsCheckDetailItem mCurrentParentDetailItem;
        private int mCurrentChildDetailItemLink;
        private int mCurrentParentDetailItemLink;
        private WorkstationID mWorkstationID = new WorkstationID();
        /// <summary>
        /// Null until CS has been set to a non-null session.
        /// </summary>
        public override EmployeeSession EmplSession {
            get {
                if ((this.mEmplSession != null)) {
                    return this.mEmplSession;
                }
                this.RaiseContextNotFoundError("OpsSessionState.EmplSession");
                return null;
            }
        }
        /// <summary>
        /// Read live from the processor on every call, not cached.
        /// </summary>
        public override int CurrentLangID {
            get {
                if ((this.mCS != null)) {
                    return this.mCS.OpsProc.CurrentLangId;
                }
                this.RaiseContextNotFoundError("OpsSessionState.CurrentLangID");
                return 0;
            }
        }
        /// <summary>
        /// Cached after the first valid read until ResetAll runs, and read from the session's
        /// UwsDef.
        /// </summary>
        public override WorkstationID WorkstationID {
            get {
                if (this.mWorkstationID.Valid) {
                    return this.mWorkstationID;
                }
                if ((this.mCS != null)) {
                    this.mWorkstationID = WorkstationID.FromValue(this.mCS.UwsDef.WorkstationID.Value);
                    return this.mWorkstationID;
                }
                this.RaiseContextNotFoundError("OpsSessionState.WorkstationID");
                return new WorkstationID();
            }
        }
        /// <summary>
        /// Raises no error; a missing session or guest check simply reads as not open.
        /// </summary>
        public override bool CheckIsOpen {
            get {
                if (((this.mCS == null) 
                            || (this.mCS.GuestCheck == null))) {
                    return false;
                }
                return this.mCS.GuestCheck.CheckTransactionIsActive;
            }
        }
        public override CheckHeader Check {
            get {
                if ((this.mCheckHeader != null)) {
                    return this.mCheckHeader;
                }
                this.RaiseContextNotFoundError("OpsSessionState.Check");
                return null;
            }
        }
        public override ArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, CheckDetailItem, GuestCheck> CheckDetail {
            get {
                // The cached wrapper is dropped when its count differs from the guest check's
                // detail count. For example, a wrapper built over 3 items is rebuilt after a
                // fourth item is added. An edit that keeps the count the same reuses the wrapper.
                if (((this.mCS != null) 
                            && ((this.mCS.GuestCheck != null) 
                            && ((this.mCheckDetail != null) 
                            && (this.mCheckDetail.Count != this.mCS.GuestCheck.Detail.Count))))) {
                    this.mCheckDetail = null;
                }
                if ((this.mCheckDetail != null)) {
                    return this.mCheckDetail;
                }
                if (((this.mCS != null) 
                            && ((this.mCS.GuestCheck != null) 
                            && (this.mCS.GuestCheck.Detail != null)))) {
                    // Only the CS setter updates mCheckDetailBase, so this rebuild leaves it
                    // untouched.
                    this.mCheckDetail = new OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, CheckDetailItem, GuestCheck>(this.mCS.GuestCheck.Detail.Items, this.mCS.GuestCheck);
                }
                // May be null with no error when there is no session, guest check or detail.
                return this.mCheckDetail;
            }
        }
        public override CheckDetailItem CurrentParentDetailItem {
            get {
                if ((this.mCS != null)) {
                    // Comparing link numbers avoids building a wrapper on each read. If
                    // CurrentParentItem moves from 3 to 5, a wrapper for link 5 is built. A move
                    // to 0 means no current item and leaves null.
                    if ((this.mCurrentParentDetailItemLink != this.mCS.CurrentParentItem)) {
                        this.mCurrentParentDetailItem = null;
                        if ((this.mCS.CurrentParentItem != 0)) {
                            // A link that matches no item leaves null but still records the link,
                            // so the lookup is not repeated until the link changes.
                            Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem current = this.mCS.GuestCheck.Detail.GetItemFromDetailLink(this.mCS.CurrentParentItem);
                            if ((current != null)) {
                                this.mCurrentParentDetailItem = new OpsCheckDetailItem(current, this.mCS.GuestCheck);
                            }
                        }
                        this.mCurrentParentDetailItemLink = this.mCS.CurrentParentItem;
                    }
                }
                return this.mCurrentParentDetailItem;
            }
        }
        public override CheckDetailItem CurrentChildDetailItem {
            get {
                if ((this.mCS != null)) {
                    // Same scheme as the parent item: the wrapper is rebuilt only when
                    // CurrentChildItem differs from the last link seen, and 0 yields null.
                    if ((this.mCurrentChildDetailItemLink != this.mCS.CurrentChildItem)) {
                        this.mCurrentChildDetailItem = null;
                        if ((this.mCS.CurrentChildItem != 0)) {
                            Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem current = this.mCS.GuestCheck.Detail.GetItemFromDetailLink(this.mCS.CurrentChildItem);
                            if ((current != null)) {
                                this.mCurrentChildDetailItem = new OpsCheckDetailItem(current, this.mCS.GuestCheck);
                            }
                        }
                        this.mCurrentChildDetailItemLink = this.mCS.CurrentChildItem;
                    }
                }
                return this.mCurrentChildDetailItem;
            }
        }
        /// <summary>
        /// With RaiseExceptions off this returns quietly, so every caller must supply its own
        /// fallback value.
        /// </summary>
        internal void RaiseContextNotFoundError(string strError) {
            if (this.RaiseExceptions) {
                throw new StateDoesntExistException(strError);
            }
        }
        internal CheckSession CS {
            get {
                return this.mCS;
            }
            set {
                // Assigning null clears all cached state, including the session itself.
                if ((value == null)) {
                    this.ResetAll();
                    return;
                }
                if ((this.mCS != value)) {
                    // ResetAll also nulls mCS, so the new session must be assigned after it, not
                    // before.
                    this.ResetAll();
                    this.mCS = value;
                    this.mEmplSession = new OpsEmployeeSession(this);
                    this.mCheckHeader = new OpsCheckHeader(this);
                    // mCS is already non-null here; only the guest check and its detail may be
                    // missing, in which case the detail wrappers stay null.
                    if (((this.mCS != null) 
                                && ((this.mCS.GuestCheck != null) 
                                && (this.mCS.GuestCheck.Detail != null)))) {
                        this.mCheckDetailBase = this.mCS.GuestCheck.Detail.Items;
                        this.mCheckDetail = new OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, CheckDetailItem, GuestCheck>(this.mCheckDetailBase, this.mCS.GuestCheck);
                    }
                }
                else if (((this.mCS != null) 
                            && ((this.mCS.GuestCheck != null) 
                            && ((this.mCS.GuestCheck.Detail != null) 
                            && (this.mCheckDetailBase != this.mCS.GuestCheck.Detail.Items))))) {
                    // This is the same session, but its detail Items list is now a different
                    // object. The current item caches and detail wrappers are rebuilt over the new
                    // list, while the employee and header wrappers are kept.
                    this.mCurrentChildDetailItem = null;
                    this.mCurrentChildDetailItemLink = 0;
                    this.mCurrentParentDetailItem = null;
                    this.mCurrentParentDetailItemLink = 0;
                    this.mCheckDetailBase = this.mCS.GuestCheck.Detail.Items;
                    this.mCheckDetail = new OpsArrayAccessorEncapsulator<Elmetor.PosCore.DataStore.DbRecords.CheckDetailItem, CheckDetailItem, GuestCheck>(this.mCheckDetailBase, this.mCS.GuestCheck);
                }
            }
        }
        /// <summary>
        /// Returns every field to its initial state; a new empty WorkstationID makes the next read
        /// fetch it again.
        /// </summary>
        private void ResetAll() {
            this.mCS = null;
            this.mCheckHeader = null;
            this.mCheckDetail = null;
            this.mEmplSession = null;
            this.mWorkstationID = new WorkstationID();
            this.mCheckDetailBase = null;
            this.mCurrentChildDetailItem = null;
            this.mCurrentChildDetailItemLink = 0;
            this.mCurrentParentDetailItem = null;
            this.mCurrentParentDetailItemLink = 0;
        }
        /// <summary>
        /// Requires CS to be set, because the call is forwarded to it directly.
        /// </summary>
        public void SetActiveMenuLevelToDefault() {
            this.CS.SetActiveMenuLevelToDefault();
        }
    }
}
