using Elmetor.LES.EGateway;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common;
using System;

namespace Elmetor.Ops.Communications
{
	/// <summary>
	/// AppOftflineInfo implements a Payment Module interface that extends off line capability.
	/// </summary>
    class AppOfflineInfo : IAppOfflineInfo
    {

        /// <summary>
        /// Bridges payment-module gateway failures to the offline state, prompting staff when
        /// allowed.
        /// </summary>
        private OfflineState offlineState;
        private OpsProcessor OP;
        public AppOfflineInfo(OpsProcessor op)
        {
            offlineState = op.OfflineState;
            OP = op;
        }


		/// <summary>
		/// Returns after remote failure.
		/// </summary>
		/// <param name="CanRollback"> true to can rollback.</param>
		/// <param name="msgType">	 Type of the message.</param>
		/// <param name="rc">		   The resource.</param>
		/// <param name="resp">		 The resp.</param>
		/// <param name="newResult">   [out] The new result.</param>
		/// <returns>
		/// true if it succeeds, false if it fails.
		/// </returns>
		public bool ReturnAfterRemoteFailure(  bool CanRollback,
                                                        EMsgTypes msgType,
								                      PosCoreResult rc, 
								                      SerializeableBase resp,
                                                       out PosCoreResult newResult)
		{
            // Returns true when the caller should stop or cancel and use newResult. Returns false
            // when it should proceed, either by retrying or by continuing offline.
            newResult = rc;
            // Errors that have no id, and transactions already finaled, go straight back to the
            // caller without any offline handling.
            if (ReturnErrorToCaller(msgType, rc, resp))
            {
                 newResult=    ConvertResult(msgType, rc, resp);
                return true;
            }

            // If we're already in off line mode, then just return the current
            // result
            if (offlineState.IsOfflineState)
                return false;

            // if offline mode isn't allowed by UwsDef, then give up or cancel as 
            // appropriate
            if (! offlineState.OfflineIsAllowed)
            {
                // With offline disallowed, a rollback-capable cancellable call is cancelled.
                // Otherwise the terminal goes offline without permission so that work can
                // continue.
                if (CanRollback && AppCanCancel)
                    return true;
                // If you can't roll back, you can't cancel, then you must continue
                // you do so by going offline without permission, which may get you
                // some capability to take orders offline.
                offlineState.GoOfflineWithoutPermission();
                return false;
            }

            // When no prompt is needed, the terminal switches to offline operations silently.
            if (offlineState.TryToGoOfflineWithoutPrompting())
                return false;
            // A No answer cancels. A Yes answer repeats the authorization until it succeeds, so
            // declining authorization brings back the same prompt.
            if (CanRollback && AppCanCancel)
            {
                do
                {
								//!
								//! Display the "Failure during transaction -- retry" message with the Yes/No, Cancel/Continue prompts.
								//! If Yes, then retry the transaction by returning. If No(cancel) then return true.
								//! Otherwise, GetPermissionAndGoOffline()
								//!
                    if (! OP.AskQuestion(OpsText.EPromptsIds.gatewayFailureRetryOrContinue))
                        return true;
                } while (! offlineState.GetPermissionAndGoOffline().IsSuccess);
                return false;
            }

            // Without cancel, a No answer forces unpermitted offline. Otherwise the loop keeps
            // asking until authorization succeeds.
            do
            {
								//!
								//! Display the message with Yes/No perhaps goto offline and post, or retry.
								//! 
                if (!OP.AskQuestion(OpsText.EPromptsIds.gatewayFailureContinue))
                {
                    offlineState.GoOfflineWithoutPermission();
                    return false;
                }
            } while (!offlineState.GetPermissionAndGoOffline().IsSuccess);

            return false;
		}

        public bool IsOffline
        {
            get { return offlineState.IsOfflineState; }
        }

        public bool AppCanCancel { get; set; }

        /// <summary>
        /// msgType and resp are ignored. Only the result id decides.
        /// </summary>
        public static bool ReturnErrorToCaller(EMsgTypes msgType, PosCoreResult rc, SerializeableBase resp)
        {
            if (!rc.HasId)
            {
                return true;
            }
            if (rc.Id == PosCoreText.EPosCoreResultIds.gatewayTransactionAlreadyFinaled)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An already-finaled result is replaced by the gateway's own return code when the response
        /// exposes one.
        /// </summary>
        public static PosCoreResult ConvertResult(EMsgTypes msgType, PosCoreResult rc, SerializeableBase resp)
        {
            if (rc.HasId && rc.Id == PosCoreText.EPosCoreResultIds.gatewayTransactionAlreadyFinaled)
            {
                EGatewayDefs.ICGwResponse iresp = resp as EGatewayDefs.ICGwResponse;
                if (iresp == null)
                    return rc;
                return PosCoreResult.GwErrorToResult(iresp.GetReturnCode());
            }
            return rc;
        }

        public void CheckHasClosed(string guid)
        {
               OP.CheckHasClosed(guid);
        }
    }
}
