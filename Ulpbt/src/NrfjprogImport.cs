/*
 * Declares Cdecl P/Invoke bindings to functions exported by nrfjprog.dll, along with the two
 * callback delegate types that open_dll accepts. Every function except close_dll returns a uint.
 * Nothing here checks those results, so callers receive them unchanged and must interpret them.
 */
using System;
using System.Runtime.InteropServices;
 
namespace Ulpbt
{
    public class NrfjprogImport
    {
        /// <summary>
        /// The library is located by the usual native search when a function is first called. If it
        /// is the 32-bit build noted here, the process must also run as 32-bit, or loading fails
        /// with BadImageFormatException.
        /// </summary>
        const string dllName = "nrfjprog.dll"; // 32bit

        // Log callback
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void LogCallback(String message);

        // Error callback
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public delegate void ErrorCallback(int errorCode);

        /// <summary>
        /// Private so the class is never instantiated; all of its methods are static.
        /// </summary>
        private NrfjprogImport()
        {
        }

        /// <summary>
        /// The path is marshaled as a UTF-16 string. The delegates passed in must stay referenced
        /// by managed code for as long as native code may invoke them, because the garbage
        /// collector does not track native references.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint open_dll(
            [MarshalAs(UnmanagedType.LPWStr)] string jlink_arm_dll_path,
            LogCallback log_cb,
            ErrorCallback err_cb);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void close_dll();

        /// <summary>
        /// The caller supplies an array and its length, and the count is written back through the
        /// ref parameter.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint enum_usb_emu_serial_numbers(
            UInt32[] serial_numbers,
            UInt32 serial_numbers_len,
            ref UInt32 num_available);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint select_emu(
            UInt32 serial_number,
            UInt32 speed_in_khz);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint disable_system_off();

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pin_reset();

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint pin_reset_ignore_pall();

        /// <summary>
        /// The ref parameter receives the word read at addr.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint unchecked_read_u32(
            UInt32 addr,
            ref UInt32 data);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint unchecked_write_u32(
            UInt32 addr,
            UInt32 data);
         
        /// <summary>
        /// The path is marshaled as a UTF-16 string, as in open_dll.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint write_and_verify_hex_file_from_path(
            [MarshalAs(UnmanagedType.LPWStr)] string hex_path);

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint erase_all();

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint enable_proten();

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint halt();

        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint go();

        /// <summary>
        /// version is filled in through the ref parameter.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern uint read_device_version(
            ref UInt32 version);
    }
}
