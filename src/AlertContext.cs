/*
 * Keeps the list of alerts shown to the signed-in employee, drawing them from the ops processor's
 * AlertProcessor. UpdateData is the polling entry point. It refreshes the list when an
 * acknowledgement has marked it stale, when the employee changes, when a minute has passed with an
 * employee signed in, or when the processor flags an alert received asynchronously, and it returns
 * change notifications for the caller. The acknowledge methods forward to the processor, refresh
 * at once and mark the context stale so the next poll reports the change. IsActive reads the
 * alerting setting and starts or disables the processor to match.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    public class AlertContext : IOpsContextExtender
    {
        private OpsContext _opsContext;
        private AlertProcessor _alertProcessor;
        private List<AlertData> _alerts;
        /// <summary>
        /// Set by the acknowledge methods so the next UpdateData refreshes and returns a
        /// notification even when nothing else changed.
        /// </summary>
        private bool _invalidated = false;
        private DateTime _lastUpdate;
        private const int TIMED_UPDATE_SEC = 60;
        /// <summary>
        /// Employee whose alerts are shown. It starts at -1, so the first UpdateData sees a change
        /// from either the 0 used with no session or an employee ID, and refreshes unless that ID
        /// is itself -1.
        /// </summary>
        private long _empID = -1;
        
        // These should only ever be called by OpsContext
        internal AlertContext(OpsContext opsContext)
        {
            _opsContext = opsContext;
            if(opsContext != null && opsContext.OpsProcessor != null)
            {
                // Left null when there is no processor; each member that uses it checks for null
                // and then does nothing or returns an empty result.
                _alertProcessor = opsContext.OpsProcessor.AlertsProcessor;
            }

            _alerts = new List<Elmetor.PosCore.Common.Classes.AlertData>();
        }

        public bool AlertsExist
        {
            get
            {
                return _alerts.Count > 0;
            }
        }

        public string Text
        {
            get
            {
                if(_opsContext != null)
                {
                    return _opsContext.OpsTranslatedText.GetString(EAlertIds.AlertsEnabled);
                }

                return "Alerts";
            }
        }

        public List<AlertData> Alerts
        {
            get 
            {
                return _alerts;
            }
        }

        public bool IsActive
        {
            get
            {
                if(_opsContext != null 
                    && _opsContext.OpsProcessor != null 
                    && _opsContext.OpsProcessor.TransactionState != null 
                    && _opsContext.OpsProcessor.TransactionState.PropertyParm != null)
                {
                    bool enabled = _opsContext.OpsProcessor.TransactionState.PropertyParm.General.EnableAlerting;

                    if(_alertProcessor != null)
                    {
                        // If changed, reset data to clear out existing alerts
                        if(!enabled && _alerts.Count > 0)
                        {
                            _alerts.Clear();
                            _alertProcessor.Disable();
                            // Reports true for this one read after clearing, so callers notice the
                            // switch; the next read finds the list empty and returns false.
                            return true;
                        }
                        else if(enabled)
                        {
                            // Called on every read while alerting is enabled, so reading this
                            // property has side effects on the processor.
                            _alertProcessor.Start();
                        }
                    }

                    return enabled;
                }

                return false;
            }
        }

        public void AcknowledgeAlerts(List<AlertData> dataList)
        {
            if(_alertProcessor != null && dataList != null)
            {
                foreach(var item in dataList)
                {
                    _alertProcessor.AcknowledgeAlert(item.Ident);
                }
                // Refreshes now so Alerts reflects the acknowledgement, then marks the context
                // stale so the next UpdateData refreshes again and hands a change notification to
                // its caller.
                UpdateDataInternal();
                _invalidated = true;
            }
        }

        public void AcknowledgeAlert(AlertData data)
        {
            if(_alertProcessor != null && data != null)
            {
                _alertProcessor.AcknowledgeAlert(data.Ident);
                UpdateDataInternal();
                _invalidated = true;
            }
        }

        public void AcknowledgeAlert(Guid? ident)
        {
            if(_alertProcessor != null)
            {
                _alertProcessor.AcknowledgeAlert(ident);
                UpdateDataInternal();
                _invalidated = true;
            }
        }

        public void AcknowledgeAlert(IAlertItemData item)
        {
            if (_alertProcessor != null)
            {
                _alertProcessor.AcknowledgeAlert(item);
                UpdateDataInternal();
                _invalidated = true;
            }
        }

        public List<PropertyChangedEventArgs> UpdateData()
        {
            // Example of the timer: last refresh at 10:00:00 and now 10:01:05 gives 10:00:05 >
            // 10:00:00, so a refresh runs; with employee ID 0 the timer never fires.
            long empID = GetEmpID();

            // This handles the alert receiving asynchronously happens in a timed update and when empID changes
            // This allows us to explicitly update outside of ops context refreshes such as after ack
            if(_invalidated
                || _empID != empID
                || (empID > 0 && DateTime.UtcNow.AddSeconds(-TIMED_UPDATE_SEC) > _lastUpdate))
            {
                _invalidated = false;
                _empID = empID;
                return UpdateDataInternal();
            }
            else if (_alertProcessor != null && _alertProcessor._asyncUpdate) // This is set when an alert is received asynchronously
            {
                _alertProcessor._asyncUpdate = false;
                return UpdateDataInternal();
            }

            // An empty list tells the caller nothing changed.
            return new List<PropertyChangedEventArgs>();
        }

        private List<PropertyChangedEventArgs> UpdateDataInternal()
        {
            var updatedProperties = new List<PropertyChangedEventArgs>();

            if(_alertProcessor != null)
            {
                // Only display incomplete logged in alerts for current emp
                _alerts = _alertProcessor.GetPersistedAlerts().FindAll(x => x.AlertState != AlertState.Complete && x.SourceEmpID == _empID);
                // Oldest alert first.
                _alerts.Sort((a1, a2) => a1.AlertTime.CompareTo(a2.AlertTime));
                // One notification named after the class stands for the whole alert set.
                updatedProperties.Add(new PropertyChangedEventArgs(nameof(AlertContext)));

                _lastUpdate = DateTime.UtcNow;
            }

            return updatedProperties;
        }

        private long GetEmpID()
        {
            if(_opsContext !=null && _opsContext.EmplSession != null)
            {
                return (long) _opsContext.EmplSession.EmployeeID;
            }

            return 0;
        }
    }
}
