// Stand-in for the enterprise client libraries: point-of-sale types, analytics events, local reporting and the team service client.

namespace Elmetor.CAL
{
    public enum EMcrsCALPosType
    {
        McrsCALPosTypeSimphony2MultiTenant,
        McrsCALPosTypeSimphony2Standard,
    }

}

namespace Elmetor.Analytics.Events
{
    public class EventService
    {
    }
}

namespace Elmetor.LocalReporting
{
    /// <summary>
    /// The in-process report handler of the local posting service. This stand-in has no report engine: a report
    /// request is logged and answered with an error code, so the caller falls back to its own handling.
    /// </summary>
    public class LocalReportHandler
    {
        public T RunSimphonyReport<T>(T metaData, Elmetor.LES.EGateway.CStartAndEndLogger logger, ref uint tick,
            ref Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC rc) where T : class
        {
            if (logger != null)
            {
                logger.AppendTiming(ref tick, "Local report handler: no local report engine");
            }
            rc = Elmetor.LES.EGateway.EGatewayDefs.EGatewayRC.ERC_InvalidCmd;
            return null;
        }
    }
}

namespace Elmetor.EnterpriseServiceClient.UtilityTeamService
{
    /// <summary>
    /// The enterprise team service client: the team of a check is worked out by the workstation's own team
    /// service (Elmetor.Ops.UtilityTeamService in the calling assembly), from the check's team information.
    /// </summary>
    public static class UtilityTeamService
    {
        public static dynamic GetTeamInfoFromTeamInformation(object checkSession)
        {
            if (checkSession == null)
            {
                return null;
            }
            System.Type own = checkSession.GetType().Assembly.GetType("Elmetor.Ops.UtilityTeamService");
            System.Reflection.MethodInfo method = own == null ? null : own.GetMethod("GetTeamInfoFromTeamInformation",
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            return method == null ? null : method.Invoke(null, new[] { checkSession });
        }
    }
}
