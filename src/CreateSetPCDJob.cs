/*
 * Job that sets the PCD to its value only while that value is still first in a shared list, and
 * otherwise cancels its own queue item. An AutoResetEvent serializes the step: Run waits on it,
 * then signals it again when done so the next waiting job can go.
 */
using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.Ops;
using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// This class is used to create Job Item
/// </summary>
internal class CreateSetPCDJob : Job
{
    private OpsProcessor mOp;
    private System.Threading.AutoResetEvent mEvt;
    private List<decimal> mLstDat;
    private decimal mDat;

    public JobQueueItem JobItem { get; set; }

    public CreateSetPCDJob(OpsProcessor ops,
                                    System.Threading.AutoResetEvent evt,
                                    int nTimeout,
                                    int nRecurr, List<decimal> lstDat, decimal dat)
        : base(null, nTimeout, nRecurr)
    {
        mOp = ops;
        mEvt = evt;
        mLstDat = lstDat;
        mDat = dat;
    }

    public override void Run()
    {
        if (mOp != null && mEvt != null)
        {
            try
            {
                mEvt.WaitOne();
                // Proceeds only if the list is non-empty and its head equals this job's value. For
                // example, list [5, 7] with value 5 calls SetPCD(5), while value 7 or an empty
                // list takes the cancel path.
                if (mLstDat.Count() > 0 && mLstDat[0] == mDat)
                {
                    mOp.DeviceManager.SetPCD(mDat);
                }
                else
                {
                    if (JobItem != null)
                    {
                        Elmetor.LES.MWS.SystemServices.Jobs.JobProcessor.CancelJob(JobItem);
                    }

                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Exceptions above are swallowed, but the event is set in every case, so the next
                // job waiting on it is released.
                mEvt.Set();
            }
        }
    }
}
