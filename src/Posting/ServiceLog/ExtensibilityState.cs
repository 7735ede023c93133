using System;
using System.Collections.Generic;
using System.Text;
using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.Implementation;

namespace Elmetor.Ops.Posting.ServiceLog
{
    /// <summary>
    /// The extension applications part of the service log.
    /// </summary>
    internal static class Extensibility
    {
        /// <summary>
        /// One line for each extension application running on this workstation (its execution
        /// environment), with its interface id when withInterfaceId is set.
        /// </summary>
        public static string GetActiveExtensibilityApplicationState(OpsProcessor op, bool withInterfaceId)
        {
            StringBuilder sb = new StringBuilder();
            ExecutionEnvironmentRepository repository = op != null ? op.OpsExecutionEnvironments : null;
            IList<ExecutionEnvironment> environments = repository != null ? repository.GetExecutionEnvironments() : null;
            if (environments == null || environments.Count == 0)
            {
                sb.AppendLine("none");
                return sb.ToString();
            }
            foreach (ExecutionEnvironment environment in environments)
            {
                string name = environment.Context != null ? environment.Context.Name : string.Empty;
                if (withInterfaceId)
                {
                    sb.AppendLine(string.Format("{0} (interface {1})", name, environment.InterfaceId));
                }
                else
                {
                    sb.AppendLine(name);
                }
            }
            return sb.ToString();
        }
    }
}
