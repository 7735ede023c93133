// Stand-in for the systems the interface link reaches: a table management system, which keeps the status and
// checks of each table from the messages it is sent (Output/TableManagementSystem.json), and a hotel system, which
// holds its guests by reference (room) number (Data/Pms/Guests.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Elmetor.PMS.PmsBase
{
    /// <summary>A table as the table management system keeps it.</summary>
    public class TableManagementTable
    {
        public string Rvc { get; set; }
        public string Table { get; set; }
        public string Status { get; set; }
        public List<string> Checks { get; set; } = new List<string>();
    }

    /// <summary>
    /// The table management system: a request is "nn name{FS}rvc{FS}table{FS}fields...". A table status update
    /// (TSU_REQ) sets the table's status to the action sent; a transfer (TTU_REQ, check number then revenue
    /// center and new table) moves the check from the request's table to the new table. Each request is answered
    /// with its response name and status 0.
    /// </summary>
    internal static class TableManagementHost
    {
        private const char FS = '\x1c';

        private static List<TableManagementTable> sTables;

        private static string KeptFile
        {
            get { return Path.Combine(Elmetor.TotalsPosting.CheckAndPostingService.OutputFolder, "TableManagementSystem.json"); }
        }

        public static string Answer(string request)
        {
            string[] fields = request.Substring(3).Split(FS);
            string name = fields[0];
            lock (typeof(TableManagementHost))
            {
                if (sTables == null)
                {
                    sTables = (File.Exists(KeptFile) ? JsonConvert.DeserializeObject<List<TableManagementTable>>(File.ReadAllText(KeptFile)) : null)
                        ?? new List<TableManagementTable>();
                }
                string rvc = fields[1];
                TableManagementTable table = Table(rvc, fields[2]);
                if (name == "TSU_REQ")
                {
                    table.Status = fields[3];
                }
                else if (name == "TTU_REQ")
                {
                    string check = fields[3].TrimStart('0');
                    table.Checks.Remove(check);
                    Table(rvc, fields[5]).Checks.Add(check);
                }
                File.WriteAllText(KeptFile, JsonConvert.SerializeObject(sTables, Formatting.Indented));
            }
            return request.Substring(0, 2) + " " + name.Replace("_REQ", "_RSP") + FS + "0";
        }

        private static TableManagementTable Table(string rvc, string table)
        {
            TableManagementTable kept = sTables.FirstOrDefault(t => t.Rvc == rvc && t.Table == table.Trim());
            if (kept == null)
            {
                kept = new TableManagementTable { Rvc = rvc, Table = table.Trim() };
                sTables.Add(kept);
            }
            return kept;
        }
    }

    /// <summary>A guest of the hotel.</summary>
    public class HotelGuest
    {
        public string Reference { get; set; }
        public string Name { get; set; }
    }

    /// <summary>The hotel system: the guests it holds, by reference number.</summary>
    internal static class HotelHost
    {
        public static HotelGuest Guest(string reference)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(HotelHost).Assembly.Location) ?? string.Empty, "Data", "Pms", "Guests.json");
            List<HotelGuest> guests = File.Exists(file)
                ? JsonConvert.DeserializeObject<List<HotelGuest>>(File.ReadAllText(file))
                : new List<HotelGuest>();
            return guests.FirstOrDefault(g => g.Reference == reference);
        }
    }
}
