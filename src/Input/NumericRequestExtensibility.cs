using System.Linq;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Input
{
    /// <summary>
    /// Whole-number request whose bounds are decimals, so the limits can be compared without a
    /// cast.
    /// </summary>
    public class NumericRequestExtensibility : BaseInputRequestExtensibility
    {
        #region Public methods/properties
        /// <summary>
        /// Value is a long while the bounds are decimal; comparing them widens Value.
        /// </summary>
        public long Value;
        public decimal Minimum = decimal.MinValue;
        public decimal Maximum = decimal.MaxValue;
        public string Text;

        /// <summary>
        /// The page may take an initial value from the buffer.
        /// </summary>
        public long? InitialValue;

        /// <summary>
        /// Conversion of Value into an integer.
        /// </summary>
        public long IntValue
        {
            get
            {
                return this.Value;
            }
        }


        #endregion
    }
}
