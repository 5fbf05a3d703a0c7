using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using FlashProg;
using IronPython.Hosting;
using IronPython.Runtime;
using masteremulator;
using Microsoft.Scripting.Hosting;
using Ulpbt;
using UlpbtUtils;

namespace LEControlPanel
{
    /// <summary>
    /// The program's main window: discovery, services and log views, and a menu that opens the
    /// dialogs. It drives one MasterAPI: advertising reports come from its HCI driver, the rest
    /// through GattResponse, all off the UI thread. The dialogs' script commands run in a Python
    /// scope whose names are the engine's methods.
    /// </summary>
    public class MainForm : Form
    {
        private MenuStrip msMain;
        private TreeView tvDiscovery;
        private DataGridView dgDiscovery;
        private TreeView tvServices;
        private DataGridView dgLog;

        private ScanTreeViewController scanTree;
        private ScanGridViewController scanGrid;
        private ServicesTreeViewController services;
        private LogGridViewController log;

        private frmLEControlOptionsTabs optionsForm;
        private frmUuidBases uuidBasesForm;

        private ScriptEngine engine;
        private ScriptScope scope;

        private readonly MasterAPI api = new MasterAPI();
        private Hci hci;
        private frmLEControlOptionsTabs.LEControlPanelOptions options;
        private IScanViewController scan;
        private List<WbDeviceAddress> bondedDevices = new List<WbDeviceAddress>();
        private List<GattServiceGroup> discoveredServices = new List<GattServiceGroup>();
        private string openSerial;
        private readonly bool showAdvertiserControls;

        public MainForm(CommandlineArgumentParser parser)
        {
            showAdvertiserControls = parser.ShowAdvertiserControls;
            InitializeComponent();

            // The services and log controllers start Forms timers, so all four are made here on
            // the UI thread.
            scanTree = new ScanTreeViewController(tvDiscovery);
            scanGrid = new ScanGridViewController(dgDiscovery);
            services = new ServicesTreeViewController(tvServices);
            log = new LogGridViewController(dgLog);

            engine = Python.CreateEngine();
            scope = engine.CreateScope();
            foreach (MethodInfo method in typeof(MasterAPI).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Where(m => !m.IsSpecialName))
            {
                scope.SetVariable(method.Name, engine.Operations.GetMember<object>(api, method.Name));
            }
            hci = new Hci(api.Driver);
            api.Driver.HciEvent += OnHciEvent;
            GattResponse.GattResponseEvent += OnGattResponse;
            GattResponse.PasskeyRequestEvent += OnPasskeyRequest;
            GattResponse.OobKeyRequestEvent += OnOobKeyRequest;

            // OK calls OptionsHaveChanged without a null check, so it is handled before the form
            // can be shown; the options are applied once here as well.
            optionsForm = new frmLEControlOptionsTabs(parser);
            optionsForm.OptionsHaveChanged += ApplyOptions;
            ApplyOptions();

            // The UUID bases dialog hides on close, so one instance is kept.
            uuidBasesForm = new frmUuidBases();
        }

        private void InitializeComponent()
        {
            msMain = new MenuStrip();
            tvDiscovery = new TreeView();
            dgDiscovery = new DataGridView();
            tvServices = new TreeView();
            dgLog = new DataGridView();

            // GetSelectedDevice reads SelectedRows[0], so a click selects the whole row.
            dgDiscovery.Dock = DockStyle.Fill;
            dgDiscovery.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgDiscovery.MultiSelect = false;
            dgDiscovery.ReadOnly = true;
            dgDiscovery.AllowUserToAddRows = false;
            tvDiscovery.Dock = DockStyle.Fill;
            tvServices.Dock = DockStyle.Fill;
            // LogGridViewController fills column 0 of a virtual grid.
            dgLog.Dock = DockStyle.Fill;
            dgLog.Columns.Add("Log", "Log");

            GroupBox gbDiscovery = new GroupBox() { Text = "Discovery", Dock = DockStyle.Fill };
            gbDiscovery.Controls.Add(tvDiscovery);
            gbDiscovery.Controls.Add(dgDiscovery);
            GroupBox gbServices = new GroupBox() { Text = "Services", Dock = DockStyle.Fill };
            gbServices.Controls.Add(tvServices);
            GroupBox gbLog = new GroupBox() { Text = "Log", Dock = DockStyle.Fill };
            gbLog.Controls.Add(dgLog);

            SplitContainer scViews = new SplitContainer() { Dock = DockStyle.Fill };
            scViews.Panel1.Controls.Add(gbDiscovery);
            scViews.Panel2.Controls.Add(gbServices);
            SplitContainer scMain = new SplitContainer() { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal };
            scMain.Panel1.Controls.Add(scViews);
            scMain.Panel2.Controls.Add(gbLog);

            ToolStripMenuItem miSettings = new ToolStripMenuItem("Settings");
            miSettings.DropDownItems.Add("Options...", null, (s, e) => optionsForm.ShowDialog(this));
            // Not modal: Mono enables the forms a modal dialog disabled only when it closes, and
            // this one only hides.
            miSettings.DropDownItems.Add("UUID bases...", null, (s, e) => uuidBasesForm.Show(this));
            miSettings.DropDownItems.Add("UUID definitions...", null, OnUuidDefinitions);
            ToolStripMenuItem miDevice = new ToolStripMenuItem("Device");
            miDevice.DropDownItems.Add("Open...", null, OnOpen);
            miDevice.DropDownItems.Add("Close", null, (s, e) => Run(() => { api.Close(); openSerial = null; }));
            ToolStripMenuItem miDiscovery = new ToolStripMenuItem("Discovery");
            miDiscovery.DropDownItems.Add("Start", null, OnStartDiscovery);
            miDiscovery.DropDownItems.Add("Stop", null, (s, e) => Run(() => api.StopDeviceDiscovery()));
            ToolStripMenuItem miConnection = new ToolStripMenuItem("Connection");
            miConnection.DropDownItems.Add("Connect", null, OnConnect);
            miConnection.DropDownItems.Add("Disconnect", null, (s, e) => Run(() => api.Disconnect()));
            miConnection.DropDownItems.Add("Discover services", null, (s, e) => { services.ClearNodes(); Run(() => api.DiscoverServices()); });
            miConnection.DropDownItems.Add("Enable notifications", null, OnEnableNotifications);
            miConnection.DropDownItems.Add("Bond", null, OnBond);
            miConnection.DropDownItems.Add("Update channel map...", null, OnChannelMap);
            miConnection.DropDownItems.Add("Update connection parameters...", null, OnConnectionUpdate);
            ToolStripMenuItem miTools = new ToolStripMenuItem("Tools");
            miTools.DropDownItems.Add("Flash programming...", null, OnFlashProgramming);
            msMain.Items.AddRange(new ToolStripItem[] { miSettings, miDevice, miDiscovery, miConnection, miTools });
            if (showAdvertiserControls)
            {
                ToolStripMenuItem miAdvertising = new ToolStripMenuItem("Advertising");
                miAdvertising.DropDownItems.Add("Start", null, OnStartAdvertising);
                miAdvertising.DropDownItems.Add("Stop", null, (s, e) => Run(() => hci.HciWriteAdvertiseMode(false)));
                msMain.Items.Add(miAdvertising);
            }
            msMain.Renderer = new MenuRenderer();

            Controls.Add(scMain);
            Controls.Add(msMain);
            MainMenuStrip = msMain;
            Text = "LE Control Panel";
            ClientSize = new System.Drawing.Size(900, 600);
            scMain.SplitterDistance = 400;
            scViews.SplitterDistance = 450;
        }

        /// <summary>
        /// Shows the discovery view the options name and sets the engine's log level; the other
        /// options are read where they are used.
        /// </summary>
        private void ApplyOptions()
        {
            options = optionsForm.LEOptions;
            tvDiscovery.Visible = options.DiscoveryViewType == DiscoveryViewType.TreeView;
            dgDiscovery.Visible = options.DiscoveryViewType == DiscoveryViewType.TableView;
            scan = options.DiscoveryViewType == DiscoveryViewType.TreeView ? scanTree : scanGrid;
            Debugging.LogLevel = options.LogLevel;
            api.SetLogLevel((int)options.LogLevel);
        }

        protected override void Dispose(bool disposing)
        {
            GattResponse.GattResponseEvent -= OnGattResponse;
            GattResponse.PasskeyRequestEvent -= OnPasskeyRequest;
            GattResponse.OobKeyRequestEvent -= OnOobKeyRequest;
            api.Driver.HciEvent -= OnHciEvent;
            api.Close();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs an engine call on a pool thread, one at a time, so that the window keeps answering
        /// while it waits (a connection, the peer's database). A failure is shown in the log.
        /// </summary>
        private void Run(Action action)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    lock (api)
                    {
                        action();
                    }
                }
                catch (Exception ex)
                {
                    Post(() => log.AddToGridView(ex.Message));
                }
            });
        }

        private void Post(Action action)
        {
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(action);
            }
        }

        /// <summary>
        /// A small modal prompt: a drop-down list of the items, or a text box when there are none.
        /// </summary>
        /// <returns>The chosen item or the typed text; null on Cancel.</returns>
        private object Prompt(string title, object[] items)
        {
            using (Form prompt = new Form() { Text = title, FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, ClientSize = new System.Drawing.Size(320, 70), MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false })
            {
                ComboBox list = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new System.Drawing.Rectangle(10, 10, 300, 24) };
                TextBox text = new TextBox() { Bounds = list.Bounds };
                Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Bounds = new System.Drawing.Rectangle(150, 40, 75, 24) };
                Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new System.Drawing.Rectangle(235, 40, 75, 24) };
                list.Items.AddRange(items ?? new object[0]);
                if (list.Items.Count > 0)
                {
                    list.SelectedIndex = 0;
                }
                prompt.Controls.AddRange(new Control[] { items == null ? text : list, ok, cancel });
                prompt.AcceptButton = ok;
                prompt.CancelButton = cancel;
                if (prompt.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
                return items == null ? text.Text : list.SelectedItem;
            }
        }

        /// <summary>
        /// Opens a device from a list at the options' baud rate: KnownPorts lists the J-Link
        /// devices, AllPorts every serial port; the engine opens a J-Link device by its serial
        /// number.
        /// </summary>
        private void OnOpen(object sender, EventArgs e)
        {
            List<HciDevice> devices = api.Driver.GetDevices();
            object[] items = options.SerialPortFilter == SerialPortFilterEnum.KnownPorts ? devices.ToArray() : HciH4Driver.GetAvailableComPorts().ToArray();
            object item = Prompt("Open device", items);
            if (item == null)
            {
                return;
            }
            HciDevice device = item as HciDevice ?? devices.Find(d => d.Identifier == (string)item);
            if (device == null)
            {
                MessageBox.Show(this, string.Format("No J-Link device on {0}.", item), Text);
                return;
            }
            Run(() =>
            {
                api.SetSerialPortBaudRate(options.Baudrate);
                api.Open(device.Description);
                openSerial = device.Description;
            });
        }

        private void OnStartDiscovery(object sender, EventArgs e)
        {
            scan.Clear();
            PythonDictionary scanParameters = new PythonDictionary();
            scanParameters["scanType"] = (int)(options.ScanType ? hci_coder.btle_scan_types_t.BTLE_SCAN_TYPE_ACTIVE : hci_coder.btle_scan_types_t.BTLE_SCAN_TYPE_PASSIVE);
            scanParameters["scanInterval"] = options.ScanInterval;
            scanParameters["scanWindow"] = options.ScanWindow;
            Run(() => api.StartDeviceDiscovery(scanParameters));
        }

        /// <summary>
        /// Connects to the device selected in the discovery view with the options' connection
        /// parameters and own address type; the engine takes up the link when it comes.
        /// </summary>
        private void OnConnect(object sender, EventArgs e)
        {
            WbDeviceAddress address;
            string addressType, advType, bonded;
            scan.GetSelectedDevice(out address, out addressType, out advType, out bonded);
            if (address == null)
            {
                MessageBox.Show(this, "Select a device in the discovery view.", Text);
                return;
            }
            frmLEControlOptionsTabs.LEControlPanelOptions o = options;
            Run(() =>
            {
                api.StopDeviceDiscovery();
                SetOwnAddress(o);
                hci.HciCreateLLConnection((ushort)(o.ConnectionScanInterval / 0.625), (ushort)(o.ConnectionScanWindow / 0.625), 0,
                    (byte)(addressType == "Random" ? 1 : 0), address, o.OwnAddressType,
                    (ushort)(o.ConnectionInterval / 1.25), (ushort)(o.ConnectionInterval / 1.25), (ushort)o.ConnectionSlaveLatency,
                    (ushort)(o.ConnectionSupervisionTimeout / 10), 0, 0, 0);
                if (!SpinWait.SpinUntil(api.IsConnected, 5000))
                {
                    hci.HciStopLLConnectionCreation();
                    throw new TimeoutException(string.Format("No connection to {0}.", address));
                }
            });
        }

        /// <summary>
        /// A random own address is the options' private address.
        /// </summary>
        private void SetOwnAddress(frmLEControlOptionsTabs.LEControlPanelOptions o)
        {
            if (o.OwnAddressType == (byte)hci_coder.btle_address_type_t.RANDOM)
            {
                hci.HciSetPrivateDeviceAddress(WbDeviceAddress.CreateAddress(o.OwnPrivateAddress));
            }
        }

        /// <summary>
        /// Opens a remote pipe (store 1, type Rx 2) to the characteristic selected in the services view, which
        /// writes its CCCD, so that its notifications update the view.
        /// </summary>
        private void OnEnableNotifications(object sender, EventArgs e)
        {
            string key = tvServices.SelectedNode == null ? null : tvServices.SelectedNode.Name;
            var selected = (from s in discoveredServices
                            from c in s.GetCharacteristicGroups()
                            where c.Handle.ToString() == key
                            select new { Service = s, Characteristic = c }).FirstOrDefault();
            if (selected == null)
            {
                MessageBox.Show(this, "Select a characteristic in the services view.", Text);
                return;
            }
            Run(() =>
            {
                api.SetupAddService(selected.Service.ServiceGroupUuid, 1);
                api.SetupAddCharacteristicDefinition(selected.Characteristic.CharacteristicUuid, 20, new byte[0]);
                int pipe = api.SetupAssignPipe(2);
                api.DiscoverPipes();
                api.OpenRemotePipe(pipe);
            });
        }

        /// <summary>
        /// Bonds with the options' IO capabilities and OOB setting; MITM protection is asked for
        /// unless neither gives it.
        /// </summary>
        private void OnBond(object sender, EventArgs e)
        {
            PythonDictionary securityParameters = new PythonDictionary();
            securityParameters["IO"] = (int)options.IoCapabilities;
            securityParameters["OOB"] = options.OobKeyPresent ? 1 : 0;
            securityParameters["MITM"] = options.OobKeyPresent || options.IoCapabilities != IoCapabilitiesEnum.NoInputNoOutput ? 1 : 0;
            securityParameters["BondingFlags"] = 1;
            securityParameters["minEncKeySize"] = 7;
            securityParameters["maxEncKeySize"] = 16;
            Run(() => api.Bond(securityParameters));
        }

        /// <summary>
        /// Advertises with the options' advertising and own address values.
        /// </summary>
        private void OnStartAdvertising(object sender, EventArgs e)
        {
            frmLEControlOptionsTabs.LEControlPanelOptions o = options;
            Run(() =>
            {
                SetOwnAddress(o);
                hci.HciSetAdvertiseParameters((int)o.AdvertisingInterval, o.AdvertisingType, o.OwnAddressType, null, 0, o.AdvertisingChannels, 0);
                hci.HciWriteAdvertiseMode(true);
            });
        }

        /// <summary>
        /// Asks the user for the passkey on the UI thread; -1 when none is given.
        /// </summary>
        private int OnPasskeyRequest()
        {
            return (int)Invoke(new Func<int>(() =>
            {
                int passkey;
                return int.TryParse(Prompt("Passkey", null) as string, out passkey) ? passkey : -1;
            }));
        }

        /// <summary>
        /// Asks the user for the OOB key on the UI thread: 32 hex digits, least significant octet first as
        /// SmpCentral takes it; null when none is given.
        /// </summary>
        private byte[] OnOobKeyRequest()
        {
            return (byte[])Invoke(new Func<byte[]>(() =>
            {
                string text = Prompt("OOB key", null) as string;
                try
                {
                    byte[] key = PackUnpack.ConvertHexStringToByteArray(text ?? "");
                    return key.Length == 16 ? key : null;
                }
                catch (FormatException)
                {
                    return null;
                }
            }));
        }

        private void OnHciEvent(object sender, bool interruptTriggered, byte[] packet, HciEvent hciEvent, HciDataPacket dataPacket)
        {
            HciAdvPacketReportEvent report = hciEvent as HciAdvPacketReportEvent;
            if (report != null)
            {
                Post(() => scan.AddAdvertisingReport(report, bondedDevices));
            }
        }

        private void OnGattResponse(object data, GattResponse.ResponseCategory category)
        {
            Post(() =>
            {
                switch (category)
                {
                    case GattResponse.ResponseCategory.LogMessage:
                        log.AddToGridView((string)data);
                        break;
                    case GattResponse.ResponseCategory.ServiceDiscoveryResponse:
                        discoveredServices = (List<GattServiceGroup>)data;
                        GattUtils.TreeViewProcessGattServices(discoveredServices, tvServices);
                        break;
                    case GattResponse.ResponseCategory.AttributeUpdateNotification:
                        services.UpdateAttributeNode(((GattAttribute)data).Handle.ToString(), (GattAttribute)data);
                        break;
                    case GattResponse.ResponseCategory.BondingCompleteResponse:
                        bondedDevices.Add((WbDeviceAddress)data);
                        scan.MarkBondedDevices(bondedDevices);
                        break;
                    case GattResponse.ResponseCategory.BondedDevicesResponse:
                        bondedDevices = (List<WbDeviceAddress>)data;
                        scan.MarkBondedDevices(bondedDevices);
                        break;
                    case GattResponse.ResponseCategory.ConnectionUpdateRequest:
                        OnPeerConnectionUpdate((Tuple<int, double, double, int, int>)data);
                        break;
                    case GattResponse.ResponseCategory.PasskeyDisplay:
                        MessageBox.Show(this, string.Format("Enter the passkey {0:D6} on the peer.", data), Text);
                        break;
                }
            });
        }

        /// <summary>
        /// A peer's request: the connection update dialog filled from it, or the automatic answer.
        /// </summary>
        private void OnPeerConnectionUpdate(Tuple<int, double, double, int, int> request)
        {
            using (frmConnectionUpdateDialog connectionUpdate = new frmConnectionUpdateDialog())
            {
                connectionUpdate.Mode = frmConnectionUpdateDialog.ConnectionUpdateMode.RequestedByPeer;
                connectionUpdate.Identifier = request.Item1;
                connectionUpdate.ConnectionIntervalMinMs = request.Item2;
                connectionUpdate.ConnectionIntervalMaxMs = request.Item3;
                connectionUpdate.RequestingScriptCommand += OnScriptCommand;
                try
                {
                    connectionUpdate.ConnectionIntervalMs = request.Item2;
                    connectionUpdate.Latency = request.Item4;
                    connectionUpdate.SupervisionTimeoutMs = request.Item5;
                }
                catch (ArgumentOutOfRangeException)
                {
                    // Outside the dialog's ranges: rejected, as its Reject does.
                    connectionUpdate.SendReject();
                    return;
                }
                if (options.AutoConnectionUpdateResponse)
                {
                    connectionUpdate.SendAutoAcceptUpdate(options.AutoConnectonInterval);
                }
                else
                {
                    connectionUpdate.ShowDialog(this);
                }
            }
        }

        private void OnUuidDefinitions(object sender, EventArgs e)
        {
            frmUuidDefinitions uuidDefinitions = new frmUuidDefinitions();
            uuidDefinitions.SetUuidDefinitionsSource(GattUuid.UuidByName);
            uuidDefinitions.Show(this);
        }

        private void OnChannelMap(object sender, EventArgs e)
        {
            using (frmChannelMapUpdateDialog channelMap = new frmChannelMapUpdateDialog())
            {
                channelMap.RequestingScriptCommand += OnScriptCommand;
                channelMap.ShowDialog(this);
            }
        }

        private void OnConnectionUpdate(object sender, EventArgs e)
        {
            using (frmConnectionUpdateDialog connectionUpdate = new frmConnectionUpdateDialog())
            {
                connectionUpdate.Mode = frmConnectionUpdateDialog.ConnectionUpdateMode.RequestedLocally;
                connectionUpdate.RequestingScriptCommand += OnScriptCommand;
                connectionUpdate.ShowDialog(this);
            }
        }

        private void OnFlashProgramming(object sender, EventArgs e)
        {
            using (frmFlashProg flashProg = new frmFlashProg() { ProgrammingAppPath = Path.Combine(Application.StartupPath, "FlashProgrammer.exe"), DeviceSerial = openSerial })
            {
                flashProg.ShowDialog(this);
            }
        }

        /// <summary>
        /// Runs a dialog's command, e.g. "UpdateChannelMap(137438953471)", in the window's Python
        /// scope. A command that fails, or that no name in the scope answers, is shown in the log.
        /// </summary>
        private void OnScriptCommand(object sender, ScriptEventArgs e)
        {
            try
            {
                engine.Execute(e.Command, scope);
            }
            catch (Exception ex)
            {
                log.AddToGridView(string.Format("{0}: {1}", e.Command, ex.Message));
            }
        }
    }
}
