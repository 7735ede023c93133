/*
 * Static helpers that send workstation requests through the processor's posting interface and
 * return a PosCoreResult instead of throwing. PublishToCAPS serializes a WorkstationAction to XML.
 * It either sends it to check and posting, or, when local, stamps it and processes it as a local
 * manual-publishing notification. ReadWorkstationDataFromCAPS picks one of two query message types
 * from the request's ActionCommand. On success it attaches the response envelope to the result's
 * Data. Failed results are logged.
 */
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Communications;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops
{
    class RequestWorkstationAction
    {
        public static PosCoreResult PublishToCAPS(WorkstationAction request, OpsProcessor OP, bool isLocal)
        {
            // A null request or processor returns Failed and sends nothing.
            if (request == null || OP == null)
                return PosCoreResult.Failed;
            CGwObjEnvelope requestEnv = new CGwObjEnvelope();
            CGwObjEnvelope responseEnv = new CGwObjEnvelope();
            IAppOfflineInfo appOfflineInfo = new AppOfflineInfo2(OP.OfflineState);
            // NoMessage is only a starting value; both branches overwrite it.
            PosCoreResult result = PosCoreResult.NoMessage;

            if (!isLocal)
            { 
                requestEnv.serializedObject = Serializer.ObjectToXml(request);

                result = OP.PostingInterface.SendToCheckAndPosting(CGwMsgType.egwMtWorkstationAction, 
                    requestEnv, responseEnv, appOfflineInfo);
                
            }
            else
            {
                // These two fields are stamped only on the local path and before serialization, so
                // the XML carries them. The logical ID reads "OFF_" followed by a new GUID.
                request.RcvWksId = OP.OpsContext.WorkstationID;
                request.RecLogicalID = string.Format("{0}_{1}", new object[] { "OFF", System.Guid.NewGuid() });

                requestEnv.serializedObject = Serializer.ObjectToXml(request);


                // The local call returns an error code, which is converted into a PosCoreResult.
                result = PosCoreResult.ErcToResult(OP.PostingInterface.ProcessNotificationLocally(
                    CGwMsgType.egwMtWorkstationAction, CGwWksNotificationType.CGwWksNotificationType_manualPublishing_CONST,
                    requestEnv));
            }
            if (result.IsFailed)
                OpsLogger.LogAlways("Workstation Action: PublishToCAPS: publishing workstation action to CAPS encountered error: " + result.ToString());
            return result;
        }

        public static PosCoreResult ReadWorkstationDataFromCAPS(WorkstationActionDataStruc request, OpsProcessor OP)
        {
            if (OP == null)
                return PosCoreResult.Failed;

            // The request envelope is sent as created; of the request argument, only ActionCommand
            // is used.
            CGwGetWorstationRvcStatusData requestEnv = new CGwGetWorstationRvcStatusData();
            CGwGetWorstationRvcStatusRsp responseEnv = new CGwGetWorstationRvcStatusRsp();
            IAppOfflineInfo appOfflineInfo = new AppOfflineInfo2(OP.OfflineState);
            PosCoreResult result = null;

            // Only an exact, case-sensitive "ReadWorkstation" selects the RVC status query; any
            // other value, including null or empty, asks for the workstation's selected RVCs.
            if (!string.IsNullOrEmpty(request.ActionCommand) && request.ActionCommand == "ReadWorkstation")
                result = OP.PostingInterface.SendToCheckAndPosting(CGwMsgType.egwMtGetWorstationRvcStatus, 
                    requestEnv, responseEnv, appOfflineInfo);
            else
                result = OP.PostingInterface.SendToCheckAndPosting(CGwMsgType.egwMtGetSelectedRvcsForWorkstation, 
                    requestEnv, responseEnv, appOfflineInfo);

            if (result == null || result.IsFailed)
                OpsLogger.LogAlways("Workstation Action: ReadDataFromCAPS: read data from CAPS encountered error: " + result);
            else
                result.Data = responseEnv;

            return result;
        }
    }
}
