/*
 * Tells the SIM framework which types are Ops commands, functions or system variables. It uses the
 * same namespace-and-base-class rule that OpsSimContext applies when it builds its tables. The
 * namespaces are this type's namespace plus ".Commands", ".Functions" or ".SystemVariables", so
 * Initialize must run before any of the three checks.
 */
using System;
using Elmetor.PosCore.Extensibility.SIM;
using Elmetor.Ops.SIM.Commands;
using Elmetor.Ops.SIM.Functions;
using Elmetor.Ops.SIM.SystemVariables;

/// <summary>
/// Identifies simulation commands/functions/system variables for Ops
/// </summary>
namespace Elmetor.Ops.SIM
{
    public class OpsSimFeaturesRevealer : SimFeaturesRevealer
    {
        private string _CmdNs;
        private string _FuncNs;
        private string _SysvarNs;

        protected override void Initialize()
        {
            Type t = GetType();
            _CmdNs = t.Namespace + ".Commands";
            _FuncNs = t.Namespace + ".Functions";
            _SysvarNs = t.Namespace + ".SystemVariables";
        }

        protected override bool IsCommand(Type type)
        {
            return type.Namespace == _CmdNs && type.IsSubclassOf(typeof(OpsSimCommand));
        }
        protected override bool IsFunction(Type type)
        {
            // Any exception raised while checking a type counts as "not a function", so one bad
            // type does not stop the scan. IsCommand has no such guard.
            try
            {
                return type.Namespace == _FuncNs && type.IsSubclassOf(typeof(OpsSimfunction));
            }
            catch (Exception)
            {
                return false;
            }
        }
        protected override bool IsSystemVariable(Type type)
        {
            try
            {
                return type.Namespace == _SysvarNs && type.IsSubclassOf(typeof(OpsSystemVariable));
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
