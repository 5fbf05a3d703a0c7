using System;
using System.IO;
using System.Windows.Forms;
using Ulpbt;

namespace LEControlPanel
{
    static class Program
    {
        /// <summary>
        /// Loads the GATT UUID names shipped beside the program, then runs the main window.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            GattUuid.PopulateFromFile(Path.Combine(Application.StartupPath, "GattUuids.txt"));
            CommandlineArgumentParser parser = new CommandlineArgumentParser(args);
            Application.Run(new MainForm(parser));
        }
    }
}
