/*
 * Wraps the customer-facing rear display around the CustomerDisplay singleton; every member checks
 * Available first, so calls do nothing and sizes read 0 when no display is active.
 */
using Elmetor.Ops.Hardware;

namespace Elmetor.Ops
{
    public class PosDevices
    {
        public RearDisplay RearDisplay { get { return _RearDisplay; } }
        private RearDisplay _RearDisplay = new RearDisplay();
    }

    public class RearDisplay
    {
        /// <summary>
        /// Read fresh on each access, so Available always reflects the current singleton and its
        /// active state.
        /// </summary>
        private CustomerDisplay _CD { get { return CustomerDisplay.Instance; } }

        public bool Available { get { return _CD != null && _CD.CustomerDisplayActive(); } }

        public int Rows { get { int rows = 0; if (Available) { rows = _CD.Rows; } return rows; } }
        public int Columns { get { int cols = 0; if (Available) { cols = _CD.Columns; } return cols; } }

        public void Clear()
        {
            if (Available)
            {
                // Every entry of the new array is null, so with Rows equal to 2 two null lines are
                // sent before the custom text is cleared.
                string[] blankDisplay = new string[Rows];
                Display(blankDisplay);
                _CD.ClearCustomText();
            }           
        }

        public void Display(string[] lines)
        {
            if (Available)
            {
                _CD.SetCustomText(lines);
            }
        }
    }
}
