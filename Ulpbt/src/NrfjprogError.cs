namespace Ulpbt
{
    /// <summary>
    /// These are the error codes that the nrfjprog may return.
    /// </summary>
    public enum NrfjprogError
    {
        /// <summary>
        /// Values after Success are numbered implicitly from 1 in order, so they must stay in the
        /// same order as the codes returned.
        /// </summary>
        Success = 0,			                /// Function ran successfully.
        JlinkArmDllNotFound,			        /// An error occurred while opening the JLinkARM DLL.
        JlinkArmDllCouldNotBeOpened,	        /// An error occurred while opening the JLinkARM DLL.
        JlinkArmDllNotOpen,			            /// The JLinkARM DLL is not open.
        EmulatorCouldNotBeOpened,		        /// An error occurred while trying to connect to the emulator.
        OutOfMemory,   				            /// An error occurred while trying to allocate memory.
        ExecCommandError,			            /// An error occurred while executing an ExecCommand function.
        CouldNotConnect,			            /// An error occurred while trying to connect to the emulator.
        JlinkArmDllError,                       /// An error occurred while using a JLinkARM DLL function.
        NrfjprogDllError,                       /// An error occurred in the nrfjprogdll, could be caused by invalid input.
        InvalidOperation,                       /// Tried to perform invalid operation.
        InvalidParameter,                       /// Invalid parameters.
        MemoryProtectionError,                  /// Access attempted on memory region which is half blocked or protected via CTRL-AP.
        InvalidHexFile,                         /// Invalid hex file.
        HexFileMergeError,                      /// Error merging hex-files
        FileIoError,                            /// Invalid file given.
        VerificationFailedError,                /// Verification of memory and device failed.
        InvalidFicrError,                       /// Error reading FICR.
        NotAllowedByNvmcError,                  /// Operation is not allowed by NVMC. Try enabling erase or writing via NVMC.
    }

}
