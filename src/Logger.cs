using System;
using System.Configuration;
using System.IO;
using System.Web.Hosting;

namespace SolsaRa
{
    /// <summary>
    /// Appends lines to the site's log file, named by the appSettings key "LogFile".
    /// </summary>
    public static class Logger
    {
        private static readonly object fileLock = new object();

        public static void WriteLog(string message)
        {
            string path = HostingEnvironment.MapPath(ConfigurationManager.AppSettings["LogFile"]);
            lock (fileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }
    }
}
