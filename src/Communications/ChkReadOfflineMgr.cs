using Elmetor.LES.EGateway;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Common;

namespace Elmetor.Ops.Communications
{
    /// <summary>
    /// ChkReadOfflineMgr helps implement CAPS Payments passing in
    /// the AppOfflineInfo class and implementing the GoOffline and GoOnline
    /// methods needed to support off line operation
    /// </summary>
    class ChkReadOfflineMgr : IAppOfflineMgr
    {
        /// <summary>
        /// Adapter that gives the payment module go-offline and go-online actions.
        /// </summary>
        private IAppOfflineInfo mIAppOfflineInfo;
        private OpsProcessor mOP;
        private CommandHandlerBase mCH;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChkReadOfflineMgr"/> class.
        /// </summary>
        /// <param name="appOfflineInfo">The application offline information.</param>
        /// <param name="op">The OP.</param>
        /// <param name="ch">The ch.</param>
        public ChkReadOfflineMgr(IAppOfflineInfo appOfflineInfo, OpsProcessor op, CommandHandlerBase ch)
        {
            mIAppOfflineInfo = appOfflineInfo;
            mOP = op;
            mCH = ch;
        }

		/// <summary>
		/// Initializes a new instance of the ChkReadOfflineMgr class.
		/// </summary>
		/// <param name="appOfflineInfo">	Information describing the application offline.</param>
		/// <param name="op">				The operation.</param>
		public ChkReadOfflineMgr(IAppOfflineInfo appOfflineInfo, OpsProcessor op)
		{
			mIAppOfflineInfo = appOfflineInfo;
			mOP = op;
			// With no command handler, GoOnline always returns false.
			mCH = null;
		}

		#region IAppOfflineMgr Members

		/// <summary>
		/// Gets the application offline information.
		/// </summary>
		/// <value>
		/// The application offline information.
		/// </value>
		public IAppOfflineInfo AppOfflineInfo
		{
			get { return mIAppOfflineInfo; }
		}

		/// <summary>
		/// Goes the offline.
		/// </summary>
		/// <param name="pcr">The PCR.</param>
		/// <returns></returns>
		public bool GoOffline(PosCoreResult pcr)
		{
			if (mIAppOfflineInfo == null)
				return false;
			PosCoreResult newResult;
			// This is the inverse of ReturnAfterRemoteFailure: true there means cancel, which is
			// reported as not offline.
			if (mIAppOfflineInfo.ReturnAfterRemoteFailure(
					true,
					EMsgTypes.PaymentAuthResponse,
					pcr, null, out newResult))
				return false;
			return true;
		}

		/// <summary>
		/// Goes the online.
		/// </summary>
		/// <returns></returns>
		public bool GoOnline()
		{
			if (mCH == null || mOP == null)
				return false;
			// This may prompt staff or go online silently. The state is read afterwards to report
			// the result.
			mOP.OfflineState.DoNagMessage(mCH);
			if( !mOP.OfflineState.IsOnline)
				return false;
			return true;
		}

		#endregion
	}
}
