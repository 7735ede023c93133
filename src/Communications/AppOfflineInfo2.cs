/*
 * Implements the offline-info interface from an OfflineState alone, with no Ops processor behind
 * it: IsOffline reads that shared state, and a remote failure is never turned into a prompt or an
 * offline switch.
 */
using Elmetor.LES.EGateway;
using Elmetor.PosCore.Common;
using System.Linq;

namespace Elmetor.Ops.Communications
{
    /// <summary>
    /// AppOfflineInfo2 is used from an non-Ops assembly where a check on 
    /// IsOffline must be from an alternate source.
    /// </summary>
    class AppOfflineInfo2 : IAppOfflineInfo
    {

        private OfflineState offlineState;
        public AppOfflineInfo2(OfflineState os)
        {
            offlineState = os;
            
        }

        public bool ReturnAfterRemoteFailure(				
						bool CanRollback,
						EMsgTypes msgType, 
						PosCoreResult rc, 
						SerializeableBase resp,
                        out PosCoreResult newResult)
		{
            newResult = rc;
            if (AppOfflineInfo.ReturnErrorToCaller(msgType, rc, resp))
            {
                 newResult=    AppOfflineInfo.ConvertResult(msgType, rc, resp);
                return true;
            }
            // Both branches return true, so the caller always stops; newResult stays rc unless
            // ReturnErrorToCaller holds, when ConvertResult may replace it with the response's
            // gateway return code.
            return true;
		}
        public bool IsOffline
        {
            get { return offlineState.IsOfflineState; }
        }


        public void CheckHasClosed(string guid)
        {
        }
    }
}
