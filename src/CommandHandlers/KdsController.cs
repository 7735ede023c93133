/*
 * Supplies the two concrete KDS controller switch commands: one asks to make the backup controller
 * active and the other to restore the primary. Each answers IsSetBackupActive with a fixed flag.
 * In ValidateKdsStatus, each confirms the switch with the user and requires that the needed
 * service has a non-empty URL and answers a status query before returning Success.
 */
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.CommandHandlers
{
    internal class ActivateBackupKdsController : ActiveBackupRestorePrimaryKdsController
    {
        protected override bool IsSetBackupActive()
        {
            return true;
        }

        protected override CommandResult ValidateKdsStatus(DbKdsController controller)
        {
            if (controller == null)
                return new CommandResult(EErrorIds.NoKdsController);
            ITranslatableString confirm = new TranslatableFormatter(new TransTextString(EPromptsIds.AskBackupActivePrompt, OP.Text),
                controller.ObjectNumber, controller.Name);
            if (!OP.AskQuestion(confirm))
                return CommandResult.Cancelled;

            // The backup's service id and URL are checked only after the user confirms, so a
            // controller without a backup still shows the question first.
            if (!controller.BackupServiceID.Valid)
            {
                return new CommandResult(EErrorIds.KdsCtlrNoBackup);
            }

            string baseUrl = DS.GetServiceUrl(controller.BackupServiceID);
            if (string.IsNullOrEmpty(baseUrl))
            {
                return new CommandResult(EErrorIds.KdsCtlrNoBackup);
            }

            bool backupReady = false;
            // Only a failed status query stops the command; the flag filled in by the query is not
            // consulted here.
            CommandResult res = GetKdsBackupActiveStatus(baseUrl, ref backupReady);
            if (res.IsFailed)
            {
                return new CommandResult(EErrorIds.KdsCtlrCannotContact);
            }
            return CommandResult.Success;
        }
    }

    internal class RestorePrimaryKdsController : ActiveBackupRestorePrimaryKdsController
    {
        protected override bool IsSetBackupActive()
        {
            return false;
        }


        protected override CommandResult ValidateKdsStatus(DbKdsController controller)
        {
            if (controller == null)
                return new CommandResult(EErrorIds.NoKdsController);
            ITranslatableString confirm = new TranslatableFormatter(new TransTextString(EPromptsIds.AskBackupPrimaryPrompt, OP.Text),
                controller.ObjectNumber, controller.Name);
            if (!OP.AskQuestion(confirm))
                return CommandResult.Cancelled;

            if (!controller.ServiceID.Valid)
            {
                return new CommandResult(EErrorIds.BackupKdsCtlrNotOperating);
            }

            string baseUrl = DS.GetServiceUrl(controller.ServiceID);
            if (string.IsNullOrEmpty(baseUrl))
            {
                return new CommandResult(EErrorIds.BackupKdsCtlrNotOperating);
            }

            // The primary's status query starts from the controller's stored backup-active flag as
            // its initial value.
            bool primaryReady = controller.BackupIsActive;
            CommandResult res = GetKdsBackupActiveStatus(baseUrl, ref primaryReady);
            if (res.IsFailed)
            {
                return new CommandResult(EErrorIds.BackupKdsCtlrCannotContact);
            }

            string backupUri = null;
            // The backup counts as reachable only with a valid service id, a non-empty URL and a
            // successful status query; failing any of these leaves backupValid false.
            backupValid = controller.BackupServiceID.Valid;
            if (backupValid)
            {
                backupUri = DS.GetServiceUrl(controller.BackupServiceID);
                backupValid = !string.IsNullOrEmpty(backupUri);
            }

            bool backupActive = true;
            if (backupValid)
            {
                res = GetKdsBackupActiveStatus(backupUri, ref backupActive);
                backupValid = res.IsSuccess;
            }

            // When the backup cannot be reached the user must confirm a second time; declining
            // returns NoMessage rather than Cancelled.
            if (!backupValid && !OP.AskQuestion(EErrorIds.ConfirmAie1321))
            {
                return CommandResult.NoMessage;
            }
            return CommandResult.Success;
        }
    }
}
