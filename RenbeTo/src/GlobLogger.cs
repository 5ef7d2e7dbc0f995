using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

namespace RenbeTo
{
    /// <summary>
    /// Appends lines to a single log file under local application data. Logging failures go to
    /// Trace and never reach the caller.
    /// </summary>
    public class GlobLogger
    {
        public static void WriteLog(string name, string value)
        {
            WriteLog(String.Format("{0} : {1}", name, value));
        }

        public static void WriteExceptionLog(string msg)
        {
            WriteLog("Exception", msg);
        }

        
        public static void WriteLog(String txt)
        {
            try
            {
                // The directory is created on first use. The backslash separator assumes Windows
                // paths.
                string dirPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CEDTLOG";
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }
                using (StreamWriter log = new StreamWriter(Path.Combine(dirPath, "GlobLogger.log"), true))
                {
                    string fullName = Assembly.GetCallingAssembly().FullName;
                    // Keeps only the simple assembly name, the part of FullName before the first
                    // comma.
                    string assemblyName = fullName.Split(',')[0];
                    // The timestamp uses HH, a 24-hour clock, so entries sort in time order.
                    log.WriteLine(string.Format("{0} [{1}] : {2}", DateTime.Now.ToString("yyyyMMddHHmmss:"), assemblyName, txt));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Exception (WriteLog) Details：" + ex.Message);
            }
        }

        /// <summary>
        /// If use this function in method, there will be start with method name of this method in log file
        /// </summary>
        public static void WriteLogStartMethod()
        {
            // Frame 1 is the method that called this one. ToString gives e.g. "Void Run()", and
            // the second space-separated token is "Run()".
            StackTrace st = new StackTrace();
            MethodBase mb = st.GetFrame(1).GetMethod();
            WriteLog("Start : " + mb.ToString().Split(' ')[1]);
        }
    }
}
