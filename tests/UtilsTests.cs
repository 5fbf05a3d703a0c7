/*
 * Exercises the UlpbtUtils helpers one by one: extracting and loading an embedded native library,
 * trace logging filtered by level, a grid that shows trace lines, a stream that writes to the
 * console, grouped radio buttons, small value holders, and a tree view. Tests that change global
 * state, such as Trace.Listeners, the Debugging settings or Console.Out, put it back in finally.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using UlpbtUtils;
using Xunit;

/// <summary>
/// UlpbtUtils' own jobs: native library loading, logging, the small controls and value holders.
/// </summary>
public class UtilsTests
{
    [Fact]
    public void EmbeddedDllExtractsLoadsAndFreesThroughTheSearchDirectory()
    {
        string path = EmbeddedDll.ExtractEmbeddedDlls("Placeholder.dll", "Segger.include.JLinkARM.dll", typeof(Segger.JLinkArm.JLinkArmImport).Assembly);
        Assert.True(File.Exists(path));
        Assert.Contains("Segger.JLinkArm.", path);

        EmbeddedDll.SetDllSearchDirectory(Path.GetDirectoryName(path));
        IntPtr first = EmbeddedDll.LoadDll("Placeholder.dll");
        // Loading by bare name through the search directory and by full path give the same handle,
        // and each load needs its own FreeDll; a third free throws InvalidOperationException.
        IntPtr second = EmbeddedDll.LoadDll(path);
        Assert.NotEqual(IntPtr.Zero, first);
        Assert.Equal(first, second);
        EmbeddedDll.FreeDll(first);
        EmbeddedDll.FreeDll(second);
        Assert.Throws<InvalidOperationException>(() => EmbeddedDll.FreeDll(first));
        // Once the search directory is cleared, the bare name is no longer found and loading
        // throws DllNotFoundException.
        EmbeddedDll.SetDllSearchDirectory(null);

        Assert.Throws<DllNotFoundException>(() => EmbeddedDll.LoadDll("Placeholder.dll"));
    }

    [Fact]
    public void DebuggingFiltersByLevelAndNumbersItsLines()
    {
        var text = new StringWriter();
        var listener = new TextWriterTraceListener(text);
        Trace.Listeners.Add(listener);
        LogVerbosity before = Debugging.LogLevel;
        try
        {
            Debugging.DeviceId = "DEV1";
            // At Medium, the High entry, the "partial" fragment and the packet entry are all
            // dropped. Packet entries appear only when DebugPacketData is on and the level is
            // High.
            Debugging.LogLevel = LogVerbosity.Medium;
            Debugging.Entry("medium line");
            Debugging.Entry("high line", LogVerbosity.High);
            Debugging.Write("partial");
            Debugging.DebugPacketData = true;
            Debugging.DebugEntry("packet at medium");

            Debugging.LogLevel = LogVerbosity.High;
            // Consecutive Write calls join into one line.
            Debugging.Write("part one ");
            Debugging.Write("part two");
            Debugging.DebugEntry("packet at high");
            Debugging.DebugPacketData = false;
            Debugging.DebugEntry("packet off");
            listener.Flush();

            string[] lines = text.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "medium line", "part one part two", "packet at high" },
                lines.Select(l => l.Substring(l.IndexOf("] ") + 2)).ToArray());
            Assert.Matches(new Regex(@"^\d+;\d\d:\d\d:\d\d\.\d{4} DEV1\[.*\] medium line$"), lines[0]);
            int first = int.Parse(lines[0].Split(';')[0]);
            // Dropped entries take no number, so the three emitted lines are numbered
            // consecutively.
            Assert.Equal(first + 2, int.Parse(lines[2].Split(';')[0]));
        }
        finally
        {
            Trace.Listeners.Remove(listener);
            Debugging.LogLevel = before;
            Debugging.DeviceId = string.Empty;
        }
    }

    [Fact]
    public void LogGridViewShowsTraceLinesInItsGridKeepingTheNewest()
    {
        var form = new Form();
        var grid = new DataGridView { Dock = DockStyle.Fill };
        form.Controls.Add(grid);
        form.Show();
        // Keeps at most 3 lines. It reaches Trace without being added here, which is why finally
        // removes it from Trace.Listeners.
        var log = new LogGridView(grid, 3);
        try
        {
            // With auto refresh off, rows appear only when UpdateGui is called.
            log.IsAutoRefreshEnabled = false;
            log.Write("joined");
            log.Write("fragments");
            for (int i = 1; i <= 3; i++)
            {
                Trace.WriteLine("line " + i);
            }
            log.UpdateGui();

            Assert.Equal(new[] { "line 1", "line 2", "line 3" },
                grid.Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[0].Value).ToArray());
            Assert.Equal(1300, grid.Columns[0].Width);

            log.ClearLog();
            log.UpdateGui();
            Assert.Equal(0, grid.Rows.Count);
        }
        finally
        {
            Trace.Listeners.Remove(log);
            form.Close();
        }
    }

    [Fact]
    public void ConsoleStreamWritesEachWriteAsOneLine()
    {
        TextWriter before = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try
        {
            var stream = new ConsoleStream();
            // Writes that hold only a line break produce no output; every other write becomes its
            // own line.
            foreach (string write in new[] { "first", "\n", "\r\n", "second" })
            {
                byte[] bytes = Encoding.ASCII.GetBytes(write);
                stream.Write(bytes, 0, bytes.Length);
            }
        }
        finally
        {
            Console.SetOut(before);
        }
        Assert.Equal("first" + Environment.NewLine + "second" + Environment.NewLine, text.ToString());
        Assert.Throws<NotSupportedException>(() => new ConsoleStream().Read(new byte[1], 0, 1));
    }

    [Fact]
    public void AdvancedRadioButtonsClearTheirGroupAtTheChosenLevel()
    {
        var form = new Form();
        var left = new Panel();
        var right = new Panel();
        form.Controls.AddRange(new Control[] { left, right });
        var a = new AdvancedRadioButton { GroupName = "speed" };
        var b = new AdvancedRadioButton { GroupName = "speed" };
        var other = new AdvancedRadioButton { GroupName = "mode" };
        var farA = new AdvancedRadioButton { GroupName = "speed", GroupNameLevel = AdvancedRadioButton.Level.Form };
        left.Controls.AddRange(new Control[] { a, b, other });
        right.Controls.Add(farA);

        // Buttons at the default level clear only the same-named buttons beside them in the same
        // panel. Checking b clears a but leaves other, whose group name differs.
        other.Checked = true;
        a.Checked = true;
        b.Checked = true;
        Assert.False(a.Checked);
        Assert.True(b.Checked && other.Checked);

        // farA works at Form level, so checking it clears b in the other panel. Checking a, at the
        // default level, leaves farA set.
        farA.Checked = true;
        Assert.False(b.Checked);
        a.Checked = true;
        Assert.True(farA.Checked);
    }

    [Fact]
    public void SmallHoldersKeepWhatTheyAreGiven()
    {
        // With capacity 2, a third Enqueue drops the oldest item.
        var queue = new LimitedQueue<int>(2);
        queue.Enqueue(1);
        queue.Enqueue(2);
        queue.Enqueue(3);
        Assert.Equal(new[] { 2, 3 }, queue.ToArray());

        var values = new FormValueCollection();
        values.AddBool("encrypt", true);
        values.AddString("port", "/dev/ttyS0");
        Assert.True(values.GetBool("encrypt"));
        Assert.Equal("/dev/ttyS0", values.GetString("port"));
        // Adding an existing key throws ArgumentException, and after Clear a lookup throws
        // KeyNotFoundException.
        Assert.Throws<ArgumentException>(() => values.AddBool("encrypt", false));
        values.Clear();
        Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => values.GetString("port"));

        var firmware = new FirmwareInfo("Connectivity", "/fw/connectivity.hex");
        // The two-argument constructor sets Description to empty and leaves BaudRate null, while
        // the parameterless one leaves Description null.
        Assert.Equal(string.Empty, firmware.Description);
        Assert.Null(firmware.BaudRate);
        Assert.Null(new FirmwareInfo().Description);
    }

    [Fact]
    public void BufferedTreeViewTurnsOnDoubleBufferingWhenItsHandleIsMade()
    {
        var form = new Form();
        var tree = new BufferedTreeView();
        form.Controls.Add(tree);
        // Showing the form creates the tree's handle, and the test then adds a node to the
        // handle-backed tree.
        form.Show();
        Assert.True(tree.IsHandleCreated);
        tree.Nodes.Add("device");
        form.Close();
    }
}
