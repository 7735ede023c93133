/*
 * Dialog request for the "TableManagementDialog.AssignEmployeeSectionDialog" screen, carrying a
 * section name, the current employee and an id-to-name employee list. Its own command handler
 * replaces the one inherited from OpsCustomRequest: OK and Cancel close the request, and every
 * other command goes to HandleCommonCommands. The outcome is recorded only in DialogResult.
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
    public class OpsAssignEmployeeSectionRequest : OpsCustomRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionName;
        public string CurrentEmployee;
        /// <summary>
        /// Employee names keyed by a long id. It starts empty, and nothing here fills it.
        /// </summary>
        public Dictionary<long, string> EmployeeList = new Dictionary<long, string>();
        private TranslatedText _TranslatedText;

        public OpsAssignEmployeeSectionRequest(TranslatedText tt)
            : base("TableManagementDialog.AssignEmployeeSectionDialog", null, null, null)
        {
            this.RequestType = OpsRequestType.AssignEmployeeSection;
            this.TemplateName = "Request.AssignEmployeeSection";
            this._TranslatedText = tt;
        }

        public bool Yes { get; set; }
        public string SelectedEmployee { get; set; }

        #region ICommandProcessor meberes

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // DialogResult is reset to true on every command, so only the command that closes the
            // dialog decides its final value.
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
                // OK returns CommandResult.Cancelled, the same as Cancel, so DialogResult is the
                // only thing that tells the two apart.
                ret = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Because this explicit implementation replaces the base ProcessCommand, the base
                // class's keyboard, scanner and mag-card handling never runs for this request.
                HandleCommonCommands(command);
            }

            return ret;
        }

        #endregion
    }
}
