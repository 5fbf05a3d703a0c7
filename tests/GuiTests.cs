/*
 * Drives the options, channel map, connection update and UUID base dialogs, the main window's log,
 * and the scan tree, scan grid and log controllers on the test thread, with no device open. The
 * static helpers are shared with MainWindowTests. Find and All locate controls by name or by type,
 * and Pump runs the message loop until a condition holds. WithDialogs answers modal forms from a
 * UI timer, so code that blocks in ShowDialog or a message box still returns. The UUID base test
 * writes the application's saved settings and puts the old list back in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LEControlPanel;
using Ulpbt;
using Xunit;

/// <summary>
/// The program's window, dialogs and view controllers, driven as the main window joins them.
/// </summary>
public class GuiTests
{
    internal static T Find<T>(Control root, string name) where T : Control
    {
        // Searches all descendants by Name and returns the first match; a missing name throws at
        // the [0] index instead of returning null.
        return (T)root.Controls.Find(name, true)[0];
    }

    internal static IEnumerable<T> All<T>(Control root) where T : Control
    {
        // Walks depth first and yields each control before its own children; root itself is never
        // yielded, only what lies below it.
        foreach (Control c in root.Controls)
        {
            if (c is T) yield return (T)c;
            foreach (T inner in All<T>(c)) yield return inner;
        }
    }

    internal static void Pump(Func<bool> done)
    {
        // Polls done on the test thread and processes queued window messages between checks, so
        // timers, invoked delegates and layout can run; the test fails after 10 seconds.
        var watch = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Runs action while a UI timer hands each modal form it opens to handle once; returns the types of the forms handled.
    /// </summary>
    internal static List<string> WithDialogs(Action action, Action<Form> handle)
    {
        // Holds the forms already handed over, so a form that stays open across several ticks is
        // handled only once.
        var seen = new List<Form>();
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        // A WinForms timer ticks from the message loop, which ShowDialog and message boxes keep
        // running, so the handler gets control while action is blocked inside a modal call.
        timer.Tick += (s, e) =>
        {
            // The last matching entry in OpenForms is taken as the newest modal form; hidden and
            // non-modal forms are ignored.
            Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !seen.Contains(f));
            if (top == null) return;
            seen.Add(top);
            handle(top);
        };
        timer.Start();
        // The timer is disposed even if action throws, so it cannot answer dialogs that a later
        // test opens.
        try { action(); } finally { timer.Dispose(); }
        // Type names come back in the order the forms were handled; the list is empty when action
        // opened no modal form.
        return seen.Select(f => f.GetType().Name).ToList();
    }

    static void Click(Control control)
    {
        // Raises Click through the protected OnClick because CheckBox has no PerformClick; for a
        // CheckBox with AutoCheck this also toggles Checked, as a mouse click would.
        typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
    }

    static frmLEControlOptionsTabs NewOptions(Action applied)
    {
        // Built from an empty argument list; applied runs on each OptionsHaveChanged, which the
        // tests count to tell OK from Cancel.
        var form = new frmLEControlOptionsTabs(new CommandlineArgumentParser(new string[0]));
        form.OptionsHaveChanged += () => applied();
        return form;
    }

    [Fact]
    public void OptionsRejectAnOutOfRangeValueKeepTheLastGoodOnesOkAppliesAndCancelDropsEdits()
    {
        // One entry per OptionsHaveChanged, recording the view type the form reports at that
        // moment.
        var applied = new List<DiscoveryViewType>();
        // Declared before assignment so the lambda can read the form once NewOptions has returned
        // it.
        frmLEControlOptionsTabs form = null;
        form = NewOptions(() => applied.Add(form.LEOptions.DiscoveryViewType));
        Find<TextBox>(form, "tbOptionsScanInterval").Text = "300";
        // A valid entry is read back through LEOptions straight away, without pressing OK.
        Assert.Equal(300.0, form.LEOptions.ScanInterval);

        Find<TextBox>(form, "tbOptionsScanInterval").Text = "1e999";
        frmLEControlOptionsTabs.LEControlPanelOptions options = null;
        // Reading LEOptions with the out-of-range text raises exactly one modal box, which the
        // handler closes, and the result keeps the last accepted value, 300.
        List<string> boxes = WithDialogs(() => options = form.LEOptions, f => f.Close());
        Assert.Single(boxes);
        Assert.Equal(300.0, options.ScanInterval);
        // Restored so that later reads of LEOptions see valid text again.
        Find<TextBox>(form, "tbOptionsScanInterval").Text = "300";

        // Shows the options form modally, picks the table view inside it and ends it with the
        // named button.
        Action<string> choose = button => WithDialogs(() => form.ShowDialog(), f =>
        {
            Find<RadioButton>(f, "rbOptionsTableView").Checked = true;
            Find<Button>(f, button).PerformClick();
        });
        // Cancel raises no OptionsHaveChanged and puts both the radio buttons and LEOptions back
        // to the tree view chosen before the dialog.
        choose("btnOptionsCancel");
        Assert.Empty(applied);
        Assert.True(Find<RadioButton>(form, "rbOptionsTreeView").Checked);
        Assert.Equal(DiscoveryViewType.TreeView, form.LEOptions.DiscoveryViewType);
        // OK raises exactly one OptionsHaveChanged, and by then LEOptions already reports the
        // table view.
        choose("btnOptionsOk");
        Assert.Equal(DiscoveryViewType.TableView, Assert.Single(applied));
        form.Dispose();
    }

    [Fact]
    public void OptionsSaveThenLoadRoundTripsAndDefaultsRestore()
    {
        // defaults is written from an untouched form, so the restore-defaults step has a file to
        // compare against.
        string saved = Path.GetTempFileName(), again = Path.GetTempFileName(), defaults = Path.GetTempFileName();
        var fresh = NewOptions(() => { });
        fresh.SaveOptionsState(defaults);
        fresh.Dispose();

        var form = NewOptions(() => { });
        form.Show();
        Find<TextBox>(form, "tbOptionsConnInterval").Text = "50";
        Find<RadioButton>(form, "rbOptionsTableView").Checked = true;
        form.SaveOptionsState(saved);
        // The saved file holds the interval as a ConnectionInterval element.
        Assert.Contains("<ConnectionInterval>50</ConnectionInterval>", File.ReadAllText(saved));

        Find<TextBox>(form, "tbOptionsConnInterval").Text = "100";
        Find<RadioButton>(form, "rbOptionsTreeView").Checked = true;
        // Restoring the saved file and saving again must give identical text, which shows the
        // restore overwrote both edits made just above.
        form.RestoreOptionsState(saved);
        form.SaveOptionsState(again);
        Assert.Equal(File.ReadAllText(saved), File.ReadAllText(again));

        var menu = All<MenuStrip>(form).Single();
        // The item is found by its text in the drop-down of any top-level menu; Single throws if
        // it is missing or duplicated.
        var restore = menu.Items.Cast<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Text == "Restore default values");
        restore.PerformClick();
        form.SaveOptionsState(again);
        // After Restore default values, the saved text matches the untouched form's file exactly.
        Assert.Equal(File.ReadAllText(defaults), File.ReadAllText(again));
        form.Dispose();
        foreach (string file in new[] { saved, again, defaults }) File.Delete(file);
    }

    [Fact]
    public void ChannelMapCheckBoxesAndHexTextStayInStepAndAnEmptyMapIsRefused()
    {
        var dialog = new frmChannelMapUpdateDialog();
        var commands = new List<string>();
        // Each Update click appends its script command text here.
        dialog.RequestingScriptCommand += (s, e) => commands.Add(e.Command);
        dialog.Show();
        var text = Find<TextBox>(dialog, "tbChannelMap");
        // Ordered by the number each box shows, so a box's index equals its channel number.
        var boxes = All<CheckBox>(dialog).OrderBy(b => int.Parse(b.Text)).ToList();

        Click(boxes[0]);
        // All channels start checked; clearing channel 0 leaves bits 1 to 36 set, which is
        // 0x1FFFFFFFFE in ten hex digits.
        Assert.Equal("1FFFFFFFFE", text.Text);
        text.Text = "0000000005";
        // Typing 0x5, binary 101, checks exactly channels 0 and 2.
        Assert.Equal(new[] { 0, 2 }, boxes.Where(b => b.Checked).Select(b => int.Parse(b.Text)));

        Click(boxes[0]);
        Click(boxes[2]);
        Assert.True(boxes[2].Checked);
        // Unchecking channel 0 leaves only channel 2, bit 2, so the text becomes 0x4.
        Assert.Equal("0000000004", text.Text);
        text.Text = "0";
        // A map of 0 selects no channel and is refused, so ChannelMap keeps 4.
        Assert.Equal(4UL, dialog.ChannelMap);

        Find<Button>(dialog, "btnUpdate").PerformClick();
        // The command carries the map in decimal.
        Assert.Equal(new[] { "UpdateChannelMap(4)" }, commands);
    }

    [Fact]
    public void ConnectionUpdateCommandsLocallyForAPeerAndByAutoAccept()
    {
        var commands = new List<string>();
        Func<frmConnectionUpdateDialog.ConnectionUpdateMode, frmConnectionUpdateDialog> open = mode =>
        {
            // Each call shows a new dialog with identifier 7 and a 7.5–50 ms interval range; every
            // dialog's commands go to the shared list.
            var d = new frmConnectionUpdateDialog { Mode = mode, Identifier = 7, ConnectionIntervalMinMs = 7.5, ConnectionIntervalMaxMs = 50 };
            d.RequestingScriptCommand += (s, e) => commands.Add(e.Command);
            d.Show();
            return d;
        };

        var local = open(frmConnectionUpdateDialog.ConnectionUpdateMode.RequestedLocally);
        local.ConnectionIntervalMs = 8.75;
        local.Latency = 3;
        local.SupervisionTimeoutMs = 500;
        Find<Button>(local, "btnUpdate").PerformClick();
        // A locally requested update sends only the new parameters: the interval in ms, the
        // latency and the timeout in ms.
        Assert.Equal(new[] { "UpdateConnParams(8.75, 3, 500)" }, commands);

        commands.Clear();
        // For a peer's request, Update answers 0 and then applies the untouched dialog's values,
        // and Reject answers 1 alone. Auto-accept at Medium answers 0 and applies 28.75 ms, which
        // equals (7.5 + 50) / 2.
        Find<Button>(open(frmConnectionUpdateDialog.ConnectionUpdateMode.RequestedByPeer), "btnUpdate").PerformClick();
        Find<Button>(open(frmConnectionUpdateDialog.ConnectionUpdateMode.RequestedByPeer), "btnReject").PerformClick();
        open(frmConnectionUpdateDialog.ConnectionUpdateMode.RequestedByPeer).SendAutoAcceptUpdate(AutoConnectionIntervalEnum.Medium);
        Assert.Equal(new[]
        {
            "SendConnectionUpdateResponse(7, 0)", "UpdateConnParams(7.5, 0, 100)",
            "SendConnectionUpdateResponse(7, 1)",
            "SendConnectionUpdateResponse(7, 0)", "UpdateConnParams(28.75, 0, 100)",
        }, commands);
    }

    [Fact]
    public void MainWindowShowsACommandThatFailsInItsLog()
    {
        // No device is opened, so any command sent to the engine fails.
        var main = new MainForm(new CommandlineArgumentParser(new string[0]));
        main.Show();
        var item = main.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(i => i.DropDownItems.Cast<ToolStripItem>()).Single(i => i.Text == "Update channel map...");
        // Clicks Update with the dialog's initial map; the returned list shows that no other modal
        // form, such as an error box, was opened.
        List<string> dialogs = WithDialogs(item.PerformClick, f => Find<Button>(f, "btnUpdate").PerformClick());
        Assert.Equal(new[] { "frmChannelMapUpdateDialog" }, dialogs);

        var log = All<DataGridView>(main).Single(g => g.VirtualMode);
        // The log is the grid in virtual mode; its row arrives through the message loop, hence the
        // Pump.
        Pump(() => log.RowCount == 1);
        // 137438953471 is 0x1FFFFFFFFF, all 37 channel bits; the failure is reported in the log
        // and the window stays open.
        Assert.Equal("UpdateChannelMap(137438953471): The master emulator is not open.", log[0, 0].Value);
        Assert.True(main.Visible);
        main.Dispose();
    }

    [Fact]
    public void UuidBasesRejectAnEmptyNameAndABadUuidAndPersistThroughSave()
    {
        var settings = LEControlPanel.Properties.Settings.Default;
        StringCollection before = settings.UuidBases;
        // The list is cut to its first entry, so row 0 is that entry and row 1 is the first row
        // after it, where the edits go.
        settings.UuidBases = new StringCollection { before[0] };
        var form = new frmUuidBases();
        form.Show();
        var grid = Find<DataGridView>(form, "dgUuidBases");
        // Begins editing row 1 in the given column unless a cell is still in edit mode after a
        // refused commit. It then sets the editor's text and returns whether EndEdit accepted it.
        Func<int, string, bool> edit = (column, value) =>
        {
            if (!grid.IsCurrentCellInEditMode)
            {
                grid.CurrentCell = grid[column, 1];
                grid.BeginEdit(true);
            }
            grid.EditingControl.Text = value;
            return grid.EndEdit();
        };
        try
        {
            Assert.False(edit(0, ""));
            // A refused value leaves its reason in the row's ErrorText.
            Assert.Equal("Name must not be empty", grid.Rows[1].ErrorText);
            Assert.True(edit(0, "Vendor"));
            Assert.False(edit(1, "xyz"));
            Assert.Equal("Invalid UUID base", grid.Rows[1].ErrorText);
            Assert.True(edit(1, "11223344556677889900AABBCCDDEEFF"));
            All<Button>(form).Single(b => b.Text == "OK").PerformClick();

            // Reload reads the stored settings back, which proves OK saved the new base as name,
            // colon and 32 hex digits after the existing entry.
            settings.Reload();
            Assert.Equal(new[] { before[0], "Vendor:11223344556677889900AABBCCDDEEFF" }, settings.UuidBases.Cast<string>());
            Assert.Equal("Vendor", frmUuidBases.ParseUuidBaseStringCollection()[1].Name);
            // Added in memory only; the parse takes the name as everything before the last colon,
            // so a name that contains ": " survives.
            settings.UuidBases.Add("Lab: Vendor:11223344556677889900AABBCCDDEEFF");
            Assert.Equal("Lab: Vendor", frmUuidBases.ParseUuidBaseStringCollection()[2].Name);
        }
        finally
        {
            // The old list is written back and saved even on failure, because these settings
            // outlive the test process.
            settings.UuidBases = before;
            settings.Save();
            form.Dispose();
        }
    }

    static HciAdvPacketReportEvent Report(byte eventType, string name, params byte[] more)
    {
        // Builds advertising data: a flags field 02 01 06, then a complete local name field whose
        // length byte counts the type byte plus one byte per character, then any extra bytes.
        var data = new List<byte> { 0x02, 0x01, 0x06, (byte)(name.Length + 1), 0x09 };
        data.AddRange(name.Select(c => (byte)c));
        data.AddRange(more);
        // Report parameters are subevent 02, one report, the event type, public address type 00,
        // the address in little-endian order, the data length, the data and RSSI 0xC4, which is
        // -60 as a signed byte.
        var parameters = new List<byte> { 0x02, 0x01, eventType, 0x00, 0x66, 0x55, 0x44, 0x33, 0x22, 0x11, (byte)data.Count };
        parameters.AddRange(data);
        parameters.Add(0xC4);
        // Prefixes event code 3E and the parameter length; for "Thermo" the data is 11 bytes and
        // the parameters 23, so the packet starts 3E 17.
        parameters.InsertRange(0, new byte[] { 0x3E, (byte)parameters.Count });
        return (HciAdvPacketReportEvent)HciEventFactory.Instantiate(parameters.ToArray());
    }

    [Fact]
    public void ScanTreeShowsAReportAndMarksBondedDevices()
    {
        var tree = new TreeView();
        var scan = new ScanTreeViewController(tree);
        HciAdvPacketReportEvent report = Report(0x00, "Thermo");
        scan.AddAdvertisingReport(report, null);

        TreeNode root = tree.Nodes.Cast<TreeNode>().Single();
        // There is one root node per device, titled with the name, the address and the RSSI.
        Assert.Equal("Thermo (" + report.GetDeviceAddress(0) + ") -60dBm", root.Text);
        // Compares the children in order, leaving out the address node.
        Assert.Equal(new[] { "RSSI: -60dBm", "Address Type: Public", "Advertising Type: Connectable", "Bonded: False", "Advertising Data" },
            root.Nodes.Cast<TreeNode>().Where(n => !n.Text.StartsWith("Address:")).Select(n => n.Text));

        scan.MarkBondedDevices(new List<WbDeviceAddress> { report.GetDeviceAddress(0) });
        // Marking by address updates the existing Bonded node in place.
        Assert.Equal("Bonded: True", root.Nodes["Bonded"].Text);

        // Service data shorter than its UUID is shown empty.
        scan.AddAdvertisingReport(Report(0x00, "Thermo", 0x02, 0x16, 0x0D), null);
        // A second report from the same address updates the same root node; its service data field
        // 02 16 0D has one byte where a 16-bit UUID needs two.
        Assert.Equal("ServiceData: Uuid:0x0000 Data:", root.Nodes["AdvData"].Nodes["ServiceData"].Text);
    }

    [Fact]
    public void ScanGridShowsAReportAndMarksBondedDevices()
    {
        var form = new Form();
        // As the main window sets it: Mono's bound grid loses inserted rows while it offers a new row.
        var grid = new DataGridView { SelectionMode = DataGridViewSelectionMode.FullRowSelect, ReadOnly = true, AllowUserToAddRows = false };
        form.Controls.Add(grid);
        form.Show();
        var scan = new ScanGridViewController(grid);
        HciAdvPacketReportEvent report = Report(0x00, "Thermo");
        scan.AddAdvertisingReport(report, null);
        // Event type 0x04 is a scan response from the same address; it joins the first row instead
        // of adding one.
        scan.AddAdvertisingReport(Report(0x04, "Thermo"), null);

        DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single();
        Assert.Equal(report.GetDeviceAddress(0).ToString(), row.Cells["Address"].Value);
        Assert.Equal("Connectable", row.Cells["Adv. type"].Value);
        Assert.Contains("Thermo", (string)row.Cells["Scan rsp."].Value);
        // Cells hold strings, so Bonded reads "False" rather than a bool.
        Assert.Equal("False", row.Cells["Bonded"].Value);

        scan.MarkBondedDevices(new List<WbDeviceAddress> { report.GetDeviceAddress(0) });
        Assert.Equal("True", row.Cells["Bonded"].Value);
        form.Dispose();
    }

    [Fact]
    public void LogKeepsOnlyTheLastLinesPastItsLimit()
    {
        var form = new Form();
        var grid = new DataGridView();
        grid.Columns.Add("Log", "Log");
        form.Controls.Add(grid);
        form.Show();
        var log = new LogGridViewController(grid);
        // Adds 1001 lines, numbered 0 to 1000.
        for (int i = 0; i <= 1000; i++)
        {
            log.AddToGridView("line " + i);
        }
        // Rows arrive through the message loop; the grid keeps the last 100, so the first line
        // shown is 1000 - 99 = 901.
        Pump(() => grid.RowCount == 100);
        Assert.Equal(100, grid.RowCount);
        Assert.Equal("line 901", grid[0, 0].Value);
        Assert.Equal("line 1000", grid[0, 99].Value);
        form.Dispose();
    }
}
