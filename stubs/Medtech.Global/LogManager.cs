// Stand-in for the Medtech.Global logging library, which can't be had here: LogManager appends each
// message with its type and the exception's message to Medtech.Global.log in the program's folder.
using System;
using System.IO;

namespace Medtech.Global
{
    public class LogManager
    {
        public enum LogType { General, Error }

        public void LogMessage(string message, Exception exception, LogType logType)
        {
            string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1} {2} {3}", DateTime.Now, logType, message, exception == null ? "" : exception.Message);
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Medtech.Global.log"), strLine.TrimEnd() + Environment.NewLine);
        }
    }
}
