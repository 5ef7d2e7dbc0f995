/*
 * Shows and stores the job monitor's download settings in a per-user INI file under the local
 * application data folder. The constructor reads three keys through GetConfiguration and sets the
 * controls from them. OK writes them back through SaveConfiguration and closes, while Cancel
 * closes without writing. Browse updates lastUsedPath, which OK then saves. Flags are stored as
 * the strings "1" and "0".
 */
using System;
using System.Windows.Forms;

namespace DrareLix.UI
{
	public partial class JMCForm : Form
	{
        /// <summary>
        /// Folder last chosen in the browse dialog. OK saves it even when Browse was never used, so
        /// the loaded or fallback value is written back.
        /// </summary>
        private string lastUsedPath = string.Empty;

		public JMCForm()
		{
			InitializeComponent();
            lastUsedPath = GetConfiguration("LastUsedPath");
            if (string.IsNullOrEmpty(lastUsedPath))
            {
                // Fallback when the key is missing or empty, matching the designer's initial text.
                lastUsedPath = "C:\\";
            }
            JMC_Edit_LocalPath.Text = lastUsedPath;
            string UseDefaultDownloadFolder = GetConfiguration("UseDefaultDownloadFolder");
            // Only a stored value other than empty or "0" selects the fixed folder; for example,
            // "1" and "yes" both do.
            if (string.IsNullOrEmpty(UseDefaultDownloadFolder) || string.Equals(UseDefaultDownloadFolder, "0"))
            {
                RadioBtn_SpecifyTheDownloadFolder.Checked = true;
                RadioBtn_UseDefaultDownloadFolder.Checked = false;
            }
            else
            {
                RadioBtn_SpecifyTheDownloadFolder.Checked = false;
                RadioBtn_UseDefaultDownloadFolder.Checked = true;
            }

            // Reads the INI file again through the property rather than reusing a value already
            // loaded.
            if (AutoDeleteJobIfDownloadComplete)
            {
                checkBox_AutoDeleteJobIfDownloadComplete.Checked = true;
            }
            else
            {
                checkBox_AutoDeleteJobIfDownloadComplete.Checked = false;
            }
		}

        /// <summary>
        /// Ok button clicked.
        /// </summary>
        private void JMC_Btn_Ok_Click(object sender, EventArgs e)
        {
            SaveConfiguration("LastUsedPath", lastUsedPath);

            if (RadioBtn_SpecifyTheDownloadFolder.Checked)
            {
                SaveConfiguration("UseDefaultDownloadFolder", "0");
            }
            else
            {
                SaveConfiguration("UseDefaultDownloadFolder", "1");
            }

            if (checkBox_AutoDeleteJobIfDownloadComplete.Checked)
            {
                SaveConfiguration("AutoDeleteJob", "1");
            }
            else
            {
                SaveConfiguration("AutoDeleteJob", "0");
            }

            this.Close();
        }

        /// <summary>
        /// Select a folder for download file.
        /// </summary>
        /// <param name="e">Browse button clicked.</param>
        private void JMC_Btn_Browse_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();
            // Starts the dialog at the current folder. On cancel, lastUsedPath and the text box
            // stay unchanged.
            dlg.SelectedPath = lastUsedPath;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                lastUsedPath = dlg.SelectedPath;
                JMC_Edit_LocalPath.Text = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Cancel button clicked.
        /// </summary>
        private void JMC_Btn_Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Get user configuration
        /// </summary>
        public static string GetConfiguration(string key)
        {
            string user_home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // All keys live in section "Section" of this one file. Read and write build the same
            // path, so a saved value is what the next read finds.
            string ini_file_path =  user_home + "\\Autodesk\\BentleyDEx.ini";
            IniFile ini= new IniFile(ini_file_path);
            return ini.IniReadValue("Section", key);
        }

        /// <summary>
        /// Save user configuration.
        /// </summary>
        public static void SaveConfiguration(string key, string value)
        {
            //save configuration on appdata
            string user_home = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string ini_file_path = user_home + "\\Autodesk\\BentleyDEx.ini";
            IniFile ini = new IniFile(ini_file_path);
            ini.IniWriteValue("Section", key, value);
        }

        public static bool AutoDeleteJobIfDownloadComplete
        {
            get
            {
                string value = GetConfiguration("AutoDeleteJob");
                if (string.IsNullOrEmpty(value))
                {
                    return false;
                }
                // Any value other than exactly "1", including "0" or "true", counts as off.
                return value == "1";
            }
        }

        private void RadioBtn_SpecifyTheDownloadFolder_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on any change of this radio button, checked or unchecked, so it does not test
            // Checked. The other handler sets the opposite Enabled state.
            JMC_Btn_Browse.Enabled = false;
        }

        private void RadioBtn_UseDefaultDownloadFolder_CheckedChanged(object sender, EventArgs e)
        {
            JMC_Btn_Browse.Enabled = true;
        }
	}
}
