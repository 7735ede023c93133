using System.Text;
using Elmetor.LES.Interface;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.DataStore.DbRecords.DbKey;
using Elmetor.TotalsPosting;

namespace Elmetor.Ops.CommandHandlers
{
    
    /// <summary>
    /// Reports a check moved between tables or revenue centres. The revenue centre and table
    /// formatting come from the old revenue centre.
    /// </summary>
    internal class TMSCheckTransferUpdate : TMSCommandHandler
    {
        protected DbRvcConfiguration    m_rvcOld;
        protected int                   m_nChkOld;
        protected string                m_guidOld;
        protected DbDiningTable         m_tblNew;
        
        //****************************************************
        public TMSCheckTransferUpdate(CommandHandlerBase handler) : base()
        {
            this.OpsProcessor = handler.OP;

            m_strMsg = "CX_REQ";
            m_strResponse = "CX_RSP";
        }

        //****************************************************
        protected override int GetRevenueCenter()
        {
            return m_rvcOld.ObjectNumber;
        }

        //****************************************************
        protected override string GetFormattedTable(DbDiningTable tbl)
        {
            // The table is formatted with the old revenue centre's parameters, so the table in the
            // request header matches the source revenue centre.
            return FormatTable(DS.ReadRevenueCenterParameter((int)m_rvcOld.RevCtrID), tbl);
        }

        //****************************************************
        protected override void AddMessageFields(InterfaceDefinition ifDef, StringBuilder sb)
        {
            sb.AppendFormat("{0:D4}{1}", m_nChkOld % 10000, FS); //CheckNO
            sb.AppendFormat("{0:D3}{1}", CS.RvcConfig.ObjectNumber % 1000, FS); //Destination Rvc
            sb.AppendFormat("{0}{1}", FormatTable(m_tblNew), FS); //Table Object Number
            // Both the old check number and the current one are sent, because they can differ
            // after the move.
            sb.AppendFormat("{0:D4}{1}", CS.GuestCheck.CheckNumber % 10000, FS); //FROM CheckNO
            sb.AppendFormat("{0}{1}", FormatGuid(m_guidOld), FS);
            sb.Append(FormatGuid(CS.GuestCheck.Guid));
        }

        //*****************************************
        /// <summary>
        /// SendUpdate for the case when the user is doing a "normal" check transfer
        /// (transferring the current check to a different table)..
        /// </summary>
        public void SendUpdate(CGwCheckTotal ttl)
        {
            InterfaceDefinition     ifDef = ValidInterface();
            if (ifDef == null)
            {
                return;
            }

            m_rvcOld = DS.ReadRvcConfigurationByID(new RevCtrID(ttl.RevCtrDbId));
            m_nChkOld= ttl.CheckNumber;
            m_guidOld= ttl.Guid.ToString();
            // The new table is read from the current check, which must already be on its
            // destination table.
            m_tblNew = DS.ReadDiningTableByID((int)CS.RvcConfig.RevCtrID, CS.GuestCheck.DiningTableID);
            DiningTableID           tblID = new DiningTableID(ttl.DiningTableID);

            // The request is addressed to the table the check came from, which is looked up in the
            // current revenue centre.
            SendMessage(DS.ReadDiningTableByID((int)CS.RvcConfig.RevCtrID, tblID), ifDef, false);
        }


        //*****************************************
        /// <summary>
        /// SendUpdate for the case when the user is doing an "adopt check" from another
        /// revenue center (essentially this is a transfer of a check between revenue centers).
        /// In this case we already have the check number, guid, and revenue center, so
        /// we only need the destination table...
        /// </summary>
        public void SendUpdate(DbRvcConfiguration rvc, DbDiningTable tbl)
        {
            InterfaceDefinition     ifDef = ValidInterface();
            if (ifDef == null)
            {
                return;
            }

            m_rvcOld = rvc;
            m_nChkOld= CS.GuestCheck.CheckNumber;
            m_guidOld= CS.GuestCheck.Guid;
            m_tblNew = DS.ReadDiningTableByID((int)CS.GuestCheck.RvcCfg.RevCtrID, CS.GuestCheck.DiningTableID);

            // The caller supplies the source table, which may belong to another revenue centre.
            SendMessage(tbl, ifDef, false);
        }
    }
}
