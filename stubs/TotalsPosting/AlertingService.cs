// Stand-in for the alerting service behind the check and posting service: it keeps the alerts workstations send it
// (Output/Alerts.xml), marks the ones acknowledged, and answers a request for alerts with the ones it keeps for the
// employee or the alerts named.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Elmetor.PosCore.Common.Classes;

namespace Elmetor.TotalsPosting
{
    public static class AlertingService
    {
        private static readonly object sLock = new object();
        private static List<AlertData> sAlerts;

        private static string AlertsFile
        {
            get { return Path.Combine(CheckAndPostingService.OutputFolder, "Alerts.xml"); }
        }

        /// <summary>
        /// Answers an alerts message: "SetAlerts" (alerts raised, kept), "AckAlerts" (an alert acknowledged, its
        /// states taken), "GetAlerts" (answered with the kept alerts of the employee or named); null for any other.
        /// </summary>
        public static NetworkResponse Answer(NetworkMessage message)
        {
            lock (sLock)
            {
                if (sAlerts == null)
                {
                    sAlerts = File.Exists(AlertsFile) ? (List<AlertData>)Serializer.XmlToObject(File.ReadAllText(AlertsFile), typeof(List<AlertData>)) : new List<AlertData>();
                }
                switch (message.Command)
                {
                    case "SetAlerts":
                    case "AckAlerts":
                        List<AlertData> sent = message.Command == "SetAlerts"
                            ? message.DataAsUnicode.XmlToObject(typeof(List<AlertData>)) as List<AlertData> ?? new List<AlertData>()
                            : new List<AlertData> { message.DataAsUnicode.XmlToObject(typeof(AlertData)) as AlertData };
                        foreach (AlertData alert in sent.Where(a => a != null))
                        {
                            AlertData kept = sAlerts.FirstOrDefault(a => a.Ident == alert.Ident);
                            if (kept == null)
                            {
                                sAlerts.Add(alert);
                            }
                            else
                            {
                                kept.Merge(alert);
                            }
                        }
                        File.WriteAllText(AlertsFile, sAlerts.ObjectToXml());
                        return new NetworkResponse { IsSuccess = true };

                    case "GetAlerts":
                        AlertsRequest request = message.DataAsUnicode.XmlToObject(typeof(AlertsRequest)) as AlertsRequest;
                        List<AlertData> answer = sAlerts.Where(a => request != null
                            && (a.SourceEmpID == request.EmployeeID || (request.Identifiers != null && request.Identifiers.Contains(a.Ident)))).ToList();
                        return new NetworkResponse { IsSuccess = true, DataAsUnicode = answer.ObjectToXml() };
                }
                return null;
            }
        }
    }
}
