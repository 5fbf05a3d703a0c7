/*
 * Drives an HCI transport over a serial port using H4 framing, where each packet starts with one
 * indicator byte. The port's data-received callback runs ReadSerial, which reads only as many
 * bytes as the current framing step needs and lets StateMachine move from indicator to header to
 * body. A finished packet is copied out and queued through AddReadPacketToQueue. Packets reaching
 * SendPacketToEventListeners lose their indicator, are parsed, and go to the subscribed handlers.
 * Outgoing packets get their indicator in WriteRaw, and the framing fields are reset by
 * ResetStateMachine before the port delivers data.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Forms;
using UlpbtUtils;

namespace Ulpbt
{
    public class HciH4Driver : HciDriver
    {
        /// <summary>
        /// H4 layout: byte 0 is the indicator, followed by a 3-byte command header, a 4-byte ACL
        /// header or a 2-byte event header. Counting the indicator, the length field sits at byte 3
        /// for commands and ACL data and at byte 2 for events.
        /// </summary>
        private const int indicatorOffset=0;
        private const int indicatorLength=1;
        private const int headerOffset = 1;
        private const int commandHeaderLength=3;
        private const int aclHeaderLength=4;
        private const int eventHeaderLength=2;
        private const int commandLengthOffset=3;
        private const int aclLengthOffset=3;
        private const int eventLengthOffset=2;
        /// <summary>
        /// Only the starting size of each packet buffer, not a limit: a longer packet grows the
        /// buffer in EnsureBufferCapacity.
        /// </summary>
        private const int maxPacketLength=100;

        private HciEventHandler _hciEvent;
        private HciCommandHandler _hciCommand;
        private HciDataHandler _hciData;
        private HciDriverException _hciDriverException;
        /// <summary>
        /// Shared with derived drivers, which reconfigure, flush and reset the same port object.
        /// </summary>
        protected readonly UlpbtSerialPort serialPort;
        /// <summary>
        /// Receive framing state. packetBuffer holds the packet being built, indicator included.
        /// packetBytesRead counts its filled bytes, and readLength counts the bytes the current
        /// step still needs. A step is complete when readLength reaches 0.
        /// </summary>
        private H4State state;
        private byte[] packetBuffer;
        private int packetBytesRead;
        private int readLength;

        /// <summary>
        /// Subscribes without a lock: a new delegate list is built from a snapshot and stored only
        /// if the field still holds that snapshot. If another thread changed it in between,
        /// CompareExchange returns the newer list and the loop retries with it, so no concurrent
        /// add or remove is lost. The other three events follow the same pattern.
        /// </summary>
        public override event HciEventHandler HciEvent
        {
            add
            {
                HciEventHandler original = _hciEvent;
                HciEventHandler previous;
                do
                {
                    previous = original;
                    HciEventHandler sum = (HciEventHandler)Delegate.Combine(previous, value);
                    original = Interlocked.CompareExchange<HciEventHandler>(ref _hciEvent,
                                                                            sum,
                                                                            previous);
                } while (!ReferenceEquals(original, previous));
            }
            remove
            {
                HciEventHandler original = _hciEvent;
                HciEventHandler previous;
                do
                {
                    previous = original;
                    HciEventHandler remainder = (HciEventHandler)Delegate.Remove(previous, value);
                    original = Interlocked.CompareExchange<HciEventHandler>(ref _hciEvent,
                                                                            remainder,
                                                                            previous);
                } while (!ReferenceEquals(original, previous));
            }
        }

        public override event HciCommandHandler HciCommand
        {
            add
            {
                HciCommandHandler original = _hciCommand;
                HciCommandHandler previous;
                do
                {
                    previous = original;
                    HciCommandHandler sum = (HciCommandHandler)Delegate.Combine(previous, value);
                    original = Interlocked.CompareExchange<HciCommandHandler>(ref _hciCommand,
                                                                            sum,
                                                                            previous);
                } while (!ReferenceEquals(original, previous));
            }
            remove
            {
                HciCommandHandler original = _hciCommand;
                HciCommandHandler previous;
                do
                {
                    previous = original;
                    HciCommandHandler remainder = (HciCommandHandler)Delegate.Remove(previous, value);
                    original = Interlocked.CompareExchange<HciCommandHandler>(ref _hciCommand,
                                                                            remainder,
                                                                            previous);
                } while (!ReferenceEquals(original, previous));
            }
        }

        public override event HciDataHandler HciData
        {
            add
            {
                HciDataHandler original = _hciData;
                HciDataHandler previous;
                do
                {
                    previous = original;
                    HciDataHandler sum = (HciDataHandler)Delegate.Combine(previous, value);
                    original = Interlocked.CompareExchange<HciDataHandler>(ref _hciData, sum, previous);
                } while (!ReferenceEquals(original, previous));
            }
            remove
            {
                HciDataHandler original = _hciData;
                HciDataHandler previous;
                do
                {
                    previous = original;
                    HciDataHandler remainder = (HciDataHandler)Delegate.Remove(previous, value);
                    original = Interlocked.CompareExchange<HciDataHandler>(ref _hciData, remainder,
                                                                           previous);
                } while (!ReferenceEquals(original, previous));
            }
        }

        public override event HciDriverException HciDriverException
        {
            add
            {
                HciDriverException original = _hciDriverException;
                HciDriverException previous;
                do
                {
                    previous = original;
                    HciDriverException sum = (HciDriverException)Delegate.Combine(previous, value);
                    original = Interlocked.CompareExchange<HciDriverException>(
                        ref _hciDriverException, sum, previous);
                } while (!ReferenceEquals(original, previous));
            }
            remove
            {
                HciDriverException original = _hciDriverException;
                HciDriverException previous;
                do
                {
                    previous = original;
                    HciDriverException remainder = (HciDriverException)Delegate.Remove(previous, value);
                    original = Interlocked.CompareExchange<HciDriverException>(
                        ref _hciDriverException, remainder, previous);
                } while (!ReferenceEquals(original, previous));
            }
        }

        /// <summary>
        /// A read that runs past 500 ms ends the current ReadSerial pass. A write that runs past
        /// 500 ms fails inside WriteRaw and is reported there.
        /// </summary>
        public HciH4Driver(UlpbtSerialPort serialPort)
        {
            this.serialPort = serialPort;
            serialPort.ReadTimeout = 500;
            serialPort.WriteTimeout = 500;
            IsOpen = false;
        }

        /// <summary>
        /// Returns at once if already open. Framing is reset before the port is opened and the
        /// receive callback attached, so the first byte to arrive is read as an indicator.
        /// </summary>
        public override void Open()
        {
            if (IsOpen)
            {
                return;
            }
            // Throws ArgumentException before the port is touched if its name is not among the
            // ports the system lists.
            CheckPortValidity(serialPort.PortName);
            ResetStateMachine();
            
            serialPort.Open();
            serialPort.UlpbtSerialDataReceived += OnSerialDataReceived;
            IsOpen = true;
            StartProcessQueueThread();
            // For example, a port named COM3 at 1000000 baud, 8 data bits, no parity, one stop bit
            // and no handshake logs as "HciH4Driver opened (COM3, 1000000-8-None-1-None)".
            string msg = string.Format("{0} opened ({1}, {2}-{3}-{4}-{5}-{6})",
                                       GetType().Name,
                                       serialPort.PortName, serialPort.BaudRate,
                                       serialPort.DataBits, serialPort.Parity.ToString(),
                                       (int)(serialPort.StopBits), serialPort.Handshake.ToString());
            Debugging.Entry(msg);
        }

        private void CheckPortValidity(string port)
        {
            List<string> availablePorts = serialPort.GetPortNames();
            bool availablePort = availablePorts.Contains(port);
            if (! availablePort)
            {
                throw new ArgumentException(string.Format("Port {0} not found",port));
            }
        }

        /// <summary>
        /// Expects a one-byte indicator next and allocates a fresh buffer of the starting size,
        /// which also drops any growth from an earlier long packet.
        /// </summary>
        private void ResetStateMachine()
        {
            state = H4State.PacketIndicator;
            readLength = 1;
            packetBytesRead = 0;
            packetBuffer = new byte[maxPacketLength];
        }

        /// <summary>
        /// Static, so ports can be listed without a driver; a temporary port object is created just
        /// to read the names.
        /// </summary>
        public static List<string> GetAvailableComPorts()
        {
            UlpbtSerialPort tempSerial=new UlpbtSerialPort();
            List<string> ports = tempSerial.GetPortNames();
            return ports;
        }

        /// <summary>
        /// Every Open overload ends in the parameterless Open. The device identifier or
        /// serialNumber becomes the port name, and transport is ignored.
        /// </summary>
        public override void Open(HciDevice device)
        {
            Open(device.Identifier);
        }

        public override void Open(string serialNumber)
        {
            serialPort.PortName = serialNumber;
            Open();
        }

        public override void Open(string portId, string transport)
        {
            Open(portId);
        }

        /// <summary>
        /// Stops the queue thread and detaches the receive callback before closing the port, so no
        /// more bytes reach the framing state. The port is closed only if it is still open.
        /// </summary>
        public override void Close()
        {
            StopProcessQueueThread();
            serialPort.UlpbtSerialDataReceived -= OnSerialDataReceived;
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
            IsOpen = false;
            Debugging.Entry("HciH4Driver closed");
        }

        public override List<string> GetDevicesNames()
        {
            return serialPort.GetPortNames();
        }

        /// <summary>
        /// Each port name becomes a device with pid and vid 0 and an empty description; nothing
        /// else is read from the port.
        /// </summary>
        public override List<HciDevice> GetDevices()
        {
            var names = GetDevicesNames();
            List<HciDevice> devices=new List<HciDevice>();
            foreach (string name in names)
            {
                int pid = 0;
                int vid = 0;
                string desc = string.Empty;

                var device = new HciDevice(name, pid, vid, desc);
                devices.Add(device);
            }
            return devices;
        }

        /// <summary>
        /// Only logs the request. HciJLinkDriver overrides this with a reset through the debugger.
        /// </summary>
        public override void Reset()
        {
            Debugging.Entry("Hardware reset not supported by HciH4Driver");
        }

        /// <summary>
        /// H4 is read as it arrives, not polled.
        /// </summary>
        public override byte[] GetPacket()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Each Write method prepends the indicator for its packet type and passes the result on to
        /// WriteRaw. packet is the bare HCI packet, without an indicator.
        /// </summary>
        public override void WriteEvent(byte[] packet)
        {
            WriteRaw((byte)HciH4PacketIndicator.HciEventPacket, packet);
        }

        public override void WriteCmd(byte[] packet)
        {
            WriteRaw((byte)HciH4PacketIndicator.HciCommandPacket, packet);
        }

        public override void WriteData(byte[] packet)
        {
            LogWriteData(packet);
            WriteRaw((byte)HciH4PacketIndicator.HciAclDataPacket, packet);
        }

        /// <summary>
        /// Parses and describes the packet only at High verbosity, so no parse is done at other
        /// levels.
        /// </summary>
        private void LogWriteData(byte[] packet)
        {
            if (Debugging.LogLevel != LogVerbosity.High)
            {
                return;
            }
            string msg = "Sending packet";
            var datapkt = HciDataPacket.Instantiate(packet);
            string description=GetDataPacketDescription(datapkt, msg);
            Debugging.DebugEntry(description);
        }


        /// <summary>
        /// Example: command 0x01 with packet {0x03, 0x0C, 0x00} is sent as {0x01, 0x03, 0x0C,
        /// 0x00}.
        /// </summary>
        public override void WriteRaw(byte command, byte[] packet)
        {
            var h4Packet = new byte[packet.Length + 1];
            h4Packet[0] = command;
            Array.Copy(packet, 0, h4Packet, 1, packet.Length);
            WriteRaw(h4Packet);
        }

        /// <summary>
        /// A write failure goes first to the driver-exception listeners and is then rethrown
        /// unchanged, so the caller still sees it.
        /// </summary>
        public override void WriteRaw(byte[] h4Packet)
        {
            try
            {
                serialPort.Write(h4Packet, 0, h4Packet.Length);
                Debugging.DebugEntry(string.Format("Serial port write: {0}", (BitConverter.ToString(h4Packet))));
            }
            catch (Exception ex)
            {
                if (_hciDriverException != null)
                {
                    _hciDriverException(ex);
                }
                throw;
            }
        }

        private void OnSerialDataReceived()
        {
            ReadSerial();
        }

        /// <summary>
        /// Keeps reading while the port reports pending bytes. Each pass reads at most readLength
        /// bytes and then lets StateMachine advance, so a burst holding several packets is framed
        /// one step at a time. Any exception ends the loop and leaves the framing state as it was
        /// for the next callback.
        /// </summary>
        private void ReadSerial()
        {
            int bytesToRead = serialPort.BytesToRead();
            while (bytesToRead > 0)
            {
                try
                {
                    Read(bytesToRead);
                    StateMachine();
                    bytesToRead = serialPort.BytesToRead();
                }
                catch (TimeoutException)
                {
                        Debugging.Entry("SerialPort.Read timed out.");
                        break;
                }
                catch (InvalidOperationException e)
                {
                    if (_hciDriverException != null)
                    {
                        _hciDriverException(e);
                    }
                    break;
                }
                catch (Exception e)
                {
                    Debugging.Entry(e.ToString());
                    break;
                }
            }
        }

        /// <summary>
        /// Acts only once the current step has all its bytes (readLength 0). Trace for an event
        /// whose parameter length is 4: the indicator moves to EventHeader with readLength 2. After
        /// those two bytes, packetBuffer[2] gives 4, so the body needs 4 more. When they arrive,
        /// the 7 bytes (1+2+4) are copied out, queued, and the machine resets.
        /// </summary>
        private void StateMachine()
        {
            if (readLength != 0)
            {
                return;
            }

            switch (state)
            {
                case H4State.PacketIndicator:
                    ProcessIndicatorState();
                    break;
                case H4State.CommandHeader:
                    // The command length byte sits at index 3, after the indicator and the 2-byte
                    // opcode. commandHeaderLength has that value and serves as the index.
                    readLength = packetBuffer[commandHeaderLength];
                    EnsureBufferCapacity();
                    state = H4State.Body;
                    break;
                case H4State.AclHeader:
                    // The ACL length is 2 bytes at indices 3–4 and can exceed the starting buffer.
                    // For example, length 251 after 5 bytes already read needs 256 bytes, so
                    // capacity is checked before the body is read.
                    readLength = PackUnpack.GetUshort(packetBuffer, aclLengthOffset);
                    EnsureBufferCapacity();
                    state = H4State.Body;
                    break;
                case H4State.EventHeader:
                    readLength = packetBuffer[eventHeaderLength];
                    EnsureBufferCapacity();
                    state = H4State.Body;
                    break;
                // Queues a copy exactly packetBytesRead long, so the queued array does not depend
                // on the buffer that ResetStateMachine replaces.
                case H4State.Body:
                    byte[] packet = TrimPacketBuffer();
                    AddReadPacketToQueue(packet);
                    ResetStateMachine();
                    break;
                default:
                    throw new InvalidOperationException(string.Format("Invalid H4State: {0}", state));
            }
        }

        /// <summary>
        /// Maps the indicator to the header length read next. Any other byte, the SCO indicator
        /// included, resets framing before the throw, so the next byte received is tried as a fresh
        /// indicator.
        /// </summary>
        private void ProcessIndicatorState()
        {
            HciH4PacketIndicator indicator = (HciH4PacketIndicator)packetBuffer[indicatorOffset];
            switch (indicator)
            {
                case HciH4PacketIndicator.HciCommandPacket:
                    readLength = commandHeaderLength;
                    state = H4State.CommandHeader;
                    break;
                case HciH4PacketIndicator.HciAclDataPacket:
                    readLength = aclHeaderLength;
                    state = H4State.AclHeader;
                    break;
                case HciH4PacketIndicator.HciEventPacket:
                    readLength = eventHeaderLength;
                    state = H4State.EventHeader;
                    break;
                default:
                    ResetStateMachine();
                    throw new InvalidOperationException(string.Format("Invalid H4 packet indicator: 0x{0:X2}", (byte)indicator));
            }
        }

        /// <summary>
        /// Grows the buffer to hold the bytes already read plus the next step and never shrinks it.
        /// Array.Resize keeps the bytes already read.
        /// </summary>
        private void EnsureBufferCapacity()
        {
            int required = packetBytesRead + readLength;
            if (packetBuffer.Length < required)
            {
                Array.Resize(ref packetBuffer, required);
            }
        }

        private byte[] TrimPacketBuffer()
        {
            byte [] trimedPacket=new byte[packetBytesRead];
            Array.Copy(packetBuffer, trimedPacket, packetBytesRead);
            return trimedPacket;
        }

        /// <summary>
        /// Reads into the slot right after the bytes already held. Both counters advance by what
        /// the port actually returned, which can be less than requested; the rest of the step is
        /// read on a later pass.
        /// </summary>
        private void Read(int bytesToRead)
        {
            int bytesToReadThisRound;
            if (bytesToRead < readLength)
            {
                bytesToReadThisRound = readLength - bytesToRead;
            }
            else
            {
                bytesToReadThisRound = readLength;
            }

            int bytesActuallyRead = serialPort.Read(packetBuffer,
                                                    packetBytesRead,
                                                    bytesToReadThisRound);

            readLength -= bytesActuallyRead;
            packetBytesRead += bytesActuallyRead;
        }

        /// <summary>
        /// Byte 0 is the indicator, and handlers get the rest without it. The raw bytes are logged
        /// only at High verbosity. SCO packets and unknown indicators are dropped without notice.
        /// </summary>
        protected override void SendPacketToEventListeners(byte[] packet)
        {
            int packetIndicatorOffset = 0;
            HciH4PacketIndicator indicator = (HciH4PacketIndicator)packet[packetIndicatorOffset];
            byte[] payload = GetPacketPayload(packet);
            if (Debugging.LogLevel == LogVerbosity.High)
            {
                Debugging.DebugEntry(string.Format("Serial port read: {0}", (BitConverter.ToString(packet))));
            }
            switch (indicator)
            {
                case HciH4PacketIndicator.HciCommandPacket:
                    DispatchHciCommand(payload);
                    break;
                case HciH4PacketIndicator.HciEventPacket:
                    DispatchHciEvent(payload);
                    break;
                case HciH4PacketIndicator.HciAclDataPacket:
                    DispatchHciDataPacket(payload);
                    break;
                case HciH4PacketIndicator.HciScoDataPacket:
                    break;
            }
        }

        /// <summary>
        /// Copies everything after the indicator. A 1-byte packet yields an empty array, and an
        /// empty packet throws when an array of length -1 is allocated.
        /// </summary>
        private static byte[] GetPacketPayload(byte[] packet)
        {
            int length = packet.Length - 1;
            int startIndex = 1;
            byte[] pkt_strip_start = new byte[length];
            Array.Copy(packet, startIndex, pkt_strip_start, 0, length);
            return pkt_strip_start;
        }

        /// <summary>
        /// Handlers are called even when parsing fails, with evt null and the raw payload, so they
        /// still see the bytes. sender is always null and interruptTriggered always true here.
        /// </summary>
        private void DispatchHciEvent(byte[] packet)
        {
            HciEvent evt = HciEventFactory.Instantiate(packet);
            if (evt == null)
            {
                Debugging.Entry("Error: Could not parse event packet.");
            }
            else if (Debugging.LogLevel == LogVerbosity.High)
            {
                Debugging.DebugEntry(evt.ToString());
            }
            if (_hciEvent != null)
            {
                HciDataPacket datapkt = null;
                _hciEvent(null, true, packet, evt, datapkt);
            }
        }

        /// <summary>
        /// As with events, command handlers get the raw payload even if cmdpkt could not be parsed.
        /// </summary>
        private void DispatchHciCommand(byte[] packet)
        {
            HciCmdPacket cmdpkt = HciCommandFactory.Instantiate(packet);
            if (cmdpkt == null)
            {
                Debugging.DebugEntry("Error: Could not parse command packet.");
            }
            else
            {
                Debugging.DebugEntry(cmdpkt.ToString());
            }
            if (_hciCommand != null)
            {
                HciDataPacket datapkt = null;
                _hciCommand(packet, cmdpkt, datapkt);
            }
        }

        /// <summary>
        /// A data packet goes to all three handler kinds, in this order: data handlers, command
        /// handlers with a null command, then event handlers with a null event. A listener on any
        /// of them can tell ACL traffic by which argument is set.
        /// </summary>
        private void DispatchHciDataPacket(byte[] packet)
        {
            HciDataPacket datapkt = HciDataPacket.Instantiate(packet);
            if (datapkt == null)
            {
                Debugging.DebugEntry("Error: Could not parse data packet.");
            }
            PrintPacketDescription(datapkt);
            if (_hciData != null)
            {
                _hciData(packet, datapkt);
            }
            if (_hciCommand != null)
            {
                HciCmdPacket cmdpkt = null;
                _hciCommand(packet, cmdpkt, datapkt);
            }
            if (_hciEvent != null)
            {
                HciEvent evt = null;
                _hciEvent(null, true, packet, evt, datapkt);
            }
        }

        private void PrintPacketDescription(HciDataPacket dataPacket)
        {
            if (Debugging.LogLevel != LogVerbosity.High)
            {
                return;
            }
            if (dataPacket == null)
            {
                return;
            }
            string msg = "Received packet";
            string description=GetDataPacketDescription(dataPacket, msg);
            Debugging.DebugEntry(description);
        }

        /// <summary>
        /// Uses the L2CAP SDU's text when one parses and falls back to the data packet's own text
        /// otherwise. Any exception is logged, and the result stays an empty string.
        /// </summary>
        private string GetDataPacketDescription(HciDataPacket datapkt,string message)
        {
            string desc = string.Empty;
            try
            {
                L2capSdu sdu = ParseSduPacket(datapkt.GetData());
                if (sdu != null)
                {
                    desc = string.Format("{0}: {1}", message, sdu.ToString());
                }
                else
                {
                    desc = string.Format("{0}: {1}", message, datapkt.ToString());
                }
            }
            catch (Exception ex)
            {
                Debugging.DebugEntry(ex.Message);
            }
            return desc;
        }


        /// <summary>
        /// An ArgumentException is treated as "not a recognised SDU" and returns null without
        /// logging. Other failures are logged and also return null.
        /// </summary>
        private L2capSdu ParseSduPacket(byte[] datapkt)
        {
            L2capSdu sdu=null;
            try
            {
                sdu = L2capSduFactory.Instantiate(datapkt);
            }
            catch (ArgumentException)
            {
            }
            catch (Exception ex)
            {
                Debugging.DebugEntry(string.Format("Sdu parsing failed: {0}", ex.Message));
            }
            return sdu;
        }

    }
}
