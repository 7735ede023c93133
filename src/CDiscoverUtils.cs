using System;
using System.Linq;
using System.Net;
using System.Text;
using Elmetor.Ops.PMC.Diagnostics;

namespace Elmetor.Ops
{
    /// <summary>
    /// Conversions between the fields of a network printer discovery packet and the text shown
    /// and entered in the printer diagnostics.
    /// </summary>
    public static class CDiscoverUtils
    {
        /// <summary>
        /// The device (MAC) address as hex bytes separated by dashes, e.g. "00-11-22-AA-BB-CC".
        /// </summary>
        public static string GetFormatedAddress(byte[] address)
        {
            if (address == null)
            {
                return string.Empty;
            }
            return string.Join("-", address.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The ASCII text of a fixed width field, up to its first zero byte, without padding.
        /// </summary>
        public static string GetStringFromByteArray(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            int length = Array.IndexOf(data, (byte)0);
            if (length < 0)
            {
                length = data.Length;
            }
            return Encoding.ASCII.GetString(data, 0, length).Trim();
        }

        /// <summary>
        /// The device name as a zero padded ASCII field of the packet's device name width;
        /// longer names are cut to the width.
        /// </summary>
        public static byte[] GetBytesFromName(string name)
        {
            byte[] field = new byte[CPrinterDiscovery.DEVICENAMELENGTH];
            if (!string.IsNullOrEmpty(name))
            {
                byte[] text = Encoding.ASCII.GetBytes(name);
                Array.Copy(text, field, Math.Min(text.Length, field.Length));
            }
            return field;
        }

        /// <summary>
        /// The network flag bytes as hex digits, two a byte, in packet order.
        /// </summary>
        public static string GetFormattedFlag(byte[] flags)
        {
            if (flags == null)
            {
                return string.Empty;
            }
            return string.Concat(flags.Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The firmware version bytes as "major.minor".
        /// </summary>
        public static string GetFormattedVersion(byte[] version)
        {
            if (version == null || version.Length == 0)
            {
                return string.Empty;
            }
            return string.Join(".", version.Select(b => b.ToString()));
        }

        /// <summary>
        /// The DIP switch settings as one character a switch, switch 1 first ('1' on, '0' off);
        /// empty when the packet carries no flags.
        /// </summary>
        public static string GetDipSwitches(byte settings, string flag)
        {
            if (string.IsNullOrEmpty(flag))
            {
                return string.Empty;
            }
            StringBuilder switches = new StringBuilder(8);
            for (int bit = 0; bit < 8; bit++)
            {
                switches.Append((settings & (1 << bit)) != 0 ? '1' : '0');
            }
            return switches.ToString();
        }

        /// <summary>
        /// The status byte (the first byte) of the formatted flag, as its two hex digits.
        /// </summary>
        public static string GetFormattedStatus(string flag)
        {
            return FlagByte(flag, 0);
        }

        /// <summary>
        /// The interface byte (the second byte) of the formatted flag, as its two hex digits.
        /// </summary>
        public static string GetFormattedIntfc(string flag)
        {
            return FlagByte(flag, 1);
        }

        /// <summary>
        /// A dotted IPv4 address from the address field as read from the packet (first octet
        /// in the low byte).
        /// </summary>
        public static string GetFormatedIpAddress(int address)
        {
            return new IPAddress(BitConverter.GetBytes(address)).ToString();
        }

        /// <summary>
        /// The address field for a dotted IPv4 address (first octet in the low byte), 0 when
        /// the text is not an address.
        /// </summary>
        public static int GetStringToAddressInt(string address)
        {
            if (!CheckIPAddress(address))
            {
                return 0;
            }
            byte[] octets = address.Trim().Split('.').Select(byte.Parse).ToArray();
            return BitConverter.ToInt32(octets, 0);
        }

        /// <summary>
        /// True for a dotted IPv4 address of four numbers from 0 to 255.
        /// </summary>
        public static bool CheckIPAddress(string address)
        {
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            string[] parts = address.Trim().Split('.');
            byte octet;
            return parts.Length == 4 && parts.All(p => p.Length > 0 && p.All(char.IsDigit) && byte.TryParse(p, out octet));
        }

        public static uint HostToNetworkOrder(uint value)
        {
            return unchecked((uint)IPAddress.HostToNetworkOrder(unchecked((int)value)));
        }

        private static string FlagByte(string flag, int index)
        {
            if (string.IsNullOrEmpty(flag) || flag.Length < (index + 1) * 2)
            {
                return string.Empty;
            }
            return flag.Substring(index * 2, 2);
        }
    }
}
