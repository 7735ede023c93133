using System.Collections.Generic;
using Elmetor.Ops.SIM.Commands;

namespace Elmetor.Ops.SIM.Input
{
    /// <summary>
    /// Input request for SIM
    /// </summary>
    public class SimInputRequest : Elmetor.Ops.Input.BaseInputRequest
    {
        #region Constructor
        /// <summary>
        /// Constructor of SimInputRequest
        /// </summary>
        public SimInputRequest()
        {
            // Created empty so that callers can add entries without null checks. WindowEntries
            // stays sorted by its integer key.
            WindowEntries = new SortedList<int, WindowEntry>();
            TouchScreenEntries = new List<TouchScreenEntry>();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Number of Rows
        /// </summary>
        public int Rows { get; set; }
        /// <summary>
        /// Number of Columns
        /// </summary>
        public int Columns { get; set; }
        /// <summary>
        /// Number of rows (Touchscreen)
        /// </summary>
        public int TSRows { get; set; }
        /// <summary>
        /// Number of columns (Touchscreen)
        /// </summary>
        public int TSColumns { get; set; }
        /// <summary>
        /// SIM command type 
        /// </summary>
        public SimCommandType SimCommandType { get; set; }
        /// <summary>
        /// window entry list 
        /// </summary>
        public SortedList<int, WindowEntry> WindowEntries { get; set; }
        /// <summary>
        /// Touchscreen entries list 
        /// </summary>
        public List<TouchScreenEntry> TouchScreenEntries { get; set; } 
        /// <summary>
        /// Resource name
        /// </summary>
        public string ResourceName { get; set; }
        /// <summary>
        /// Template name
        /// </summary>
        public string TemplateName { get; set; }
        #endregion
    }
}
