/*
 * Small helpers over the shared globals: one writes a general log entry, the other resets the
 * global IconKey.
 */
using System;
using System.Data.SqlClient;
using IconFinder.Common;
using static IconFinder.Common.GlobalVariables;

namespace IconFinder.DAL
{
    public class CommonFunctions
    {
        /// <summary>
        /// Write Log
        /// </summary>
        /// <param name="sError"></param>
        public void WriteLog(string sError)
        {
            logManager.LogMessage(sError, null, Medtech.Global.LogManager.LogType.General);
        }

        public void CreateIconKey()
        {
            IconKey = string.Empty;
            // The key joins the current tick count and the current time as text, taken from two
            // separate clock reads.
            IconKey = DateTime.Now.Ticks + "_" + DateTime.Now;
        }
    }
}
