/*
 * Keeps this workstation's cash drawer and till assignments in a small record stored in the
 * station's base non-volatile memory, and tracks whether the device is docked. ReadStationRam
 * loads and checks that record, then caches it through IsInitialized. Each update method reads
 * first, changes one slot and writes the whole record back through Serialize. The record holds a
 * version, four product bytes, four 64-bit numbers and two fixed-length ASCII till GUIDs. Docked
 * and Undocked reset the in-memory fields with Init, and Docked then reloads from memory.
 */
using System;
using System.IO;
using System.Linq;
using Elmetor.PosCore.Common;
using Elmetor.LES.EGateway;
using Elmetor.Les.PosDevices;
using Elmetor.EGatewayHandlerCommon;

namespace Elmetor.Ops.Hardware
{
    internal class MStation
    {
        #region Constants
        /// <summary>
        /// Fixed byte width that each till GUID occupies in the record.
        /// </summary>
        internal const int GUID_LENGTH = 40;
        /// <summary>
        /// Expected length of the stored record; the layout adds up as 4 + 4 + 4×8 + 2×40 = 120
        /// when the int version takes four bytes.
        /// </summary>
        internal const int RAW_DATA_LENGTH = 120;

        /// <summary>
        /// Version written by Serialize; a stored record with any other version fails HaveValidData
        /// and is reset.
        /// </summary>
        private const int LATEST_VERSION = 2;
        #endregion

        #region Data members
        internal bool IsUndockedTablet
        {
            get { return !IsInDockedState; }
        }
        internal int Version;
        /// <summary>
        /// Four product bytes read from the record, of which HaveValidData checks the first two;
        /// Serialize writes fixed bytes in their place rather than this array.
        /// </summary>
        internal byte[] Product;
        internal Int64 PropertyObjNum;
        internal Int64 StationObjNum;
        internal Int64 CashDrawer1EmplId;
        internal Int64 CashDrawer2EmplId;
        internal String TillOneGuid;
        internal String TillTwoGuid;
        /// <summary>
        /// Set once a read completes; while it is true, ReadStationRam returns Success without
        /// touching memory.
        /// </summary>
        internal Boolean IsInitialized;
        internal Boolean IsInDockedState;
        #endregion

        #region Public
        /// <summary>
        /// Starts as docked until SetDockedState queries the hardware.
        /// </summary>
        internal MStation()
        {
            Init();
            IsInDockedState = true;
        }
        /// <summary>
        /// Resets the fields to an empty record and clears IsInitialized; PropertyObjNum and
        /// IsInDockedState keep their values.
        /// </summary>
        private void Init()
        {
            Version = LATEST_VERSION;
            Product = new byte[4];      // NOT ELIGIBLE FOR TRANSLATION
            StationObjNum = 0;
            CashDrawer1EmplId = 0;
            CashDrawer2EmplId = 0;
            TillOneGuid = String.Empty;
            TillTwoGuid = String.Empty;
            IsInitialized = false;
        }
        internal void SetDockedState()
        {
            IsInDockedState = IsDocked();
        }

        /// <summary>
        /// Init clears IsInitialized first, so ReadStationRam really reloads instead of returning
        /// the cached record.
        /// </summary>
        internal void Docked(Int64 propertyObjNum)
        {
            Init();
            IsInDockedState = true;
            ReadStationRam(propertyObjNum);
        }

        internal void Undocked()
        {
            Init();
            IsInDockedState = false;
        }

        /// <summary>
        /// <br>Update this workstation's assigned drawer state in RAM</br>
        /// </summary>
        /// <param name="propertyObjNum"></param>
        /// <param name="employeeID"></param>
        /// <param name="cashDrawer"></param>
        internal void UpdateCashDrawerAssignment(Int64 propertyObjNum, Int64 employeeID, Int32 cashDrawer)
        {
            // Reading first fills the other fields, so the write-back keeps them; a failed read
            // skips the update entirely. A drawer number other than 1 or 2 changes no slot, yet
            // the record is still rewritten with StationObjNum zeroed.
            if (ReadStationRam(propertyObjNum) == MSTATION_RAM_DATA_STATUS.ReadFailed)
                return;
            switch (cashDrawer)
            {
                case 1:
                    CashDrawer1EmplId = employeeID;
                    break;
                case 2:
                    CashDrawer2EmplId = employeeID;
                    break;
            }
            PropertyObjNum = propertyObjNum;
            StationObjNum = 0;

            WriteStationRam();
        }

        /// <summary>
        /// Writes without reading first, so the record carries whatever PropertyObjNum is in
        /// memory.
        /// </summary>
        internal void ClearAllAssignments()
        {
            CashDrawer1EmplId = 0;
            CashDrawer2EmplId = 0;
            TillOneGuid = String.Empty;
            TillTwoGuid = String.Empty;
            StationObjNum = 0;

            WriteStationRam();
        }
        #endregion

        #region Tills Logic

        internal void ClearTillAssignments()
        {
            TillOneGuid = String.Empty;
            TillTwoGuid = String.Empty;

            WriteStationRam();
        }

        /// <summary>
        /// Compares against both slots, so an empty tillGuid matches any empty slot.
        /// </summary>
        internal bool IsAssigned(string tillGuid)
        {
            return (TillOneGuid == tillGuid ||
                    TillTwoGuid == tillGuid);
        }
        /// <summary>
        /// <br>Update this workstation's RAM</br>
        /// </summary>
        /// <param name="propertyObjNum"></param>
        /// <param name="tillGuid"></param>
        /// <param name="drawerNumber"></param>
        internal void UpdateTillAssignment(Int64 propertyObjNum, String tillGuid, Int32 drawerNumber)
        {
            // Same read-modify-write pattern as UpdateCashDrawerAssignment, applied to the till
            // GUID slots.
            if (ReadStationRam(propertyObjNum) == MSTATION_RAM_DATA_STATUS.ReadFailed)
                return;
            switch (drawerNumber)
            {
                case 1:
                    TillOneGuid = tillGuid;
                    break;
                case 2:
                    TillTwoGuid = tillGuid;
                    break;
            }
            PropertyObjNum = propertyObjNum;
            StationObjNum = 0;

            WriteStationRam();
        }
        #endregion

        #region NV Ram Read/Write methods
        internal MSTATION_RAM_DATA_STATUS ReadStationRam(Int64 propertyObjectNumber)
        {
            if (IsInitialized)
                return MSTATION_RAM_DATA_STATUS.Success; // Once read, we move forward with it.

            // Stored before reading, so any blank record written below carries the requested
            // property number.
            PropertyObjNum = propertyObjectNumber;

            try
            {
                Int32 rawStationDataLength;     // Need this since Station RAM may contain more data then we are reading now.
                Byte[] MStationBytes;

                if (!ElmetorMStation.ReadBaseAppData(RAW_DATA_LENGTH,
                                                    out rawStationDataLength,
                                                    out MStationBytes))
                    return MSTATION_RAM_DATA_STATUS.ReadFailed;

                // A length mismatch writes a blank record to memory; the bytes already read are
                // still deserialized below.
                if (rawStationDataLength != RAW_DATA_LENGTH)
                {
                    Init();
                    WriteStationRam();
                }

                using (MemoryStream stationStream = new MemoryStream(MStationBytes))
                {
                    Deserialize(stationStream);
                }

                // A record from another property is discarded. For example, if the stored record
                // holds property 7 and 9 is requested, every slot is blanked and rewritten for
                // property 9.
                if (!HaveValidData(propertyObjectNumber))
                {
                    Init();
                    WriteStationRam();
                }

                // Blank GUID text, as judged by StringUtils.IsBlank, becomes String.Empty so that
                // slots compare equal to empty in IsAssigned.
                if (StringUtils.IsBlank(TillOneGuid))
                    TillOneGuid = String.Empty;

                if (StringUtils.IsBlank(TillTwoGuid))
                    TillTwoGuid = String.Empty;

                IsInitialized = true;
                return MSTATION_RAM_DATA_STATUS.Success;
            }
            catch
            {
            }

            return MSTATION_RAM_DATA_STATUS.Success;
        }

        /// <summary>
        /// Writes the whole serialized record and returns the success flag of the write.
        /// </summary>
        private Boolean WriteStationRam()
        {
            return ElmetorMStation.WriteBaseAppData(GetSerializedData());
        }

        #endregion

        #region Serialization/Deserialization methods
        internal byte[] GetSerializedData()
        {
            byte[] rawStationData;
            using (MemoryStream stationStream = new MemoryStream())
            {
                Serialize(stationStream);
                rawStationData = stationStream.ToArray();
            }
            return rawStationData;
        }

        /// <summary>
        /// Field order must match Deserialize exactly. The product bytes are written as the fixed
        /// values 'S', '2', 0, 0, so a record written here always passes the product-byte part of
        /// HaveValidData.
        /// </summary>
        public void Serialize(Stream s)
        {
            byte[] List_TillOneGuid = ConvertUtils.StringToAsciiBytes(TillOneGuid, GUID_LENGTH);
            byte[] List_TillTwoGuid = ConvertUtils.StringToAsciiBytes(TillTwoGuid, GUID_LENGTH);
            MemoryStreamSerializer.Serialize(s, Version);
            MemoryStreamSerializer.Serialize(s, (Byte)'S');
            MemoryStreamSerializer.Serialize(s, (Byte)'2');
            MemoryStreamSerializer.Serialize(s, (Byte)0x00);
            MemoryStreamSerializer.Serialize(s, (Byte)0x00);
            MemoryStreamSerializer.Serialize(s, PropertyObjNum);
            MemoryStreamSerializer.Serialize(s, StationObjNum);
            MemoryStreamSerializer.Serialize(s, CashDrawer1EmplId);
            MemoryStreamSerializer.Serialize(s, CashDrawer2EmplId);
            MemoryStreamSerializer.Serialize(s, List_TillOneGuid, GUID_LENGTH);
            MemoryStreamSerializer.Serialize(s, List_TillTwoGuid, GUID_LENGTH);
        }

        /// <summary>
        /// Reads the fields back in the same order as Serialize; Product is reallocated only when
        /// it is missing or the wrong size.
        /// </summary>
        public void Deserialize(Stream s)
        {
            Byte[] rawGuid1;
            Byte[] rawGuid2;
            MemoryStreamSerializer.Deserialize(s, out Version);

            if (Product == null || Product.Length != 4)
                Product = new byte[4];      // NOT ELIGIBLE FOR TRANSLATION
            for (Int32 index = 0; index < 4; index++)
            {
                MemoryStreamSerializer.Deserialize(s, out Product[index]);
            }
            MemoryStreamSerializer.Deserialize(s, out PropertyObjNum);
            MemoryStreamSerializer.Deserialize(s, out StationObjNum);
            MemoryStreamSerializer.Deserialize(s, out CashDrawer1EmplId);
            MemoryStreamSerializer.Deserialize(s, out CashDrawer2EmplId);
            MemoryStreamSerializer.Deserialize(s, out rawGuid1, GUID_LENGTH);
            MemoryStreamSerializer.Deserialize(s, out rawGuid2, GUID_LENGTH);

            TillOneGuid = ConvertUtils.AsciiBytesToString(rawGuid1, GUID_LENGTH);
            TillTwoGuid = ConvertUtils.AsciiBytesToString(rawGuid2, GUID_LENGTH);
        }
        #endregion

        #region Utility methods
        /// <summary>
        /// Accepts the record only when the version is current, it was written for this property
        /// and the first two product bytes match the values Serialize writes.
        /// </summary>
        internal Boolean HaveValidData(Int64 propertyObjectNumber)
        {
            return (Version == LATEST_VERSION &&
                    PropertyObjNum == propertyObjectNumber &&
                    Product != null && Product.Length == 4 &&
                    Product[0] == (Byte)'S' && Product[1] == (Byte)'2');
        }

        /// <summary>
        /// Docked means the base status call succeeded and reported a positive status; a failed
        /// call counts as undocked.
        /// </summary>
        private static Boolean IsDocked()
        {
            Int32 status;
            return (ElmetorMStation.GetBaseStatus(out status) && status > 0);
        }
        #endregion
    }

}
