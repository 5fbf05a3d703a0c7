using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using Microsoft.Scripting.Hosting;
using IronPython.Hosting;
using IronPython.Runtime;
using List = IronPython.Runtime.PythonList;
using Obnodor;
using Ulpbt;

namespace Obnodor
{
    /// <summary>
    /// The Class representing the master emulator.
    /// </summary>
    public class MasterEmulator
    {
        #region EventHandlers
        private EventHandler<ValueEventArgs<string>> logMessageEventHandler;
        private EventHandler<PipeDataEventArgs> pipeDataReceivedEventHandler;
        private EventHandler<DataRequestedEventArgs> dataRequestedEventHandler;
        private EventHandler<ValueEventArgs<BtDevice>> deviceDiscoveredEventHandler;
        private EventHandler<EventArgs> connectedEventHandler;
        private EventHandler<ValueEventArgs<DisconnectReason>> disconnectedEventHandler;
        private EventHandler<ConnectionUpdateRequestEventArgs> connectionUpdateRequestHandler;
        private EventHandler<SecurityRequestEventArgs> securityRequestEventHandler;
        private EventHandler<PasskeyRequestEventArgs> passkeyRequestEventHandler;
        private EventHandler<OobKeyRequestEventArgs> oobKeyRequestEventHandler;
        private EventHandler<ValueEventArgs<int>> displayPasskeyEventHandler;
        private EventHandler<PipeErrorEventArgs> pipeErrorEventHandler;
        #endregion

        #region defintions
        private object masterInstance;
        private ObjectOperations operations;
        private ScriptEngine scriptEngine;
        #endregion

        #region delegates
        private Func<string> methodGetLogFilePath;
        private Action<int> methodSetLogLevel;
        private Func<int> methodGetLogLevel;
        private Action<int> methodSetBaudRate;
        private Func<int> methodGetBaudRate;
        private Action<int> methodSetDataBufferWaitTimeoutMs;
        private Func<int> methodGetDataBufferWaitTimeoutMs;
        private Action<string> methodOpen;
        private Action methodRun;
        private Func<object, PythonDictionary, PythonDictionary> methodDeviceDiscovery;
        private Func<PythonDictionary, bool> methodStartDeviceDiscovery;
        private Func<bool> methodStopDeviceDiscovery;

        private Action methodClose;
        private Action methodReset;
        private Func<string, int, PythonDictionary, bool> methodConnect;
        private Func<PythonDictionary, bool> methodUpdateConnParams;
        private Func<long, bool> methodUpdateChannelMap;
        private Func<bool> methodDisconnect;
        private Func<PythonDictionary, bool> methodBond;
        private Func<bool> methodRefreshKeys;

        private Func<int, IList<string>> methodEnumerateUsb;

        private Action<BtUuid, int> methodSetupAddService;
        private Action<BtUuid, int, int> methodSetupAddServiceWithHandle;
        private Action<BtUuid, int, byte[]> methodSetupAddCharDef;
        private Action<BtUuid, int, byte[]> methodSetupAddCharDesc;
        private Func<int, int> methodSetupAssignPipe;
        private Func<bool> methodDiscoverPipes;
        private Func<PythonDictionary> methodDiscoverServices;
        private Action methodEnableAllServices;
        private Action methodDisableAllServices;
        private Action<int> methodOpenRemotePipe;
        private Action<int> methodCloseRemotePipe;
        private Func<List> methodOpenAllRemotePipes;
        private Func<int, int> methodGetCharacteristicProperties;
        private Func<int, byte[], bool> methodSendData;
        private Action<int, byte[]> methodSetLocalData;
        private Func<int, List> methodRequestData;
        private Func<int, List> methodRequestLongData;
        private Func<bool> methodIsOpen;
        private Func<bool> methodIsRunning;
        private Func<bool> methodIsDeviceDiscoveryOngoing;
        private Func<bool> methodIsConnected;
        private Func<bool> methodIsEncryptionOngoing;
        private Func<bool> methodIsLinkEncrypted;
        private Action<int> methodSendDataAck;
        private Action<int, int> methodSendDataNack;
        private Action<int, int> methodSendConnectionUpdateResponse;

        private Func<string> methodReadBDAddress;
        private Action<string> methodSetBDAddress;

        private Action methodDeleteBondInfo;
        private Func<string> methodGetBondInfo;
        private Action<string> methodRestoreBondInfo;

        private Func<int> methodReadRssi;
        private Action<byte[], int> methodSendHciAclData;
        #endregion

        #region EventHandlingImplementation
        /// <summary>
        /// Log Event Handler.
        /// </summary>
        /// This event is fired when the implementation wants to write something to the log. It is the external software's responsibility to determine where the message is written too, this can be based upon the Log Level.
        public event EventHandler<ValueEventArgs<string>> LogMessage
        {
            // Lock-free add: retry until no other thread has changed the delegate between the read
            // and the swap, so concurrent subscriptions are not lost. The same pattern is repeated
            // for every event below.
            add
            {
                EventHandler<ValueEventArgs<string>> eventHandler = logMessageEventHandler;
                EventHandler<ValueEventArgs<string>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<string>> newValue = (EventHandler<ValueEventArgs<string>>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref logMessageEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            // Removal uses the same compare-and-swap retry loop as add.
            remove
            {
                EventHandler<ValueEventArgs<string>> eventHandler = logMessageEventHandler;
                EventHandler<ValueEventArgs<string>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<string>> newValue = (EventHandler<ValueEventArgs<string>>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref logMessageEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Event to notify the UpperTester that data is received through a pipe.
        /// </summary>
        /// This event occurs when data is received from a specific defined pipe.
        public event EventHandler<PipeDataEventArgs> DataReceived
        {
            add
            {
                EventHandler<PipeDataEventArgs> eventHandler = pipeDataReceivedEventHandler;
                EventHandler<PipeDataEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<PipeDataEventArgs> newValue = (EventHandler<PipeDataEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref pipeDataReceivedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<PipeDataEventArgs> eventHandler = pipeDataReceivedEventHandler;
                EventHandler<PipeDataEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<PipeDataEventArgs> newValue = (EventHandler<PipeDataEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref pipeDataReceivedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Event to notify the UpperTester that data is requested through a pipe.
        /// </summary>
        /// This event occurs when data is requested from a specific defined pipe.
        public event EventHandler<DataRequestedEventArgs> DataRequested
        {
            add
            {
                EventHandler<DataRequestedEventArgs> eventHandler = dataRequestedEventHandler;
                EventHandler<DataRequestedEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<DataRequestedEventArgs> newValue = (EventHandler<DataRequestedEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref dataRequestedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<DataRequestedEventArgs> eventHandler = dataRequestedEventHandler;
                EventHandler<DataRequestedEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<DataRequestedEventArgs> newValue = (EventHandler<DataRequestedEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref dataRequestedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }
      
        /// <summary>
        /// Event to pass on device information from a device discovery
        /// </summary>
        /// Asynchronous Event triggered when the device discovery finds a new device.
        /// Replace python method overload with pythondictionary, device address info parameter.
        /// Device address info parameter containing the following fields including static fields:
        /// DeviceAddress (string value)
        /// AddressType (int value  MPBtAddressType enum as int)
        /// LocalName (string value)
        /// TXPowerLevel (string value)
        /// Apperance (string value)
        /// ManufactureData (string value)
        /// SlaveConnectionIntervalMinimum (string value)
        /// SlaveConnectionIntervalMaximum (string value)
        ///	DiscoveryFlags (string value)
        /// ServiceSolict16Bit (string value)
        /// ServiceData16Bit (string value)
        /// PublicTargetAddress (string value)
        /// RandomTargetAddress (string value)
        /// ServiceSolict32Bit (string value)
        /// ServiceData32Bit (string value)
        /// ServiceSolict128Bit (string value)
        /// ServiceData128Bit (string value)
        public event EventHandler<ValueEventArgs<BtDevice>> DeviceDiscovered
        {
            add
            {
                EventHandler<ValueEventArgs<BtDevice>> eventHandler = deviceDiscoveredEventHandler;
                EventHandler<ValueEventArgs<BtDevice>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<BtDevice>> newValue = (EventHandler<ValueEventArgs<BtDevice>>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref deviceDiscoveredEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<ValueEventArgs<BtDevice>> eventHandler = deviceDiscoveredEventHandler;
                EventHandler<ValueEventArgs<BtDevice>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<BtDevice>> newValue = (EventHandler<ValueEventArgs<BtDevice>>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref deviceDiscoveredEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Event triggered when a new connection is established.
        /// </summary>
        public event EventHandler<EventArgs> Connected
        {
            add
            {
                EventHandler<EventArgs> eventHandler = connectedEventHandler;
                EventHandler<EventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<EventArgs> newValue = (EventHandler<EventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref connectedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<EventArgs> eventHandler = connectedEventHandler;
                EventHandler<EventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<EventArgs> newValue = (EventHandler<EventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref connectedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Event triggered when a connection is terminated.
        /// </summary>
        public event EventHandler<ValueEventArgs<DisconnectReason>> Disconnected
        {
            add
            {
                EventHandler<ValueEventArgs<DisconnectReason>> eventHandler = disconnectedEventHandler;
                EventHandler<ValueEventArgs<DisconnectReason>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<DisconnectReason>> newValue = (EventHandler<ValueEventArgs<DisconnectReason>>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref disconnectedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<ValueEventArgs<DisconnectReason>> eventHandler = disconnectedEventHandler;
                EventHandler<ValueEventArgs<DisconnectReason>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<DisconnectReason>> newValue = (EventHandler<ValueEventArgs<DisconnectReason>>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref disconnectedEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Asynchronous Event triggered when the slave requests a connection update.
        /// </summary>
        /// Replace python method overload with pythondictionary, connection params info parameter. 
        /// Connection params info parameter also contains identifier which should be returned when downlevel provides updated connection parameters.
        public event EventHandler<ConnectionUpdateRequestEventArgs> ConnectionUpdateRequest
        {
            add
            {
                EventHandler<ConnectionUpdateRequestEventArgs> eventHandler = connectionUpdateRequestHandler;
                EventHandler<ConnectionUpdateRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ConnectionUpdateRequestEventArgs> newValue = (EventHandler<ConnectionUpdateRequestEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref connectionUpdateRequestHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<ConnectionUpdateRequestEventArgs> eventHandler = connectionUpdateRequestHandler;
                EventHandler<ConnectionUpdateRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ConnectionUpdateRequestEventArgs> newValue = (EventHandler<ConnectionUpdateRequestEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref connectionUpdateRequestHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Event triggered when the slave requests a bond.
        /// </summary>
        public event EventHandler<SecurityRequestEventArgs> SecurityRequest
        {
            add
            {
                EventHandler<SecurityRequestEventArgs> eventHandler = securityRequestEventHandler;
                EventHandler<SecurityRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<SecurityRequestEventArgs> newValue = (EventHandler<SecurityRequestEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref securityRequestEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<SecurityRequestEventArgs> eventHandler = securityRequestEventHandler;
                EventHandler<SecurityRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<SecurityRequestEventArgs> newValue = (EventHandler<SecurityRequestEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref securityRequestEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Asynchronous Event triggered when the slave requests a pass key entry (when MITM protection is requested).
        /// Replace python method overload key with pythondictionary, key parameter containing either of the following:
        /// A passkey value as uint: ("key", 123456)
        /// A reject request from user interface ("reject", true)
        /// </summary>
        public event EventHandler<PasskeyRequestEventArgs> PasskeyRequest
        {
            add
            {
                EventHandler<PasskeyRequestEventArgs> eventHandler = passkeyRequestEventHandler;
                EventHandler<PasskeyRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<PasskeyRequestEventArgs> newValue = (EventHandler<PasskeyRequestEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref passkeyRequestEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<PasskeyRequestEventArgs> eventHandler = passkeyRequestEventHandler;
                EventHandler<PasskeyRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<PasskeyRequestEventArgs> newValue = (EventHandler<PasskeyRequestEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref passkeyRequestEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Asynchronous Event triggered when the slave requests a Out Of Band encryption key.
        /// Replace python method overload key with pythondictionary, key parameter containing either of the following:
        /// An Out Of Bound key value as string: ("key", '00112233-44556677-8899aabb-ccddeeff')
        /// A reject request from user interface ("reject", true)
        /// </summary>
        public event EventHandler<OobKeyRequestEventArgs> OobKeyRequest
        {
            add
            {
                EventHandler<OobKeyRequestEventArgs> eventHandler = oobKeyRequestEventHandler;
                EventHandler<OobKeyRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<OobKeyRequestEventArgs> newValue = (EventHandler<OobKeyRequestEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref oobKeyRequestEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<OobKeyRequestEventArgs> eventHandler = oobKeyRequestEventHandler;
                EventHandler<OobKeyRequestEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<OobKeyRequestEventArgs> newValue = (EventHandler<OobKeyRequestEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref oobKeyRequestEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Asynchronous Event triggered when the downlevel wants to display a passkey to let user verify.
        /// Replace python method overload with uint, passkey parameter.
        /// Passkey uint parameter, containing the 6-digit passkey to display within uint range.
        /// </summary>
        public event EventHandler<ValueEventArgs<int>> DisplayPasskey
        {
            add
            {
                EventHandler<ValueEventArgs<int>> eventHandler = displayPasskeyEventHandler;
                EventHandler<ValueEventArgs<int>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<int>> newValue = (EventHandler<ValueEventArgs<int>>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref displayPasskeyEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<ValueEventArgs<int>> eventHandler = displayPasskeyEventHandler;
                EventHandler<ValueEventArgs<int>> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<ValueEventArgs<int>> newValue = (EventHandler<ValueEventArgs<int>>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref displayPasskeyEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }

        /// <summary>
        /// Event triggered on pipe errors.
        /// </summary>
        public event EventHandler<PipeErrorEventArgs> PipeError
        {
            add
            {
                EventHandler<PipeErrorEventArgs> eventHandler = pipeErrorEventHandler;
                EventHandler<PipeErrorEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<PipeErrorEventArgs> newValue = (EventHandler<PipeErrorEventArgs>)Delegate.Combine(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref pipeErrorEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
            remove
            {
                EventHandler<PipeErrorEventArgs> eventHandler = pipeErrorEventHandler;
                EventHandler<PipeErrorEventArgs> comparand;

                do
                {
                    comparand = eventHandler;
                    EventHandler<PipeErrorEventArgs> newValue = (EventHandler<PipeErrorEventArgs>)Delegate.Remove(comparand, value);
                    eventHandler = Interlocked.CompareExchange(ref pipeErrorEventHandler, newValue, comparand);
                }
                while (eventHandler != comparand);
            }
        }
        #endregion

        /// <summary>
        /// Write current assembly information to the log.
        /// </summary>
        private void WriteAssemblyInfoToLog()
        {
            var name = typeof(MasterEmulator).Assembly.GetName();
            Trace.WriteLine(name);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        private void Initialize()
        {
            // Order matters: output redirection must be set before the script runs so import-time
            // output reaches the log, and the search paths must be set before Execute so the clr
            // references can resolve the extracted DLLs.
            string script = DefineScript();
            MemoryStream errorOutputStream = new MemoryStream();
            EventStringWriter eventStringWriter = new EventStringWriter();
            eventStringWriter.LogWritten += this.OnStringWriterLogWritten;
            // Python standard output goes to the event writer, which raises LogMessage through
            // OnStringWriterLogWritten; the raw byte stream is not read anywhere in this class.
            scriptEngine.Runtime.IO.SetOutput(errorOutputStream, eventStringWriter);
            var source = scriptEngine.CreateScriptSourceFromString(script);

            operations = scriptEngine.Operations;

            List<string> dirList = ExtractDllsGetDirs();
            scriptEngine.SetSearchPaths(dirList);
            var scope = scriptEngine.CreateScope();
            source.Execute(scope);
            var scopeVariable = scope.GetVariable("MasterAPI");
            // The members fetched after this point all belong to this one Python MasterAPI
            // instance.
            masterInstance = operations.CreateInstance(scopeVariable);
            // Delegates are bound by member name; if a name is missing, GetMember throws and the
            // constructor fails.
            AquireMethodDelegates();
            // The Python side can only raise C# events after these callbacks are set, so events
            // fired during construction are lost.
            SetEventHandlerMethods();
        }

        /// <summary>
        /// Defines the script used to interface the python scripting engine.
        /// </summary>
        /// <returns>Script in ASCII encoding.</returns>
        private string DefineScript()
        {
            StringBuilder scriptStringBuilder = new StringBuilder();

            // python lines
            scriptStringBuilder.AppendLine("import clr");
            scriptStringBuilder.AppendLine("clr.AddReferenceByName('IronPython.Modules')");
            scriptStringBuilder.AppendLine("clr.AddReferenceByName('emulatorlibs')");
            scriptStringBuilder.AppendLine("from masteremulator import MasterAPI");
            return scriptStringBuilder.ToString();
        }

        /// <summary>
        /// Extracts embedded Ironpython DLLs.
        /// </summary>
        /// <returns>List of extracted DLL directory paths.</returns>
        private List<string> ExtractDllsGetDirs()
        {
            List<string> dllsDirs = new List<string>();
            // extract emulator libs
            try
            {
                Assembly currentAssembly = Assembly.GetExecutingAssembly();
                string emulatorLibDllPath = EmbeddedDll.ExtractEmbeddedDlls("emulatorlibs.dll", "Obnodor.emulatorlibs.dll", currentAssembly);
                string dirEmulatorLibs = Path.GetDirectoryName(emulatorLibDllPath);
                dllsDirs.Add(dirEmulatorLibs);

                // extract iron python lib
                string ironPythonModulesPath = EmbeddedDll.ExtractEmbeddedDlls("IronPython.Modules.dll", "Obnodor.IronPython.Modules.dll", currentAssembly);
                string dirIronPythonModules = Path.GetDirectoryName(ironPythonModulesPath);
                dllsDirs.Add(dirIronPythonModules);
            }
            catch (Exception e)
            {
                // Any extraction failure is wrapped, and the original error is kept as the inner
                // exception.
                throw new Exception("Failed extracting embedded resources.", e);
            }
            return dllsDirs;
        }

        /// <summary>
        /// Aquire delegates to python interface methods.
        /// </summary>
        private void AquireMethodDelegates()
        {
            // property/misc methods
            methodGetLogFilePath = operations.GetMember<Func<string>>(masterInstance, "GetLogFilePath");
            methodSetLogLevel = operations.GetMember<Action<int>>(masterInstance, "SetLogLevel");
            methodGetLogLevel = operations.GetMember<Func<int>>(masterInstance, "GetLogLevel");
            methodSetBaudRate = operations.GetMember<Action<int>>(masterInstance, "SetSerialPortBaudRate");
            methodGetBaudRate = operations.GetMember<Func<int>>(masterInstance, "GetSerialPortBaudRate");
            methodGetDataBufferWaitTimeoutMs = operations.GetMember<Func<int>>(masterInstance, "GetDataBufferWaitTimeoutMs");
            methodSetDataBufferWaitTimeoutMs = operations.GetMember<Action<int>>(masterInstance, "SetDataBufferWaitTimeoutMs");
            methodOpen = operations.GetMember<Action<string>>(masterInstance, "Open");
            methodRun = operations.GetMember<Action>(masterInstance, "Run");
            methodDeviceDiscovery = operations.GetMember<Func<object, PythonDictionary, PythonDictionary>>(masterInstance, "DeviceDiscovery");
            methodStartDeviceDiscovery = operations.GetMember<Func<PythonDictionary, bool>>(masterInstance, "StartDeviceDiscovery");
            methodStopDeviceDiscovery = operations.GetMember<Func<bool>>(masterInstance, "StopDeviceDiscovery");

            methodClose = operations.GetMember<Action>(masterInstance, "Close");
            methodReset = operations.GetMember<Action>(masterInstance, "Reset");
            methodConnect = operations.GetMember<Func<string, int, PythonDictionary, bool>>(masterInstance, "Connect");
            methodUpdateConnParams = operations.GetMember<Func<PythonDictionary, bool>>(masterInstance, "UpdateConnParams");
            methodUpdateChannelMap = operations.GetMember<Func<long, bool>>(masterInstance, "UpdateChannelMap");
            methodDisconnect = operations.GetMember<Func<bool>>(masterInstance, "Disconnect");
            methodBond = operations.GetMember<Func<PythonDictionary, bool>>(masterInstance, "Bond");
            methodRefreshKeys = operations.GetMember<Func<bool>>(masterInstance, "RefreshKeys");

            methodEnumerateUsb = operations.GetMember<Func<int, IList<string>>>(masterInstance, "EnumerateUsb");

            methodSetupAddService = operations.GetMember<Action<BtUuid, int>>(masterInstance, "SetupAddService");
            // Both delegates bind the same Python SetupAddService; the dynamic call passes either
            // two or three arguments, so the Python method must accept an optional handle.
            methodSetupAddServiceWithHandle = operations.GetMember<Action<BtUuid, int, int>>(masterInstance, "SetupAddService");
            methodSetupAddCharDef = operations.GetMember<Action<BtUuid, int, byte[]>>(masterInstance, "SetupAddCharacteristicDefinition");
            methodSetupAddCharDesc = operations.GetMember<Action<BtUuid, int, byte[]>>(masterInstance, "SetupAddCharacteristicDescriptor");
            methodSetupAssignPipe = operations.GetMember<Func<int, int>>(masterInstance, "SetupAssignPipe");
            methodDiscoverPipes = operations.GetMember<Func<bool>>(masterInstance, "DiscoverPipes");
            methodDiscoverServices = operations.GetMember<Func<PythonDictionary>>(masterInstance, "DiscoverServices");
            methodEnableAllServices = operations.GetMember<Action>(masterInstance, "EnableAllServices");
            methodDisableAllServices = operations.GetMember<Action>(masterInstance, "DisableAllServices");

            methodOpenRemotePipe = operations.GetMember<Action<int>>(masterInstance, "OpenRemotePipe");
            methodCloseRemotePipe = operations.GetMember<Action<int>>(masterInstance, "CloseRemotePipe");
            methodOpenAllRemotePipes = operations.GetMember<Func<List>>(masterInstance, "OpenAllRemotePipes");
            methodGetCharacteristicProperties = operations.GetMember<Func<int, int>>(masterInstance, "GetCharacteristicProperties");
            methodSendData = operations.GetMember<Func<int, byte[], bool>>(masterInstance, "SendData");
            methodSetLocalData = operations.GetMember<Action<int, byte[]>>(masterInstance, "SetLocalData");
            methodRequestData = operations.GetMember<Func<int, List>>(masterInstance, "RequestData");
            methodRequestLongData = operations.GetMember<Func<int, List>>(masterInstance, "RequestLongData");
            methodSendDataAck = operations.GetMember<Action<int>>(masterInstance, "SendDataAck");
            methodSendDataNack = operations.GetMember<Action<int, int>>(masterInstance, "SendDataNack");
            methodSendConnectionUpdateResponse = operations.GetMember<Action<int, int>>(masterInstance, "SendConnectionUpdateResponse");

            methodIsOpen = operations.GetMember<Func<bool>>(masterInstance, "IsOpen");
            methodIsRunning = operations.GetMember<Func<bool>>(masterInstance, "IsRunning");
            methodIsDeviceDiscoveryOngoing = operations.GetMember<Func<bool>>(masterInstance, "IsDeviceDiscoveryOngoing");
            methodIsConnected = operations.GetMember<Func<bool>>(masterInstance, "IsConnected");
            methodIsEncryptionOngoing = operations.GetMember<Func<bool>>(masterInstance, "IsEncryptionOngoing");
            methodIsLinkEncrypted = operations.GetMember<Func<bool>>(masterInstance, "IsLinkEncrypted");

            methodSetBDAddress = operations.GetMember<Action<string>>(masterInstance, "SetBDAddress");
            methodReadBDAddress = operations.GetMember<Func<string>>(masterInstance, "ReadBDAddress");

            methodDeleteBondInfo = operations.GetMember<Action>(masterInstance, "DeleteBondInfo");
            methodGetBondInfo = operations.GetMember<Func<string>>(masterInstance, "GetBondInfo");
            methodRestoreBondInfo = operations.GetMember<Action<string>>(masterInstance, "RestoreBondInfo");

            methodReadRssi = operations.GetMember<Func<int>>(masterInstance, "ReadRssi");
            methodSendHciAclData = operations.GetMember<Action<byte[], int>>(masterInstance, "SendHciAclData");
        }

        /// <summary>
        /// Set C# delegates as event handler methods on the python host.
        /// </summary>
        private void SetEventHandlerMethods()
        {
            // Since we are using a python implementation, it's easier to call the C# events 
            // from the python implementation, using the .NET delegates for calling C# code.
            operations.SetMember<Action<string>>(masterInstance, "LogMessageEvent", this.LogMessageEventHandler);
            operations.SetMember<Action>(masterInstance, "ConnectedEvent", this.ConnectedEventHandler);
            operations.SetMember<Action<int>>(masterInstance, "DisconnectedEvent", this.DisconnectedEventHandler);
            operations.SetMember<Action<PythonTuple>>(masterInstance, "DeviceDiscoveredEvent", this.DeviceDiscoveredEventHandler);
            operations.SetMember<Action<int, List>>(masterInstance, "DataReceivedEvent", this.DataReceivedEventHandler);
            operations.SetMember<Func<int, List, PythonTuple>>(masterInstance, "DataRequestedEvent", this.DataRequestedEventHandler);

            // Bound to the lowercase private method, which unpacks the tuple; the public event has
            // a different name.
            operations.SetMember<Action<PythonTuple>>(masterInstance, "ConnectionUpdateRequestEvent", this.connectionUpdateRequestEventHandler);

            operations.SetMember<Action<int, int>>(masterInstance, "PipeErrorEvent", this.PipeErrorEventHandler);

            operations.SetMember<Action<PythonDictionary>>(masterInstance, "PasskeyRequestEvent", this.PasskeyRequestEventHandler);

            operations.SetMember<Action<PythonDictionary>>(masterInstance, "OobKeyRequestEvent", this.OobKeyRequestEventHandler);

            operations.SetMember<Action<int>>(masterInstance, "DisplayPasskeyEvent", this.DisplayPasskeyEventHandler);

            operations.SetMember<Action<bool, bool>>(masterInstance, "SecurityRequestEvent", this.SecurityRequestEventHandler);
        }

        #region Public Properties

        /// <summary>
        /// Returns whether the DLL is open.
        /// </summary>
        /// Use the Open method to open the USB.
        /// <returns>True if the settings/functions are open, otherwise it returns false.</returns>
        public bool IsOpen
        {
            get
            {
                return methodIsOpen();
            }
        }

        /// <summary>
        /// Returns wether the USB DLL is running and processing.
        /// </summary>
        /// <returns>True if running, otherwise false.</returns>
        public bool IsRunning
        {
            get
            {
                return methodIsRunning();
            }
        }

        /// <summary>
        /// Returns wether the Master Emulator object is currently discovering devices.
        /// </summary>
        /// Use the DeviceDiscovery or StartDeviceDiscovery method to initiate a discovery, along with the StopDeviceDiscovery to stop a running discovery.
        /// <returns>True if device discovery is ongoing, otherwise false.</returns>
        public bool IsDeviceDiscoveryOngoing
        {
            get
            {
                return methodIsDeviceDiscoveryOngoing();
            }
        }

        /// <summary>
        /// Returns wether the Master Emulator object is currently connected to a device.
        /// </summary>
        /// Use the Connect method to initiate a connection, the Disconnect method to terminate.
        /// <returns>True if connected, otherwise false.</returns>
        public bool IsConnected
        {
            get
            {
                return methodIsConnected();
            }
        }

        /// <summary>
        /// Returns wether the current connection is encrypted.
        /// </summary>
        /// IsLinkEncrypted() can only be ensured once the link has been bonded.
        /// <returns>True if link is encrypted, false if not.</returns>
        public bool IsLinkEncrypted
        {
            get
            {
                return methodIsLinkEncrypted();
            }
        }

        /// <summary>
        /// Returns wether the Master Emulator layer is currently encrypting a connection.
        /// </summary>
        /// Will return true until the link is fully encrypted.
        /// <returns>True if link is being encrypted, false if not.</returns>
        public bool IsEncryptionOngoing
        {
            get
            {
                return methodIsEncryptionOngoing();
            }
        }

        /// <summary>
        /// Gets or sets the verbosity to be used when writing to the log or debug output.
        /// </summary>
        /// Setting this to Verbosity.Off stops any log output, including the log file.
        /// LogLevel.Default is default and selects the verbosity depending on the compile mode. 
        /// Default is to use the Verbosity.Off.
        /// <value>The verbosity.</value>
        public Verbosity LogVerbosity
        {
            get
            {
                int verbosity = methodGetLogLevel();
                // The int from Python is cast straight to the enum with no validation.
                return (Verbosity)verbosity;
            }
            set
            {
                methodSetLogLevel((int)value);
            }
        }

        /// <summary>
        /// Gets or sets the serial port baud rate.
        /// </summary>
        /// Setting baud rate will overwrite manufacture mode restored values.
        /// <value>The serial port baudrate.</value>
        public int SerialPortBaudRate
        {
            get
            {
                int baudRate = methodGetBaudRate();
                return baudRate;
            }
            set
            {
                methodSetBaudRate(value);
            }
        }

        /// <summary>
        /// Gets or sets the data buffer wait timeout (in milliseconds).
        /// </summary>
        /// This setting dictates when to determine which packages are in the pipe send buffer.
        /// <value>The data buffer wait timeout in milliseconds.</value>
        public int DataBufferWaitTimeoutMs
        {
            get
            {
                int waitTimeout = methodGetDataBufferWaitTimeoutMs();
                return waitTimeout;
            }
            set
            {
                methodSetDataBufferWaitTimeoutMs(value);
            }
        }
        #endregion

#pragma warning disable 1591
        public object Engine
        {
            get { return this.scriptEngine; }
            // A non-ScriptEngine argument becomes null through the "as" cast, and Initialize then
            // fails with a NullReferenceException.
            private set { scriptEngine = value as ScriptEngine; }
        }
#pragma warning restore 1591

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterEmulator"/> class.
        /// </summary>
        /// Creates an IronPython script engine to host the emulator interface.
        public MasterEmulator()
        {
            // Initialize reads scriptEngine, so the engine must be assigned first.
            Engine = Python.CreateEngine();
            Initialize();
            WriteAssemblyInfoToLog();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterEmulator"/> class.
        /// </summary>
        /// Uses an existing script engine instance to host the emulator interface.
        /// <param name="scriptEngine">Script engine instance</param>
        public MasterEmulator(object scriptEngine)
        {
            Engine = scriptEngine;
            Initialize();
            WriteAssemblyInfoToLog();
        }
        #endregion

        #region USB Handling
        /// <summary>
        /// Lists currently available USB serial numbers interfaces.
        /// </summary>
        /// Default is to return all compatible USB master emulator connections.
        /// If debug release, also releases with Segger J2L driver will show.
        /// <returns>collection of available USB master emulator serial numbers.</returns>
        public Collection<string> EnumerateUsb()
        {
            return EnumerateUsb(UsbDeviceType.AnyMasterEmulator);
        }

        /// <summary>
        /// Lists currently available USB serial numbers interfaces.
        /// </summary>
        /// If debug release, also releases with Segger J2L driver will show.
        /// <param name="deviceType">type of device to search for.</param>
        /// <returns>collection of available USB master emulator serial numbers.</returns>
        public Collection<string> EnumerateUsb(UsbDeviceType deviceType)
        {
            var serialNumbers = methodEnumerateUsb((int)deviceType);
            // The Collection wraps the returned list rather than copying it.
            var collection = new Collection<string>(serialNumbers);
            return collection;
        }

        /// <summary>
        /// Opens the Master Emulator object for access.
        /// </summary>
        /// This method must be called before all other methods.
        /// Reset flag determines whether the master emulator is reset before returning open. On debug versions, the log file is also created.
        /// <param name="usbSerialNumber">Serial number of master emulator</param>
        public void Open(string usbSerialNumber)
        {
            methodOpen(usbSerialNumber);
        }

        /// <summary>
        /// Closes and clears the Master Emulator object (or execution pulse).
        /// </summary>
        public void Close()
        {
            methodClose();
        }

        /// <summary>
        /// Resets the specified Master Emulator.
        /// </summary>
        /// Will also close any log output files (on debug release).
        public void Reset()
        {
            methodReset();
        }

        /// <summary>
        /// Execution pulse that must be called consecutively in intervals of 1ms or less. Ideally, run on a dedicated thread.
        /// </summary>
        public void Run()
        {
            methodRun();
        }
        #endregion

        #region BDAddress

        /// <summary>
        /// Get the current local device Bluetooth Device Address.
        /// </summary>
        /// This method requires that the the master emulator hardware has been reset since it was connected to the tester to ensure that the BDAddress are proper retrieved.
        /// <returns>local device Bluetooth Device Address.</returns>
        /// <exception cref="Exception">Throws an exception if the BDAddress couldn't be read.</exception>
        public BtDeviceAddress ReadBDAddress()
        {
            var bdAddress = methodReadBDAddress();
            // An empty string from Python signals a failed read; null is not checked and would
            // reach the BtDeviceAddress constructor.
            if (bdAddress == String.Empty)
            {
                throw new Exception("Could not read BDAddress");
            }
            else
            {
                var deviceAddress = new BtDeviceAddress(bdAddress);
                return deviceAddress;
            }
        }

        /// <summary>
        /// Sets the DeviceAddress to the one specified.
        /// </summary>
        /// Defines get and set methods for the deviceAddress.
        /// <param name="deviceAddress">Bluetooth Device Address to set.</param>
        public void SetBDAddress(BtDeviceAddress deviceAddress)
        {
            // Only the address string is sent; the address type is dropped.
            methodSetBDAddress(deviceAddress.Value);
        }
        #endregion

        #region DeviceDiscovery
        /// <summary>
        /// Start device discovery
        /// </summary>
        /// Should be terminated using StopDeviceDiscovery()
        /// <returns>true if device discovery was initiated successfully, otherwise false.</returns>
        public bool StartDeviceDiscovery()
        {
            var discParams = new BtScanParameters(); 
            return StartDeviceDiscovery(discParams);
        }

        /// <summary>
        /// Start device discovery
        /// </summary>
        /// Should be terminated using StopDeviceDiscovery()
        /// <param name="scanParameters">Scan related parameters.</param>
        /// <returns>true if device discovery was initiated successfully, otherwise false.</returns>
        public bool StartDeviceDiscovery(BtScanParameters scanParameters)
        {
            var scanParams = ParseScanParameters(scanParameters);
            var retval = methodStartDeviceDiscovery(scanParams);
            return retval;
        }

        /// <summary>
        /// Stop device discovery
        /// </summary>
        /// This method is asynchronous and will not block.
        /// <returns>True if request is stopped, otherwise false.</returns>
        public bool StopDeviceDiscovery()
        {
            var retval = methodStopDeviceDiscovery();
            return retval;
        }

        /// <summary>
        /// Discover Bluetooth devices using default parameters.
        /// </summary>
        /// The discovery will run for one second before being terminated.
        /// The discovery can be stopped and exited prematurely using the Discovery.DiscoveryStop() method.
        /// <returns>collection of discovered devices.</returns>
        /// <exception cref="Exception">Throws exceptions related to device discovery (i.e. not Open, already active)</exception>
        public Collection<BtDevice> DiscoverDevices()
        {
            // default 1 second
            int durationSeconds = 1;
            return DiscoverDevices(durationSeconds);
        }

        /// <summary>
        /// Discover Bluetooth devices using default parameters for a given duration.
        /// </summary>
        /// In case up to 5 devices are discovered before the timeout, the function will exit
        /// earlier with the devices found. The discovery can be stopped and exited prematurely
        /// using the Discovery.discoveryStop() API.
        /// <param name="durationSeconds">Duration of device scanning.</param>
        /// <returns>collection of discovered devices.</returns>
        /// <exception cref="Exception">Throws exceptions related to device discovery (i.e. not Open, already active)</exception>
        public Collection<BtDevice> DiscoverDevices(int durationSeconds)
        {
            BtScanParameters scanParameters = new BtScanParameters();
            return DiscoverDevices(durationSeconds, scanParameters);
        }

        /// <summary>
        /// Discover Bluetooth devices using given parameters for a given duration.
        /// </summary>
        /// In case up to 5 devices are discovered before the timeout, the function will exit
        /// earlier with the devices found. The discovery can be stopped and exited prematurely
        /// using the Discovery.discoveryStop() API.
        /// <param name="durationSeconds">Duration of device scanning.</param>
        /// <returns>collection of discovered devices.</returns>
        /// <exception cref="Exception">Throws exceptions related to device discovery (i.e. not Open, already active)</exception>
        public Collection<BtDevice> DiscoverDevices(int durationSeconds, BtScanParameters scanParameters)
        {
            var scanParams = ParseScanParameters(scanParameters);
            Collection<BtDevice> discoveredDevicesCollection = new Collection<BtDevice>();
            var discoveredDevicesTuples = methodDeviceDiscovery(durationSeconds, scanParams);
            // The Python result maps each address to its info dictionary, so an address appears at
            // most once.
            foreach(KeyValuePair<object,object> pair in discoveredDevicesTuples)
            {
                BtDevice foundDevice = ParseDeviceInfo(pair);
                discoveredDevicesCollection.Add(foundDevice);
            }
            return discoveredDevicesCollection;
        }

        /// <summary>
        /// Parses the scan parameters.
        /// </summary>
        /// <param name="scanParameters">The scan parameters.</param>
        private PythonDictionary ParseScanParameters(BtScanParameters scanParameters)
        {
            // Interval and window are sent as doubles in milliseconds; the scan type is sent as
            // its enum integer.
            var scanIntervalPair = new KeyValuePair<object, object>("scanInterval", scanParameters.ScanIntervalMs);
            var scanWindowPair = new KeyValuePair<object, object>("scanWindow", scanParameters.ScanWindowMs);
            var scanTypePair = new KeyValuePair<object, object>("scanType", (int)scanParameters.ScanType);
            var scanParams = new PythonDictionary();
            scanParams.Add(scanIntervalPair);
            scanParams.Add(scanWindowPair);
            scanParams.Add(scanTypePair);
            return scanParams;
        }

        /// <summary>
        /// Parses the information on a device found in a scan result.
        /// </summary>
        /// <param name="deviceAddressInfoPair">pair entry containing peer device address as key and a set of device infos as value</param>
        /// <returns>BtDevice object</returns>
        private BtDevice ParseDeviceInfo(KeyValuePair<object, object> deviceAddressInfoPair)
        {
            var deviceInfos = new Dictionary<DeviceInfoType, string>();

            var bdAdress = (string)deviceAddressInfoPair.Key;
            // Used when the Python info holds no "AddressType" entry.
            BtDeviceAddressType bdAddressType = BtDeviceAddressType.Random; // default is Random
            var valueCollection = (IDictionary<object, object>)deviceAddressInfoPair.Value;

            // the address type item is read separately, all other items are device infos
            foreach (var pair in valueCollection)
            {
                var key = pair.Key as string;
                // Every other key is cast to DeviceInfoType, so all other keys must be
                // integer-valued enum codes; a non-int key throws InvalidCastException.
                if (key == "AddressType")
                    bdAddressType = (BtDeviceAddressType)pair.Value;
                else
                {
                    var infoType = (DeviceInfoType)pair.Key;
                    var infoStringValue = (string)pair.Value;
                    // Dictionary.Add throws if the same info type appears twice.
                    deviceInfos.Add(infoType, infoStringValue);
                }
            }
            var deviceAddress = new BtDeviceAddress(bdAdress, bdAddressType);
            var foundDevice = new BtDevice(deviceAddress, deviceInfos);
            return foundDevice;
        }
        #endregion

        #region Connection
        /// <summary>
        /// Connects to a device
        /// </summary>
        public bool Connect(BtDeviceAddress peerAddress)
        {
            var connectionParameters = new BtConnectionParameters(); // accept defaults
            return Connect(peerAddress, connectionParameters);
        }

        /// <summary>
        /// Connects to a device
        /// </summary>
        /// <param name="peerAddress">peer device's bluetooth device address</param>
        /// <param name="connectionParameters">connection parameters (must not be null)</param>
        /// <returns>true if initiated successfully, otherwise false.</returns>
        public bool Connect(BtDeviceAddress peerAddress, BtConnectionParameters connectionParameters)
        {
            if (peerAddress == null)
            {
                // ArgumentException is thrown, not ArgumentNullException, so callers catching the
                // latter will not see it.
                throw new ArgumentException("PeerAddress is null");
            }
            if (connectionParameters == null)
            {
                throw new ArgumentException("ConnectionParameters is null");
            }
            var peerDeviceAddress = peerAddress.Value;
            var addressTypePair = new KeyValuePair<object, object>("addressTypePeer", (int)peerAddress.AddressType);
            // The air-format values are sent here, while UpdateConnectionParameters sends the
            // millisecond values under different keys.
            var scanIntervalPair = new KeyValuePair<object, object>("scanInterval", connectionParameters.ScanIntervalAirFormat);
            var scanWindowPair = new KeyValuePair<object, object>("scanWindow", connectionParameters.ScanWindowAirFormat);
            // Min and max both get the same interval, so the request pins one exact connection
            // interval.
            var connIntervalMinPair = new KeyValuePair<object, object>("connIntervalMin", connectionParameters.ConnectionIntervalAirFormat);
            var connIntervalMaxPair = new KeyValuePair<object, object>("connIntervalMax", connectionParameters.ConnectionIntervalAirFormat);
            var connSlaveLatencyPair = new KeyValuePair<object, object>("connLatency", connectionParameters.SlaveLatencyAirFormat);
            var connTimeoutPair = new KeyValuePair<object, object>("connTimeout", connectionParameters.SupervisionTimeoutAirFormat);
            var connectionParams = new PythonDictionary();
            connectionParams.Add(addressTypePair);
            connectionParams.Add(scanIntervalPair);
            connectionParams.Add(scanWindowPair);
            connectionParams.Add(connIntervalMinPair);
            connectionParams.Add(connIntervalMaxPair);
            connectionParams.Add(connSlaveLatencyPair);
            connectionParams.Add(connTimeoutPair);
            // Role 1 is passed to the Python Connect on every call; no other role is used from C#.
            var connectRole = 1;
            var isConnected = methodConnect(peerDeviceAddress, connectRole, connectionParams);
            return isConnected;
        }

        /// <summary>
        /// Disconnects from the peer device by sending a disconnect request.
        /// </summary>
        /// <returns>True if request is sent, otherwise false.</returns>
        public bool Disconnect()
        {
            bool retval = methodDisconnect();
            return retval;
        }

        /// <summary>
        /// Bonds to the peer device with default security parametrs by sending a bonding request.
        /// </summary>
        /// If the device is not connected upon bonding, the method will default to connecting to the peer instead before initiating a bond request.
        /// <returns>True if request is sent, otherwise false.</returns>
        public bool Bond()
        {
            var securityParameters = new SecurityParameters();
            return Bond(securityParameters);
        }

        /// <summary>
        /// Bonds to the peer device by sending a bonding request.
        /// </summary>
        /// <param name="securityParameters">Class defining related security parameters.</param>
        /// <returns>True if request is sent, otherwise false.</returns>
        public bool Bond(SecurityParameters securityParameters)
        {
            // Derived rather than taken from the caller: for example OOB available gives 1,
            // NoInputNoOutput without OOB gives 0, and any other capability gives 1.
            int mitm = GetMitmValue(securityParameters.IoCapabilities, securityParameters.OobAvailability);
            // The bonding flag is always 0x01; there is no parameter to request pairing without
            // bonding.
            int bondingFlags = 0x01;
            var minEncKeySizePair = new KeyValuePair<object, object>("minEncKeySize", securityParameters.MinimumEncryptionKeySize);
            var maxEncKeySizePair = new KeyValuePair<object, object>("maxEncKeySize", securityParameters.MaximumEncryptionKeySize);
            var ioCapsPair = new KeyValuePair<object, object>("IO", (int)securityParameters.IoCapabilities);
            var oobPair = new KeyValuePair<object, object>("OOB", (int)securityParameters.OobAvailability);
            var bondingFlagsPair = new KeyValuePair<object, object>("BondingFlags", bondingFlags);
            var mitmPair = new KeyValuePair<object, object>("MITM", mitm);
            var securityParameterList = new PythonDictionary();
            securityParameterList.Add(minEncKeySizePair);
            securityParameterList.Add(maxEncKeySizePair);
            securityParameterList.Add(ioCapsPair);
            securityParameterList.Add(mitmPair);
            securityParameterList.Add(oobPair);
            securityParameterList.Add(bondingFlagsPair);
            var retval = methodBond(securityParameterList);
            return retval;
        }

        public bool RefreshKeys()
        {
            return methodRefreshKeys();
        }

        /// <summary>
        /// Gets the man in the middle value based in ioCapabilities and oobAvailability.
        /// </summary>
        /// <param name="ioCapabilities">The ioCapabilities.</param>
        /// <param name="oobAvailability">The oobAvailability.</param>
        /// <returns>Man in the middle value.</returns>
        private int GetMitmValue(IoCapabilitiesEnum ioCapabilities, OobAvailibilityEnum oobAvailability)
        {
            int mitm;
            // OOB availability overrides I/O capabilities, so NoInputNoOutput with OOB still gives
            // MITM 1.
            if (oobAvailability == OobAvailibilityEnum.OobAvailable)
            {
                mitm = 1;
                return mitm;
            }
            // no oob, find value based on ioCaps
            if (ioCapabilities == IoCapabilitiesEnum.NoInputNoOutput)
            {
                mitm = 0;
            }
            else
            {
                mitm = 1;
            }
            return mitm;
        }

        /// <summary>
        /// Updates the connection parameters and sends a connection update request.
        /// </summary>
        /// This method is asynchronous and will not block.
        /// <param name="connectionParameters">connection parameters container.</param>
        /// <returns>True if command is initiated, otherwise false.</returns>
        public bool UpdateConnectionParameters(BtConnectionParameters connectionParameters)
        {
            // Milliseconds, not air format, unlike Connect; the Python side must accept these
            // units.
            var connIntervalPair = new KeyValuePair<object, object>("connInterval", connectionParameters.ConnectionIntervalMs);
            var connLatencyPair = new KeyValuePair<object, object>("connLatency", connectionParameters.SlaveLatency);
            var connTimeoutPair = new KeyValuePair<object, object>("connTimeout", connectionParameters.SupervisionTimeoutMs);
            var connectionParams = new PythonDictionary();
            connectionParams.Add(connIntervalPair);
            connectionParams.Add(connLatencyPair);
            connectionParams.Add(connTimeoutPair);
            bool retval = methodUpdateConnParams(connectionParams);
            return retval;
        }

        /// <summary>
        /// Updates the channel map.
        /// </summary>
        public bool UpdateChannelMap(long channelMap)
        {
            bool retval = methodUpdateChannelMap(channelMap);
            return retval;
        }

        #endregion

        #region DatabaseConfiguration
        /// <summary>
        /// Setup a service on the specified pipe.
        /// </summary>
        /// <param name="serviceUuid">The service UUID.</param>
        /// <param name="pipeStore">The pipe store to store the service in.</param>
        public void SetupAddService(BtUuid serviceUuid, PipeStore pipeStore)
        {
            var pipeStoreValue = (int)pipeStore;
            methodSetupAddService(serviceUuid, pipeStoreValue);
        }

        /// <summary>
        /// Setup a service on the specified pipe.
        /// </summary>
        /// <param name="serviceUuid">The service UUID.</param>
        /// <param name="pipeStore">The pipe store to store the service in.</param>
        /// <param name="handleHint">Handle hint for a specific handle (0..0xFFFF).</param>
        public void SetupAddService(BtUuid serviceUuid, PipeStore pipeStore, int handleHint)
        {
            var pipeStoreValue = (int)pipeStore;
            methodSetupAddServiceWithHandle(serviceUuid, pipeStoreValue, handleHint);
        }

        /// <summary>
        /// Setup a service characteristic's value.
        /// </summary>
        /// <param name="characteristicUuid">The characteristic UUID.</param>
        /// <param name="maxDataLength">The maximum characteristic value length (0-512) in bytes.</param>
        /// <param name="data">The values.</param>
        public void SetupAddCharacteristicDefinition(BtUuid characteristicUuid, int maxDataLength, byte[] data)
        {
            methodSetupAddCharDef(characteristicUuid, maxDataLength, data);
        }

        /// <summary>
        /// Setup a service characteristic's descriptor.
        /// </summary>
        /// <param name="descriptorUuid">The descriptor UUID.</param>
        /// <param name="maxDataLength">The maximum length of the descriptor in bytes.</param>
        /// <param name="data">The values.</param>
        public void SetupAddCharacteristicDescriptor(BtUuid descriptorUuid, int maxDataLength, byte[] data)
        {
            methodSetupAddCharDesc(descriptorUuid, maxDataLength, data);
        }

        /// <summary>
        /// Assigns a pipe to the pipe store with pinned pipe numbers.
        /// </summary>
        /// Pipes are assigned in sequent order for each pipe type call (i.e. call to SetupAssignPipe for PipeType.TxSingle will assign a single pipe where the previously assigned PipeType.TxSingle was assigned). Only DiscoverPipes should be issued before all necessary pipes are setup. After DiscoverPipes have been issued, all pipe setup commands will be discarded.
        /// <param name="pipeType">The pipe type to assign.</param>
        /// <returns>The pipe number the pipe was assigned.</returns>
        public int SetupAssignPipe(PipeType pipeType)
        {
            int pipeTypeValue = (int)pipeType;
            int pipeNumber = methodSetupAssignPipe(pipeTypeValue);
            return pipeNumber;
        }

        /// <summary>
        /// Discovers the pipes. Remote pipes are opened.
        /// </summary>
        /// This method will enable all remote pipes that has been setup locally. Also, any data in remote pipes will be invalidated/removed.
        /// <returns>True if initiated, otherwise false.</returns>
        public bool DiscoverPipes()
        {
            bool retval = methodDiscoverPipes();
            return retval;
        }
        #endregion

        #region RemoteDatabaseHandling

        /// <summary>
        /// Discovers the services.
        /// </summary>
        /// If only a certain type of service is required, refer to DiscoverAllPrimaryServices and DiscoverPrimaryServicesByUuid.
        /// <returns>Collection of discovery statuses for all found services.</returns>
        public Collection<AttributeEntry> DiscoverServices()
        {
            PythonDictionary attributeList;
            try
            {
                attributeList = methodDiscoverServices();
            }
            catch (Exception e)
            {
                // Rethrowing with "throw e" resets the stack trace to this point.
                throw e;
            }

            Collection<AttributeEntry> serviceAttribs = new Collection<AttributeEntry>();

            foreach (KeyValuePair<object, object> pair in attributeList)
            {
                // Handles come back from Python as int keys; a non-int key throws outside the
                // per-entry try and aborts the whole call.
                var handle = (int)pair.Key;
                try
                {
                    var attributeTuple = pair.Value as PythonDictionary;
                    BtUuid uuid = ParseUuid(attributeTuple);
                    byte[] data = ParseData(attributeTuple);
                    AttributeEntry serviceAttribute = new AttributeEntry(handle, uuid, data);
                    serviceAttribs.Add(serviceAttribute);
                }
                catch (Exception e)
                {
                    // A malformed entry is traced and skipped, so the result can hold fewer
                    // entries than the Python side returned.
                    Trace.WriteLine(e.ToString());
                }
            }
            return serviceAttribs;
        }

        private byte[] ParseData(PythonDictionary attributeEntry)
        {
            List data;
            try
            {
                // A missing "DATA" key yields an empty array rather than an error.
                data = (IronPython.Runtime.PythonList)attributeEntry["DATA"];
            }
            catch (System.Collections.Generic.KeyNotFoundException)
            {
                data = new List();
            }
            byte[] dataBytes = convertPythonListToByteArray(data);
            return dataBytes;
        }

        private BtUuid ParseUuid(PythonDictionary attributeEntry)
        {
            BtUuid uuid;
            // UUID is an int (16 bit) or a long (128 bit), handle up to the correct type
            object uuidObj = attributeEntry["UUID"];
            // Only an exact Int32 takes the short path; any other type, including BigInteger, is
            // formatted as a 128-bit hex string.
            if (uuidObj.GetType() == typeof(int))
            {
                // shortend UUID value
                int uuidValue = (int)uuidObj;
                // Keeps only the low 16 bits; for example 0x12345 becomes 0x2345.
                ushort shortUuid = (ushort)uuidValue;
                uuid = new BtUuid(shortUuid);
            }
            else
            {
                // long uuid
                // need hex string representing the bytes, MSB first; a set top bit gives a leading 0 too many
                string uuidString = string.Format("{0:X32}", uuidObj);
                uuidString = uuidString.Substring(uuidString.Length - 32);
                uuid = new BtUuid(uuidString);
            }
            return uuid;
        }

        /// <summary>
        /// Opens the remote pipe at the specified pipe number for reception and consecutive data indications.
        /// </summary>
        /// <param name="pipeNumber">The pipe number.</param>
        public void OpenRemotePipe(int pipeNumber)
        {
            methodOpenRemotePipe(pipeNumber);
        }

        /// <summary>
        /// Closes the remote pipe at the specified pipe number.
        /// </summary>
        /// Indications from the pipe will no longer be reported and requests will be rejected.
        /// <param name="pipeNumber">The pipe number.</param>
        public void CloseRemotePipe(int pipeNumber)
        {
            methodCloseRemotePipe(pipeNumber);
        }

        /// <summary>
        /// Opens all remote pipes for reception and consecutive data indications.
        /// </summary>
        /// <returns>List of opened pipes.</returns>
        public IEnumerable<int> OpenAllRemotePipes()
        {
            List<int> openList = new List<int>();
            List openedPipes = methodOpenAllRemotePipes();
            // Each element must unbox to int; another numeric type throws InvalidCastException.
            foreach(int openPipe in openedPipes)
            {
                openList.Add(openPipe);
            }
            return openList;
        }

        /// <summary>
        /// Gets the remote characteristic properties of a specified pipe.
        /// </summary>
        /// <param name="pipeNumber">The pipe number.</param>
        /// <returns>CharacteristicProperties value</returns>
        public CharacteristicProperties GetCharacteristicProperties(int pipeNumber)
        {
            var pipePropertyValue = methodGetCharacteristicProperties(pipeNumber);
            // The returned bits are cast straight to the enum with no validation.
            CharacteristicProperties pipeProperty = (CharacteristicProperties)pipePropertyValue;
            return pipeProperty;
        }
        #endregion

        #region SendingReceivingData

        /// <summary>
        /// Sends data to the remote pipe defined at the specified pipe number.
        /// </summary>
        /// The MP_DataProceeded event indicates which pipe that was last completely sent.
        /// <param name="pipeNumber">Set of data to be transferred for remote pipe.</param>
        /// <param name="data">Array of bytes to be send.</param>
        /// <returns>True if reception is initiated successfully, otherwise false.</returns>
        public bool SendData(int pipeNumber, byte[] data)
        {
            bool retval = methodSendData(pipeNumber, data);
            return retval;
        }

        /// <summary>
        /// Notify peer of new data by sending a data indication. Also, performs the corresponding local data request if client configuration flag is set.
        /// </summary>
        /// <param name="pipeNumber">pipe to set data on.</param>
        /// <param name="data">data to set on the pipe.</param>
        public void SetLocalData(int pipeNumber, byte[] data)
        {
            methodSetLocalData(pipeNumber, data);
        }

        /// <summary>
        /// Gets the data on the specified pipe number.
        /// </summary>
        /// <param name="pipeNumber">Pipe to receive from.</param>
        /// <returns>Array of bytes received.</returns>
        public byte[] RequestData(int pipeNumber)
        {
            List requestData = methodRequestData(pipeNumber);
            byte[] dataBytes = convertPythonListToByteArray(requestData);
            return dataBytes;
        }

        /// <summary>
        /// Attempts to read a long data request sequence on the specified pipe.
        /// </summary>
        /// Will fail if pipe data is not larger than ATT_MTU - 1.
        /// <param name="pipeNumber">Pipe to receive from.</param>
        /// <returns>Array of bytes received.</returns>
        public byte[] RequestLongData(int pipeNumber)
        {
            List requestLongData = methodRequestLongData(pipeNumber);
            byte[] dataBytes = convertPythonListToByteArray(requestLongData);
            return dataBytes;
        }

        /// <summary>
        /// Converts the python list to a byte array.
        /// </summary>
        /// When using the IronPython host, a python list cannot be converted to an array automatically. Hence the need for a manual conversion.
        /// <returns>Converted byte array object.</returns>
        private byte[] convertPythonListToByteArray(List listToConvert)
        {
            List<byte> byteCollection = new List<byte>();
            // A null list gives an empty array, not null, so callers always get an array.
            if (listToConvert == null)
            {
                return byteCollection.ToArray();
            }
            // Same truncation as the event path: only the low 8 bits of each int are kept.
            foreach (int b in listToConvert)
            {
                byteCollection.Add((byte)b);
            }
            var convertedArray = byteCollection.ToArray();
            return convertedArray;
        }

        /// <summary>
        /// Acknowledges the last transferred data on the specified pipe number.
        /// </summary>
        /// This method is used when responding to a pipe data request. Will abort pending data requests if a previously sent data request is still active.
        /// <param name="pipeNumber">pipe number.</param>
        public void SendDataAck(int pipeNumber)
        {
            methodSendDataAck(pipeNumber);
        }

        /// <summary>
        /// Reject data indications on the specified pipe.
        /// </summary>
        /// The error code must reside within the legal Bluetooth error codes, otherwise the command will be discarded. Client configuration flag must be disabled for this function to work as intended.
        /// <param name="pipeNumber">pipe number.</param>
        /// <param name="errorCode">Error code to respond with.</param>
        public void SendDataNack(int pipeNumber, int errorCode)
        {
            methodSendDataNack(pipeNumber, errorCode);
        }

        /// <summary>
        /// Sends a connection update response.
        /// </summary>
        public void SendConnectionUpdateResponse(int identifier, ConnectionUpdateResponse response)
        {
            methodSendConnectionUpdateResponse(identifier, (int)response);
        }
        #endregion

        #region BondingSupport
        /// <summary>
        /// Deletes the bond information.
        /// </summary>
        /// This will break any current bond information the upper tester currently has stored.
        public void DeleteBondInformation()
        {
            methodDeleteBondInfo();
        }

        /// <summary>
        /// Gets the bond information.
        /// </summary>
        /// Can be used to store bond information, to easily restore the upper testers state back once the session is ended using RestoreBondInformation.
        /// <returns>Bond information string.</returns>
        public string GetBondInformation()
        {
            var bondInformation = methodGetBondInfo();
            return bondInformation;
        }

        /// <summary>
        /// Restores the bond information.
        /// </summary>
        /// This method may be used to pre-insert key values to be uses in bonding, this may be used to store bond information during a test session to restore the upper testers bonding keys back to its original state after the session has ended.
        /// <param name="bondInformation">Information for bonding setup (and depending on key distribution flags read back from LE slave).</param>
        public void RestoreBondInformation(string bondInformation)
        {
            methodRestoreBondInfo(bondInformation);
        }
        #endregion

        #region LoggingFunctionality
        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <returns>Path to the log file or empty if the master emulator is not verbose about its state (default).</returns>
        public string GetLogFilePath()
        {
            return methodGetLogFilePath();
        }
        #endregion

        /// <summary>
        /// Read RSSI.
        /// </summary>
        /// <returns>Integer value with RSSI reading.</returns>
        public int ReadRssi()
        {
            var rssi = methodReadRssi();
            return rssi;
        }

        /// <summary>
        /// Called when [string writer log written].
        /// </summary>
        /// A TextWriter event triggered function to invoke LogMessageEvents.
        /// <param name="sender">The text writer sending the log event (ignored).</param>
        /// <param name="e">The <see cref="ValueEventArgs{T}"/> instance containing the event data.</param>
        private void OnStringWriterLogWritten(object sender, ValueEventArgs<string> e)
        {
            // The null check comes first, so with no subscriber the line is dropped before it is
            // trimmed.
            if (logMessageEventHandler != null)
            {
                var logLine = e.Value;
      
                // strip new lines etc, to avoid sending an empty lines
                string logLineStrip = logLine.Trim();
                // Whitespace-only writes, such as the bare newline a print emits, are dropped;
                // non-empty lines are forwarded untrimmed.
                if (logLineStrip.Length == 0)
                    return;
                // ok, send line
                this.logMessageEventHandler(this, new ValueEventArgs<string>(e.Value));
            }
        }

        /// <summary>
        /// Invokes the LogMessageEvent.
        /// </summary>
        /// Some log messages are linked to this event.
        /// <param name="message">The message.</param>
        private void LogMessageEventHandler(string message)
        {
            // The handler field is read twice without a local copy, so an unsubscribe on another
            // thread between the check and the call can cause a NullReferenceException. The same
            // applies to the other invokers below.
            if (logMessageEventHandler != null)
            {
                this.logMessageEventHandler(this, new ValueEventArgs<string>(message));
            }
        }

        /// <summary>
        /// Invokes the DataReceivedEvent.
        /// </summary>
        /// When data is received on the local pipes from a remote device, this gets triggered.
        /// <param name="pipeNumber">The pipe number for the data received.</param>
        /// <param name="data">The data received.</param>
        private void DataReceivedEventHandler(int pipeNumber, List data)
        {
            if (pipeDataReceivedEventHandler != null)
            {
                var convertedData = new List<byte>();
                // Each element must be a Python int; the byte cast keeps only the low 8 bits, so
                // 256 becomes 0.
                foreach (int b in data)
                {
                    convertedData.Add((byte)b);
                }
                var byteData = convertedData.ToArray();
                pipeDataReceivedEventHandler(this, new PipeDataEventArgs(pipeNumber, byteData));
            }
        }

        /// <summary>
        /// Invokes the DataRequestedEvent
        /// </summary>
        /// On event from masteremulator on value reads, we ask the engine
        /// to return the associated value. As this will be a byte array with the applicable data, we forward
        /// this to the event handler. The eventhandler will either return the requested data, or reject the request with an error code. Original byte[] is then parsed and returned
        /// <param name="pipeNumber">The pipe number that data has been requested.</param>
        /// <param name="data">The data request tag.</param>
        private PythonTuple DataRequestedEventHandler(int pipeNumber, List data)
        {
            PythonTuple retVal;
            if (dataRequestedEventHandler != null)
            {
                var dataBytes = new byte[data.Count];
                for (var i = 0; i < data.Count; i++)
                {
                    // Double cast: first unbox the Python int, then truncate to a byte.
                    dataBytes[i] = (byte)(int)data[i];
                }

                DataRequestedEventArgs dataRequestedArgs = new DataRequestedEventArgs(pipeNumber, dataBytes);

                dataRequestedEventHandler(this, dataRequestedArgs);
                // A rejection with no error code is refused here, so the Python side never
                // receives a reject that reads as success; the exception propagates back into the
                // Python call that raised DataRequestedEvent.
                if ((dataRequestedArgs.RejectDataRequest == true) && (dataRequestedArgs.ErrorCode == PipeErrorCode.None))
                {
                    throw new ArgumentException("ErrorCode must be set when DataRequested has been rejected.");
                }
                
                // PipeData is checked even when the request is rejected, so a rejecting handler
                // must still leave PipeData non-null.
                if (dataRequestedArgs.PipeData == null)
                {
                    throw new ArgumentException("Error. PipeData is null.");
                }
                
                var returnedData = new PythonTuple(dataRequestedArgs.PipeData);
                // The tuple sent back to Python is (data tuple, error code as int); the Python
                // side reads both items by position.
                retVal = new PythonTuple(new object[] { returnedData, (int)dataRequestedArgs.ErrorCode });
            }
            else
            {
                // With no subscriber, the request tag is echoed back with PipeErrorCode.None as the
                // error, so the read completes with the tag bytes as its data.
                var returnedData = new PythonTuple(data);
                var returnedErrorCode = (int)PipeErrorCode.None;
                retVal = new PythonTuple(new object[] { returnedData, returnedErrorCode });
            }
            return retVal;
        }

        /// <summary>
        /// Invokes the ConnectedEvent.
        /// </summary>
        /// Once the device is physically connected over the air, this event is triggered. This may be independent of bonding taking place.
        private void ConnectedEventHandler()
        {
            if (connectedEventHandler != null)
            {
                connectedEventHandler(this, new EventArgs());
            }
        }

        /// <summary>
        /// Invokes the DisconnectedEvent.
        /// </summary>
        /// Once the device is physically disconnected over the air, this event is triggered.
        /// <param name="reason">The reason.</param>
        private void DisconnectedEventHandler(int reason)
        {
            if (disconnectedEventHandler != null)
            {
                // Any int value is cast to DisconnectReason, including values the enum does not
                // define.
                disconnectedEventHandler(this, new ValueEventArgs<DisconnectReason>((DisconnectReason)reason));
            }
        }

        /// <summary>
        /// Invokes the DeviceDiscovered event.
        /// </summary>
        /// When a device is discovered, through DiscoverDevices or DeviceDiscovery, this event is triggered once per device discovered.
        /// <param name="deviceAddressInfoTuple">The device address info python dictonary, containing</param>
        private void DeviceDiscoveredEventHandler(PythonTuple deviceAddressInfoTuple)
        {
            if (deviceDiscoveredEventHandler != null)
            {
                // convert tuple to a 1-item keyValue pair as it is expected by the parser
                object key = deviceAddressInfoTuple[0];
                object value = deviceAddressInfoTuple[1];
                KeyValuePair<object,object> parseKeyValuePair = new KeyValuePair<object,object>(key,value);
                BtDevice foundDevice = ParseDeviceInfo(parseKeyValuePair);
                ValueEventArgs<BtDevice> eventValue = new ValueEventArgs<BtDevice>(foundDevice);
                deviceDiscoveredEventHandler(this, eventValue);
            }
        }

        /// <summary>
        /// Invokes the PipeError event.
        /// </summary>
        /// Triggered when a pipe error occurs and not handled by the emulator itself.
        /// <param name="pipeNumber">The pipe number that causes the error.</param>
        /// <param name="errorType">The error type.</param>
        private void PipeErrorEventHandler(int pipeNumber, int errorType)
        {
            if (pipeErrorEventHandler != null)
            {
                // Any int value is cast to PipeErrorCode, including values the enum does not
                // define.
                pipeErrorEventHandler(this, new PipeErrorEventArgs(pipeNumber, (PipeErrorCode)errorType));
            }
        }

        /// <summary>
        /// Invokes the ConnectionUpdateRequest event.
        /// </summary>
        /// Triggered when a slave requested connection parameters from the peer device (upper tester).
        /// <param name="parameters">The connection parameters.</param>
        private void connectionUpdateRequestEventHandler(PythonTuple parameters)
        {
            if (connectionUpdateRequestHandler != null)
            {
                // The tuple order is identifier, interval min, interval max, latency, timeout; the
                // casts throw InvalidCastException if Python sends a different numeric type, such
                // as an int where a float is expected.
                int identifier = (int)parameters[0];
                double connectionIntervalMin = (double)parameters[1];
                double connectionIntervalMax = (double)parameters[2];
                int slaveLatency = (int)parameters[3];
                double supervisionTimeout = (double)parameters[4];
                // The identifier must be handed back to SendConnectionUpdateResponse so the reply
                // matches this request.
                connectionUpdateRequestHandler(this, new ConnectionUpdateRequestEventArgs(identifier, connectionIntervalMin, connectionIntervalMax, slaveLatency, supervisionTimeout));
            }
        }

        /// <summary>
        /// Invokes the SecurityRequestEventHandler
        /// </summary>
        /// <param name="isBondingRequested">Bonding enabled by security parameters received from slave.</param>
        /// <param name="isMitmRequested">MITM enabled by security parameters received from slave.</param>
        private void SecurityRequestEventHandler(bool isBondingRequested, bool isMitmRequested)
        {
            if (securityRequestEventHandler != null)
            {
                securityRequestEventHandler(this, new SecurityRequestEventArgs(isBondingRequested, isMitmRequested));
            }
        }

        /// <summary>
        /// Invokes the PasskeyRequestEventHandler
        /// </summary>
        /// Handling is done in the C# layer at this point, so to avoid making the value setting available as well from IronPython host.
        /// <param name="keyParameter">Empty uint parameter.</param>
        private void PasskeyRequestEventHandler(PythonDictionary keyParameter)
        {
            if (passkeyRequestEventHandler == null)
            {
                // With no subscriber the dictionary is left empty, so the Python side sees neither
                // a key nor a reject.
                return;
            }
            PasskeyRequestEventArgs args = new PasskeyRequestEventArgs();
            passkeyRequestEventHandler(this, args);
            if(args.RejectKeyRequest)
            {
                keyParameter.Add(new KeyValuePair<object,object>("reject",true));
            }
            // "key" is added even on reject, so the dictionary then holds both "reject" and "key"
            // entries.
            keyParameter.Add(new KeyValuePair<object,object>("key",args.Passkey));
        }

        /// <summary>
        /// Invokes the OobKeyRequestEventHandler
        /// </summary>
        /// Handling is done in the C# layer at this point, so to avoid making the value setting available as well from IronPython host.
        /// <param name="keyParameter">Byte array parameter.</param>
        private void OobKeyRequestEventHandler(PythonDictionary keyParameter)
        {
            if (oobKeyRequestEventHandler == null)
            {
                return;
            }

            OobKeyRequestEventArgs args = new OobKeyRequestEventArgs();
            oobKeyRequestEventHandler(this, args);
            if (args.RejectKeyRequest)
            {
                keyParameter.Add(new KeyValuePair<object, object>("reject", true));
            }
            byte[] oobKeyValue = args.OobKey;
            // As with the passkey, the key is added on reject too; a null OobKey is passed through
            // unchanged.
            keyParameter.Add(new KeyValuePair<object, object>("key", oobKeyValue));
        }

        /// <summary>
        /// Invokes the DisplayPasskeyEventHandler
        /// </summary>
        /// <param name="passkey">Passkey for display, in range 0-999999.</param>
        private void DisplayPasskeyEventHandler(int passkey)
        {
            if (displayPasskeyEventHandler != null)
            {
                displayPasskeyEventHandler(this, new ValueEventArgs<int>(passkey));
            }
        }
    }
}
