/*
 * Wraps the native J-Link ARM library: a lazily created singleton extracts the DLL embedded as a
 * resource in this assembly to a file, keeps its path in DllPath and loads it, while the static
 * extern methods call into the library by the file name in dllName. The extern methods hold no
 * state and need no instance, so creating the instance through GetInstance is the only step here
 * that puts the embedded copy in place, and code that relies on that copy calls it before the
 * first extern call.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Segger.JLinkArm
{
    public class JLinkArmImport
    {
        /// <summary>
        /// Serves both as the file name for the extracted copy and as the DllImport target, so the
        /// two stay matched.
        /// </summary>
        const string dllName = "JLinkARM.dll";
        /// <summary>
        /// Has to equal the logical name of the embedded resource, which by default is the
        /// namespace and folder path joined with dots before the file name.
        /// </summary>
        const string resourceName = "Segger.include.JLinkARM.dll";

        public string DllPath { get; private set; }

        /// <summary>
        /// Stays null until the first GetInstance call and then holds the one instance for the life
        /// of the process.
        /// </summary>
        private static JLinkArmImport instance;

        /// <summary>
        /// Private, so GetInstance is the only way to create an instance and run the extraction.
        /// </summary>
        private JLinkArmImport()
        {
            ExtractAndLoadDll();
        }

        private void ExtractAndLoadDll()
        {
            // GetExecutingAssembly returns the assembly that contains this code, so the resource
            // is read from this library and not from the calling program.
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            this.DllPath = UlpbtUtils.EmbeddedDll.ExtractEmbeddedDlls(JLinkArmImport.dllName, JLinkArmImport.resourceName, currentAssembly);
            // Runs after extraction because it loads the path that the extraction returned.
            UlpbtUtils.EmbeddedDll.LoadDll(this.DllPath);
        }

        /// <summary>
        /// The first call creates the instance and runs extraction and loading; every later call
        /// returns that same instance without repeating them.
        /// </summary>
        public static JLinkArmImport GetInstance()
        {
            if (instance == null)
            {
                instance = new JLinkArmImport();
            }
            return instance;
        }


        /// <summary>
        /// With Cdecl the caller clears the arguments from the stack after each call. The error text
        /// belongs to the library (Marshal.PtrToStringAnsi reads it); zero means success.
        /// </summary>
        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr JLINKARM_Open();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_Close();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte JLINKARM_SelectUSB(short port);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_Connect();

        /// <summary>
        /// connectInfo points to an unmanaged buffer that the caller allocates with room for
        /// maxInfos entries.
        /// </summary>
        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_EMU_GetList(int hostIFs, IntPtr connectInfo, int maxInfos);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte JLINKARM_IsConnected();

        /// <summary>
        /// The structure goes by reference, so the native side fills the caller's DeviceInfo in
        /// place.
        /// </summary>
        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_DEVICE_GetInfo(int deviceIndex, ref DeviceInfo deviceInfo);

        /// <summary>
        /// No calling convention is set here, so the platform default applies, unlike the Cdecl
        /// declarations around it.
        /// </summary>
        [DllImport(JLinkArmImport.dllName)]
        public static extern uint JLINKARM_GetDLLVersion();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_EMU_SelectByUSBSN(uint serialNumber);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_Reset();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_SetResetDelay(int delayMs);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte JLINKARM_IsHalted();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte JLINKARM_Halt();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_GetSN();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_Go();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_TIF_Select(int tifInterface);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_SetSpeed(uint speed);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_ClrTMS();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_ClrTCK();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_SetTMS();

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern void JLINKARM_SetTCK();

        /// <summary>
        /// The command goes as a null-terminated ANSI string; error points to a buffer of
        /// bufferSize bytes that the caller allocates and frees.
        /// </summary>
        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_ExecCommand([MarshalAs(UnmanagedType.LPStr)] string command, IntPtr error, int bufferSize);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_ReadMem(uint address, uint numBytes, byte[] pData);

        /// <summary>
        /// The arrays go as pointers to their pinned contents, so the caller sizes pData and
        /// pStatus for numItems items before the call and reads the results from them afterwards.
        /// </summary>
        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_ReadMemU8(uint address, uint numItems, byte[] pData, byte[] pStatus);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_ReadMemU16(uint address, uint numItems, ushort[] pData, byte[] pStatus);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_ReadMemU32(uint address, uint numItems, uint[] pData, byte[] pStatus);

        /// <summary>
        /// pData is passed as a pointer, so the array holds at least numBytes bytes.
        /// </summary>
        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_WriteMem(uint address, uint numBytes, byte[] pData);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_WriteU8(uint address, byte data);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_WriteU16(uint address, ushort data);

        [DllImport(JLinkArmImport.dllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern int JLINKARM_WriteU32(uint address, uint data);
    }
}
