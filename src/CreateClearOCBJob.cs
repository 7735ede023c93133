using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.PosCore.Extensibility.DataStore.DbRecords;
using Elmetor.Ops;

/// <summary>
/// The class is used to create the Clear OCB job
/// </summary>
internal class CreateClearOCBJob : Job
{
    private OpsProcessor mOp;
    private System.Threading.AutoResetEvent mEvt;

    public CreateClearOCBJob(OpsProcessor ops, System.Threading.AutoResetEvent evt, int iTimeout)
        : base(null, iTimeout)
    {
        mOp = ops;
        mEvt = evt;
    }

    /// <summary>
    /// Does nothing when no processor was given; the event is passed on to the device manager,
    /// which decides when to signal it.
    /// </summary>
    public override void Run()
    {
        if (mOp != null)
        {
            mOp.DeviceManager.ClearOCB(mEvt);
        }
    }
}
