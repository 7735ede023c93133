/*
 * Declares an empty class with no members or behavior.
 */
namespace Elmetor.Ops.Test
{
    class GMSReason
    {
    }
}
