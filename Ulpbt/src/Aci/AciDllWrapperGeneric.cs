using System;
using System.Runtime.InteropServices;

namespace Ulpbt.Aci
{
    /// <summary>
    /// Common surface over the native ACI libraries, so the driver can switch hardware by swapping
    /// the instance without touching call sites.
    /// </summary>
    public abstract class AciDllWrapper
    {
        /// <summary>
        /// Returns 0 on success, any other value on failure. The callback is handed to native code
        /// and is invoked whenever the slave is ready.
        /// </summary>
        public abstract byte acimInit(string parameters, SlaveReadyCallback slaveReadyCallback);

        public abstract void acimClose();

        /// <summary>
        /// Both pointers refer to unmanaged buffers owned by the caller. A pointer may be null to
        /// skip the send or the receive half of the transaction.
        /// </summary>
        public abstract bool acimTxRx(IntPtr txMsg, IntPtr rxMsg);

        public abstract void acimReset();

        /// <summary>
        /// Sets how long a transaction waits, in milliseconds, for the ready line to go high.
        /// </summary>
        public abstract void acimTimeout(ushort readyTimeoutMs);

        /// <summary>
        /// Sets how long a transaction waits, in milliseconds, for the ready line to drop again
        /// after it has risen.
        /// </summary>
        public abstract void acimRdyLostTimeout(ushort readyLostTimeoutMs);
    }

    /// <summary>
    /// Binds every call to acim_pinky.dll. The library is loaded on the first call, so a missing
    /// DLL only fails then, not at construction.
    /// </summary>
    public class AciDllWrapperPinky : AciDllWrapper
    {
        const string dllName = "acim_pinky.dll";

        /// <summary>
        /// Initialize the ACI.
        /// </summary>
        /// <param name="parameters">Unused at the moment, should just be passed as an empty string.</param>
        /// <returns>0 on success, non-zero on failure.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte acim_init(string parameters, SlaveReadyCallback slaveReadyCallback);

        /// <summary>
        /// Deinitialize the ACI.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_close();

        /// <summary>
        /// Execute an ACI TX_RX transaction. Sends an optional message and then
        /// optionally receives a message in return.
        /// </summary>
        /// <param name="txMsg">Message to transmit, or NULL if you don't have a message to send.</param>
        /// <param name="rxMsg">Buffer to receive a message, or NULL if you don't  intend to receive a message.</param>
        /// <returns>True on success, false on failure.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool acim_tx_rx(IntPtr txMsg, [In, Out] IntPtr rxMsg);

        /// <summary>
        /// Reset the slave ACI by driving the RESETREQ line.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_reset();
                
        /// <summary>
        /// Set how long 'acim_tx_rx' should wait for the slave's ready line to go high.
        /// </summary>
        /// <param name="readyTimeoutMs">Milliseconds to wait, if SCHI timeout will be failure.</param>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_timeout(ushort readyTimeoutMs); 
        
        /// <summary>
        /// Set how long 'acim_tx_rx' should wait for the slave's ready line to go low once
        /// it goes high.
        /// </summary>
        /// <param name="readyLostTimeoutMs">Milliseconds to wait, if timeout will be failure.</param>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_rdy_lost_timeout(ushort readyLostTimeoutMs); 

        /// <summary>
        /// Forwards unchanged. The delegate passed in must stay reachable for as long as native
        /// code may call it.
        /// </summary>
        public override byte acimInit(string parameters, SlaveReadyCallback slaveReadyCallback)
        {
            return acim_init(parameters, slaveReadyCallback);
        }

        public override void acimClose()
        {
            acim_close();
        }

        /// <summary>
        /// The return value is marshalled from a native bool. Callers treat false as a failed
        /// transaction.
        /// </summary>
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

    /// <summary>
    /// Same entry points as the Pinky wrapper, bound to acim_sapphire.dll. The two classes must
    /// stay in step so the hardware can be swapped freely.
    /// </summary>
    public class AciDllWrapperSapphire : AciDllWrapper
    {
        const string dllName = "acim_sapphire.dll";

        /// <summary>
        /// Initialize the ACI.
        /// </summary>
        /// <param name="parameters">Unused at the moment, should just be passed as an empty string.</param>
        /// <returns>0 on success, non-zero on failure.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte acim_init(string parameters, SlaveReadyCallback slaveReadyCallback);

        /// <summary>
        /// Deinitialize the ACI.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_close();

        /// <summary>
        /// Execute an ACI TX_RX transaction. Sends an optional message and then
        /// optionally receives a message in return.
        /// </summary>
        /// <param name="txMsg">Message to transmit, or NULL if you don't have a message to send.</param>
        /// <param name="rxMsg">Buffer to receive a message, or NULL if you don't  intend to receive a message.</param>
        /// <returns>True on success, false on failure.</returns>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool acim_tx_rx(IntPtr txMsg, [In, Out] IntPtr rxMsg);

        /// <summary>
        /// Reset the slave ACI by driving the RESETREQ line.
        /// </summary>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_reset();
                
        /// <summary>
        /// Set how long 'acim_tx_rx' should wait for the slave's ready line to go high.
        /// </summary>
        /// <param name="readyTimeoutMs">Milliseconds to wait, if SCHI timeout will be failure.</param>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_timeout(ushort readyTimeoutMs); 
        
        /// <summary>
        /// Set how long 'acim_tx_rx' should wait for the slave's ready line to go low once
        /// it goes high.
        /// </summary>
        /// <param name="readyLostTimeoutMs">Milliseconds to wait, if timeout will be failure.</param>
        [DllImport(dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void acim_rdy_lost_timeout(ushort readyLostTimeoutMs); 

        /// <summary>
        /// Forwards unchanged. The delegate passed in must stay reachable for as long as native
        /// code may call it.
        /// </summary>
        public override byte acimInit(string parameters, SlaveReadyCallback slaveReadyCallback)
        {
            return acim_init(parameters, slaveReadyCallback);
        }

        public override void acimClose()
        {
            acim_close();
        }

        /// <summary>
        /// Both buffers must hold at least the size the native side reads or writes.
        /// </summary>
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
