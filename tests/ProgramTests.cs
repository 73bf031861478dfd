/*
 * Runs the program's entry point two ways and checks what it leaves behind. The first test calls
 * the entry point in this process with six arguments. A one-time Application.Idle handler drives
 * the opened IconFInder window and closes it, so the call returns. The second test runs a copied
 * build under mono with no arguments and reads its standard output.
 */
using FilesDetailsFinder;
using IconFinder.Common;
using IconFinder.DatabaseReader;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IconFinder.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void Main_WithSixArguments_OpensTheWindowWhoseButtonDoesTheWork()
        {
            // A fresh name per run keeps the ICONS count below at exactly one despite earlier
            // runs.
            string strName = "window" + Guid.NewGuid().ToString("N");
            string[] arrArgs = { StandIn.ImageFolder(strName), "", "Outbox", "FMT", "FORM", "LAUNCH" };
            string[] arrListed = null;
            string strMessage = null;
            EventHandler onIdle = null;
            onIdle = (sender, e) =>
            {
                // Unsubscribes first so the handler runs once, because Idle fires repeatedly while
                // the loop runs.
                Application.Idle -= onIdle;
                Form objForm = Application.OpenForms.Cast<Form>().Single(f => f is IconFInder);
                try
                {
                    arrListed = ((ComboBox)objForm.Controls["cmbDatabases"]).Items.Cast<DatabaseObject>().Select(d => d.DisplayName).ToArray();
                    ((Button)objForm.Controls["btnMoveIcons"]).PerformClick();
                    strMessage = objForm.Controls["lblMessage"].Text;
                }
                finally
                {
                    // Closing the window in finally lets the message loop end, so the entry point
                    // call returns even when a control lookup throws.
                    objForm.Close();
                }
            };
            Application.Idle += onIdle;

            // Blocks until the window closes, while the Idle handler does its work on this same
            // thread.
            typeof(IconFInder).Assembly.EntryPoint.Invoke(null, new object[] { arrArgs });

            Assert.Equal(arrArgs[0], GlobalVariables.ImgDirectory);
            Assert.Equal("LAUNCH", GlobalVariables.LAUNCHDATA);
            Assert.Equal(new[] { "PRODUCTION", "TRAINING" }, arrListed);
            Assert.Equal("Icons moved into PRODUCTION.", strMessage);
            Assert.Equal(1, StandIn.Count("select count(*) from dbo.ICONS where NAME = @Param1", strName));
            Assert.Equal(1, StandIn.Count("select count(*) from dbo.DYNAMICLAUNCH where ICONKEY = @Param1", GlobalVariables.IconKey));
            Assert.Equal(0, StandIn.Count("select count(*) from dbo.DOCUMENT where DOCTYPE = 'OUTBOX' and FACTIVE = 1"));
        }

        [Fact]
        public void Main_WithoutArguments_AsksForTheIconDirectory()
        {
            // A copy of the program whose DBSettings.xml makes an opened window log its message.
            string strFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // Copies the whole test output folder so the program runs beside its dependencies but
            // reads its own settings file.
            foreach (string strFile in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(strFile, Path.Combine(strFolder, Path.GetFileName(strFile)));
            // Removes any copied log, so the last assertion only sees a log written by this run.
            File.Delete(Path.Combine(strFolder, "Medtech.Global.log"));
            File.WriteAllText(Path.Combine(strFolder, "DBSettings.xml"), "<Databases />");
            ProcessStartInfo objStartInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(strFolder, "FilesDetailsFinder.exe") + "\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process objProcess = Process.Start(objStartInfo))
            {
                // A process still running after 60000 ms is killed before the assertion fails, so
                // it does not outlive the test.
                bool blnExited = objProcess.WaitForExit(60000);
                if (!blnExited)
                    objProcess.Kill();
                Assert.True(blnExited);
                Assert.Contains("Please pass Icon Directory as Arguement", objProcess.StandardOutput.ReadToEnd());
                Assert.False(File.Exists(Path.Combine(strFolder, "Medtech.Global.log")));
            }
        }
    }
}
