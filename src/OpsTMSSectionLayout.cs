/*
 * Defines a seating-section layout row and the dialog request for loading, activating or creating
 * a layout. A row is built either from a numeric id and a record GUID or from a template id; each
 * constructor leaves the other fields at their defaults. The request keeps LayoutList, a
 * LayoutType mode that starts at Load, and SelectedLayout. ProcessCommand first sets DialogResult
 * to true, clears it only on Cancel, and closes on OK or Cancel. SeatingLayoutOk returns Success
 * without closing, and any other command goes to the shared handler.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Text;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore.DbRecords;

namespace Elmetor.Ops
{
    /// <summary>
    /// One layout row; which identifier is filled depends on the constructor used.
    /// </summary>
    public class TMSSectionLayoutList
    {
        string Name;
        long Id;
        string RVC;
        DbKey.TemplateID TempId;
        string Guid;

        /// <summary>
        /// Leaves TempId at its default value.
        /// </summary>
        public TMSSectionLayoutList(string name, long id, string rvc, string recordGuid)
        {
            Name = name;
            Id = id;
            RVC = rvc;
            Guid = recordGuid;
        }

        /// <summary>
        /// Leaves Id at 0 and Guid null, so LayoutId and RecordGuid are meaningless for rows built
        /// this way.
        /// </summary>
        public TMSSectionLayoutList(string name, DbKey.TemplateID id, string rvc)
        {
            Name = name;
            TempId = id;
            RVC = rvc;
        }

        public string LayoutName
        {
            get
            {
                return Name;
            }

            set
            {
                Name = value;
            }
        }

        public long LayoutId
        {
            get
            {
                return Id;
            }
            set
            {
                Id = value;
            }
        }

        public string RecordGuid
        {
            get
            {
                return Guid;
            }
            set
            {
                Guid = value;
            }
        }
        public string RVCName
        {
            get
            {
                return RVC;
            }
            set
            {
                RVC = value;
            }
        }
        public DbKey.TemplateID TemplateId
        {
            get
            {
                return TempId;
            }
            set
            {
                TempId = value;
            }
        }
    }

    /// <summary>
    /// Class representing a seating section layout operator request
    /// </summary>
    
    public class OpsTMSSectionLayoutRequest : OpsRequest, ICommandProcessor
    {
        /// <summary>
        /// The mode the dialog runs in; this class only stores it and does not branch on it.
        /// </summary>
        public enum LayoutType
        {
            Load,
            Activate,
            CreateLayout,
        }
        public bool DialogResult;

        /// <summary>
        /// Starts in Load mode, so callers set it before showing the dialog when another mode is
        /// wanted.
        /// </summary>
        public LayoutType layoutType = OpsTMSSectionLayoutRequest.LayoutType.Load;

        public List<TMSSectionLayoutList> LayoutList = new List<TMSSectionLayoutList>();

        /// <summary>
        /// Only fixes the request type, resource and template.
        /// </summary>
        public OpsTMSSectionLayoutRequest(TranslatedText tt)
            
        {
            RequestType = OpsRequestType.TMSSectionLayout;
            ResourceName = "TableManagementDialog.ActivateSeatingSectionLayoutDialog";
            TemplateName = "Request.ActivateSeatingSectionLayoutDialog";
        }
        #region Properties
        public bool Yes { get; set; }

        public TMSSectionLayoutList SelectedLayout
        {
            get; set;
        }


        #endregion //Properties
        /// <summary>
        /// Returns this same instance, not a copy, so changes made through the result affect this
        /// request.
        /// </summary>
        public OpsTMSSectionLayoutRequest GetSectionLayoutRequest()
        {
            return this;
        }

        #region ICommandProcessor Implementation

        /// <summary>Initializes the Extensibility command processor instance</summary>
        void ICommandProcessor.Initialize()
        {
        }

        /// <summary>Shuts down the Extensibility command processor</summary>
        void ICommandProcessor.Shutdown()
        {
        }

        CommandResult ICommandProcessor.ProcessCommand(OpsCommand command)
        {
            // Reset to true on every command before dispatch, so any command other than Cancel
            // leaves DialogResult true.
            DialogResult = true;
            // Determine the command type
            CommandResult retResult = CommandResult.Success; // Return value of this method.
            if (command.Command == OpsCommandType.DialogCancel)
            {
                #region Cancel
                DialogResult = false;
                retResult = CommandResult.Cancelled;
                this.OpsContext.CloseCurrentRequest();
                #endregion
            }
            else if (command.Command == OpsCommandType.DialogOk)
            {
                #region Ok
                DialogResult = true;
                // OK returns Cancelled, just as Cancel does, so only DialogResult tells the two
                // apart for callers.
                retResult = CommandResult.Cancelled;
                this.OpsContext.CloseCurrentRequest();
                #endregion
            }
            else if (command.Command == OpsCommandType.SeatingLayoutOk)
            {
                #region SeatingLayoutOk
                // Reports Success and leaves the dialog open, since CloseCurrentRequest is not
                // called here.
                retResult = CommandResult.Success;
                #endregion
            }
            else
            {
                // Shared handling runs only for commands not matched above; DialogResult has
                // already been set to true.
                HandleCommonCommands(command);
            }

            // Cancelled on both OK and Cancel, and Success only for SeatingLayoutOk or a command
            // passed to the shared handler.
            return retResult;
        }
        #endregion
    }
}
