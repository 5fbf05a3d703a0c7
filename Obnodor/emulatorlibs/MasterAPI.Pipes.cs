using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using IronPython.Runtime;
using Ulpbt;
using UlpbtUtils;

namespace masteremulator
{
    /// <summary>
    /// Local services and pipes, the peer's database, and data through pipes. The local database is the AttDb
    /// the AttEngine of every link serves (through LocalDb); a service set up in the remote pipe store describes
    /// the peer's, whose characteristics DiscoverPipes finds through Gatt. Pipes are numbered from 1 in the
    /// order they are assigned; what each does follows its type (Obnodor.PipeType). Pipe errors go to
    /// PipeErrorEvent with an ATT error code; an unknown pipe is InvalidHandle.
    /// </summary>
    public partial class MasterAPI
    {
        private const int PipeStoreLocal = 0;
        private const int PipeTxAck = 1;
        private const int PipeRx = 2;
        private const int PipeRxAck = 3;
        private const int PipeRequest = 4;
        private static readonly BtUuid PrimaryServiceUuid = new BtUuid(0x2800);
        private static readonly BtUuid CharacteristicUuid = new BtUuid(0x2803);
        private static readonly BtUuid CccdUuid = new BtUuid(0x2902);

        private readonly List<Pipe> pipes = new List<Pipe>();
        private readonly Dictionary<ushort, BtUuid> peerUuids = new Dictionary<ushort, BtUuid>();
        private Characteristic setupService;
        private Characteristic setupCharacteristic;
        private ushort nextLocalHandle = 1;
        private bool setupDone;
        private volatile bool servicesEnabled = true;
        private Pipe acknowledging;
        private LocalDb localDb;

        /// <summary>
        /// A service or characteristic as set up; the handles are the local database's, or the peer's once found.
        /// </summary>
        private class Characteristic
        {
            public BtUuid Uuid;
            public bool Local;
            public Characteristic Service;
            public ushort DeclarationHandle;
            public ushort ValueHandle;
            public ushort CccdHandle;
            public byte Properties;
        }

        private class Pipe
        {
            public int Number;
            public int Type;
            public Characteristic Characteristic;
            public bool Open;
            public AttWriteRequest PendingWrite;
        }

        #region Local services and pipes
        /// <summary>
        /// Starts a service in the local database (pipe store 0) or a description of the peer's (1).
        /// </summary>
        /// <param name="serviceUuid">An Obnodor.BtUuid (or Ulpbt.BtUuid).</param>
        /// <param name="handleHint">The local service's handle; the next free one when negative.</param>
        public void SetupAddService(object serviceUuid, int pipeStore, int handleHint = -1)
        {
            if (setupDone)
            {
                return;
            }
            setupService = new Characteristic { Uuid = ToUuid(serviceUuid), Local = pipeStore == PipeStoreLocal };
            setupCharacteristic = null;
            if (setupService.Local)
            {
                if (handleHint >= 0)
                {
                    nextLocalHandle = (ushort)handleHint;
                }
                setupService.DeclarationHandle = AddLocalRow(PrimaryServiceUuid, UuidBytes(setupService.Uuid), 16);
            }
        }

        /// <summary>
        /// Adds a characteristic to the last service; a local one gets its declaration and value.
        /// </summary>
        public void SetupAddCharacteristicDefinition(object characteristicUuid, int maxDataLength, byte[] data)
        {
            if (setupDone)
            {
                return;
            }
            if (setupService == null)
            {
                throw new InvalidOperationException("No service set up.");
            }
            setupCharacteristic = new Characteristic { Uuid = ToUuid(characteristicUuid), Local = setupService.Local, Service = setupService };
            if (setupCharacteristic.Local)
            {
                setupCharacteristic.DeclarationHandle = AddLocalRow(CharacteristicUuid, Declaration(setupCharacteristic, (ushort)(nextLocalHandle + 1)), 19);
                setupCharacteristic.ValueHandle = AddLocalRow(setupCharacteristic.Uuid, data, maxDataLength);
            }
        }

        /// <summary>
        /// Adds a descriptor to the last local characteristic (a client characteristic configuration lets the peer
        /// subscribe to SetLocalData); the peer's descriptors are found by DiscoverPipes.
        /// </summary>
        public void SetupAddCharacteristicDescriptor(object descriptorUuid, int maxDataLength, byte[] data)
        {
            if (setupDone || setupCharacteristic == null || !setupCharacteristic.Local)
            {
                return;
            }
            BtUuid uuid = ToUuid(descriptorUuid);
            ushort handle = AddLocalRow(uuid, data, maxDataLength);
            if (uuid == CccdUuid)
            {
                setupCharacteristic.CccdHandle = handle;
            }
        }

        /// <summary>
        /// Assigns a pipe of the given type to the last characteristic; a local one gets the properties of it.
        /// </summary>
        /// <returns>The pipe number; -1 once DiscoverPipes has been issued.</returns>
        public int SetupAssignPipe(int pipeType)
        {
            if (setupDone)
            {
                return -1;
            }
            if (setupCharacteristic == null)
            {
                throw new InvalidOperationException("No characteristic set up.");
            }
            var pipe = new Pipe { Number = pipes.Count + 1, Type = pipeType, Characteristic = setupCharacteristic };
            if (setupCharacteristic.Local)
            {
                // TxSingle notifies, TxAck indicates, Rx and RxAck are written, Request and Set are read.
                byte[] properties = { 0x10, 0x20, 0x0C, 0x08, 0x02, 0x02 };
                setupCharacteristic.Properties |= properties[pipeType];
                attDb.Write(setupCharacteristic.DeclarationHandle, Declaration(setupCharacteristic, setupCharacteristic.ValueHandle), AttDbCallerRole.App);
                if (pipeType == PipeRx || pipeType == PipeRxAck)
                {
                    attDb.SetWritePermission(setupCharacteristic.ValueHandle, AttHeadLinkStates.PlainTextLink);
                }
            }
            pipes.Add(pipe);
            return pipe.Number;
        }

        /// <summary>
        /// The local services answer the peer (as they do from the start).
        /// </summary>
        public void EnableAllServices()
        {
            servicesEnabled = true;
        }

        /// <summary>
        /// The local services are hidden from the peer: its requests find no attribute.
        /// </summary>
        public void DisableAllServices()
        {
            servicesEnabled = false;
        }

        private ushort AddLocalRow(BtUuid uuid, byte[] value, int maxLength)
        {
            // The peer may write the client characteristic configurations, and the values of Rx and RxAck pipes (SetupAssignPipe).
            var head = new AttDbHead { MaxLength = maxLength, Read = AttHeadLinkStates.PlainTextLink, Write = uuid == CccdUuid ? AttHeadLinkStates.PlainTextLink : 0 };
            attDb.AddRow(head, nextLocalHandle, uuid, value ?? new byte[0]);
            return nextLocalHandle++;
        }

        private static byte[] Declaration(Characteristic characteristic, ushort valueHandle)
        {
            return new[] { characteristic.Properties }.Concat(PackUnpack.GetByteArray(valueHandle)).Concat(UuidBytes(characteristic.Uuid)).ToArray();
        }

        private static byte[] UuidBytes(BtUuid uuid)
        {
            return uuid.HasBtBase() ? PackUnpack.GetByteArray(uuid.Uuid16bit) : uuid.Uuid128bit;
        }

        private static BtUuid ToUuid(object uuid)
        {
            return uuid as BtUuid ?? new BtUuid((string)uuid.GetType().GetProperty("Uuid128bitHexString").GetValue(uuid, null));
        }

        /// <summary>
        /// The database the AttEngine of each link serves.
        /// </summary>
        private IAttDb GetLocalDb()
        {
            return localDb ?? (localDb = new LocalDb(this));
        }
        #endregion

        #region The peer's database
        /// <summary>
        /// Finds the peer's characteristic of each pipe of the remote store. Pipes can be used from then on; no
        /// more pipes can be set up.
        /// </summary>
        /// <returns>True when every remote pipe is found; each one not found raises a PipeError.</returns>
        public bool DiscoverPipes()
        {
            if (!connected)
            {
                return false;
            }
            setupDone = true;
            List<GattServiceGroup> services = ReadPeerDatabase(false);
            bool found = true;
            foreach (Pipe pipe in pipes.Where(p => !p.Characteristic.Local))
            {
                Characteristic wanted = pipe.Characteristic;
                GattCharacteristicGroup match = services.Where(s => s.ServiceGroupUuid == wanted.Service.Uuid)
                    .SelectMany(s => s.GetCharacteristicGroups()).FirstOrDefault(c => c.CharacteristicUuid == wanted.Uuid);
                pipe.Open = match != null;
                wanted.ValueHandle = match == null ? (ushort)0 : match.CharacteristicHandle;
                if (match == null)
                {
                    found = false;
                    RaisePipeError(pipe.Number, AttErrorCode.AttributeNotFound);
                    continue;
                }
                wanted.Properties = match.CharacteristicProperties;
                GattAttribute cccd = match.GetCharacteristicAttributes().FirstOrDefault(a => a.UUID == CccdUuid);
                wanted.CccdHandle = cccd == null ? (ushort)0 : cccd.Handle;
                attEngine.RegisterHandleDelegate(OnHandleSdu, wanted.ValueHandle);
            }
            return found;
        }

        /// <summary>
        /// Reads the peer's whole database; the main window gets it as GattResponse.ServiceDiscoveryResponse and
        /// the peer's notifications of it as GattResponse.AttributeUpdateNotification.
        /// </summary>
        /// <returns>Each attribute by handle: {"UUID": int (16-bit) or long (128-bit), "DATA": list of int}.</returns>
        public PythonDictionary DiscoverServices()
        {
            if (!connected)
            {
                throw new InvalidOperationException("Not connected.");
            }
            List<GattServiceGroup> services = ReadPeerDatabase(true);
            var attributes = new PythonDictionary();
            foreach (GattServiceGroup service in services)
            {
                AddAttribute(attributes, service.Handle, PrimaryServiceUuid, service.Value);
                foreach (GattCharacteristicGroup characteristic in service.GetCharacteristicGroups())
                {
                    AddAttribute(attributes, characteristic.Handle, CharacteristicUuid, characteristic.Value);
                    foreach (GattAttribute attribute in characteristic.GetCharacteristicAttributes())
                    {
                        AddAttribute(attributes, attribute.Handle, attribute.UUID, attribute.Value);
                    }
                    if ((characteristic.CharacteristicProperties & 0x30) != 0)
                    {
                        attEngine.RegisterHandleDelegate(OnHandleSdu, characteristic.CharacteristicHandle);
                    }
                }
            }
            gattResponse.ServiceDiscoveryResponse(services);
            return attributes;
        }

        /// <returns>The properties of the peer's characteristic of a remote pipe, or of a local pipe's.</returns>
        public int GetCharacteristicProperties(int pipe)
        {
            Pipe found = FindPipe(pipe, null, false);
            return found == null ? 0 : found.Characteristic.Properties;
        }

        private static void AddAttribute(PythonDictionary attributes, ushort handle, BtUuid uuid, byte[] value)
        {
            var entry = new PythonDictionary();
            entry["UUID"] = uuid.HasBtBase() ? (object)(int)uuid.Uuid16bit : new BigInteger(uuid.Uuid128bit.Concat(new byte[] { 0 }).ToArray());
            entry["DATA"] = ToList(value);
            attributes[(int)handle] = entry;
        }

        /// <summary>
        /// The peer's services with their characteristics, each with its value and descriptors, the values read
        /// when asked (an unreadable one is empty).
        /// </summary>
        private List<GattServiceGroup> ReadPeerDatabase(bool readValues)
        {
            if (!GattUuid.UuidByName.ContainsKey(GattUuidEnum.PrimaryService.ToString()))
            {
                GattUuid.AddUuid(GattUuidEnum.PrimaryService.ToString(), PrimaryServiceUuid);
            }
            if (!GattUuid.UuidByName.ContainsKey(GattUuidEnum.CharacteristicDeclaration.ToString()))
            {
                GattUuid.AddUuid(GattUuidEnum.CharacteristicDeclaration.ToString(), CharacteristicUuid);
            }
            var all = new HandleRange(1, 0xFFFF);
            List<GattServiceGroup> services = gatt.DiscoverAllPrimaryServices(all).Cast<GattServiceGroup>().ToList();
            List<GattCharacteristicGroup> characteristics = gatt.DiscoverAllCharacteristics(all).Cast<GattCharacteristicGroup>().ToList();
            for (int i = 0; i < services.Count; i++)
            {
                GattServiceGroup service = services[i];
                service.UUID = PrimaryServiceUuid;
                service.Value = UuidBytes(service.ServiceGroupUuid);
                ushort serviceEnd = i + 1 < services.Count ? (ushort)(services[i + 1].Handle - 1) : (ushort)0xFFFF;
                List<GattCharacteristicGroup> own = characteristics.Where(c => c.Handle > service.Handle && c.Handle <= serviceEnd).ToList();
                for (int j = 0; j < own.Count; j++)
                {
                    GattCharacteristicGroup characteristic = own[j];
                    characteristic.UUID = CharacteristicUuid;
                    var value = new GattCharacteristicValue { Handle = characteristic.CharacteristicHandle, UUID = characteristic.CharacteristicUuid };
                    characteristic.AddCharacteristic(value);
                    ushort end = j + 1 < own.Count ? (ushort)(own[j + 1].Handle - 1) : serviceEnd;
                    if (end > value.Handle)
                    {
                        foreach (GattAttribute descriptor in gatt.DiscoverAllCharacteristicDescriptors(new HandleRange((ushort)(value.Handle + 1), end)))
                        {
                            characteristic.AddCharacteristic(descriptor);
                        }
                    }
                    foreach (GattAttribute attribute in characteristic.GetCharacteristicAttributes())
                    {
                        lock (peerUuids)
                        {
                            peerUuids[attribute.Handle] = attribute.UUID;
                        }
                        if (readValues)
                        {
                            attribute.Value = gatt.ReadCharacteristicValue(attribute.Handle) ?? new byte[0];
                        }
                    }
                    service.AddCharacteristicGroup(characteristic);
                }
            }
            return services;
        }
        #endregion

        #region Data through pipes
        /// <summary>
        /// Subscribes to the peer's notifications (indications for an RxAck pipe, or when the peer only
        /// indicates) of the pipe's characteristic: they come as DataReceivedEvent.
        /// </summary>
        public void OpenRemotePipe(int pipe)
        {
            Pipe found = FindPipe(pipe, false, false);
            if (found != null)
            {
                Subscribe(found);
            }
        }

        /// <summary>
        /// Unsubscribes; the pipe's data is no longer reported and its requests are rejected until it is opened.
        /// </summary>
        public void CloseRemotePipe(int pipe)
        {
            Pipe found = FindPipe(pipe, false, false);
            if (found != null && WriteCccd(found, 0))
            {
                found.Open = false;
            }
        }

        /// <summary>
        /// Opens each found Rx and RxAck pipe whose characteristic has a client characteristic configuration.
        /// </summary>
        /// <returns>The pipes opened.</returns>
        public PythonList OpenAllRemotePipes()
        {
            var opened = new PythonList();
            foreach (Pipe pipe in pipes.Where(p => !p.Characteristic.Local && (p.Type == PipeRx || p.Type == PipeRxAck) && p.Characteristic.CccdHandle != 0))
            {
                if (Subscribe(pipe))
                {
                    opened.append(pipe.Number);
                }
            }
            return opened;
        }

        private bool Subscribe(Pipe pipe)
        {
            bool subscribed = WriteCccd(pipe, (pipe.Characteristic.Properties & 0x10) != 0 && pipe.Type != PipeRxAck ? 1 : 2);
            pipe.Open |= subscribed;
            return subscribed;
        }

        /// <summary>
        /// Writes to the peer's characteristic: with a write request on a TxAck pipe, else with a write command.
        /// </summary>
        /// <returns>True when sent (and, on a TxAck pipe, acknowledged).</returns>
        public bool SendData(int pipe, byte[] data)
        {
            Pipe found = FindPipe(pipe, false, true);
            if (found == null)
            {
                return false;
            }
            if (found.Type != PipeTxAck)
            {
                gatt.WriteWithoutResponse(found.Characteristic.ValueHandle, data);
                return true;
            }
            try
            {
                gatt.WriteCharacteristicValue(found.Characteristic.ValueHandle, data);
                return true;
            }
            catch (AttException e)
            {
                RaisePipeError(pipe, e.ErrorCode);
            }
            catch (TimeoutException)
            {
                RaisePipeError(pipe, AttErrorCode.UnlikelyError);
            }
            return false;
        }

        /// <summary>
        /// Reads the peer's value of the pipe (read blobs follow a full first part).
        /// </summary>
        /// <returns>The value, or None after a PipeError.</returns>
        public PythonList RequestData(int pipe)
        {
            Pipe found = FindPipe(pipe, false, true);
            byte[] value = found == null ? null : gatt.ReadCharacteristicValue(found.Characteristic.ValueHandle);
            if (found != null && value == null)
            {
                RaisePipeError(pipe, AttErrorCode.UnlikelyError);
            }
            return value == null ? null : ToList(value);
        }

        /// <summary>
        /// Reads a value longer than ATT_MTU - 1; a shorter one is the PipeError AttributeNotLong.
        /// </summary>
        public PythonList RequestLongData(int pipe)
        {
            PythonList value = RequestData(pipe);
            if (value != null && value.Count < AttPacket.attMtu)
            {
                RaisePipeError(pipe, AttErrorCode.AttributeNotLong);
                return null;
            }
            return value;
        }

        /// <summary>
        /// Sets the value of a local pipe; a peer that subscribed to it gets a notification (or indication).
        /// </summary>
        public void SetLocalData(int pipe, byte[] data)
        {
            Pipe found = FindPipe(pipe, true, false);
            if (found == null)
            {
                return;
            }
            Characteristic characteristic = found.Characteristic;
            try
            {
                attDb.Write(characteristic.ValueHandle, data, AttDbCallerRole.App);
            }
            catch (AttException e)
            {
                RaisePipeError(pipe, e.ErrorCode);
                return;
            }
            int subscribed = characteristic.CccdHandle == 0 ? 0 : attDb.Read(characteristic.CccdHandle)[0];
            if (connected && servicesEnabled && (subscribed & 3) != 0)
            {
                AttHandleValueNotification update = (subscribed & 1) != 0 ? new AttHandleValueNotification() : new AttHandleValueIndication();
                update.AttributeHandle = characteristic.ValueHandle;
                update.AttributeValue = data;
                attEngine.Send(update);
            }
        }

        /// <summary>
        /// Accepts the peer's write on a local RxAck pipe (it came as DataReceivedEvent): the value is kept and
        /// the peer gets the write response.
        /// </summary>
        public void SendDataAck(int pipe)
        {
            Pipe found = FindPipe(pipe, true, false);
            AttWriteRequest request = found == null ? null : found.PendingWrite;
            if (request != null)
            {
                found.PendingWrite = null;
                acknowledging = found;
                attEngine.DeferredOperationCallback(request, AttDeferredStatus.Success, (byte)AttOpCode.WriteRequest);
                acknowledging = null;
            }
        }

        /// <summary>
        /// Rejects the peer's write on a local RxAck pipe with an ATT error code (others are discarded).
        /// </summary>
        public void SendDataNack(int pipe, int errorCode)
        {
            Pipe found = FindPipe(pipe, true, false);
            AttWriteRequest request = found == null ? null : found.PendingWrite;
            if (request != null && errorCode > 0 && errorCode <= 0xFF)
            {
                found.PendingWrite = null;
                attEngine.DeferredOperationCallback(request, AttDeferredStatus.Disallowed, (byte)AttOpCode.WriteRequest);
                attEngine.Send(new AttErrorResponse { ErrorCode = (AttErrorCode)errorCode, RequestHandleInError = request.AttributeHandle, RequestOpcodeInError = AttOpCode.WriteRequest });
            }
        }

        /// <summary>
        /// Sends the first <paramref name="length"/> bytes of data (an L2CAP packet) as one HCI ACL data packet
        /// on the link.
        /// </summary>
        public void SendHciAclData(byte[] data, int length)
        {
            if (!connected)
            {
                throw new InvalidOperationException("Not connected.");
            }
            dataController.SendDataPacket(HciDataPacket.InstantiateWithData(connectionHandle, dataController.PbFlag, 0, data.Take(length).ToArray()));
        }

        /// <summary>
        /// The pipe of that number, local or remote as asked (either when null), found on the peer when remote,
        /// and open when asked; otherwise a PipeError InvalidHandle and null.
        /// </summary>
        private Pipe FindPipe(int number, bool? local, bool open)
        {
            Pipe pipe = number >= 1 && number <= pipes.Count ? pipes[number - 1] : null;
            if (pipe == null || (local.HasValue && pipe.Characteristic.Local != local.Value)
                || (!pipe.Characteristic.Local && (!connected || pipe.Characteristic.ValueHandle == 0 || (open && !pipe.Open))))
            {
                RaisePipeError(number, AttErrorCode.InvalidHandle);
                return null;
            }
            return pipe;
        }

        private bool WriteCccd(Pipe pipe, int value)
        {
            if (pipe.Characteristic.CccdHandle == 0)
            {
                RaisePipeError(pipe.Number, AttErrorCode.RequestNotSupported);
                return false;
            }
            try
            {
                gatt.WriteCharacteristicDescriptor(pipe.Characteristic.CccdHandle, new[] { (byte)value, (byte)0 });
                return true;
            }
            catch (AttException e)
            {
                RaisePipeError(pipe.Number, e.ErrorCode);
            }
            catch (TimeoutException)
            {
                RaisePipeError(pipe.Number, AttErrorCode.UnlikelyError);
            }
            return false;
        }

        private void RaisePipeError(int pipe, AttErrorCode code)
        {
            Debugging.Entry(string.Format("Pipe {0}: error {1}", pipe, code));
            Raise(() => { if (PipeErrorEvent != null) PipeErrorEvent(pipe, (int)code); });
        }

        private void RaiseDataReceived(int pipe, byte[] data)
        {
            Raise(() => { if (DataReceivedEvent != null) DataReceivedEvent(pipe, ToList(data)); });
        }

        /// <summary>
        /// On the driver's thread, for a handle registered with the AttEngine: the peer's notification or
        /// indication goes to the main window and to the open Rx pipes of it; the peer's write of a local
        /// RxAck pipe waits for SendDataAck or SendDataNack.
        /// </summary>
        private void OnHandleSdu(L2capSdu sdu)
        {
            var write = sdu as AttWriteRequest;
            if (write != null)
            {
                Pipe pipe = LocalPipe(write.AttributeHandle, PipeRxAck);
                if (pipe != null)
                {
                    pipe.PendingWrite = write;
                    RaiseDataReceived(pipe.Number, write.AttributeValue);
                }
                return;
            }
            var update = sdu as AttHandleValueNotification;
            if (update == null)
            {
                return;
            }
            var attribute = new GattAttribute { Handle = update.AttributeHandle, Value = update.AttributeValue };
            lock (peerUuids)
            {
                if (peerUuids.ContainsKey(update.AttributeHandle))
                {
                    attribute.UUID = peerUuids[update.AttributeHandle];
                }
            }
            gattResponse.AttributeUpdateNotification(attribute);
            foreach (Pipe pipe in pipes.Where(p => !p.Characteristic.Local && p.Open && (p.Type == PipeRx || p.Type == PipeRxAck)
                && p.Characteristic.ValueHandle == update.AttributeHandle))
            {
                RaiseDataReceived(pipe.Number, update.AttributeValue);
            }
        }

        /// <summary>
        /// The peer reads a local Request pipe: DataRequestedEvent, called at once on the driver's thread, gives
        /// the data or an ATT error code for it.
        /// </summary>
        private byte[] RequestLocalData(Pipe pipe, byte[] value)
        {
            if (DataRequestedEvent == null)
            {
                return value;
            }
            int errorCode;
            try
            {
                PythonTuple reply = DataRequestedEvent(pipe.Number, ToList(value));
                value = ((IEnumerable)reply[0]).Cast<object>().Select(b => (byte)Convert.ToInt32(b)).ToArray();
                errorCode = Convert.ToInt32(reply[1]);
            }
            catch (Exception e)
            {
                Debugging.Entry(string.Format("Pipe {0}: data request failed: {1}", pipe.Number, e.Message));
                errorCode = (int)AttErrorCode.UnlikelyError;
            }
            if (errorCode != 0)
            {
                throw new AttException((AttErrorCode)errorCode);
            }
            return value;
        }

        /// <returns>The local pipe of that type on the value handle, if any.</returns>
        private Pipe LocalPipe(ushort handle, int type)
        {
            return pipes.FirstOrDefault(p => p.Characteristic.Local && p.Type == type && p.Characteristic.ValueHandle == handle);
        }

        private static PythonList ToList(byte[] data)
        {
            var list = new PythonList();
            foreach (byte b in data ?? new byte[0])
            {
                list.append((int)b);
            }
            return list;
        }

        /// <summary>
        /// The local AttDb as the peer sees it: hidden while the services are disabled; a Request pipe's value
        /// is asked of DataRequestedEvent; writes of Rx pipes come as DataReceivedEvent, and those of RxAck
        /// pipes are deferred to SendDataAck or SendDataNack.
        /// </summary>
        private class LocalDb : IAttDb
        {
            private readonly MasterAPI owner;

            public LocalDb(MasterAPI owner)
            {
                this.owner = owner;
            }

            public event ValueUpdatedHandler ValueUpdated
            {
                add { owner.attDb.ValueUpdated += value; }
                remove { owner.attDb.ValueUpdated -= value; }
            }

            public void Write(ushort handle, byte[] value)
            {
                Enabled(AttErrorCode.InvalidHandle);
                Pipe pipe = owner.LocalPipe(handle, PipeRxAck);
                if (pipe != null && owner.acknowledging != pipe)
                {
                    owner.attEngine.RegisterHandleDelegate(owner.OnHandleSdu, handle);
                    throw new AttException(AttErrorCode.DeferralRequired);
                }
                owner.attDb.Write(handle, value);
                pipe = owner.LocalPipe(handle, PipeRx);
                if (pipe != null)
                {
                    owner.RaiseDataReceived(pipe.Number, value);
                }
            }

            public byte[] Read(ushort handle)
            {
                Enabled(AttErrorCode.InvalidHandle);
                byte[] value = owner.attDb.Read(handle);
                Pipe pipe = owner.LocalPipe(handle, PipeRequest);
                return pipe != null ? owner.RequestLocalData(pipe, value) : value;
            }

            public List<AttAttributeData> ReadByType(ushort startingHandle, ushort endingHandle, BtUuid attributeType)
            {
                Enabled(AttErrorCode.AttributeNotFound);
                return owner.attDb.ReadByType(startingHandle, endingHandle, attributeType)
                    .Select(a => new AttAttributeData(a.Handle, Read(a.Handle))).ToList();
            }

            public List<AttHandlesInformation> FindByTypeValue(ushort startingHandle, ushort endingHandle, BtUuid attributeType, byte[] value)
            {
                Enabled(AttErrorCode.AttributeNotFound);
                return owner.attDb.FindByTypeValue(startingHandle, endingHandle, attributeType, value);
            }

            public List<AttHandleUuid> FindInformation(ushort startingHandle, ushort endingHandle)
            {
                Enabled(AttErrorCode.AttributeNotFound);
                return owner.attDb.FindInformation(startingHandle, endingHandle);
            }

            /// <summary>
            /// Throws the error while the services are disabled.
            /// </summary>
            private void Enabled(AttErrorCode error)
            {
                if (!owner.servicesEnabled)
                {
                    throw new AttException(error);
                }
            }
        }
        #endregion
    }
}
