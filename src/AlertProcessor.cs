/*
 * Keeps a list of alerts that is saved to local storage, and synchronises it with a remote alert
 * service through network messages sent on thread-pool threads. Start subscribes to changes in the
 * order-device state list, and GetPersistedAlerts only does its work while the processor is
 * active. On each call, GetPersistedAlerts loads the saved list the first time, queues a GetAlerts
 * request, and turns failed order-device print entries into new alerts. It then auto-acknowledges
 * alerts, saves if anything changed, queues unsent alerts and returns clones. SendMsg runs later
 * on pool threads and updates or merges alerts under a lock on the same list object. The
 * acknowledge methods change that list under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Printing;
using System.Linq;

namespace Elmetor.Ops
{
    class AlertProcessor
    {
        #region Private Variables
        /// <summary>
        /// Serves both as the alert store and as the lock object shared with pool-thread callbacks
        /// and the acknowledge methods. It stays null until GetPersistedAlerts runs while the
        /// processor is active, or until Disable creates it.
        /// </summary>
        private List<AlertData> _alertList;
        private OpsProcessor _op;
        /// <summary>
        /// Set whenever the in-memory list differs from what was saved. GetPersistedAlerts saves
        /// only when this is set, and SaveAlerts clears it.
        /// </summary>
        private volatile bool _invalidated;
        /// <summary>
        /// Set by the list-changed handler and by merged GetAlerts replies; this class only ever
        /// sets it to true.
        /// </summary>
        internal volatile bool _asyncUpdate;
        /// <summary>
        /// Starts at -1 so that the first GetPersistedAlerts call scans the state list, unless that
        /// list's Version is itself -1.
        /// </summary>
        private int _orderDeviceStateListVersion = -1;
        /// <summary>
        /// Static, so one flag and one event subscription are shared by every AlertProcessor
        /// instance; Start or Stop on any instance affects all of them.
        /// </summary>
        private static bool _isActive;
        #endregion

        internal AlertProcessor(OpsProcessor op)
        {
            _op = op;
        }

        internal void Start()
        {
            // The guard stops the handler from being subscribed twice, which would also make Stop
            // leave one subscription behind.
            if (!_isActive)
            {
                _isActive = true;
                OrderDevicePrinting.OrderDeviceStateList.ListChanged += OrderDeviceStateList_ListChanged;
            }
        }

        internal void Stop()
        {
            if (_isActive)
            {
                _isActive = false;
                OrderDevicePrinting.OrderDeviceStateList.ListChanged -= OrderDeviceStateList_ListChanged;
            }
        }

        /// <summary>
        /// Disables the alert processor and clears out pending alerts.
        /// </summary>
        internal void Disable()
        {
            if (_isActive)
            {
                // Stop clears the active flag, so SendMsg drops any queued sends and
                // GetPersistedAlerts returns the list without rescanning.
                Stop();
                // _alertList is still null when GetPersistedAlerts has not run since the
                // processor became active; an empty list is used then.
                if (_alertList == null)
                    _alertList = new List<AlertData>();
                _alertList.Clear();
                // Saving the cleared list replaces the stored alerts with an empty set.
                SaveAlerts(_alertList);
            }
        }

        private bool SaveAlerts(List<AlertData> alertList)
        {
            if (alertList != null)
            {
                try
                {
                    // The flag is cleared before the write, so it also stays cleared when the save
                    // returns false or throws.
                    _invalidated = false;
                    return AlertData.SaveAlerts(alertList, false);
                }
                catch (Exception ex)
                {
                    LogException(ex, "SaveAlerts failed");
                }
            }
            // Reached for a null list or after a logged exception.
            return false;
        }

        private List<AlertData> ReadAlerts()
        {
            try
            {
                return AlertData.ReadAlerts(false);
            }
            catch (Exception ex)
            {
                LogException(ex, "ReadAlerts failed");
            }
            // A read failure is logged and processing continues with an empty list.
            return new List<AlertData>();
        }

        private void OrderDeviceStateList_ListChanged(object sender, EventArgs e)
        {
            // Only raises a flag; the state list itself is read later, under its own lock, in
            // GetPersistedAlerts.
            _asyncUpdate = true;
        }

        internal List<AlertData> GetPersistedAlerts()
        {
            // While inactive, the internal list itself is returned without cloning, and it can be
            // null.
            if (!_isActive)
                return _alertList;

            if (_alertList == null)
            {
                _alertList = ReadAlerts();
            }

            lock (_alertList)
            {
                // This only queues the request; the reply is merged on a pool thread, so remote
                // alerts show up in a later call.
                GetFromCAPS();

                var orderDeviceStateList = OrderDevicePrinting.OrderDeviceStateList;
                // Locks are always taken in this order, the alert list first and then the state
                // list, inside this method.
                lock (orderDeviceStateList.LockObject)
                {
                    // Rescanning happens only when the state list's version has moved since the
                    // last scan.
                    if (orderDeviceStateList.Version != _orderDeviceStateListVersion)
                    {
                        _orderDeviceStateListVersion = orderDeviceStateList.Version;

                        foreach (OrderDeviceStatus item in orderDeviceStateList)
                        {
                            // Matching on Ident stops a failed entry that was already turned into
                            // an alert from being added again on a later scan.
                            if (item.Status == OrderDeviceAlertStatus.Failed &&
                                item.PrinterDefs != null &&
                                !_alertList.Exists(delegate(AlertData x) { return x.Ident == item.Ident; }))
                            {
                                AlertData alert = new AlertData()
                                {
                                    AlertType = AlertType.OrderDevicePrintFailed,
                                    AlertSeverity = AlertSeverity.Error,
                                    AlertState = AlertState.Unacknowledged,
                                    Ident = item.Ident
                                };
                                if (item.PrinterDefs != null)
                                {
                                    alert.AlertTime = item.PrinterDefs.TimeUtc;
                                    // Any missing workstation, revenue centre, check or employee
                                    // leaves the matching field at 0 or at an empty string.
                                    alert.SourceWorkstation = item.PrinterDefs.Workstation != null
                                        ? item.PrinterDefs.Workstation.WorkstationID
                                        : 0;
                                    alert.SourceRVC = item.PrinterDefs.RvcConfig != null
                                        ? item.PrinterDefs.RvcConfig.RevCtrID
                                        : 0;
                                    alert.IdentNum = item.PrinterDefs.Check != null
                                        ? item.PrinterDefs.Check.CheckNumber
                                        : 0;
                                    alert.IdentStr = item.PrinterDefs.Check != null
                                        ? item.PrinterDefs.Check.Guid
                                        : "";

                                    alert.Name = item.PrinterDefs.Employee != null
                                        ? item.PrinterDefs.Employee.FullName
                                        : string.Empty;
                                    if (item.PrinterDefs.Employee != null)
                                        alert.SourceEmpID = item.PrinterDefs.Employee.EmployeeID;
                                    if (item.RedirectDevice != null)
                                    {
                                        // The header text uses the employee's language, or
                                        // language 1 when there is no employee.
                                        alert.Text = item.RedirectDevice.Header.GetString(
                                            item.PrinterDefs.Employee != null
                                                ? (int)item.PrinterDefs.Employee.LangID
                                                : 1);
                                    }
                                }

                                // An alert is kept only when it has at least one detail item;
                                // otherwise it is marked acknowledged and never added, though the
                                // list is still flagged for saving.
                                List<FailedOrderDevicePrintItems> items = GetFailedPrintItems(alert, item.Items);
                                if (items != null && items.Count > 0)
                                {
                                    alert.Data = items;
                                    _alertList.Add(alert);
                                }
                                else
                                {
                                    alert.AlertState = AlertState.Acknowledged;
                                }

                                _invalidated = true;
                            }
                        }

                        // Called only after a scan, while the state list's lock is still held.
                        orderDeviceStateList.RemoveFailed();
                    }
                }

                // AutoAcknowledgeAlerts returns how many alerts it changed; any count above zero
                // forces a save.
                _invalidated |= AlertData.AutoAcknowledgeAlerts(_alertList) > 0;

                if (_invalidated)
                {
                    SaveAlerts(_alertList);
                }

                // This runs after the save, so the Sending marks it sets are written only by a
                // later save, for example the one SendMsg triggers by setting the flag.
                SendNewToCAPS();

                //return a copy of the list.
                return _alertList.Select(item => (AlertData)item.Clone()).ToList();
            }
        }

        /// <summary>
        /// Acknowledges an alert by unique identifier.
        /// </summary>
        /// <param name="ident">Unique identifier of the alert to acknowledge.</param>
        internal void AcknowledgeAlert(Guid? ident)
        {
            lock (_alertList)
            {
                // The state change, the network send and the save all run inside the lock, so a
                // pool-thread merge cannot interleave with them.
                AlertData alert = _alertList.Find(delegate(AlertData x) { return x.Ident == ident; });
                if (alert != null)
                {
                    alert.AlertState = AlertState.Acknowledged;

                    // SendAckToCAPS marks the alert Sending, and the save that follows records
                    // that state.
                    SendAckToCAPS(alert);

                    SaveAlerts(_alertList);
                }
            }
        }

        internal void AcknowledgeAlert(IAlertItemData item)
        {
            // The item is changed before the lock is taken. The parent becomes acknowledged only
            // when none of its items remain unacknowledged: with three items of which two are
            // acknowledged, one remains and the parent stays as it was. The ack is still sent and
            // saved either way.
            item.AlertState = AlertState.Acknowledged;
            lock (_alertList)
            {
                AlertData alert = _alertList.Find(delegate(AlertData x) { return x.Ident == item.ParentIdent; });
                if (alert != null)
                {
                    var failedPrintItems = alert.Data as IEnumerable<FailedOrderDevicePrintItems>;
                    if (failedPrintItems != null)
                    {
                        if (failedPrintItems.Count(x => x.AlertState != AlertState.Acknowledged) == 0)
                            alert.AlertState = AlertState.Acknowledged;
                    }

                    SendAckToCAPS(alert);

                    SaveAlerts(_alertList);
                }
            }
        }

        private List<FailedOrderDevicePrintItems> GetFailedPrintItems(AlertData alert, object items)
        {
            var failedItems = new List<FailedOrderDevicePrintItems>();
            // Any value that is not this list type gives an empty result, which makes
            // GetPersistedAlerts mark the alert acknowledged and drop it.
            if (items is List<PosCore.Checks.SortedDetailBase>)
            {
                foreach (PosCore.Checks.SortedDetailBase sortedDetailItem in items as List<PosCore.Checks.SortedDetailBase>)
                {
                    if (sortedDetailItem.DetailItem != null)
                    {
                        FailedOrderDevicePrintItems newItem = new FailedOrderDevicePrintItems();
                        // Each item gets its own Ident, and ParentIdent links it back to the alert
                        // so that AcknowledgeAlert(IAlertItemData) can find the parent.
                        newItem.Ident = Guid.NewGuid();
                        newItem.ParentIdent = alert.Ident;
                        // Whatever Text the alert holds at this point, which is set only when the
                        // entry had a redirect device.
                        newItem.OrderDeviceName = alert.Text;
                        newItem.SalesCount = sortedDetailItem.DetailItem.SalesCount;
                        newItem.ItemName = sortedDetailItem.DetailItem.Name.ToString();
                        newItem.IsVoid = sortedDetailItem.DetailItem.Void;
                        newItem.DetailLink = sortedDetailItem.DetailItem.DetailLink;
                        failedItems.Add(newItem);
                    }
                }
            }
            return failedItems;
        }

        private void GetFromCAPS()
        {
            NetworkMessage msg = GetNetworkMessage("GetAlerts");
            OpsContext ctx = _op.OpsContext;
            // A request is sent only when a message could be built and an employee session with an
            // ID above zero exists.
            if (msg != null && ctx != null
                && ctx.EmplSession != null
                && ctx.EmplSession.EmployeeID != null
                && ctx.EmplSession.EmployeeID > 0)
            {
                AlertsRequest request = new AlertsRequest();
                request.EmployeeID = _op.OpsContext.EmplSession.EmployeeID;
                // Asks only about the identifiers of unacknowledged alerts, with duplicates
                // removed.
                request.Identifiers = (from x in _alertList.FindAll(delegate(AlertData x) { return x.AlertState != AlertState.Acknowledged; })
                                       select x.Ident).Distinct().ToList();
                msg.DataAsUnicode = request.ObjectToXml();
                // Alerts is left unset here; SendMsg fills it from the reply.
                ThreadPool.QueueUserWorkItem(SendMsg, new SendInfo()
                {
                    Msg = msg,
                    Net = ctx.Networking,
                });
            }
        }

        private void SendNewToCAPS()
        {
            OpsContext ctx = _op.OpsContext;
            if(ctx != null)
            {
                List<AlertData> list = _alertList.FindAll(delegate(AlertData x)
                {
                    // An alert that has been in Sending for 60 seconds or more is resent. For
                    // example, one marked at 10:00:00 is picked up again by a call at 10:01:00 or
                    // later.
                    return x.AlertCommsState == AlertCommsState.NotSent
                        || (x.AlertCommsState == AlertCommsState.Sending &&
                            x.AlertCommsTime <= DateTime.UtcNow.AddSeconds(-60));
                });
                if (list != null
                    && list.Count > 0)
                {
                    list.ForEach(delegate(AlertData x)
                    {
                        // Marking the alerts before queueing stops calls within the next 60
                        // seconds from sending them again.
                        x.AlertCommsState = AlertCommsState.Sending;
                        x.AlertCommsTime = DateTime.UtcNow;
                    });
                    // When no message can be built, the alerts stay in Sending and become eligible
                    // again after 60 seconds.
                    NetworkMessage msg = GetNetworkMessage("SetAlerts");
                    if (msg != null)
                    {
                        msg.DataAsUnicode = list.ObjectToXml();
                        ThreadPool.QueueUserWorkItem(SendMsg, new SendInfo()
                        {
                            Msg = msg,
                            Net = ctx.Networking,
                            Alerts = list,
                        });
                    }
                }
            }
        }

        private void SendAckToCAPS(AlertData alert)
        {
            NetworkMessage msg = GetNetworkMessage("AckAlerts");
            if (msg != null)
            {
                OpsContext ctx = _op.OpsContext;
                if (ctx != null)
                {
                    // Because the acknowledged alert is now in Sending, an ack that gets no
                    // successful reply is picked up by SendNewToCAPS after 60 seconds and sent as
                    // part of SetAlerts.
                    alert.AlertCommsState = AlertCommsState.Sending;
                    alert.AlertCommsTime = DateTime.UtcNow;
                    msg.DataAsUnicode = alert.ObjectToXml();
                    ThreadPool.QueueUserWorkItem(SendMsg, new SendInfo()
                    {
                        Msg = msg,
                        Net = ctx.Networking,
                        Alerts = new List<AlertData>() { alert },
                    });
                }
            }
        }

        private void SendMsg(Object sendInfo)
        {
            // Checked when the pool thread runs, so sends queued before Stop are dropped.
            if (!_isActive)
                return;

            SendInfo sendMsgInfo = sendInfo as SendInfo;
            if (sendMsgInfo == null)
                return;

            NetworkResponse response = sendMsgInfo.Net.Send(sendMsgInfo.Msg);
            // Only a successful response changes any state; a failed SetAlerts or AckAlerts leaves
            // the alerts in Sending until the 60-second resend.
            if (response.IsSuccess)
            {
                if (sendMsgInfo.Msg.Command == "SetAlerts" ||
                    sendMsgInfo.Msg.Command == "AckAlerts")
                {
                    lock (_alertList)
                    {
                        // These are the same alert objects held in the list, so marking them
                        // Received changes the stored alerts, and the flag makes the next
                        // GetPersistedAlerts save them.
                        sendMsgInfo.Alerts.ForEach(delegate(AlertData x) { x.AlertCommsState = AlertCommsState.Received; });
                        _invalidated = true;
                    }
                }
                else if (sendMsgInfo.Msg.Command == "GetAlerts")
                {
                    sendMsgInfo.Alerts = response.DataAsUnicode.XmlToObject(typeof(List<AlertData>)) as List<AlertData>;
                    if (sendMsgInfo.Alerts != null && sendMsgInfo.Alerts.Count > 0)
                    {
                        foreach (AlertData ad in sendMsgInfo.Alerts)
                        {
                            ad.AlertCommsState = AlertCommsState.Received;
                            ad.AlertCommsTime = DateTime.UtcNow;
                            lock (_alertList)
                            {
                                AlertData alert = _alertList.Find(delegate(AlertData x) { return x.Ident == ad.Ident; });
                                if (alert == null)
                                {
                                    // A remote alert that is not yet known locally is added only
                                    // if it is not acknowledged.
                                    if (ad.AlertState != AlertState.Acknowledged)
                                    {
                                        _alertList.Add(ad);
                                        _invalidated = true;
                                        _asyncUpdate = true;
                                    }
                                }
                                else
                                {
                                    // Merge reports whether the local alert changed. The save flag
                                    // takes the accumulated async flag, so an earlier pending
                                    // update also forces a save.
                                    _asyncUpdate |= alert.Merge(ad);
                                    _invalidated |= _asyncUpdate;
                                }
                            }
                        }
                    }
                }
            }
        }

        private NetworkMessage GetNetworkMessage(string command)
        {
            OpsContext ctx = _op.OpsContext;
            // Returns null unless networking exists and the workstation ID is above zero; every
            // caller skips sending in that case.
            if (ctx != null && ctx.Networking != null && ctx.WorkstationID > 0)
            {
                NetworkMessage msg = new NetworkMessage();
                msg.Address = ctx.Networking.AddressGenerator.FromCheckandPosting();
                msg.Application = "Simphony.CoreService.Alerting";
                msg.Command = command;
                msg.Source = ctx.WorkstationID.ToString();

                return msg;
            }
            return null;
        }

        private void LogException(Exception ex, string logMsg)
        {
            // Without an OpsProcessor, the exception is silently dropped.
            if (_op != null)
                _op.LogException(ex, logMsg);
        }

        /// <summary>
        /// Carries what one queued send needs. Alerts holds the alerts to mark Received, or the
        /// alerts returned by a GetAlerts reply.
        /// </summary>
        private class SendInfo
        {
            public NetworkMessage Msg;
            public Networking Net;
            public List<AlertData> Alerts;
        }
    }
}
