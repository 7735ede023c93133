using System.Linq;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Input
{
    /// <summary>
    /// Decimal variant of the number request; by default any decimal value is within range.
    /// </summary>
    public class NumberRequestExtensibility : BaseInputRequestExtensibility
    {
        public decimal Value;
        public decimal Minimum = decimal.MinValue;
        public decimal Maximum = decimal.MaxValue;
        public string Text;

        /// <summary>
        /// The page may take an initial value from the buffer.
        /// </summary>
        public decimal? InitialValue;

        /// <summary>
        /// Returns the full decimal value, fractional part included.
        /// </summary>
        public decimal IntValue
        {
            get
            {
                return this.Value;
            }
        }
    }
}
