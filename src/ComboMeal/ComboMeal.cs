/*
 * Enumerations for combo meals: an authorization type, a meal size where zero means unsized, and
 * combo states numbered from one.
 */
namespace Elmetor.Ops.ComboMeal
{
    internal enum auth_type
    {
        AUTH_VOID_TYPE = 1,
        AUTH_PRIV_GRP_TYPE = 2
    };

    internal enum COMBO_MEAL_SIZE { 
        NotSized = 0,
        /// <summary>
        /// Size1 to Size4 take values 1 to 4, since numbering continues after NotSized = 0.
        /// </summary>
        Size1, 
        Size2, 
        Size3, 
        Size4
    }

    internal enum COMBO_STATE
    {
        COMBO_INACTIVE = 1,
        COMBO_ORDER,
        COMBO_SUBSTITUTE,
        COMBO_ORDER_PENDING,
        COMBO_GET_NEXT_SIDE
    }
}
