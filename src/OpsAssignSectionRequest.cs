/*
 * Dialog request for assigning a section through the "TableManagementDialog.AssignSectionDialog"
 * resource. It holds lookup tables for unassigned sections, dining tables and employees, along
 * with properties for the chosen section, employee and tables. Initialize, Shutdown and
 * ProcessCommand are all re-implemented. As a result, the base initialization hook is skipped, and
 * only OK, Cancel and common commands are handled.
 */
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops
{
    public class OpsAssignSectionRequest : OpsCustomRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionLayoutName;
        /// <summary>
        /// Unassigned section names keyed by SectionID; created empty for the caller to fill.
        /// </summary>
        public Dictionary<SectionID, string> UnassignedSectionList = new Dictionary<SectionID, string>();
        /// <summary>
        /// Dining table names keyed by an int number.
        /// </summary>
        public Dictionary<int, string> DiningTableList = new Dictionary<int, string>();
        public Dictionary<long, string> EmployeeList = new Dictionary<long, string>();
        private TranslatedText _TranslatedText;

        public OpsAssignSectionRequest(TranslatedText tt)
            : base("TableManagementDialog.AssignSectionDialog", null, null, null)
        {
            this.RequestType = OpsRequestType.AssignSection;
            this.TemplateName = "Request.AssignSection";
            this._TranslatedText = tt;
        }

        public bool Yes { get; set; }
        public string SelectedUnassignedSection { get; set; }
        public string SelectedEmployee { get; set; }
        /// <summary>
        /// Unlike the dictionaries, this property is not created here, so it stays null until it is
        /// assigned.
        /// </summary>
        public List<string> SelectedDiningTables { get; set; }

        #region ICommandProcessor meberes

        /// <summary>
        /// Because this method is empty and replaces the base mapping, OpsCustomRequest's
        /// Initialize and its DoInitialize hook never run for this request.
        /// </summary>
        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // DialogResult starts out true on every call; only the Cancel branch sets it to false.
            DialogResult = true;
            CommandResult ret = CommandResult.Success;

            if (command.Command == OpsCommandType.DialogCancel)
            {
                DialogResult = false;
                ret = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                DialogResult = true;
                // OK returns CommandResult.Cancelled just as Cancel does, so callers have to read
                // DialogResult.
                ret = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Any command other than OK or Cancel goes to HandleCommonCommands, and the dialog
                // stays open.
                HandleCommonCommands(command);
            }

            return ret;
        }
        
        #endregion
    }
}
