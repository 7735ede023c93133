// Stand-in for the enterprise client libraries: point-of-sale types, analytics events and the team service client (local reporting: LocalReporting.cs).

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
