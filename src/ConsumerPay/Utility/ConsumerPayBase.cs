/*
 * Base view model for the panels of a consumer payment flow. Each panel exposes Next, Previous and
 * Share commands that mark the shared ActiveTransaction as needed and then pass it, with the panel
 * itself, to the ControlComplete callback, so outside code decides which panel follows. Replacing
 * ActiveTransaction raises a change notification and then calls the virtual Reset, which
 * subclasses use to clear their own state. Each command is built on first read and cached, and its
 * can-execute check goes through a virtual Allow method that subclasses can override.
 */
using System;
using System.Windows.Input;
using System.Windows;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.Ops.ConsumerPay.DataModels;

namespace Elmetor.Ops.ConsumerPay.Utility
{
    public class ConsumerPayBase : NotificationHelper
    {
        /// <summary>
        /// Starts as an empty delegate, so invoking it with no handler attached does nothing.
        /// Handlers receive the transaction and the panel that raised it.
        /// </summary>
        public Action<ConsumerPayTransaction, ConsumerPayBase> ControlComplete = delegate { };

        public object TransText { get; set; }

        public OpsContext OpsContext { get; set; }

        private ConsumerPayTransaction _activeTransaction = new ConsumerPayTransaction();
        public ConsumerPayTransaction ActiveTransaction
        {
            get { return _activeTransaction; }
            // Bindings are notified before Reset runs. Reset receives null here.
            set
            {
                _activeTransaction = value;
                RaisePropertyChanged("ActiveTransaction");
                Reset(null);
            }
        }

        public virtual bool ShowShareButton { get; set; }

        private ICommand _nextPanel;
        public ICommand NextPanel
        {
            get
            {
                if (_nextPanel == null)
                {
                    _nextPanel = new RelayCommand<object>(GoToNextPanel, AllowNextKeyPress);
                }
                return _nextPanel;
            }
        }

        /// <summary>
        /// Plain Next leaves the transaction flags untouched and only raises completion.
        /// </summary>
        protected virtual void GoToNextPanel(object o)
        {
            ControlComplete(ActiveTransaction, this);
        }
        
        public virtual bool AllowNextKeyPress(object o)
        {
            return true;
        }
        public virtual bool AllowPreviousKeyPress(object o)
        {
            return true;
        }

        protected virtual bool AllowShareCommand(object o)
        {
            return true;
        }

        private ICommand _sharePayment;
        public ICommand SharePayment
        {
            get
            {
                if (_sharePayment == null)
                {
                    _sharePayment = new RelayCommand<object>(ShareCommand, AllowShareCommand);
                }
                return _sharePayment;
            }
        }

        /// <summary>
        /// SharePaymentRequested is set before completion is raised, so the handler can tell a
        /// share request from a plain Next.
        /// </summary>
        protected virtual void ShareCommand(object o)
        {
            ActiveTransaction.SharePaymentRequested = true;
            GoToNextPanel(null);
        }

        private ICommand _previousPanel;
        public ICommand PreviousPanel
        {
            get
            {
                if (_previousPanel == null)
                {
                    _previousPanel = new RelayCommand<object>(GoToPreviousPanel, AllowPreviousKeyPress);
                }
                return _previousPanel;
            }
        }

        /// <summary>
        /// Previous uses the same ControlComplete callback as Next. The handler tells them apart by
        /// PreviousPanelRequested.
        /// </summary>
        protected virtual void GoToPreviousPanel(object o)
        {
            ActiveTransaction.PreviousPanelRequested = true;
            ControlComplete(ActiveTransaction, this);
        }

        /// <summary>
        /// Empty by default and called from the ActiveTransaction setter. Subclasses override it to
        /// clear panel state.
        /// </summary>
        public virtual void Reset(object o)
        {
        }
    }
}
