/*
 * Computes the PMS posting totals for a tender event on the active check and stores them on the
 * event arguments. Execute does nothing when no transaction is active, the event is not a tender,
 * or it is a void. Otherwise it recalculates totals without charged tip and sums the totals
 * already posted by earlier payments. Partial payments, or a posted payment sum that differs from
 * the check's payments, are prorated. Otherwise FinalPayment posts current totals minus what was
 * already posted.
 */
using System;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.PosCore.Checks;

namespace Elmetor.Ops.SIM.Commands
{
	class ProRate : OpsSimCommand
	{
		Elmetor.PosCore.Extensibility.Ops.OpsTmedEventArgs tMedArgs = null;
		PmsTotals mPostedTotals = null;
		PmsProration mProrate = null;
		GuestCheck mCheck = null;
		BaseTotals mBt = null;
		DbTaxParameters TaxParm;

		public override void Execute()
		{
			if(OP.CheckTransactionIsActive == false)
			{
				return;
			}

			tMedArgs = Global.EventMonitorArgs as Elmetor.PosCore.Extensibility.Ops.OpsTmedEventArgs;
			if(tMedArgs == null)
			{
				return;
			}
			if(tMedArgs.Void)
			{
				return;
			}

			mCheck = OP.CheckSession.GuestCheck;
			mCheck.CalculateTotalsWithoutChargeTip();

			TaxParm = OP.CheckSession.TaxParm; 

			mBt = mCheck.CurrentBaseTotals;

			mProrate = new PmsProration(mCheck, TaxParm, OP.CheckSession.BaseCurrencyDp);

			decimal lastPayment = 0;
			// lastPayment returns the sum of payment totals that already carry posted PMS totals.
			mPostedTotals = GetPostedPmsTotals(ref lastPayment);

			// Covers still to post, e.g. 6 guests with 4 already posted leaves 2.
			int pms_cov_cnt_rmng = mBt.GuestCount - mPostedTotals.CoverCount;
			tMedArgs.PmsTotals = new PmsTotals();

			// A mismatch means some payment has not been posted yet, so the amount is prorated
			// instead of treated as final.
			if(tMedArgs.PartialPayment(mCheck.TotalDue) || lastPayment != mBt.Payments)
				mProrate.Prorate(tMedArgs, mPostedTotals, mBt);
			else
				FinalPayment(pms_cov_cnt_rmng);

			// The posted service charge includes the charged tip, e.g. 5 service charge and 3 tip
			// post as 8.
			tMedArgs.PmsTotals.PostedServiceCharge = tMedArgs.PmsTotals.ServiceCharge + tMedArgs.PmsTotals.ChargedTip;
			tMedArgs.PmsTotals.CoverCountRemaining = pms_cov_cnt_rmng;
		}

		private void FinalPayment(int pms_cov_cnt_rmng)
		{
			tMedArgs.PmsTotals.GetCurrent(mCheck, TaxParm);

			// remove previously posted totals
			tMedArgs.PmsTotals.SubtractForFinalPayment(mPostedTotals);
			tMedArgs.PmsTotals.ChargedTip = tMedArgs.ChargeTipTotal;
			// Gives the tip the same sign as the tender total, so a negative tender posts a
			// negative tip.
			if(Math.Sign(tMedArgs.PmsTotals.ChargedTip) != Math.Sign(tMedArgs.Total))
			{
				tMedArgs.PmsTotals.ChargedTip *= -1;
			}
			tMedArgs.PmsTotals.CoverCount = pms_cov_cnt_rmng;

			// Tip posted earlier is deducted here because it was already posted inside an earlier
			// posted service charge.
			tMedArgs.PmsTotals.ServiceCharge -= mPostedTotals.ChargedTip;
		}

		private PmsTotals GetPostedPmsTotals(ref decimal payments)
		{
			PmsTotals pmsTotals = new PmsTotals();

			foreach(DbTenderMediaDetail pmt in mCheck.Detail.GetActivePaymentList())
			{
				foreach(DbExtensibilityDataDetail ext in pmt.ExtensibilityData)
				{
					PmsTotals epmst = PmsTotals.FromExtensibility(ext);
					if(epmst != null)
					{
						pmsTotals.Add(epmst);
						// A payment's total is added once for each extensibility entry on it that
						// yields PMS totals.
						payments += pmt.Total;
					}
				}
			}
			return pmsTotals;
		}
	} // End class
} // End namespace
