// Stand-in for the data store option bits: a row of on/off flags, configured as a string of 0s and 1s, numbered from 1.
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Elmetor.PosCore.DataStore.DbRecords
{
    [JsonConverter(typeof(BitsJsonConverter))]
    public partial class Bits
    {
        private bool[] mBits;

        public Bits()
            : this(0)
        {
        }

        public Bits(int size)
        {
            mBits = new bool[Math.Max(0, size)];
        }

        public Bits(string flags)
        {
            flags = flags ?? string.Empty;
            mBits = flags.Select(c => c == '1').ToArray();
        }

        public int Count
        {
            get { return mBits.Length; }
        }

        public bool AnyBitsSet
        {
            get { return mBits.Any(b => b); }
        }

        public bool CheckBit(int bit)
        {
            return bit >= 1 && bit <= mBits.Length && mBits[bit - 1];
        }

        public void SetBit(int bit)
        {
            Set(bit, true);
        }

        public void ResetBit(int bit)
        {
            Set(bit, false);
        }

        public void ResetAll()
        {
            mBits = new bool[mBits.Length];
        }

        public bool[] ToBoolArray()
        {
            return (bool[])mBits.Clone();
        }

        private void Set(int bit, bool value)
        {
            if (bit < 1)
            {
                return;
            }
            if (bit > mBits.Length)
            {
                Array.Resize(ref mBits, bit);
            }
            mBits[bit - 1] = value;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(mBits.Length);
            foreach (bool b in mBits)
            {
                sb.Append(b ? '1' : '0');
            }
            return sb.ToString();
        }

        public static implicit operator string(Bits bits)
        {
            return bits == null ? null : bits.ToString();
        }

        public static implicit operator Bits(string flags)
        {
            return new Bits(flags);
        }
    }

    /// <summary>The tax rates that apply, as bits (rate 1 = bit 1).</summary>
    public partial class TaxRates : Bits
    {
        public TaxRates()
        {
        }

        public TaxRates(string flags)
            : base(flags)
        {
        }

        /// <summary>The bits packed eight to a byte, rate 1 in the lowest bit of the first byte.</summary>
        public byte[] GetBytes()
        {
            bool[] bits = ToBoolArray();
            byte[] bytes = new byte[(bits.Length + 7) / 8];
            for (int i = 0; i < bits.Length; i++)
            {
                if (bits[i])
                {
                    bytes[i / 8] |= (byte)(1 << (i % 8));
                }
            }
            return bytes;
        }

        /// <summary>Keeps only the rates that are also set in the mask.</summary>
        public void Mask(Bits mask)
        {
            for (int bit = 1; bit <= Count; bit++)
            {
                if (mask != null && !mask.CheckBit(bit))
                {
                    ResetBit(bit);
                }
            }
        }
    }

    /// <summary>Writes bits as their string of 0s and 1s and reads them back.</summary>
    public class BitsJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(Bits).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string flags = reader.Value == null ? string.Empty : reader.Value.ToString();
            return Activator.CreateInstance(objectType, flags);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }
    }
}
