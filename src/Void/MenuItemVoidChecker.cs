using System;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.Void
{
	/// <summary>
	///   a compound item will appear as many record in transaction detail
	///   with same serial number, master, MiDef and Miprice which each appears
	///   between including the high and low line numbers.
	/// </summary>
	class MenuItemVoidChecker : VoidChecker
	{
		/// <summary>
		/// Kept so every detail line passed to Add is matched against this one item's definition,
		/// price and master.
		/// </summary>
		Elmetor.PosCore.DataStore.DbRecords.MenuItemInstanceData mInfo;

		/// <summary>
		/// The item's own total seeds the base, and matching detail totals are summed into
		/// Accumulator.
		/// </summary>
		public MenuItemVoidChecker(Elmetor.PosCore.DataStore.DbRecords.MenuItemInstanceData info) : base(info.Total)
		{
			mInfo = info;
		}

		public void Add(Elmetor.PosCore.DataStore.DbRecords.DbMenuItemDetail dtl)
		{
			if (   !dtl.LineNumVoid
				// if this detail line is voiding something 
				// then don't count this serving
				&& dtl.IsMatch(mInfo.MiDefinition.MenuItemDefID, mInfo.MiPrice.MenuItemPriceID, mInfo.MiMaster.ObjectNumber)
				&& !(// if open item and the amounts are different
					mInfo.MiClass.Open && Math.Abs(dtl.Total) != Math.Abs(mInfo.Total)))
			{
				Accumulator += dtl.Total;
				// Set only when a line matched, so a zero sum can be told apart from no match at
				// all.
				FoundOne = true;
			}
		}
	}

	class DiscountVoidChecker : VoidChecker
	{
		Elmetor.PosCore.DataStore.DbRecords.DiscountInfo mInfo;

		public DiscountVoidChecker(Elmetor.PosCore.DataStore.DbRecords.DiscountInfo data) : base(data.Total)
		{
			mInfo = data;
		}

		public void Add(Elmetor.PosCore.DataStore.DbRecords.DbDiscountDetail dtl)
		{
			if (   !dtl.LineNumVoid
				// if this detail line is voiding something 
				// then don't count this serving
				&& dtl.IsMatch(mInfo.Def.DscntID, mInfo.Def.ObjectNumber)
				&& !(// if open item and the amounts are different
					mInfo.Def.Open && Math.Abs(dtl.Total) != Math.Abs(mInfo.Total)))
			{
				Accumulator += dtl.Total;
				FoundOne = true;
			}
		}
	}

	class ServiceChargeVoidChecker : VoidChecker
	{
		Elmetor.PosCore.DataStore.DbRecords.ServiceChargeInfo mInfo;

		/// <summary>
		/// Unlike the other checkers the base gets the negated total, so the sign convention for
		/// service charges differs here.
		/// </summary>
		public ServiceChargeVoidChecker(Elmetor.PosCore.DataStore.DbRecords.ServiceChargeInfo data) : base(-data.Total)
		{
			mInfo = data;
		}

		public void Add(Elmetor.PosCore.DataStore.DbRecords.DbServiceChargeDetail dtl)
		{
			if (   !dtl.LineNumVoid
				// if this detail line is voiding something 
				// then don't count this serving
				&& dtl.IsMatch(mInfo.Def.SvcChgID, mInfo.Def.ObjectNumber)
				&& !(// if open item and the amounts are different
					mInfo.Def.Open && Math.Abs(dtl.Total) != Math.Abs(mInfo.Total)))
			{
				Accumulator += dtl.Total;
				FoundOne = true;
			}
		}
	}

	class TenderMediaVoidChecker : VoidChecker
	{
		Elmetor.PosCore.DataStore.DbRecords.TenderInfo mInfo;

		public TenderMediaVoidChecker(Elmetor.PosCore.DataStore.DbRecords.TenderInfo info) : base(info.Total)
		{
			mInfo = info;
		}

		/// <summary>
		/// No open-amount test here: every matching non-void tender line is summed, whatever its
		/// amount.
		/// </summary>
		public void Add(Elmetor.PosCore.DataStore.DbRecords.DbTenderMediaDetail dtl)
		{
			if (   !dtl.LineNumVoid
				&& dtl.IsMatch(mInfo.TmedDef.TendMedID, mInfo.TmedDef.ObjectNumber))
			{
				Accumulator += dtl.Total;
				FoundOne = true;
			}
		}
	}
}
