/*
 * Reports a check's totals and, when configured, its menu item detail to the TMS interface.
 * SendUpdate first sends one totals message. When detail sending is on, it then walks the
 * flattened menu item list and sends the flagged items in batches of at most MAX_DETAIL. The
 * m_fTtl flag and the m_dtl list are the state shared with AddMessageFields: SendUpdate sets them
 * before each SendMessage call, and the callback uses them to pick the totals layout or the detail
 * layout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.LES.Interface;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;

namespace Elmetor.Ops.CommandHandlers
{
    
    internal class TMSCheckUpdate : TMSCommandHandler
    {
        /// <summary>
        /// Exactly this many itemizer amounts are written: itemizers missing from the check are
        /// sent as zero, and any beyond this count are not sent.
        /// </summary>
        internal const int      NUM_SALES_ITEMIZERS = 8;
        /// <summary>
        /// Batch size for detail messages; each detail message carries at most this many items.
        /// </summary>
        internal const int      MAX_DETAIL = 4;
        /// <summary>
        /// Menu item names longer than this are cut to this many characters.
        /// </summary>
        internal const int      MAX_MI_NAME = 16;

        protected string        m_strCncyFmt;
        protected bool          m_fTtl;
        protected List<DbMenuItemDetail>  m_dtl;
        
        //****************************************************
        public TMSCheckUpdate(CommandHandlerBase handler) : base()
        {
            this.OpsProcessor = handler.OP;
            // Builds the currency format from the base currency decimal places. With 2 places the
            // result is {0:F2}{1}, so 12.5 is written as 12.50 followed by FS.
            m_strCncyFmt= String.Format("{0}0:F{1}{2}{0}1{2}", '{', CS.BaseCurrencyDp, '}');
        }

        //****************************************************
        protected override void AddMessageFields(InterfaceDefinition ifDef, StringBuilder sb)
        {
            if (m_fTtl)
            {
                AddTotalFields(ifDef, sb);
            }
            else
            {
                AddDetailFields(ifDef, sb);
            }
        }

        //****************************************************
        protected void AddTotalFields(InterfaceDefinition ifDef, StringBuilder sb)
        {
            // D with no width pads nothing, so check 12345 is sent as 2345 and check 7 as 7,
            // unlike the four-digit fields sent by the other TMS handlers.
            sb.AppendFormat("{0:D}{1}", CS.GuestCheck.CheckNumber % 10000, FS); //Check Number
            sb.AppendFormat(m_strCncyFmt, CS.GuestCheck.Subtotal, FS);
            sb.AppendFormat(m_strCncyFmt, CS.GuestCheck.Tax, FS);
            sb.AppendFormat(m_strCncyFmt, CS.GuestCheck.CurrentBaseTotals.ServiceChargeTotal, FS);
            sb.AppendFormat(m_strCncyFmt, CS.GuestCheck.Discount, FS);
            // The amount sent in this field is payment plus total due.
            sb.AppendFormat(m_strCncyFmt, CS.GuestCheck.Payment + CS.GuestCheck.TotalDue, FS);
            for (int i = 0; i < NUM_SALES_ITEMIZERS; ++i)
            {
                // Guards against a check whose itemizer array is shorter than NUM_SALES_ITEMIZERS.
                if (i<CS.GuestCheck.CurrentBaseTotals.SalesItemizer.Length)
                {
                    sb.AppendFormat(m_strCncyFmt, CS.GuestCheck.CurrentBaseTotals.SalesItemizer[i], FS);
                }
                else
                {
                    sb.AppendFormat(m_strCncyFmt, 0, FS);
                }
            }
            sb.Append(FormatGuid(CS.GuestCheck.Guid));
        }

        //****************************************************
        protected void AddDetailFields(InterfaceDefinition ifDef, StringBuilder sb)
        {
            sb.AppendFormat("{0:D}{1}", CS.GuestCheck.CheckNumber % 10000, FS); //Check Number
            // The entry count, menu item number and itemizer index are each followed by a space
            // before FS; the other detail fields are not.
            sb.AppendFormat("{0} {1}", m_dtl.Count, FS); //Number of Entries
            foreach(DbMenuItemDetail dtl in m_dtl)
            {
                sb.AppendFormat("{0} {1}", dtl.MiObjNum, FS);
                // The name is trimmed of trailing spaces before the length test, so padding never
                // counts. A 20-character name keeps its first 16 characters.
                string              s = dtl.Name.GetText((long)OP.CurrentLangId).TrimEnd();
                if (s.Length>MAX_MI_NAME)
                {
                    s = s.Substring(0, MAX_MI_NAME);
                }
                sb.AppendFormat("{0}{1}", s, FS);
                sb.AppendFormat("{0}{1}", dtl.SalesCount, FS);
                sb.AppendFormat("{0} {1}", dtl.SlsItmzrIndex, FS);
                sb.AppendFormat(m_strCncyFmt, dtl.Total, FS);
            }
            sb.Append(FormatGuid(CS.GuestCheck.Guid));
        }

        //*****************************************
        public void SendUpdate()
        {
            // check if we need to send this info to the TMS...
            if (!CS.RvcParm.Tms.SendChkTtlStatus ||
                !FidelioInterface())
            {
                return;
            }
            if (CS.GuestCheck.TF_REOPENED_CHECK ||
                CS.GuestCheck.TF_CLSD_CHK_EDIT)
            {
                return;
            }

            InterfaceDefinition     ifDef = ValidInterface();
            if (ifDef == null)
            {
                return;
            }

            // The table is read once and reused for the totals message and every detail batch.
            DbDiningTable           tbl = DS.ReadDiningTableByID((int)CS.GuestCheck.RvcCfg.RevCtrID, 
                                            CS.GuestCheck.DiningTableID);

            // send the total interface...
            m_strMsg = "CT_REQ"; 
            m_strResponse = "CT_RSP";
            // The flag must be true before this SendMessage so that AddMessageFields writes totals
            // instead of detail.
            m_fTtl = true;
            SendMessage(tbl, ifDef, true);
            
            // check if they want to send the detail info to the TMS...
            if (CS.RvcParm.Tms.SendChkDtlStatus)
            {
                m_strMsg = "CD_REQ"; 
                m_strResponse = "CD_RSP";
                m_fTtl = false;
                // The list is created with room for one batch and is reused for every batch by
                // clearing it.
                m_dtl = new List<DbMenuItemDetail>(MAX_DETAIL);
                foreach(DbMenuItemDetail dtl in CS.GuestCheck.Detail.GetFlattenedMenuItemList())
                {
                    // Only items flagged for the detail message are counted toward a batch.
                    if (dtl.SendInChkdtlTmsMsg)
                    {
                        m_dtl.Add(dtl);
                        // A full batch is sent and then cleared. For example, 9 flagged items give
                        // batches of 4, 4 and 1.
                        if (m_dtl.Count == MAX_DETAIL)
                        {
                            SendMessage(tbl, ifDef, false);
                            m_dtl.Clear();
                        }
                    }
                }
                // Sends the last partial batch. With no flagged items, no detail message is sent
                // at all.
                if (m_dtl.Count>0)
                {
                    SendMessage(tbl, ifDef, false);
                }
            }
        }
    }
}
