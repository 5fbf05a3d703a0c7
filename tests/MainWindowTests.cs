/*
 * Drives the whole program through its main menu against a VirtualDevice, with the window on host
 * "central" and a second host "peer". Each test opens probe 681000001, then discovers, connects,
 * bonds, discovers services or sends dialog commands, and checks both the window and the lines the
 * device prints. Expect consumes device output through VirtualDevice.WaitFor while Pump keeps the
 * window's message loop running. WithDialogs answers the modal dialogs and prompts that menu items
 * open.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using LEControlPanel;
using Ulpbt;
using Xunit;
using static GuiTests;

/// <summary>
/// The main window's jobs through its own menu items, dialogs and prompts, with its engine on host "central" of
/// the stand-in device (the J-Link probe 681000001) and the peripherals of stubs/device/peripherals.txt.
/// </summary>
public class MainWindowTests : IDisposable
{
    /// <summary>
    /// Node keys and grid cells use these address strings.
    /// </summary>
    const string Sensor = "C00000000001", Lock = "00005E0053F1", Keypad = "C00000000003";
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own device process, which Dispose
    /// ends.
    /// </summary>
    readonly VirtualDevice device = new VirtualDevice("central", "peer");
    MainForm main;

    public void Dispose()
    {
        // main stays null when a test fails before Open.
        if (main != null) main.Dispose();
        device.Dispose();
    }

    void Click(string menu, string item)
    {
        main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().Single(m => m.Text == menu).DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
    }

    void Options(Action<Form> change)
    {
        // The change runs inside the modal options form, and OK applies it.
        WithDialogs(() => Click("Settings", "Options..."), f => { change(f); Find<Button>(f, "btnOptionsOk").PerformClick(); });
    }

    /// <summary>Pumps until the device prints a line starting so.</summary>
    void Expect(string start)
    {
        // A zero timeout makes WaitFor a single check that removes the line it finds. Each Expect
        // therefore consumes one printed line, and a line must be printed again to be expected
        // again.
        Pump(() => device.WaitFor(start, 0) != null);
    }

    IEnumerable<string> Log()
    {
        // The log is the only grid in virtual mode; the scan table is not in virtual mode.
        DataGridView log = All<DataGridView>(main).Single(g => g.VirtualMode);
        // Copied to a list, so each call gives a snapshot.
        return Enumerable.Range(0, log.RowCount).Select(i => (string)log[0, i].Value).ToList();
    }

    TreeView Tree(string view)
    {
        // Picks the tree by the text of its parent control, such as "Discovery" or "Services".
        return All<TreeView>(main).Single(t => t.Parent.Text == view);
    }

    TreeNode Device(string address)
    {
        TreeNode node = null;
        // Nodes are keyed by address, so the lookup returns null until a report for that address
        // arrives.
        Pump(() => (node = Tree("Discovery").Nodes[address]) != null);
        return node;
    }

    /// <summary>Starts the window and opens the probe from the device list.</summary>
    void Open(params string[] args)
    {
        main = new MainForm(new CommandlineArgumentParser(args));
        main.Show();
        WithDialogs(() => Click("Device", "Open..."), f =>
        {
            ComboBox list = All<ComboBox>(f).Single();
            // The probe is picked by its Description from the list that the Open dialog offers.
            list.SelectedItem = list.Items.Cast<HciDevice>().Single(d => d.Description == "681000001");
            f.AcceptButton.PerformClick();
        });
        // Opening completes later; this log line marks that it has finished.
        Pump(() => Log().Any(l => l.Contains("Master emulator 681000001 opened")));
    }

    /// <summary>Opens, discovers, selects the device in the tree and connects.</summary>
    TreeNode Connect(string address)
    {
        Open();
        Click("Discovery", "Start");
        TreeNode node = Device(address);
        // Selecting a child of the device node makes Connect target that device.
        node.TreeView.SelectedNode = node.Nodes[0];
        Click("Connection", "Connect");
        // Does not wait for the link; callers Expect the device's connected line.
        return node;
    }

    /// <summary>Bonds, typing the text into the prompt, until the device prints the result.</summary>
    void Passkey(string text, string result)
    {
        // Click and Expect run inside WithDialogs, so the passkey prompt is answered while the
        // test waits for the device's result.
        WithDialogs(() => { Click("Connection", "Bond"); Expect(result); }, f =>
        {
            All<TextBox>(f).Single().Text = text;
            f.AcceptButton.PerformClick();
        });
    }

    [Fact]
    public void OpensDiscoversConnectsInEitherViewAtTheLogLevelAndRefusesNoSelection()
    {
        Open();
        Click("Discovery", "Start");
        // Connect with nothing selected shows one message box.
        List<string> refused = WithDialogs(() => Click("Connection", "Connect"), f => f.Close());
        Assert.Equal(new[] { "MessageBoxForm" }, refused);

        TreeNode sensor = Device(Sensor);
        // Waits until the scan response has been merged before checking the title.
        Pump(() => sensor.Nodes.Cast<TreeNode>().Any(n => n.Text == "Scan Response Data"));
        Assert.Equal("Sensor (C00000000001) -45dBm", sensor.Text);
        sensor.TreeView.SelectedNode = sensor.Nodes[0];
        Click("Connection", "Connect");
        Expect("Sensor connected");
        Click("Connection", "Disconnect");
        Expect("Sensor disconnected");

        // Switches to the table view and medium log verbosity; the next Start fills the grid
        // instead of the tree.
        Options(f => { Find<RadioButton>(f, "rbOptionsTableView").Checked = true; Find<RadioButton>(f, "rbVerbosityMedium").Checked = true; });
        Click("Discovery", "Start");
        DataGridView grid = All<DataGridView>(main).Single(g => !g.VirtualMode);
        DataGridViewRow row = null;
        Pump(() => (row = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells["Address"].Value == Lock)) != null);
        // Clears the grid's default selection so that only Lock's row is selected.
        grid.ClearSelection();
        row.Selected = true;
        Click("Connection", "Connect");
        Expect("Lock connected");
        // Closing the device ends the open link, which the peer reports, and then the driver.
        Click("Device", "Close");
        Expect("Lock disconnected");
        Pump(() => Log().Any(l => l.Contains("HciH4Driver closed")));
        Assert.Contains(Log(), l => l.Contains("Connected to 0x00005E0053F1"));
        // At medium verbosity, no serial read lines are logged from the connection onward.
        Assert.DoesNotContain(Log().SkipWhile(l => !l.Contains("Connected to 0x00005E0053F1")), l => l.Contains("Serial port read"));
    }

    [Fact]
    public void DiscoveredServicesShowAsATreeAndANotificationUpdatesItsNode()
    {
        Connect(Sensor);
        Expect("Sensor connected");
        Click("Connection", "Discover services");
        TreeView services = Tree("Services");
        // Waits for three top-level service nodes, the first being 0x1800.
        Pump(() => services.Nodes.Count == 3);
        Assert.Contains("0x1800", services.Nodes[0].Text);

        // Key "10" is searched anywhere in the tree; enabling notifications there makes the peer
        // print a write of 0100 to 000C.
        services.SelectedNode = services.Nodes.Find("10", true)[0];
        Click("Connection", "Enable notifications");
        Expect("Sensor wrote 000C 0100");
        // Has the device send a notification carrying 5AA5; the tree shows the value as 5A-A5.
        device.Send("notify Sensor 3E5D0003-8F2C-4B7A-9A1E-0C5A1B2C3D4E 5AA5");
        Func<TreeNodeCollection, IEnumerable<TreeNode>> flat = null;
        // Declared first so the lambda can call itself on each node's children.
        flat = nodes => nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(flat(n.Nodes)));
        Pump(() => flat(services.Nodes).Any(n => n.Text.Contains("5A-A5")));
    }

    [Fact]
    public void BondAsksForThePasskeyFailsOnAWrongOneAndMarksTheBondedDevice()
    {
        TreeNode lockNode = Connect(Lock);
        Expect("Lock connected");
        Passkey("111111", "Lock pairing failed");
        // Bond is refused until the engine has ended the failed pairing.
        Pump(() => Log().Any(l => l.Contains("Pairing failed")));
        Thread.Sleep(200);
        // The failed attempt leaves the node unbonded.
        Assert.Equal("Bonded: False", lockNode.Nodes["Bonded"].Text);
        Passkey("123456", "Lock paired");
        // The right passkey bonds the device, and the Bonded child of its Discovery node changes
        // to True.
        Pump(() => lockNode.Nodes["Bonded"].Text == "Bonded: True");
    }

    [Fact]
    public void BondAsksForTheOobKeyOrShowsThePasskeyToEnterOnThePeer()
    {
        Connect(Keypad);
        Expect("Keypad connected");
        // With OOB data marked present, Bond asks for an OOB key.
        Options(f => Find<RadioButton>(f, "rbOobPresent").Checked = true);
        // Text that is not a hex key makes the peer report failure 0x02.
        Passkey("no key", "Keypad pairing failed 0x02");
        Pump(() => Log().Any(l => l.Contains("Pairing failed")));
        Thread.Sleep(200);
        // 32 hex digits form the 16-byte key that the peer accepts.
        Passkey("00112233445566778899AABBCCDDEEFF", "Keypad paired");

        // Without OOB, the window displays a passkey instead of asking for one.
        Options(f => Find<RadioButton>(f, "rbOobNotPresent").Checked = true);
        WithDialogs(() => { Click("Connection", "Bond"); Expect("Keypad paired"); }, f =>
        {
            // Mono's message box keeps its text in a private field.
            string text = string.Concat(f.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Select(field => field.GetValue(f) as string));
            // The first run of six digits in the box's text is typed on the peer through the
            // device's input.
            device.Send("passkey Keypad " + Regex.Match(text, @"\d{6}").Value);
            f.Close();
        });
    }

    [Fact]
    public void PeerRequestOutsideTheDialogsRangesIsRejected()
    {
        Connect(Lock);
        Expect("Lock connected");
        // Interval limits 4 and 8 in 1.25 ms units are 5 and 10 ms; latency is 0 and timeout 300
        // is in 10 ms units.
        device.Send("connparam Lock 4 8 0 300");
        Expect("Lock connparam rejected");
    }

    [Fact]
    public void DialogCommandsRunAgainstTheEngineAndAPeersRequestIsAnsweredOrShown()
    {
        Connect(Sensor);
        Expect("Sensor connected");
        // The map is logged low byte first, so 0x1FFFFFFFFC appears as FC-FF-FF-FF-1F.
        WithDialogs(() => Click("Connection", "Update channel map..."), f => { Find<TextBox>(f, "tbChannelMap").Text = "1FFFFFFFFC"; Find<Button>(f, "btnUpdate").PerformClick(); });
        Pump(() => Log().Any(l => l.Contains("ChannelMap: 0xFC-FF-FF-FF-1F")));
        WithDialogs(() => Click("Connection", "Update connection parameters..."), f =>
        {
            var dialog = (frmConnectionUpdateDialog)f;
            dialog.ConnectionIntervalMs = 50;
            dialog.SupervisionTimeoutMs = 1000;
            Find<Button>(f, "btnUpdate").PerformClick();
        });
        // 50 ms / 1.25 = 40 interval units and 1000 ms / 10 = 100 timeout units; latency stays 0.
        Expect("Sensor updated 40 0 100");

        // Auto-response is on, so the window accepts, and the link moves to the lower interval
        // limit, 24, with the requested timeout.
        device.Send("connparam Sensor 24 40 0 300");
        Expect("Sensor connparam accepted");
        Expect("Sensor updated 24 0 300");

        // With auto-response off, the next peer request is shown in the dialog.
        Options(f => Find<CheckBox>(f, "cbOptionsAutoResponse").Checked = false);
        device.Send("connparam Sensor 24 40 2 400");
        var shown = new List<double>();
        WithDialogs(() => Expect("Sensor connparam rejected"), f =>
        {
            var dialog = (frmConnectionUpdateDialog)f;
            shown.AddRange(new double[] { dialog.ConnectionIntervalMinMs, dialog.ConnectionIntervalMaxMs, dialog.Latency, dialog.SupervisionTimeoutMs });
            Find<Button>(f, "btnReject").PerformClick();
        });
        // Converted to ms: 24 x 1.25 = 30, 40 x 1.25 = 50, latency 2, and 400 x 10 = 4000.
        Assert.Equal(new double[] { 30, 50, 2, 4000 }, shown);
    }

    [Fact]
    public void AdvertisingWithTheSwitchIsSeenByAnotherHost()
    {
        Open("--advertiser");
        var scanner = new HciH4Driver(new UlpbtSerialPort { BaudRate = 1000000 });
        var seen = new List<string>();
        // Collects the address of each report the peer host receives; the list is locked because
        // the handler may run off the test thread.
        scanner.HciEvent += (s, i, p, e, d) => { var r = e as HciAdvPacketReportEvent; if (r != null) lock (seen) seen.Add(r.GetDeviceAddress(0).ToString()); };
        scanner.Open(device.Port("peer"));
        try
        {
            var hci = new Hci(scanner);
            hci.HciReset();
            // Passive scan with a 50 ms interval and window.
            hci.HciSetScanParameters(false, 0, 50, 50, 0);
            hci.HciWriteScanMode(true);
            Click("Advertising", "Start");
            // Counts an address with prefix 00005E0053 other than Lock's as the window's own
            // advertising.
            Func<bool> advertiser = () => { lock (seen) return seen.Any(a => a.StartsWith("00005E0053") && a != Lock); };
            Pump(advertiser);
            Click("Advertising", "Stop");
            // Reports sent before Stop are let through and then discarded; the next 500 ms must
            // bring no new one.
            Thread.Sleep(500);
            lock (seen) seen.Clear();
            Thread.Sleep(500);
            Assert.False(advertiser());
        }
        finally
        {
            // Closed even on failure, so the peer's port is released.
            scanner.Close();
        }
    }
}
