/*
 * Declares value-type parameter bundles for the receptacle code. ClassSelectionParameters controls
 * class selection, with an optional filtered class list, par levels, count data and source and
 * destination receptacles. CloseOnCountAmount and ClassStartAmount each pair a class item with a
 * source receptacle and an amount. Because these are structs, passing one by value gives the
 * callee a copy whose field changes do not reach the caller, but the List fields in both copies
 * still refer to the same list objects.
 */
using System.Collections.Generic;

using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.Printing;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.Text;
using Elmetor.LES.EGateway;
using Elmetor.CashManagement;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

using Elmetor.TotalsPosting;
using Elmetor.Ops.State;

namespace Elmetor.Ops.CashManagement
{
    struct ClassSelectionParameters
    {
        internal bool UseFilteredClassList;
        internal List<DbCmItem> FilteredClassList;
        internal CGwReceptacleDetail DestinationReceptacle;
        internal List<DbCmParLevel> ParLevels;
        internal CGwICMCountResp CountDetail;
        internal bool FilterOnSourceContents;
        internal CGwReceptacleDetail SourceReceptacle;
        internal EErrorIds NoneAvailable;

        /// <summary>
        /// Starts with an empty, non-null filtered list and NO_CLASSES as the none-available error;
        /// apart from UseFilteredClassList, every field is null or false.
        /// </summary>
        internal ClassSelectionParameters(bool filter)
        {
          UseFilteredClassList = filter;
          FilteredClassList = new List<DbCmItem>();
          DestinationReceptacle = null;
          CountDetail = null;
          ParLevels = null;
          FilterOnSourceContents = false;
          SourceReceptacle = null;
          NoneAvailable = EErrorIds.NO_CLASSES;
        }
    }
    struct CloseOnCountAmount
    {
      internal DbCmItem CmItem;
      internal DbCmReceptacle SourceReceptacle;
      internal CGwReceptacleDetail SourceReceptacleDetail;
      internal decimal CountedValue;
      internal decimal StartAmount;

      /// <summary>
      /// The counted value and start amount start at zero, and the source fields stay null until
      /// the caller fills them.
      /// </summary>
      internal CloseOnCountAmount(DbCmItem item)
      {
        CmItem = item;
        SourceReceptacle = null;
        SourceReceptacleDetail = null;
        CountedValue = 0.0m;
        StartAmount = 0.0m;
      }
    }
    struct ClassStartAmount
    {
        internal DbCmItem CmItem;
        internal DbCmReceptacle SourceReceptacle;
        internal CGwReceptacleDetail SourceReceptacleDetail;
        internal decimal Amount;
        internal bool PromptForStartingAmount;
        internal int SourceReceptacleNum;

        internal ClassStartAmount(DbCmItem item)
        {
            CmItem = item;
            SourceReceptacle = null;
            SourceReceptacleDetail = null;
            Amount = 0.0m;
            PromptForStartingAmount = false;
            SourceReceptacleNum = 0;
        }

        /// <summary>
        /// Sets the amount and the prompt-for-starting-amount flag; the source receptacle number is
        /// 0, as in the single-argument form.
        /// </summary>
        internal ClassStartAmount(DbCmItem item, decimal amount, bool prompt)
        {
            CmItem = item;
            SourceReceptacle = null;
            SourceReceptacleDetail = null;
            Amount = amount;
            PromptForStartingAmount = prompt;
            SourceReceptacleNum = 0;
        }
    }
}
