/*
 * Splits a raw advertising payload into length-type-content entries and wraps each in an
 * AdvPacketData subclass chosen by its type byte. InstantiateMultiple cuts one entry at a time off
 * the front of the byte array while its length byte passes the checks, then hands each cut entry
 * to Instantiate. Instantiate reads the byte at TypeIndex and picks the matching wrapper; the
 * AdvPacketData constructor then keeps byte 0 as the length and everything after the type byte as
 * content. Parsing stops at the first entry that fails the length checks, so a malformed or
 * zero-padded tail is dropped while earlier entries are kept.
 */
using System;
using System.Collections.Generic;

namespace Ulpbt
{
    public static class AdvPacketDataFactory
    {
        public const int LengthIndex = 0;  //length byte index
        public const int TypeIndex = 1;    //type byte index
        /// <summary>
        /// An entry's length byte plus one must not exceed this, so the largest accepted length
        /// byte is 30.
        /// </summary>
        public const int MaxLength = 31;   //max number of bytes for advertising packet
        
        /// <summary>
        /// Instantiates multiple AdvPacket objects
        /// </summary>
        /// <param name="data">incoming byte stream of advertising data</param>
        /// <returns></returns>
        public static List<AdvPacketData> InstantiateMultiple(byte[] data)
        {
            //if we just got garbage, return null
            if (data == null)
                return null;

            //if we just got garbage, return null
            if (data.Length == 0)
                return null;

            //list to return
            var packetList      = new List<AdvPacketData>();

            //local variables
            var packetDataList  = new List<byte[]>();
            // Holds the bytes left after the current entry is cut off; it becomes the next
            // bytesToProcess.
            byte[] tempPacket;
            // Shrinks by one entry on each pass; the caller's data array is only read, never
            // modified.
            byte[] bytesToProcess = data;
            int totalLength;

            // The loop ends when the remaining bytes are used up exactly or when an entry fails
            // the length checks.
            bool multiplePacketsExist = true;
            while (multiplePacketsExist)
            {
                //get length and total length in the last packet
                var lengthOfThisPacket  = (byte)(bytesToProcess[LengthIndex] + 1); //+1 because of the length byte
                // Accepted entries have a length byte of at least 2 (type plus one content byte),
                // at most 30, and no longer than the bytes left. The sum is cast to byte, so a
                // length byte of 255 wraps to 0 and stops the loop; a zero padding byte gives 1
                // and stops it too.
                totalLength             = bytesToProcess.Length;

                //parse all packets
                if (lengthOfThisPacket > 2 &&
                    lengthOfThisPacket <= MaxLength && 
                    lengthOfThisPacket <= totalLength)
                {
                    //extract first packet
                    var thisPacket = new byte[lengthOfThisPacket];
                    // Example: data 02 01 06 03 03 0F 18 gives lengthOfThisPacket 3, cuts 02 01 06
                    // and leaves 03 03 0F 18; the next pass takes those four bytes and leaves
                    // none.
                    Array.Copy(bytesToProcess, 0, thisPacket, 0, lengthOfThisPacket);
                    packetDataList.Add(thisPacket);

                    //extract the rest - remove the first packet from bytesToProcess
                    tempPacket = new byte[totalLength - lengthOfThisPacket];
                    Array.Copy(bytesToProcess, lengthOfThisPacket, tempPacket, 0, totalLength - lengthOfThisPacket);
                    bytesToProcess = tempPacket;

                    //cleanup packet
                    if (bytesToProcess.Length == 0)
                    {
                        // Exact use of all bytes ends the loop here; another pass would index an
                        // empty array.
                        multiplePacketsExist = false;
                    }
                }
                else
                {
                    // The failing entry and all bytes after it are discarded; entries already cut
                    // stay in packetDataList.
                    multiplePacketsExist = false;
                }
            }

            //convert all packets into AdvPacket objects
            foreach (var packet in packetDataList)
            {
                AdvPacketData currentAdvPacket = null;
                
                //instantiate AdvPacket object
                currentAdvPacket = Instantiate(packet);
                
                //if the packet is valid, add it the list
                if (currentAdvPacket != null)
                {
                    packetList.Add(currentAdvPacket);
                }
            }

            // Non-null, non-empty input always yields a list, which is empty when the very first
            // entry fails the checks.
            return packetList;
        }

        /// <summary>
        /// Instantiates a single AdvPacket object
        /// </summary>
        /// <param name="data">byte data of one advertising packet</param>
        /// <returns></returns>
        public static AdvPacketData Instantiate(byte[] data)
        {
            //get packet type
            var type                = (AdvPacketDataType)data[TypeIndex];
            // Only the type byte is read here, so data needs at least two bytes or indexing throws
            // IndexOutOfRangeException; entries from InstantiateMultiple always have three or
            // more.
            AdvPacketData advPacket = null;

            switch (type)
            {
                case AdvPacketDataType.Flags:
                {
                    advPacket = new AdvFlags(data);
                    break;
                }
                case AdvPacketDataType.ServicesCompleteListUuid16:
                {
                    advPacket = new AdvServicesCompleteListUuid16(data);
                    break;
                }
                case AdvPacketDataType.ServicesMoreAvailableUuid16:
                {
                    advPacket = new AdvServicesMoreAvailableUuid16(data);
                    break;
                }
                case AdvPacketDataType.SolicitedServicesUuid16:
                {
                    advPacket = new AdvSolicitedServicesUuid16(data);
                    break;
                }
                // 32-bit UUID lists get a wrapper without list parsing, unlike the 16- and 128-bit
                // cases.
                case AdvPacketDataType.ServicesCompleteListUuid32:
                    {
                        advPacket = new AdvServicesCompleteListUuid32(data);
                        break;
                    }
                case AdvPacketDataType.ServicesCompleteListUuid128:
                {
                    advPacket = new AdvServicesCompleteListUuid128(data);
                    break;
                }
                case AdvPacketDataType.ServicesMoreAvaiableUuid128:
                {
                    advPacket = new AdvServicesMoreAvailableUuid128(data);
                    break;
                }
                case AdvPacketDataType.SolicitedServicesUuid128:
                {
                    advPacket = new AdvSolicitedServicesUuid128(data);
                    break;
                }
                // Both name types share one wrapper; GetPacketType still tells them apart by
                // reading the stored type byte.
                case AdvPacketDataType.ShortenedLocalName:
                case AdvPacketDataType.CompleteLocalName:
                {
                    advPacket = new AdvLocalName(data);
                    break;
                }
                case AdvPacketDataType.SecurityOobFlags:
                {
                    advPacket = new AdvSecurityOobFlags(data);
                    break;
                }
                case AdvPacketDataType.SecurityTkValue:
                {
                    advPacket = new AdvSecurityTkValue(data);
                    break;
                }
                case AdvPacketDataType.SimplePairingClassOfDevice:
                {
                    advPacket = new AdvSimplePairingClassOfDevice(data);
                    break;
                }
                case AdvPacketDataType.SimplePairingHash:
                {
                    advPacket = new AdvSimplePairingHash(data);
                    break;
                }
                case AdvPacketDataType.SimplePairingRandomizer:
                {
                    advPacket = new AdvSimplePairingRandomizer(data);
                    break;
                }
                case AdvPacketDataType.SlaveConnectionIntervalRange:
                {
                    advPacket = new AdvSlaveConnectionIntervalRange(data);
                    break;
                }
                case AdvPacketDataType.TxPowerLevel:
                {
                    advPacket = new AdvTxPowerLevel(data);
                    break;
                }
                case AdvPacketDataType.ManufacturerSpecificData:
                {
                    advPacket = new AdvManufacturerSpecificData(data);
                    break;
                }
                case AdvPacketDataType.ServiceData:
                {
                    advPacket = new AdvServiceData(data);
                    break;
                }
                case AdvPacketDataType.PublicTargetAddress:
                {
                    advPacket = new AdvPublicTargetAddress(data);
                    break;
                }
                case AdvPacketDataType.RandomTargetAddress:
                {
                    advPacket = new AdvRandomTargetAddress(data);
                    break;
                }
                case AdvPacketDataType.Appearance:
                {
                    advPacket = new AdvAppearance(data);
                    break;
                }
                // Any other type byte, including values not named in AdvPacketDataType, yields
                // AdvUnknownPacketType, so every readable input gives a non-null object.
                default:
                {
                    advPacket = new AdvUnknownPacketType(data);
                    break;
                }
            }

            return advPacket;
        }
    }
}
