/*
 * Defines two event-argument types for moving to a next-page panel. Both carry the page number and
 * panel name: one adds a menu item class id and the other an OpsCommand. Each passes its own event
 * name and true to EventMonitorArgs and reports itself as generic. Values are set once in the
 * internal constructors and are read-only from outside.
 */
using Elmetor.Ops;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsNextPagePanelMIClassEventArgs : EventMonitorArgs {
        public int PageNumber {
            get;
            private set;
        }
        public string NextPanel {
            get;
            private set;
        }
        public int MenuItemClassID {
            get;
            private set;
        }
        /// <summary>
        /// Internal, so only this assembly can create it; "OpsNextPagePanelMIClass" is the event
        /// name handed to the base.
        /// </summary>
        internal OpsNextPagePanelMIClassEventArgs(
                    int pageNumber, 
                    string nextPanel, 
                    int menuItemClassID) : 
                base("OpsNextPagePanelMIClass", true) {
            this.PageNumber = pageNumber;
            this.NextPanel = nextPanel;
            this.MenuItemClassID = menuItemClassID;
        }
        public override bool IsGeneric {
            get {
                return true;
            }
        }
    }
    [APIIgnoreClass()]
    public class OpsNextPagePanelCommandEventArgs : EventMonitorArgs {
        public int PageNumber {
            get;
            private set;
        }
        public string NextPanel {
            get;
            private set;
        }
        public OpsCommand OpsCommand {
            get;
            private set;
        }
        /// <summary>
        /// Mirrors the menu-item-class variant but stores an OpsCommand instead of a class id,
        /// under the event name "OpsNextPagePanelCommand".
        /// </summary>
        internal OpsNextPagePanelCommandEventArgs(
                    int pageNumber, 
                    string nextPanel, 
                    OpsCommand opsCommand) : 
                base("OpsNextPagePanelCommand", true) {
            this.PageNumber = pageNumber;
            this.NextPanel = nextPanel;
            this.OpsCommand = opsCommand;
        }
        public override bool IsGeneric {
            get {
                return true;
            }
        }
    }
}
