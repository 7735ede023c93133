/*
 * Shows receptacle status from the cash management service and lets the user step through
 * receptacle classes. The constructor and the DialogRefresh command both call Update. Update sends
 * a get-receptacle request through ReceptacleHelper, stores the helper's return in Result, and
 * wraps the response in a new CashManagementStatus. Assigning that status through the property
 * resets the Next and Previous flags. DialogNext and DialogPrev move CurrentClassIndex through the
 * class list and keep both flags in step. Print builds print data from the same status, and OK
 * closes the request.
 */
using System;
using System.Collections.Generic;
using Elmetor.Ops.CashManagement;
using Elmetor.Ops.CashManagement.CashManagementStatus;
using Elmetor.CashManagement;
using Elmetor.LES.EGateway;
using System.Linq;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.Ops
{
    /// <summary>
    /// Represents a request to show the list of receptacles
    /// </summary>
    public class OpsReceptacleStatusRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// Holds the outcome of the most recent Update, not of commands. ProcessCommand returns its
        /// own value.
        /// </summary>
        public CommandResult Result { get; set; }

        /// <summary>
        /// Half the window width, truncated toward zero. For example, 1025 gives 512.
        /// </summary>
        public int MinWidth { get { return (int)(OpsContext.WindowWidth * .5f); } }

        private CashManagementStatus m_CashManagementStatus;
        /// <summary>
        /// The setter of CashManagementStatus and the navigation commands write these backing
        /// fields directly. The public setters below raise no change notification.
        /// </summary>
        private bool m_nextEnabled;
        private bool m_previousEnabled;
        
        /// <summary>
        /// Starts as "Black". Only the private setter can change it, and nothing in this class
        /// calls that setter.
        /// </summary>
        private string m_OperationTextColor = "Black";

        public OpsReceptacleStatusRequest(OpsContext opsContext)
        {
            // Must be set before Update runs, because Update reads OpsContext.OpsProcessor.
            OpsContext = opsContext;
            Result = CommandResult.Success;

            RequestType = OpsRequestType.ReceptacleStatusRequest;
            TemplateName = "Request.ReceptacleStatusRequest";
            ResourceName = "CashMangementReceptacleStatus";

            Update();
        }


        /// <summary>
        /// Gets the receptacle list.
        /// </summary>
        public CashManagementStatus CashManagementStatus
        {
            get
            {
                return m_CashManagementStatus;
            }
            private set
            {
                m_CashManagementStatus = value;
                // A newly loaded status always starts with Previous disabled. Next is enabled only
                // when the current index is before the last class. For example, index 0 with 3
                // classes enables Next. With an empty class list, Count() - 1 is -1, so Next is
                // disabled.
                m_previousEnabled = false;
                m_nextEnabled = m_CashManagementStatus.CurrentClassIndex < m_CashManagementStatus.ClassList.Count() - 1;
                OnPropertyChanged("CashManagementStatus");
            }
        }

        public void Initialize()
        {
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can move 
        /// to the next receptacle class.
        /// </summary>
        public bool NextEnabled
        {
            get { return m_nextEnabled; }
            // Stores only when the value changes, and raises no notification. The view learns of
            // flag changes only through the CashManagementStatus notification.
            set
            {
                if (m_nextEnabled != value)
                {
                    m_nextEnabled = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the user can move 
        /// to the previous receptacle class.
        /// </summary>
        public bool PreviousEnabled
        {
            get { return m_previousEnabled; }
            set
            {
                if (m_previousEnabled != value)
                {
                    m_previousEnabled = value;
                }
            }
        }

        #region ICommandProcessor Members
        /// <summary>
        /// process the ops command
        /// </summary>
        /// <param name="command">The command.</param>
        public CommandResult ProcessCommand(OpsCommand command)
        {
            // A null command is the only case that returns Failure. Every other command returns
            // Success, whatever it did.
            if (command == null)
            {
                return CommandResult.Failure;
            }

            switch (command.Command)
            {
                case OpsCommandType.DialogOk:
                    OpsContext.CloseCurrentRequest();
                    break;

                case OpsCommandType.DialogRefresh:
                    Update();
                    break;

                case OpsCommandType.Print:
                    Print();
                    break;

                // Moving forward refreshes the Next flag and enables Previous.
                case OpsCommandType.DialogNext:  // Moves highlite to next class
                    // Example with 3 classes: index 1 moves to 2, Next becomes false and Previous
                    // becomes true. At the last class the command does nothing.
                    if (m_CashManagementStatus.CurrentClassIndex < m_CashManagementStatus.ClassList.Count()-1)
                    {
                        m_CashManagementStatus.CurrentClassIndex++;
                        m_nextEnabled = m_CashManagementStatus.CurrentClassIndex < m_CashManagementStatus.ClassList.Count() - 1;
                        m_previousEnabled = true;
                        OnPropertyChanged("CashManagementStatus");
                    }

                    break;

                // Moving back refreshes the Previous flag and enables Next.
                case OpsCommandType.DialogPrev:
                    // Example: index 1 moves to 0, Previous becomes false and Next becomes true.
                    // At index 0 the command does nothing.
                    if (m_CashManagementStatus.CurrentClassIndex > 0)
                    {
                        m_CashManagementStatus.CurrentClassIndex--;
                        m_previousEnabled = m_CashManagementStatus.CurrentClassIndex > 0;
                        m_nextEnabled = true;
                        OnPropertyChanged("CashManagementStatus");
                    }
                    break;
            }

            return CommandResult.Success;
        }

        #endregion


        /// <summary>
        /// Normal printing 
        /// </summary>
        private void Print()
        {
            // The print header data takes the signed-in employee, the current local time and the
            // cash on hand from the current status.
            PosCore.Printing.ReceptacleStatusData printData = new PosCore.Printing.ReceptacleStatusData(
                    OpsContext.OpsProcessor.EmplSession.Employee,
                    System.DateTime.Now,
                    CashManagementStatus.CashOnHand);

            printData.ClassList = CashManagementStatus.ClassList;

            foreach (var rs in CashManagementStatus.ReceptacleStatusList)
            {
                var summaryValueList = new List<PosCore.Printing.ReceptacleStatusSummaryValue>();

                foreach (var value in rs.ReceptacleStatusValueList)
                {
                    // Class values of zero are left out of each receptacle's summary. The
                    // receptacle is still added, even when every one of its values is zero.
                    if (value.ClassValue != 0)
                    {
                        summaryValueList.Add(new PosCore.Printing.ReceptacleStatusSummaryValue(
                            value.ClassID,
                            value.FormattedClassValue,
                            value.CurrencySymbol,
                            value.SymbolAfter));
                    }
                }

                printData.ReceptacleSummaryList.Add(
                    new PosCore.Printing.ReceptacleStatusSummary(
                    rs.ReceptacleType, rs.OpenSessions, summaryValueList));
            }

            // The header reads DateTime.Now a second time, so its time can differ slightly from
            // the time in the print data.
            var headerData = new PosCore.Printing.ECMHeaderData();
            headerData.Employee = OpsContext.OpsProcessor.EmplSession.Employee;
            headerData.LocalPrintTime = System.DateTime.Now;

            PosCore.Printing.ReceptacleStatusPrinting.Print(OpsContext.OpsProcessor.CheckSession, headerData, printData);
        }

        /// <summary>
        /// Reads the current receptacle status from the cash management service.
        /// </summary>
        private void Update()
        {
            var cgw_Request = new CGwCMGetReceptacleReq();
            var cgw_Response = new CGwICMReceptacleStatusResp();
            // The response's return code is passed by reference to the helper. The status below is
            // built from the response whatever Result turns out to be.
            Result = ReceptacleHelper.ReadFromCmServiceDatabase(OpsContext.OpsProcessor, EMsgTypes.eTcpCashMgmtGetReceptacleReq,
                cgw_Request, cgw_Response, ref cgw_Response.mReturnCode);
            // Assigning through the property, not the field, resets the navigation flags and
            // notifies the view.
            CashManagementStatus = new CashManagementStatus(OpsContext.OpsProcessor, cgw_Response);
        }

        /// <summary>
        /// Gets or sets the color of the current operation text.
        /// </summary>
        /// <value>
        /// The color of the current operation text.
        /// </value>
        public string CurrentOperationTextColor
        {
            get { return m_OperationTextColor; }
            private set
            {
                m_OperationTextColor = value;
                OnPropertyChanged("CurrentOperationTextColor");
            }
        }   
    }
}
