/*
 * A team member whose employee id can be set only from within this assembly.
 */
using Elmetor.PosCore.Extensibility;
namespace Elmetor.PosCore.Extensibility.Ops {
    [APIIgnoreClass()]
    public class OpsTeamMember : TeamMember {
        public override long EmployeeID { get; internal set; }
    }
}
