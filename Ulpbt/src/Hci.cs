using System;
using System.Collections.Generic;
using System.Linq;
using hci_coder;
using System.Diagnostics;

namespace Ulpbt
{
    /// <summary>
    /// Builds and sends HCI commands to the HCI driver
    /// </summary>
    public class Hci
    {
        private const int  minCommandTimeout      = 500;
        private const int hciCmdLengthOffset      = 3; //length region from REQ byte
        private HciDriver driver;
        /// <summary>
        /// The timeout starts at the 500 ms floor. SetTimeout never sets it lower.
        /// </summary>
        private int       commandTimeoutMs        = minCommandTimeout;

        /// <summary>
        /// Creates an instance of an HCI.
        /// </summary>
        /// <param name="driver">USB HCI driver.</param>
        public Hci(HciDriver driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// Waits for a HCI event specified in the parsed argument.
        /// </summary>
        /// <param name="eventCode">Event code of the event to wait for.</param>
        /// <returns>HCI event received.</returns>
        public HciEvent WaitForEvent(btle_event_code_t eventCode)
        {
            HciEvent hciEvent;
            // The driver wait blocks for at most commandTimeoutMs and performs no opcode matching.
            bool success = driver.WaitForEvent(eventCode, commandTimeoutMs, out hciEvent);
            if (!success)
            {
                // Null signals that no event of this code arrived in time.
                return null;
            }
            return hciEvent;
        }

        /// <summary>
        /// Waits for a command complete event specified in the argument. Checks
        /// for discrepancy between parsed OpCode and received OpCode.
        /// </summary>
        /// <param name="opcode"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent WaitForCmdCompleteEvent(btle_cmd_opcode_t opcode)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // The loop checks total elapsed time, but each driver wait can block for the full
            // commandTimeoutMs. A wait that starts just before the deadline can therefore run the
            // total wait close to twice commandTimeoutMs.
            while (stopWatch.ElapsedMilliseconds < commandTimeoutMs)
            {
                HciEvent hciEvent;
                bool success = driver.WaitForEvent(btle_event_code_t.BTLE_CMD_COMPLETE, 
                                                    commandTimeoutMs, out hciEvent);
                if (success)
                {
                    // This cast relies on the driver returning an HciCommandCompleteEvent whenever
                    // it reports BTLE_CMD_COMPLETE. Any other event type here throws
                    // InvalidCastException, not a timeout.
                    HciCommandCompleteEvent cmdCompleteEvent 
                                                 = (HciCommandCompleteEvent)hciEvent;
                    btle_cmd_opcode_t receivedOpcode = cmdCompleteEvent.GetOpCode();
                    if (receivedOpcode != opcode)
                    {
                        // A completion for a different opcode is logged and dropped, and the loop
                        // keeps waiting for the wanted one. Stray completions from earlier
                        // commands are used up this way.
                        LogWrongOpcode(opcode, receivedOpcode);
                    }
                    else
                    {
                        return cmdCompleteEvent;
                    }
                }
            }
            // Null means no matching completion arrived within the time budget.
            // WaitAndCheckCmdCompleteEvent turns this into a TimeoutException.
            return null;
        }

        /// <summary>
        /// Waits for a Command Complete event specified in the parsed argument. Checks
        /// for discrepancy between parsed OpCode and received OpCode. Raises an exception
        /// if an error code is received.
        /// </summary>
        /// <param name="opcode"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t opcode)
        {
            HciCommandCompleteEvent cmdCompleteEvent = WaitForCmdCompleteEvent(opcode);
            if (cmdCompleteEvent == null)
            {
                // A missing reply becomes an exception, so the public command methods never return
                // null from this path.
                throw new TimeoutException("No command complete event received.");
            }
            else if (cmdCompleteEvent.GetStatus() != btle_status_codes_t.BTLE_NO_ERROR)
            {
                string err = String.Format("Received error: {0}", cmdCompleteEvent.GetStatus());
                throw new InvalidOperationException(err);
            }
            return cmdCompleteEvent;
        }

        /// <summary>
        /// Waits for a HCI Command Status event specified in the parsed argument and checks
        /// OpCode for discrepancies. It will compare the parsed OpCode and the received OpCode
        /// and alert the user if they are different from each other.
        /// </summary>
        /// <param name="opcode"></param>
        /// <returns></returns>
        public HciCommandStatusEvent WaitForCmdStatusEvent(btle_cmd_opcode_t opcode)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            // Same time budget as the completion wait: elapsed time is checked only between driver
            // waits, so the total wait can exceed commandTimeoutMs.
            while (stopWatch.ElapsedMilliseconds < commandTimeoutMs)
            {
                HciEvent hciEvent;
                bool success = driver.WaitForEvent(btle_event_code_t.BTLE_CMD_STATUS,
                                                    commandTimeoutMs, out hciEvent);
                if (success)
                {
                    // This cast relies on the driver returning an HciCommandStatusEvent for
                    // BTLE_CMD_STATUS. Any other type throws InvalidCastException.
                    HciCommandStatusEvent cmdStatusEvent = (HciCommandStatusEvent)hciEvent;
                    btle_cmd_opcode_t receivedOpcode = cmdStatusEvent.GetOpCode();
                    if (receivedOpcode != opcode)
                    {
                        // A status event for another opcode is logged and discarded, and waiting
                        // goes on until the deadline.
                        LogWrongOpcode(opcode, receivedOpcode);
                    }
                    else
                    {
                        return cmdStatusEvent;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Waits for a HCI Command Status event specified in the parsed argument.
        /// Raises an exception if an error code is received.
        /// </summary>
        /// <param name="opcode"></param>
        /// <returns></returns>
        public HciCommandStatusEvent WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t opcode)
        {
            HciCommandStatusEvent cmdStatusEvent = WaitForCmdStatusEvent(opcode);
            if (cmdStatusEvent == null)
            {
                throw new TimeoutException("No command status event received.");
            }
            // A status event with a non-zero status means the controller refused to start the
            // command.
            if (cmdStatusEvent.GetStatus() != btle_status_codes_t.BTLE_NO_ERROR)
            {
                throw new InvalidOperationException(String.Format("Received error {0}",
                                                                             cmdStatusEvent.GetStatus()));
            }
            return cmdStatusEvent;
        }

        /// <summary>
        /// Writes an error to the User when received OpCode and parsed OpCode does
        /// not match.
        /// </summary>
        /// <param name="opcode"></param>
        /// <param name="receivedOpcode"></param>
        private void LogWrongOpcode(btle_cmd_opcode_t opcode, btle_cmd_opcode_t receivedOpcode)
        {
            string msg = String.Format("Wrong opcode. Got {0}, wanted {1}", receivedOpcode.ToString(), opcode.ToString());
            UlpbtUtils.Debugging.DebugEntry(msg);
        }

        /// <summary>
        /// Sets the timeout for reading events for the HCI driver.
        /// </summary>
        /// <param name="newTime"></param>
        private void SetTimeout(int newTime)
        {
            int threshold;
            if (newTime > minCommandTimeout)
            {
                // Longer requests get a 10% margin, and the cast truncates toward zero. For
                // example, 1000 becomes 1100 and 1234 becomes 1357. Anything at or below 500 ms
                // falls back to the 500 ms floor.
                threshold = (int)(newTime * 1.1);
            }
            else
            {
                threshold = minCommandTimeout;
            }

            // This returns early when the value is unchanged, so the debug log only records real
            // changes.
            if (threshold == this.commandTimeoutMs)
            {
                return;
            }

            this.commandTimeoutMs = threshold;
            UlpbtUtils.Debugging.DebugEntry("WaitForEvent timeout set to " + commandTimeoutMs + "ms ");
        }

        /// <summary>
        /// Default timeout value for all HCI commands except HCI Set Scan Parameters
        /// and Set LL Connection Creation Parameters.
        /// </summary>
        private void SetDefaultTimeout()
        {
            SetTimeout(minCommandTimeout);
        }

        /// <summary>
        /// Encodes the parsed command into an encoded HCI command.
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private HciCmdPacket EncodeCommand(btle_cmd_t command)
        {
            hci_cmd_encoder encoder = new hci_cmd_encoder();
            encoder.btle_cmd =command;
            int rc = encoder.cmd_encode();
            // The encoder reports the encoded length. Zero or a negative value means the command
            // could not be encoded, and nothing is sent.
            if (rc <= 0)
            {
                throw new ArgumentException(String.Format("Failed to encode {0}",
                                                                    command.opcode.ToString()));
            }

            // The raw encoded bytes are wrapped in a packet object and logged before being
            // returned.
            HciCmdPacket hciPacketObject = HciCommandFactory.Instantiate(encoder.hci_cmd);
            UlpbtUtils.Debugging.Entry(hciPacketObject.ToString());
            return hciPacketObject;
        }

        /// <summary>
        /// Command for resetting the HCI chip.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciReset()
        {
            HciCmdPacket hciPacket = HciBuildHciReset();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_RESET);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Reset command and encodes it in relation to the
        /// constructed CommandBuilder object.
        /// </summary>
        /// <returns>HciCmdPacket</returns>
        public HciCmdPacket HciBuildHciReset()
        {
            btle_cmd_t resetCmd = new btle_cmd_t();
            resetCmd.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_RESET;
            HciCmdPacket hciPacket = EncodeCommand(resetCmd);
            return hciPacket;
        }

        /// <summary>
        /// Command for gathering information from the HCI chip regarding buffer
        /// size.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciReadBufferSize()
        {
            HciCmdPacket hciPacket = HciBuildHciReadBufferSize();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_READ_BUFFER_SIZE);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Read Buffer Size command and encodes it in relation
        /// to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciReadBufferSize()
        {
            btle_cmd_t readBufferSizeCmd = new btle_cmd_t();
            readBufferSizeCmd.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_READ_BUFFER_SIZE;
            HciCmdPacket hciPacket = EncodeCommand(readBufferSizeCmd);
            return hciPacket;
        }

        /// <summary>
        /// Gathers local device public address from the chip.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciReadPublicDeviceAddress()
        {
            HciCmdPacket hciPacket = HciBuildHciReadPublicDeviceAddress();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_BD_ADDR);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Read Public Device Address command and encodes it
        /// in relation to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciReadPublicDeviceAddress()
        {
            btle_cmd_t readPublicDeviceAddressCmd = new btle_cmd_t();
            readPublicDeviceAddressCmd.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_BD_ADDR;
            HciCmdPacket hciPacket = EncodeCommand(readPublicDeviceAddressCmd);
            return hciPacket;
        }

        /// <summary>
        /// Sets the private address in the HCI chip.
        /// </summary>
        /// <param name="privateAddress"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciSetPrivateDeviceAddress(WbDeviceAddress privateAddress)
        {
            HciCmdPacket hciPacket = HciBuildHciSetPrivateDeviceAddress(privateAddress);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_RANDOM_ADDRESS);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set Private Device Address command and encodes it in relation
        /// to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="privateAddress"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciSetPrivateDeviceAddress(WbDeviceAddress privateAddress)
        {
            btle_cmd_param_le_set_random_address_t setRandomAddressCmd = new btle_cmd_param_le_set_random_address_t();
            setRandomAddressCmd.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_RANDOM_ADDRESS;

            byte[] randomAddress = privateAddress.GetAddressBytes();
            setRandomAddressCmd.random_address = randomAddress;

            HciCmdPacket hciPacket = EncodeCommand(setRandomAddressCmd);
            return hciPacket;
        }

        /// <summary>
        /// Adds a device to the device white list in the HCI chip.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addressType"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciAddDeviceWhiteList(WbDeviceAddress address, byte addressType)
        {
            // A null address sends nothing and returns null instead of throwing. Callers must
            // handle a null result that is not a timeout.
            if (address == null)
            {
                return null;
            }
            // addressType is unsigned, so only values above 0x01 are rejected.
            if (addressType < 0x00 || addressType > 0x01)
            {
                throw new ArgumentException("AddressType out of bounds (0x00 <= Address_Type <= 0x01)");
            }
            HciCmdPacket hciPacket = HciBuildHciAddDeviceWhiteList(address, addressType);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_ADD_DEVICE_TO_WHITELIST);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates an Add Device White List command and encodes it in relation
        /// to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="address"></param>
        /// <param name="addressType"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciAddDeviceWhiteList(WbDeviceAddress address, byte addressType)
        {
            btle_cmd_param_le_add_device_to_whitelist_t addDeviceWhitelistCmd = new btle_cmd_param_le_add_device_to_whitelist_t();
            addDeviceWhitelistCmd.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_ADD_DEVICE_TO_WHITELIST;

            byte[] macAddress = address.GetAddressBytes();
            addDeviceWhitelistCmd.address = macAddress;
            addDeviceWhitelistCmd.address_type = (btle_address_type_t)addressType;

            HciCmdPacket hciPacket = EncodeCommand(addDeviceWhitelistCmd);
            return hciPacket;
        }

        /// <summary>
        /// Command for deleting all devices in the White List in the HCI chip.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciClearDeviceWhiteList()
        {
            HciCmdPacket hciPacket = HciBuildHciClearDeviceWhiteList();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CLEAR_DEVICE_WHITELIST);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Clear Device White List command and encodes it in relation
        /// to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciClearDeviceWhiteList()
        {
            btle_cmd_t clearDeviceWhitelistCmd = new btle_cmd_t();
            clearDeviceWhitelistCmd.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CLEAR_DEVICE_WHITELIST;
            HciCmdPacket hciPacket = EncodeCommand(clearDeviceWhitelistCmd);
            return hciPacket;
        }

        /// <summary>
        /// Sets the event mask in the HCI chip.
        /// </summary>
        /// <param name="eventMask"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciSetEventMask(ulong eventMask)
        {
            HciCmdPacket hciPacket = HciBuildHciSetEventMask(eventMask);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.HCI_CMD_LE_SET_EVENT_MASK);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set Event Mask command and encodes it in relation
        /// to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="eventMask"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciSetEventMask(ulong eventMask)
        {
            btle_cmd_param_le_set_event_mask_t setEventMaskCmd = new btle_cmd_param_le_set_event_mask_t();
            // The pre-sized array is replaced by the returned one. The length check below is what
            // guarantees the 8 bytes the mask field needs.
            byte[] arr = new byte[8];
            arr = UlpbtUtils.PackUnpack.GetByteArray(eventMask);

            if (arr.Length != 8)
            {
                throw new ArgumentException("Invalid event mask");
            }
            setEventMaskCmd.opcode = btle_cmd_opcode_t.HCI_CMD_LE_SET_EVENT_MASK;
            setEventMaskCmd.event_mask = arr;

            HciCmdPacket hciPacket = EncodeCommand(setEventMaskCmd);
            return hciPacket;
        }

        /// <summary>
        /// Command controlling HCI radio indication advertisement mode.
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciWriteAdvertiseMode(bool on)
        {
            HciCmdPacket hciPacket = HciBuildHciWriteAdvertiseMode(on);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_ADVERTISE_ENABLE);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Write Advertisement Mode command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciWriteAdvertiseMode(bool on)
        {
            btle_cmd_param_le_set_advertise_enable_t adv_enable = new btle_cmd_param_le_set_advertise_enable_t();
            adv_enable.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_ADVERTISE_ENABLE;
            btle_adv_mode_t onOff;

            if (on)
            {
                onOff = btle_adv_mode_t.BTLE_ADVERTISING_ON;
            }
            else
            {
                onOff = btle_adv_mode_t.BTLE_ADVERTISING_OFF;
            }
            // The on flag maps straight onto the advertising on and off values.
            adv_enable.enable = onOff;

            HciCmdPacket hciPacket = EncodeCommand(adv_enable);
            return hciPacket;
        }

        /// <summary>
        /// Initiates advertising parameters for BTLE radio to use in advertisement mode.
        /// </summary>
        /// <param name="advInterval"></param>
        /// <param name="eventType"></param>
        /// <param name="addressTypeOwn"></param>
        /// <param name="directAddress"></param>
        /// <param name="directAddressType"></param>
        /// <param name="channelMap"></param>
        /// <param name="filterPolicy"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciSetAdvertiseParameters(int advInterval,
                                                          byte eventType,
                                                          byte addressTypeOwn,
                                                          WbDeviceAddress directAddress,
                                                          byte directAddressType,
                                                          byte channelMap,
                                                          byte filterPolicy)
        {
            HciCmdPacket hciPacket = HciBuildHciSetAdvertiseParameters(advInterval, eventType, addressTypeOwn, directAddress, directAddressType, channelMap, filterPolicy);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_ADVERTISING_PARAMETERS);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set Advertising Parameters command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="advInterval"></param>
        /// <param name="eventType"></param>
        /// <param name="addressTypeOwn"></param>
        /// <param name="directAddress"></param>
        /// <param name="directAddressType"></param>
        /// <param name="channelMap"></param>
        /// <param name="filterPolicy"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciSetAdvertiseParameters(int advInterval,
                                                byte eventType,
                                                byte addressTypeOwn,
                                                WbDeviceAddress directAddress,
                                                byte directAddressType,
                                                byte channelMap,
                                                byte filterPolicy)
        {
            // An advInterval of 0 skips all range checks and encodes an interval of 0.
            if (advInterval != 0)
            {
                // For every event type other than 0x03, the allowed range is 20 to 10240 ms.
                if (eventType != 0x03)
                {
                    if ((advInterval < 20) || (advInterval > 10240))
                    {
                        throw new ArgumentException("advInterval out of bounds (20 <= advInterval <= 10240)");
                    }
                }
                // Event type 0x03 requires at least 100 ms. The upper bound is the same as for
                // other types.
                if (eventType == 0x03)
                {
                    if ((advInterval < 100) || (advInterval > 10240))
                    {
                        throw new ArgumentException("advInterval out of bounds (100 <= advInterval <= 10240)");
                    }
                }
            }
            //0.625ms units
            ushort interval = (ushort)(advInterval / 0.625);

            btle_cmd_param_le_set_advertising_parameters_t btle_cmd_param_le_set_advertising_parameters = new btle_cmd_param_le_set_advertising_parameters_t();
            btle_cmd_param_le_set_advertising_parameters.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_ADVERTISING_PARAMETERS;
            btle_cmd_param_le_set_advertising_parameters.channel_map = (btle_dd_channel_map_t)channelMap;
            // With a null directAddress, the direct_address field is left as the parameter
            // struct's default. Only the type byte is still set.
            if (directAddress != null)
            {
                btle_cmd_param_le_set_advertising_parameters.direct_address = directAddress.GetAddressBytes();
            }
            btle_cmd_param_le_set_advertising_parameters.direct_address_type = (btle_address_type_t)directAddressType;
            btle_cmd_param_le_set_advertising_parameters.filter_policy = (btle_adv_filter_policy_t)filterPolicy;
            // Min and max get the same value, so the controller is asked for one fixed advertising
            // interval.
            btle_cmd_param_le_set_advertising_parameters.interval_max = interval;
            btle_cmd_param_le_set_advertising_parameters.interval_min = interval;
            btle_cmd_param_le_set_advertising_parameters.own_address_type = (btle_address_type_t)addressTypeOwn;
            btle_cmd_param_le_set_advertising_parameters.type = (btle_adv_types_t)eventType;
            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_set_advertising_parameters);
            return hciPacket;
        }

        /// <summary>
        /// Used for setting a series of bytes as designated advertisement data.
        /// </summary>
        /// <param name="advDataChar"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciWriteAdvData(byte[] advDataChar)
        {
            HciCmdPacket hciPacket = HciBuildHciWriteAdvData(advDataChar);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_ADVERTISING_DATA);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Write Adv. Data command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="advData"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciWriteAdvData(byte[] advData)
        {
            int arrLength;
            byte advDataLength;
            // The payload always goes in a 31-byte buffer, and any unused tail stays zero.
            // data_length tells the controller how many leading bytes are meaningful.
            byte[] advDataBytes = new byte[31];
            // A null array encodes a zero-length payload, which still carries the 31-byte zeroed
            // buffer.
            if (advData == null)
            {
                arrLength = 0x00;
            }
            else
            {
                // If the input is longer than 31 bytes, Array.Copy throws ArgumentException here,
                // before the explicit length check runs.
                Array.Copy(advData, advDataBytes, advData.Length);
                arrLength = advData.Length;
            }
            advDataLength = (byte)arrLength;
            if (advDataLength < 0 || advDataLength > 31)
            {
                throw new ArgumentException("Advertise data length out of bounds (Max length is 0x1F)");
            }

            btle_cmd_param_le_set_advertising_data_t btle_cmd_param_le_set_advertising_data = new btle_cmd_param_le_set_advertising_data_t();
            btle_cmd_param_le_set_advertising_data.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_ADVERTISING_DATA;
            btle_cmd_param_le_set_advertising_data.data_length = advDataLength;
            btle_cmd_param_le_set_advertising_data.advertising_data = advDataBytes;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_set_advertising_data);
            return hciPacket;
        }

        /// <summary>
        /// Raw write function to be used for newer plugin.
        /// </summary>
        /// <param name="advData"></param>
        public void HciWriteAdvData(string advData)
        {
            // A null string throws NullReferenceException here. An empty string sends a
            // zero-length payload.
            if (advData.Length == 0)
            {
                HciWriteAdvData((byte[])null);
            }
            else
            {
                char[] localAdvData = advData.ToCharArray();
                int localArrLength = localAdvData.Length;
                // This rejects oversize input before any conversion or any write to the radio.
                if (localArrLength > 31)
                {
                    throw new ArgumentException("Adv. packet payload length out of bounds. (Max length is 31)");
                }

                byte[] newAdvData = new byte[localArrLength];
                for (int i = 0; i < localAdvData.Length; i++)
                {
                    // Each UTF-16 char is narrowed to its low byte. 'A' (0x0041) becomes 0x41, and
                    // a char such as 0x0141 also becomes 0x41, so only single-byte characters
                    // round-trip.
                    newAdvData[i] = (byte)localAdvData[i];
                }
                HciWriteAdvData(newAdvData); //throws timeout-exception
            }
        }

        /// <summary>
        /// This builds the packet without sending it, using the same char-to-low-byte narrowing as
        /// the sending overload. Oversize input is rejected by the byte[] overload, not here.
        /// </summary>
        public HciCmdPacket HciBuildHciWriteAdvData(string advData)
        {
            HciCmdPacket hciPacket = null;
            if (advData.Length == 0)
            {
                hciPacket = HciBuildHciWriteAdvData((byte[])null);
            }
            else
            {
                char[] localAdvData = advData.ToCharArray();
                int localArrLength = localAdvData.Length;
                byte[] newAdvData = new byte[localArrLength];
                for (int i = 0; i < localAdvData.Length; i++)
                {
                    newAdvData[i] = (byte)localAdvData[i];
                }
                hciPacket = HciBuildHciWriteAdvData(newAdvData);
            }
            return hciPacket;
        }

        /// <summary>
        /// Command for writing the data reflecting what will be in the actual
        /// advertisement packet that it constructed from responses to 
        /// scan requests and which is normally reflected in the application
        /// (also data for active scan mode).
        /// </summary>
        /// <param name="scanResponseDataChar"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciWriteScanResponseData(byte[] scanResponseDataChar)
        {
            HciCmdPacket hciPacket = HciBuildHciWriteScanResponseData(scanResponseDataChar);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_SCAN_RESPONSE_DATA);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Write Scan Response Data command and encodes it in
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="scanResponseData"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciWriteScanResponseData(byte[] scanResponseData)
        {
            int arrLength;
            byte dataLength;
            // The scan response uses a fixed 31-byte zero-padded buffer. data_length marks how
            // much of it is valid.
            byte[] dataBytes = new byte[31];
            if (scanResponseData == null)
            {
                arrLength = 0x00;
            }
            else
            {
                // Input longer than 31 bytes makes Array.Copy throw before the length check below.
                Array.Copy(scanResponseData, dataBytes, scanResponseData.Length);
                arrLength = scanResponseData.Length;
            }
            dataLength = (byte)arrLength;
            if (dataLength < 0 || dataLength > 31)
            {
                throw new ArgumentException("Scan response payload length out of bounds (Max length is 0x1F)");
            }

            btle_cmd_param_le_set_scan_response_data_t btle_cmd_param_le_set_scan_response_data = new btle_cmd_param_le_set_scan_response_data_t();
            btle_cmd_param_le_set_scan_response_data.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_SCAN_RESPONSE_DATA;
            btle_cmd_param_le_set_scan_response_data.data_length = dataLength;
            btle_cmd_param_le_set_scan_response_data.response_data = dataBytes;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_set_scan_response_data);
            return hciPacket;
        }

        /// <summary>
        /// Raw write function.
        /// </summary>
        /// <param name="scanResponseData"></param>
        public void HciWriteScanResponseData(string scanResponseData)
        {
            if (scanResponseData.Length == 0)
            {
                HciWriteScanResponseData((byte[])null);
            }
            else
            {
                // A null string throws NullReferenceException before this point. An empty string
                // sends a zero-length response.
                char[] scanData = scanResponseData.ToCharArray();
                int scanArrLength = scanData.Length;
                if (scanArrLength > 31)
                {
                    throw new ArgumentException("Scan response payload length out of bounds. (Max length is 31)");
                }

                byte[] byteScanData = new byte[scanArrLength];
                for (int i = 0; i < scanData.Length; i++)
                {
                    // Each char is narrowed to its low byte, so a char outside 0x00 to 0xFF loses
                    // its high byte.
                    byteScanData[i] = (byte)scanData[i];
                }
                HciWriteScanResponseData(byteScanData);
            }
        }

        /// <summary>
        /// This builds the packet only. The 31-byte limit is enforced by the byte[] overload it
        /// calls.
        /// </summary>
        public HciCmdPacket HciBuildHciWriteScanResponseData(string scanResponseData)
        {
            HciCmdPacket hciPacket = null;
            if (scanResponseData.Length == 0)
            {
                hciPacket = HciBuildHciWriteScanResponseData((byte[])null);
            }
            else
            {
                char[] scanData = scanResponseData.ToCharArray();
                int scanArrLength = scanData.Length;
                byte[] byteScanData = new byte[scanArrLength];
                for (int i = 0; i < scanData.Length; i++)
                {
                    byteScanData[i] = (byte)scanData[i];
                }
                hciPacket = HciBuildHciWriteScanResponseData(byteScanData);
            }
            return hciPacket;
        }

        /// <summary>
        /// Command used for turning on/off HCI radio (radio indication) scan mode.
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciWriteScanMode(bool on)
        {
            HciCmdPacket hciPacket = HciBuildHciWriteScanMode(on);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_SCAN_ENABLE);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Creates an Instantiates a Write Scan Mode command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="on"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciWriteScanMode(bool on)
        {
            btle_cmd_param_le_set_scan_enable_t scan_enable = new btle_cmd_param_le_set_scan_enable_t();
            scan_enable.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_SCAN_ENABLE;
            btle_scan_mode_t onOff;
            if (on)
            {
                onOff = btle_scan_mode_t.BTLE_SCANNING_ON;
            }
            else
            {
                onOff = btle_scan_mode_t.BTLE_SCANNING_OFF;
            }
            scan_enable.scan_enable = onOff;
            // Duplicate filtering is always disabled, so every advertising report is passed up,
            // repeats included.
            scan_enable.scan_filter_duplicates = btle_scan_filter_mode_t.BTLE_FILTER_DUPLICATES_DISABLED;

            HciCmdPacket hciPacket = EncodeCommand(scan_enable);
            return hciPacket;
        }

        /// <summary>
        /// Parameters that control LE scanning. These parameters are used to set the operational
        /// state of the LE Scanning State Machine to active or passive, set the interval and window
        /// for scanning, and to set the filter policy.
        /// </summary>
        /// <param name="isActive"></param>
        /// <param name="addressType"></param>
        /// <param name="scanInterval"></param>
        /// <param name="scanWindow"></param>
        /// <param name="filterPolicy"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciSetScanParameters(bool isActive, byte addressType, double scanInterval, double scanWindow, byte filterPolicy)
        {
            HciCmdPacket hciPacket = HciBuildHciSetScanParameters(isActive, addressType, scanInterval, scanWindow, filterPolicy);
            // The timeout is raised before the command is written, so the completion wait below
            // already uses the longer window. For example, scanInterval 2000 ms gives a 2200 ms
            // wait.
            SetTimeout((int)scanInterval);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_SCAN_PARAMETERS);
            // This puts the 500 ms default back after a successful reply. An exception from the
            // wait skips this line, and the raised timeout stays in effect.
            SetDefaultTimeout();
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instatiates a Set Scan Parameters command and encoedes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="isActive"></param>
        /// <param name="addressType"></param>
        /// <param name="scanInterval"></param>
        /// <param name="scanWindow"></param>
        /// <param name="filterPolicy"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciSetScanParameters(bool isActive, byte addressType, double scanInterval, double scanWindow, byte filterPolicy)
        {
            //0.625ms units
            ushort interval = (ushort)(scanInterval / 0.625);
            // The conversion runs before validation, but the values are only used after every
            // check passes. For example, 100 ms gives 160 and 2.5 ms gives 4.
            ushort window = (ushort)(scanWindow / 0.625);
            // addressType is a byte, so only values above 0x01 fail this check.
            if (addressType < 0x00 || addressType > 0x01)
            {
                throw new ArgumentException("addressType out of bounds (0x00 <= addressType <= 0x01)");
            }
            // Bounds are in milliseconds: 2.5 ms and 10240 ms correspond to 4 and 16384 units.
            if (scanInterval < 2.5d || scanInterval > 10240d)
            {
                throw new ArgumentException("scanInterval out of bounds (2.5 <= scanInterval <= 10240)");
            }
            if (scanWindow < 2.5d || scanWindow > 10240d)
            {
                throw new ArgumentException("scanWindow out of bounds (2.5 <= scanInterval <= 10240)");
            }
            // The scan window must fit inside the scan interval. Equal values mean continuous
            // scanning.
            if (scanWindow > scanInterval)
            {
                throw new ArgumentException("scanWindow cannot be larger than scanInterval");
            }

            btle_scan_types_t scanType;
            if (isActive)
            {
                scanType = btle_scan_types_t.BTLE_SCAN_TYPE_ACTIVE;
            }
            else
            {
                scanType = btle_scan_types_t.BTLE_SCAN_TYPE_PASSIVE;
            }

            btle_cmd_param_le_set_scan_parameters_t set_scan_parameters = new btle_cmd_param_le_set_scan_parameters_t();
            set_scan_parameters.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_SCAN_PARAMETERS;
            set_scan_parameters.scan_type = scanType;
            set_scan_parameters.own_address_type = (btle_address_type_t)addressType;
            set_scan_parameters.scan_interval = interval;
            set_scan_parameters.scan_window = window;
            set_scan_parameters.scanning_filter_policy = (btle_scan_filter_policy_t)filterPolicy;

            HciCmdPacket hciPacket = EncodeCommand(set_scan_parameters);            
            return hciPacket;
        }

        /// <summary>
        /// Creates an LL controlled connection to a remote device.
        /// </summary>
        /// <param name="scanInterval"></param>
        /// <param name="scanWindow"></param>
        /// <param name="whiteList"></param>
        /// <param name="addressTypePeer"></param>
        /// <param name="peerAddress"></param>
        /// <param name="addressTypeOwn"></param>
        /// <param name="connIntervalMin"></param>
        /// <param name="connIntervalMax"></param>
        /// <param name="connLatency"></param>
        /// <param name="connTimeout"></param>
        /// <param name="encrypted"></param>
        /// <param name="minLength"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public HciCommandStatusEvent HciCreateLLConnection(ushort scanInterval, 
                                                           ushort scanWindow,
                                                           byte whiteList,
                                                           byte addressTypePeer,
                                                           WbDeviceAddress peerAddress,
                                                           byte addressTypeOwn,
                                                           ushort connIntervalMin,
                                                           ushort connIntervalMax,
                                                           ushort connLatency,
                                                           ushort connTimeout,
                                                           byte encrypted,
                                                           ushort minLength,
                                                           ushort maxLength)
        {
            HciCmdPacket hciPacket = HciBuildHciCreateLLConnection(scanInterval, scanWindow, whiteList, addressTypePeer, peerAddress, addressTypeOwn, connIntervalMin, connIntervalMax, connLatency, connTimeout, encrypted, minLength, maxLength);
            // The wait lasts one scan interval; the default timeout comes back afterwards.
            SetTimeout((int)UlpbtUtils.PackUnpack.ConvertScanIntervalToMs(scanInterval));
            try
            {
                driver.WriteCmd(hciPacket.GetPacket());
                return WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CREATE_CONNECTION);
            }
            finally
            {
                SetDefaultTimeout();
            }
        }

        /// <summary>
        /// Instatiates a Create LL Connection command and encoedes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="scanInterval"></param>
        /// <param name="scanWindow"></param>
        /// <param name="whiteList"></param>
        /// <param name="addressTypePeer"></param>
        /// <param name="peerAddress"></param>
        /// <param name="addressTypeOwn"></param>
        /// <param name="connIntervalMin"></param>
        /// <param name="connIntervalMax"></param>
        /// <param name="connLatency"></param>
        /// <param name="connTimeout"></param>
        /// <param name="encrypted"></param>
        /// <param name="minLength"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciCreateLLConnection(ushort scanInterval,
                                                           ushort scanWindow,
                                                           byte whiteList,
                                                           byte addressTypePeer,
                                                           WbDeviceAddress peerAddress,
                                                           byte addressTypeOwn,
                                                           ushort connIntervalMin,
                                                           ushort connIntervalMax,
                                                           ushort connLatency,
                                                           ushort connTimeout,
                                                           byte encrypted,
                                                           ushort minLength,
                                                           ushort maxLength)
        {            
            // A null peerAddress throws NullReferenceException here, before any parameter is
            // validated.
            byte[] address = peerAddress.GetAddressBytes();
            // This converts to milliseconds for the supervision check: interval units × 1.25 ms,
            // timeout units × 10 ms.
            double interval = connIntervalMin * 1.25;
            double timeout = connTimeout * 10;

            // Here the scan values are already in 0.625 ms units: 0x0004 is 2.5 ms and 0x4000 is
            // 10240 ms.
            if (scanInterval < 0x0004 || scanInterval > 0x4000)
            {
                throw new ArgumentException("scanInterval out of bounds (0x0004 <= scanInterval <= 0x4000)");
            }
            if (scanWindow < 0x0004 || scanWindow > 0x4000)
            {
                throw new ArgumentException("scanWindow out of bounds (0x0004 <= scanInterval <= 0x4000)");
            }
            if (scanWindow > scanInterval)
            {
                throw new ArgumentException("scanWindow cannot be larger than scanInterval");
            }
            if (whiteList < 0x00 || whiteList > 0x01)
            {
                throw new ArgumentException("whiteList out of bounds (0x00 <= whiteList <= 0x01)");
            }
            if (addressTypePeer < 0x00 || addressTypePeer > 0x01)
            {
                throw new ArgumentException("addressType out of bounds (0x00 <= addressType <= 0x01)");
            }
            if (addressTypeOwn < 0x00 || addressTypeOwn > 0x01)
            {
                throw new ArgumentException("addressType out of bounds (0x00 <= addressType <= 0x01)");
            }
            // Connection intervals are in 1.25 ms units: 0x0006 is 7.5 ms and 0x0C80 is 4000 ms.
            if (connIntervalMin < 0x0006 || connIntervalMin > 0x0C80)
            {
                throw new ArgumentException("connIntervalMin out of bounds (0x0006 <= connIntervalMin <= 0x0C80)");
            }
            if (connIntervalMax < 0x0006 || connIntervalMax > 0x0C80)
            {
                throw new ArgumentException("connIntervalMax out of bounds (0x0006 <= connIntervalMax <= 0x0C80)");
            }
            // Equal min and max are allowed. Only max below min is rejected.
            if (connIntervalMax < connIntervalMin)
            {
                throw new ArgumentException("connIntervalMax must be larger than connIntervalMin");
            }
            if (connLatency < 0x0000 || connLatency > 0x01F4)
            {
                throw new ArgumentException("connLatency out of bounds (0x0000 <= connLatency <= 0x01F4)");
            }
            // The timeout is in 10 ms units, so 0x000A is 100 ms and 0x0C80 is 32000 ms.
            if (connTimeout < 0x000A || connTimeout > 0x0C80)
            {
                throw new ArgumentException("connTimeout out of bounds (0x0001 <= connTimeout <= 0x0C80)");
            }
            // encrypted is validated but not written into the command.
            if ((encrypted < 0x00) || encrypted > 0x01)
            {
                throw new ArgumentException("Argument \"encrypted\" out ouf bounds (0x00 <= encrypted <= 0x01)");
            }

            //convert to ms units
            if (timeout < (1 + connLatency) * interval)
            {
                throw new ArgumentException("Argument out of bounds: ((1 + ConnLatency) * ConnInterval) < ConnSupervisionTimeout <= 32000");
            }
            //END CHECK OF PARAMETERS

            btle_cmd_param_le_create_connection_t le_create_connection = new btle_cmd_param_le_create_connection_t();
            le_create_connection.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CREATE_CONNECTION;
            le_create_connection.conn_interval_max = connIntervalMax;
            le_create_connection.conn_interval_min = connIntervalMin;
            le_create_connection.supervision_timeout = connTimeout;
            le_create_connection.conn_latency = connLatency;
            // The whiteList byte is used directly as the initiator filter policy: 0 uses
            // peerAddress, 1 uses the white list.
            le_create_connection.filter_policy = (btle_initiator_filter_policy_t)whiteList;
            le_create_connection.le_scan_interval = scanInterval;
            le_create_connection.le_scan_window = scanWindow;
            // Both CE lengths are passed through unchanged, in controller units.
            le_create_connection.maximum_ce_length = maxLength;
            le_create_connection.minimum_ce_length = minLength;
            le_create_connection.own_address_type = (btle_address_type_t)addressTypeOwn;
            le_create_connection.peer_address = address;
            le_create_connection.peer_address_type = (btle_address_type_t)addressTypePeer;

            HciCmdPacket hciPacket = EncodeCommand(le_create_connection);
            return hciPacket;
        }

        /// <summary>
        /// Causes BTLE_LEStopLlConnection() to return with a BTLE_RET_CONNECTION_CREATION_PENDING
        /// to the caller.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciStopLLConnectionCreation()
        {
            HciCmdPacket hciPacket = HciBuildHciStopLLConnectionCreation();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CREATE_CONNECTION_CANCEL);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Stop LL Connection Creation command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciStopLLConnectionCreation()
        {
            btle_cmd_t btle_cmd_le_create_connection_cancel = new btle_cmd_t();
            btle_cmd_le_create_connection_cancel.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CREATE_CONNECTION_CANCEL;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_le_create_connection_cancel);
            return hciPacket;
        }

        /// <summary>
        /// Terminates connection to remote device in ALL roles (central/peripheral).
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCommandStatusEvent HciTerminateLLConnection(ushort connectionId)
        {
            HciCmdPacket hciPacket = HciBuildHciTerminateLLConnection(connectionId);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandStatusEvent cmdStatusEvent = WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_DISCONNECT);
            return cmdStatusEvent;
        }

        /// <summary>
        /// Instantiates a Terminate LL Connection command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciTerminateLLConnection(ushort connectionId)
        {
            btle_cmd_param_disconnect_t btle_cmd_param_disconnect = new btle_cmd_param_disconnect_t();
            btle_cmd_param_disconnect.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_DISCONNECT;
            btle_cmd_param_disconnect.connection_handle = connectionId;
            // The disconnect reason is always "terminated by local host". Callers cannot choose
            // another reason.
            btle_cmd_param_disconnect.reason = btle_status_codes_t.BTLE_HCI_ERR_CONN_TERM_LOCAL_HOST;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_disconnect);
            return hciPacket;
        }

        /// <summary>
        /// Command used to update the LL connection parameters of an existing LL connection.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="connInterval"></param>
        /// <param name="connLatency"></param>
        /// <param name="connTimeout"></param>
        /// <param name="minLength"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public HciCommandStatusEvent HciUpdateLLConnectionParameters(ushort connectionId,
                                                          double connInterval,
                                                          double connLatency,
                                                          double connTimeout,
                                                          double minLength,
                                                          double maxLength)
        {
            HciCmdPacket hciPacket = HciBuildHciUpdateLLConnectionParameters(connectionId, connInterval, connLatency, connTimeout, minLength, maxLength);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandStatusEvent cmdStatusEvent = WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CONNECTION_UPDATE);
            return cmdStatusEvent;
        }

        /// <summary>
        /// Instantiates an Update LL Connection command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <param name="connInterval"></param>
        /// <param name="connLatency"></param>
        /// <param name="connTimeout"></param>
        /// <param name="minLength"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildHciUpdateLLConnectionParameters(ushort connectionId,
                                                          double connInterval,
                                                          double connLatency,
                                                          double connTimeout,
                                                          double minLength,
                                                          double maxLength)
        {
            if (connInterval < 7.5d || connInterval > 4000d)
            {
                throw new ArgumentException("connInterval out of bounds (7.5 <= connInterval <= 4000)");
            }
            if (connLatency < 0d || connLatency > 1000d)
            {
                throw new ArgumentException("connLatency out of bounds (0 <= connLatency <= 1000)");
            }
            if (connTimeout < 10d || connTimeout > 32000d)
            {
                throw new ArgumentException("connTimeout out of bounds (10 <= connTimeout <= 32000)");
            }
            // The length in milliseconds must be at least one 0.625 ms unit and at most twice the
            // connection interval. For example, a 30 ms interval allows up to 60 ms.
            if (minLength < 0.625 || minLength > connInterval * 2d || maxLength < 0.625 || maxLength > connInterval * 2d)
            {
                throw new ArgumentException("minLength or maxLength out of bounds (0x01 <= length <= connInterval * 2)");
            }
            //Convert and round ms conn interval to 1.25 ms units
            ushort connInt = (ushort)Math.Round((connInterval / 1.25), 0);
            //round to nearest whole conn latency number
            ushort latency = (ushort)Math.Round(connLatency, 0);
            //Convert and round ms conn timeout to 10 ms units
            ushort timeout = (ushort)Math.Round((connTimeout / 10d), 0);
            //Convert and round to 0.625 ms units
            ushort minCeLength = (ushort)Math.Round(minLength / 0.625);
            ushort maxCeLength = (ushort)Math.Round(maxLength / 0.625);

            btle_cmd_param_le_connection_update_t btle_cmd_param_le_connection_update = new btle_cmd_param_le_connection_update_t();
            btle_cmd_param_le_connection_update.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_CONNECTION_UPDATE;
            // Min and max are set to the same value, so one fixed interval is requested.
            btle_cmd_param_le_connection_update.conn_interval_max = connInt;
            btle_cmd_param_le_connection_update.conn_interval_min = connInt;
            btle_cmd_param_le_connection_update.conn_latency = latency;
            btle_cmd_param_le_connection_update.connection_handle = connectionId;
            btle_cmd_param_le_connection_update.maximum_ce_length = maxCeLength;
            btle_cmd_param_le_connection_update.minimum_ce_length = minCeLength;
            btle_cmd_param_le_connection_update.supervision_timeout = timeout;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_connection_update);
            return hciPacket;
        }

        /// <summary>
        /// This command allows the Host to inform the LE Controller which channels are good or
        /// bad from the Host?s perspective. In case the Host has classified some channels as
        /// BAD (or UNKNOWN) then the LE Controller uses its internal procedures and special
        /// transmits on these frequencies, to make sure that channel is still bad.
        /// </summary>
        /// <param name="channelMap"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciSetHostChannelClassification(byte[] channelMap)
        {
            HciCmdPacket hciPacket = HciBuildSetHostChannelClassification(channelMap);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_HOST_CHANNEL_CLASSIFICATION);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set Host Channel Classification command and encodes it in 
        /// relation to the constructed CommandBuilder object.</summary>
        /// <param name="channelMap"></param>
        /// <returns></returns>
        /// Input channelMap on form {byte1, byte2, byte3, byte4, byte5}
        public HciCmdPacket HciBuildSetHostChannelClassification(byte[] channelMap)
        {
            // The endianness swap works on this reference through ref. The caller supplies the map
            // as {byte1 … byte5}, and the encoder receives the swapped order.
            byte[] swappedChannelMap = channelMap;
            UlpbtUtils.PackUnpack.ChangeEndianness(ref swappedChannelMap);

            btle_cmd_param_le_set_host_channel_classification_t btle_cmd_param_le_set_host_channel_classification = new btle_cmd_param_le_set_host_channel_classification_t();
            btle_cmd_param_le_set_host_channel_classification.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_SET_HOST_CHANNEL_CLASSIFICATION;
            btle_cmd_param_le_set_host_channel_classification.channel_map = swappedChannelMap;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_set_host_channel_classification);
            return hciPacket;
        }

        /// <summary>
        /// Causes the Controller to enable and start encryption using the LTK.
        /// Only used in the central role.
        /// </summary>
        /// <param name="connHandle"></param>
        /// <param name="rand"></param>
        /// <param name="eDiv"></param>
        /// <param name="longTermKey"></param>
        /// <returns></returns>
        public HciCommandStatusEvent HciStartEncryption(ushort connHandle, 
                                                         byte[] rand, 
                                                         ushort eDiv, 
                                                         byte[] longTermKey)
        {
            HciCmdPacket hciPacket = HciBuildStartEncryption(connHandle, rand, eDiv, longTermKey);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandStatusEvent cmdStatusEvent = WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_START_ENCRYPTION);
            return cmdStatusEvent;
        }

        /// <summary>
        /// Instantiates a Start Encryption command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connHandle"></param>
        /// <param name="rand"></param>
        /// <param name="eDiv"></param>
        /// <param name="longTermKey"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildStartEncryption(ushort connHandle,
                                         byte[] rand,
                                         ushort eDiv,
                                         byte[] longTermKey)
        {
            byte[] newRand = rand;
            byte[] newLongTermKey = longTermKey;

            // rand and the long-term key are both byte-order swapped before encoding.
            UlpbtUtils.PackUnpack.ChangeEndianness(ref newRand);
            UlpbtUtils.PackUnpack.ChangeEndianness(ref newLongTermKey);

            // The diversifier is turned into a byte array by PackUnpack, not written as a ushort
            // field.
            byte[] eDivByte = UlpbtUtils.PackUnpack.GetByteArray(eDiv);

            btle_cmd_param_le_start_encryption_t btle_cmd_param_le_start_encryption = new btle_cmd_param_le_start_encryption_t();
            btle_cmd_param_le_start_encryption.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_START_ENCRYPTION;
            btle_cmd_param_le_start_encryption.connection_handle = connHandle;
            btle_cmd_param_le_start_encryption.random_number = newRand;
            btle_cmd_param_le_start_encryption.encrypted_diversifier = eDivByte;
            btle_cmd_param_le_start_encryption.long_term_key = newLongTermKey;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_start_encryption);
            return hciPacket;
        }

        /// <summary>
        /// Causes the BTLE controller to start encryption and use the LTK.
        /// Only used in the central role.
        /// </summary>
        /// <param name="connHandle"></param>
        /// <param name="longTermKey"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciLongTermKeyRequestedReply(ushort connHandle, byte[] longTermKey)
        {
            HciCmdPacket hciPacket = HciBuildLongTermKeyRequestedReply(connHandle, longTermKey);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_LONG_TERM_KEY_REQUESTED_REPLY);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Long Term Key Requested Reply command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connHandle"></param>
        /// <param name="longTermKey"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildLongTermKeyRequestedReply(ushort connHandle, byte[] longTermKey)
        {
            byte[] newLongTermKey = longTermKey;
            // The key is byte-order swapped before it goes into the reply.
            UlpbtUtils.PackUnpack.ChangeEndianness(ref newLongTermKey);

            btle_cmd_param_le_long_term_key_requested_reply_t btle_cmd_param_le_long_term_key_requested_reply = new btle_cmd_param_le_long_term_key_requested_reply_t();
            btle_cmd_param_le_long_term_key_requested_reply.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_LONG_TERM_KEY_REQUESTED_REPLY;
            btle_cmd_param_le_long_term_key_requested_reply.connection_handle = connHandle;
            btle_cmd_param_le_long_term_key_requested_reply.long_term_key = newLongTermKey;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_long_term_key_requested_reply);
            return hciPacket;
        }

        /// <summary>
        /// Causes the BTLE controller to reject pairing.
        /// </summary>
        /// <param name="connHandle"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciLongTermKeyRequestedNegativeReply(ushort connHandle)
        {
            HciCmdPacket hciPacket = HciBuildLongTermKeyRequestedNegativeReply(connHandle);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_LONG_TERM_KEY_REQUESTED_NEGATIVE_REPLY);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Long Term Key Requested Negative Reply and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connHandle"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildLongTermKeyRequestedNegativeReply(ushort connHandle)
        {
            btle_cmd_param_le_long_term_key_requested_negative_reply_t btle_cmd_param_le_long_term_key_requested_negative_reply = new btle_cmd_param_le_long_term_key_requested_negative_reply_t();
            btle_cmd_param_le_long_term_key_requested_negative_reply.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_LONG_TERM_KEY_REQUESTED_NEGATIVE_REPLY;
            btle_cmd_param_le_long_term_key_requested_negative_reply.connection_handle = connHandle;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_long_term_key_requested_negative_reply);
            return hciPacket;
        }

        /// <summary>
        /// This command is used to request a 64-bit random number
        /// from the Controller.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciRand()
        {
            HciCmdPacket hciPacket = HciBuildRand();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_RAND);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Random command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket HciBuildRand()
        {
            btle_cmd_t btle_cmd_le_rand = new btle_cmd_t();
            btle_cmd_le_rand.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_RAND;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_le_rand);
            return hciPacket;
        }

        /// <summary>
        /// Used to get version information of the Bluetooth hardware.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent HciReadLocalVersionInformation()
        {
            HciCmdPacket hciPacket = HciBuildReadLocalVersionInformation();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_LOCAL_VER_INFO);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Read Local Version Info and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket HciBuildReadLocalVersionInformation()
        {
            btle_cmd_t btle_cmd_read_local_version_information = new btle_cmd_t();
            btle_cmd_read_local_version_information.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_LOCAL_VER_INFO;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_read_local_version_information);
            return hciPacket;
        }

        /// <summary>
        /// Get local version information for last known LL connection.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCommandStatusEvent HciReadRemoteVersionInformation(ushort connectionId)
        {
            HciCmdPacket hciPacket = HciBuildReadRemoteVersionInformation(connectionId);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandStatusEvent cmdStatusEvent = WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_REMOTE_VER_INFO);
            return cmdStatusEvent;
        }

        /// <summary>
        /// Instantiates a Read Remote Version Information and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildReadRemoteVersionInformation(ushort connectionId)
        {
            btle_cmd_param_read_remote_version_information_t btle_cmd_param_le_read_remote_version_information = new btle_cmd_param_read_remote_version_information_t();
            btle_cmd_param_le_read_remote_version_information.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_REMOTE_VER_INFO;
            // The connection handle is not validated here.
            btle_cmd_param_le_read_remote_version_information.connection_handle = connectionId;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_read_remote_version_information);
            return hciPacket;
        }

        /// <summary>
        /// Resets all BTLE controller queues for remote device connection handle.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciFlush(ushort connectionId)
        {
            HciCmdPacket hciPacket = HciBuildFlush(connectionId);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_FLUSH);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Flush command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildFlush(ushort connectionId)
        {
            btle_cmd_param_flush_t btle_cmd_param_flush = new btle_cmd_param_flush_t();
            btle_cmd_param_flush.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_FLUSH; ;
            btle_cmd_param_flush.connection_handle = connectionId;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_flush);
            return hciPacket;
        }

        /// <summary>
        /// This command is used to request the Controller to encrypt the
        /// Plaintext_Data in the command using the Key given in the
        /// command and returns the Encrypted_Data to the Host.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciEncrypt(byte[] key, byte[] data)
        {
            HciCmdPacket hciPacket = HciBuildEncrypt(key, data);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_ENCRYPT);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates an Encrypt command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildEncrypt(byte[] key, byte[] data)
        {
            byte[] newKey = key;
            byte[] newData = data;
            // Both the key and the plaintext are byte-order swapped before encoding.
            UlpbtUtils.PackUnpack.ChangeEndianness(ref newKey);
            UlpbtUtils.PackUnpack.ChangeEndianness(ref newData);

            btle_cmd_param_le_encrypt_t btle_cmd_param_le_encrypt = new btle_cmd_param_le_encrypt_t();
            btle_cmd_param_le_encrypt.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_ENCRYPT; ;
            btle_cmd_param_le_encrypt.key = newKey;
            btle_cmd_param_le_encrypt.plaintext_data = newData;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_encrypt);
            return hciPacket;
        }

        /// <summary>
        /// Retrieve LE used features from a target device.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCommandStatusEvent HciLeReadRemoteUsedFeatures(ushort connectionId)
        {
            HciCmdPacket hciPacket = HciBuildLeReadRemoteUsedFeatures(connectionId);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandStatusEvent cmdStatusEvent = WaitAndCheckCmdStatusEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_READ_REMOTE_USED_FEATURES);
            return cmdStatusEvent;
        }

        /// <summary>
        /// Instantiates an Le Read Remote Used Features command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildLeReadRemoteUsedFeatures(ushort connectionId)
        {
            btle_cmd_param_le_read_remote_used_features_t btle_cmd_param_le_read_remote_used_features = new btle_cmd_param_le_read_remote_used_features_t();
            btle_cmd_param_le_read_remote_used_features.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_LE_READ_REMOTE_USED_FEATURES;
            btle_cmd_param_le_read_remote_used_features.connection_handle = connectionId;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_le_read_remote_used_features);
            return hciPacket;
        }

        /// <summary>
        /// Reads the RSSI for the last connected connection.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent HciReadRssi(ushort connectionId)
        {
            HciCmdPacket hciPacket = HciBuildReadRssi(connectionId);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent cmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_RSSI);
            return cmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Read Received Signal Strength Indication command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionId"></param>
        /// <returns></returns>
        public HciCmdPacket HciBuildReadRssi(ushort connectionId)
        {
            btle_cmd_param_read_rssi_t btle_cmd_param_read_rssi = new btle_cmd_param_read_rssi_t();
            btle_cmd_param_read_rssi.opcode = btle_cmd_opcode_t.BTLE_CMD_OPCODE_READ_RSSI;
            btle_cmd_param_read_rssi.connection_handle = connectionId;

            HciCmdPacket hciPacket = EncodeCommand(btle_cmd_param_read_rssi);
            return hciPacket;
        }

        /// <summary>
        /// Set radio transmit power level.
        /// </summary>
        /// <param name="powerLevel"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent NrfSetTransmitPowerLevel(byte powerLevel)
        {
            HciCmdPacket hciPacket = NrfBuildSetTransmitPowerLevel(powerLevel);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.NRF_CMD_SET_TRANSMIT_POWER_LEVEL);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set Transmit Power Level command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="powerLevel"></param>
        /// <returns></returns>
        public HciCmdPacket NrfBuildSetTransmitPowerLevel(byte powerLevel)
        {
            nrf_cmd_param_set_transmit_power_level_t setTransmitPowerLevelCmd = new nrf_cmd_param_set_transmit_power_level_t();
            setTransmitPowerLevelCmd.opcode = btle_cmd_opcode_t.NRF_CMD_SET_TRANSMIT_POWER_LEVEL;
            // The byte is cast straight to the power enum and is not range-checked.
            setTransmitPowerLevelCmd.transmit_power_level = (nrf_output_power_t)powerLevel;

            HciCmdPacket hciPacket = EncodeCommand(setTransmitPowerLevelCmd);
            return hciPacket;
        }

        /// <summary>
        /// Set clock parameters.
        /// </summary>
        /// <param name="sleepClockAccuracy"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent NrfSetClockParameters(byte sleepClockAccuracy)
        {
            HciCmdPacket hciPacket = NrfBuildNrfSetClockParameters(sleepClockAccuracy);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.NRF_CMD_SET_CLOCK_PARAMETERS);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set Clock Parameters command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="sleepClockAccuracy"></param>
        /// <returns></returns>
        public HciCmdPacket NrfBuildNrfSetClockParameters(byte sleepClockAccuracy)
        {
            nrf_cmd_param_set_clock_parameters_t setClockParametersCmd = new nrf_cmd_param_set_clock_parameters_t();
            setClockParametersCmd.opcode = btle_cmd_opcode_t.NRF_CMD_SET_CLOCK_PARAMETERS;
            // The byte is cast to the clock accuracy enum without validation.
            setClockParametersCmd.sleep_clock_accuracy = (btle_clock_accuracy_t)sleepClockAccuracy;

            HciCmdPacket hciPacket = EncodeCommand(setClockParametersCmd);
            return hciPacket;
        }

        /// <summary>
        /// Set BDAddr
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent NrfSetBDAddr(WbDeviceAddress deviceAddress)
        {
            HciCmdPacket hciPacket = NrfBuildSetBDAddr(deviceAddress);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.NRF_CMD_SET_BD_ADDR);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Set BDAddr command and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <returns></returns>
        public HciCmdPacket NrfBuildSetBDAddr(WbDeviceAddress deviceAddress)
        {
            // A null deviceAddress throws NullReferenceException here.
            byte[] macAddress = deviceAddress.GetAddressBytes();

            nrf_cmd_param_set_bd_addr_t setBDAddrCmd = new nrf_cmd_param_set_bd_addr_t();
            setBDAddrCmd.opcode = btle_cmd_opcode_t.NRF_CMD_SET_BD_ADDR;
            setBDAddrCmd.address = macAddress;

            HciCmdPacket hciPacket = EncodeCommand(setBDAddrCmd);
            return hciPacket;
        }

        /// <summary>
        /// Implemented on gen 1.5 chip. 
        /// Get version of nRF8001.
        /// </summary>
        /// <returns></returns>
        public HciCommandCompleteEvent NrfGetVersionInfo()
        {
            HciCmdPacket hciPacket = NrfBuildGetVersionInfo();
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.NRF_CMD_GET_VERSION_INFO);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Get Version Info and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <returns></returns>
        public HciCmdPacket NrfBuildGetVersionInfo()
        {
            btle_cmd_t nrfGetVersionInfoCmd = new btle_cmd_t();
            nrfGetVersionInfoCmd.opcode = btle_cmd_opcode_t.NRF_CMD_GET_VERSION_INFO;

            HciCmdPacket hciPacket = EncodeCommand(nrfGetVersionInfoCmd);
            return hciPacket;
        }

        /// <summary>
        /// Command to be sent after CHIP_REVISION has been read and is >= 11.
        /// Issues the SETUP command to update the window slip configuration for the radio
        /// schedule to allow both advertising and connection.
        /// </summary>
        /// <param name="windowLimit"></param>
        /// <param name="autoOffCount"></param>
        /// <param name="droppedPktThreshold"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent NrfConfigWindowLimit(nrf_window_limit_t windowLimit, byte autoOffCount, byte droppedPktThreshold)
        {
            HciCmdPacket hciPacket = NrfBuildConfigWindowLimit(windowLimit, autoOffCount, droppedPktThreshold);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.NRF_CMD_CFG_WINDOW_LIMIT);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Command to be sent after CHIP_REVISION has been read and is >= 11.
        /// Issues the SETUP command to update the window slip configuration for the radio
        /// schedule to allow both advertising and connection and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="windowLimit"></param>
        /// <param name="autoOffCount"></param>
        /// <param name="droppedPktThreshold"></param>
        /// <returns></returns>
        public HciCmdPacket NrfBuildConfigWindowLimit(nrf_window_limit_t windowLimit, byte autoOffCount, byte droppedPktThreshold)
        {
            nrf_cmd_param_config_window_limit_t setupWindowSlipCmd = new nrf_cmd_param_config_window_limit_t();
            // Window limit, auto-off count and dropped-packet threshold are passed through without
            // checks.
            setupWindowSlipCmd.opcode = btle_cmd_opcode_t.NRF_CMD_CFG_WINDOW_LIMIT;
            setupWindowSlipCmd.limit = windowLimit;
            setupWindowSlipCmd.auto_off_count = autoOffCount;
            setupWindowSlipCmd.dropped_pkt_threshold = droppedPktThreshold;

            HciCmdPacket hciPacket = EncodeCommand(setupWindowSlipCmd);
            return hciPacket;
        }

        /// <summary>
        /// Configures the RSSI for a given connectionHandle.
        /// </summary>
        /// <param name="connectionHandle"></param>
        /// <param name="rssiMode"></param>
        /// <param name="skipCount"></param>
        /// <param name="thresholdDbm"></param>
        /// <returns></returns>
        public HciCommandCompleteEvent NrfConfigRssi(ushort connectionHandle, nrf_rssi_mode_t rssiMode, byte skipCount, byte thresholdDbm)
        {
            HciCmdPacket hciPacket = NrfBuildConfigRssi(connectionHandle, rssiMode, skipCount, thresholdDbm);
            driver.WriteCmd(hciPacket.GetPacket());
            HciCommandCompleteEvent rspCmdCompleteEvent = WaitAndCheckCmdCompleteEvent(btle_cmd_opcode_t.NRF_CMD_CFG_RSSI);
            return rspCmdCompleteEvent;
        }

        /// <summary>
        /// Instantiates a Command which configures the RSSI for a given connectionHandle and encodes it in 
        /// relation to the constructed CommandBuilder object.
        /// </summary>
        /// <param name="connectionHandle"></param>
        /// <param name="rssiMode"></param>
        /// <param name="skipCount"></param>
        /// <param name="thresholdDbm"></param>
        /// <returns></returns>
        public HciCmdPacket NrfBuildConfigRssi(ushort connectionHandle, nrf_rssi_mode_t rssiMode, byte skipCount, byte thresholdDbm)
        {
            nrf_cmd_param_config_rssi_t configRssiCmd = new nrf_cmd_param_config_rssi_t();
            configRssiCmd.opcode = btle_cmd_opcode_t.NRF_CMD_CFG_RSSI;
            // The handle, mode, skip count and threshold are passed through unvalidated.
            configRssiCmd.connection_handle = connectionHandle;
            configRssiCmd.mode = rssiMode;
            configRssiCmd.skip_count = skipCount;
            configRssiCmd.threshold_dbm = thresholdDbm;

            HciCmdPacket hciPacket = EncodeCommand(configRssiCmd);
            return hciPacket;
        }
    }
}
