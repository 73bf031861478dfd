/*
 * Entry point of the icon finder: copies the six command-line arguments into GlobalVariables by
 * fixed position, then shows the IconFInder form on a single-threaded apartment UI thread.
 */
using IconFinder.Common;
using IconFinder.DatabaseReader;
using System;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace FilesDetailsFinder
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // All six positional arguments are read; with fewer the usage message is printed and
            // the window is not opened.
            if (args.Length > 5)
            {
                GlobalVariables.ImgDirectory = args[0];
                GlobalVariables.IconKey = args[1];
                GlobalVariables.Description = args[2];
                GlobalVariables.FormatCode = args[3];
                GlobalVariables.FORMTYPE = args[4];
                GlobalVariables.LAUNCHDATA = args[5];
            }
            else
            {
                Console.WriteLine("Please pass Icon Directory as Arguement");
                Application.Exit();
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Run blocks until the form closes.
            Application.Run(new IconFInder());
        }
    }
}
