using Elmetor.PosCore.Extensibility;
using Elmetor.PosCore.Extensibility.SIM;

// used by SimCode
namespace Elmetor.Ops.SIM.SystemVariables
{
    /// <summary>
    /// System variable to check the if discount is F&B meal(=1) or Merchandise(=0). Valid for SIM discount operation.
    /// </summary>
    class EmplDiscount : OpsSystemVariable
    {
        #region Public Properties
        internal override value_type Value
        {
            get 
            {
                int isFBMeal = 0;

                // Only a DiscountSave event yields a meaningful value. Other events return 0.
                if (Global.EventType == EventTypes.DiscountSave &&
                    Global.EventMonitorArgs != null)
                {
                    Elmetor.PosCore.Extensibility.Ops.OpsDiscountEventArgs discountArgs =
                        (Elmetor.PosCore.Extensibility.Ops.OpsDiscountEventArgs)Global.EventMonitorArgs;

                    if (discountArgs != null)
                    {
                        // The result is 1 when the discount definition is an employee meal,
                        // otherwise 0.
                        isFBMeal = discountArgs.DiscountDef.EmplMeal ? 1 : 0;
                    }
                }

                return new value_type(isFBMeal);
            }
        }
        #endregion
    }
}
