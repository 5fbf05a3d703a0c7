using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace FlashProg
{
    public partial class frmFlashProg : Form
    {
        /// <summary>
        /// Raised only after ValidatePaths passes and before the tool starts, so it carries the
        /// arguments' last inputs but no result.
        /// </summary>
        public event EventHandler<EventArgs> FlashProgrammingStarting;
        public event EventHandler<EventArgs> FlashProgrammingFinished;

        private string _mainHexFile = String.Empty;
        private string _openHexInitialDir = String.Empty;
        private string _deviceSerial = String.Empty;
        private string _programmingAppPath = String.Empty;
        private bool _isProgrammingAppEditable = true;

        private bool isFormInitialized = false;

        private ProgrammingAppFamilyEnum _programmingAppFamily = ProgrammingAppFamilyEnum.Nrf6310Cli;

        /// <summary>
        /// Path to the main hex file
        /// </summary>
        public String MainHexFile
        {
            get { return _mainHexFile; }
            set
            {
                _mainHexFile = value;
            }
        }

        /// <summary>
        /// Initial directory for browsing the main hex file. If not set, then no inicial directory is set.
        /// </summary>
        public String InitialDirOpenHex
        {
            get { return _openHexInitialDir; }
            set { _openHexInitialDir = value; }
        }

        /// <summary>
        /// Device serial number
        /// </summary>
        public String DeviceSerial
        {
            get { return _deviceSerial; }
            set
            {
                _deviceSerial = value;

                // Before InitializeComponent() page layout functions are still being called. If form is not initialized
                // yet, then Text property might not be ready yet either.
                if (isFormInitialized)
                {
                    tbDeviceSerial.Text = _deviceSerial;
                }
            }
        }

        /// <summary>
        /// Absolute path to the programming app
        /// </summary>
        public String ProgrammingAppPath
        {
            get { return _programmingAppPath; }
            set { _programmingAppPath = value; }
        }

        /// <summary>
        /// Is the programming application path editable by user
        /// </summary>
        public bool IsProgrammingAppEditable
        {
            get { return _isProgrammingAppEditable; }
            set
            {
                _isProgrammingAppEditable = value;

                // Before InitializeComponent() page layout functions are still being called. If form is not initialized
                // yet, then Text property might not be ready yet either.
                if (isFormInitialized)
                {
                    btnScriptFileDialog.Enabled = _isProgrammingAppEditable;
                }
            }
        }

        public ProgrammingAppFamilyEnum ProgrammingAppFamily
        {
            get { return _programmingAppFamily; }
            set { _programmingAppFamily = value; }
        }

        public frmFlashProg()
        {
            // InitializeComponent has not run yet, so only the backing field is set here;
            // frmFlashProg_Shown pushes it to the button.
            IsProgrammingAppEditable = true;
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Raised on every close, whether or not programming ran. It fires before
            // base.OnClosing, so it is raised even when a Closing handler then cancels.
            if (FlashProgrammingFinished != null)
            {
                FlashProgrammingFinished(this, new EventArgs());
            }
            base.OnClosing(e);
        }

        private void frmFlashProg_Shown(object sender, EventArgs e)
        {
            setButtonsEnabledState(true);

            isFormInitialized = true;

            // The textbox values couldn't be set before Initialize to avoid an error
            // caused by the Text property being null
            tbProgrammingAppLocation.Text = ProgrammingAppPath;
            // From here on the text boxes drive MainHexFile and ProgrammingAppPath through their
            // TextChanged handlers.
            tbMainHexFileLocation.Text = MainHexFile;
            tbDeviceSerial.Text = DeviceSerial;

            // Running the setter again now that isFormInitialized is true pushes the stored flag
            // to btnScriptFileDialog.
            IsProgrammingAppEditable = _isProgrammingAppEditable;

            btnProgramFlash.Focus();
        }

        #region Events event handlers

        private void btnProgrammingAppDialog_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "Application (*.exe)|*.exe";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                tbProgrammingAppLocation.Text = ofd.FileName;
            }
        }

        private void btnMainHexFileDialog_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();

            // An empty value leaves the dialog's default starting folder.
            if (InitialDirOpenHex != String.Empty) { openFileDialog.InitialDirectory = InitialDirOpenHex; }

            openFileDialog.Filter = "Hex file (*.hex *.ehex)|*.hex;*.ehex";
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                tbMainHexFileLocation.Text = openFileDialog.FileName;
            }
        }

        private void btnProgramFlash_Click(object sender, EventArgs e)
        {
            bool validationOk = ValidatePaths();
            if (!validationOk) { return; }

            string cmdLineArguments = String.Empty;
            switch (ProgrammingAppFamily)
            {
                // PyProg takes the same argument format as Nrf6310Cli.
                case ProgrammingAppFamilyEnum.PyProg:
                case ProgrammingAppFamilyEnum.Nrf6310Cli:
                    cmdLineArguments = AssembleArgumentsNrf6310Cli(); break;
                case ProgrammingAppFamilyEnum.NrfJProg:
                    cmdLineArguments = AssembleArgumentsNrfJProg(); break;
                // An unknown family launches the tool with no arguments.
                default:
                    break;
            }

            if (FlashProgrammingStarting != null)
            {
                FlashProgrammingStarting(this, EventArgs.Empty);
            }

            ExecuteProcess(cmdLineArguments);
        }

        /// <summary>
        /// Validates the paths against inaccuracies
        /// </summary>
        /// <returns>True if paths are valid, false if not</returns>
        private bool ValidatePaths()
        {
            string errorMessage = "";

            // Check application path
            if (!File.Exists(ProgrammingAppPath))
            {
                errorMessage += "Could not find application " + ProgrammingAppPath;
            }
            else if (!ProgrammingAppPath.Contains(".exe"))
            {
                errorMessage += "Script file must be .exe";
            }
            
            // Check hex file
            if (MainHexFile == String.Empty)
            {
                errorMessage += "No hex file specified";
            }
            else if (!File.Exists(MainHexFile))
            {
                errorMessage += "Hex file does not exist";
            }
            else if (!(MainHexFile.Contains(".hex") || MainHexFile.Contains(".ehex")))
            {
                errorMessage += "Hex file must have .hex or .ehex extension";
            }

            // Show error if needed
            if (errorMessage.Length != 0)
            {
                // Messages from both checks are joined with no separator.
                MessageBox.Show(errorMessage);
                return false;
            }

            return true;
        }

        private string AssembleArgumentsNrfJProg() 
        {
            // JProg requires a path to the correct particular J-Link dll
            string jlinkPath = Path.Combine(Application.StartupPath, "JLinkARM.dll");
            // Paths are quoted so spaces survive; the serial is not, so it must contain no spaces.
            string args = String.Format(@"--snr {0} --erase --program ""{1}"" --rbp ALL --reset --jdll ""{2}""", DeviceSerial, MainHexFile, jlinkPath);
            return args;
        }

        private string AssembleArgumentsNrf6310Cli()
        {
            // With serial 123 and hex C:\fw\a.hex this gives -p "C:\fw\a.hex" -snr 123, with a
            // trailing space.
            string args = String.Format("-p \"{0}\" -snr {1} ", MainHexFile, DeviceSerial);
            return args;
        }



        private void ExecuteProcess(string cmdLineArguments)
        {
            // Clearing first keeps an earlier run's text out of the error scan in proc_Exited.
            tbOutput.Clear();
            tbOutput.ForeColor = Color.LightGray;
            tbOutput.AppendText(String.Format("{0} {1}\n", Path.GetFileName(ProgrammingAppPath), cmdLineArguments));
            tbOutput.AppendText("Programming started.\n");

            // Re-enabled only in proc_Exited, so a second run cannot start while the tool is
            // running.
            setButtonsEnabledState(false);

            // Create process
            var proc = new Process();
            proc.StartInfo.Arguments = cmdLineArguments;

            // Set executable
            proc.StartInfo.FileName = ProgrammingAppPath;

            // The tools might expect a working path that corresponds to their executable path
            string workingDirectory = Path.GetDirectoryName(ProgrammingAppPath);
            proc.StartInfo.WorkingDirectory = workingDirectory;

            // For displaying the output in an application handling the process
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;

            // Must be false for the standard streams to be redirected.
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.CreateNoWindow = true;

            // Register callbacks
            proc.EnableRaisingEvents = true;
            // Exited is raised only because EnableRaisingEvents is set above.
            proc.Exited += proc_Exited;
            proc.OutputDataReceived += proc_OutputDataReceived;
            // Stderr shares the handler, so its lines are interleaved with stdout and feed the
            // same error scan.
            proc.ErrorDataReceived += proc_OutputDataReceived;

            proc.Start();
            // Both redirected streams are read, otherwise the tool can block when a pipe buffer
            // fills. These calls are valid only after Start.
            proc.BeginOutputReadLine();
            proc.BeginErrorReadLine();

            this.Cursor = Cursors.WaitCursor;
            // The tool's progress is not parsed, so the bar only shows activity until proc_Exited.
            pbProgress.Style = ProgressBarStyle.Marquee;
            pbProgress.MarqueeAnimationSpeed = 30;
        }

        private void setButtonsEnabledState(bool value)
        {
            btnFlashExit.Enabled = value;
            btnProgramFlash.Enabled = value;
            btnMainHexFileDialog.Enabled = value;
        }

        private void tbScriptLocation_TextChanged(object sender, EventArgs e)
        {
            _programmingAppPath = tbProgrammingAppLocation.Text;
        }

        private void tbMainHexFileLocation_TextChanged(object sender, EventArgs e)
        {
            _mainHexFile = tbMainHexFileLocation.Text;
        }

        private void btnFlashClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion


        #region Programming callback functions

        /// <summary>
        /// Called when the programming application finishes
        /// </summary>
        private void proc_Exited(object sender, EventArgs e)
        {
            // Waits until the redirected output has been fully read, so late lines are shown first
            ((Process)sender).WaitForExit();
            // The Invoke is needed to call UI changing functions from the callback
            SafeBeginInvoke(new MethodInvoker(() =>
            {
                setButtonsEnabledState(true);

                this.Cursor = Cursors.Default;

                btnRefresh_Click(null, null);

                tbOutput.ForeColor = Color.Black;

                pbProgress.Style = ProgressBarStyle.Continuous;
                // Success is judged only from the text, case-insensitively. The process exit code
                // is not read, and every line in the box counts, including the echoed command
                // line.
                bool errorOrFail = 
                    tbOutput.Text.ToLower().Contains("error") ||
                    tbOutput.Text.ToLower().Contains("failed");
                if (errorOrFail)
                {
                    // The bar is emptied on failure, and no completion line is written.
                    pbProgress.Value = pbProgress.Minimum;
                }
                else
                {
                    pbProgress.Value = pbProgress.Maximum;
                    tbOutput.AppendText("Programming completed.\n");
                }
            }));
        }

        /// <summary>
        /// Called when the programming application outputs something.
        /// </summary>
        private void proc_OutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            // Append to text box with Invoke to enable access from UI thread
            SafeBeginInvoke(new MethodInvoker(() => {
                // Data is null when a stream closes; empty lines are dropped as well.
                if (!String.IsNullOrEmpty(e.Data))
                {
                    tbOutput.AppendText(e.Data);
                    tbOutput.AppendText("\n");        
                }
            }));
        }

        /// <summary>
        /// Posts the action to the UI thread unless the form is already closed.
        /// </summary>
        private void SafeBeginInvoke(MethodInvoker action)
        {
            try
            {
                this.BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The form's handle is gone, so there is nothing left to update.
            }
        }

        #endregion

        private void btnRefresh_Click(object sender, EventArgs e)
        {
        }

        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tbOutput.Clear();
        }

        private void btnFlashOk_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tbOutput_TextChanged(object sender, EventArgs e)
        {
            // Sets the caret position to the end of the output and scrolls the view there
            tbOutput.SelectionStart = tbOutput.Text.Length;
            tbOutput.ScrollToCaret();
        }
    }
}
