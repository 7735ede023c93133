/*
 * Keeps one shared OCB instance that turns the current check's sorted detail into a fixed set of
 * padded text rows for the OCB display. UpdateData creates the instance on first use, reading
 * widths, the discount symbol and line markers from the device manager, and later calls rewrite
 * the same row builders in place. Item, discount and service charge rows are filled bottom-up from
 * the newest detail, unused item rows are blanked, and the last row holds the tax total and
 * balance due. Each row then gets a header, a 1-based line number between prefix and suffix, and a
 * footer. A shared AutoResetEvent is taken before a clear and passed to the queued clear job or,
 * with the rows, to SetOCB.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Threading;
using SimphonyUtilities.Common;
using Elmetor.Ops.CommandHandlers;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.Ops;
using Elmetor.Ops.State;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Extensibility.Ops;
using MICROSOPS = Elmetor.Ops;
using Elmetor.LES.MWS.SystemServices.Jobs;
using Elmetor.LES.MWS.Utils;

namespace Elmetor.Ops.Hardware
{
    class OCB
    {
        /// <summary>
        /// One builder per display row, GetOCBNumLines()+1 in all; the builders are reused and
        /// rewritten on each update.
        /// </summary>
        private List<StringBuilder> mOCBDisplayList = new List<StringBuilder>();
        /// <summary>
        /// Created by the first UpdateData call; it keeps that call's OpsProcessor as mOp for every
        /// later build.
        /// </summary>
        private static OCB OrderConfB = null;
        private OpsProcessor mOp = null;
        private CLogger m_logger;
        /// <summary>
        /// Widths, symbol and markers below are read once from the device manager in InitValues.
        /// </summary>
        private int ITEMMAXLENGTH;
        private int ITEMTOTALMAXLENGTH;
        private int TAXTOTALMAXLENGTH;
        private int GRANDTOTALMAXLENGTH;
        private int DISCOUNTMAXLENGTH;
        private int ITEMLINEMAXLENGTH;
        private int TOTALLINEMAXLENGTH;
        private int MAXNUMBEROFOCBITEMLINES;
        /// <summary>
        /// 1-based row that the next written line occupies; writers use OCBINDEX - 1 and the walk
        /// counts it down.
        /// </summary>
        private int OCBINDEX;        
        /// <summary>
        /// Item rows in use, capped at MAXNUMBEROFOCBITEMLINES.
        /// </summary>
        private int TOTALNOOFITEMS;        
        private string DISCOUNTSYMBOL;
        private string OCBHEADER;
        private string OCBFOOTER;
        private string OCBLINENUMBERPREFIX;
        private string OCBLINENUMBERSUFFIX;
        /// <summary>
        /// Starts signaled; UpdateData waits on it before a clear, and it is passed to the clear
        /// job and to SetOCB.
        /// </summary>
        private static AutoResetEvent handle = new AutoResetEvent(true);

        public static int DELAY { get; set; }

        static OCB()
        {
            // Parsed once, when the type is first used, from the OCB_DELAY setting; int.Parse
            // throws on text that is not an integer.
            DELAY = GetDelay();
        }

        private static int GetDelay()
        {
            return int.Parse(AppSettings.GetInstance().GetValue(AppSettingsKeyConstants.OCB_DELAY, "0"));
        }

        /// <summary>
        /// With clearOCB set, the check session's sorted detail is cleared, the rows are rebuilt
        /// and a clear job is queued with DELAY or 0 as its delay; otherwise the rows are rebuilt
        /// and sent only when the check has sorted detail.
        /// </summary>
        public static void UpdateData(OpsProcessor op,bool clearOCB, bool bClearWithDelay)
        {
            try
            {
                if(op == null)
                {
                    return;
                }

                // The instance is built once, from the first non-null op.
                if (OrderConfB == null)
                {
                    OCB newOcb = new OCB();
                    newOcb.mOp = op;
                    newOcb.InitValues();
                    OrderConfB = newOcb;
                }

                if (clearOCB)
                {
                    int nDelay =  bClearWithDelay ? DELAY : 0;
                   
                    // Blocks until the handle is signaled. It is not set again here on success;
                    // only the catch sets it when building or queuing fails, then rethrows to the
                    // outer catch.
                    handle.WaitOne();
                    try
                    {
                        op.CheckSession.SortedDetail.ClearDetail();
                        OrderConfB.FillOCBDisplayList();
                        OrderConfB.FormatData();
                        JobProcessor.QueueJob(new CreateClearOCBJob(op, OCB.handle, nDelay));
                    }
                    catch
                    {
                        handle.Set();
                        throw;
                    }
                }
                else if (OrderConfB.FillOCBDisplayList() > 0)
                {
                    OrderConfB.FormatData();
                    OrderConfB.SendMessageToOCB();
                }
            }
            catch (Exception ex)
            {
                // If the exception came from building the first instance, there is no logger yet
                // and nothing is logged.
                if (OrderConfB != null && OrderConfB.m_logger != null)
                {
                    OrderConfB.m_logger.Log(String.Format("OCB.UpdateData exception {0}", ex));
                }
            }
        }

        

        private int FillOCBDisplayList()
        {
            FormatMessage();

            if (mOp.CheckSession.SortedDetail.List.Count == 0)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Must run before any formatting, since it sizes the row list and creates m_logger, which
        /// FormatItemInfo uses.
        /// </summary>
        private void InitValues()
        {
            ITEMMAXLENGTH = mOp.DeviceManager.ItemMaxLength();
            ITEMTOTALMAXLENGTH = mOp.DeviceManager.ItemTotalMaxLength();
            TAXTOTALMAXLENGTH = mOp.DeviceManager.TaxTotalMaxLength();
            GRANDTOTALMAXLENGTH = mOp.DeviceManager.GrandTotalMaxLength();
            DISCOUNTMAXLENGTH = mOp.DeviceManager.DiscountMaxLength();
            ITEMLINEMAXLENGTH = mOp.DeviceManager.ItemLinemaxLength();
            TOTALLINEMAXLENGTH = mOp.DeviceManager.TotalLineMaxLength();
            DISCOUNTSYMBOL = mOp.DeviceManager.DiscountSymbol();
            OCBHEADER = mOp.DeviceManager.OCBLineHeader();
            OCBFOOTER = mOp.DeviceManager.OCBLineFooter();
            OCBLINENUMBERPREFIX = mOp.DeviceManager.OCBLineNumberPrefix();
            OCBLINENUMBERSUFFIX = mOp.DeviceManager.OCBLineNumberSuffix();
            MAXNUMBEROFOCBITEMLINES = mOp.DeviceManager.MaxNumberOfOCBItemLines();            
            InitOCBList();

            m_logger = new CLogger("OCB Update");
        }

        /// <summary>
        /// The loop runs to GetOCBNumLines() inclusive, so 5 lines give 6 builders, indices 0 to 5;
        /// the last holds the totals.
        /// </summary>
        private void InitOCBList()
        {
            for (int index = 0; index <= mOp.DeviceManager.GetOCBNumLines();index++)
            {
                StringBuilder initMessage = new StringBuilder();
                mOCBDisplayList.Add(initMessage);
            }
        }

        private void FormatMessage()
        {
            // Example: 7 item rows, 2 discounts and 1 service charge give 10; with
            // MAXNUMBEROFOCBITEMLINES at 8, only 8 rows are used.
            TOTALNOOFITEMS =  (GetItemCount() + GetItemDiscountCount() + GetServiceChargeCount()) > MAXNUMBEROFOCBITEMLINES ?
                                                                    MAXNUMBEROFOCBITEMLINES : (GetItemCount() + GetItemDiscountCount() + GetServiceChargeCount());
            OCBINDEX = TOTALNOOFITEMS;
            
            FormatItemInfo();
            // TOTALNOOFITEMS never exceeds the cap, so rows from TOTALNOOFITEMS through
            // MAXNUMBEROFOCBITEMLINES are blanked; 5 used of 8 blanks rows 5 to 8.
            if (TOTALNOOFITEMS < MAXNUMBEROFOCBITEMLINES+1) 
            { 
                AddBlankLines((MAXNUMBEROFOCBITEMLINES + 1) - TOTALNOOFITEMS); 
            }
            AddTaxTotalLine();
        }

        /// <summary>
        /// Counts discounts attached to menu items plus stand-alone discount lines, one row each.
        /// </summary>
        private int GetItemDiscountCount()
        {
            int count = 0;
            foreach (SortedDetailBase sortedLine in mOp.CheckSession.SortedDetail.List)
            {
                if (sortedLine is MiSortedDetail)
                {
                    count += (sortedLine as MiSortedDetail).Discounts.Count;
                }
                if (sortedLine is DscSortedDetail)
                {
                    count++;
                }
            }
            return count;
        }

        private int GetServiceChargeCount()
        {
            return mOp.CheckSession.SortedDetail.List.Where(d => d is SvcChgSortedDetail).Count();
        }

        /// <summary>
        /// Each menu item counts one row for itself plus one per entry of its flattened menu item
        /// list.
        /// </summary>
        private int GetItemCount()
        {
            int count = 0; 
            foreach (SortedDetailBase sortedLine in mOp.CheckSession.SortedDetail.List
                                                                .Where(d => d is MiSortedDetail))
            {
                count++;
                count += ((sortedLine as MiSortedDetail).GetFlattenedMenuItemList()).Count();
            }
            return count;
        }

        private void FormatItemInfo()
        {
            try
            {
                // Walks the detail newest first, skipping deposits, references and tenders, and
                // fills rows from the bottom up, so the newest detail lands in the lowest item
                // row. Once OCBINDEX reaches 0, the older lines are not shown.
                foreach (SortedDetailBase sortedLine in mOp.CheckSession.SortedDetail.List
                                                                .Where(d => !(d is DepositSortedDetail)
                                                                        && !(d is ReferenceSortedDetail)
                                                                        && !(d is TenderSortedDetail))
                                                                .Reverse())
                {
                    if (OCBINDEX == 0)
                    {
                        break;
                    }
                    if (sortedLine is MiSortedDetail)
                    {
                        MiSortedDetail sortedMi = sortedLine as MiSortedDetail;
                        AddMenuItems(sortedMi);
                    }
                    else if (sortedLine is DscSortedDetail)
                    {
                        DscSortedDetail sortedDsc = sortedLine as DscSortedDetail;
                        AddDiscount(sortedDsc);
                    }
                    else if (sortedLine is SvcChgSortedDetail)
                    {
                        SvcChgSortedDetail sortedSvcChg = sortedLine as SvcChgSortedDetail;
                        AddServiceCharge(sortedSvcChg);
                    }
                    OCBINDEX--;
                }
            }
            catch (Exception ex)
            {
                // The exception stops the walk and is only logged; rows already written stay, and
                // the blank and totals rows are still built.
                m_logger.Log(String.Format("OCB.FormatItemInfo exception {0}", ex));
            }
        }

        /// <summary>
        /// Overwrites each row from index TOTALNOOFITEMS onward with ITEMLINEMAXLENGTH spaces.
        /// </summary>
        private void AddBlankLines(int count)
        {
            for(int index = 0; index < count; index++)
            {
                StringBuilder sb = mOCBDisplayList[TOTALNOOFITEMS + index];
                sb.Length = 0;
                sb.Append(' ', ITEMLINEMAXLENGTH);
            }
        }

        private void AddBlankLineForTotals()
        {
            StringBuilder sb = mOCBDisplayList[mOp.DeviceManager.GetOCBNumLines()];
            sb.Length = 0;
            sb.Append(' ', TOTALLINEMAXLENGTH);
        }

        /// <summary>
        /// Writes the last row: all spaces for an empty check, otherwise the tax total with two
        /// decimals, space-padded or cut to TAXTOTALMAXLENGTH, then a space and the balance due.
        /// </summary>
        private void AddTaxTotalLine()
        {
            StringBuilder sb = mOCBDisplayList[mOp.DeviceManager.GetOCBNumLines()];
            sb.Length = 0;
            if (mOp.CheckSession.SortedDetail.List.Count() == 0)
            {
                sb.Append(' ', TOTALLINEMAXLENGTH);
                return;
            }
            string taxTotal = mOp.CheckSession.GuestCheck.CurrentBaseTotals.TaxTotal.ToString("f2");
            sb.Append(taxTotal);
            if (sb.Length < TAXTOTALMAXLENGTH)
            {
                int padLength = TAXTOTALMAXLENGTH - sb.Length;
                sb.Append(' ', padLength);
            }
            else if (sb.Length > TAXTOTALMAXLENGTH)
            {
                sb.Remove(TAXTOTALMAXLENGTH, sb.Length - (TAXTOTALMAXLENGTH));
            }

            sb.Append( " ");
            var balanceDue = mOp.CheckSession.GuestCheck.TotalDue;
            string strBalanceDue = balanceDue.ToString("f2");

            // The balance due is cut from its right end so the line does not pass
            // TOTALLINEMAXLENGTH.
            if (sb.Length + strBalanceDue.Length > TOTALLINEMAXLENGTH )
            {
                int excessLength = sb.Length + strBalanceDue.Length - TOTALLINEMAXLENGTH;
                strBalanceDue = strBalanceDue.Remove(strBalanceDue.Length - excessLength, excessLength);
            }
            sb.Append(strBalanceDue);

            if (sb.Length < TOTALLINEMAXLENGTH )
            {
                sb.Append('0' ,(TOTALLINEMAXLENGTH -1)- sb.Length);                
            }
            else if (sb.Length > TOTALLINEMAXLENGTH )
            {
                sb.Remove(TOTALLINEMAXLENGTH + 1, sb.Length - TOTALLINEMAXLENGTH);
            }

        }

        /// <summary>
        /// Fills rows bottom-up for one item: its discounts first, then its flattened sub-items in
        /// reverse, then the item itself, so the item shows above its sub-items and its discounts
        /// follow them. Discounts and sub-items count OCBINDEX down here; the item's own row is
        /// counted down by the caller.
        /// </summary>
        private void AddMenuItems(MiSortedDetail sortedMi)
        {
            DbMenuItemDetail item = sortedMi.MenuItem;

            // Add related discount names for printing on OCB
            AddItemDiscounts(sortedMi.Discounts);
            
            // Combo meal mains and sides do not write their flattened sub-items.
            if (!item.IsComboMealMainOrSide)
            {
                List<SortedDetailBase> prefixsReversedList = Enumerable.Reverse(sortedMi.GetFlattenedMenuItemList()).
                                                                                  ToList();
                foreach(MiSortedDetail prefix in prefixsReversedList)
                {
                    AddMenuItems(prefix);
                    OCBINDEX--;
                }
            }

            // A voided item still takes a row count but writes no text, so that row is blanked.
            if (OCBINDEX != 0 && !item.Void)
            {
                string itemName = GetItemName(sortedMi);
                string amount = GetPriceString(sortedMi);
                string count;

                // Condiments and combo mains or sides get their count indented by two spaces.
                if (item.Cndmnt || item.IsComboMealMainOrSide)
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(' ', 2);
                    sb.Append(GetItemCount(sortedMi));
                    count = sb.ToString();
                }
                else
                {
                    count = GetItemCount(sortedMi);
                }

                CreateOCBItemLine(itemName, count, amount);                
            }
            else if (OCBINDEX != 0)
            {
                StringBuilder blank = mOCBDisplayList[OCBINDEX - 1];
                blank.Length = 0;
                blank.Append(' ', ITEMLINEMAXLENGTH);
            }
        }

        /// <summary>
        /// Name2OnOCB or Name3OnOCB select an expanded name; without either, or when that name is
        /// blank, the interface name is returned unchanged.
        /// </summary>
        private string GetItemName(MiSortedDetail sortedMi)
        {
            string name = string.Empty;
            string prefixName = string.Empty;
            DbMenuItemDetail item = sortedMi.MenuItem;

            if (item.Name2OnOCB)
            {
                name = item.GetExpandedName(mOp.CurrentLangId, mOp.CheckSession.RvcDesc,
                                            mOp.CheckSession.RvcConfig, mOp.DataStore, 
                                            true, false);
            }
            else if (item.Name3OnOCB)
            {
                name = item.GetExpandedName(mOp.CurrentLangId, mOp.CheckSession.RvcDesc,
                                            mOp.CheckSession.RvcConfig, mOp.DataStore,
                                            false, true);
            }

            if (StringUtils.IsBlank(name))
            {
                return sortedMi.UserInterfaceName;
            }

            // Prefix names, each followed by a space, go in front of an expanded name only;
            // prefixes No and Extra before Onion give "No Extra Onion".
            if (sortedMi.FormatPrefixOnCondimentLine)
            {
                foreach (MiSortedDetail prefix in sortedMi.Prefixs)
                {
                    prefixName = prefixName + prefix.Name + " ";
                }
                name = prefixName + name;
            }
            return name;
        }

        /// <summary>
        /// Each discount takes row OCBINDEX - 1 and moves OCBINDEX up one row.
        /// </summary>
        private void AddItemDiscounts(List<DscSortedDetail> discounts)
        {
            foreach (DscSortedDetail sortedDsc in discounts)
            {
                AddDiscount(sortedDsc);
                OCBINDEX--;
            }
        }

        private void AddDiscount(DscSortedDetail sortedDsc)
        {
            DbDiscountDetail item = sortedDsc.DetailItem as DbDiscountDetail;
            String itemName = FormatDiscountString(item.Name.ToString() == null ? String.Empty : item.Name.ToString());
            string amount = GetPriceString(sortedDsc);
            // Drops the first character of the formatted amount. An empty amount, when the
            // discount is 0, is left as it is.
            if (amount.Length > 0)
            {
                amount = amount.Remove(0, 1);
            }
            string count = GetItemCount(sortedDsc);
            CreateOCBItemLine(itemName, count, amount);

        }

        private void AddServiceCharge(SvcChgSortedDetail sortedSvcChg)
        {
            DbServiceChargeDetail item = sortedSvcChg.DetailItem as DbServiceChargeDetail;
            string itemName = item.Name.ToString() == null ? String.Empty : item.Name.ToString();
            string amount = GetPriceString(sortedSvcChg);
            string count = GetItemCount(sortedSvcChg);
            CreateOCBItemLine(itemName, count, amount);            
        }

        /// <summary>
        /// Builds row OCBINDEX - 1 as count, space and name, cut to ITEMMAXLENGTH and space-padded
        /// to ITEMLINEMAXLENGTH; a non-empty amount is then right-aligned over the padding.
        /// </summary>
        private void CreateOCBItemLine(string item, string count, string amount)
        {
            StringBuilder sb = mOCBDisplayList[OCBINDEX-1];
            sb.Length = 0;
            sb.Append(count);
            sb.Append(" ");
            sb.Append(item);
            if (sb.Length > ITEMMAXLENGTH)
            {
                sb.Length = ITEMMAXLENGTH;
            }

            int spaceCount = ITEMLINEMAXLENGTH - sb.Length;
            sb.Append(' ', spaceCount);            

            if (amount != String.Empty)
            {
                // Amounts longer than ITEMTOTALMAXLENGTH + 1 keep only their leftmost characters.
                if (amount.Length > (ITEMTOTALMAXLENGTH ) + 1)
                {
                    int excessLength = amount.Length - ((ITEMTOTALMAXLENGTH) + 1);
                    amount = amount.Remove((ITEMTOTALMAXLENGTH) + 1, excessLength);
                }
                StringBuilder sb2 = new StringBuilder(amount);
                sb2.Insert(0, " ");
                int sb2Length = sb2.Length;
                // Example: a 20-character row and amount 5.00 give sb2 " 5.00", 5 long; characters
                // 14 to 18 are removed, character 19 is kept and sb2 is appended, so the row stays
                // 20 long and ends in two spaces then 5.00.
                int valueToInsertAt = sb.Length - sb2Length - 1;

                sb.Remove(valueToInsertAt, sb2Length);
                sb.Append(sb2);
            }
        }

        private void CopyToList(List<StringBuilder> mOCBDisplayList, List<StringBuilder> mOCBDisplayListCopy)
        {
            foreach (StringBuilder sb in mOCBDisplayList)
            {
                StringBuilder sbCopy = new StringBuilder();
                sbCopy.Append(sb);
                mOCBDisplayListCopy.Add(sbCopy);
            }
        }

        /// <summary>
        /// Cuts the name to DISCOUNTMAXLENGTH before appending DISCOUNTSYMBOL; with a limit of 6,
        /// Employee becomes Employ plus the symbol.
        /// </summary>
        private string FormatDiscountString(string dsc)
        {
            if (dsc.Length > DISCOUNTMAXLENGTH)
            {
                int excessLength = dsc.Length - DISCOUNTMAXLENGTH;
                dsc = dsc.Remove(dsc.Length - excessLength, excessLength);
            }

            dsc += DISCOUNTSYMBOL;
            return dsc;
        }

        /// <summary>
        /// Zero amounts yield no price text, so their rows show no amount.
        /// </summary>
        private string GetPriceString(SortedDetailBase line)
        {
            if (line.Amount != 0)
            {
                return line.FormattedAmount;
            }
            return string.Empty;
        }

        private string GetItemCount(SortedDetailBase line)
        {
            return line.FormattedCount;
        }

        private void FormatData()
        {
            int lineNo = 0;
            foreach (StringBuilder sb in mOCBDisplayList)
            {
                lineNo++;
                sb.Insert(0, OCBHEADER + OCBLINENUMBERPREFIX + lineNo.ToString() + OCBLINENUMBERSUFFIX);
                sb.Append(OCBFOOTER);

            }
        }

        private void SendMessageToOCB()
        {           
            // Hands the formatted rows and the shared handle to the device manager.
            mOp.DeviceManager.SetOCB(mOCBDisplayList, handle);
        }
    }
}
