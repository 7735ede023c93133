/*
 * Finds printers on the local network and sends them settings, using UDP broadcast datagrams on
 * one fixed port. Each outgoing message is a DISCOVERSEND struct that ToByteArray serializes into
 * a fixed-size buffer. ChangeByteToStruct reads replies back in the same field order. DoDiscovery
 * broadcasts a find request and collects every parsable reply into PrinterList until the socket
 * goes quiet. DoConfiguration broadcasts one configure message built by GetConfigStruct and does
 * not wait for an answer. Every failure is logged and rethrown to the caller.
 */
namespace Elmetor.Ops.PMC.Diagnostics
{
    using Elmetor.EGatewayHandlerCommon;
    using Elmetor.LES.EGateway;
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
    /// Class holds functions / constants to communicate with the IP printers
    /// via a UDP broadcast message.
    /// </summary>
    public class CPrinterDiscovery
    {
        //Local Properties
        public const int DISCOVERCONFIGTIMEOUT = 2000;
        /// <summary>
        /// Destination UDP port for both the find and the configure broadcasts.
        /// </summary>
        public const int DISCOVERPORT = 10004;
        /// <summary>
        /// Sent in every outgoing header after conversion to network byte order.
        /// </summary>
        public const uint DISCOVERMAGICNUMBER = 0xbeeffaceu;
        public const Int16 DISCOVERVERSION = 0x01;
        public const byte DISCOVERFUNCTIONFIND = 0x00;
        public const byte DISCOVERFUNCTIONCONFIGURE = 0x02;
        /// <summary>
        /// Byte lengths of the fixed-size array fields; ChangeByteToStruct and ToByteArray use them
        /// in the same order, so the field offsets match on both sides.
        /// </summary>
        public const int MACADDRESSLENGTH = 0x06;
        public const int SERIALNUMBERLENGTH = 0xa;
        public const int VERSIONLENGTH = 0x2;
        public const int VERSIONDATELENGTH = 0xc;
        public const int PRINTERNAMELENGTH = 0xa;
        public const int PRINTERSERIALLENGTH = 0x10;
        public const int FLAGLENGTH = 0x4;
        public const int DEVICENAMELENGTH = 0x1a;

        /// <summary>
        /// Size of every outgoing buffer (140 bytes); the fields at their nominal lengths fill the
        /// first 116 bytes, and the last 24 stay zero.
        /// </summary>
        public const int DISCOVERYPACKETSIZE = 0x8c;
        /// <summary>
        /// DoDiscovery replaces this list on each call, so it only ever holds replies from the
        /// latest discovery.
        /// </summary>
        public List<CDiscoverPacket> PrinterList { get; set; }

        /// <summary>
        /// Configure the printer
        /// </summary>
        /// <param name="discoverPacket">Discovery struct</param>
        public void DoConfiguration(CDiscoverPacket discoverPacket)
        {
            try
            {
                // The socket lives only for this one send and is disposed by the using block.
                using (Socket sendPacket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    byte[] sendData = ToByteArray(GetConfigStruct(discoverPacket));

                    // Without the broadcast option, SendTo to the broadcast address fails with a
                    // SocketException.
                    sendPacket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    IPEndPoint ep = new IPEndPoint(IPAddress.Broadcast, DISCOVERPORT);
                    // A short send counts as a failure; the exception is caught below, logged
                    // again and rethrown.
                    if (sendPacket.SendTo(sendData, ep) != sendData.Length)
                    {
                        LogUtils.LogAlways("Configuration packet sent error", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled);
                        throw new Exception("Discovery configuration packets send error");
                    }
                    LogUtils.LogAlways("Configuration packet sent", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled);
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogException("Exception configuring IP printer", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled, ex, ErrorCode.EXIT_CODE_UNSPECIFIC_FAILURE);
                // Rethrown so the caller learns the configuration was not sent.
                throw;
            }
        }

        /// <summary>
        /// Identify all printers on the network
        /// </summary>
        /// <returns></returns>
        public bool DoDiscovery()
        {
            // Replaced before any network work, so earlier results never mix in; if an exception
            // escapes, the list keeps the replies gathered before it.
            PrinterList = new List<CDiscoverPacket>();

            try
            {
                using (Socket sendPacket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    // Only the header is filled in; ToByteArray writes zeros for every other
                    // field.
                    byte[] sendData = ToByteArray(new DISCOVERSEND
                    {
                        Magic = CDiscoverUtils.HostToNetworkOrder(DISCOVERMAGICNUMBER),
                        DVersion = IPAddress.HostToNetworkOrder(DISCOVERVERSION),
                        Function = DISCOVERFUNCTIONFIND
                    });
                    sendPacket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                    
                    IPEndPoint ep = new IPEndPoint(IPAddress.Broadcast, DISCOVERPORT);
                    // SendTo binds the unbound socket to an ephemeral local port, so replies sent
                    // back to that port arrive on this same socket in the loop below.
                    if (sendPacket.SendTo(sendData, ep) != sendData.Length)
                    {
                        LogUtils.LogAlways("Socket packet send error.", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled);
                        throw new Exception("Send socket failure");
                    }

                    int recv = 0;
                    // Counts idle one-second waits over the whole discovery; a received reply
                    // never resets it.
                    int count = 0;
                    while (true)
                    {
                        EndPoint endp = new IPEndPoint(IPAddress.Any, 0);
                        // Rebuilt on each pass because Socket.Select removes any socket that is
                        // not readable from the list it is given.
                        ArrayList list = new ArrayList();
                        list.Add(sendPacket);
                        try
                        {
                            //1 second
                            Socket.Select(list, null, null, 1000000);
                        }
                        catch (Exception ex)
                        {
                            LogUtils.LogException("Select socket timeout", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled, ex, ErrorCode.EXIT_CODE_UNSPECIFIC_FAILURE);
                            break;
                        }

                        // A non-empty list after Select means the socket became readable within
                        // the one-second wait.
                        if (list.Count > 0)
                        {
                            byte[] recvData = new byte[200];
                            // When no bytes are waiting, recv stays zero for this round.
                            recv = 0;
                            if(sendPacket.Available >0)
                            {
                                try
                                {
                                    // A datagram larger than the 200-byte buffer makes ReceiveFrom
                                    // throw, which ends discovery with the replies gathered so
                                    // far.
                                    recv = sendPacket.ReceiveFrom(recvData, ref endp);
                                }
                                catch(Exception ex)
                                {
                                    LogUtils.LogException("Receive timeout", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled, ex, ErrorCode.EXIT_CODE_UNSPECIFIC_FAILURE);
                                    break;
                                }
                            }
                            
                            // A readable socket with no bytes, or a zero-length read, ends the
                            // loop instead of waiting for further replies.
                            if (recv == 0)
                            {
                                LogUtils.LogAlways("Buffer received zero", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled);
                                break;
                            }

                            bool validData = false;
                            // The whole 200-byte buffer is parsed, not just the recv bytes, so
                            // fields past a short datagram read as zeros.
                            DISCOVERSEND ds = ChangeByteToStruct(recvData, ref validData);
                            if (validData)
                            {
                                // Each valid datagram adds its own entry, so a printer that
                                // answers twice is listed twice.
                                PrinterList.Add(new CDiscoverPacket(ds));
                            }
                            else
                            {
                                LogUtils.LogAlways(string.Format("Ingoring invalid received data, Length = {0}", recvData.Length), EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled);
                            }
                        }
                        else
                        {
                            // Each idle pass costs one second in Select and, below the limit, one
                            // second of sleep; idle passes see count 0, 1 and 2, and the fourth
                            // ends the loop, so about seven quiet seconds in total end discovery.
                            if (count >= 3)
                            {
                                LogUtils.LogAlways("Timeout 3 times", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled);
                                break;
                            }
                            else
                            {
                                count++;
                                Thread.Sleep(1000);
                            }
                        }
                    }
                    // Every way out of the loop returns true; failures reach the caller only as
                    // exceptions.
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogException("Socket send error.", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled, ex, ErrorCode.EXIT_CODE_UNSPECIFIC_FAILURE);
                throw;
            }
        }

        /// <summary>
        /// Convert byte array to struct
        /// </summary>
        /// <param name="a">byte array</param>
        /// <returns>DISCOVERSEND</returns>
        public static DISCOVERSEND ChangeByteToStruct(byte[] a, ref bool validDataReceived)
        {
            // On a parse failure the caller still gets this partly filled struct, so it must check
            // validDataReceived.
            DISCOVERSEND discoverStruct = new DISCOVERSEND();

            try
            {
                using (MemoryStream ms = new MemoryStream(a))
                {
                    BinaryReader br = new BinaryReader(ms);
                    // BinaryReader reads little-endian, and no field is converted back from
                    // network order here.
                    discoverStruct.Magic = br.ReadUInt32();
                    discoverStruct.DVersion = br.ReadInt16();
                    discoverStruct.Function = br.ReadByte();
                    discoverStruct.Filler = br.ReadByte();
                    discoverStruct.Address = br.ReadBytes(MACADDRESSLENGTH);
                    discoverStruct.SerialNumber = br.ReadBytes(SERIALNUMBERLENGTH);
                    discoverStruct.IpAddress = br.ReadInt32();
                    discoverStruct.Mask = br.ReadInt32();
                    discoverStruct.Gateway = br.ReadInt32();
                    discoverStruct.DhcpFlag = br.ReadByte();
                    discoverStruct.FirmwareVersion = br.ReadBytes(VERSIONLENGTH);
                    discoverStruct.FirmwareDate = br.ReadBytes(VERSIONDATELENGTH);
                    discoverStruct.PrinterName = br.ReadBytes(SERIALNUMBERLENGTH);
                    discoverStruct.PrinterSerialNumber = br.ReadBytes(PRINTERSERIALLENGTH);
                    discoverStruct.Flags = br.ReadBytes(FLAGLENGTH);
                    discoverStruct.DipSwitchSettings = br.ReadByte();
                    discoverStruct.DeviceName = br.ReadBytes(DEVICENAMELENGTH);
                    discoverStruct.ReservedField = br.ReadUInt64();
                    // Set only after all 116 bytes were read, so a shorter buffer throws
                    // EndOfStreamException first and takes the false path.
                    validDataReceived = true;
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogException("Struct conversion error", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled, ex, ErrorCode.EXIT_CODE_UNSPECIFIC_FAILURE);
                validDataReceived = false;
            }
            return discoverStruct;
        }

        /// <summary>
        /// Configures a struct to send
        /// </summary>
        /// <param name="discoverPacket">discoverPacket</param>
        /// <returns>new struct</returns>
        public static DISCOVERSEND GetConfigStruct(CDiscoverPacket discoverPacket)
        {
            // Same header as the find request, but with the configure function code.
            DISCOVERSEND ds = new DISCOVERSEND();
            ds.Magic = CDiscoverUtils.HostToNetworkOrder(DISCOVERMAGICNUMBER);
            ds.DVersion = IPAddress.HostToNetworkOrder(DISCOVERVERSION);
            ds.Function = DISCOVERFUNCTIONCONFIGURE;
            ds.Filler = 0x00;
            ds.Address = discoverPacket.ByteAddress;
            // With DHCP on, IpAddress, Mask and Gateway stay 0 in the packet.
            if (!discoverPacket.DhcpFlag)
            {
                ds.IpAddress = CDiscoverUtils.GetStringToAddressInt(discoverPacket.IpAddress);
                ds.Mask = CDiscoverUtils.GetStringToAddressInt(discoverPacket.Mask);
                ds.Gateway = CDiscoverUtils.GetStringToAddressInt(discoverPacket.Gateway);
            }
       
            ds.DhcpFlag = discoverPacket.DhcpFlag ? (byte)0x01 : (byte)0x00;
            ds.DeviceName = CDiscoverUtils.GetBytesFromName(discoverPacket.DeviceName);
            return ds;
        }

        /// <summary>
        /// Converts a discover struct to byte array
        /// </summary>
        /// <param name="discover">struct</param>
        /// <returns>byte array</returns>
        public static byte[] ToByteArray(DISCOVERSEND discover)
        {
            // Fixed 140-byte buffer; the MemoryStream over it cannot grow, so field arrays
            // totalling more than that make the writer throw.
            byte[] buf = new byte[DISCOVERYPACKETSIZE];

            try
            {
                using (MemoryStream ms = new MemoryStream(buf))
                {
                    BinaryWriter bw = new BinaryWriter(ms);
                    bw.Write(discover.Magic);
                    bw.Write(discover.DVersion);
                    bw.Write(discover.Function);
                    bw.Write(discover.Filler);
                    // A null array is replaced by zeros of its nominal length so later offsets
                    // stay put; a non-null array is written at its own length, so one of the wrong
                    // size moves every later field.
                    if (discover.Address != null)
                    {
                        bw.Write(discover.Address);
                    }
                    else
                    {
                        bw.Write(new byte[MACADDRESSLENGTH]);
                    }

                    if (discover.SerialNumber != null)
                    {
                        bw.Write(discover.SerialNumber);
                    }
                    else
                    {
                        bw.Write(new byte[SERIALNUMBERLENGTH]);
                    }

                    bw.Write(discover.IpAddress);
                    bw.Write(discover.Mask);
                    bw.Write(discover.Gateway);
                    bw.Write(discover.DhcpFlag);

                    if (discover.FirmwareVersion != null)
                    {
                        bw.Write(discover.FirmwareVersion);
                    }
                    else
                    {
                        bw.Write(new byte[VERSIONLENGTH]);
                    }

                    if (discover.FirmwareDate != null)
                    {
                        bw.Write(discover.FirmwareDate);
                    }
                    else
                    {
                        bw.Write(new byte[VERSIONDATELENGTH]);
                    }

                    if (discover.PrinterName != null)
                    {
                        bw.Write(discover.PrinterName);
                    }
                    else
                    {
                        bw.Write(new byte[SERIALNUMBERLENGTH]);
                    }

                    if (discover.PrinterSerialNumber != null)
                    {
                        bw.Write(discover.PrinterSerialNumber);
                    }
                    else
                    {
                        bw.Write(new byte[PRINTERSERIALLENGTH]);
                    }

                    if (discover.Flags != null)
                    {
                        bw.Write(discover.Flags);
                    }
                    else
                    {
                        bw.Write(new byte[FLAGLENGTH]);
                    }

                    bw.Write(discover.DipSwitchSettings);

                    if (discover.DeviceName != null)
                    {
                        bw.Write(discover.DeviceName);
                    }
                    else
                    {
                        bw.Write(new byte[DEVICENAMELENGTH]);
                    }

                    bw.Write(discover.ReservedField);
                    // The writer wrote straight into buf, so buf holds the serialized packet.
                    return buf;
                }
            }
            catch (Exception ex)
            {
                LogUtils.LogException("Byte array conversion error", EGatewayAppParams.LOG_ZONE_INDEX.cErrorLogEnabled, ex, ErrorCode.EXIT_CODE_UNSPECIFIC_FAILURE);
                throw;
            }
        }
    }
}
