using System.Linq;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{

    /// <summary>
    /// Contains common functionality for user request box allowing to manage course, hold-n-fire features
    /// </summary>
    class FireByFilter : CommandHandlerBase
    {
        /// <summary>
        /// A list of menu items that can be handled by the current fire command
        /// </summary>
        protected SortedCheckDetail _detailByItemEntry;
        /// <summary>
        /// These lists are rebuilt each time their view is asked for, and they keep only
        /// decorations for items in _detailByItemEntry.
        /// </summary>
        private SortedCheckDetail _seatDecorations;
        private SortedCheckDetail _courseDecorations;
        private SortedCheckDetail _majorGroupDecorations;
        private SortedCheckDetail _familyGroupDecorations;

        /// <summary>
        /// Retrieve the user request box selection data based on the given valid sortType integer
        /// </summary>
        /// <param name="sortType"></param>
        /// <returns></returns>
        protected SortedCheckDetail GetSortedCheckDetail(CheckDetailSortType sortType)
        {
            // Hold returns the last list built by item entry without building it again; it is null
            // if that list was never built.
            switch (sortType)
            {
                case CheckDetailSortType.ByItemEntry:
                    // The item entry list is filtered by the command that started this handler, so
                    // FireNow and TimedFire show different items.
                    return DetailByItemEntry(InitiatingCommand.Command);
                case CheckDetailSortType.BySeat:
                    return SeatDecorations();
                case CheckDetailSortType.ByCourse:
                    return CourseDecorations();
                case CheckDetailSortType.ByMajorGroup:
                    return MajorGroupDecorations();
                case CheckDetailSortType.ByFamilyGroup:
                    return FamilyGroupDecorations();
                case CheckDetailSortType.Hold:
                    return _detailByItemEntry;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sort by seat decorations
        /// </summary>
        /// <returns></returns>
        private SortedCheckDetail SeatDecorations()
        {
            // Setting null first means a failure in Init or Sort leaves no stale seat list behind.
            _seatDecorations = null;
            _seatDecorations = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            _seatDecorations.Init(CS.GuestCheck, CS.RvcParm, DS);
            _seatDecorations.ViewBySeat = true;
            _seatDecorations.CurrentCultureInfo = OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _seatDecorations.CurrentLangId = CS.CurrentLangId;
            _seatDecorations.Sort(CS.GuestCheck, CS.RvcParm, DS, CS.BaseCurrencyDp, false, OP.OpsNumberFormatInfo, true);
            // Only seats that hold at least one fireable item keep a decoration; for example, if
            // unfired items sit only on seats 1 and 3, the seat 2 header is dropped.
            var seats = _detailByItemEntry.List.Select(item => item.Seat).Distinct().ToList();
            var decos = new SortedCheckDetailList();
            foreach (var item in _seatDecorations.List.Where(item => item is DecorationSortedDetail && seats.Contains(item.Seat)))
            {
                decos.Add(item);
            }
            _seatDecorations.List = decos;
            // Seat headers are matched to items by seat number.
            SetDecorationOnMatch(_seatDecorations.List, SeatsMatch);
            return _seatDecorations;
        }

        /// <summary>
        /// Sort by course decorations
        /// </summary>
        /// <returns></returns>
        private SortedCheckDetail CourseDecorations()
        {
            _courseDecorations = null;
            _courseDecorations = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            _courseDecorations.Init(CS.GuestCheck, CS.RvcParm, DS);
            _courseDecorations.ViewByCourse = true;
            _courseDecorations.CurrentCultureInfo = OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _courseDecorations.CurrentLangId = CS.CurrentLangId;
            _courseDecorations.Sort(CS.GuestCheck, CS.RvcParm, DS, CS.BaseCurrencyDp, false, OP.OpsNumberFormatInfo);
            var decos = new SortedCheckDetailList();
            // Only courses holding at least one fireable item keep a decoration, by KdsCourseNum.
            var courses = _detailByItemEntry.List.Select(item => item.KdsCourseNum).Distinct().ToList();
            foreach (var item in _courseDecorations.List.Where(item => item is DecorationSortedDetail && courses.Contains(item.KdsCourseNum)))
            {
                decos.Add(item);
            }
            _courseDecorations.List = decos;
            SetDecorationOnMatch(_courseDecorations.List, CourseMatch);
            return _courseDecorations;
        }

        /// <summary>
        /// Sort the item entry selection by hold and fire time
        /// </summary>
        /// <param name="command"> </param>
        /// <returns></returns>
        protected SortedCheckDetail DetailByItemEntry(OpsCommandType command = OpsCommandType.TimedFire)
        {
            // This replaces _detailByItemEntry, and the decoration views and the cancel logic read
            // that field.
            _detailByItemEntry = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            _detailByItemEntry.Init(CS.GuestCheck, CS.RvcParm, DS);
            _detailByItemEntry.CurrentCultureInfo = OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _detailByItemEntry.CurrentLangId = CS.CurrentLangId;
            _detailByItemEntry.ViewFireTimes = true;
            _detailByItemEntry.Sort(CS.GuestCheck, CS.RvcParm, DS, CS.BaseCurrencyDp, false, OP.OpsNumberFormatInfo);
            var list = new SortedCheckDetailList();
            foreach (var dtl in _detailByItemEntry.List.Where(item => item is MiSortedDetail))
            {
                var d = dtl as MiSortedDetail;

                // For TimedFire, held and timed items stay in the list so their times can be
                // changed; fired, voided and never-holdable items are left out.
                if (command == OpsCommandType.TimedFire)
                {
                    if (!d.MenuItem.HasFired && !d.IsVoidedItem() &&
                        !d.MenuItem.PreventMenuItemsFromBeingHeld)
                    {
                        list.Add(dtl);
                    }
                }
                else if (command == OpsCommandType.FireNow &&
                         !d.MenuItem.HasFired && !d.IsVoidedItem() && !d.MenuItem.IsTimedFireItem &&
                         !d.MenuItem.MiHold)
                {
                    list.Add(dtl);
                }
            }

            _detailByItemEntry.List = list;
            return _detailByItemEntry;
        }

        /// <summary>
        /// Returns false when the list is empty or null, or when no entry has the given DetailLink.
        /// </summary>
        private bool IsItemBelongsToPreviousRound(int detailLinkOfItem)
        {
            bool isItemBelongingToPreviousRound = false;

            if (_detailByItemEntry!=null && _detailByItemEntry.List!=null && _detailByItemEntry.List.Count>0)
            {
                var detailElement = _detailByItemEntry.List.FirstOrDefault(i => i.DetailItem.DetailLink == detailLinkOfItem);

                if (detailElement != null)
                {
                    isItemBelongingToPreviousRound = detailElement.DetailItem.PrevRnd;
                }
            }
         
            return isItemBelongingToPreviousRound;
        }

        /// <summary>
        /// Sort by major group decorations
        /// </summary>
        /// <returns></returns>
        private SortedCheckDetail MajorGroupDecorations()
        {
            _majorGroupDecorations = null;
            _majorGroupDecorations = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            _majorGroupDecorations.Init(CS.GuestCheck, CS.RvcParm, DS);
            _majorGroupDecorations.ViewByMajorGroup = true;
            _majorGroupDecorations.CurrentCultureInfo = OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _majorGroupDecorations.CurrentLangId = CS.CurrentLangId;
            _majorGroupDecorations.Sort(CS.GuestCheck, CS.RvcParm, DS, CS.BaseCurrencyDp, false, OP.OpsNumberFormatInfo);
            // Only major groups holding at least one fireable item keep a decoration.
            var majorGroups = _detailByItemEntry.List.Select(item => item.MajorGroup).Distinct().ToList();
            var decos = new SortedCheckDetailList();
            foreach (var item in _majorGroupDecorations.List.Where(item => item is DecorationSortedDetail && majorGroups.Contains(item.MajorGroup)))
            {
                decos.Add(item);
            }
            _majorGroupDecorations.List = decos;
            // Header state is worked out from items sharing the decoration's major group.
            SetDecorationOnMatch(_majorGroupDecorations.List, (left, right) => left is DecorationSortedDetail && right != null && ((DecorationSortedDetail)left).MajorGroup == right.MajorGroup);
            return _majorGroupDecorations;
        }

        /// <summary>
        /// Sort by family group decorations
        /// </summary>
        /// <returns> </returns>
        private SortedCheckDetail FamilyGroupDecorations()
        {
            _familyGroupDecorations = null;
            _familyGroupDecorations = new SortedCheckDetail(OP.OpsNumberFormatInfo);
            _familyGroupDecorations.Init(CS.GuestCheck, CS.RvcParm, DS);
            _familyGroupDecorations.ViewByFamilyGroup = true;
            _familyGroupDecorations.CurrentCultureInfo = OP.CurrentGuestCheckAndCustomerDisplayCultureInfo;
            _familyGroupDecorations.CurrentLangId = CS.CurrentLangId;
            _familyGroupDecorations.Sort(CS.GuestCheck, CS.RvcParm, DS, CS.BaseCurrencyDp, false, OP.OpsNumberFormatInfo);
            // Only family groups holding at least one fireable item keep a decoration.
            var familyGroups = _detailByItemEntry.List.Select(item => item.FamilyGroup).Distinct().ToList();
            var decos = new SortedCheckDetailList();
            foreach (var item in _familyGroupDecorations.List.Where(item => item is DecorationSortedDetail && familyGroups.Contains(item.FamilyGroup)))
            {
                decos.Add(item);
            }
            _familyGroupDecorations.List = decos;
            // As with major groups, header state is worked out from items sharing the decoration's family group.
            SetDecorationOnMatch(_familyGroupDecorations.List, (left, right) => left is DecorationSortedDetail && right != null && ((DecorationSortedDetail)left).FamilyGroup == right.FamilyGroup);
            return _familyGroupDecorations;
        }

        /// <summary>
        /// Find the cascaded decorations and set them when all children items are equal
        /// </summary>
        /// <param name="list"></param>
        /// <param name="selectCriteria">decoration, item matching selector</param>
        private void SetDecorationOnMatch(SortedCheckDetailList list, System.Func<SortedDetailBase, SortedDetailBase, bool> selectCriteria)
        {
            // A decoration shows the common fire time and hold flag only when all its matching
            // items agree; otherwise it shows zero time and no hold.
            foreach (var dtl in list.Where(element => element is DecorationSortedDetail))
            {
                var result = AllItemsMatchHoldAndFireState(dtl as DecorationSortedDetail, selectCriteria);

                if (result != null)
                {
                    (dtl as DecorationSortedDetail).TimedFireTimeSpan = result.MenuItem.TimedFireTimeSpan;
                    (dtl as DecorationSortedDetail).ShowHoldInPreviousRoundColumn = result.MenuItem.OnHold;
                }
                else
                {
                    (dtl as DecorationSortedDetail).TimedFireTimeSpan = System.TimeSpan.Zero;
                    (dtl as DecorationSortedDetail).ShowHoldInPreviousRoundColumn = false;
                }
            }
        }

        /// <summary>
        /// Check if all menu items has the same hold status and fire time.
        /// </summary>
        /// <param name="decoration">selection item</param>
        /// <param name="selectCriteria">decoration, item matching selector</param>
        /// <returns>the first matching item if all matching items share its hold status and fire time, otherwise null</returns>
        private MiSortedDetail AllItemsMatchHoldAndFireState(DecorationSortedDetail decoration, System.Func<SortedDetailBase, SortedDetailBase, bool> selectCriteria)
        {
            MiSortedDetail item = null;

            if (decoration != null)
            {
                // If no items match, result stays true but item stays null, so the decoration is
                // shown as not held with zero time.
                var result = true; // expect true until proven wrong

                // list of items matching the decoration
                var matching = _detailByItemEntry.List.Where(
                    itemEntry =>
                    itemEntry is MiSortedDetail &&
                    selectCriteria(decoration, itemEntry)
                    ).ToList();

                if (matching.Any())
                {
                    // any to compare first to
                    var baseItem = matching.First();
                    foreach (var itemEntry in matching)
                    {
                        // a single failed check fails the result
                        result &= HoldFireStateIsTheSame(itemEntry as MiSortedDetail, baseItem as MiSortedDetail);
                        // The base item is the first match; the loop compares it with itself too,
                        // which always passes.
                        item = baseItem as MiSortedDetail;
                    }
                }

                // if failed, ensure no value returned
                if (!result)
                {
                    // A single mismatch in time or hold flag clears the shared value for the whole
                    // group.
                    item = null;
                }
            }

            return item;
        }

        /// <summary>
        /// Determines if selected items match
        /// </summary>
        /// <param name="left">sorted detail item</param>
        /// <param name="right">sorted detail item</param>
        /// <returns></returns>
        private bool SeatsMatch(SortedDetailBase left, SortedDetailBase right)
        {
            // Null on either side counts as no match.
            return left != null && right != null && left.Seat == right.Seat;
        }

        /// <summary>
        /// Determines if selected items match
        /// </summary>
        /// <param name="left">sorted detail item</param>
        /// <param name="right">sorted detail item</param>
        /// <returns></returns>
        private bool CourseMatch(SortedDetailBase left, SortedDetailBase right)
        {
            return left != null && right != null && left.KdsCourseNum == right.KdsCourseNum;
        }

        /// <summary>
        /// Determines if hold and fire states for both items are equal
        /// </summary>
        /// <param name="miSdtlLeft">miSortedDetailLeft </param>
        /// <param name="miSdtlRight">miSortedDetailRight></param>
        /// <returns></returns>
        private bool HoldFireStateIsTheSame(MiSortedDetail miSdtlLeft, MiSortedDetail miSdtlRight)
        {
            // Both the fire time and the hold flag must be equal; the same time with a different
            // hold status does not match.
            return miSdtlLeft != null && miSdtlRight != null
                && (miSdtlLeft.MenuItem.TimedFireTimeSpan == miSdtlRight.MenuItem.TimedFireTimeSpan)
                && (miSdtlLeft.MenuItem.OnHold == miSdtlRight.MenuItem.OnHold);
        }
    }
}
