/*
 * Describes the currency-conversion dialog, which shows an amount in both the base and a foreign
 * currency. The constructor fixes the request type, resource and template. The title falls back to
 * an empty string, while the prompt and the two currency names are read straight from their
 * translatable texts. Both amounts arrive from the caller as formatted strings. On OK the dialog
 * closes; timer and extensibility-app commands are ignored, any other command goes to the shared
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
    /// Class representing a Currency Conversion operator request
    /// </summary>
    public class OpsCurrencyConversionRequest : OpsRequest, ICommandProcessor
    {
        // Translatable strings
        public ITranslatableString TranslatableTitle; // The dialog window title
        /// <summary>
        /// The getters for this text and the two currency names have no null check, so all three
        /// must be set before the dialog binds to them.
        /// </summary>
        public ITranslatableString TranslatablePrompt;
        public ITranslatableString TranslatableBaseCurrencyName;
        public ITranslatableString TranslatableForeignCurrencyName;

        public OpsCurrencyConversionRequest()
        {
            // Request type, resource and template are all specific to conversion, unlike the
            // change-due dialogs that share one template.
            RequestType = OpsRequestType.CurrencyConversion;
            ResourceName = "CurrencyConversionDialog";
            TemplateName = "Request.CurrencyConversion";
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

        public string Prompt
        {
            get { return TranslatablePrompt.GetString(LanguageId); }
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
        /// Preformatted strings set by the caller; the conversion itself is not performed in this
        /// class.
        /// </summary>
        public string ForeignAmountString { get; set; }
        public string BaseAmountString { get; set; }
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
                // Cancel has no branch of its own here, so it reaches the shared handler with any
                // other unlisted command.
                HandleCommonCommands(command);
            }

            // Returns Success on every path, so callers cannot learn from the result how the
            // dialog ended.
            return CommandResult.Success;
        }
    }
        #endregion
}
