using System;
using System.Windows.Forms;

namespace TalbeNia
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // The display rule names its images relative to the program's folder.
            Environment.CurrentDirectory = Application.StartupPath;
            Application.EnableVisualStyles();
            Application.Run(new MainForm());
        }
    }
}
