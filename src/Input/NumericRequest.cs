using System;
using System.Linq;

using Elmetor.PosCore.Common;
using Elmetor.PosCore.Common.Classes;
using Elmetor.PosCore.Text;

namespace Elmetor.Ops.Input
{
    /// <summary>
    /// Asks the cashier for a whole number between Minimum and Maximum.
    /// </summary>
    public class NumericRequest : BaseInputRequest
    {
        #region Public methods/properties

        public void Init(TranslatedText tt, Enum title, Enum prompt, NumberRange rangeType)
        {
            this.Title = new TransTextString(title, tt);
            this.Prompt = new TransTextString(prompt, tt);

            long min, max;
            CommonUtils.GetRange(rangeType, out min, out max);

            this.Minimum = min;
            this.Maximum = max;
        }


        /// <summary>
        /// A fixed-text request accepts any Int64 value.
        /// </summary>
        public override void Init(string title, string prompt)
        {
            this.Title = new FixedString(title);
            this.Prompt = new FixedString(prompt);
            this.Minimum = Int64.MinValue;
            this.Maximum = Int64.MaxValue;
        }

        public bool IsGeneric = false;

        public long Value;
        /// <summary>
        /// -1 for both bounds means no range has been set yet by Init.
        /// </summary>
        public long Minimum = -1;
        public long Maximum = -1;
        public string Text;

        /// <summary>
        /// When the page needs it, this defines the physical minimum size of
        /// the buffer used for input.
        /// </summary>
        public int BufferLength;

        /// <summary>
        /// The page may take an initial value from the buffer.
        /// </summary>
        public long? InitialValue;

        /// <summary>
        /// Conversion of Value into an integer.
        /// </summary>
        public int IntValue
        {
            // Truncating cast; values outside the Int32 range wrap instead of failing.
            get
            {
                return (int)this.Value;
            }
        }

        #endregion
    }
}
