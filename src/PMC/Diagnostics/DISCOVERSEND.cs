using System;

namespace Elmetor.Ops.PMC.Diagnostics
{
	/// <summary>
	/// A structure that contains DISCOVER response information
	/// </summary>
	/// <remarks>
	/// This is used to transfer the DISCOVER response information between the discovery thread and the main thread.
	/// Multi-byte integers are converted into network byte order.
	/// </remarks>
	[Serializable]
	public struct DISCOVERSEND
	{
		/// <summary>
		/// Magic number of the response.
		/// </summary>
		public uint Magic;

		/// <summary>
		/// Device version (in network byte order)
		/// </summary>
		public short DVersion;

		/// <summary>
		/// Function code
		/// </summary>
		public byte Function;

		/// <summary>
		/// Unused field
		/// </summary>
		public byte Filler;

		/// <summary>
		/// Device address
		/// </summary>
		public byte[] Address;

		/// <summary>
		/// Device serial number
		/// </summary>
		public byte[] SerialNumber;

		/// <summary>
		/// Device's IP address (in network byte order)
		/// </summary>
		public int IpAddress;

		/// <summary>
		/// Device's network mask (in network byte order)
		/// </summary>
		public int Mask;

		/// <summary>
		/// Device's gateway (in network byte order)
		/// </summary>
		public int Gateway;

		/// <summary>
		/// Device DHCP flag
		/// </summary>
		public byte DhcpFlag;

		/// <summary>
		/// Device's firmware version
		/// </summary>
		public byte[] FirmwareVersion;

		/// <summary>
		/// Device's firmware date
		/// </summary>
		public byte[] FirmwareDate;

		/// <summary>
		/// Device's printer name
		/// </summary>
		public byte[] PrinterName;

		/// <summary>
		/// Device's nodigital printer serial number
		/// </summary>
		public byte[] PrinterSerialNumber;

		/// <summary>
		/// Device's network flags
		/// </summary>
		public byte[] Flags;

		/// <summary>
		/// Device's DIP switch settings
		/// </summary>
		public byte DipSwitchSettings;

		/// <summary>
		/// Device's network name
		/// </summary>
		public byte[] DeviceName;

		/// <summary>
		/// Reserved field
		/// </summary>
		public ulong ReservedField;
	};
}
