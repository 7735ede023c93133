/*
 * Names a report parameter, says whether it accepts several values, and holds its values.
 */
using System.Collections.Generic;

namespace Elmetor.Ops.Reports
{
    public struct AdditionalReportParameter
    {
        public string Name;
        public bool AllowMultipleValues;
        public List<string> ParameterValues;
    }
}
