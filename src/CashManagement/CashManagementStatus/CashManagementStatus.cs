/*
 * Builds the cash management balance table: one ReceptacleStatus row per receptacle summary in the
 * response, each holding a value per cash management class, followed by a total row. The
 * constructor loads the class list first. PopulateClassBalances then seeds each row with a zero
 * per class and adds the reported balances, so all rows list the same classes in class-list order.
 * HandleCommand only re-announces the row list on a dialog refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Elmetor.CashManagement;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops.CashManagement.CashManagementStatus
{
    /// <summary>
    /// Holds the cash management balances of all receptacles and their total.
    /// </summary>
    public class CashManagementStatus : INotifyPropertyChanged
    {
        /// <summary>
        /// Index into ClassList used by CurrentClass; it is not range-checked here, so an index
        /// outside the list makes CurrentClass throw.
        /// </summary>
        private int m_CurrentClassIndex;
        private decimal m_CashOnHand;
        private ReceptacleStatus m_TotalStatus;
        private ObservableCollection<ReceptacleStatus> m_ReceptacleStatusList = new ObservableCollection<ReceptacleStatus>();
        private List<DbCmItem> m_ClassList = new List<DbCmItem>();

        /// <summary>
        /// Builds the status from the receptacle status response.
        /// </summary>
        /// <param name="OP">Ops processor.</param>
        /// <param name="resp">Receptacle status response.</param>
        internal CashManagementStatus(OpsProcessor OP, CGwICMReceptacleStatusResp resp)
        {
            // Fills m_ClassList through the out parameter before any row is built, because
            // PopulateClassBalances seeds from it.
            ReceptacleHelper.GetAvailableCmClasses(OP, false, true, out m_ClassList, null, EErrorIds.NoCashManagementClasses);
            m_TotalStatus = new ReceptacleStatus(OP);
            m_TotalStatus.ReceptacleType = OP.GetOpsText(ETitlesIds.Total);
            if (resp != null && resp.mReceptacleSummaryList != null)
            {
                foreach (CGwICMReceptacleStatusSummary summary in resp.mReceptacleSummaryList)
                {
                    ReceptacleStatus status = new ReceptacleStatus(OP, summary);
                    PopulateClassBalances(OP, summary, ref status);
                    // Open sessions are summed over every receptacle, including those left out of
                    // the total balances.
                    m_TotalStatus.OpenSessions += status.OpenSessions;
                    m_ReceptacleStatusList.Add(status);
                }
            }
            // The total row is added last, and only when at least one receptacle was reported; a
            // null or empty response leaves the list empty.
            if (m_ReceptacleStatusList.Count > 0)
            {
                m_ReceptacleStatusList.Add(m_TotalStatus);
            }
        }

        /// <summary>
        /// Adds the class balances of a receptacle to the receptacle and to the total.
        /// </summary>
        private void PopulateClassBalances(OpsProcessor OP, CGwICMReceptacleStatusSummary summary, ref ReceptacleStatus recStatus)
        {
            // A new row has no values yet, so it gets a zero entry per class; the total row is
            // seeded the same way once, for the first receptacle.
            if (recStatus.ReceptacleStatusValueList.Count == 0)
            {
                foreach (DbCmItem item in m_ClassList)
                {
                    recStatus.AddClassValue((long)item.CmItemID, 0m, item.DecimalPlaces(OP.DataStore, (int)OP.CurrentWsRvcId), item.CurrencyObjNum);
                }
            }
            if (m_TotalStatus.ReceptacleStatusValueList.Count == 0)
            {
                foreach (DbCmItem item in m_ClassList)
                {
                    m_TotalStatus.AddClassValue((long)item.CmItemID, 0m, item.DecimalPlaces(OP.DataStore, (int)OP.CurrentWsRvcId), item.CurrencyObjNum);
                }
            }
            // Class summaries whose id is not in the class list are dropped, and balances of
            // receptacles with mReceptacleType 6 go only to their own row. Example: with classes 1
            // and 2, receptacle A reports 50 in class 1, giving A 50 and 0 and the total 50 and 0.
            // Receptacle B of type 6 then reports 20 in class 1, giving B 20 and 0 while the total
            // stays at 50.
            foreach (CGwICMReceptacleStatusClassSummary classSummary in summary.mClassSummaryList)
            {
                foreach (DbCmItem item in m_ClassList)
                {
                    if ((long)item.CmItemID == classSummary.mCmItemID)
                    {
                        recStatus.AddClassValue(classSummary.mCmItemID, classSummary.mBalance, item.DecimalPlaces(OP.DataStore, (int)OP.CurrentWsRvcId), item.CurrencyObjNum);
                        if (summary.mReceptacleType != 6)
                        {
                            m_TotalStatus.AddClassValue(classSummary.mCmItemID, classSummary.mBalance, item.DecimalPlaces(OP.DataStore, (int)OP.CurrentWsRvcId), item.CurrencyObjNum);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles a command sent to the status.
        /// </summary>
        /// <param name="command">Command to handle.</param>
        /// <returns>Result of command processing.</returns>
        public CommandResult HandleCommand(OpsCommand command)
        {
            // Raising PropertyChanged for ReceptacleStatusList makes bound views re-read the rows;
            // every command, refresh or not, returns Success.
            if (command.Command == OpsCommandType.DialogRefresh)
            {
                OnPropertyChanged("ReceptacleStatusList");
            }
            return CommandResult.Success;
        }

        public ObservableCollection<ReceptacleStatus> ReceptacleStatusList
        {
            get { return m_ReceptacleStatusList; }
            private set { m_ReceptacleStatusList = value; }
        }

        public List<DbCmItem> ClassList
        {
            get { return m_ClassList; }
            set { m_ClassList = value; }
        }

        public DbCmItem CurrentClass
        {
            get { return ClassList[m_CurrentClassIndex]; }
        }

        public int CurrentClassIndex
        {
            get { return m_CurrentClassIndex; }
            set { m_CurrentClassIndex = value; }
        }

        public decimal CashOnHand
        {
            get { return m_CashOnHand; }
            private set { m_CashOnHand = value; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
