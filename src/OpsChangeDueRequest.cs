/*
 * Describes the change-due dialog shown after a payment. The constructor picks the standard layout
 * or, on a handheld that is not an MX platform, the handheld layout; both use the same template.
 * Seven prompts and the title come from translatable texts, and the caller sets the totals,
 * tender, change and rounding values as preformatted strings. ShowChangeToDispenseInBills joins a
 * workstation setting with the parsed bill amount. On OK the dialog closes, and on each Timer
 * command it polls the cash drawer and closes itself once the drawer is shut, using _closing so
 * that this happens only once.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;
using SimphonyUtilities.CPCPlatform;

namespace Elmetor.Ops
{
    /// <summary>
    /// Class representing a Change Due operator request
    /// </summary>
    public class OpsChangeDueRequest : OpsRequest, ICommandProcessor
    {
        // Translatable strings
        public ITranslatableString TranslatableTitle; // The dialog window title
        /// <summary>
        /// Prompt1 to Prompt7 each dereference their field with no null check, so all seven must be
        /// assigned before the dialog binds to them; only the title tolerates null.
        /// </summary>
        public ITranslatableString TranslatablePrompt1;
        public ITranslatableString TranslatablePrompt2;
        public ITranslatableString TranslatablePrompt3;
        public ITranslatableString TranslatablePrompt4;
        public ITranslatableString TranslatablePrompt5;
        public ITranslatableString TranslatablePrompt6;
        public ITranslatableString TranslatablePrompt7;
        /// <summary>
        /// Set by the first timer-driven close, so later Timer commands do not call
        /// CloseCurrentRequest again for the same request.
        /// </summary>
        private bool _closing = false;


        public OpsChangeDueRequest()
        {
            RequestType = OpsRequestType.ChangeDue;
            // This is the default layout; the next statement replaces it only when running on a
            // handheld whose target platform is not MX, so an MX handheld keeps this layout.
            ResourceName = "ChangeDueDialog";
            // Handheld devices use their own change due layout
            if (OpsProcessor.IsHandheldStatic && SimphonyEnvironment.CPCPlatform.TargetPlatform != ETargetPlatform.MX)
                ResourceName = "HHTDialogs.HHTChangeDueDialog";
            // Set after the layout choice and the same for both layouts, so only the visual
            // resource differs between them.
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

        public string Prompt1
        {
            get { return TranslatablePrompt1.GetString(LanguageId); }
        }

        public string Prompt2
        {
            get { return TranslatablePrompt2.GetString(LanguageId); }
        }

        public string Prompt3
        {
            get { return TranslatablePrompt3.GetString(LanguageId); }
        }

        public string Prompt4
        {
            get { return TranslatablePrompt4.GetString(LanguageId); }
        }

        public string Prompt5
        {
            get { return TranslatablePrompt5.GetString(LanguageId); }
        }

        public string Prompt6
        {
            get { return TranslatablePrompt6.GetString(LanguageId); }
        }

        public string Prompt7
        {
            get { return TranslatablePrompt7.GetString(LanguageId); }
        }

        /// <summary>
        /// Every amount below is text supplied by the caller; nothing in this class adds, formats
        /// or checks them against each other.
        /// </summary>
        public string TotalDue { get; set; }
        public string AmountTendered { get; set; }
        public string ChangeDue { get; set; }
        public string CheckTotal { get; set; }
        public string PreviousPaymentTotal { get; set; }
        public string AllPaymentTotal { get; set; }
        /// <summary>
        /// A value of 0 or less turns off the drawer polling in ProcessCommand, so the dialog then
        /// closes only on OK.
        /// </summary>
        public int CashDrawerNumber { get; set; }
        public string AmountTenderedWithCurrency { get; set; }
        public string TotalDueWithCurrency { get; set; }
        public string ChangeDueWithCurrency { get; set; }        
        /// <summary>
        /// Must hold text that Convert.ToDecimal can parse whenever the workstation shows change in
        /// bills; it is read by ShowChangeToDispenseInBills.
        /// </summary>
        public string ChangeDispensedInBills { get; set; }
        public string PaymentAmount { get; set; }
        public string PaymentAmountWithCurrency { get; set; }
        public string RoundingTotal { get; set; }
        public string RoundingTotalWithCurrency { get; set; }
        public bool ShowRoundingTotal { get; set; }

        /// <summary>
        /// True only when the workstation setting is on and the bill amount parses to more than
        /// zero.
        /// </summary>
        public bool ShowChangeToDispenseInBills
        {
            get
            {
                // The setting is tested first, so ChangeDispensedInBills is not parsed at all when
                // the setting is off.
                if (OpsContext.OpsProcessor.UwsDef.DisplayChangeToDispenseInBills)
                {
                    // Parsing uses the current culture: "12.50" gives 12.50 and true, "0" gives
                    // false, and a null string converts to 0 and gives false. Text that is not
                    // numeric throws FormatException instead.
                    if (Convert.ToDecimal(ChangeDispensedInBills) > 0)
                        return true;
                    else
                        return false;                        
                }
                else
                    return false;
            }
        }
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
                // Close once the cash drawer has been shut
                if ((CashDrawerNumber > 0) && (!_closing))
                {
                    // Checked on each Timer command: with drawer 2 still open nothing happens, and
                    // the first tick after drawer 2 is shut closes the dialog.
                    if (!OpsContext.OpsProcessor.DeviceManager.IsCashDrawerOpen(CashDrawerNumber))
                    {
                        // The flag is raised before the close call so that a tick arriving during
                        // the close cannot start a second close.
                        _closing = true;
                        OpsContext.CloseCurrentRequest();
                    }
                }
            }
            else if (command.Command == OpsCommandType.RunExtensibilityApp ||
            command.Command == OpsCommandType.RunExtensibilityAppFromFile)
            {
                // do nothing        
            }
            else
            {
                // As in the currency dialog, Cancel has no branch of its own and is handled here.
                HandleCommonCommands(command);
            }

            // Always Success, whether the dialog was closed by OK, closed by the drawer or left
            // open.
            return CommandResult.Success;
        }
    }
        #endregion
}
