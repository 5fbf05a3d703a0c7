/*
 * Wraps a decoded LE advertising report so callers can read its fields and turn them into text.
 * The constructor casts the base class's decodedEvent to the advertising-report type once, and
 * each getter reads from that cached field. Report data flows from GetData, which trims
 * report_data to length_data, into GetAdvPacketData, which hands the bytes to
 * AdvPacketDataFactory. GetDataAsUtf8String falls back to a raw byte-to-text conversion when that
 * parse throws or yields nothing. ToString(option) loops over the report count, joins all fields
 * into one string, and adds the base event text unless the option is "WOE".
 */
using System;
using System.Collections.Generic;
using System.Text;
using hci_coder;
using UlpbtUtils;

namespace Ulpbt
{
    public class HciAdvPacketReportEvent : HciEvent
    {
        /// <summary>
        /// When the signed RSSI equals this value, GetFormattedRssi prints "n/a" instead of a dBm
        /// figure.
        /// </summary>
        const int defaultRssiValue = 85;

        btle_ev_param_le_advertising_report_t currentEvent;

        public HciAdvPacketReportEvent(btle_event_t hciEvent) : base(hciEvent)
        {
            // The cast throws InvalidCastException if the base class decoded the packet into
            // another parameter type, so only advertising-report packets should reach this
            // constructor.
            currentEvent = (btle_ev_param_le_advertising_report_t)decodedEvent;
        }

        public btle_address_type_t GetAddressType(byte index)
        {
            return currentEvent.address_type;
        }

        public WbDeviceAddress GetDeviceAddress(byte index)
        {
            byte[] tempAddr = currentEvent.address;
            int idx = 0;  //device index
            return WbDeviceAddress.CreateAddressLtlEnd(tempAddr, idx);
        }

        public btle_report_event_type_t GetEventType(byte index)
        {
            return currentEvent.event_type;
        }

        public sbyte GetRssi(byte index)
        {
            byte tempRssi = currentEvent.rssi;
            // In the default unchecked context this cast reinterprets the raw byte as signed, so
            // 0xC5 (197) becomes -59 while 85 stays 85.
            sbyte retVal = (sbyte)tempRssi;
            return retVal;
        }

        public byte GetDataLen(byte index)
        {
            return currentEvent.length_data;
        }

        public byte[] GetData(byte index)
        {
            byte dataLen = GetDataLen(index);

            // Only the first length_data bytes of report_data are kept. A length of 0 gives an
            // empty array, and Array.Copy throws if report_data is shorter than the stated length.
            byte[] retVal = new byte[dataLen];
            Array.Copy(currentEvent.report_data, retVal, dataLen);

            return retVal;
        }

        /// <summary>
        /// Retrieves individual data entries, unpacking the underlying generic 
        /// format
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public List<AdvPacketData> GetAdvPacketData(byte index)
        {
           // Parsing works on the trimmed copy from GetData, so bytes beyond length_data never
           // reach the factory. Any exception from the factory propagates to the caller.
           byte[] rawData = GetData(index);                      
           List<AdvPacketData> retVal=null;
            //Parse a list of packet data.
           retVal= AdvPacketDataFactory.InstantiateMultiple(rawData);
           return retVal;
        }

        /// <summary>
        /// Retrieves the data in string format
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string GetDataAsUtf8String(byte index)
        {
            // GetData is called outside the try block below, so a failure there is not caught in
            // this method.
            byte[] rawData = GetData(index);
            string returnString = "";

            //Try to parse the packet into individual adv data items.
            List<AdvPacketData> parsedAdvDataLists = null;
            // Parse errors are logged through Debugging.DebugEntry and swallowed. The list stays
            // null, so the raw fallback below takes over.
            try
            {
                parsedAdvDataLists = GetAdvPacketData(index);
            }
            catch (Exception e)
            {
                Debugging.DebugEntry(string.Format("GetAdvPacketData failed: {0}", e.Message));
            }

            //macke the string amendable for display/log
            if (parsedAdvDataLists != null)
            {
                foreach (AdvPacketData adData in parsedAdvDataLists)
                {
                    // Each item is followed by a space, so items A and B give "A B ". Any
                    // non-empty list therefore produces a non-empty string.
                    returnString += string.Format("{0} ", adData.ToString());
                }
            }

            //if parsing failed or returned nothing, return the raw bytes
            if (returnString == "")
            {
                // Reached only when the parse threw, returned null or returned an empty list. The
                // trimmed bytes are then converted with PackUnpack.ConvertByteArrayToAsciiString.
                returnString = PackUnpack.ConvertByteArrayToAsciiString(rawData, false);
            }

            return returnString;
        }

        public byte GetNumberOfDevices()
        {
            return currentEvent.num_reports;
        }

        private byte GetOffsetForDevice(byte index)
        {
            if (index > 0)
            {
                throw new NotImplementedException("Indexes above 0 not implemented yet");
            }
            throw new NotSupportedException("This method has been obsoleted");
        }
        
        public override string ToString()
        {
            return ToString("");
        }

        /// <summary>
        /// To be used in conjunction with SM coder/decoder.
        /// If the option is "WOE" then a simplified string will be generated,
        ///  used for event display.
        /// </summary>
        /// <param name="option"></param>
        /// <returns></returns>
        public string ToString(string option)
        {
            string retVal = null;
            StringBuilder sb = new StringBuilder();
            int numReports = GetNumberOfDevices();

            // One block of fields is appended per reported device. With num_reports 0 the body
            // stays empty, and the non-WOE result is just the base text followed by ", ".
            for (byte index = 0; index < numReports; index++)
            {
                sb.AppendFormat("EventType: {0}", GetEventType(index).ToString());
                sb.AppendFormat(", AddressType: {0}", GetAddressType(index).ToString());
                sb.AppendFormat(", DeviceAddress: 0x{0}", GetDeviceAddress(index).ToString());
                sb.AppendFormat(", RSSI: {0}", GetFormattedRssi(index));
                sb.AppendFormat(", DataLength: {0}", GetDataLen(index));
                sb.AppendFormat(", Data: {0}", GetDataAsUtf8String(index));
            }

            // String == is ordinal and case-sensitive, so only the exact string "WOE" drops the
            // base prefix. ToString() passes "", so it always gets the prefixed form.
            if (option == "WOE")
            {
                retVal = sb.ToString();
            }
            else
            {
                retVal = string.Format("{0}, {1}", base.ToString(), sb.ToString());
            }

            return retVal;
        }

        /// <summary>
        /// Formats the RSSI neatly, if applicable
        /// </summary>
        /// <returns></returns>
        private string GetFormattedRssi(byte reportIndex)
        {
            string returnString = String.Empty;

            sbyte rssi = GetRssi(reportIndex);
            // The sbyte is widened to int for this comparison. A raw byte 85 prints "n/a", while
            // 0xC5 prints "-59dBm".
            if (rssi != defaultRssiValue)
            {
                returnString = string.Format("{0}dBm", rssi.ToString());
            }
            else
            {
                returnString = "n/a";
            }

            return returnString;
        }

        /// <summary>
        /// Factory method
        /// </summary>
        /// <param name="packet"></param>
        /// <returns></returns>
        public static HciAdvPacketReportEvent Instantiate(btle_event_t packet)
        {
            // Unlike the other event classes, whose constructors are private, this one can also be
            // built directly with new.
            return new HciAdvPacketReportEvent(packet);
        }


    }//adv packet
}
