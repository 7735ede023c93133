/*
 * Describes the dialog that shows change due in both base and foreign currency. The constructor
 * fixes the request type, the resource and the template; the template name is the one the plain
 * change-due request also uses. The title falls back to an empty string when unset, while the four
 * other prompt and currency-name getters read their texts directly. The caller supplies the base
 * and foreign amounts as ready-made strings. ProcessCommand closes the dialog on OK and ignores
 * timer and extensibility-app commands; anything else, Cancel included, goes to the shared
 * handler, and the result is always Success.
 */
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;
using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Change Due in foreign currency operator request
    /// </summary>
    public class OpsChangeDueCurrencyRequest : OpsRequest, ICommandProcessor
    {
        // Translatable strings
        public ITranslatableString TranslatableTitle; // The dialog window title
        /// <summary>
        /// The getters for this text and the next three dereference the field with no null check,
        /// so each must be assigned before the dialog reads the matching property.
        /// </summary>
        public ITranslatableString TranslatableChangeDuePrompt;
        public ITranslatableString TranslatableChangeValuePrompt;
        public ITranslatableString TranslatableBaseCurrencyName;
        public ITranslatableString TranslatableForeignCurrencyName;

        public OpsChangeDueCurrencyRequest()
        {
            // Its own request type, paired with a currency-specific resource but the shared
            // Request.ChangeDue template.
            RequestType = OpsRequestType.ChangeDueCurrency;
            ResourceName = "ChangeDueCurrencyDialog";
            TemplateName = "Request.ChangeDue";
        }

        #region Properties
        /// <summary>
        /// The dialog window title
        /// </summary>
        public string Title
        {
            get
            {
                if (TranslatableTitle != null)
                    return TranslatableTitle.GetString(LanguageId);
                return "";
            }
        }

        public string ChangeDuePrompt
        {
            // Resolved on every read using the current LanguageId, so a language change is seen on
            // the next binding refresh.
            get { return TranslatableChangeDuePrompt.GetString(LanguageId); }
        }

        public string ChangeValuePrompt
        {
            get { return TranslatableChangeValuePrompt.GetString(LanguageId); }
        }

        public string BaseCurrencyName
        {
            get { return TranslatableBaseCurrencyName.GetString(LanguageId); }
        }

        public string ForeignCurrencyName
        {
            get { return TranslatableForeignCurrencyName.GetString(LanguageId); }
        }

        /// <summary>
        /// Both amounts are preformatted text; no conversion between the currencies happens in this
        /// class.
        /// </summary>
        public string BaseAmountString { get; set; }
        public string ForeignAmountString { get; set; }
        public int CashDrawerNumber { get; set; }
        #endregion
        #region ICommandProcessor Implementation

        /// <summary>Initializes the Extensibility command processor instance</summary>
        void ICommandProcessor.Initialize()
        {
        }

        /// <summary>Shuts down the Extensibility command processor</summary>
        void ICommandProcessor.Shutdown()
        {
        }

        /// <summary>
        /// Processes an incoming command.
        /// </summary>
        /// <param name="command">Command to process.</param>
        /// <returns>Command process attempt result.</returns>  
        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Determine the command type
            if (command.Command == OpsCommandType.DialogOk)
            {
                // close the dialog
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.Timer)
            {
                // Do nothing
            }
            else if (command.Command == OpsCommandType.RunExtensibilityApp ||
            command.Command == OpsCommandType.RunExtensibilityAppFromFile)
            {
                // do nothing        
            }
            else
            {
                // There is no Cancel branch here, so Cancel is left to the shared handler along
                // with any other unlisted command.
                HandleCommonCommands(command);
            }

            // Gives no OK or cancel flag; closing on OK is the only outcome this class records
            // itself.
            return CommandResult.Success;
        }
    }
        #endregion
}
