/*
 * Runs raw parameterised SQL through an Entity Framework context for the icon importer: existence
 * checks and inserts on ICONS and DYNAMICLAUNCH, plus a bulk deactivation of outbox documents.
 * Each method opens a new IconEntities context on the given connection string and disposes it
 * before returning. The launch methods read the key from the global IconKey rather than from a
 * parameter.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using static IconFinder.Common.GlobalVariables;


namespace IconFinder.DAL
{
    public class UploadIconToDB
    {
        public bool CheckDynamicLaunchExists(string ConnectionString)
        {
            string strSQL;
            bool bReturn;


            using (IconEntities db = new IconEntities(ConnectionString))
            {
                // Ends true if a launch row for IconKey exists on the InternalOffice page;
                // otherwise the second query decides, giving true only if some launch row has
                // IconKey and that key also appears in ICONS.
                bReturn = true;

                strSQL = "select * from dbo.DYNAMICLAUNCH" +
                   " where ICONKEY = @Param1 AND LAUNCHPAGE='InternalOffice'";

                var objLaunch = db.DYNAMICLAUNCH.SqlQuery(strSQL, new SqlParameter("Param1", IconKey)).FirstOrDefault<DYNAMICLAUNCH>();
                if (objLaunch == null)
                    strSQL = "SELECT * FROM dbo.DYNAMICLAUNCH " +
                        " WHERE ICONKEY IN (SELECT icon.iconKey from dbo.ICONS as icon where icon.iconKey=@Param1)";
                    var objIconLaunch = db.DYNAMICLAUNCH.SqlQuery(strSQL, new SqlParameter("Param1", IconKey)).FirstOrDefault<DYNAMICLAUNCH>();
                    if (objIconLaunch == null)
                    {
                        bReturn = false;
                    }

                return bReturn;
            }
        }
        public void InsertDynamicLaunch(string ConnectionString)
        {
            string strSQL;

            using (IconEntities ctx = new IconEntities(ConnectionString))
            {
                // Every column but the display text and key is fixed, so each call adds one
                // InternalOffice outbox folder entry; the key is trimmed before insert.
                strSQL = "INSERT INTO dbo.DYNAMICLAUNCH" +
                    " (LAUNCHPAGE, GROUPNUMBER, SUBGROUPNUMBER, GROUPSEQ, SUBGROUPSEQ, SECURITYKEY, CATEGORY, DISPLAYTEXT, ICONSIZE, ICONKEY, ACTION, NAVIGATETYPE, HINT, TRANSEQ, TRANCODE, CREATEDTIME, USERNAME, FACTIVE, ISFAVORITE) " +
                    " VALUES('InternalOffice',1,1,200,100,'A',0, @Param2,2,@Param1 ,'InboxForm' ,'folder','Outbox folder',1200,'IQA',getdate(),'Admin',1,0)";
                ctx.Database.ExecuteSqlCommand(strSQL
                    , new SqlParameter("Param1", IconKey.Trim())
                    , new SqlParameter("Param2", "Outbox")
                    );

            }
        }
        public bool CheckIsAlreadyExists(string ConnectionString, string strIconName)
        {
            bool bReturn = true;

            string strSQL;

            using (IconEntities db = new IconEntities(ConnectionString))
            {
                // Only active rows count, so a name whose rows all have FACTIVE 0 is reported as
                // absent and can be inserted again.
                strSQL = "select * from dbo.ICONS" +
                   " where NAME = @Param1" +
                   " and FACTIVE=1";
                var objIcon = db.ICONS.SqlQuery(strSQL, new SqlParameter("Param1", strIconName)).FirstOrDefault<ICONS>();

                if (objIcon == null)
                {
                    bReturn = false;
                }

                return bReturn;

            }
        }

        public void InsertIconsToDB(string ConnectionString, string strIconName, byte[] arrImage)
        {
            string strSQL;

            using (IconEntities ctx = new IconEntities(ConnectionString))
            {

                // New icons are always stored active, with the image bytes as given.
                strSQL = "INSERT INTO dbo.ICONS" +
                    " (NAME, IMAGE, FACTIVE)" +
                    " VALUES" +
                    "  (@Param1" +
                    " , @Param2, 1)";
                ctx.Database.ExecuteSqlCommand(strSQL
                    , new SqlParameter("Param1", strIconName)
                    , new SqlParameter("Param2", arrImage)
                    );

            }
        }
        public void UpdateOutboxDocumentActive(string ConnectionString)
        {
            using (IconEntities ctx = new IconEntities(ConnectionString))
            {
                // Deactivates every OUTBOX document in one statement with no other filter; errors
                // propagate to the caller.
                ctx.Database.ExecuteSqlCommand(
                            "UPDATE dbo.DOCUMENT"
                            + " SET FACTIVE = 0"
                            + " WHERE DOCTYPE='OUTBOX'");

            }
        }
    }
}
