/*
 * Builds string-to-string dictionaries that carry posting, interface and totals data for a
 * property management system (PMS), and turns interface records into InterfaceDefinition objects.
 * Every value is stored as text: numbers and booleans through ToString, and amount lists joined by
 * GetAmountString. CreateInterfaceData and DicToInfDef mirror each other. The first writes
 * interface fields under fixed key names, and the second reads those same keys back through
 * CheckAndGetData, which turns lookup or conversion failures into exceptions with a readable
 * message. The totals and proration builders emit the same key set, so a consumer can read either
 * one the same way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.Ops.Common.Configuration;
using Elmetor.Ops.State;
using Elmetor.PosCore.Checks;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.LES.Interface;
using Elmetor.Ops.CommandHandlers;

namespace Elmetor.Ops.Common
{
    class PmsCommon
    {
        /// <summary>
        /// Short form keyed by a caller-supplied reference number. It carries only session-level
        /// fields, with no check or tender data.
        /// </summary>
        public static SerializableDictionary<string, string> CreatePmsData(OpsProcessor OP, string refNum)
        {
            SerializableDictionary<string, string> pmsData = new SerializableDictionary<string, string>();
            pmsData.Add("AccountId", refNum);
            pmsData.Add("TrainingMode", OP.TransactionState.TrainingModeActive.ToString());
            pmsData.Add("EmployeeSignedIn", OP.TransactionState.EmployeeSession.EmployeeSignedIn.ToString());
            // With no employee on the session, TransEmplNum is still added as an empty string, so
            // the key is always present.
            if (OP.TransactionState.EmployeeSession.Employee != null)
            {
                pmsData.Add("TransEmplNum", OP.TransactionState.EmployeeSession.Employee.ObjectNumber.ToString());
            }
            else
            {
                pmsData.Add("TransEmplNum", String.Empty);
            }
            pmsData.Add("WorkstationId", OP.TransactionState.UwsDef.WorkstationID.Value.ToString());

            //30216 Room Charge Posting Retain One-Page Sheet
            pmsData.Add("ReTransmit", false.ToString());
            pmsData.Add("ReTransmitUsingBackup", false.ToString());
            return pmsData;
        }

        /// <summary>
        /// Full tender posting payload, built from the guest check, the tender definition and the
        /// tender detail line. Several keys start as empty placeholders (the PMS result and
        /// selection fields) and are not filled here.
        /// </summary>
        public static SerializableDictionary<string, string> CreatePmsData(OpsProcessor OP, CheckSession CS, DataStoreClient DS, DbTenderMedia tmed, DbTenderMediaDetail tdtl, bool isRefund, decimal originallytendered = decimal.Zero)
        {
            SerializableDictionary<string, string> pmsData = new SerializableDictionary<string, string>();
            pmsData.Add("Payment", CS.GuestCheck.Payment.ToString());
            // A nonzero originallytendered overrides the detail total. For example, 25.00 posts
            // "25.00", while zero falls back to tdtl.Total. Because of this, an explicit zero
            // cannot be forced through this argument.
            pmsData.Add("Total", originallytendered != 0 ? originallytendered.ToString() : tdtl.Total.ToString());
            pmsData.Add("TotalDue", CS.GuestCheck.TotalDue.ToString());
            pmsData.Add("TrainingMode", OP.TransactionState.TrainingModeActive.ToString());
            pmsData.Add("TenderObjectNumber", tmed.ObjectNumber.ToString());
            pmsData.Add("PmsPostZeroTtl", tmed.PmsPostZeroTtl.ToString());
            pmsData.Add("Pms19RefNum", tmed.Pms19RefNum.ToString());
            pmsData.Add("LineNumVoid", tdtl.LineNumVoid.ToString());
            pmsData.Add("ReversePmsItmzrs", tmed.ReversePmsItmzrs.ToString());
            pmsData.Add("ProratePmsItmzrs", CS.RvcParm.General.ProratePmsItmzrs.ToString());
            pmsData.Add("ProratePmsNoCovers", CS.RvcParm.Confirm.ProratePmsNoCovers.ToString());
            pmsData.Add("DoNotNetPmtWChng", tmed.DoNotNetPmtWChng.ToString());
            string acctId = string.Empty;
            // AccountId is the Descriptor of the first reference entry with SubTypeNum 0. Later
            // entries are ignored, and if none matches the value is an empty string.
            foreach (DbReferenceDetail refEntry in tdtl.ReferenceEntries)
            {
                if (refEntry.SubTypeNum == 0)
                {
                    acctId = refEntry.Descriptor;
                    break;
                }
            }
            pmsData.Add("AccountId", acctId);
            pmsData.Add("ExpDate", String.Empty);
            pmsData.Add("TransEmplNum", OP.TransactionState.EmployeeSession.Employee.ObjectNumber.ToString());
            pmsData.Add("ChkEmplNum", CS.EmplSession.Employee.ObjectNumber.ToString());
            pmsData.Add("RvcObjNum", OP.TransactionState.RvcConfig.ObjectNumber.ToString());

            // Defaults to the current serving period. If the revenue center posts by beginning
            // serving period and the check recorded one (a nonzero ID), that period is read by ID
            // for the workstation's revenue center. If no record is found, 0 is posted.
            int servingPeriodNumber = CS.CurrentServingPeriod.Number;
            if (CS.RvcParm.Posting.UseBeginningServingPeriod && CS.GuestCheck.CheckServingPeriodID != 0)
            {
                var beginningServingPeriod = DS.ReadServingPeriodByID(OP.CurrentWsRvcId, CS.GuestCheck.CheckServingPeriodID);
                servingPeriodNumber = beginningServingPeriod != null ? beginningServingPeriod.ObjectNumber : 0;
            }

            pmsData.Add("SrvPd", servingPeriodNumber.ToString());
            pmsData.Add("ChkNum", CS.GuestCheck.CheckNumber.ToString());
            pmsData.Add("Covers", CS.GuestCheck.Covers.ToString());
            pmsData.Add("RefundFlag", isRefund.ToString());
            pmsData.Add("WorkstationId", CS.UwsDef.WorkstationID.Value.ToString());

            //30216 Room Charge Posting Retain One-Page Sheet
            pmsData.Add("ReTransmit", false.ToString());
            pmsData.Add("ReTransmitUsingBackup", false.ToString());

            //30020 offline posting retention
            pmsData.Add("OfflinePosting", false.ToString());

            pmsData.Add("SelectionFieldInfo", string.Empty);
            pmsData.Add("SelectionFieldNum", "0");
            pmsData.Add("PmsResult", string.Empty);
            pmsData.Add("PmsResponse", string.Empty);
            pmsData.Add("PmsSelection", string.Empty);


            // CheckOpenTime is split into a six-digit date and a six-digit 24-hour time. For
            // example, an open time of 14:05:09 gives Time "140509".
            pmsData.Add("Date", CS.GuestCheck.CheckOpenTime.ToString("yyMMdd"));
            pmsData.Add("Time", CS.GuestCheck.CheckOpenTime.ToString("HHmmss"));
            return pmsData;
        }

        /// <summary>
        /// Copies the DbInterface field by field. Name is resolved for langId, OptionBits is turned
        /// into a string, and the InterfaceID and ServiceID wrappers are unwrapped through .Value.
        /// </summary>
        public static InterfaceDefinition ConvertDbInterfaceToInterfaceDef(DbInterface inf, int langId)
        {
            return new InterfaceDefinition
            {
                InterfaceID = inf.InterfaceID.Value,
                ObjectNumber = inf.ObjectNumber,
                Name = inf.Name.GetString(langId),
                ServiceType = inf.ServiceType,
                OptionBits = inf.OptionBits.ToString(),
                ScriptName = inf.ScriptName,
                Timeout = inf.Timeout,
                PingFrequency = inf.PingFrequency,
                SimDbSync = inf.SimDbSync,
                SimDbDll = inf.SimDbDll,
                InterfaceType = inf.InterfaceType,
                TtyOptionBits = inf.TtyOptionBits,
                TtyDevice = inf.TtyDevice,
                TtyBaudRate = inf.TtyBaudRate,
                TtyWordLength = inf.TtyWordLength,
                TcpHost = inf.TcpHost,
                TcpPort = inf.TcpPort,
                BackupInterfaceNumber = inf.BackupInterfaceNumber,
                OfflineInterfaceNumber = inf.OfflineInterfaceNumber,
                SimDbInterfaceNumber = inf.SimDbInterfaceNumber,
                InterfaceServiceID = inf.ServiceID.Value,
                NameInternal = inf.NameInternal,
                EncodingType = inf.EncodingType
            };
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when inf is null or its InterfaceID is not
        /// valid. Callers must check for null.
        /// </summary>
        public static SerializableDictionary<string, string> CreateInterfaceData(DbInterface inf, int langId, string serviceURL)
        {
            if (inf == null || !inf.InterfaceID.Valid) return null;

            SerializableDictionary<string, string> infData = new SerializableDictionary<string, string>();

            infData.Add("InterfaceID", inf.InterfaceID.Value.ToString());
            infData.Add("ObjectNumber", inf.ObjectNumber.ToString());
            infData.Add("Name", inf.Name.GetString(langId));
            infData.Add("ServiceType", inf.ServiceType.ToString());
            infData.Add("OptionBits", inf.OptionBits.ToString());
            infData.Add("ScriptName", inf.ScriptName);
            infData.Add("Timeout", inf.Timeout.ToString());
            infData.Add("PingFrequency", inf.PingFrequency.ToString());
            infData.Add("SimDbSync", inf.SimDbSync.ToString());
            infData.Add("SimDbDll", inf.SimDbDll);
            infData.Add("InterfaceType", inf.InterfaceType.ToString());
            infData.Add("TtyOptionBits", inf.TtyOptionBits);
            infData.Add("TtyDevice", inf.TtyDevice);
            infData.Add("TtyBaudRate", inf.TtyBaudRate.ToString());
            infData.Add("TtyWordLength", inf.TtyWordLength.ToString());
            infData.Add("TcpHost", inf.TcpHost);
            infData.Add("TcpPort", inf.TcpPort.ToString());
            infData.Add("BackupInterfaceNumber", inf.BackupInterfaceNumber.ToString());
            infData.Add("OfflineInterfaceNumber", inf.OfflineInterfaceNumber.ToString());
            infData.Add("SimDbInterfaceNumber", inf.SimDbInterfaceNumber.ToString());
            infData.Add("InterfaceServiceID", inf.ServiceID.Value.ToString());
            infData.Add("NameInternal", inf.NameInternal);
            // ServiceURL comes from the caller, not the interface record. DicToInfDef reads every
            // key here except this one.
            infData.Add("ServiceURL", serviceURL);
            infData.Add("EncodingType", inf.EncodingType.ToString());
            return infData;
        }

        /// <summary>
        /// CallIsl on the tender chooses which PmsTotals calculation runs: GetCurrent when set, and
        /// GetCurrentStandardInterface otherwise.
        /// </summary>
        public static SerializableDictionary<string, string> CreatePmsTotalsData(DataStoreClient DS, GuestCheck check, DbTenderMedia tmedDef, DbTaxParameters taxParms, decimal chargeTipAmount)
        {
            SerializableDictionary<string, string> data = new SerializableDictionary<string, string>();
            PmsTotals pmsTotals = new PmsTotals();

            if (!tmedDef.CallIsl)
            {
                pmsTotals.GetCurrentStandardInterface(check, taxParms);
            }
            else
            {
                pmsTotals.GetCurrent(check, taxParms);
            }
            // Set after the totals call, so the posted tip is always the caller's amount, whatever
            // that call left in ChargedTip.
            pmsTotals.ChargedTip = chargeTipAmount;

            data.Add("PmsCovCnt", pmsTotals.CoverCount.ToString());
            data.Add("PmsChgTip", pmsTotals.ChargedTip.ToString());
            data.Add("PmsSlsItmzr", GetAmountString(pmsTotals.Sales.Values));
            data.Add("PmsDscSlsItmzr", GetAmountString(pmsTotals.Discounts.Values));
            // Always posted as the constant "0.0", whatever the check holds.
            data.Add("PmsTotDscItmzr", "0.0");
            data.Add("PmsTaxItmzr", GetAmountString(pmsTotals.Taxes.Values));
            data.Add("PmsDscItmzr", pmsTotals.Discount.ToString());
            data.Add("PmsSvcItmzr", pmsTotals.ServiceCharge.ToString());
            data.Add("PmsAsvcItmzr", pmsTotals.AutoServiceCharge.ToString());
            data.Add("PmsPostedSvcItmzr", pmsTotals.PostedServiceCharge.ToString());

            decimal pmsPrevChgTip = 0.0M, pmsPrevChgTtl = 0.0M;
            int pmsPrevCovCnt = 0;
            // Earlier PMS payments on the check fill these three values. They start at zero
            // because ref arguments must be definitely assigned. The count is posted under
            // PmsCovCntRmng.
            check.GetPmsPrevPmt(ref pmsPrevChgTtl, ref pmsPrevChgTip, ref pmsPrevCovCnt);
            data.Add("PmsPrevPmt", pmsPrevChgTtl.ToString());
            data.Add("PmsPrevChgTip", pmsPrevChgTip.ToString());
            data.Add("PmsCovCntRmng", pmsPrevCovCnt.ToString());

            return data;
        }

        /// <summary>
        /// Produces the same keys as CreatePmsTotalsData, but the values come from PmsProration,
        /// which fills pmsShardData from the tendered amount, the tip and the check's current base
        /// totals.
        /// </summary>
        public static SerializableDictionary<string, string> CreatePmsProrateData(DataStoreClient DS, GuestCheck check, DbTenderMedia tmedDef, DbTaxParameters taxParms, decimal tenderedAmount, decimal chargeTipAmount, int decimalPlaces)
        {
            PmsTotals pmsShardData = new PmsTotals();
            pmsShardData.ChargedTip = chargeTipAmount;

            var pmsPrevChgTtl = decimal.Zero;
            var pmsPrevChgTip = decimal.Zero;
            var pmsPrevCovCnt = 0;

            // Read before prorating, because the previous charged tip is an input to both
            // proration calls.
            check.GetPmsPrevPmt(ref pmsPrevChgTtl, ref pmsPrevChgTip, ref pmsPrevCovCnt);
            PmsProration prorator = new PmsProration(check, taxParms, decimalPlaces);
            // As in CreatePmsTotalsData, CallIsl chooses the proration variant. Here ChargedTip is
            // set before the call, so the prorator may change it.
            if (!tmedDef.CallIsl)
            {
                prorator.ProrateStandardInterface(pmsShardData, tenderedAmount, chargeTipAmount, pmsPrevChgTip, check.CurrentBaseTotals);
            }
            else
            {
                prorator.Prorate(pmsShardData, tenderedAmount, chargeTipAmount, pmsPrevChgTip, check.CurrentBaseTotals);
            }

            SerializableDictionary<string, string> data = new SerializableDictionary<string, string>();

            data.Add("PmsCovCnt", pmsShardData.CoverCount.ToString());
            data.Add("PmsChgTip", pmsShardData.ChargedTip.ToString());
            data.Add("PmsSlsItmzr", GetAmountString(pmsShardData.Sales.Values));
            data.Add("PmsDscSlsItmzr", GetAmountString(pmsShardData.Discounts.Values));
            data.Add("PmsTotDscItmzr", "0.0");
            data.Add("PmsTaxItmzr", GetAmountString(pmsShardData.Taxes.Values));
            data.Add("PmsDscItmzr", pmsShardData.Discount.ToString());
            data.Add("PmsSvcItmzr", pmsShardData.ServiceCharge.ToString());
            data.Add("PmsAsvcItmzr", pmsShardData.AutoServiceCharge.ToString());
            data.Add("PmsPostedSvcItmzr", pmsShardData.PostedServiceCharge.ToString());
            data.Add("PmsPrevPmt", pmsPrevChgTtl.ToString());
            data.Add("PmsPrevChgTip", pmsPrevChgTip.ToString());
            data.Add("PmsCovCntRmng", pmsPrevCovCnt.ToString());
            return data;
        }

        /// <summary>
        /// Joins amounts with "|" between them. For example, [1.50, 2.25] gives "1.50|2.25". An
        /// empty list gives "0.0", so the itemizer keys never carry an empty string. Each decimal
        /// keeps its own scale and is formatted with the current culture.
        /// </summary>
        private static string GetAmountString(List<decimal> amounts)
        {
            StringBuilder sb = new StringBuilder();
            foreach (decimal d in amounts)
            {
                sb.Append(d);
                sb.Append("|");
            }

            // Removes only the trailing separator. The guard keeps an empty builder from a
            // negative Remove index.
            if (sb.Length > 0)
                sb.Remove(sb.Length - 1, 1);

            if (sb.Length == 0)
                sb.Append("0.0");

            return sb.ToString();
        }

        /// <summary>
        /// Reads each InterfaceDefinition field from the keys written by CreateInterfaceData. The
        /// first missing key or bad value stops the read, and the exception reaches the caller, so
        /// no partly filled object is returned.
        /// </summary>
        public static InterfaceDefinition DicToInfDef(SerializableDictionary<string, string> dic)
        {
            InterfaceDefinition inf = new InterfaceDefinition();
            try
            {
                // Each cast must name exactly the type passed to CheckAndGetData. The boxed result
                // can only be unboxed to that type, so pairing typeof(short) with an (int) cast
                // would throw InvalidCastException here, outside the wrapping in CheckAndGetData.
                inf.InterfaceID = (int)CheckAndGetData(dic, "InterfaceID", typeof(int));
                inf.ObjectNumber = (int)CheckAndGetData(dic, "ObjectNumber", typeof(int));
                inf.Name = (string)CheckAndGetData(dic, "Name", typeof(string));
                inf.ServiceType = (short)CheckAndGetData(dic, "ServiceType", typeof(short));
                inf.OptionBits = (string)CheckAndGetData(dic, "OptionBits", typeof(string));
                inf.ScriptName = (string)CheckAndGetData(dic, "ScriptName", typeof(string));
                inf.Timeout = (int)CheckAndGetData(dic, "Timeout", typeof(int));
                inf.PingFrequency = (int)CheckAndGetData(dic, "PingFrequency", typeof(int));
                inf.SimDbSync = (int)CheckAndGetData(dic, "SimDbSync", typeof(int));
                inf.SimDbDll = (string)CheckAndGetData(dic, "SimDbDll", typeof(string));
                inf.InterfaceType = (short)CheckAndGetData(dic, "InterfaceType", typeof(short));
                inf.TtyOptionBits = (string)CheckAndGetData(dic, "TtyOptionBits", typeof(string));
                inf.TtyDevice = (string)CheckAndGetData(dic, "TtyDevice", typeof(string));
                inf.TtyBaudRate = (short)CheckAndGetData(dic, "TtyBaudRate", typeof(short));
                inf.TtyWordLength = (short)CheckAndGetData(dic, "TtyWordLength", typeof(short));
                inf.TcpHost = (string)CheckAndGetData(dic, "TcpHost", typeof(string));
                inf.TcpPort = (int)CheckAndGetData(dic, "TcpPort", typeof(int));
                inf.BackupInterfaceNumber = (int)CheckAndGetData(dic, "BackupInterfaceNumber", typeof(int));
                inf.OfflineInterfaceNumber = (int)CheckAndGetData(dic, "OfflineInterfaceNumber", typeof(int));
                inf.SimDbInterfaceNumber = (int)CheckAndGetData(dic, "SimDbInterfaceNumber", typeof(int));
                inf.InterfaceServiceID = (int)CheckAndGetData(dic, "InterfaceServiceID", typeof(int));
                inf.NameInternal = (string)CheckAndGetData(dic, "NameInternal", typeof(string));
                inf.EncodingType = (short)CheckAndGetData(dic, "EncodingType", typeof(short));
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return inf;
        }

        /// <summary>
        /// Returns a boxed value of the requested type. Callers index by key name, and any failure
        /// is turned into an Exception whose message starts with "PMS Data exception".
        /// </summary>
        private static object CheckAndGetData(SerializableDictionary<string, string> dataList, string indexer, Type type)
        {
            try
            {
                // Arrays are routed to the dictionary's own ToDecimalArray, because
                // Convert.ChangeType cannot build an array from a string.
                if (type == typeof(decimal[]))
                {
                    return dataList.ToDecimalArray(indexer);
                }
                else
                {
                    // Converts the stored string with the current culture. For example, "30" with
                    // typeof(short) gives a boxed short 30. A null string gives null for
                    // typeof(string) and throws InvalidCastException for value types.
                    return Convert.ChangeType(dataList[indexer], type);
                }
            }
            catch (InvalidCastException ex)
            {
                throw new Exception("PMS Data exception: " + Environment.NewLine + "Data type mismatch."
                    + Environment.NewLine + ex.Message, ex.InnerException);
            }
            catch (KeyNotFoundException ex)
            {
                throw new Exception("PMS Data exception: " + Environment.NewLine + "Name string \"" + indexer +
                    "\" does not have value." + Environment.NewLine + ex.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                string msg = "PMS Data exception: " + Environment.NewLine + "indexer=\"" + indexer + "\";type=" + type.Name
                    + Environment.NewLine + ex.Message;
                if (ex.InnerException != null)
                    msg += " \nInnerException: " + ex.InnerException;
                throw new Exception(msg, ex.InnerException);
            }
        }
    }
}
