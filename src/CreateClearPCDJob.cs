/*
 * Job that, when run, asks the processor's device manager to clear the PCD and hands it the shared
 * event. Construction only stores the processor and event and passes the timeout to the base Job.
 */
using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.Ops;

/// <summary>
/// The class is used to create the Clear PCD job
/// </summary>
internal class CreateClearPCDJob : Job
{
    private OpsProcessor mOp;
    private System.Threading.AutoResetEvent mEvt;
    public JobQueueItem ClearJobItem { get; set; }

    public CreateClearPCDJob(OpsProcessor ops, System.Threading.AutoResetEvent evt, int iTimeout)
        : base(null, iTimeout)
    {
        mOp = ops;
        mEvt = evt;
    }

    public override void Run()
    {
        if (mOp != null)
        {
            mOp.DeviceManager.ClearPCD(mEvt);
        }
    }
}
