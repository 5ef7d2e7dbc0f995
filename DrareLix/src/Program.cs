using System;
using System.Windows.Forms;

namespace DrareLix
{
    /// <summary>
    /// Civil Engineering Data Translator App Entry
    /// </summary>
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Forces TLS 1.2 before any sign-in or job request, because .NET Framework 4.7 may
            // otherwise offer older protocols that the cloud service can refuse.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Blocks until the monitor window closes; the profile image is only deleted
            // afterwards, so it stays available while the window shows it.
            Commands.ShowJobMonitor();

            Commands.DeleteProfileImage();
        }
        /// <summary>
        /// check if the beta version is expired
        /// </summary>
        /// <param name="dt">DEAD Day</param>
        /// <returns>is expired?</returns>
        private static bool CheckTime(DateTime dt)
        {
            // Compares local time against the cutoff, so changing the system clock moves the
            // result; returns false once expired.
            if (DateTime.Now > dt)
            {
                MessageBox.Show("The Autodesk® Civil Engineering Data Translator Beta has expired. Please uninstall it and install a new version when it becomes available.",
         "Expiration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return true;
        }
    }
}
