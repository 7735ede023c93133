/*
 * Switches a KDS controller between its primary and backup service, and can query a service for
 * its current backup flag. RunCommand checks privileges and reads the controller. It then uses two
 * overridable hooks: one picks the direction and one validates the controller. Next it sends an
 * update request to the backup service and, when backupValid is false, to the primary service as
 * well. After that it updates the stored active controller, raises an event, writes a journal
 * entry and sets OpsContext.KdsControllerBackupStateChanged. The static GetKdsBackupActiveStatus
 * sends a status query and reads the reply through its own CheckResponse.
 */
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.PosCore;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.Printing;
using System;
using System.IO;
using System.Windows;

namespace Elmetor.Ops.CommandHandlers
{
    class ActiveBackupRestorePrimaryKdsController : CommandHandlerBase
    {
        /// <summary>
        /// Decides who informs the primary service. When true, the backup service gets the
        /// primary's ServiceID and a failed send aborts the command. When false, 0 is sent, a
        /// failed send to the backup is only logged, and the primary service is contacted directly.
        /// </summary>
        protected bool backupValid = true;

        protected override bool AllowedWithNoTransaction() { return true; }

        /// <summary>
        /// With AllowedWithNoTransaction returning true, the command runs outside a transaction,
        /// but only with an employee signed in and no transaction begun.
        /// </summary>
        protected override CommandResult AllowCommand()
        {
            return TestState(TestEmployeeSignedIn | TestTransNotBegun);
        }

        /// <summary>
        /// Direction hook: the base returns false, which restores the primary; an override
        /// returning true activates the backup instead.
        /// </summary>
        protected virtual bool IsSetBackupActive()
        {
            return false;
        }

        /// <summary>
        /// Status hook run before any network call; a non-success result is returned to the caller
        /// unchanged and nothing is sent.
        /// </summary>
        protected virtual CommandResult ValidateKdsStatus(DbKdsController controller)
        {
            return CommandResult.Success;
        }

        protected override CommandResult RunCommand()
        {
            CommandResult commandResult = CommandResult.Success;
            CommandResult updateCAPSResult = CommandResult.Success;

            // Both privileges are required; lacking either one stops the command before the
            // controller is read.
            if (!CS.EmplSession.RolePrivileges.RunPmc || !CS.EmplSession.RolePrivileges.BackupRestoreKdsController)
            {
                return new CommandResult(Ids.ERROR_36_NO_PRIV);
            }

            var controller = OP.DataStore.ReadCurrentKDSController((int)OP.CurrentWsRvcId);
            commandResult = ValidateKdsStatus(controller);
            if (!commandResult.IsSuccess)
            {
                return commandResult;
            }
            
            object progress = null;
            try
            {
                // The progress display is closed in the finally block, so it is ended on every
                // return and exception path below.
                progress = OP.ApplicationContext.StartProgress(string.Empty, OP.GetOpsText(Ids.PROMPT_88_SYNC_RESTART), 0);
                bool backup = IsSetBackupActive();
                CLogger logger = new CLogger(backup ? "Activate Backup KDS" : "Restore Primary KDS");
                string serviceUrl = DS.GetServiceUrl(controller.BackupServiceID);
                // Example: with backupValid true and a primary ServiceID of 5, the request to the
                // backup carries 5; with backupValid false it carries 0, which triggers the direct
                // send to the primary further down.
                int serviceToNotify = this.backupValid ? (int)controller.ServiceID : 0;
                var rc = SendBackupRestoreKdsController(serviceUrl, controller.KdsControllerID, backup, serviceToNotify);
                if (rc != LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK)
                {
                    OpsLogger.LogDetailFlow(() =>
                    {
                        return $"{nameof(SendBackupRestoreKdsController)} failed rc={rc}";
                    });
                    // The error code follows the requested direction: activating the backup gives
                    // ERROR_120, restoring the primary gives ERROR_123.
                    if (this.backupValid)
                    {
                        if(backup)
                        {
                            return new CommandResult(Ids.ERROR_120_ACTIVATE_BACKUP);
                        }
                        return new CommandResult(Ids.ERROR_123_RESTORE_PRIMARY);
                    }
                }

                if (serviceToNotify == 0)
                {
                    //notify the primary service only if backup service is not responsive.
                    //in this case, no need to notify the primary service to use backup, however,
                    //the primary service could be back alive later, restart or other failure recovery, it needs to know,
                    //so, we always sendbackupRestore, to update the primary service anyway.
                    var serviceUrl2Primary = DS.GetServiceUrl(controller.ServiceID);
                    // A failure here returns ERROR_123_RESTORE_PRIMARY whichever direction was
                    // requested.
                    rc = SendBackupRestoreKdsController(serviceUrl2Primary, controller.KdsControllerID, backup, 0);
                    
                    if (rc != LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK)
                    {
                        return new CommandResult(Ids.ERROR_123_RESTORE_PRIMARY);
                    }
                }

                // The in-memory controller record takes the new BackupIsActive value only when
                // this update succeeds; a failure is only logged.
                updateCAPSResult = Elmetor.Ops.Posting.Update.UpdateActiveKdsController(OP, (long)controller.KdsControllerID, backup, false, true);
                logger.End(updateCAPSResult);

                if (updateCAPSResult.IsSuccess)
                {
                    controller.BackupIsActive = backup;
                }
                else
                {
                    OpsLogger.LogAlways(string.Format("OPS UpdateActiveKdsController to  check and posting result={0}", updateCAPSResult.ToLogString()));
                }

                OpsLogger.LogDetailFlow(() =>
                {
                    return string.Format("OPS UpdateActiveKdsController result={0}", updateCAPSResult.ToLogString());
                });

                // The event, journal entry and success log run whether or not the update above
                // succeeded.
                var ev = new OpsBackupKdsActiveEventArgs(controller.KdsControllerID, backup);
                OP.RaiseEvent(ev);

                OP.Journal.LogUpdateActiveKdsJournal(controller, backup, false);
                OpsLogger.LogAlways(backup ? "Activated Backup KDS Successfully" : "Restored Primary KDS Successfully");
            }
            catch(Exception ex)
            {
                // Any exception, including one from reading the service URL or from the network
                // calls, ends the command with Failure.
                OpsLogger.LogAlways("ActiveBackupRestorePrimaryKdsController: Exception thrown: " + ex.Message);
                return CommandResult.Failure;
            }
            finally
            {
                OP.ApplicationContext.EndProgress(progress);
            }

            // Not reached from the error returns inside the try, nor after a caught exception,
            // which returns a failure result.
            OP.OpsContext.KdsControllerBackupStateChanged = true;
            return commandResult;
        }

        /// <summary>
        /// Serializes the request and sends it synchronously, then passes the transport code,
        /// request and reply to KdsMessaging.CheckResponse and returns its result. EGR_OK means the
        /// service accepted the request.
        /// </summary>
        private LES.EGateway.EGatewayDefs.EGatewayRC SendBackupRestoreKdsController(string serviceHostUrl, long kdsId, bool backupIsActive, int serviceToNotify)
        {
            OpsLogger.LogDetailFlow(() =>
            {
                return $"Sending {nameof(KdsUpdateActiveControllerReq)} to {serviceHostUrl}, kdsId={kdsId}, backupIsActive{backupIsActive}";
            });
            // Request
            KdsUpdateActiveControllerReq req = new KdsUpdateActiveControllerReq();
            req.mKdsControllerID = kdsId;
            req.mBackupIsActive = backupIsActive;
            req.mServiceIdToNotify = serviceToNotify;

            NetDatagram dgOut = null;
            using (var stream = new MemoryStream())
            {
                req.Serialize(stream);
                // GetBuffer returns the stream's whole internal buffer, which can be longer than
                // the data. Passing Position as the length limits the datagram to the bytes
                // Serialize actually wrote.
                dgOut = new NetDatagram((int)Elmetor.Ops.KdsMessageType.UPDATE_KDS_CTLR_BACKUP_STATUS, req.sVersion,
                    LES.EGateway.EGatewayDefs.EServiceClass.ESC_STANDARD, stream.GetBuffer(), 0, (int)stream.Position);
            }
            LES.EGateway.NetDatagram dgIn = null;
            LES.EGateway.EGatewayDefs.EGatewayRC rc = KdsMessaging.GetClient(serviceHostUrl).SendSyncRequest(dgOut, out dgIn);
            rc = KdsMessaging.CheckResponse(rc, dgOut, dgIn);

            return rc;
        }

        /// <summary>
        /// The query carries no payload and uses version 1. backupIsActive is written only on a
        /// successful reply, so on failure the caller keeps the value it passed in.
        /// </summary>
        public static CommandResult GetKdsBackupActiveStatus(string serviceUrl, ref bool backupIsActive)
        {
            OpsLogger.LogDetailFlow(() =>
            {
                return $"Sending {nameof(GetKdsBackupActiveStatus)} to {serviceUrl}";
            });

            NetDatagram dgOut = new NetDatagram((int)Elmetor.Ops.KdsMessageType.GET_KDS_CTLR_BACKUP_STATUS, 1,
                Elmetor.LES.EGateway.EGatewayDefs.EServiceClass.ESC_STANDARD, null, 0, 0);

            NetDatagram dgIn = null;
            LES.EGateway.EGatewayDefs.EGatewayRC rc = KdsMessaging.GetClient(serviceUrl).SendSyncRequest(dgOut, out dgIn);
            // The request and reply are passed in that order, so the CheckResponse parameter named
            // dgOut holds the reply datagram.
            rc = CheckResponse(rc, dgOut, dgIn, ref backupIsActive);
            if (rc != LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK)
            {
                return CommandResult.Failure;
            }
            
            return CommandResult.Success;
        }

        /// <summary>
        /// Checks run in order: transport code, null reply, the reply's own mRC, then the
        /// deserialized KDS code. The first failure is returned and backupIsActive is left
        /// untouched.
        /// </summary>
        private static LES.EGateway.EGatewayDefs.EGatewayRC CheckResponse(LES.EGateway.EGatewayDefs.EGatewayRC rc, NetDatagram dgIn, NetDatagram dgOut, ref bool backupIsActive)
        {
            try
            {
                if (rc != LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK)
                {
                    OpsLogger.LogDetailFlow(() =>
                    {
                        return string.Format("GetKdsBackupActiveStatus send request failed rc={0}", rc);
                    });
                    return rc;
                }
                if (dgOut == null)
                {
                    OpsLogger.LogDetailFlow(() =>
                    {
                        return $"GetKdsBackupActiveStatus response failed dgOut is null";
                    });
                    return LES.EGateway.EGatewayDefs.EGatewayRC.EGR_INVALID_PARAMETER;
                }
                if (dgOut.mRC != LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK)
                {
                    OpsLogger.LogDetailFlow(() =>
                    {
                        return $"GetKdsBackupActiveStatus response failed dgOut.mRC={dgOut.mRC}";
                    });
                    return dgOut.mRC;
                }
                // A null mData makes the MemoryStream constructor throw; that exception and any
                // deserialization error are caught below and reported as EGR_INVALID_PARAMETER.
                using (MemoryStream stream = new MemoryStream(dgOut.mData))
                {
                    KdsGetBackupStatusRsp resp = new KdsGetBackupStatusRsp();
                    resp.Deserialize(stream);
                    // A KDS-level failure is mapped to the generic EGR_EGATEWAY_ERROR, so the
                    // caller cannot tell it from other gateway errors.
                    if (resp.mKdsRC != KdsRC.KDS_RC_SUCCESS)
                    {
                        OpsLogger.LogDetailFlow(() =>
                        {
                            return $"GetKdsBackupActiveStatus reponsed with resp.mKdsRC={resp.mKdsRC}";
                        });
                        rc = LES.EGateway.EGatewayDefs.EGatewayRC.EGR_EGATEWAY_ERROR;
                    }
                    else
                    {
                        rc = LES.EGateway.EGatewayDefs.EGatewayRC.EGR_OK;
                        backupIsActive = resp.mBackupIsActive;

                        OpsLogger.LogDetailFlow(() =>
                        {
                            return string.Format("GetKdsBackupActiveStatus reponsed OK. backupIsActive={0}", resp.mBackupIsActive);
                        });
                    }
                }
            }
            catch (Exception ex) 
            { 
                OpsLogger.LogAlwaysError(String.Format("Get Backup KDS Status Exception: {0}", ex.ToString()));
                return LES.EGateway.EGatewayDefs.EGatewayRC.EGR_INVALID_PARAMETER; 
            }
            return rc;
        }
    }
}
