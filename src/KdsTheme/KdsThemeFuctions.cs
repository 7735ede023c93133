/*
 * Exchanges active kitchen theme data with the check and posting service. GetActiveThemeFromCAPS
 * sends the hierarchy ID of the current workstation's revenue center as serialized XML and returns
 * the deserialized reply, or null if the send fails. UpdateActiveKitchenTheme sends an update or
 * delete request for the current revenue center. It can repeat that request for every other
 * revenue center served by the same KDS controller.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.Communications;
using Elmetor.TotalsPosting;
using Elmetor.PosCore.Common.Classes;
using Elmetor.Ops.Posting;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.KdsTheme
{
    class KdsThemeFuctions
    {
		internal static ActiveKdsThemeData GetActiveThemeFromCAPS(OpsProcessor OP)
		{
			CGwObjEnvelope reqEnv = new CGwObjEnvelope();
			CGwObjEnvelope respEnv = new CGwObjEnvelope(); 
			ActiveKdsThemeData activeTheme = new ActiveKdsThemeData();
			activeTheme.HierStrucID = OP.DataStore.RevCtrID_To_HierStrucID((int)OP.CurrentWsRvcId);
			reqEnv.serializedObject = PosCore.Common.Classes.Serializer.ObjectToXml(activeTheme);
			AppOfflineInfo2 offlineInfo = new AppOfflineInfo2(OP.OfflineState);
			if(OP.PostingInterface.SendToCheckAndPosting(EMsgTypes.MtRetActiveKdsThemeReq, reqEnv, respEnv, offlineInfo).IsSuccess
				    && respEnv != null)
            {
				activeTheme = (ActiveKdsThemeData)PosCore.Common.Classes.Serializer.XmlToObject(respEnv.serializedObject, typeof(ActiveKdsThemeData));               
            }
            else
            {
				activeTheme = null;
			}

			return activeTheme;
		}

		internal static CommandResult UpdateActiveKitchenTheme(OpsProcessor OP, long newKdsThemID, DateTime updateTime, bool isDelete)
        {
			// Updates only the current revenue center.
			return UpdateActiveKitchenTheme(OP, newKdsThemID, updateTime, isDelete, false);
        }

		internal static CommandResult UpdateActiveKitchenTheme(OpsProcessor OP, long newKdsThemID, DateTime updateTime, bool isDelete, bool updateOtherRvcs)
		{
			CommandResult result = CommandResult.Success;
			CGwUpdateActiveKitchenThemeReq updRequest = new CGwUpdateActiveKitchenThemeReq();
			updRequest.mKitchenThemeID = newKdsThemID;
            updRequest.mHierStrucID = OP.CheckSession.RvcParm.HierStrucID;
            updRequest.mRvcID = (int)OP.CheckSession.RvcConfig.RevCtrID;
            updRequest.mWorkstationID = OP.TransactionState.WorkstationId.Value;
            updRequest.mUpdateTime = updateTime;
            updRequest.mDeleteRecord = isDelete;

			// Only this result is returned; the results of the requests for other revenue centers
			// are not checked.
			result = Update.UpdateActiveKitchenTheme(OP, updRequest);

			if (updateOtherRvcs)
			{
				long revHierStrucID = OP.DataStore.RevCtrID_To_HierStrucID((int)OP.CheckSession.RvcConfig.RevCtrID);
				long controllerId = 0;

				List<DbKdsRevenueCenter> allRevCtrs = OP.DataStore.ReadAllKdsRevenueCenters();
				// Finds the KDS controller for this revenue center; if several rows match, the
				// last one wins.
				foreach (DbKdsRevenueCenter desRvc in allRevCtrs)
				{
					if (desRvc.RvcHierStrucID == revHierStrucID)
					{
						controllerId = desRvc.KdsControllerID;
					}
				}

				// A controller ID of 0 means no match was found, so nothing more is sent.
				if (controllerId != 0)
				{

					foreach (DbKdsRevenueCenter desRvc in allRevCtrs)
					{
						if (desRvc.RvcHierStrucID != revHierStrucID && desRvc.KdsControllerID == controllerId)
						{
							// Builds a new request for each revenue center, carrying that center's
							// own hierarchy and RVC IDs with the same theme, time and delete flag.
							updRequest = new CGwUpdateActiveKitchenThemeReq();
							updRequest.mKitchenThemeID = newKdsThemID;
							updRequest.mHierStrucID = desRvc.RvcHierStrucID;
                            updRequest.mRvcID = OP.DataStore.HierStrucID_To_RevCtrID((long)desRvc.RvcHierStrucID);
							updRequest.mWorkstationID = OP.TransactionState.WorkstationId.Value;
							updRequest.mUpdateTime = updateTime;
							updRequest.mDeleteRecord = isDelete;
							Update.UpdateActiveKitchenTheme(OP, updRequest);
						}
					}
				}
			}

			return result;
		}
    }
}
