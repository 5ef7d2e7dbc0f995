using System.Runtime.InteropServices;
using System.Text;

namespace DrareLix
{
    /// <summary>
    /// Thin wrapper over the Win32 profile-string functions for one INI file path.
    /// </summary>
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        /// <summary>
        ///  Write Data to the INI File
        /// </summary>
        /// <param name="Section"> Section Name </param>
        /// <param name="Key"> Key Name </param>
        /// <param name="Value"> Value Name </param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // The return value is ignored, so a failed write is silent.
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        ///  Read Data Value From the INI File
        /// </summary>
        /// <param name="Section"> Section Name </param>
        /// <param name="Key"> Key Name </param>
        /// <returns> return Value of key </returns>
        public string IniReadValue(string Section, string Key)
        {
            // Values longer than 255 characters are truncated to fit the 256-character buffer.
            StringBuilder temp = new StringBuilder(256);
            // A missing key or file yields an empty string, the default passed here.
            GetPrivateProfileString(Section, Key, "", temp, 256, this.path);
            return temp.ToString();
        }
    }
}
