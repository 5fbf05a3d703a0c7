using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UlpbtUtils;

namespace Ulpbt
{
    /// <summary>
    /// Generic Attribute (GATT) API
    /// Implements high level attribute API for clients.
    /// </summary>
    public class Gatt
    {
        /// <summary>
        /// Wait per request; a reply slower than this ends discovery with the services found so
        /// far.
        /// </summary>
        const int waitMs = 5000;
        private ISduEngine attEngine;
        private L2capSdu receivedPacket = null;
        /// <summary>
        /// Auto-reset, so each Set releases one WaitOne and each wait consumes one reply.
        /// </summary>
        private AutoResetEvent resetEvent = new AutoResetEvent(false);

        public Gatt(ISduEngine attEngine)
        {
            this.attEngine = attEngine;
        }

        /// <summary>
        /// Delegate method for callback from attEngine when there is a response from the peer
        /// Might not be the response from the request that was made.
        /// This delegate method is registered to accept all messages for a given opcode
        /// and then this method can dispatch to the right application/GATT callback
        /// if necessary
        /// </summary>
        /// <param name="packet"></param>
        private void callbackMethod(object packet)
        {
            // Packets that are not L2capSdu leave the event unsignaled, so the caller's wait runs
            // to its timeout.
            L2capSdu att = packet as L2capSdu;
            if (att != null)
            {
                receivedPacket = att;
                resetEvent.Set();
            }
        }

        /// <summary>
        /// Sends read-by-type requests until a reply times out or is not a read-by-type response,
        /// moving the start handle past the last handle returned each round.
        /// </summary>
        public ICollection<GattAttribute> DiscoverPrimaryService(BtUuid serviceUuid, HandleRange range)
        {
            ushort startingHandle = range.StartHandle;
            List<GattAttribute> gattAttributes = new List<GattAttribute>();

            while(true)
            {

                //Send AttReadByTypeRequest 
                AttReadByTypeRequest request = new AttReadByTypeRequest();
                request.AttributeType = serviceUuid;
                request.StartingHandle = startingHandle;
                request.EndingHandle = range.EndHandle;

                // Registered before Send so a reply that arrives at once still reaches
                // callbackMethod.
                attEngine.RegisterSduOpcodeDelegate(new SduResponseDelegate(callbackMethod), (byte)request.OpCode);
                attEngine.Send(request);

                // Wait for response
                bool signaled = resetEvent.WaitOne(waitMs);
                // A timeout is the normal exit as well as the failure exit; the list is returned
                // either way.
                if (signaled == false)
                {
                    break;
                }

                // Handle the response
                if (receivedPacket.GetType() == typeof(AttReadByTypeResponse))
                {
                    AttReadByTypeResponse response = (AttReadByTypeResponse)receivedPacket;
                    receivedPacket = null;

                    foreach (AttAttributeData attrData in response.AttributeDataList)
                    {
                        GattPrimaryService gattService = new GattPrimaryService();
                        gattService.Handle = attrData.Handle;
                        // Next round starts one past this handle, e.g. 0x0010 gives 0x0011; the
                        // ushort cast turns 0xFFFF into 0.
                        startingHandle = (ushort)(attrData.Handle + 1);
                        int offset = 0;
                        // Only the first two bytes of the value are read, as a 16-bit UUID.
                        ushort dataAsUshort = UlpbtUtils.PackUnpack.GetUshort(attrData.AttributeValue, offset);
                        gattService.ServiceGroupUuid = new BtUuid(dataAsUshort);

                        gattAttributes.Add(gattService);
                    }
                    continue;
                }
                else
                {
                    break;
                }
            } // end while(true)

            return gattAttributes;
        }


        /// <summary>
        /// Same loop as DiscoverPrimaryService, but with read-by-group-type requests for the
        /// primary service type.
        /// </summary>
        public ICollection<GattAttribute> DiscoverAllPrimaryServices(HandleRange range)
        {
            ushort startingHandle = range.StartHandle;
            List<GattAttribute> gattAttributes = new List<GattAttribute>();

            while(true)
            {

                //Send AttReadByGroupTypeRequest 
                AttReadByGroupTypeRequest request = new AttReadByGroupTypeRequest();
                request.StartingHandle = startingHandle;
                request.EndingHandle = range.EndHandle;
                // Primary service type is looked up by the enum member's name.
                request.AttributeType = GattUuid.UuidByName[GattUuidEnum.PrimaryService.ToString()];
                attEngine.RegisterSduOpcodeDelegate(new SduResponseDelegate(callbackMethod), (byte)request.OpCode);
                attEngine.Send(request);

                // Wait for response
                bool signaled = resetEvent.WaitOne(waitMs);
                if (signaled == false)
                {
                    break;
                }

                // Handle the response
                if(receivedPacket.GetType() == typeof(AttReadByGroupTypeResponse))
                {
                    AttReadByGroupTypeResponse response = (AttReadByGroupTypeResponse) receivedPacket;
                    foreach(AttGroupAttributeData attrData in response.AttributeDataList)
                    {
                        GattPrimaryService gattService = new GattPrimaryService();
                        gattService.Handle = attrData.Handle;
                        startingHandle = (ushort)(attrData.Handle + 1);
                        int offset = 0;
                        ushort dataAsUshort = UlpbtUtils.PackUnpack.GetUshort(attrData.AttributeValue, offset);
                        gattService.ServiceGroupUuid = new BtUuid(dataAsUshort);
                        gattAttributes.Add(gattService);
                    }
                    continue;
                }
                else
                {
                    break;
                }
            }

            return gattAttributes;
        }

        public ICollection<GattAttribute> DiscoverAllCharacteristics(HandleRange serviceHandleRange)
        {
            return null;
        }

        public ICollection<GattAttribute> DiscoverCharacteristic(BtUuid charactersticUuid, HandleRange serviceHandleRange)
        {
            return null;
        }

        public ICollection<GattAttribute> DiscoverAllCharacteristicDescriptors(HandleRange characteristicHandleRange)
        {
            return null;
        }

        public byte[] ReadCharacteristicValue(ushort characteristicHandle)
        {
            return null;
        }

        public byte[] ReadUsingCharacteristicUuid(BtUuid characteristicUuid, HandleRange range)
        {
            return null;
        }

        public byte[] ReadCharacteristicDescriptor(ushort descriptorHandle)
        {
            return null;
        }

        public void WriteCharacteristicValue(ushort characteristicValueHandle, byte[] value)
        {
        }

        public void WriteWithoutResponse(ushort characteristicValueHandle, byte[] value)
        {
        }

        public void WriteCharacteristicDescriptor(ushort characteristicDescriptorHandle, byte[] value)
        {
        }
    }
}
