/*
 * Defines a printer row and the dialog request for switching SRM off per printer. Each row holds a
 * name, an id and a disabled flag, and all three can be changed through their properties. The
 * request carries PrinterList, which callers fill, plus a title and two column headers that fall
 * back to an empty string when their texts are unset. ProcessCommand sets Yes to true on OK and
 * false on Cancel and closes the request in both cases. All other commands go to the shared
 * handler, and the result is always Success.
 */
using System.Windows;
using System.Collections.Generic;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops
{
    /// <summary>
    /// One row per printer; IsSrmDisabled has a public setter, so the dialog can change the flag on
    /// the row in place.
    /// </summary>
    public class QuebecSRMPrinterList
    {
        string Name;
        int Id;
        bool SRMDisabled;

        /// <summary>
        /// Takes its arguments as name, disabled flag, id, with the id last; callers must keep this
        /// order, since swapping name and id would not compile but the flag's position is easy to
        /// miss.
        /// </summary>
        public QuebecSRMPrinterList(string name, bool isSRMDisabled, int id)
        {
            Name = name;
            SRMDisabled = isSRMDisabled;
            Id = id;
        }

        public string PrinterName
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
        public int PrinterId
        {
            set
            {
                Id = value;
            }
            get
            {
                return Id;
            }
        }
        /// <summary>
        /// Reads and writes the same field the constructor fills from isSRMDisabled.
        /// </summary>
        public bool IsSrmDisabled
        {
            set
            {
                SRMDisabled = value;
            }
            get
            {
                return SRMDisabled;
            }
        }
    }
    /// <summary>
    /// Class representing an Quebec SRM Control operator request
    /// </summary>
    public class OpsQuebecSRMControlRequest : OpsRequest, ICommandProcessor
    {
        // Translatable strings
        public ITranslatableString TranslatableTitle; // The dialog window title
        public ITranslatableString TranslatablePrinterHeader;
        public ITranslatableString TranslatableDisableHeader;
        /// <summary>
        /// Starts empty and callers fill it before showing the dialog; after OK the rows hold
        /// whatever flags the dialog left in them.
        /// </summary>
        public List<QuebecSRMPrinterList> PrinterList = new List<QuebecSRMPrinterList>();

        public OpsQuebecSRMControlRequest()
        {
            RequestType = OpsRequestType.QuebecSRMControl;
            ResourceName = "QuebecSRMControlDialog";
            TemplateName = "Request.QuebecSRMControl";
        }

        #region Properties
        /// <summary>
        /// The dialog window title
        /// </summary>
        public string Title
        {
            get
            {
                // The title and both headers use the same fallback, so a missing text shows as
                // blank rather than throwing.
                if (TranslatableTitle != null)
                    return TranslatableTitle.GetString(LanguageId);
                return "";
            }
        }

        public string PrinterHeader
        {
            get
            {
                if (TranslatablePrinterHeader != null)
                    return TranslatablePrinterHeader.GetString(LanguageId);
                return "";
            }
        }

        public string DisableHeader
        {
            get
            {
                if (TranslatableDisableHeader != null)
                    return TranslatableDisableHeader.GetString(LanguageId);
                return "";
            }
        }

        /// <summary>
        /// False by default and changed only by OK or Cancel, so a close by any other route leaves
        /// it false.
        /// </summary>
        public bool Yes { get; set; }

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
                // Recorded before closing so callers reading PrinterList afterwards can rely on
                // Yes to know whether to apply the changes.
                Yes = true;
                // close the dialog
                OpsContext.CloseCurrentRequest();
            }
            else if (command.Command == OpsCommandType.DialogCancel)
            {
                // The flag is cleared, but rows that were already edited keep their new values.
                Yes = false;
                // close the dialog
                OpsContext.CloseCurrentRequest();
            }
            else
            {
                // Commands other than OK and Cancel do not touch Yes or close the dialog.
                HandleCommonCommands(command);
            }

            // Always Success; Yes is the only record of how the dialog ended.
            return CommandResult.Success;
        }

        #endregion //ICommandProcessor Implementation
    }
}
