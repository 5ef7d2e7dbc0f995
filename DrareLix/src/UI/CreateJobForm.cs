/*
 * Confirms and submits a batch of translation jobs. The caller passes a map from source file path
 * to JobSettings, and the constructor lists each file name with its job type. Submit walks the map
 * in order. For each file it zips the file into the temp folder, uploads it through
 * BelretecForgeJobManager, and creates the job from the returned URN. It then deletes the zip.
 */
using ForgeManager;
using RenbeTo;
using RenbeTo.Models;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DrareLix.UI
{
    /// <summary>
    /// Lists the files to submit with their job types; Submit zips and uploads each one and
    /// creates its job.
    /// </summary>
    public class CreateJobForm : Form
    {
        /// <summary>
        /// Keys are full source paths, and both the zip name and the upload derive from them.
        /// </summary>
        private readonly Dictionary<string, JobSettings> jobs;
        private ListView listView_Jobs;
        private Button button_Submit;
        private Button button_Cancel;

        public CreateJobForm(Dictionary<string, JobSettings> jobs)
        {
            this.jobs = jobs;
            InitializeComponent();

            foreach (KeyValuePair<string, JobSettings> job in jobs)
            {
                listView_Jobs.Items.Add(new ListViewItem(new string[] { Path.GetFileName(job.Key), Commands.ConvertJobTypeToString(job.Value.JobType) }));
            }
        }

        /// <summary>
        /// Uploads each file, zipped under its object name, and creates a job for it with the
        /// metadata of ForgeIndexJson.CreateForgeIndexJson and the file's own settings. A failed
        /// upload is shown and its job is not created.
        /// </summary>
        private void button_Submit_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            foreach (KeyValuePair<string, JobSettings> job in jobs)
            {
                // The object name is built from job type, current time and source path, and serves
                // as the temp zip's file name.
                string zipFilePath = Path.Combine(Path.GetTempPath(), BelretecJobUtility.GetObjectName(job.Value.JobType, DateTime.Now, job.Key));
                Zip.CompressFile(job.Key, zipFilePath);
                string urn = BelretecForgeJobManager.Instance.UploadFile(zipFilePath);
                if (string.IsNullOrEmpty(urn))
                {
                    File.Delete(zipFilePath);
                    MessageBox.Show(string.Format("Failed to upload \"{0}\". Its job was not created.", Path.GetFileName(job.Key)), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }

                JobMetadata jobMeta = ForgeIndexJson.CreateForgeIndexJson(job.Value.JobType, zipFilePath, job.Value.UnitType, urn).Metadata.Parameters.DirectParams;
                jobMeta.Parameters.Settings = job.Value;
                // The zip path goes along with the URN, and the zip is deleted only after
                // CreateJob returns.
                BelretecForgeJobManager.Instance.CreateJob(urn, jobMeta, zipFilePath);
                File.Delete(zipFilePath);
            }
            Cursor = Cursors.Default;

            // The form closes with OK even when some uploads failed; each failure was already
            // reported in its own message box.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void InitializeComponent()
        {
            this.listView_Jobs = new ListView();
            this.button_Submit = new Button();
            this.button_Cancel = new Button();
            this.SuspendLayout();

            this.listView_Jobs.Columns.Add(Resource.JobMonitor_Column_JobName, 260);
            this.listView_Jobs.Columns.Add(Resource.JobMonitor_Column_Type, 180);
            this.listView_Jobs.FullRowSelect = true;
            this.listView_Jobs.Location = new Point(12, 12);
            this.listView_Jobs.Name = "listView_Jobs";
            this.listView_Jobs.Size = new Size(460, 140);
            this.listView_Jobs.View = View.Details;

            this.button_Submit.Location = new Point(310, 162);
            this.button_Submit.Name = "button_Submit";
            this.button_Submit.Size = new Size(78, 23);
            this.button_Submit.Text = "Submit";
            this.button_Submit.Click += new EventHandler(this.button_Submit_Click);

            this.button_Cancel.DialogResult = DialogResult.Cancel;
            this.button_Cancel.Location = new Point(394, 162);
            this.button_Cancel.Name = "button_Cancel";
            this.button_Cancel.Size = new Size(78, 23);
            this.button_Cancel.Text = "Cancel";

            this.AcceptButton = this.button_Submit;
            this.CancelButton = this.button_Cancel;
            this.ClientSize = new Size(484, 197);
            this.Controls.AddRange(new Control[] { this.listView_Jobs, this.button_Submit, this.button_Cancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateJobForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Create Translation Job";
            this.ResumeLayout(false);
        }
    }
}
