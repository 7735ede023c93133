// Stand-in for the local posting service's in-process report engine: it builds a report from the checks this
// workstation posted to the check and posting service, as the report's definition in the configuration asks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using Elmetor.LES.EGateway;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.TotalsPosting;

namespace Elmetor.LocalReporting
{
    /// <summary>
    /// The in-process report handler of the local posting service. A report is found by its number (a custom
    /// report by its object number) and built from the definition given with the request, else from the one in
    /// the configuration. A definition is a list of items separated by ';' or a new line: "By=Employee" gives one
    /// section per employee, every other item "label=figure" one line. The figures are summed over the posted
    /// checks of the revenue center ("RvcID", 0 or none: all) and employee ("EmplID", 0 or none: all):
    /// ClosedChecks, OpenChecks, SubTotal, ServiceCharge, Tax and Total (the three before summed) of the closed
    /// checks, Due (still owed on the open checks), and the lists Tenders (the net amount of each tender media) and
    /// Items (the count and amount of each menu item sold), which come from the lines posted with the checks.
    /// A time card ("EmployeeLaborRequestParams" given) also has Punches (each clock in and out the labor service
    /// kept for the employee in the range asked, with its hours) and Hours (the hours of those clocked out).
    /// </summary>
    public class LocalReportHandler
    {
        private const int DefaultWidth = 40;

        public ReportMetaData RunSimphonyReport(ReportMetaData metaData, CStartAndEndLogger logger, ref uint tick,
            ref Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc)
        {
            int number;
            string name;
            string definition;
            if (metaData == null || !int.TryParse(metaData["ReportNumber"], out number) || !FindReport(metaData, number, out name, out definition))
            {
                rc = Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.ERC_InvalidCmd;
                return null;
            }

            ReportMetaData result = metaData.Clone();
            List<Section> sections = Build(definition, ToLong(metaData["RvcID"]), ToLong(metaData["EmplID"]), Punches(metaData["EmployeeLaborRequestParams"]));
            int decimals = ToInt(metaData.CurrencyDecimalDigits, 2);
            string separator = metaData.CurrencyDecimalSeparator as string;

            bool printable = false;
            bool kiosk = false;
            bool xml = false;
            int typeCode = 0;
            metaData.GetReportType(ref printable, ref kiosk, ref typeCode, ref xml);
            if (kiosk)
            {
                int width = ToInt(metaData.ReportWidth, DefaultWidth);
                result.FortyColumnOutput = Lines(name, sections, width > 0 ? width : DefaultWidth, decimals, separator);
            }
            if (printable)
            {
                result.HtmlReportOutput = Html(name, sections, decimals, separator);
            }
            if (xml)
            {
                result.XmlReportOutput = Xml(number, name, sections, decimals);
            }
            result.DiagnosticMsg = string.Format(CultureInfo.InvariantCulture, "Report {0} from {1} posted checks",
                number, sections.Sum(s => s.Checks));

            if (logger != null)
            {
                logger.AppendTiming(ref tick, "Local report handler: report " + number);
            }
            rc = Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.EGATEWAY_RC_NO_ERROR;
            return result;
        }

        /// <summary>The report's name and definition: a custom report's record, else the report definition of the number.</summary>
        private static bool FindReport(ReportMetaData metaData, int number, out string name, out string definition)
        {
            name = null;
            definition = metaData.ReportDefinition;
            DataStoreClient dataStore = DataStoreClient.Current;
            if (string.Equals(metaData["IsCustomReport"], bool.TrueString, StringComparison.OrdinalIgnoreCase))
            {
                DbCustomReport custom = dataStore == null ? null : dataStore.Table<DbCustomReport>().FirstOrDefault(r => r.ObjectNumber == number);
                if (custom != null)
                {
                    name = custom.Name == null ? null : custom.Name.GetText();
                    if (string.IsNullOrEmpty(definition))
                    {
                        definition = custom.Definition;
                    }
                }
            }
            else
            {
                object report;
                if (ReportingCommon.ReportDictionary.TryGetValue(number, out report) && report is DbReportDefinition)
                {
                    name = ((DbReportDefinition)report).Name;
                    if (string.IsNullOrEmpty(definition))
                    {
                        definition = ((DbReportDefinition)report).Definition;
                    }
                }
            }
            return !string.IsNullOrEmpty(definition);
        }

        // ---- figures ----

        private class Line
        {
            public string Label;
            public decimal? Amount;
            public int? Count;
            public bool Heading;
        }

        private class Section
        {
            public string Title;
            public int Checks;
            public List<Line> Lines = new List<Line>();
        }

        /// <summary>The punches the labor service answers for the labor request given (none without one).</summary>
        private static List<ELMETOR.myLabor.Proxy.Parameters.LaborDetails> Punches(string laborRequest)
        {
            List<ELMETOR.myLabor.Proxy.Parameters.LaborDetails> punches = new List<ELMETOR.myLabor.Proxy.Parameters.LaborDetails>();
            if (string.IsNullOrEmpty(laborRequest))
            {
                return punches;
            }
            Elmetor.EGatewayHandlerCommon.CGwErrorCode code;
            string answer = ELMETOR.myLabor.Proxy.LaborService.Handle(CGwLaborMessageType.eLaborEmployeeLaborRequestMessage, laborRequest, out code);
            if (code != Elmetor.EGatewayHandlerCommon.CGwErrorCode.OK || string.IsNullOrEmpty(answer))
            {
                return punches;
            }
            using (System.IO.StringReader reader = new System.IO.StringReader(answer))
            {
                var details = new System.Xml.Serialization.XmlSerializer(typeof(ELMETOR.myLabor.Proxy.Parameters.EmployeeLaborDetails)).Deserialize(reader)
                    as ELMETOR.myLabor.Proxy.Parameters.EmployeeLaborDetails;
                if (details != null && details.details != null)
                {
                    punches.AddRange(details.details.OrderBy(p => p.clockInDateTime));
                }
            }
            return punches;
        }

        private static List<Section> Build(string definition, long rvcId, long employeeId, List<ELMETOR.myLabor.Proxy.Parameters.LaborDetails> punches)
        {
            List<KeyValuePair<string, string>> items = definition
                .Split(new[] { ';', '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(i => i.Trim())
                .Where(i => i.Length > 0)
                .Select(i =>
                {
                    int eq = i.LastIndexOf('=');
                    return eq < 0 ? new KeyValuePair<string, string>(i, i) : new KeyValuePair<string, string>(i.Substring(0, eq).Trim(), i.Substring(eq + 1).Trim());
                })
                .ToList();
            bool byEmployee = items.Any(i => string.Equals(i.Key, "By", StringComparison.OrdinalIgnoreCase) && string.Equals(i.Value, "Employee", StringComparison.OrdinalIgnoreCase));
            items.RemoveAll(i => string.Equals(i.Key, "By", StringComparison.OrdinalIgnoreCase));

            List<CGwCheckTotal> closed = CheckAndPostingService.ReadClosedCheckTotals(rvcId > 0 ? (int)rvcId : 0, 0);
            List<CGwCheckTotal> open = CheckAndPostingService.ReadCheckTotals(null)
                .Where(t => rvcId <= 0 || t.RevCtrDbId == rvcId).ToList();
            // Training checks are no sales: they stay out of the figures.
            closed = closed.Where(t => !Training(t)).ToList();
            open = open.Where(t => !Training(t)).ToList();
            if (employeeId > 0)
            {
                closed = closed.Where(t => t.EmployeeID == employeeId).ToList();
                open = open.Where(t => t.EmployeeID == employeeId).ToList();
            }

            List<Section> sections = new List<Section>();
            if (byEmployee)
            {
                foreach (long employee in closed.Select(t => t.EmployeeID).Concat(open.Select(t => t.EmployeeID)).Distinct().OrderBy(e => e))
                {
                    Section section = Figures(items, closed.Where(t => t.EmployeeID == employee).ToList(), open.Where(t => t.EmployeeID == employee).ToList(), punches);
                    section.Title = EmployeeTitle(employee);
                    sections.Add(section);
                }
            }
            else
            {
                sections.Add(Figures(items, closed, open, punches));
            }
            return sections;
        }

        private static Section Figures(List<KeyValuePair<string, string>> items, List<CGwCheckTotal> closed, List<CGwCheckTotal> open,
            List<ELMETOR.myLabor.Proxy.Parameters.LaborDetails> punches)
        {
            Section section = new Section();
            section.Checks = closed.Count + open.Count;
            foreach (KeyValuePair<string, string> item in items)
            {
                switch (item.Value.ToLowerInvariant())
                {
                    case "closedchecks":
                        section.Lines.Add(new Line { Label = item.Key, Count = closed.Count });
                        break;
                    case "openchecks":
                        section.Lines.Add(new Line { Label = item.Key, Count = open.Count });
                        break;
                    case "subtotal":
                        section.Lines.Add(new Line { Label = item.Key, Amount = closed.Sum(t => t.SubTotal) });
                        break;
                    case "servicecharge":
                        section.Lines.Add(new Line { Label = item.Key, Amount = closed.Sum(t => t.ServiceCharge) });
                        break;
                    case "tax":
                        section.Lines.Add(new Line { Label = item.Key, Amount = closed.Sum(t => t.Tax) });
                        break;
                    case "total":
                        section.Lines.Add(new Line { Label = item.Key, Amount = closed.Sum(t => t.SubTotal + t.ServiceCharge + t.Tax) });
                        break;
                    case "due":
                        section.Lines.Add(new Line { Label = item.Key, Amount = open.Sum(t => t.Due) });
                        break;
                    case "tenders":
                        section.Lines.Add(new Line { Label = item.Key, Heading = true });
                        foreach (var tender in PostedItems<DbTenderMediaDetail>(closed).GroupBy(d => Name(d)))
                        {
                            section.Lines.Add(new Line { Label = "  " + tender.Key, Amount = tender.Sum(d => d.Total) });
                        }
                        break;
                    case "items":
                        section.Lines.Add(new Line { Label = item.Key, Heading = true });
                        foreach (var sold in PostedItems<DbMenuItemDetail>(closed).GroupBy(d => Name(d)))
                        {
                            section.Lines.Add(new Line { Label = "  " + sold.Key, Count = sold.Sum(d => d.Quantity == 0 ? 1 : d.Quantity), Amount = sold.Sum(d => d.Total) });
                        }
                        break;
                    case "punches":
                        // Each punch: its day, clock in and out times and job, with its hours once clocked out.
                        section.Lines.Add(new Line { Label = item.Key, Heading = true });
                        foreach (ELMETOR.myLabor.Proxy.Parameters.LaborDetails punch in punches)
                        {
                            bool clockedOut = punch.clockOutDateTime != DateTime.MinValue;
                            section.Lines.Add(new Line
                            {
                                Label = string.Format(CultureInfo.InvariantCulture, "  {0:MM/dd HH:mm}-{1} job {2}", punch.clockInDateTime,
                                    clockedOut ? punch.clockOutDateTime.ToString("HH:mm", CultureInfo.InvariantCulture) : string.Empty, punch.jobCode),
                                Amount = clockedOut ? Hours(punch) : (decimal?)null
                            });
                        }
                        break;
                    case "hours":
                        section.Lines.Add(new Line { Label = item.Key, Amount = punches.Where(p => p.clockOutDateTime != DateTime.MinValue).Sum(p => Hours(p)) });
                        break;
                    default:
                        section.Lines.Add(new Line { Label = item.Key, Heading = true });
                        break;
                }
            }
            return section;
        }

        /// <summary>Whether the check was posted as a training check (its training status bit).</summary>
        private static bool Training(CGwCheckTotal check)
        {
            int bit = global::Elmetor.PosCore.Checks.CheckStatusBit.training - 1;
            return check.Status != null && check.Status.Length > bit / 8 && (check.Status[bit / 8] & (1 << (bit % 8))) != 0;
        }

        private static decimal Hours(ELMETOR.myLabor.Proxy.Parameters.LaborDetails punch)
        {
            return Math.Round((decimal)(punch.clockOutDateTime - punch.clockInDateTime).TotalHours, 2);
        }

        /// <summary>The lines of the kind, not voided, posted with the checks (the checks whose lines are kept).</summary>
        private static IEnumerable<T> PostedItems<T>(List<CGwCheckTotal> checks) where T : CheckDetailItem
        {
            foreach (CGwCheckTotal check in checks)
            {
                Elmetor.PosCore.Checks.CheckDetail lines = Elmetor.PosCore.Posting.PostTotals.PostedLines(check.Guid.ToGuid().ToString("D"));
                if (lines == null)
                {
                    continue;
                }
                foreach (T item in lines.Items.OfType<T>())
                {
                    if (!item.Void && !item.CurrentRndVoid)
                    {
                        yield return item;
                    }
                }
            }
        }

        private static string Name(CheckDetailItem item)
        {
            return item.Name == null || string.IsNullOrEmpty(item.Name.GetText()) ? item.ItemObjectNumber.ToString(CultureInfo.InvariantCulture) : item.Name.GetText();
        }

        private static string EmployeeTitle(long employeeId)
        {
            DbEmployee employee = DataStoreClient.Current == null ? null : DataStoreClient.Current.ReadEmployeeByID(new Elmetor.PosCore.DataStore.DbRecords.DbKey.EmployeeID(employeeId));
            if (employee == null)
            {
                return employeeId.ToString(CultureInfo.InvariantCulture);
            }
            return employee.ObjectNumber.ToString(CultureInfo.InvariantCulture) + " " + employee.FirstNamePlusLastName;
        }

        // ---- outputs ----

        private static string Value(Line line, int decimals, string separator)
        {
            string amount = null;
            if (line.Amount.HasValue)
            {
                amount = line.Amount.Value.ToString("F" + decimals, CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(separator))
                {
                    amount = amount.Replace(".", separator);
                }
            }
            if (line.Count.HasValue && amount != null)
            {
                return line.Count.Value.ToString(CultureInfo.InvariantCulture) + "  " + amount;
            }
            return amount ?? (line.Count.HasValue ? line.Count.Value.ToString(CultureInfo.InvariantCulture) : string.Empty);
        }

        private static string[] Lines(string name, List<Section> sections, int width, int decimals, string separator)
        {
            List<string> lines = new List<string>();
            lines.Add(name ?? string.Empty);
            lines.Add(DateTime.Now.ToString("g", CultureInfo.CurrentCulture));
            lines.Add(new string('-', width));
            foreach (Section section in sections)
            {
                if (section.Title != null)
                {
                    lines.Add(section.Title);
                }
                foreach (Line line in section.Lines)
                {
                    string value = Value(line, decimals, separator);
                    int room = Math.Max(1, width - value.Length);
                    string label = line.Label.Length >= room ? line.Label.Substring(0, room - 1) : line.Label;
                    lines.Add(label.PadRight(room) + value);
                }
                lines.Add(new string('-', width));
            }
            return lines.ToArray();
        }

        private static string Html(string name, List<Section> sections, int decimals, string separator)
        {
            StringBuilder html = new StringBuilder();
            html.Append("<html><body><h3>").Append(SecurityElement.Escape(name ?? string.Empty)).Append("</h3>");
            foreach (Section section in sections)
            {
                if (section.Title != null)
                {
                    html.Append("<h4>").Append(SecurityElement.Escape(section.Title)).Append("</h4>");
                }
                html.Append("<table>");
                foreach (Line line in section.Lines)
                {
                    html.Append("<tr><td>").Append(SecurityElement.Escape(line.Label)).Append("</td><td>")
                        .Append(SecurityElement.Escape(Value(line, decimals, separator))).Append("</td></tr>");
                }
                html.Append("</table>");
            }
            html.Append("</body></html>");
            return html.ToString();
        }

        private static string Xml(int number, string name, List<Section> sections, int decimals)
        {
            StringBuilder xml = new StringBuilder();
            xml.Append("<Report Number=\"").Append(number.ToString(CultureInfo.InvariantCulture)).Append("\" Name=\"")
                .Append(SecurityElement.Escape(name ?? string.Empty)).Append("\">");
            foreach (Section section in sections)
            {
                xml.Append("<Section Name=\"").Append(SecurityElement.Escape(section.Title ?? string.Empty)).Append("\">");
                foreach (Line line in section.Lines)
                {
                    xml.Append("<Line Label=\"").Append(SecurityElement.Escape(line.Label.Trim())).Append("\"");
                    if (line.Count.HasValue)
                    {
                        xml.Append(" Count=\"").Append(line.Count.Value.ToString(CultureInfo.InvariantCulture)).Append("\"");
                    }
                    if (line.Amount.HasValue)
                    {
                        xml.Append(" Amount=\"").Append(line.Amount.Value.ToString("F" + decimals, CultureInfo.InvariantCulture)).Append("\"");
                    }
                    xml.Append("/>");
                }
                xml.Append("</Section>");
            }
            xml.Append("</Report>");
            return xml.ToString();
        }

        private static long ToLong(string text)
        {
            long value;
            return long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static int ToInt(object value, int fallback)
        {
            if (value == null)
            {
                return fallback;
            }
            int result;
            return int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) && result >= 0 ? result : fallback;
        }
    }
}
