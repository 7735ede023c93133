namespace Elmetor.Ops
{
    /// <summary>
    /// An employee entry of an employee selection list; the multi selection request moves it
    /// between the employee list and the team member list.
    /// </summary>
    public class EmployeeSelectionRequestEntry : EmployeeInfo
    {
        public EmployeeSelectionRequestEntry(EmployeeInfo ei)
            : base(ei)
        {
        }
    }
}
