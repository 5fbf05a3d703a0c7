/*
 * Declares a callback type and an abstract set of six operations over a native ACI library, with
 * two subclasses that bind the same entry-point names to two different DLL files. Callers hold the
 * base type, so choosing a DLL comes down to creating one subclass, and every later call reaches
 * that DLL's exports. Each override passes its arguments unchanged to the matching static extern
 * and returns its result. The wrapper objects hold no state of their own; any connection state
 * lives inside the native library.
 */
using System;
using System.Runtime.InteropServices;

namespace Aci
{
    /// <summary>
    /// The native library calls this delegate with the C calling convention. A mismatched
    /// convention would unbalance the stack when the callback returns.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void SlaveReadyCallback();

    /** Base class for dll wrapper, to simplify usage of different dlls with different
     *  functions */
    public abstract class AciDllWrapper
    {
        /// <summary>
        /// Returns a status byte. AciDriver treats zero as success and any other value as a failed
        /// open.
        /// </summary>
        public abstract Byte acimInit(String parameters, SlaveReadyCallback slaveReadyCallback);
        public abstract void acimClose();
        /// <summary>
        /// Both pointers refer to unmanaged buffers allocated and freed by the caller. The result
        /// reports whether the exchange succeeded.
        /// </summary>
        public abstract bool acimTxRx(IntPtr txMsg, IntPtr rxMsg);
        public abstract void acimReset();
        /// <summary>
        /// Timeouts are 16-bit millisecond values, so the longest that can be set is 65535 ms.
        /// </summary>
        public abstract void acimTimeout(UInt16 readyTimeoutMs);
        public abstract void acimRdyLostTimeout(UInt16 readyLostTimeoutMs);
    }

    public class AciDllWrapperPinky : AciDllWrapper
    {
        /// <summary>
        /// DllImport resolves this file name when one of the externs below is first called, not
        /// when the object is created.
        /// </summary>
        private const String dllName = "acim_pinky.dll";

        /// <summary>
        /// LPStr marshalling passes the string as a null-terminated ANSI character buffer for the
        /// duration of the call.
        /// </summary>
        [DllImport(dllName, EntryPoint = "acim_init")]
        public static extern Byte acim_init([MarshalAs(UnmanagedType.LPStr)] String parameters, SlaveReadyCallback slaveReadyCallback);

        [DllImport(dllName, EntryPoint = "acim_close")]
        public static extern void acim_close();

        [DllImport(dllName, EntryPoint = "acim_tx_rx")]
        public static extern bool acim_tx_rx(IntPtr txMsg, [In, Out] IntPtr rxMsg);

        [DllImport(dllName, EntryPoint = "acim_reset")]
        public static extern void acim_reset();

        [DllImport(dllName, EntryPoint = "acim_timeout")]
        public static extern void acim_timeout(UInt16 readyTimeoutMs);

        [DllImport(dllName, EntryPoint = "acim_rdy_lost_timeout")]
        public static extern void acim_rdy_lost_timeout(UInt16 readyLostTimeoutMs);

        public override byte acimInit(String parameters, SlaveReadyCallback slaveReadyCallback)
        {
            return acim_init(parameters, slaveReadyCallback);
        }

        public override void acimClose()
        {
            acim_close();
        }

        public override bool acimTxRx(IntPtr txMsg, IntPtr rxMsg)
        {
            return acim_tx_rx(txMsg, rxMsg);
        }

        public override void acimReset()
        {
            acim_reset();
        }

        public override void acimTimeout(ushort readyTimeoutMs)
        {
            acim_timeout(readyTimeoutMs);
        }

        public override void acimRdyLostTimeout(ushort readyLostTimeoutMs)
        {
            acim_rdy_lost_timeout(readyLostTimeoutMs);
        }
    }

    public class AciDllWrapperSapphire : AciDllWrapper
    {
        /// <summary>
        /// Uses the same entry-point names as the Pinky wrapper, so the two classes differ only in
        /// which DLL file is loaded.
        /// </summary>
        private const String dllName = "acim_sapphire.dll";

        [DllImport(dllName, EntryPoint = "acim_init")]
        public static extern Byte acim_init([MarshalAs(UnmanagedType.LPStr)] String parameters, SlaveReadyCallback slaveReadyCallback);

        [DllImport(dllName, EntryPoint = "acim_close")]
        public static extern void acim_close();

        [DllImport(dllName, EntryPoint = "acim_tx_rx")]
        public static extern bool acim_tx_rx(IntPtr txMsg, [In, Out] IntPtr rxMsg);

        [DllImport(dllName, EntryPoint = "acim_reset")]
        public static extern void acim_reset();

        [DllImport(dllName, EntryPoint = "acim_timeout")]
        public static extern void acim_timeout(UInt16 readyTimeoutMs);

        [DllImport(dllName, EntryPoint = "acim_rdy_lost_timeout")]
        public static extern void acim_rdy_lost_timeout(UInt16 readyLostTimeoutMs);

        public override byte acimInit(String parameters, SlaveReadyCallback slaveReadyCallback)
        {
            return acim_init(parameters, slaveReadyCallback);
        }

        public override void acimClose()
        {
            acim_close();
        }

        public override bool acimTxRx(IntPtr txMsg, IntPtr rxMsg)
        {
            return acim_tx_rx(txMsg, rxMsg);
        }

        public override void acimReset()
        {
            acim_reset();
        }

        public override void acimTimeout(ushort readyTimeoutMs)
        {
            acim_timeout(readyTimeoutMs);
        }

        public override void acimRdyLostTimeout(ushort readyLostTimeoutMs)
        {
            acim_rdy_lost_timeout(readyLostTimeoutMs);
        }
    }
}
