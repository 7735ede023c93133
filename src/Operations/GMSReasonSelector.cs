/*
 * Lets the operator choose a reason code for a void or similar action from the reason records in
 * the data store. An event is raised first so an outside listener can handle it; only if the
 * listener leaves Prompt set does the code build a sorted list of usable reasons and show them as
 * a selection. The chosen index is then looked up among all stored reasons and the full record is
 * returned through the out parameter.
 */
using System;
using System.Collections.Generic;
using Elmetor.PosCore.DataStore;
using AccountID = Elmetor.PosCore.DataStore.DataId<Elmetor.PosCore.DataStore.DbRecords.DbAccount>;
using TransactionID = Elmetor.PosCore.DataStore.DataId<Elmetor.PosCore.DataStore.DbRecords.DbTransaction>;
using Elmetor.Ops;
using Elmetor.Ops.Input;
using Elmetor.PosCore;
using Elmetor.PosCore.Extensibility.Ops;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Common;
using CheckNumber = System.UInt32;

namespace Elmetor.Ops.Operations
{
    class GMSReasonSelector
    {
        /// <summary>
        /// Returns Success with an empty reason when the prompt is suppressed, Failure after
        /// showing an error when no usable reasons exist, Cancelled when nothing is selected, and
        /// an error result when the chosen index matches no stored record.
        /// </summary>
        public static CommandResult GetGMSReasonCode(OpsVoidReasonEventArgs.ReasonType reasonType, 
                                                     OpsProcessor OP, 
                                                     DataStoreClient DS, 
                                                     Boolean isVoid, 
                                                     out DbGMSReason GMSReason,
                                                     bool permitReasonCode)
        {
            // The out parameter must be set on every path, so it starts as an empty record, which
            // is what callers receive on every return except a successful match.
            GMSReason = new DbGMSReason();

            // Let anyone listening know the void is taking place so a reason can be obtained outside of Simphony.
            var voidArgs = new OpsVoidReasonEventArgs(reasonType, permitReasonCode);
            OP.RaiseEvent(voidArgs);
            if (!voidArgs.Prompt)
            {
                return CommandResult.Success;
            }

            SortedList<Int32, DbGMSReason> GMSReasonList = GetGMSReasonList(OP, DS);
			if (GMSReasonList == null || GMSReasonList.Count == 0)
			{
				CommandResult result = new CommandResult(OpsText.EErrorIds.ID269);
				OP.ShowMessage(result);
				return CommandResult.Failure;
			}

            SelectionRequest req = new SelectionRequest();
            // isVoid only picks the title; the prompt text is the same either way.
            req.Init(OP.Text, isVoid ? OpsText.ETitlesIds.ID28 : OpsText.ETitlesIds.ID29, OpsText.EPromptsIds.ID52);
            
            foreach(var x in GMSReasonList)
            {
                req.Add(x.Key, x.Value.Name);              
            }

            if (req.Entries.Count > 0)
            {
                OP.RunRequest(req);

                if (req.SelectedEntry == null)
                {
                    return CommandResult.Cancelled;
                }
                
                // Here is where we are going to get our Reason
                var dbGMSReason = DS.ReadAllGMSReason();
                foreach (var GMSReasonRec in dbGMSReason)
                {
                    if ((UInt32)req.SelectedEntry.Number == GMSReasonRec.GMSReasonIndex)
                    {
                        GMSReason = GMSReasonRec;
                        return CommandResult.Success;
                    }
                }
            }

            return new CommandResult(OpsText.EErrorIds.ID164);
        }

        /// <summary>
        /// Keys are the reason indices, so entries come out ordered by index; records with index 0
        /// or with no name in the current language are left out, so indices 0, 3 and 5 with 5
        /// unnamed give a list holding only 3.
        /// </summary>
        public static SortedList<Int32, DbGMSReason> GetGMSReasonList(OpsProcessor OP, DataStoreClient DS)
        {
            SortedList<Int32, DbGMSReason> results = new SortedList<Int32, DbGMSReason>();
            var dbGMSReason = DS.ReadAllGMSReason();
            foreach (var gmsReasonRec in dbGMSReason)
            {
                if (gmsReasonRec.GMSReasonIndex != 0  &&
                    !StringUtils.IsEmpty(gmsReasonRec.Name.GetText(OP.CurrentLangId)))
                {
                    // SortedList.Add throws ArgumentException if two records share the same index.
                    results.Add((int)gmsReasonRec.GMSReasonIndex, gmsReasonRec);
                }
            }
            return results;
        }
    }
}
