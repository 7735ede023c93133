/*
 * Holds the Ops processor, the shared SIM global state and the Ops SIM context on the base
 * simulation environment, so all three are reachable from it.
 */
using System.Net.Sockets;
using System.Windows.Forms;
using Elmetor.LES;
using Elmetor.LES.EGateway;
using Elmetor.Ops;
using Elmetor.PMS.PmsBase;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.Ops.SIM.Commands;
using Elmetor.Ops.SIM.SystemVariables;
using Elmetor.Ops.SIM.Functions;

namespace Elmetor.Ops.SIM
{
    /// <summary>
    /// Overridden simulation environment.
    /// </summary>
    class OpsBaseEnvironment : SimBaseEnvironment
    {
        public OpsProcessor OP;
        public OpsSimGlobal OpsSimGlobal;
        public OpsSimContext OpsSimContext;
    }
}
