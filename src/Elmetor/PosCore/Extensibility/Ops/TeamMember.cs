using System;
using System.Collections;
using Elmetor.PosCore.Extensibility;

namespace Elmetor.PosCore.Extensibility.Ops
{
    /// <summary>
    /// One employee of the team that serves a check.
    /// </summary>
    public abstract class TeamMember
    {
        public abstract long EmployeeID { get; internal set; }
    }
}
