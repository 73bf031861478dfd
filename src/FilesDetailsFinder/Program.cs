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
            // All six positional arguments are read once any are given, so fewer than six throws
            // IndexOutOfRangeException before the window opens.
            if (args.Length > 0)
            {
                GlobalVariables.ImgDirectory = Convert.ToString(args[0]);
                GlobalVariables.IconKey = Convert.ToString(args[1]);
                GlobalVariables.Description = Convert.ToString(args[2]);
                GlobalVariables.FormatCode = Convert.ToString(args[3]);
                GlobalVariables.FORMTYPE = Convert.ToString(args[4]);
                GlobalVariables.LAUNCHDATA = Convert.ToString(args[5]);
            }
            else
            {
                Console.WriteLine("Please pass Icon Directory as Arguement");
                // Application.Exit does not stop Main here, so the window is still shown with the
                // globals left unset.
                Application.Exit();
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new IconFInder());
        }
    }
}
