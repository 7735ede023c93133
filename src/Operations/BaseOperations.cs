/*
 * Common base for OPS pages kept on the processor's stack of stackable requests. It reads its
 * context from the processor, forwards every non-timer command to HandleCommand, shows failures as
 * errors and always reports success to the caller. Opening a page wires it to the processor, loads
 * the current employee's role privileges, calls Init and pushes it; closing pops the current
 * request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Elmetor.PosCore.DataStore.DbRecords;
using System.Xml.Serialization;

namespace Elmetor.Ops.Operations
{
    abstract class BaseOperations : CommandProcessorBase, IOpsStackableRequest, ICommandProcessor,
        IOpsContextProvider,
        INotifyPropertyChanged,
        IOpsSystemTemplateContentProvider
    {
        /// <summary>
        /// Loaded by OpenNewPage for the signed-in employee and excluded from XML serialization.
        /// </summary>
        [XmlIgnore]
        public DbRolePrivilegeSet RolePrivilegeSet = null;

        public abstract string SystemTemplate
        {
            get;
        }

        public abstract string Title
        {
            get;
        }

        public virtual void Activated()
        {   
        }
        
        public virtual void Deactivated()
        {   
        }
        
        public virtual void Reactivated()
        {
        }

        public OpsContext GetOpsContext()
        {
            return OpsContext;
        }

        [XmlIgnore]
        public virtual bool PuMeInTheCache
        {
            get
            {
                return false;
            }
        }

        public void Initialize()
        {
        }

        public void Shutdown()
        {
        }

        /// <summary>
        /// Timer commands are ignored. Failures are shown here and success is returned in every
        /// case, so callers never see the HandleCommand outcome.
        /// </summary>
        public virtual CommandResult ProcessCommand(OpsCommand command)
        {
            CommandResult result = CommandResult.Success;

            if (OpsCommandType.Timer != command.Command)
            {
                result = HandleCommand(command);
                if (result.IsFailed)
                {
                    OpsProcessor.ShowError(result);
                }
            }

            return CommandResult.Success; // UI not interest in the result
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(String name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Read from the processor on every access, so OpsProcessor must be set first, as
        /// OpenNewPage does.
        /// </summary>
        public OpsContext OpsContext
        {
            get
            {
                return OpsProcessor.OpsContext;
            }
        } 
        
        public virtual void Close()
        {
            ClosePage();
        }

        protected void ClosePage()
        {
            OpsProcessor.PopCurrentStackableRequest();
        }

        public virtual void Init()
        {
        }

        public virtual CommandResult HandleCommand(OpsCommand command)
        {
            return CommandResult.Success;
        }

        /// <summary>
        /// Static form with the same steps as the instance overloads; the privilege read goes
        /// through the current employee session.
        /// </summary>
        public static void OpenNewPage(OpsProcessor op, BaseOperations page)
        {
            page.OpsProcessor = op;
            page.RolePrivilegeSet = op.DataStore.ReadRolePrivilegesByEmployee(op.EmplSession.Employee.EmployeeID);
            // Init runs after RolePrivilegeSet is loaded, so it can consult privileges, and before
            // the page is pushed.
            page.Init();
            op.PushStackableRequest(page);
        }

        public virtual void OpenNewPage(BaseOperations page)
        {
            page.OpsProcessor = OpsProcessor;
            page.RolePrivilegeSet = OpsProcessor.DataStore.ReadRolePrivilegesByEmployee(OpsProcessor.EmplSession.Employee.EmployeeID);
            page.Init();
            OpsProcessor.PushStackableRequest(page);
        }

        /// <summary>
        /// Privilege is decided by the caller; when false the page is neither initialized nor
        /// pushed and PRIVILEGES_INSUFFICIENT is returned.
        /// </summary>
        public CommandResult OpenNewPage(BaseOperations page, bool privileged)
        {
            if (!privileged)
            {
                return new CommandResult(OpsText.EErrorIds.PRIVILEGES_INSUFFICIENT);
            }
            page.OpsProcessor = OpsProcessor;
            page.RolePrivilegeSet = OpsProcessor.DataStore.ReadRolePrivilegesByEmployee(OpsProcessor.EmplSession.Employee.EmployeeID); 
            page.Init();
            OpsProcessor.PushStackableRequest(page);
            return CommandResult.Success;
        }

        public Dictionary<string, object> OperationData { get; set; }
    }
}
