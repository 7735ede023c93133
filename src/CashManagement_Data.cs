
/*
 * Holds small internal data types: cash drawer settings, physical keyboard modifier state, and an
 * empty MacroText class.
 */
namespace Elmetor.Ops
{
   internal struct CashManagementData
   {
      internal int ActiveCashDrawer;
      internal bool AllowCashManagmentOnCE;

      /// <summary>
      /// Resets only the drawer number; AllowCashManagmentOnCE keeps its value.
      /// </summary>
      internal void Clear()
      {
         ActiveCashDrawer = 0;
      }
   }

   internal class PhysicalKeyboard
   {
       internal bool IsPhysicalKeyboard { get; set; }
       internal int CapsLockOn { get; set; }  
       internal bool LeftShiftOn { get; set; }
       internal bool RightShiftOn { get; set; }

   }

    class MacroText
    {
    }
}
