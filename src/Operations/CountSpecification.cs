/*
 * Holds an item count as a fraction, a numerator over a denominator, and fills it from keyboard
 * entry or from a decimal. Parse treats an empty keyboard buffer as a count of one. Otherwise it
 * reads a decimal and hands it to Read, which rejects values over 9999 or equal to zero before
 * converting. Count and Value read the fraction back, and both give zero while the denominator is
 * zero.
 */
using System;
using System.Globalization;
using System.Timers;
using System.Windows.Forms;




using Elmetor.Ops.Input;
using Elmetor.Ops.OpsText;
using Elmetor.PosCore;
using Elmetor.PosCore.Common;
using Elmetor.PosCore.DataStore;
using Elmetor.PosCore.DataStore.DbRecords;
using Elmetor.PosCore.Printing;
using Elmetor.Portability;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Elmetor.Ops.Operations
{
    public class CountSpecification
    {
        public bool HadEntry;   // we had a kb entry before etrance into op proc

        public int Numerator;   // first number in a fraction
        public int Denominator; // second number in a fraction
        public int Count
        {
            get 
            {
                if (Denominator != 0)
                {
                    // Integer division truncates, so a numerator of 3 over 2 gives a Count of 1
                    // while Value gives 1.5.
                    return Numerator / Denominator;
                }
                else
                {
                    return 0;
                }
            }
            set
            {
                // A whole count, as the count constructor makes it.
                Numerator = value;
                Denominator = 1;
            }
        }
        public bool IsWhole // true if denominator is 1
        {
            get
            {
                return Denominator == 1;
            }
        }
        public decimal Value
        {
            get
            {
                if (Denominator == 0)
                {
                    return Decimal.Zero;
                }
                else
                {
                    return (decimal)Numerator / (decimal)Denominator;
                }
            }
            set
            {
                // If the conversion fails, the count falls back to 0 over 1, so Value reads zero
                // and IsWhole is true.
                if (!MathUtils.DecimalToFraction(value, out Numerator, out Denominator))
                {
                    Numerator = 0;
                    Denominator = 1;
                }
            }
        }
        /// <summary>
        /// Starts at one, and neither Parse nor Read changes it.
        /// </summary>
        public decimal KbEntryValue = Decimal.One;  // if we had a kb entry before entering op proc

        /// <summary>
        /// Leaves Denominator at zero, so Count and Value read zero until a count is set.
        /// </summary>
        public CountSpecification()
        { }
        public CountSpecification(int count)
        {
            HadEntry = false;
            Numerator = count;
            Denominator = 1;
        }

        public CommandResult Parse(KeyboardData kb, NumberFormatInfo numFmtInfo)
        {
            if (kb.IsEmpty)
            {
                // An empty entry means one item, stored as 1 over 1.
                HadEntry = false;
                Numerator = 1;
                Denominator = 1;
                return CommandResult.Success;
            }
            else
            {
                HadEntry = true;
                decimal value;
                if (!kb.Read(out value, numFmtInfo))
                {
                    // HadEntry stays true here, and the keyboard read's own error result goes back
                    // to the caller.
                    return kb.LastReadResult;
                }
                return Read(value);
            }
        }

        /// <summary>
        /// convert the passed in decimal value to a fraction
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public CommandResult Read(decimal value)
        {
            // sanity check the fraction
            if (value > 9999m)
            {
                // Only the upper bound is checked here: 10000 fails, while 0.5 passes on to
                // conversion.
                return new CommandResult(EErrorIds.ERR_OPS_QTY_TOO_LARGE);
            }
            if (value == Decimal.Zero)
            {
                return new CommandResult(EErrorIds.ERR_MI_QUANTITY_ZERO);
            }
            // convert to a fraction
            if (!MathUtils.DecimalToFraction(value, out Numerator, out Denominator))
            {
                return new CommandResult(EErrorIds.ERR_OPS_FRACTION_CONVERT_FAIL);
            }
            return CommandResult.Success;
        }
    }
}
