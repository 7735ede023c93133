/*
 * Dialog request for unassigning a section, using the
 * "TableManagementDialog.UnassignSectionDialog" resource. It holds the layout name, a
 * SectionID-to-name table of assigned sections, and the chosen section. The handler is
 * re-implemented, so OK or Cancel closes the request, other commands go to HandleCommonCommands,
 * and the base initialization is skipped.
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
    public class OpsUnassignSectionRequest : OpsCustomRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionLayoutName;
        /// <summary>
        /// Assigned section names keyed by SectionID. It starts empty, and nothing in this class
        /// fills it.
        /// </summary>
        public Dictionary<SectionID, string> AssignedSectionList = new Dictionary<SectionID, string>();
        private TranslatedText _TranslatedText;

        public OpsUnassignSectionRequest(TranslatedText tt)
            : base("TableManagementDialog.UnassignSectionDialog", null, null, null)
        {
            this.RequestType = OpsRequestType.UnassignSection;
            this.TemplateName = "Request.UnassignSection";
            this._TranslatedText = tt;
        }

        public bool Yes { get; set; }
        public string SelectedAssignedSection { get; set; }

        #region ICommandProcessor meberes

        /// <summary>
        /// An empty re-implementation that keeps OpsCustomRequest's DoInitialize hook from running.
        /// </summary>
        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // DialogResult is set to true up front, so every command except Cancel leaves it true.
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
                // Both closing branches return CommandResult.Cancelled; DialogResult carries the
                // difference.
                ret = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Commands other than OK and Cancel go only to HandleCommonCommands; the base
                // handler's typing and scanning support is not reached.
                HandleCommonCommands(command);
            }

            return ret;
        }
        
        #endregion
    }
}
