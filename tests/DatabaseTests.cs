/*
 * Runs IconReader's three database steps and DBSettings.LoadDatabases against the server named in
 * DBSettings.xml, then checks the resulting rows with direct ADO.NET queries. StandIn gives the
 * tests one-value queries and fresh folders of images. GUID suffixes keep each run's rows apart
 * from rows that earlier runs left behind. The calls under test take no folder, key or config
 * arguments, so each test first sets the static GlobalVariables or ServerContext properties.
 */
using IconFinder.BAL;
using IconFinder.Common;
using IconFinder.DatabaseReader;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IconFinder.Tests
{
    /// <summary>
    /// The SQL Server stand-in that the README's test command starts, reached through DBSettings.xml.
    /// </summary>
    internal static class StandIn
    {
        /// <summary>
        /// The connection string is read once, from the Connectionstring element under the root,
        /// the first time StandIn is used; a missing file or element fails at that point.
        /// </summary>
        public static readonly string ConnectionString = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBSettings.xml")).Root.Element("Connectionstring").Value;

        public static object Scalar(string strSQL, string strParam = null)
        {
            using (SqlConnection con = new SqlConnection(ConnectionString))
            using (SqlCommand cmd = new SqlCommand(strSQL, con))
            {
                // @Param1 is always bound, as an empty string when none is given, so any query may
                // use it or leave it out.
                cmd.Parameters.AddWithValue("@Param1", strParam ?? "");
                con.Open();
                return cmd.ExecuteScalar();
            }
        }

        public static int Count(string strSQL, string strParam = null)
        {
            return Convert.ToInt32(Scalar(strSQL, strParam));
        }

        /// <summary>
        /// A new folder holding a PNG named "name.png" for each of the names.
        /// </summary>
        public static string ImageFolder(params string[] arrNames)
        {
            string strFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            // One blank 64 by 48 bitmap is saved under every name, so the files of one folder all
            // hold the same image.
            using (Bitmap objBitmap = new Bitmap(64, 48))
                foreach (string strName in arrNames)
                    objBitmap.Save(Path.Combine(strFolder, strName + ".png"), ImageFormat.Png);
            return strFolder;
        }
    }

    public class DatabaseTests
    {
        [Fact]
        public void MigrateIconsToDB_StoresEachImageOnceAsA32PixelGif()
        {
            string strSuffix = Guid.NewGuid().ToString("N");
            string strFolder = StandIn.ImageFolder("home" + strSuffix);
            // This JPEG has a second dot, an upper-case extension and a 20 by 40 size; it is
            // expected under the name "print" plus the suffix, without ".v2.JPG".
            using (Bitmap objBitmap = new Bitmap(20, 40))
                objBitmap.Save(Path.Combine(strFolder, "print" + strSuffix + ".v2.JPG"), ImageFormat.Jpeg);
            // The text file and the .gif that is not an image must both stay out of ICONS; the
            // second is expected in the log as skipped.
            File.WriteAllText(Path.Combine(strFolder, "notes" + strSuffix + ".txt"), "not an icon");
            File.WriteAllText(Path.Combine(strFolder, "broken" + strSuffix + ".gif"), "not an image");
            GlobalVariables.ImgDirectory = strFolder;

            new IconReader().MigrateIconsToDB(StandIn.ConnectionString);
            // On the second run every name is already stored, so a count of one below shows that
            // existing icons are not added again.
            new IconReader().MigrateIconsToDB(StandIn.ConnectionString);

            foreach (string strName in new[] { "home" + strSuffix, "print" + strSuffix })
            {
                Assert.Equal(1, StandIn.Count("select count(*) from dbo.ICONS where NAME = @Param1 and FACTIVE = 1", strName));
                byte[] arrImage = (byte[])StandIn.Scalar("select IMAGE from dbo.ICONS where NAME = @Param1", strName);
                using (Image objIcon = Image.FromStream(new MemoryStream(arrImage)))
                {
                    Assert.Equal(ImageFormat.Gif, objIcon.RawFormat);
                    Assert.Equal(new Size(32, 32), objIcon.Size);
                }
            }
            // || is SQLite's string concatenation, which the server here runs as written; the
            // count of 2 leaves out the text file and the broken .gif.
            Assert.Equal(2, StandIn.Count("select count(*) from dbo.ICONS where NAME like '%' || @Param1", strSuffix));
            string strLog = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Medtech.Global.log"));
            Assert.Contains("home" + strSuffix + ".png-Already Exists", strLog);
            Assert.Contains("Error File Skipped(Error in Processing)", strLog);
        }

        [Fact]
        public void SaveDynamicLaunch_AddsOneEntryForTheIconKey()
        {
            GlobalVariables.ImgDirectory = Path.GetTempPath();
            GlobalVariables.IconKey = "KEY-" + Guid.NewGuid().ToString("N");

            new IconReader().SaveDynamicLaunch(StandIn.ConnectionString);
            // After two calls there must still be one row, so an entry for a key that already
            // exists is not added again.
            new IconReader().SaveDynamicLaunch(StandIn.ConnectionString);

            Assert.Equal(1, StandIn.Count("select count(*) from dbo.DYNAMICLAUNCH where ICONKEY = @Param1 and LAUNCHPAGE = 'InternalOffice'", GlobalVariables.IconKey));
        }

        [Fact]
        public void UpdateOutboxDocumentActive_DeactivatesOnlyOutboxDocuments()
        {
            GlobalVariables.ImgDirectory = Path.GetTempPath();

            new IconReader().UpdateOutboxDocumentActive(StandIn.ConnectionString);

            Assert.Equal(0, StandIn.Count("select count(*) from dbo.DOCUMENT where DOCTYPE = 'OUTBOX' and FACTIVE = 1"));
            // The test data holds two active documents of other types, and they must stay active.
            Assert.Equal(2, StandIn.Count("select count(*) from dbo.DOCUMENT where DOCTYPE <> 'OUTBOX' and FACTIVE = 1"));
        }

        [Fact]
        public void LoadDatabases_ListsThePracticeDatabases()
        {
            ServerContext.ConfigManagerConnectionString = StandIn.ConnectionString;
            List<DatabaseObject> lstDatabases;
            string strErrorMessage;

            Assert.Equal(0, DBSettings.LoadDatabases(1, out lstDatabases, out strErrorMessage));

            // The names are sorted, so the order LoadDatabases returns is not checked.
            Assert.Equal(new[] { "PRODUCTION", "TRAINING" }, lstDatabases.Select(d => d.DisplayName).OrderBy(n => n));
            Assert.True(lstDatabases.Single(d => d.ConfigKey == "PRODUCTION").Primary);
            Assert.False(lstDatabases.Single(d => d.ConfigKey == "TRAINING").Primary);
            Assert.Equal("Data Source=127.0.0.1,1433;Initial Catalog=TRAINING;User ID=sa;Password=stand-in", lstDatabases.Single(d => d.ConfigKey == "TRAINING").ConfigValue);

            string strValue;
            // The lower-case key still finds TRAINING, so GetValue matches keys regardless of
            // case.
            Assert.Equal(0, ConfigClient.GetValue("training", out strValue, "Databases", "NA"));
            Assert.Equal("Data Source=127.0.0.1,1433;Initial Catalog=TRAINING;User ID=sa;Password=stand-in", strValue);

            ApplicationContexts.CustomerCode = "0";
            // An unknown practice gives 1, a message and an empty list rather than null.
            Assert.Equal(1, DBSettings.LoadDatabases(0, out lstDatabases, out strErrorMessage));
            Assert.Equal("Practice does not exists with code as 0", strErrorMessage);
            Assert.Empty(lstDatabases);
        }
    }
}
