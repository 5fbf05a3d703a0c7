/*
 * Shared enums and delegate types for the control panel: firmware update modes, discovery view
 * styles, serial port filtering, pairing IO capabilities and auto connection interval levels, plus
 * callbacks for option changes and for adding a characteristic descriptor.
 */
using System.IO.Ports;

namespace LEControlPanel
{
    public enum DfuMode
    {
        /// <summary>
        /// The explicit zero makes the default value of the enum invalid, and the modes after it
        /// count up from 1.
        /// </summary>
        InvalidMode = 0,
        Softdevice,
        Bootloader,
        SoftdeviceAndBootloader,
        Application
    }

    public delegate void LEOptionsHaveChanged();
    public delegate void AddCharacteristicDescriptorHandler(Ulpbt.GattAttribute characteristicDescriptor);

    public enum DiscoveryViewType
    {
        TreeView,
        TableView
    }

    public enum SerialPortFilterEnum
    {
        KnownPorts,
        AllPorts
    }

    public enum IoCapabilitiesEnum
    {
        /// <summary>
        /// The members take implicit values 0 to 4 in declaration order, so reordering them changes
        /// any cast or stored value.
        /// </summary>
        DisplayOnly,
        DisplayYesNo,
        KeyboardOnly,    
        NoInputNoOutput,
        KeyboardDisplay,
    }

    public enum AutoConnectionIntervalEnum
    {
        Minimum,
        Medium,
        Maximum
    }

}
