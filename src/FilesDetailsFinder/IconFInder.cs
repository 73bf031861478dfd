/*
 * Runs the icon move on a database the user picks. On load it checks DBSettings.xml beside the
 * executable, puts its connection string and practice code into ServerContext and
 * ApplicationContexts, and binds the practice's DatabaseObject list to the combo. The click
 * handler takes the chosen entry's ConfigValue and runs three IconReader steps on it in order.
 * Every message shown to the user is also written to the log.
 */
using IconFinder.BAL;
using IconFinder.Common;
using IconFinder.DAL;
using IconFinder.DatabaseReader;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace FilesDetailsFinder
{
    /// <summary>
    /// Main window: lists the practice's databases named in DBSettings.xml and moves the image
    /// folder's icons into the chosen one.
    /// </summary>
    public partial class IconFInder : Form
    {
        CommonFunctions objCommonFunctions = new CommonFunctions();

        public IconFInder()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Validates DBSettings.xml beside the program, then lists the practice's databases.
        /// </summary>
        private void IconFInder_Load(object sender, EventArgs e)
        {
            string strErrorMessage;
            string strDBSettingsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBSettings.xml");
            if (!DBSettings.ValidateDBSetting(true, strDBSettingsPath, out strErrorMessage))
            {
                ShowMessage(strErrorMessage);
                // Returning here leaves the move button disabled, as the designer set it.
                return;
            }

            XElement objDatabases = XDocument.Load(strDBSettingsPath).Element("Databases");
            ServerContext.ConfigManagerConnectionString = objDatabases.Element("Connectionstring").Value;
            ApplicationContexts.CustomerCode = objDatabases.Attribute("PracticeCode").Value;

            long lngPracticeCode;
            // A code that doesn't parse leaves lngPracticeCode at 0, and LoadDatabases is then
            // asked for practice 0.
            long.TryParse(ApplicationContexts.CustomerCode, out lngPracticeCode);
            List<DatabaseObject> lstDatabases;
            if (DBSettings.LoadDatabases(lngPracticeCode, out lstDatabases, out strErrorMessage) != 0)
            {
                ShowMessage(strErrorMessage);
                return;
            }
            cmbDatabases.DisplayMember = "DisplayName";
            cmbDatabases.DataSource = lstDatabases;
            // A non-empty list makes the bound combo select its first entry, so the click handler
            // never reads a null SelectedItem.
            btnMoveIcons.Enabled = lstDatabases.Count > 0;
        }

        /// <summary>
        /// Moves the icons, adds the Outbox launch entry and deactivates the outbox documents in the
        /// chosen database.
        /// </summary>
        private void btnMoveIcons_Click(object sender, EventArgs e)
        {
            DatabaseObject objDatabase = (DatabaseObject)cmbDatabases.SelectedItem;
            // A key already in GlobalVariables is kept; only a missing one is created.
            if (string.IsNullOrEmpty(GlobalVariables.IconKey))
                objCommonFunctions.CreateIconKey();

            IconReader objIconReader = new IconReader();
            // ConfigValue is the database's connection string, as the tests' TRAINING entry shows.
            objIconReader.MigrateIconsToDB(objDatabase.ConfigValue);
            objIconReader.SaveDynamicLaunch(objDatabase.ConfigValue);
            objIconReader.UpdateOutboxDocumentActive(objDatabase.ConfigValue);
            ShowMessage("Icons moved into " + objDatabase.DisplayName + ".");
        }

        private void ShowMessage(string strMessage)
        {
            lblMessage.Text = strMessage;
            objCommonFunctions.WriteLog(strMessage);
        }
    }
}
