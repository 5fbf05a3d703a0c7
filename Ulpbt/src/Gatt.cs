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
        /// Sends find-by-type-value requests for the primary service type with the service UUID as
        /// value until a reply times out or is not a find-by-type-value response, moving the start
        /// handle past the last group returned each round.
        /// </summary>
        public ICollection<GattAttribute> DiscoverPrimaryService(BtUuid serviceUuid, HandleRange range)
        {
            ushort startingHandle = range.StartHandle;
            List<GattAttribute> gattAttributes = new List<GattAttribute>();

            while(true)
            {

                //Send AttFindByTypeValueRequest 
                AttFindByTypeValueRequest request = new AttFindByTypeValueRequest();
                request.AttributeType = GattUuid.UuidByName[GattUuidEnum.PrimaryService.ToString()];
                request.AttributeValue = serviceUuid.HasBtBase() ? PackUnpack.GetByteArray(serviceUuid.Uuid16bit) : serviceUuid.Uuid128bit;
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
                if (receivedPacket.GetType() == typeof(AttFindByTypeValueResponse))
                {
                    AttFindByTypeValueResponse response = (AttFindByTypeValueResponse)receivedPacket;
                    receivedPacket = null;

                    foreach (AttHandlesInformation info in response.HandlesInformationList)
                    {
                        GattPrimaryService gattService = new GattPrimaryService();
                        gattService.Handle = info.FoundAttributeHandle;
                        // Next round starts one past this group's end, e.g. 0x0010 gives 0x0011;
                        // the ushort cast turns 0xFFFF into 0.
                        startingHandle = (ushort)(info.GroupEndHandle + 1);
                        gattService.ServiceGroupUuid = serviceUuid;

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
                        gattService.ServiceGroupUuid = createUuid(attrData.AttributeValue, 0);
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

        /// <summary>
        /// Sends read-by-type requests for the characteristic declaration type until a reply times
        /// out or is not a read-by-type response; each declaration gives properties, value handle
        /// and UUID.
        /// </summary>
        public ICollection<GattAttribute> DiscoverAllCharacteristics(HandleRange serviceHandleRange)
        {
            ushort startingHandle = serviceHandleRange.StartHandle;
            List<GattAttribute> gattAttributes = new List<GattAttribute>();

            while (true)
            {
                AttReadByTypeRequest request = new AttReadByTypeRequest();
                request.AttributeType = GattUuid.UuidByName[GattUuidEnum.CharacteristicDeclaration.ToString()];
                request.StartingHandle = startingHandle;
                request.EndingHandle = serviceHandleRange.EndHandle;

                AttReadByTypeResponse response = sendAndWait(request) as AttReadByTypeResponse;
                if (response == null)
                {
                    break;
                }
                foreach (AttAttributeData attrData in response.AttributeDataList)
                {
                    GattCharacteristicGroup characteristic = new GattCharacteristicGroup();
                    characteristic.Handle = attrData.Handle;
                    characteristic.Value = attrData.AttributeValue;
                    characteristic.CharacteristicProperties = attrData.AttributeValue[0];
                    characteristic.CharacteristicHandle = PackUnpack.GetDouble(attrData.AttributeValue, 1);
                    characteristic.CharacteristicUuid = createUuid(attrData.AttributeValue, 3);
                    startingHandle = (ushort)(attrData.Handle + 1);
                    gattAttributes.Add(characteristic);
                }
            }

            return gattAttributes;
        }

        /// <summary>
        /// Discovers all characteristics of the range and keeps those with the given UUID.
        /// </summary>
        public ICollection<GattAttribute> DiscoverCharacteristic(BtUuid charactersticUuid, HandleRange serviceHandleRange)
        {
            return DiscoverAllCharacteristics(serviceHandleRange)
                .Where(c => ((GattCharacteristicGroup)c).CharacteristicUuid == charactersticUuid).ToList();
        }

        /// <summary>
        /// Sends find-information requests until a reply times out or is not a find-information
        /// response; each handle and type found is one descriptor.
        /// </summary>
        public ICollection<GattAttribute> DiscoverAllCharacteristicDescriptors(HandleRange characteristicHandleRange)
        {
            ushort startingHandle = characteristicHandleRange.StartHandle;
            List<GattAttribute> gattAttributes = new List<GattAttribute>();

            while (true)
            {
                AttFindInformationRequest request = new AttFindInformationRequest();
                request.StartingHandle = startingHandle;
                request.EndingHandle = characteristicHandleRange.EndHandle;

                AttFindInformationResponse response = sendAndWait(request) as AttFindInformationResponse;
                if (response == null)
                {
                    break;
                }
                foreach (AttHandleUuid handleUuid in response.InformationData)
                {
                    GattAttribute descriptor = new GattAttribute();
                    descriptor.Handle = handleUuid.Handle;
                    descriptor.UUID = handleUuid.Uuid;
                    startingHandle = (ushort)(handleUuid.Handle + 1);
                    gattAttributes.Add(descriptor);
                }
            }

            return gattAttributes;
        }

        /// <summary>
        /// Reads the value with a read request; a value that fills the response is read on with
        /// read-blob requests. Null when the peer answers with an error or not at all.
        /// </summary>
        public byte[] ReadCharacteristicValue(ushort characteristicHandle)
        {
            AttReadRequest request = new AttReadRequest();
            request.AttributeHandle = characteristicHandle;
            AttReadResponse response = sendAndWait(request) as AttReadResponse;
            if (response == null)
            {
                return null;
            }

            List<byte> value = new List<byte>(response.AttributeValue);
            // A part of MTU - 1 bytes may be followed by more; a shorter part or an error ends it.
            while (response != null && response.AttributeValue.Length == AttPacket.attMtu - 1)
            {
                AttReadBlobRequest blobRequest = new AttReadBlobRequest();
                blobRequest.AttributeHandle = characteristicHandle;
                blobRequest.Offset = (ushort)value.Count;
                response = sendAndWait(blobRequest) as AttReadResponse;
                if (response != null)
                {
                    value.AddRange(response.AttributeValue);
                }
            }
            return value.ToArray();
        }

        /// <summary>
        /// Reads by type with the characteristic UUID and returns the first value found, or null.
        /// </summary>
        public byte[] ReadUsingCharacteristicUuid(BtUuid characteristicUuid, HandleRange range)
        {
            AttReadByTypeRequest request = new AttReadByTypeRequest();
            request.AttributeType = characteristicUuid;
            request.StartingHandle = range.StartHandle;
            request.EndingHandle = range.EndHandle;
            AttReadByTypeResponse response = sendAndWait(request) as AttReadByTypeResponse;
            if (response == null || response.AttributeDataList.Count == 0)
            {
                return null;
            }
            return response.AttributeDataList[0].AttributeValue;
        }

        public byte[] ReadCharacteristicDescriptor(ushort descriptorHandle)
        {
            return ReadCharacteristicValue(descriptorHandle);
        }

        /// <summary>
        /// Writes with a write request and waits for the write response. Throws AttException with
        /// the peer's error code, or TimeoutException when no reply comes.
        /// </summary>
        public void WriteCharacteristicValue(ushort characteristicValueHandle, byte[] value)
        {
            AttWriteRequest request = new AttWriteRequest();
            request.AttributeHandle = characteristicValueHandle;
            request.AttributeValue = value;
            L2capSdu response = sendAndWait(request);
            if (response is AttErrorResponse)
            {
                throw new AttException(((AttErrorResponse)response).ErrorCode);
            }
            if (!(response is AttWriteResponse))
            {
                throw new TimeoutException("No write response received.");
            }
        }

        /// <summary>
        /// Sends a write command; no reply comes.
        /// </summary>
        public void WriteWithoutResponse(ushort characteristicValueHandle, byte[] value)
        {
            AttWriteCommand command = new AttWriteCommand();
            command.AttributeHandle = characteristicValueHandle;
            command.AttributeValue = value;
            attEngine.Send(command);
        }

        public void WriteCharacteristicDescriptor(ushort characteristicDescriptorHandle, byte[] value)
        {
            WriteCharacteristicValue(characteristicDescriptorHandle, value);
        }

        /// <summary>
        /// Sends one request and waits for the reply to its opcode: the response, an error
        /// response, or null when none comes in time.
        /// </summary>
        private L2capSdu sendAndWait(AttPacket request)
        {
            receivedPacket = null;
            // A reply that came after an earlier wait ended must not answer this request.
            resetEvent.Reset();
            attEngine.RegisterSduOpcodeDelegate(new SduResponseDelegate(callbackMethod), (byte)request.OpCode);
            attEngine.Send(request);
            return resetEvent.WaitOne(waitMs) ? receivedPacket : null;
        }

        /// <summary>
        /// A UUID value of 16 bytes from offset is a 128-bit UUID, otherwise a 16-bit one.
        /// </summary>
        private static BtUuid createUuid(byte[] data, int offset)
        {
            return data.Length - offset == 16 ? BtUuid.CreateUuidFrom128bit(data, offset) : BtUuid.CreateUuidFrom16bit(data, offset);
        }
    }
}
