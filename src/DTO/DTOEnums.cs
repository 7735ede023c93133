/*
 * Enumerations for check list keys, check workflow types and courier list filters.
 */
namespace Elmetor.Ops.DTO
{
    public enum DTOCheckListKey
    {
        None = 0,
        /// <summary>
        /// These keys are spaced by hundreds, so their values are set explicitly.
        /// </summary>
        ActiveChecks = 100,
        FutureChecks = 200
    }

    public enum DTOCheckListWorkflowType
    {
        None,
        Delivery,
        Takeout,
        Curbside
    }

    public enum DTOCourierListFilter
    {
        Any,
        Assigned,
        Unassigned
    }
}
