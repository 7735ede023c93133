/*
 * Builds a pipe-delimited text of check details, from either OpsSimGlobal.GetDetailItemsList or
 * the guest check's flattened current round. Both paths collect a List and hand it to
 * CreateCheckDetailItemsString, which reuses OpsDtlSystemVariable's static helpers for each field.
 */
using System.Collections.Generic;
using System.Text;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;

namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// Specialized system variable which is based on the total detail list which include all the rounds.
    /// </summary>
    abstract class OpsTrDtlSystemVariable : OpsSystemVariable
    {
        const char separator = '|';

        /// <summary>
        /// Writes the item count, then seven fields per item, each preceded by the separator: type,
        /// status, object number, quantity, main level, sub level and name. One menu item with
        /// object number 101, quantity 2, levels 1 and 0, named Soup gives
        /// "1|M|&lt;status&gt;|101|2|1|0|Soup". A null or empty list gives an empty string rather
        /// than "0", and names are appended without escaping '|'.
        /// </summary>
        string CreateCheckDetailItemsString(List<CheckDetailItem> detailItemList)
        {
            var stringBuilder = new StringBuilder();

            if (detailItemList != null && detailItemList.Count > 0) //we got some records
            {
                int count = detailItemList.Count;

                stringBuilder.Append(count); //add the number of records to the front.

                foreach (CheckDetailItem cdi in detailItemList)
                {
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailType(cdi));
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailStatus(cdi));
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailObjNum(cdi));
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailQty(cdi));
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailMLvl(cdi)); //Main menu level
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailSLvl(cdi)); //Sub menu level
                    stringBuilder.Append(separator);

                    stringBuilder.Append(OpsDtlSystemVariable.GetDetailName(cdi, OP.CurrentLangId));
                }
            }
            return stringBuilder.ToString();
        }

        internal string GetAllDetailItems()
        {
            var detailItems = OpsSimGlobal.GetDetailItemsList();          

            return CreateCheckDetailItemsString(detailItems);
        }

        /// <summary>
        /// Copies the current round out of OP.CheckSession.GuestCheck, which must be set here;
        /// NumDtlR checks these before the same enumeration.
        /// </summary>
        internal string GetCurrentRoundDetailItems()
        {
            var detailItems = new List<CheckDetailItem>();

            foreach (var checkDetailItem in OP.CheckSession.GuestCheck.Detail.GetFlattenedCurrentRoundList(OP.CheckSession.GuestCheck))
            {
                detailItems.Add(checkDetailItem);
            }

            return CreateCheckDetailItemsString(detailItems);
        }
    }
}
