/*
 * Contract for a characteristic control that is given a 16-bit UUID and raises an event to add a
 * characteristic descriptor.
 */
using System;
using System.Windows.Forms;
using Ulpbt;

namespace LEControlPanel
{
    internal interface IctrlCharacteristic : IContainerControl
    {
        event AddCharacteristicDescriptorHandler AddCharacteristicDescriptorDelegate;
        void SetUuid(UInt16 Uuid);
    }
}
