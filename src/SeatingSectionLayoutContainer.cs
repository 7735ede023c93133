using System;
using System.Collections.Generic;
using Elmetor.Ops;
using Elmetor.TableManagement.Common;

namespace Elmetor.Ops
{
    /// <summary>
    /// Container of section layout tables keyed by string.
    /// </summary>
    internal class SeatingSectionLayoutContainer : Dictionary<String, SectionLayoutTable>
    {
        #region Public Properties
        /// <summary>
        /// The dictionary never sets or clears this flag; the code that edits the layouts has to
        /// keep it in step.
        /// </summary>
        internal bool DataChanged;
        #endregion Public Properties

    }
}
