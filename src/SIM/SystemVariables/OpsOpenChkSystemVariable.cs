using System;
using System.Collections.Generic;
using System.Linq;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable for storing checks openend by this terminal. Valid for all SIM.
    /// </summary>
    abstract class OpsOpenChkSystemVariable : OpsSystemVariable
    {
        #region Public Properties
        internal override bool IsArray
        {
            get { return true; }
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Maps a 1-based script index onto the check summary list. For example, index 1 returns
        /// the list's first entry.
        /// </summary>
        protected CheckSummaryData GetItem(int index)
        {
            List<CheckSummaryData> checkSummaryList = OP.OpsContext.CheckSummaryDataList;
            // The upper bound is the current list count, so the valid range changes as checks open
            // and close.
            CheckSystemVariableTokenIndex(index, 1, checkSummaryList.Count);

            return checkSummaryList[index - 1];
        }
        #endregion
    }
}
