using System;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace Obnodor
{
    /// <summary>
    /// Class for handling usage of embedded dlls.
    /// </summary>
    internal class EmbeddedDll
    {
        /// <summary>
        /// A import for loading the library
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern IntPtr LoadLibrary(string lpFileName);

        /// <summary>
        /// Static state shared by both methods; LoadDll relies on an earlier extract call having
        /// set it.
        /// </summary>
        static string tempFolder = "";
        static string dllPath = "";

        /// <summary>
        /// Writes the embedded dll resource to a temporary folder
        /// </summary>
        /// <returns>Path of the extracted dll</returns>
        public static string ExtractEmbeddedDlls(string dllName, string resourceName, Assembly assembly)
        {
            AssemblyName an = assembly.GetName();
            // The folder name includes the assembly name, architecture and version so that
            // different builds do not overwrite each other's DLL.
            tempFolder = String.Format("{0}.{1}.{2}", an.Name, an.ProcessorArchitecture, an.Version);
            string tempPath = Path.Combine(Path.GetTempPath(), tempFolder);
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            dllPath = Path.Combine(tempPath, dllName);
            
            Stream resourceStream = assembly.GetManifestResourceStream(resourceName);
            Stream embeddedFile = null;
            try
            {
                // Create truncates, so no bytes of an older, longer copy stay behind.
                embeddedFile = File.Open(dllPath, FileMode.Create);
            }
            catch (IOException)
            {
                // This exception most likely means that the dll is already written
                // from another process.. Therefore no need to write it again.
            }
            // If the file could not be opened, the existing copy is used and the resource stream
            // is still closed.
            if (embeddedFile == null)
            {
                resourceStream.Close();
                return dllPath;
            }
            try
            {
                // Copies in 32 KB blocks until Read returns zero.
                byte[] b = new byte[32768];
                while (true)
                {
                    var r = resourceStream.Read(b, 0, b.Length);
                    if (r <= 0) break;
                    embeddedFile.Write(b, 0, r);
                }
            }
            finally
            {
                resourceStream.Close();
                embeddedFile.Close();
            }

            return dllPath;
        }

        /// <summary>
        /// Loads the previously extracted dll
        /// </summary>
        public static void LoadDll(string dllName)
        {
            // An empty folder name means extraction has not run yet.
            if (tempFolder == "")
            {
                throw new InvalidOperationException("Please call ExtractEmbeddedDlls before LoadDll");
            }

            // The path from extraction is used; the dllName argument is not.
            IntPtr result = LoadLibrary(dllPath);
            if (result == IntPtr.Zero)
            {
                // A Win32Exception created here carries the last error that LoadLibrary set.
                Exception e = new Win32Exception();
                throw new DllNotFoundException("Unable to load library: " + dllPath, e);
            }
        }
    }
}
