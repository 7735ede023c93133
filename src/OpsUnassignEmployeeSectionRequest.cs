/*
 * Confirmation dialog for unassigning an employee from a section, using the
 * "TableManagementDialog.UnassignEmployeeSectionDialog" resource and holding only the section
 * name. Its re-implemented handler closes on OK or Cancel and sends any other command to
 * HandleCommonCommands. DialogResult records which button closed it.
 */
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops
{
    public class OpsUnassignEmployeeSectionRequest : OpsCustomRequest, ICommandProcessor
    {
        public bool DialogResult;
        public string SectionName;
        private TranslatedText _TranslatedText;

        public OpsUnassignEmployeeSectionRequest(TranslatedText tt)
            : base("TableManagementDialog.UnassignEmployeeSectionDialog", null, null, null)
        {
            this.RequestType = OpsRequestType.UnassignEmployeeSection;
            this.TemplateName = "Request.UnassignEmployeeSection";
            this._TranslatedText = tt;
        }

        public bool Yes { get; set; }

        #region ICommandProcessor meberes

        /// <summary>
        /// Empty, so the inherited Initialize and its DoInitialize hook are never called for this
        /// request.
        /// </summary>
        void ICommandProcessor.Initialize()
        {
        }

        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Every command first sets DialogResult to true; only Cancel turns it false.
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
                // OK also returns CommandResult.Cancelled, so DialogResult is the only signal that
                // tells OK from Cancel.
                ret = CommandResult.Cancelled;
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // The base OpsCustomRequest handling of keys, scans and swipes is bypassed; only
                // common commands are processed here.
                HandleCommonCommands(command);
            }

            return ret;
        }
        
        #endregion
    }
}
