using System;
using System.Windows.Forms;

namespace EvnoMex
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// With an argument (full path of the output csv file) the form runs in command-line mode and closes itself.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FormRainfall_from_PD_Table form = new FormRainfall_from_PD_Table(args);
            if (!form.IsDisposed) Application.Run(form);
        }
    }
}
