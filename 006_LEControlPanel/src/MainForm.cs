using System;
using System.Windows.Forms;
using FlashProg;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;
using Ulpbt;
using UlpbtUtils;

namespace LEControlPanel
{
    /// <summary>
    /// The program's main window: discovery, services and log views, and a menu that opens the
    /// dialogs. The dialogs' script commands run in a Python scope owned by this window.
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

        public MainForm(CommandlineArgumentParser parser)
        {
            InitializeComponent();

            // The services and log controllers start Forms timers, so all four are made here on
            // the UI thread.
            scanTree = new ScanTreeViewController(tvDiscovery);
            scanGrid = new ScanGridViewController(dgDiscovery);
            services = new ServicesTreeViewController(tvServices);
            log = new LogGridViewController(dgLog);

            engine = Python.CreateEngine();
            scope = engine.CreateScope();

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
            ToolStripMenuItem miConnection = new ToolStripMenuItem("Connection");
            miConnection.DropDownItems.Add("Update channel map...", null, OnChannelMap);
            miConnection.DropDownItems.Add("Update connection parameters...", null, OnConnectionUpdate);
            ToolStripMenuItem miTools = new ToolStripMenuItem("Tools");
            miTools.DropDownItems.Add("Flash programming...", null, OnFlashProgramming);
            msMain.Items.AddRange(new ToolStripItem[] { miSettings, miConnection, miTools });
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
        /// Shows the discovery view the options name and sets the log level.
        /// </summary>
        private void ApplyOptions()
        {
            frmLEControlOptionsTabs.LEControlPanelOptions options = optionsForm.LEOptions;
            tvDiscovery.Visible = options.DiscoveryViewType == DiscoveryViewType.TreeView;
            dgDiscovery.Visible = options.DiscoveryViewType == DiscoveryViewType.TableView;
            Debugging.LogLevel = options.LogLevel;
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
            using (frmFlashProg flashProg = new frmFlashProg())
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
