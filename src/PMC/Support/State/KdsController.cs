/*
 * Reads the status of the KDS controller mapped to the current revenue center and exposes its
 * primary and backup endpoints as localized display strings. Init and the "Refresh" PMC command
 * both run GetKdsStstus, which resolves the controller record and then probes the backup before
 * the primary, because the primary's active verdict reads the backup's result. Each probe sends a
 * synchronous status datagram to a service URL, deserializes the reply and fills per-endpoint
 * fields. The getters turn those fields into text through GetStatusString, and after a refresh
 * property-change notifications make the bound view reread them.
 */
using System;
using System.Text;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Printing;
using System.IO;

namespace Elmetor.Ops.PMC.Support.State
{
    class KdsController : BaseForm
    {
        /// <summary>
        /// Re-entrancy guard set for the duration of GetKdsStstus, so a nested call returns at
        /// once; it is cleared on both of that method's exit paths.
        /// </summary>
        private bool mGetStatusPending = false;
        /// <summary>
        /// Controller record found through the revenue center mapping; while it is null no probes
        /// run and KdsName shows the error text.
        /// </summary>
        private DbKdsController mKdsDef = null;

        // Primary
        private string mPrimaryUrl = null;
        /// <summary>
        /// Status fields start as UNDEFINED, meaning not yet probed, which GetStatusString shows as
        /// the UNKNOWN text; a failed probe stores UNKNOWN instead, shown as the STATUS_ERROR text.
        /// </summary>
        private KdsStatus mPrimaryHostStatus = KdsStatus.UNDEFINED;
        private string mPrimaryControllerIpAddress = null;
        private KdsStatus mPrimaryControllerStatus = KdsStatus.UNDEFINED;
        /// <summary>
        /// Holds UP or DOWN from the reply's return code, kept apart from the ACTIVE or INACTIVE
        /// verdict in mPrimaryControllerStatus.
        /// </summary>
        private KdsStatus mPrimaryControllerUp = KdsStatus.UNDEFINED;

        // Backup
        private bool mBackupDefined = false;
        /// <summary>
        /// Set on every refresh that reaches GetBackupStatus; an empty value is shown as the
        /// UNKNOWN text.
        /// </summary>
        private string mBackupUrl = null;
        private KdsStatus mBackupHostStatus = KdsStatus.UNDEFINED;
        private string mBackupControllerIpAddress = null;
        private KdsStatus mBackupControllerStatus = KdsStatus.UNDEFINED;
        private KdsStatus mBackupControllerUp = KdsStatus.UNDEFINED;

        public override string Title
        {
            get { return OP.Text.GetString(OpsText.EPMCTEXTIds.KDS_CONTROLLER, OP.CurrentLangId); }
        }

        /// <summary>
        /// Status is read once when the form initializes; later readings come only from the Refresh
        /// command.
        /// </summary>
        public override void Init()
        {
            GetKdsStstus();
        }

        // KDS Name
        public string KdsName
        {
            get
            {
                // Shows the object number and the localized name separated by a space, e.g. 12 and
                // "Grill" give "12 Grill".
                if (mKdsDef != null)
                {
                    return string.Format("{0} {1}", mKdsDef.ObjectNumber, mKdsDef.Name.GetText(OP.CurrentLangId));
                }
                else
                {
                    return OP.Text.GetString(OpsText.EKdsControllerStatusIds.ERROR, OP.CurrentLangId);
                }
            }
        }

        // Primary
        public string PrimaryUrl
        {
            get
            {
                // GetPrimaryStatus first clears this to empty, so a controller without a primary
                // service URL shows the UNKNOWN text.
                if (!string.IsNullOrEmpty(mPrimaryUrl))
                {
                    return mPrimaryUrl;
                }
                else
                {
                    return OP.Text.GetString(OpsText.EKdsControllerStatusIds.UNKNOWN, OP.CurrentLangId);
                }
            }
        }

        public string PrimaryIpAddress
        {
            get
            {
                // The IP address is filled only from a successfully deserialized reply; in every
                // other case the UNDEFINED text is shown.
                if (!string.IsNullOrEmpty(mPrimaryControllerIpAddress))
                {
                    return mPrimaryControllerIpAddress;
                }
                else
                {
                    return OP.Text.GetString(OpsText.EKdsControllerStatusIds.UNDEFINED, OP.CurrentLangId);
                }
            }
        }

        public string PrimaryHostStatus
        {
            get
            {
                return GetStatusString(mPrimaryHostStatus);
            }
        }

        public string PrimaryControllerStatus
        {
            get
            {
                // Joins two readings, e.g. ACTIVE and UP give the ACTIVE text, a comma and a
                // space, then the UP text.
                string status = GetStatusString(mPrimaryControllerStatus);
                string up = GetStatusString(mPrimaryControllerUp);
                return status + ", " + up;
            }
        }

        // Backup
        public bool BackupDefined
        {
            get
            {
                return mBackupDefined;
            }
        }

        public string BackupDefinedDisplay
        {
            get
            {
                // Returns CSS display values so the view can show the backup cells ("table-cell")
                // or hide them ("none").
                if (mBackupDefined)
                {
                    return "table-cell";
                }
                else
                {
                    return "none";
                }
            }
        }

        public string BackupUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(mBackupUrl))
                {
                    return mBackupUrl;
                }
                else
                {
                    return OP.Text.GetString(OpsText.EKdsControllerStatusIds.UNKNOWN, OP.CurrentLangId);
                }
            }
        }

        public string BackupIpAddress
        {
            get
            {
                // There are three fallbacks: the reported IP, then the UNDEFINED text when a
                // backup URL exists but no IP was reported, then the UNKNOWN text when no backup
                // is configured.
                if (!string.IsNullOrEmpty(mBackupControllerIpAddress))
                {
                    return mBackupControllerIpAddress;
                }
                else if (mBackupDefined)
                {
                    return OP.Text.GetString(OpsText.EKdsControllerStatusIds.UNDEFINED, OP.CurrentLangId);
                }
                else
                {
                    return OP.Text.GetString(OpsText.EKdsControllerStatusIds.UNKNOWN, OP.CurrentLangId);
                }
            }
        }

        public string BackupHostStatus
        {
            get
            {
                return GetStatusString(mBackupHostStatus);
            }
        }

        public string BackupControllerStatus
        {
            get
            {
                string status = GetStatusString(mBackupControllerStatus);
                string up = GetStatusString(mBackupControllerUp);
                return status + ", " + up;
            }
        }

        // Status Enum
        private enum KdsStatus
        {
            /// <summary>
            /// UNDEFINED is the zero default and means not probed; UNKNOWN means a probe was
            /// attempted and failed.
            /// </summary>
            UNDEFINED = 0,
            UNKNOWN,
            UP,
            DOWN,
            ACTIVE,
            INACTIVE
        }

        private string GetStatusString(KdsStatus status)
        {
            // This default covers UNDEFINED and any value not listed below.
            Enum statusStringIds = OpsText.EKdsControllerStatusIds.UNKNOWN;

            switch (status)
            {
                case KdsStatus.ACTIVE:
                    statusStringIds = OpsText.EKdsControllerStatusIds.ACTIVE;
                    break;

                case KdsStatus.INACTIVE:
                    statusStringIds = OpsText.EKdsControllerStatusIds.INACTIVE;
                    break;

                case KdsStatus.UP:
                    statusStringIds = OpsText.EKdsControllerStatusIds.UP;
                    break;

                case KdsStatus.DOWN:
                    statusStringIds = OpsText.EKdsControllerStatusIds.DOWN;
                    break;

                case KdsStatus.UNKNOWN:
                    // A failed probe is shown as the STATUS_ERROR text rather than the UNKNOWN
                    // text.
                    statusStringIds = OpsText.EKdsControllerStatusIds.STATUS_ERROR;
                    break;

                default:
                    break;
            }

            return OP.Text.GetString(statusStringIds, OP.CurrentLangId);
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            // Only the PMC command with the text "Refresh" re-queries the controller; any other
            // command does nothing and still reports Success.
            if ((command.Command == OpsCommandType.PMCCommand)
                && (command.Text.Equals("Refresh")))
            {
                GetKdsStstus();
                // The names passed here must match the property names exactly, or the view will
                // not reread those values.
                OnPropertyChanged("KdsName");

                OnPropertyChanged("PrimaryUrl");
                OnPropertyChanged("PrimaryIpAddress");
                OnPropertyChanged("PrimaryHostStatus");
                OnPropertyChanged("PrimaryControllerStatus");

                OnPropertyChanged("BackupUrl");
                OnPropertyChanged("BackupIpAddress");
                OnPropertyChanged("BackupHostStatus");
                OnPropertyChanged("BackupControllerStatus");
            }
            return CommandResult.Success;
        }

        private void GetKdsStstus()
        {
            if (mGetStatusPending)
            {
                return;
            }

            mGetStatusPending = true;

            GetCurrentKdsController();
            // Without a resolved controller, neither endpoint is probed.
            if (mKdsDef == null)
            {
                mGetStatusPending = false;
                return;
            }

            // The backup is probed first because GetPrimaryStatus compares against
            // mBackupControllerStatus when it decides whether the primary is active.
            GetBackupStatus();
            GetPrimaryStatus();

            mGetStatusPending = false;
        }

        private void GetCurrentKdsController()
        {
            // Find RevCtr -> RevCtrChild
            HierStrucID rvcHierID = new HierStrucID(DS.RevCtrID_To_HierStrucID((int)CS.RvcConfig.RevCtrID));
            // Maps the current revenue center to its hierarchy ID, then to the KDS revenue center
            // record, which carries the controller ID.
            DbKdsRevenueCenter dbKdsRevenueCenter = DS.ReadKdsRevenueCenterByRvcHierID(rvcHierID);
            if (dbKdsRevenueCenter != null)
            {
                // Location -> KdsController
                mKdsDef = DS.ReadKdsControllerByID(dbKdsRevenueCenter.KdsControllerID);
            }
        }

        private void GetPrimaryStatus()
        {
            // All primary fields are reset first, so a failed refresh does not leave readings from
            // an earlier successful one on screen.
            mPrimaryUrl = string.Empty;
            mPrimaryHostStatus = KdsStatus.UNDEFINED;
            mPrimaryControllerStatus = KdsStatus.UNDEFINED;
            mPrimaryControllerUp = KdsStatus.UNDEFINED;
            mPrimaryControllerIpAddress = string.Empty;

            if (mKdsDef == null)
            {
                return;
            }

            long serviceID = mKdsDef.ServiceID;
            mPrimaryUrl = DS.GetServiceUrl(serviceID);
            // When no service URL is found, the fields keep their reset values, which are shown as
            // the UNKNOWN and UNDEFINED texts.
            if (string.IsNullOrEmpty(mPrimaryUrl))
            {
                return;
            }

            NetDatagram dgOut;
            EGatewayDefs.EGatewayRC retCode = SendGetKdsStatusRequest(mPrimaryUrl, out dgOut);
            // When the request itself fails, the host is marked DOWN and both controller readings
            // are marked UNKNOWN.
            if (retCode != EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS)
            {
                mPrimaryHostStatus = KdsStatus.DOWN;
                mPrimaryControllerStatus = KdsStatus.UNKNOWN;
                mPrimaryControllerUp = KdsStatus.UNKNOWN;
                return;
            }

            KdsGetStatusRsp statusRsp = GetKdsStatusResponse(dgOut);
            // A null result, from a non-success reply code or a deserialization error, is treated
            // the same as an unreachable host.
            if (statusRsp == null)
            {
                mPrimaryHostStatus = KdsStatus.DOWN;
                mPrimaryControllerStatus = KdsStatus.UNKNOWN;
                mPrimaryControllerUp = KdsStatus.UNKNOWN;
            }
            else
            {
                // Host Status
                mPrimaryHostStatus = KdsStatus.UP;

                // KDS Controller
                mPrimaryControllerStatus = ((statusRsp.mIsActive == true) && (mBackupControllerStatus != KdsStatus.ACTIVE)) ? KdsStatus.ACTIVE : KdsStatus.INACTIVE;
                // Together with the line above, the primary counts as ACTIVE only when it reports
                // itself active and the backup is not already ACTIVE, so if both report active the
                // primary shows INACTIVE. Up or down follows the reply's KdsRC.
                mPrimaryControllerUp = (statusRsp.mKdsRC == KdsRC.RC_SUCCESS) ? KdsStatus.UP : KdsStatus.DOWN;

                // Ip Address
                mPrimaryControllerIpAddress = statusRsp.mControllerIP;
            }
        }

        private void GetBackupStatus()
        {
            // Reset on every refresh and set to true only after a backup URL is found, so a
            // controller without a backup service hides the backup cells.
            mBackupDefined = false;

            if (mKdsDef == null)
            {
                return;
            }

            long backupServiceID = mKdsDef.BackupServiceID;
            mBackupUrl = DS.GetServiceUrl(backupServiceID);
            if (string.IsNullOrEmpty(mBackupUrl))
            {
                return;
            }

            mBackupDefined = true;

            NetDatagram dgOut;
            EGatewayDefs.EGatewayRC retCode = SendGetKdsStatusRequest(mBackupUrl, out dgOut);
            // When the request fails, the backup host is marked DOWN and both controller readings
            // are marked UNKNOWN.
            if (retCode != EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS)
            {
                mBackupHostStatus = KdsStatus.DOWN;
                mBackupControllerStatus = KdsStatus.UNKNOWN;
                mBackupControllerUp = KdsStatus.UNKNOWN;
                return;
            }

            KdsGetStatusRsp statusRsp = GetKdsStatusResponse(dgOut);
            // A null result from GetKdsStatusResponse is handled the same way as a failed request.
            if (statusRsp == null)
            {
                mBackupHostStatus = KdsStatus.DOWN;
                mBackupControllerStatus = KdsStatus.UNKNOWN;
                mBackupControllerUp = KdsStatus.UNKNOWN;
            }
            else
            {
                // Host Status
                mBackupHostStatus = KdsStatus.UP;

                // KDS Controller
                mBackupControllerStatus = (statusRsp.mIsActive == true) ? KdsStatus.ACTIVE : KdsStatus.INACTIVE;

                // Ip Address
                mBackupControllerIpAddress = statusRsp.mControllerIP;

                // Controller Status
                mBackupControllerUp = (statusRsp.mKdsRC == KdsRC.RC_SUCCESS) ? KdsStatus.UP : KdsStatus.DOWN;
            }
        }

        private EGatewayDefs.EGatewayRC SendGetKdsStatusRequest(string serviceUrl, out NetDatagram dgOut)
        {
            OpsLogger.LogDetailFlow(() => string.Format("Sending GetKdsStatus to {0}", serviceUrl));

            // Builds the request datagram addressed to the KDS service class.
            NetDatagram dg = new NetDatagram(16012, 1, EGatewayDefs.EServiceClass.KDS, null, 0, 0);
            KdsMessaging kdsClient = KdsMessaging.GetClient(serviceUrl);
            // This call blocks until the client returns, and its return code decides which branch
            // the caller takes.
            return kdsClient.SendSyncRequest(dg, out dgOut);
        }

        private KdsGetStatusRsp GetKdsStatusResponse(NetDatagram dgOut)
        {
            KdsGetStatusRsp statusRsp = null;
            // Any exception during deserialization is logged and yields null, which the callers
            // show as host DOWN.
            try
            {
                // The reply is deserialized only when it exists and its own return code is
                // success; otherwise the method returns null.
                if ((dgOut != null) && (dgOut.mRC == EGatewayDefs.EGatewayRC.EGATEWAY_RC_SUCCESS))
                {
                    using (MemoryStream br = new MemoryStream(dgOut.mData))
                    {
                        statusRsp = new KdsGetStatusRsp();
                        statusRsp.Deserialize(br);
                    }
                }
            }
            catch (Exception ex)
            {
                OP.LogException(ex, "Get KDS Status Exception");
            }

            return statusRsp;
        }
    }
}
