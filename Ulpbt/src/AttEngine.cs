using System;
using System.Collections.Generic;
using System.Linq;

namespace Ulpbt
{
    /// <summary>
    /// A dummy class for testing
    /// </summary>
    public class OpcodeType
    {
        public AttOpCode Opcode { get; set; }
    }
    
    /// <summary>
    /// The Attribute Protocol (ATT) allows a device referred to as the server to expose a set of attributes and 
    /// their associated values to a peer device referred to as the client. These attributes exposed by the server 
    /// can be discovered, read, and written by a client, and can be indicated and notified by the server. 
    /// The role of the server and client are fixed such that a device which contains a server shall always 
    /// serve that role and a device which contains a client shall always serve that role.
    /// </summary>
    public class AttEngine : ISduEngine
    {
        #region Members
        #region Properties
        /// <summary>
        /// Retrieves or sets a dictionary that holds registrered delegated callback methods for specifik attribute OpCodes.
        /// </summary>
        private Dictionary<byte, SduResponseDelegate> sduOpcodeDelegateDictionary { get; set; }
        
        /// <summary>
        /// Retrieves or sets a dictionary that holds registrered delegated callback methods for GATT client characteristic changes.
        /// </summary>
        private Dictionary<ushort, SduHandleDelegate> sduHandleDelegateDictionary { get; set; }

        /// <summary>
        /// Retrievesor sets a dictionary that contains Request-Response relations. Used to internally verify correct respons message
        /// is received withhin a time limit.
        /// </summary>
        private Dictionary<AttOpCode, AttOpCode> responseRequestDictionary { get; set; }
        #endregion
        
        #region Fields
        private const ushort defaultServerRxMtu = AttPacket.attMtu;
        private IL2cap l2cap;
        private ISduTimer sduTimer;
        private IAttDb attDb;
        private AttEngineState engineState;
        #endregion
        #endregion

        #region Methods
        #region SetupMethods

        /// <summary>
        /// No support for default constructor. Explicit constructor needed for interfaces.
        /// </summary>
        private AttEngine() { }

        public AttEngine(IL2cap l2capDriver, IAttDb db, ISduTimer timer)
        {
            l2cap = l2capDriver;
            attDb = db;
            sduTimer = timer;

            init();
        }

        private void init()
        {
            engineState = AttEngineState.Idle;
            sduOpcodeDelegateDictionary = new Dictionary<byte, SduResponseDelegate>();
            sduHandleDelegateDictionary = new Dictionary<ushort, SduHandleDelegate>();
            initResponseRequestDictionary();

            sduTimer.TimedOutEvent += new SduTimedOutHandler(sduTimer_TimedOutOpcode);
            l2cap.AttEvent += new L2capAttHandler(l2cap_AttEvent);
        }

        private void l2cap_AttEvent(L2capSdu sdu)
        {
            ProcessIncoming(sdu);
        }

        private void sduTimer_TimedOutOpcode(byte opcode)
        {
            if (engineState == AttEngineState.WaitingForAppCallback)
            {
                engineState = AttEngineState.Idle;
            }
            else
            {
                invokeCallback((AttOpCode)opcode, null);
            }
        }

        /// <summary>
        /// Initiates the Attribute Response-->Request dictionary.
        /// </summary>
        private void initResponseRequestDictionary()
        {
            responseRequestDictionary = new Dictionary<AttOpCode, AttOpCode>();
            responseRequestDictionary.Add(AttOpCode.ExchangeMtuResponse, AttOpCode.ExchangeMtuRequest);
            responseRequestDictionary.Add(AttOpCode.FindByTypeValueResponse, AttOpCode.FindByTypeValueRequest);
            responseRequestDictionary.Add(AttOpCode.FindInformationResponse, AttOpCode.FindInformationRequest);
            responseRequestDictionary.Add(AttOpCode.HandleValueConfirmation, AttOpCode.HandleValueIndication);
            responseRequestDictionary.Add(AttOpCode.ReadByTypeResponse, AttOpCode.ReadByTypeRequest);
            responseRequestDictionary.Add(AttOpCode.ReadResponse, AttOpCode.ReadRequest);
            responseRequestDictionary.Add(AttOpCode.WriteResponse, AttOpCode.WriteRequest);
            responseRequestDictionary.Add(AttOpCode.ReadByGroupTypeResponse, AttOpCode.ReadByGroupTypeRequest);
            responseRequestDictionary.Add(AttOpCode.ReadBlobResponse, AttOpCode.ReadBlobRequest);
            responseRequestDictionary.Add(AttOpCode.PrepareWriteResponse, AttOpCode.PrepareWriteRequest);
            responseRequestDictionary.Add(AttOpCode.ExecuteWriteResponse, AttOpCode.ExecuteWriteRequest);
        }

        private void initResponseRequestRelation()
        {

        }

        /// <summary>
        /// Finds the opcode related to the given opcode. If none, 0 is returned.
        /// </summary>
        private AttOpCode findExpectedOpcode(AttOpCode opcode)
        {
            AttOpCode expectedOpcode = 0;

            if (responseRequestDictionary.ContainsKey(opcode))
            {
                expectedOpcode = responseRequestDictionary[opcode];
            }

            return expectedOpcode;
        }
        #endregion

        #region ImplementSduEngine
        /// <summary>
        /// If the opcode is a request that gets a response, start the response timer.
        /// Send the request over the Bluetooth link.
        /// </summary>
        public void Send(L2capSdu sdu)
        {
            AttOpCode opcode = ((AttPacket)sdu).OpCode;

            if (responseRequestDictionary.ContainsValue(opcode))
            {
                sduTimer.Opcode = (byte)opcode;
                sduTimer.StartTimer();
            }

            l2cap.Send(sdu);
        }

        /// <summary>
        /// If the opcode can be ignored by the execution thread, execute it.
        /// If the opcode is a response send it to the sender.
        /// </summary>
        public void ProcessIncoming(L2capSdu sdu)
        {
            AttPacket attPkt = (AttPacket)sdu;
            AttOpCode expectedOpcode = findExpectedOpcode(attPkt.OpCode);

            // Is this packet a valid response that will terminate the outstanding timeout?
            if (Enum.IsDefined(typeof(AttOpCode), expectedOpcode))
            {
                sduTimer.ProcessOpcode((byte)expectedOpcode);
            }

            processAllTypes(attPkt);
        }

        /// <summary>
        /// Process the incoming attribute protocol packet according to the opcode.
        /// </summary>
        private void processAllTypes(AttPacket attPacket)
        {
            AttOpCode opcode = attPacket.OpCode;
            L2capSdu sdu = null;

            switch (opcode)
            {                
                // Error response from peer device.
                case AttOpCode.ErrorResponse:
                    processIncomingErrorResponse(attPacket);
                    break;

                // Requests
                case AttOpCode.ExchangeMtuRequest:
                    sdu = processExchangeMtuRequest((AttExchangeMtuRequest)attPacket);
                    break;
                case AttOpCode.FindByTypeValueRequest:
                    sdu = processFindByTypeValueRequest((AttFindByTypeValueRequest)attPacket);
                    break;
                case AttOpCode.FindInformationRequest:
                    sdu = processFindInformationRequest((AttFindInformationRequest)attPacket);
                    break;
                case AttOpCode.ReadByTypeRequest:
                    sdu = processReadByTypeRequest((AttReadByTypeRequest)attPacket);
                    break;
                case AttOpCode.ReadRequest:
                    sdu = processReadRequest((AttReadRequest)attPacket);
                    break;
                case AttOpCode.WriteRequest:
                    sdu = processWriteRequest((AttWriteRequest)attPacket);
                    break;
                
                // Commands
                case AttOpCode.WriteCommand:
                    sdu = processWriteCommand((AttWriteCommand)attPacket);
                    break;

                // Indications
                case AttOpCode.HandleValueIndication:
                    sdu = processHandleValueIndication((AttHandleValueIndication)attPacket);
                    break;

                // Responses
                // Intentional fall-throughs
                case AttOpCode.ExchangeMtuResponse:
                case AttOpCode.FindInformationResponse:
                case AttOpCode.FindByTypeValueResponse:
                case AttOpCode.ReadByTypeResponse:
                case AttOpCode.ReadResponse:
                case AttOpCode.WriteResponse:
                case AttOpCode.ReadBlobResponse:
                case AttOpCode.ReadByGroupTypeResponse:
                case AttOpCode.PrepareWriteResponse:
                case AttOpCode.ExecuteWriteResponse:
                case AttOpCode.HandleValueConfirmation:
                    processIncomingResponsePacket(attPacket);
                    break;

                // Notifications go to the delegate registered for their handle.
                case AttOpCode.HandleValueNotification:
                    invokeHandleCallback(((AttHandleValueNotification)attPacket).AttributeHandle, attPacket);
                    break;

                // Not implemented yet.
                // Intentional fall-throughs
                case AttOpCode.ReadBlobRequest:
                    break;
                case AttOpCode.ReadMultipleRequest:
                    break;
                case AttOpCode.ReadMultipleResponse:
                    break;
                case AttOpCode.ReadByGroupTypeRequest:
                    break;
                case AttOpCode.WriteBlobRequest:
                    break;
                case AttOpCode.WriteBlobResponse:
                    break;
                case AttOpCode.PrepareWriteRequest:
                    break;
                case AttOpCode.ExecuteWriteRequest:
                    break;
            } // End switch.
            
            //Next event will generate a response. Check if it'll be a defer response.
            if (engineState == AttEngineState.Idle)
            {
                if (sdu is AttErrorResponse && ((AttErrorResponse)sdu).ErrorCode == AttErrorCode.DeferralRequired)
                {
                    // Wait for app callback.
                    engineState = AttEngineState.WaitingForAppCallback;
                    
                    // Handle deferrals as timed sdu connections.
                    sduTimer.Opcode = (byte)opcode;
                    sduTimer.StartTimer();

                    // Call application method to register who will make the call.
                    ushort handle = ((AttErrorResponse)sdu).RequestHandleInError;
                    invokeHandleCallback(handle, attPacket);

                    return;
                }
            }
            else if (engineState == AttEngineState.WaitingForAppCallback)
            {
                engineState = AttEngineState.Idle;
            }

            // Default behaviour is to always transmit a response if any.
            if (sdu != null)
            {
                Send(sdu);
            }
        }

        /// <summary>
        /// Operation has now a valid timeout so that it can be sent to the remote peer device.
        /// </summary>
        /// <param name="sdu">Deferred packet.</param>
        /// <param name="status">Status of the deferred operation.</param>
        /// <param name="opcode">Opcode of the deferred operation.</param>
        public void DeferredOperationCallback(L2capSdu sdu, AttDeferredStatus status, byte opcode)
        {
            sduTimer.ProcessOpcode(opcode);

            if (status == AttDeferredStatus.Success)
            {
                AttPacket attPacket = (AttPacket)sdu;
                processAllTypes(attPacket);
            }
            else
            {
                engineState = AttEngineState.Idle;
            }
        }

        /// <summary>
        /// Implemenation of the Exchange MTU Response.
        /// </summary>
        private AttPacket processExchangeMtuRequest(AttExchangeMtuRequest attPkt)
        {
            AttExchangeMtuResponse mtuResponse = new AttExchangeMtuResponse();
            mtuResponse.ServerRxMtu = defaultServerRxMtu;
            return mtuResponse;
        }

        /// <summary>
        /// Implementation of the Find By Type Value Response.
        /// </summary>
        private AttPacket processFindByTypeValueRequest(AttFindByTypeValueRequest attPkt)
        {
            AttPacket response = null;

            ushort startingHandle = attPkt.StartingHandle;
            ushort endingHandle = attPkt.EndingHandle;
            BtUuid attributeType = attPkt.AttributeType;
            byte[] attributeValue = attPkt.AttributeValue;

            // Do error peek before we start.
            List<AttHandlesInformation> returnList = null;
            
            try
            {
                returnList = attDb.FindByTypeValue(startingHandle, endingHandle, attributeType, attributeValue);
                
                AttFindByTypeValueResponse findByTypeResponse = new AttFindByTypeValueResponse();
                findByTypeResponse.HandlesInformationList = returnList;
                response = findByTypeResponse;
            }
            catch (AttException e)
            {
                response = createErrorResponse(e.ErrorCode, startingHandle, attPkt.OpCode);
            }

            return response;
        }

        /// <summary>
        /// Implementation of the Find Information Response.
        /// </summary>
        /// <param name="attPkt">Original request from central unit</param>
        /// <returns>Attribute Protocol response to send back to remote peer..</returns>
        private AttPacket processFindInformationRequest(AttFindInformationRequest attPkt)
        {
            ushort startingHandle = attPkt.StartingHandle;
            ushort endingHandle = attPkt.EndingHandle;

            AttPacket response = null;
            List<AttHandleUuid> returnList = null;
            try
            {
                returnList = attDb.FindInformation(startingHandle, endingHandle);

                // One format for the whole response, that of the first attribute; the peer asks again from the next handle.
                bool first16Bit = returnList[0].Uuid.HasBtBase();
                returnList = returnList.TakeWhile(h => h.Uuid.HasBtBase() == first16Bit).ToList();

                // All OK. Construct return packet.
                AttFindInformationResponse findInfoResp = new AttFindInformationResponse();
                findInfoResp.Format = first16Bit ? AttFormat.HandleAnd16BitUuid : AttFormat.HandleAnd128BitUuid;
                findInfoResp.InformationData = returnList;
                response = findInfoResp;
            }
            catch (AttException e)
            {
                response = createErrorResponse(e.ErrorCode, startingHandle, attPkt.OpCode);
            }
            
            return response;
        }
        
        /// <summary>
        /// Implemenation of the ReadByType Request
        /// </summary>
        private AttPacket processReadByTypeRequest(AttReadByTypeRequest attPkt)
        {
            ushort startingHandle = attPkt.StartingHandle;
            ushort endingHandle = attPkt.EndingHandle;
            BtUuid attributeType = attPkt.AttributeType;

            AttPacket response = null;
            
            try
            {
                List<AttAttributeData> attrList = attDb.ReadByType(startingHandle, endingHandle, attributeType);
                int length = 0;

                // Find length (size) of returning attribute data.
                // All will now be defined by the first attribute.

                if (attrList != null && attrList.Count > 0)
                {
                    length = attrList[0].Length;
                }

                AttReadByTypeResponse responseObject = new AttReadByTypeResponse();
                responseObject.AttributeDataList = attrList;
                responseObject.Length = (byte)length;

                response = responseObject;
            }
            catch (AttException e)
            {
                response = createErrorResponse(e.ErrorCode, startingHandle, attPkt.OpCode);
            }

            return response;
        }

        /// <summary>
        /// Implementation of the Read Request.
        /// </summary>
        private AttPacket processReadRequest(AttReadRequest attPacket)
        {
            AttPacket response = null;
            ushort attributeHandle = attPacket.AttributeHandle;

            try
            {
                byte[] attributeValue = attDb.Read(attributeHandle);

                AttReadResponse responseObject = new AttReadResponse();
                responseObject.AttributeValue = attributeValue;
                response = responseObject;
            }
            catch (AttException e)
            {
                response = createErrorResponse(e.ErrorCode, attributeHandle, attPacket.OpCode);
            }

            return response;
        }

        /// <summary>
        /// Implementation of the Write Request.
        /// </summary>
        private AttPacket processWriteRequest(AttWriteRequest attPacket)
        {
            AttPacket response = null;
            ushort attributeHandle = attPacket.AttributeHandle;
            byte[] attributeValue = attPacket.AttributeValue;

            try
            {
                attDb.Write(attributeHandle, attributeValue);
                AttWriteResponse responseObject = new AttWriteResponse();
                response = responseObject;
            }
            catch (AttException e)
            {
                response = createErrorResponse(e.ErrorCode, attributeHandle, attPacket.OpCode);
            }

            return response;
        }

        /// <summary>
        /// Implementation of the Write Command.
        /// Hint: There exists no confirmation of this message.
        /// </summary>
        private AttPacket processWriteCommand(AttWriteCommand attPacket)
        {
            AttPacket response = null;
            ushort attributeHandle = attPacket.AttributeHandle;
            byte[] attributeValue = attPacket.AttributeValue;

            try
            {
                attDb.Write(attributeHandle, attributeValue);

                // This will always yield a successful response, since confirmation of this
                // command is not present. The confirmation shall be generated by the application
                // when the new value is properly committed to the application.
                response = null;
            }
            catch (AttException)
            {
                response = null;
            }

            return response;
        }

        /// <summary>
        /// As a response to a Handle Value Ind packet. Signifying that we have
        /// received the sent indication.
        /// </summary>
        private AttPacket processHandleValueIndication(AttHandleValueIndication attPkt)
        {
            AttPacket response = null;
            invokeHandleCallback(attPkt.AttributeHandle, attPkt);
            AttHandleValueConfirmation indConfirm = new AttHandleValueConfirmation();
            response = indConfirm;
            return response;
        }

        /// <summary>
        /// Tries to invoke the response message call back. 
        /// Operation must be defined as a expecting response (i.g. find matching request).
        /// </summary>
        private void processIncomingResponsePacket(L2capSdu sdu)
        {
            AttOpCode opcode = ((AttPacket)sdu).OpCode;
            AttOpCode expectedOpcode = findExpectedOpcode(opcode);

            invokeCallback(expectedOpcode, sdu);
        }

        /// <summary>
        /// Process an incoming generic error response.
        /// </summary>
        private void processIncomingErrorResponse(AttPacket attPkt)
        {
            AttOpCode opcode = ((AttErrorResponse)attPkt).RequestOpcodeInError;
            ushort handle = ((AttErrorResponse)attPkt).RequestHandleInError;

            Delegate method = findRegisteredOpcodeDelegate(opcode);

            // The error ends the request's wait, whether or not anyone listens for it.
            sduTimer.ProcessOpcode((byte)opcode);
            if (method != null)
            {
                method.DynamicInvoke(attPkt);
            }
        }

        /// <summary>
        /// Find a registrered SDU response delegate. If oj found, invoke it.
        /// </summary>
        private void invokeCallback(AttOpCode opcode, L2capSdu sdu)
        {
            Delegate method = findRegisteredOpcodeDelegate(opcode);
            
            if (method != null)
            {
                method.DynamicInvoke(sdu);
            }
        }

        /// <summary>
        /// Find a registrered Opcode delegate.
        /// </summary>
        private Delegate findRegisteredOpcodeDelegate(AttOpCode opcode)
        {
            Delegate method = null;

            if (sduOpcodeDelegateDictionary.ContainsKey((byte)opcode))
            {
                method = sduOpcodeDelegateDictionary[(byte)opcode];
            }

            return method;
        }

        /// <summary>
        /// Find a registrered SDU handle delegate. If oj found, invoke it.
        /// </summary>
        private void invokeHandleCallback(ushort handle, L2capSdu sdu)
        {
            Delegate method = findRegisteredHandleDelegate(handle);

            if (method != null)
            {
                method.DynamicInvoke(sdu);
            }
        }

        /// <summary>
        /// Find a registrered Handle delegate.
        /// </summary>
        private Delegate findRegisteredHandleDelegate(ushort handle)
        {
            Delegate method = null;

            if (sduHandleDelegateDictionary.ContainsKey(handle))
            {
                method = sduHandleDelegateDictionary[handle];
            }
            
            return method;
        }

        /// <summary>
        /// Create a new Error Response packet. Required by some attribute operations.
        /// </summary>
        private AttErrorResponse createErrorResponse(AttErrorCode errorCode, ushort handle, AttOpCode opcode)
        {
            AttErrorResponse errorResponse = new AttErrorResponse();
            errorResponse.ErrorCode = errorCode;
            errorResponse.RequestHandleInError = handle;
            errorResponse.RequestOpcodeInError = opcode;
            return errorResponse;
        }
        #endregion

        #region Registration of delegates
        /// <summary>
        /// Registers a method so that it can be called when a specific packet arrives.
        /// </summary>
        /// <param name="sduOpcodeDelegate">Method to call</param>
        /// <param name="sduOpcode">Specific Opcode which the method wants to be called on.</param>
        public virtual void RegisterSduOpcodeDelegate(SduResponseDelegate sduOpcodeDelegate, byte sduOpcode)
        {
            sduOpcodeDelegateDictionary[sduOpcode] = sduOpcodeDelegate;
        }

        /// <summary>
        /// Registers a method so that it can be called when a specifik Handle ID packet arrives.
        /// </summary>
        /// <param name="sduHandleDelegate">Method to call</param>
        /// <param name="handle">Specific handle which the method wants to be called on.</param>
        public virtual void RegisterHandleDelegate(SduHandleDelegate sduHandleDelegate, ushort handle)
        {
            sduHandleDelegateDictionary[handle] = sduHandleDelegate;
        }

        #endregion
        #endregion
    }
}
