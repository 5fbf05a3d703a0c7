/*
 * Declares a parameterless callback that native code can invoke using cdecl.
 */
using System.Runtime.InteropServices;

namespace Ulpbt.Aci
{
    [UnmanagedFunctionPointer( CallingConvention.Cdecl )]
    public delegate void SlaveReadyCallback();
}
