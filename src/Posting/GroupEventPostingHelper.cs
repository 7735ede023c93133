/*
 * Builds group event start, end and current-event selection requests for this workstation and
 * sends them to the remote group event service. It then applies each one to a lazily created
 * in-process GroupEventHandler and reloads the data store files those requests can change. When
 * offline, a request goes only to the local handler. When online, the local handler runs only
 * after the service accepts the request; selection also runs it when the workstation went offline
 * during the send. Query methods forward to GroupEventHelper against the same local handler and
 * convert its gateway error codes into PosCoreResult values. Incoming notification batches update
 * the active operator's current event, then each distinct notification type present triggers one
 * reload of the group event status and operator files.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Elmetor.EGatewayHandlerCommon;
using Elmetor.GroupEventHandler;
using Elmetor.LES.EGateway;
using Elmetor.Ops.Communications;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Posting
{
    internal class GroupEventPostingHelper
    {
        #region Members

        /// <summary>
        /// Backing field for sGroupEventHandler. It is created on first access and then shared by
        /// every static method here; no shown code resets it.
        /// </summary>
        private static GroupEventHandler.GroupEventHandler mGroupEventHandler;

        #endregion

        #region Internal Methods
        /// <summary>
        /// The returned CommandResult wraps whichever PosCoreResult the last send produced. The
        /// group event status file is reloaded only when that result is a success.
        /// </summary>
        internal static CommandResult RequestEventStart( OpsProcessor OP, long eventDefID, long propHierStrucID, int objectNum, bool autoTriggered )
        {
            CommandResult cmdResult = CommandResult.Cancelled;

            // IsOffline is read once before sending to choose between service-then-local and
            // local-only.
            AppOfflineInfo offlineInfo = new AppOfflineInfo( OP );
            offlineInfo.AppCanCancel = true;

            //Prepare the start event request
            CGwStartEventReq startEventReq = new CGwStartEventReq();

            startEventReq.mWorkstationDbId = ( int )OP.UwsDef.WorkstationID;
            startEventReq.mServiceID = ( int )OP.UwsDef.ServiceID;
            startEventReq.mGroupEventDefID = eventDefID;
            startEventReq.mAutoTriggered = autoTriggered;
            startEventReq.mRvcID = ( int )OP.CurrentWsRvcId;
            // Auto-triggered requests carry employee ID 0 instead of the signed-in employee, so
            // this branch does not read EmplSession.
            if ( autoTriggered )
            {
                startEventReq.mEmployeeID = 0;
            }
            else
            {
                startEventReq.mEmployeeID = OP.EmplSession.EmployeeId;
            }
            // The two timestamps are read by separate DateTime.UtcNow calls, so they can differ by
            // a few ticks.
            startEventReq.mActualStartDateTimeUtc = DateTime.UtcNow;
            startEventReq.mLastChangeDateTimeUtc = DateTime.UtcNow;
            startEventReq.mHierStrucID = propHierStrucID;
            startEventReq.mObjectNum = objectNum;

            //Prepare the response
            CGwStartEventRsp startEventRsp = new CGwStartEventRsp();

            // Every branch below overwrites this value, so the initial Success is never returned
            // as is.
            PosCoreResult posCoreResult = PosCoreResult.Success;

            if ( !offlineInfo.IsOffline )
            {
                // The ref argument aliases the response object's own mReturnCode field, so
                // whatever the service writes into the response is visible through it. The same
                // field is then handed to the local handler.
                posCoreResult = OP.PostingInterface.SendToGroupEventService( EMsgTypes.MT_START_GROUP_EVENT_REQUEST, startEventReq, startEventRsp, offlineInfo, ref startEventRsp.mReturnCode );

                // If the server accepted the request then also send to local group event handler
                if ( posCoreResult.IsSuccess )
                {
                    //Send to local group event handler
                    posCoreResult = SendToLocalGroupEventHandler( EMsgTypes.MT_START_GROUP_EVENT_REQUEST, startEventReq, startEventRsp, ref startEventRsp.mReturnCode );
                }
            }
            else
            {
                // The workstation is currently offline - Send to local group event handler
                posCoreResult = SendToLocalGroupEventHandler( EMsgTypes.MT_START_GROUP_EVENT_REQUEST, startEventReq, startEventRsp, ref startEventRsp.mReturnCode );
            }

            //If the send was successful then update 
            if ( posCoreResult.IsSuccess )
            {
                // Refreshes cached group event status so later reads see the event just started.
                DbGroupEventStatus.ReloadFile( OP.DataStore );
            }

            return new CommandResult( posCoreResult );
        }

        /// <summary>
        /// On success, newEventDefID is the response's mNextEventDefID. On any failure it is 0, for
        /// example when the service rejects the request or the local handler throws.
        /// </summary>
        internal static CommandResult RequestEventEnd( OpsProcessor OP, long eventDefID, long nextEventDefID, long propHierStrucID, int objectNum, int nextObjectNum,
                                                       bool autoTriggered, out long newEventDefID )
        {
            CommandResult cmdResult = CommandResult.Cancelled;

            AppOfflineInfo offlineInfo = new AppOfflineInfo( OP );
            offlineInfo.AppCanCancel = true;

            //Prepare the end event request
            CGwEndEventReq endEventReq = new CGwEndEventReq();

            endEventReq.mWorkstationDbId = ( int )OP.UwsDef.WorkstationID;
            endEventReq.mServiceID = ( int )OP.UwsDef.ServiceID;
            endEventReq.mGroupEventDefID = eventDefID;
            // The following event definition and object number are passed through as given;
            // whatever the handlers put in the response's mNextEventDefID becomes newEventDefID.
            endEventReq.mNextEventDefID = nextEventDefID;
            endEventReq.mAutoTriggered = autoTriggered;
            endEventReq.mRvcID = ( int )OP.CurrentWsRvcId;
            if ( autoTriggered )
            {
                endEventReq.mEmployeeID = 0;
            }
            else
            {
                endEventReq.mEmployeeID = OP.EmplSession.EmployeeId;
            }
            endEventReq.mActualEndDateTimeUtc = DateTime.UtcNow;
            endEventReq.mLastChangeDateTimeUtc = DateTime.UtcNow;
            endEventReq.mHierStrucID = propHierStrucID;
            endEventReq.mObjectNum = objectNum;
            endEventReq.mNextObjectNum = nextObjectNum;
            
            //Prepare the response
            CGwEndEventRsp endEventRsp = new CGwEndEventRsp();

            PosCoreResult posCoreResult = PosCoreResult.Success;

            if ( !offlineInfo.IsOffline )
            {
                posCoreResult = OP.PostingInterface.SendToGroupEventService( EMsgTypes.MT_END_GROUP_EVENT_REQUEST, endEventReq, endEventRsp, offlineInfo, ref endEventRsp.mReturnCode );

                // If the server accepted the request then also send to local group event handler
                if ( posCoreResult.IsSuccess )
                {
                    //Send to local group event handler
                    posCoreResult = SendToLocalGroupEventHandler( EMsgTypes.MT_END_GROUP_EVENT_REQUEST, endEventReq, endEventRsp, ref endEventRsp.mReturnCode );
                }
            }
            else
            {
                // The workstation is currently offline - Send to local group event handler
                posCoreResult = SendToLocalGroupEventHandler( EMsgTypes.MT_END_GROUP_EVENT_REQUEST, endEventReq, endEventRsp, ref endEventRsp.mReturnCode );
            }

            //If the send was successful then update 
            if ( posCoreResult.IsSuccess )
            {
                DbGroupEventStatus.ReloadFile( OP.DataStore );

                // The operator file is reloaded before the check below, which works on the
                // in-memory operator of the current session.
                DbOperator.ReloadFile( OP.DataStore );
                // The operator's current event detail is cleared only when its detail row belongs
                // to the event that just ended. Example: the operator is on detail 17 and that
                // row's GroupEventDefID equals eventDefID, so the ID becomes 0. A detail of
                // another event, or a row that cannot be read, is left unchanged.
                if ( OP.EmplSession != null && OP.EmplSession.OperatorActive && OP.EmplSession.Operator.GroupEventDefDtlID > 0 )
                {
                    // verify
                    DbGroupEventDefDtl defDtl = OP.DataStore.ReadGroupEventDefDtlByID( new GroupEventDefDtlID( OP.EmplSession.Operator.GroupEventDefDtlID ) );
                    if ( defDtl != null )
                    {
                        if( eventDefID == defDtl.GroupEventDefID )
                        {
                            // clear it
                            OP.EmplSession.Operator.GroupEventDefDtlID = 0;
                        }
                    }
                }
                newEventDefID = endEventRsp.mNextEventDefID;
            }
            else
            {
                newEventDefID = 0;
            }

            return new CommandResult( posCoreResult );
        }

        /// <summary>
        /// OP.EmplSession and its Operator must be non-null, because OperatorID and EmployeeId are
        /// read below without a check.
        /// </summary>
        internal static CommandResult RequestSelectEvent(OpsProcessor OP, long eventDefDtlID)
        {
            CommandResult cmdResult = CommandResult.Cancelled;
            DbOperator dbOperator = OP.EmplSession.Operator;

            AppOfflineInfo offlineInfo = new AppOfflineInfo(OP);
            offlineInfo.AppCanCancel = true;

            //Prepare CGwSelectEmplCurrentEventReq
            CGwSelectEmplCurrentEventReq selectEmplCurrentEventReq = new CGwSelectEmplCurrentEventReq();

            selectEmplCurrentEventReq.mWorkstationDbId = (int)OP.UwsDef.WorkstationID;
            selectEmplCurrentEventReq.mServiceID = (int)OP.UwsDef.ServiceID;
            selectEmplCurrentEventReq.mOperatorID = (long)OP.EmplSession.Operator.OperatorID;
            selectEmplCurrentEventReq.mGroupEventDefDtlID = eventDefDtlID;
            selectEmplCurrentEventReq.mEmployeeID = OP.EmplSession.EmployeeId;

            //Prepare the response
            CGwSelectEmplCurrentEventRsp selectEmplCurrentEventRsp = new CGwSelectEmplCurrentEventRsp();

            PosCoreResult posCoreResult = PosCoreResult.Success;

            if (!offlineInfo.IsOffline)
            {
                posCoreResult = OP.PostingInterface.SendToGroupEventService(EMsgTypes.MT_SELECT_CURRENT_EMPL_EVENT_REQ, selectEmplCurrentEventReq, selectEmplCurrentEventRsp, offlineInfo, ref selectEmplCurrentEventRsp.mReturnCode);

                // If the server accepted the request or the workstation went offline then send to local group event handler
                if (posCoreResult.IsSuccess || offlineInfo.IsOffline )
                {
                    //Send to local group event handler
                    posCoreResult = SendToLocalGroupEventHandler(EMsgTypes.MT_SELECT_CURRENT_EMPL_EVENT_REQ, selectEmplCurrentEventReq, selectEmplCurrentEventRsp, ref selectEmplCurrentEventRsp.mReturnCode);
                }
            }
            else
            {
                // The workstation is currently offline - Send to local group event handler
                posCoreResult = SendToLocalGroupEventHandler(EMsgTypes.MT_SELECT_CURRENT_EMPL_EVENT_REQ, selectEmplCurrentEventReq, selectEmplCurrentEventRsp, ref selectEmplCurrentEventRsp.mReturnCode);
            }

            //If the send was successful then update 
            if (posCoreResult.IsSuccess)
            {
                // Only the operator file is reloaded, since the selection is stored on the
                // operator record.
                DbOperator.ReloadFile(OP.DataStore);
            }

            return new CommandResult(posCoreResult);
        }

        /// <summary>
        /// Like the next two queries, this passes the property's time zone index from
        /// GetPropertyTZIndex, which is -1 when OP is null or the property row is missing. The
        /// helper's gateway error code is converted into a PosCoreResult, and the list comes back
        /// through the out parameter.
        /// </summary>
        internal static PosCoreResult GetAutoTriggerEvents( long propHierStrucID, long rvcID, OpsProcessor OP, out List< GroupEventDef > triggerList )
        {
            return PosCoreResult.GwErrorToResult( GroupEventHelper.GetAutoTriggerEvents( propHierStrucID, rvcID, sGroupEventHandler,
                                                                                         GetPropertyTZIndex( OP ), out triggerList ) );
        }

        internal static PosCoreResult GetStartableEvents( long propHierStrucID, long rvcID, int langID, OpsProcessor OP, out List< GroupEventDef > eventList )
        {
            return PosCoreResult.GwErrorToResult( GroupEventHelper.GetStartableEvents( propHierStrucID, rvcID, langID, sGroupEventHandler, GetPropertyTZIndex( OP ), out eventList ) );
        }

        internal static PosCoreResult GetEndableEvents(long propHierStrucID, long rvcID, int langID, OpsProcessor OP, out List<GroupEventDef> eventList)
        {
            return PosCoreResult.GwErrorToResult(GroupEventHelper.GetEndableEvents(propHierStrucID, rvcID, langID, sGroupEventHandler, GetPropertyTZIndex(OP), out eventList));
        }

        /// <summary>
        /// This query takes no OpsProcessor and passes no time zone index. allowEndedEvents and
        /// earliestDateToShowEndedEvents are passed to the helper unchanged.
        /// </summary>
        internal static PosCoreResult GetSelectableEvents( long propHierStrucID, long rvcID, int langID, bool allowEndedEvents, DateTime earliestDateToShowEndedEvents,
                                                           out List< GroupEventDef > eventList )
        {
            return PosCoreResult.GwErrorToResult( GroupEventHelper.GetSelectableEvents( propHierStrucID, rvcID, langID, allowEndedEvents,
                                                                                        earliestDateToShowEndedEvents, sGroupEventHandler, out eventList ) );
        }

        /// <summary>
        /// eventDefID and needAreaSelect are whatever the helper sets for the given detail ID.
        /// </summary>
        internal static PosCoreResult GetEventAreaSelection( long eventDefDtlID, bool allowEndEvent, out long eventDefID, out bool needAreaSelect )
        {
            return PosCoreResult.GwErrorToResult( GroupEventHelper.GetEventAreaSelection( eventDefDtlID, allowEndEvent,sGroupEventHandler, out eventDefID, out needAreaSelect ) );
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the TZIndex of the property in OP.OpsContext, or -1 when OP is null or the
        /// property row cannot be read.
        /// </summary>
        internal static int GetPropertyTZIndex( OpsProcessor OP )
        {
            if ( OP != null )
            {
                DbProperty dbProperty = OP.DataStore.ReadPropertyByID( OP.OpsContext.PropertyID );
                if( dbProperty != null )
                {
                    return dbProperty.TZIndex;
                }
            }
            return -1;
        }

        /// <summary>
        /// Works in two passes: first each notification updates in-memory operator state, then each
        /// distinct type seen is used to reload files. The files are therefore reloaded after all
        /// in-memory changes in the batch.
        /// </summary>
        internal static void HandleGroupEventNotifications( ArrayList notifications, OpsProcessor OP )
        {
            List<CGwWksNotificationType> receivedTypeList = new List<CGwWksNotificationType>();
            // A null or empty batch leaves receivedTypeList empty, so the second pass reloads
            // nothing.
            if ( notifications != null && notifications.Count != 0 )
            {
                // Each element is cast to CGwNotification by the foreach, outside the try below.
                // Every element must therefore be a CGwNotification or null.
                foreach ( CGwNotification notification in notifications )
                {
                    // Null entries and entries with the not-found return code are skipped before
                    // their type is recorded, so on their own they cause no reload.
                    if( notification == null || notification.mReturnCode == TDD_RESULT_CODE.TDD_RESULT_NOTIFICATION_NOT_FOUND )
                    {
                        // no message
                        continue;
                    }
                    else
                    {
                        // Types are recorded once each and before deserializing. Ten group event
                        // updates in one batch cause a single reload, and a type is still reloaded
                        // even if its payload fails to deserialize.
                        if( !receivedTypeList.Contains( notification.mNotificationType ) )
                        {
                            receivedTypeList.Add( notification.mNotificationType );
                        }
                    }

                    // An exception in one notification is logged with its type, and the loop moves
                    // on to the next entry.
                    try
                    {
                        switch ( notification.mNotificationType )
                        {
                            case CGwWksNotificationType.CGW_NOTIF_GROUP_EVENT_UPDATE:
                            {
                                CGwGroupEventStatusUpdate gemsg = new CGwGroupEventStatusUpdate();

                                // Reads only the first mByteArrayLength bytes of mByteArrayData
                                // through a read-only stream; the final true makes the stream's
                                // buffer publicly visible.
                                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(notification.mByteArrayData, 0, notification.mByteArrayLength, false, true))
                                {
                                    gemsg.Deserialize(stream);
                                }

                                // if the operator's current event belongs to this group event, clear it
                                if( gemsg.mStatus == 2 && OP.EmplSession != null && OP.EmplSession.OperatorActive )
                                {
                                    if( OP.EmplSession.Operator.GroupEventDefDtlID > 0 )
                                    {
                                        // verify
                                        DbGroupEventDefDtl defDtl = OP.DataStore.ReadGroupEventDefDtlByID( new GroupEventDefDtlID( OP.EmplSession.Operator.GroupEventDefDtlID ) );
                                        if( defDtl != null )
                                        {
                                            if( gemsg.mGroupEventDefID == defDtl.GroupEventDefID )
                                            {
                                                // clear it
                                                OP.EmplSession.Operator.GroupEventDefDtlID = 0;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                            case CGwWksNotificationType.CGW_NOTIF_OPERATOR_EVENT_UPDATE:
                            {
                                // The operator update payload is deserialized as the same request
                                // type that RequestSelectEvent sends.
                                CGwSelectEmplCurrentEventReq gemsg = new CGwSelectEmplCurrentEventReq();

                                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(notification.mByteArrayData, 0, notification.mByteArrayLength, false, true))
                                {
                                    gemsg.Deserialize(stream);
                                }

                                // update the operator's current event
                                if (OP.EmplSession != null && OP.EmplSession.OperatorActive)
                                {
                                    // An update for a different operator does not change the
                                    // session. Its type still counts toward the reload below.
                                    if( gemsg.mOperatorID == OP.EmplSession.Operator.OperatorID)
                                    {
                                        OP.EmplSession.Operator.GroupEventDefDtlID = gemsg.mGroupEventDefDtlID;
                                    }
                                }
                                break;
                            }

                            default:
                                break;
                        }
                    }
                    catch ( Exception ex )
                    {
                        LogUtils.LogException( string.Format( "HandleGroupEventNotifications: An exception occured while processing CGwWksNotificationType {0}", notification.mNotificationType.ToString() ),
                            EGatewayAppParams.LOG_ZONE_INDEX.LOG_ZONE_GROUP_EVENT, ex, ErrorCode.MCFW_GENERAL_EXCEPTION );
                    }
                }
            }

            // Both handled types reload the same two files. A batch holding one of each therefore
            // reloads each file twice, while any other type is recorded but matches no case and
            // reloads nothing.
            foreach( CGwWksNotificationType wksNotifType in receivedTypeList )
            {
                // reload data store

                switch( wksNotifType )
                {
                    case CGwWksNotificationType.CGW_NOTIF_GROUP_EVENT_UPDATE:
                    {
                        DbGroupEventStatus.ReloadFile(OP.DataStore);
                        DbOperator.ReloadFile(OP.DataStore);
                        break;
                    }

                    case CGwWksNotificationType.CGW_NOTIF_OPERATOR_EVENT_UPDATE:
                    {
                        DbGroupEventStatus.ReloadFile(OP.DataStore);
                        DbOperator.ReloadFile(OP.DataStore);
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Routes a request to the GroupEventHelper method for its message type and returns the
        /// combined result. An unknown type yields the invalid-parameter result, and any exception
        /// is logged and turned into Failed.
        /// </summary>
        internal static PosCoreResult SendToLocalGroupEventHandler(EMsgTypes msgType, SerializeableBase req, SerializeableBase resp, ref CGwErrorCode returnCode )
        {
            PosCoreResult posCoreResult;

            try
            {
                switch ( msgType )
                {
                    case EMsgTypes.MT_START_GROUP_EVENT_REQUEST:
                    {
                        // If req or resp is not of the expected type, the as casts pass null to
                        // the helper.
                        posCoreResult = PosCoreResult.ErcToResult( GroupEventHelper.HandleStartEvent( req as CGwStartEventReq, resp as CGwStartEventRsp, sGroupEventHandler ) );

                        break;
                    }
                    case EMsgTypes.MT_END_GROUP_EVENT_REQUEST:
                    {
                        posCoreResult = PosCoreResult.ErcToResult( GroupEventHelper.HandleEndEvent( req as CGwEndEventReq, resp as CGwEndEventRsp, sGroupEventHandler ) );

                        break;
                    }
                    case EMsgTypes.MT_SELECT_CURRENT_EMPL_EVENT_REQ:
                    {
                        posCoreResult = PosCoreResult.ErcToResult( GroupEventHelper.HandleSelectEvent( req as CGwSelectEmplCurrentEventReq, resp as CGwSelectEmplCurrentEventRsp, sGroupEventHandler ) );

                        break;
                    }

                    default:
                        posCoreResult = PosCoreResult.ErcToResult( EGatewayDefs.EGatewayRC.batAPI_AUTH_ERROR_INVALID_PARAMETER );
                        break;
                };

                // A success from the handler is not final. The response's return code is then
                // checked too, so an accepted call whose response carries an error code still
                // returns that error. returnCode aliases the response's mReturnCode in every
                // caller, so it shows what the handler wrote.
                if( posCoreResult.IsSuccess )
                {
                    posCoreResult = PosCoreResult.GwErrorToResult( returnCode );
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogException(String.Format("An exception occured while sending message for message type - {0} to local GroupEventHandler", msgType), EGatewayAppParams.LOG_ZONE_INDEX.LOG_ZONE_GROUP_EVENT, ex, ErrorCode.MCFW_GENERAL_EXCEPTION);
                posCoreResult = PosCoreResult.Failed;
            }

            return posCoreResult;
        }

        /// <summary>
        /// Creates the handler on first use, with true and the database settings for the gateway
        /// connection alias. Every later call returns that same instance.
        /// </summary>
        private static GroupEventHandler.GroupEventHandler sGroupEventHandler
        {
            get
            {
                if( mGroupEventHandler == null )
                {
                    mGroupEventHandler = new GroupEventHandler.GroupEventHandler( true, SimphonyUtilities.Settings.DatabaseSettings.GetDbSettings( SimphonyUtilities.Settings.DatabaseSettings.DatabaseAlias.EGatewayDbConnection ) );
                }
                return mGroupEventHandler;
            }
        }
        #endregion
    }
}
