/*
 * Lets the operator choose which order devices each workstation routing group sends to, and keeps
 * all edits in the loaded workstation records until save. Init loads every workstation, selects
 * this one and snapshots every routing group's mask into m_Original. Choosing a workstation
 * rebuilds the routing-group lookup, and choosing a routing group rebuilds the order-device lookup
 * from that group's mask. Each change to the device selection is written straight into the
 * selected record's OrderDeviceBitMask, so HaveUnsavedChanges and Update both compare every record
 * against the snapshot. Save posts only the masks that differ.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.Ops.Input;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.Operations.EditRoutingGroups
{
    /// <summary>
    /// Edits routing-group order device masks for every workstation in memory and posts only the
    /// groups whose mask differs from the snapshot taken at load or at the last save that posted
    /// every change.
    /// </summary>
    class EditRoutingGroups : BaseOperations
    {
        /// <summary>
        /// Built by GetWorkstations; each entry's Tag is the DbWorkstation whose RoutingGroups
        /// records carry the masks being edited.
        /// </summary>
        private Lookup m_Workstations;
        /// <summary>
        /// Position in m_Workstations, or -1 when this workstation is not among those read.
        /// </summary>
        private int m_CurrentWorkstation;
        /// <summary>
        /// Rebuilt on each workstation change; each entry's Tag is the DbWorkstationRoutingGroup
        /// record, not the DbRoutingGroup that supplies its name and number.
        /// </summary>
        private Lookup m_RoutingGroups;
        private int m_CurrentRoutingGroup;
        private LookupEligible m_OrderDevices;
        /// <summary>
        /// Record of the selected routing group, into whose OrderDeviceBitMask selection edits are
        /// written; null when no group is selected.
        /// </summary>
        private DbWorkstationRoutingGroup m_PreviousRoutingGroup;
        /// <summary>
        /// Last comma-separated selection read or set, which the setter compares against to tell a
        /// real change from a repeat.
        /// </summary>
        private string m_SelectedOrderDevices = string.Empty;
        /// <summary>
        /// Masks keyed by WkstnRoutingGroupID across all workstations; HaveUnsavedChanges and
        /// Update read it through the indexer, so every loaded group's ID must be present.
        /// </summary>
        private Dictionary<int, string> m_Original = new Dictionary<int, string>();

        public override string SystemTemplate => "Operations.EditRoutingGroups";

        public override string Title => this.OP.Text.GetString(OpsText.EEditRoutingGroupsIds.TITLE);

        public override void Init()
        {
            // Selecting the workstation loads its groups and the first group's devices before the
            // snapshot exists, so on this first load UpdateOrderDevices finds no snapshot entry
            // and marks nothing Visible.
            this.CurrentWorkstation = this.GetWorkstations();
            this.UpdateOriginalValues();
        }

        private int GetWorkstations()
        {
            int index = 0;
            // Stays -1 when no workstation matches this one, and then no workstation is selected.
            int currentIndex = -1;
            this.m_Workstations = new Lookup();
            foreach (DbWorkstation workstation in this.OP.DataStore.ReadAllWorkstations())
            {
                this.m_Workstations.Add(workstation.WorkstationID.Value, workstation.ServiceHostName.GetText(this.OP.CurrentLangId), workstation.ObjectNumber, workstation);
                if (workstation.WorkstationID.Value == this.OP.TransactionState.UwsDef.WorkstationID.Value)
                {
                    currentIndex = index;
                }
                index++;
            }
            this.OnPropertyChanged("Workstations");
            return currentIndex;
        }

        public override CommandResult HandleCommand(OpsCommand command)
        {
            if (command.Command == OpsCommandType.Close)
            {
                // Declining the prompt keeps the page open with its edits intact.
                if (this.HaveUnsavedChanges && !this.OP.AskQuestion("There are unsaved changes. Are you sure you want to close?"))
                {
                    return CommandResult.Success;
                }
                this.Close();
            }
            else if (command.Command == OpsCommandType.Save)
            {
                if (!this.HaveUnsavedChanges)
                {
                    this.OP.ShowErrorNoTranslation("No unsaved changes detected.");
                    return CommandResult.Success;
                }
                if (this.Update())
                {
                    this.OP.ShowMessage("Changes saved.");
                    // The snapshot is refreshed only when every change posted, so masks that did
                    // not post still count as unsaved.
                    this.UpdateOriginalValues();
                }
                // Raised after either outcome so the view rereads the flag against the current
                // snapshot.
                this.OnPropertyChanged("HaveUnsavedChanges");
            }

            return CommandResult.Success;
        }

        public Lookup Workstations => this.m_Workstations;

        public Lookup RoutingGroups => this.m_RoutingGroups;

        public LookupEligible OrderDevices => this.m_OrderDevices;

        public int CurrentWorkstation
        {
            get { return this.m_CurrentWorkstation; }
            set
            {
                this.m_CurrentWorkstation = value;
                // A negative index leaves the routing-group lookup and selection as they were.
                if (this.m_CurrentWorkstation >= 0)
                {
                    DbWorkstation workstation = this.Workstations[this.m_CurrentWorkstation].Tag as DbWorkstation;
                    this.m_RoutingGroups = new Lookup();
                    foreach (DbWorkstationRoutingGroup workstationRoutingGroup in workstation.RoutingGroups)
                    {
                        // The workstation's routing group holds only an object number, so the name
                        // and ID are resolved in the revenue center given by CurrentWsRvcId.
                        DbRoutingGroup routingGroup = this.DS.ReadRoutingGroupByNum(this.OP.CurrentWsRvcId.Value, workstationRoutingGroup.RoutingGroupObjNum);
                        this.m_RoutingGroups.Add(routingGroup.RoutingGroupID.Value, routingGroup.Name.GetText(this.OP.CurrentLangId), routingGroup.ObjectNumber, workstationRoutingGroup);
                    }
                    this.OnPropertyChanged("RoutingGroups");
                    // Selects the first group, or -1 when there is none; the CurrentRoutingGroup
                    // setter then rebuilds the device list.
                    this.CurrentRoutingGroup = this.m_RoutingGroups.Count > 0 ? 0 : -1;
                }
            }
        }

        public int CurrentRoutingGroup
        {
            get
            {
                // Reports -1 for an empty list even if the stored index is left over from another
                // workstation.
                if (this.m_RoutingGroups.Count <= 0)
                {
                    return -1;
                }
                return this.m_CurrentRoutingGroup;
            }
            set
            {
                if (this.m_RoutingGroups.Count == 0 || value < 0)
                {
                    this.m_CurrentRoutingGroup = -1;
                    this.m_PreviousRoutingGroup = null;
                }
                else
                {
                    this.m_CurrentRoutingGroup = value;
                    this.m_PreviousRoutingGroup = this.m_RoutingGroups[this.m_CurrentRoutingGroup].Tag as DbWorkstationRoutingGroup;
                }
                this.OnPropertyChanged("CurrentRoutingGroup");
                // Runs in both branches, so clearing the selection also empties the device list.
                this.UpdateOrderDevices();
            }
        }

        private void UpdateOrderDevices()
        {
            this.m_OrderDevices = new LookupEligible();
            if (this.m_CurrentRoutingGroup < 0 || this.m_PreviousRoutingGroup == null)
            {
                this.OnPropertyChanged("OrderDevices");
                this.OnPropertyChanged("SelectedOrderDevices");
                return;
            }

            foreach (DbOrderDevice orderDevice in this.DS.ReadOrderDevices(this.OP.CurrentWsRvcId.Value).Values)
            {
                this.m_OrderDevices.Add(orderDevice.OrderDeviceID.Value, orderDevice.Header.GetText(this.OP.CurrentLangId), (int)orderDevice.OrdDvcIndex, orderDevice, orderDevice.PrimaryID > 0);
            }

            // Devices set in the snapshot mask are marked Visible, OrdDvcIndex being a 1-based
            // position: with snapshot "0101", indexes 2 and 4 qualify, and index 5 fails the
            // length check.
            if (this.m_Original != null && this.m_Original.ContainsKey(this.m_PreviousRoutingGroup.WkstnRoutingGroupID.Value))
            {
                string originalMask = this.m_Original[this.m_PreviousRoutingGroup.WkstnRoutingGroupID.Value];
                foreach (LookupEntryEligible entry in this.m_OrderDevices)
                {
                    if (originalMask.Length > entry.ObjectNumber - 1 && originalMask[entry.ObjectNumber - 1] == '1')
                    {
                        entry.Visible = true;
                    }
                }
            }

            this.OnPropertyChanged("OrderDevices");
            // The record's current mask, not the snapshot, decides which devices start active; it
            // passes through the SelectedOrderDevices setter as an index list.
            string selectedIndexes = StringUtils.OptionBitStringToIndexesString(this.m_PreviousRoutingGroup.OrderDeviceBitMask, ',');
            this.SelectedOrderDevices = selectedIndexes;
        }

        public string SelectedOrderDevices
        {
            get
            {
                // Lists the 0-based lookup positions of active entries, so active first and third
                // entries give "0,2"; the result also replaces the cached selection.
                StringBuilder selected = new StringBuilder();
                int index = 0;
                foreach (LookupEntryEligible entry in this.m_OrderDevices)
                {
                    if (entry.Active == true)
                    {
                        if (selected.Length > 0)
                        {
                            selected.Append(',');
                        }
                        selected.Append(index.ToString());
                    }
                    index++;
                }
                this.m_SelectedOrderDevices = selected.ToString();
                return this.m_SelectedOrderDevices;
            }
            set
            {
                // Indexes are positions in m_OrderDevices, not order device numbers, and are
                // turned into a bit string using the device count.
                string activeBits = StringUtils.IndexesStringToOptionBitString(value, ',', this.m_OrderDevices.Count);
                // Only a changed value writes the bits into the selected record and raises
                // notifications; an unchanged value still reapplies the bits to the entries.
                if (value != this.m_SelectedOrderDevices)
                {
                    this.m_OrderDevices.SetActiveBits(activeBits);
                    this.ReadCurrentOrderMask();
                    this.m_SelectedOrderDevices = value;
                    this.OnPropertyChanged("SelectedOrderDevices");
                    this.OnPropertyChanged("HaveUnsavedChanges");
                    return;
                }
                this.m_OrderDevices.SetActiveBits(activeBits);
            }
        }

        private void ReadCurrentOrderMask()
        {
            // This copy is how edits reach the records that HaveUnsavedChanges and Update scan.
            if (this.m_PreviousRoutingGroup != null)
            {
                this.m_PreviousRoutingGroup.OrderDeviceBitMask = this.OrderDevices.GetActiveBits();
            }
        }

        private void UpdateOriginalValues()
        {
            // Overwrites the entry for every group of every loaded workstation, making all current
            // masks the new baseline.
            foreach (LookupEntry entry in this.m_Workstations)
            {
                foreach (DbWorkstationRoutingGroup routingGroup in (entry.Tag as DbWorkstation).RoutingGroups)
                {
                    this.m_Original[routingGroup.WkstnRoutingGroupID.Value] = routingGroup.OrderDeviceBitMask;
                }
            }
        }

        public bool HaveUnsavedChanges
        {
            get
            {
                // Syncs the selected group first so an edit not yet written back still counts.
                this.ReadCurrentOrderMask();
                foreach (LookupEntry entry in this.m_Workstations)
                {
                    foreach (DbWorkstationRoutingGroup routingGroup in (entry.Tag as DbWorkstation).RoutingGroups)
                    {
                        if (!routingGroup.OrderDeviceBitMask.Equals(this.m_Original[routingGroup.WkstnRoutingGroupID.Value]))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
            set
            {
            }
        }

        private bool Update()
        {
            // Walks every workstation, because edits made before switching workstation stay in
            // those records.
            foreach (LookupEntry entry in this.m_Workstations)
            {
                DbWorkstation workstation = entry.Tag as DbWorkstation;
                foreach (DbWorkstationRoutingGroup routingGroup in workstation.RoutingGroups)
                {
                    if (!routingGroup.OrderDeviceBitMask.Equals(this.m_Original[routingGroup.WkstnRoutingGroupID.Value]))
                    {
                        CGwUpdateWsRoutingGroupReq request = new CGwUpdateWsRoutingGroupReq();
                        // The request names both the workstation doing the edit and the
                        // workstation that owns the routing group.
                        request.mRequestingWorkstationID = this.OP.TransactionState.UwsDef.WorkstationID.Value;
                        request.mRequestingEmployeeID = this.OP.TransactionState.EmployeeId.Value;
                        request.mRoutingGroupId = routingGroup.WkstnRoutingGroupID.Value;
                        request.mWorkstationID = workstation.WorkstationID.Value;
                        request.mRoutingGroupObjNum = routingGroup.RoutingGroupObjNum;
                        request.mOrderDeviceBitMask = routingGroup.OrderDeviceBitMask;

                        CommandResult result = Posting.Update.UpdateWsRoutingGroup(this.OP, request);
                        // Routing-group data is reloaded after every post, whether or not it
                        // succeeded.
                        DbWorkstationRoutingGroup.ReloadFile(this.DS);
                        // The first failure ends the save: later changed groups are not posted and
                        // no refresh is sent.
                        if (result.IsFailed)
                        {
                            this.OP.ShowError(result);
                            return false;
                        }
                    }
                }
            }

            // Sent once, only after every changed group has posted.
            this.OP.SendRefreshDatabaseToWorkstations("WORKSTATION_ROUTING_GROUP");
            return true;
        }
    }
}
