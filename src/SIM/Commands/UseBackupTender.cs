/*
 * On a tender event whose tender allows switching on PMS failure and has a nonzero NLU, replaces
 * its object number with the first other payment tender sharing that NLU; otherwise nothing
 * changes.
 */
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Extensibility.SIM;

namespace Elmetor.Ops.SIM.Commands
{
	class UseBackupTender : OpsSimCommand
	{
		public override void Execute()
		{
			OpsTmedEventArgs tMedArgs = Global.EventMonitorArgs as OpsTmedEventArgs;
			if(tMedArgs == null)
			{
				return;
			}

			if(!tMedArgs.TmedDef.SwitchOnPmsFailure || tMedArgs.TmedDef.Nlu == 0)
			{
				return;
			}

			foreach(DbTenderMedia tmed in OP.DataStore.ReadAllTenderMedia())
			{
				// Skips object number 0 and the current tender itself; only payment tenders
				// qualify.
				if(tmed.ObjectNumber != 0 &&
					tmed.ObjectNumber != tMedArgs.TmedDef.ObjectNumber &&
					tmed.Nlu == tMedArgs.TmedDef.Nlu &&
					tmed.TendMedType == TenderTypes.Payment)
				{
					tMedArgs.TmedDef.ObjectNumber = tmed.ObjectNumber;
					return;
				}
			}
		}
	}
}
