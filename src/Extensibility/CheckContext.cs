/*
 * Gives extensibility code the current check and finds a detail entry anywhere in it by its detail
 * link. The header and the detail list are read through the shared ops context on each access and
 * are not stored here. The lookup walks each top-level detail depth-first through its nested
 * entries and returns the first match. The extender always reports itself active and never reports
 * property changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;

namespace Elmetor.Ops.Extensibility
{
    public class CheckContext : IOpsContextExtender
    {
        /// <summary>
        /// Shared context supplied at construction; every public member reads through it rather
        /// than keeping its own copy.
        /// </summary>
        private OpsContext _OpsContext;

        internal CheckContext(OpsContext opsContext)
        {
            _OpsContext = opsContext;
        }

        public CheckHeader Check => _OpsContext.Check;

        /// <summary>
        /// Fetched from the processor's extensibility state on every get, not held by this class.
        /// </summary>
        public ArrayAccessorEncapsulator<PosCore.DataStore.DbRecords.CheckDetailItem, Elmetor.PosCore.Extensibility.Ops.CheckDetailItem, PosCore.DataStore.DbRecords.GuestCheck> CheckDetail
        {
            get
            {
                return _OpsContext.OpsProcessor.OpsExtensibilityState.CheckDetail;
            }
        }

        /// <summary>
        /// Returns null when no searched detail carries the link. Top-level details are tried in
        /// list order and the first hit wins, so a link that appears twice resolves to the earliest
        /// one reached.
        /// </summary>
        public Elmetor.PosCore.Extensibility.Ops.CheckDetailItem GetDetailByDetailLink(int detailLink)
        {
            return GetDetailByDetailLink(detailLink, 0);
        }

        private Elmetor.PosCore.Extensibility.Ops.CheckDetailItem GetDetailByDetailLink(int detailLink, int depth)
        {
            foreach (var item in this.CheckDetail)
            {
                var dtl = this.CheckSingleDetailForDetailLink(item, detailLink, 0);
                if (dtl != null)
                {
                    return dtl;
                }
            }

            return null;
        }

        /// <summary>
        /// Depth counts nesting: a top-level detail is 0, its children 1, their children 2, and at
        /// 3 the branch is dropped, so deeper matches are never found. Children are tried in a
        /// fixed order: reference entries, then extensibility data, then, only for menu items,
        /// condiments before fees.
        /// </summary>
        private Elmetor.PosCore.Extensibility.Ops.CheckDetailItem CheckSingleDetailForDetailLink(Elmetor.PosCore.Extensibility.Ops.CheckDetailItem dtl, int detailLink, int depth)
        {
            if (depth > 2)
                return null;

            if (dtl.DetailLink == detailLink)
                return dtl;

            var childDtl = FindDetailInList<PosCore.DataStore.DbRecords.DbReferenceDetail, Elmetor.PosCore.Extensibility.Ops.ReferenceEntry, PosCore.DataStore.DbRecords.GuestCheck>(dtl.ReferenceEntries, detailLink, depth);
            if (childDtl != null)
                return childDtl;

            childDtl = FindDetailInList<PosCore.DataStore.DbRecords.DbExtensibilityDataDetail, Elmetor.PosCore.Extensibility.Ops.ExtensibilityDataDetail, PosCore.DataStore.DbRecords.GuestCheck>(dtl.ExtensibilityData, detailLink, depth);
            if (childDtl != null)
                return childDtl;

            var menuItem = dtl as Elmetor.PosCore.Extensibility.Ops.MenuItemDetail;
            if (menuItem != null)
            {
                childDtl = FindDetailInList<PosCore.DataStore.DbRecords.DbMenuItemDetail, Elmetor.PosCore.Extensibility.Ops.MenuItemDetail, PosCore.DataStore.DbRecords.GuestCheck>(menuItem.Condiments, detailLink, depth);
                if (childDtl != null)
                    return childDtl;

                childDtl = FindDetailInList<PosCore.DataStore.DbRecords.DbServiceChargeDetail, Elmetor.PosCore.Extensibility.Ops.ServiceChargeDetail, PosCore.DataStore.DbRecords.GuestCheck>(menuItem.Fees, detailLink, depth);
                if (childDtl != null)
                    return childDtl;
            }

            return null;
        }

        /// <summary>
        /// Items that are not check detail items are skipped. Each remaining item is searched one
        /// level deeper, and the first non-null result ends the scan.
        /// </summary>
        private Elmetor.PosCore.Extensibility.Ops.CheckDetailItem FindDetailInList<PCDTL, EXTDTL, GSTCHK>(ArrayAccessorEncapsulator<PCDTL, EXTDTL, GSTCHK> list, int detailLink, int depth)
        where EXTDTL : class
        {
            foreach (var item in list)
            {
                var ite = item as Elmetor.PosCore.Extensibility.Ops.CheckDetailItem;
                if (ite != null)
                {
                    var dtl = CheckSingleDetailForDetailLink(ite, detailLink, depth + 1);
                    if (dtl != null)
                        return dtl;
                }
            }
            return null;
        }

        /// <summary>
        /// Always active, and UpdateData below returns an empty list, so this extender never
        /// signals updates.
        /// </summary>
        [APIIgnoreMethod]
        public bool IsActive => true;

        [APIIgnoreMethod]
        public List<PropertyChangedEventArgs> UpdateData()
        {
            return new List<PropertyChangedEventArgs>();
        }
    }
}
