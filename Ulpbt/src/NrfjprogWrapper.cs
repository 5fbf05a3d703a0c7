/*
 * Wraps the native nrfjprog library behind a single shared C# object. Every operation calls one
 * NrfjprogImport function and passes the returned status code to CheckStatus, which turns any
 * failure into an exception. The static NrfjprogDllPath must be set before the first GetInstance
 * call, because construction registers the DLL's directory. OpenNrfjprogDll and CloseNrfjprogDll
 * load and free the library handle, while OpenDll and CloseDll track the imported session through
 * IsOpen.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UlpbtUtils;

namespace Ulpbt {
  public class NrfjprogWrapper {
    public const UInt32 MIN_SWD_SPEED_KHZ = 125u;
    public const UInt32 DEFAULT_SWD_SPEED_KHZ = 2000u;
    public const UInt32 MAX_SWD_SPEED_KHZ = 12000u;
    public event EventHandler<MessageEventArgs> LogMessage;
    public event EventHandler<MessageEventArgs> ErrorMessage;
    public bool IsOpen { get; private set; }
    public static string NrfjprogDllPath {
      get { return _nrfjprogDllPath; }
      set { _nrfjprogDllPath = value; }
    }
    /// <summary>
    /// Static backing store shared by every instance; Initialize and OpenNrfjprogDll both read it
    /// through NrfjprogDllPath.
    /// </summary>
    public static string _nrfjprogDllPath = string.Empty;

    /// <summary>
    /// Native code handle for the loaded "nrfjprog.dll."
    /// </summary>
    private IntPtr nrfjprogHandle = IntPtr.Zero;

    //======================================================================

    /// <summary>
    /// Creates a new <code>NrfjprogDll</code> wrapper object.
    /// </summary>
    protected NrfjprogWrapper() {
      // Because Initialize runs here, the first GetInstance call throws unless NrfjprogDllPath was
      // assigned beforehand.
      Initialize();
    }

    /// <summary>
    /// Initializes the wrapper and checks if the <code>NrfjprogDLL</code>
    /// has been specified.
    /// </summary>
    protected virtual void Initialize() {
      #region Pre-condition checking (Design by contract)

      if (NrfjprogDllPath == String.Empty) {
        throw new ArgumentException("NrfjprogDllPath has not been specified.");
      }
      #endregion

      // Only the directory part is registered as the search directory; OpenNrfjprogDll later loads
      // the full path.
      string path = Path.GetDirectoryName(NrfjprogDllPath);
      EmbeddedDll.SetDllSearchDirectory(path);
    }

    /// <summary>
    /// Load the DLL.
    /// </summary>
    public virtual void OpenNrfjprogDll() {
      nrfjprogHandle = EmbeddedDll.LoadDll(NrfjprogDllPath);
    }

    /// <summary>
    /// Close the DLL.
    /// </summary>
    public virtual void CloseNrfjprogDll() {
      // A close without a prior open, or a second close, is rejected here instead of freeing a
      // zero handle.
      if (nrfjprogHandle == IntPtr.Zero) {
        throw new InvalidOperationException(
        "Nrfjprog handle is null"
        );
      }

      EmbeddedDll.FreeDll(nrfjprogHandle);
      nrfjprogHandle = IntPtr.Zero;
    }

    //======================================================================

    static NrfjprogWrapper instance;

    /// <summary>
    /// Creates the instance on the first call and returns that same object afterwards, so all
    /// callers share its IsOpen state and event subscribers.
    /// </summary>
    public static NrfjprogWrapper GetInstance() {
      if (instance == null) {
        instance = new NrfjprogWrapper();
      }
      return instance;
    }

    /// <summary>
    /// Success returns normally. InvalidParameter throws an ArgumentException with no message. Any
    /// other code throws an InvalidOperationException carrying the enum name, or the bare number if
    /// the value is not a defined member.
    /// </summary>
    private void CheckStatus(UInt32 value) {
      NrfjprogError status = (NrfjprogError)value;
      switch (status) {
        case NrfjprogError.Success:
          return;

        case NrfjprogError.InvalidParameter:
          throw new ArgumentException();

        default:
          throw new InvalidOperationException(status.ToString());
      }
    }

    /// <summary>
    /// Always writes the message to Debugging first, then raises ErrorMessage only when someone is
    /// subscribed.
    /// </summary>
    void ErrorCallbackHandler(String message) {
      Debugging.DebugEntry(message);
      if (ErrorMessage == null) {
        return;
      }
      ErrorMessage(this, new MessageEventArgs(message));
    }

    /// <summary>
    /// Follows the same sequence as the error handler, but raises LogMessage.
    /// </summary>
    void LogCallbackHandler(String message) {
      Debugging.DebugEntry(message);
      if (LogMessage == null) {
        return;
      }
      LogMessage(this, new MessageEventArgs(message));
    }

    public virtual void OpenDll(String jlinkArmDllPath) {
      // A repeated open does nothing. IsOpen is set only after CheckStatus passes, so a failed
      // open leaves it false and can be retried.
      if (IsOpen) {
        return;
      }
      UInt32 status = NrfjprogImport.open_dll(
        jlinkArmDllPath,
        null,
        null
        );
      CheckStatus(status);
      IsOpen = true;
    }

    public virtual void CloseDll() {
      if (!IsOpen) {
        return;
      }
      NrfjprogImport.close_dll();
      IsOpen = false;
    }

    public virtual void SelectEmu(UInt32 serialNumber) {
      // Delegates to the two-argument overload with the 2000 kHz default.
      UInt32 speedKHz = DEFAULT_SWD_SPEED_KHZ;
      SelectEmu(serialNumber, speedKHz);
    }

    public virtual void SelectEmu(UInt32 serialNumber,
      UInt32 speedKHz) {
      UInt32 status = NrfjprogImport.select_emu(
        serialNumber,
        speedKHz
      );
      CheckStatus(status);
    }

    public virtual ICollection<UInt32> EnumUsbEmuSerialNumbers() {
      UInt32 count = 0;
      UInt32[] serialNumbers = new UInt32[0];
      List<UInt32> serialNumbersList = new List<UInt32>();
      // This first call passes an empty buffer so the native side only reports, through count, how
      // many serial numbers there are.
      UInt32 firstStatus = NrfjprogImport.enum_usb_emu_serial_numbers(
        serialNumbers,
        0,
        ref count
        );
      CheckStatus(firstStatus);

      // The second buffer holds count*4 elements, and the second call updates count again. For
      // example, with count 3 the array has 12 slots, and RemoveRange(3, 9) keeps only the first
      // three entries.
      UInt32 extendedBufferSize = count * 4;
      serialNumbers = new UInt32[extendedBufferSize];
      UInt32 secondStatus = NrfjprogImport.enum_usb_emu_serial_numbers(
        serialNumbers,
        extendedBufferSize,
        ref count
        );
      CheckStatus(secondStatus);

      serialNumbersList = new List<uint>(serialNumbers);
      int maxCount = (int)count;
      int removalRange = serialNumbersList.Count - (int)count;
      serialNumbersList.RemoveRange(
        index: maxCount,
        count: removalRange
        );

      return serialNumbersList;
    }

    public virtual void PinReset() {
      UInt32 status = NrfjprogImport.pin_reset_ignore_pall();
      CheckStatus(status);
    }
    public void PinResetIgnorePall() {
      UInt32 status = NrfjprogImport.pin_reset_ignore_pall();
      CheckStatus(status);
    }

    /// <summary>
    /// The value written back through data is returned only after CheckStatus accepts the status.
    /// </summary>
    public UInt32 UncheckedReadU32(UInt32 address) {
      UInt32 data = 0x00000000;
      UInt32 status = NrfjprogImport.unchecked_read_u32(
        address,
        ref data
      );
      CheckStatus(status);
      return data;
    }

    public void UncheckedWriteU32(UInt32 address, UInt32 data) {
      UInt32 status = NrfjprogImport.unchecked_write_u32(address, data);
      CheckStatus(status);
    }

    public void EraseAll() {
      UInt32 status = NrfjprogImport.erase_all();
      CheckStatus(status);
    }

    public virtual void Halt() {
      UInt32 status = NrfjprogImport.halt();
      CheckStatus(status);
    }

    public virtual void Go() {
      UInt32 status = NrfjprogImport.go();
      CheckStatus(status);
    }

    public void WriteAndVerifyHexFileFromPath(string path) {
      UInt32 status = NrfjprogImport.write_and_verify_hex_file_from_path(path);
      CheckStatus(status);
    }

    public void DisableSystemOff() {
      UInt32 status = NrfjprogImport.disable_system_off();
      CheckStatus(status);
    }

    public DeviceVersion ReadDeviceVersion() {
      UInt32 version = 0;
      UInt32 status = NrfjprogImport.read_device_version(ref version);
      CheckStatus(status);
      // The raw number is cast without any range check, so an unknown code becomes an undefined
      // DeviceVersion value rather than an error.
      DeviceVersion deviceVersion = (DeviceVersion)version;
      return deviceVersion;
    }

    public void EnableProtection() {
      uint status = NrfjprogImport.enable_proten();
      CheckStatus(status);
    }
  }
}
