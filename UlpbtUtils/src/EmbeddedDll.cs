using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Reflection;

namespace UlpbtUtils
{
    public class EmbeddedDll
    {   
        /// <summary>
        /// Static, so each extraction overwrites the folder and path from any previous one.
        /// </summary>
        static private string tempFolder = "";
        static string dllPath = "";

        [DllImport("kernel32", SetLastError=true, CharSet=CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool FreeLibrary(IntPtr handle);

        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool SetDllDirectory(string path);

        /// <summary>
        /// Extracts the embedded resource into a file named dllName inside a folder under the temp path
        /// that is named after the assembly's name, processor architecture and version.
        /// If the folder doesn't exist, it is created.
        /// </summary>
        /// <param name="dllName"></param>
        /// <param name="resourceName"></param>
        /// <returns>The full path of the extracted file</returns>
        public static string ExtractEmbeddedDlls(string dllName, string resourceName, Assembly assembly)
        {
            var assemblyName = assembly.GetName();
            // The name, architecture and version in the folder name keep different builds from
            // overwriting each other's extracted DLL.
            tempFolder = string.Format("{0}.{1}.{2}", assemblyName.Name, assemblyName.ProcessorArchitecture, assemblyName.Version);

            var tempPath = Path.Combine(Path.GetTempPath(), tempFolder);

            if (!Directory.Exists(tempPath))
                Directory.CreateDirectory(tempPath);

            dllPath = Path.Combine(tempPath, dllName);

            // Returns null if the resource name is wrong, and the read below then throws.
            Stream resourceStream = assembly.GetManifestResourceStream(resourceName);
            // Create the file if it doesn't exist; if it is in use, keep the existing one.
            Stream writeStream;
            try
            {
                writeStream = File.Open(dllPath, FileMode.Create);
            }
            catch (IOException)
            {
                return dllPath;
            }

            try
            {
                var outBytes= new byte[32768];
                while (true)
                {
                    var nBytes = resourceStream.Read(outBytes, 0, outBytes.Length);
                    if (nBytes <= 0) break;
                    writeStream.Write(outBytes, 0, nBytes);
                }
            }
            finally
            {
                resourceStream.Close();
                writeStream.Close();
            }

            return dllPath;
        }


        /// <summary>
        /// Loads the DLL at the specified path. Throws DllNotFoundException if DLL cannot be
        /// loaded, but this usually indicates a missing file or unsatisfied dependency.
        /// </summary>
        /// <param name="path">The path specifies the full path and fillename</param>
        /// <returns>Handle to the library</returns>
        public static IntPtr LoadDll(string path)
        {
            var result = LoadLibrary(path);
            if (result == IntPtr.Zero)
            {
                // Win32Exception with no arguments captures the last error set by the call, which
                // SetLastError makes available.
                var ex = new System.ComponentModel.Win32Exception();
                throw new DllNotFoundException("Unable to load library: " + path, ex);
            }

            return result;
        }

        /// <summary>
        /// Free the DLL and release resources
        /// </summary>
        /// <param name="handle">Handle to the library</param>
        public static void FreeDll(IntPtr handle)
        {
            // Each FreeDll should match one successful LoadDll, since a library loaded several
            // times needs as many frees.
            var result = FreeLibrary(handle);
            if (!result)
            {
                var ex = new System.ComponentModel.Win32Exception();
                throw new InvalidOperationException("Unable to free library.", ex);
            }
        }

        /// <summary>
        /// Uses SetDllDirectory to set the DLL search path, so that DLLs placed in the application
        /// directory don't override ours. Passing null reverts to the default search order.
        /// </summary>
        /// <param name="path">Path to the required directory where Dll is located</param>
        public static void SetDllSearchDirectory(string path)
        {
            // Affects the whole process's search path, not just this class.
            var result = SetDllDirectory(path);
            if (result == false)
            {
                var ex = new System.ComponentModel.Win32Exception();
                throw new InvalidOperationException("Unable to set dll directory", ex);
            }
        }

    }
}
