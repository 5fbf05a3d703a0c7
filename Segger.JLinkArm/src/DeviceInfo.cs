using System;
using System.Runtime.InteropServices;

namespace Segger.JLinkArm
{
    /// <summary>
    /// Filled by JLINKARM_DEVICE_GetInfo: the caller sets SizeOfStruct, the library writes the rest.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct DeviceInfo
    {
        public int SizeOfStruct;
        /// <summary>
        /// Zero-terminated name of the device, owned by the library.
        /// </summary>
        public IntPtr Name;
    }
}
