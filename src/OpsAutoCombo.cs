/*
 * Defines a name/amount pair type and the dialog request for an auto combo offer. The request's
 * constructor fixes its request type, resource and template names, and its string properties turn
 * translatable texts into the current language, giving an empty string when a text was never
 * assigned. ItList, SavingsAmount and ComboMealNameAndPrice carry display data that callers fill
 * in. ProcessCommand records OK as Yes = true and Cancel as Yes = false, closing the request in
 * both cases. Every other command goes to the shared handler, and the result is always Success.
 */
using System.Windows;
using System.Collections.Generic;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// Holds one display row as two plain strings; the amount is kept as text and never parsed or
    /// checked here.
    /// </summary>
    public class ListItems
    {
        string Name;
        string Amount;

        public ListItems(string name, string amount)
        {
            Name = name;
            Amount = amount;
        }

        public string ItemName
        {
            set
            {
                Name = value;
            }
            get
            {
                return Name;
            }
        }

        public string ItemAmount
        {
            set
            {
                Amount = value;
            }
            get
            {
                return Amount;
            }
        }
    }
    /// <summary>
    /// Class representing an auto combo operator request
    /// </summary>
    public class OpsAutoComboRequest : OpsRequest, ICommandProcessor
    {
        // Translatable strings
        public ITranslatableString TranslatableTitle; // The dialog window title
        public ITranslatableString TranslatablePrompt;
        public ITranslatableString TranslatableSavings;
        /// <summary>
        /// Starts empty and is exposed as a public list, so callers add the rows the dialog shows.
        /// </summary>
        public List<ListItems> ItList = new List<ListItems>();

        public OpsAutoComboRequest()
        {
            RequestType = OpsRequestType.AutoCombo;
            ResourceName = "AutoComboDialog";
            TemplateName = "Request.AutoCombo";
        }

        #region Properties
        /// <summary>
        /// The dialog window title
        /// </summary>
        public string Title
        {
            get
            {
                // A null text yields an empty string instead of a null reference, so the dialog
                // can always bind to Title; Prompt and Savings follow the same rule.
                if (TranslatableTitle != null)
                    return TranslatableTitle.GetString(LanguageId);
                return "";
            }
        }

        public string Prompt
        {
            get
            {
                if (TranslatablePrompt != null)
                    return TranslatablePrompt.GetString(LanguageId);
                return "";
            }
        }

        public string Savings
        {
            get
            {
                if (TranslatableSavings != null)
                    return TranslatableSavings.GetString(LanguageId);
                return "";
            }
        }

        /// <summary>
        /// Already-formatted text supplied by the caller; nothing here computes it from ItList.
        /// </summary>
        public string SavingsAmount { get; set; }


        /// <summary>
        /// Stays false, the bool default, until an OK command arrives, so a request closed by any
        /// other route reads as declined.
        /// </summary>
        public bool Yes { get; set; }

        /// <summary>
        /// Set by callers, not by ProcessCommand; it is null until assigned.
        /// </summary>
        public ListItems ComboMealNameAndPrice { get; set; }

        #endregion //Properties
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
                // Recorded before the close call so the operator's choice is already in place when
                // the request is closed.
                Yes = true;
                // close the dialog
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                Yes = false;
                // close the dialog
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Anything other than OK or Cancel leaves Yes and the dialog as they are.
                HandleCommonCommands(command);
            }

            // Cancel also returns Success, so callers must read Yes, not this result, to tell the
            // two apart.
            return CommandResult.Success;
        }

        #endregion //ICommandProcessor Implementation
    }
}
