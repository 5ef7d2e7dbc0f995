/*
 * Shows the signed-in user's jobs in a grid and keeps it current. RefreshJobs reloads the list
 * from BelretecForgeJobManager and matches rows to jobs by id. It runs at construction, on each
 * timer tick, and after a new job, a delete or a download-triggered delete. Clicking a complete
 * job's Result link downloads its result on a pool thread and brings the outcome back to the grid;
 * the View icon then opens the download folder. The buttons start a new job through NewJobForm and
 * Commands, delete selected jobs, or open the settings and about dialogs.
 */
using ForgeManager;
using RenbeTo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace DrareLix.UI
{
    /// <summary>
    /// The user's jobs of the last 24 hours (the bucket keeps files as long), refreshed on a
    /// timer, with the buttons that act on them.
    /// </summary>
    public class JobMonitor : UserControl
    {
        private DataGridView dataGridView_Jobs;
        private DataGridViewTextBoxColumn column_JobName;
        private DataGridViewTextBoxColumn column_Type;
        private DataGridViewTextBoxColumn column_SubmitTime;
        private DataGridViewTextBoxColumn column_UpdateTime;
        private DataGridViewTextBoxColumn column_Status;
        private DataGridViewLinkColumn column_Result;
        private DataGridViewImageColumn column_View;
        private Button button_NewJob;
        private Button button_Delete;
        private Button button_Settings;
        private Button button_About;
        private System.Windows.Forms.Timer timer_Refresh;
        /// <summary>
        /// Replaced wholesale on each refresh. Download looks jobs up here by id, so it sees the
        /// list last shown.
        /// </summary>
        private List<ForgeJob> jobs = new List<ForgeJob>();

        public JobMonitor()
        {
            InitializeComponent();
            // Filled once before the timer starts, so the grid is not empty for the first five
            // seconds.
            RefreshJobs();
            timer_Refresh.Start();
        }

        /// <summary>
        /// Brings the rows in line with the job manager's list: a row a job, keyed by the job id
        /// in its Tag.
        /// </summary>
        private void RefreshJobs()
        {
            // Passes now minus 24 hours. The cast throws unless the returned object is a
            // List<ForgeJob> at run time.
            jobs = (List<ForgeJob>)BelretecForgeJobManager.Instance.GetMyJobs(DateTime.Now.AddDays(-1));

            // Rows are copied to a list first, because removing from Rows while enumerating it
            // would fail. A row is removed when its id is no longer in the list, for example after
            // a delete or once the job falls outside the day.
            foreach (DataGridViewRow row in dataGridView_Jobs.Rows.Cast<DataGridViewRow>().ToList())
            {
                if (!jobs.Exists((p) => { return p.Id == (string)row.Tag; }))
                {
                    dataGridView_Jobs.Rows.Remove(row);
                }
            }

            foreach (ForgeJob job in jobs.ToList())
            {
                // Existing rows are updated in place, which keeps their Result text and View path
                // between refreshes.
                DataGridViewRow row = dataGridView_Jobs.Rows.Cast<DataGridViewRow>().FirstOrDefault((p) => { return (string)p.Tag == job.Id; });
                if (row == null)
                {
                    row = dataGridView_Jobs.Rows[dataGridView_Jobs.Rows.Add()];
                    row.Tag = job.Id;
                    // New rows start with a blank picture; the View icon appears only after a
                    // download.
                    row.Cells[column_View.Index].Value = Resource.generic_blank.ToBitmap();
                }

                row.Cells[column_JobName.Index].Value = job.FileName;
                row.Cells[column_Type.Index].Value = Commands.ConvertJobTypeToString(job.JobType);
                row.Cells[column_SubmitTime.Index].Value = job.SubmittedAt.ToString();
                // A job's last update is its finish time once it no longer runs.
                row.Cells[column_UpdateTime.Index].Value = job.State > JobState.Busy ? job.UpdatedAt.ToString() : string.Empty;
                row.Cells[column_Status.Index].Value = ConvertJobStateToString(job.State);
                // The Download link is written only into an empty cell, so later ticks do not
                // overwrite the Downloading, Re-download, failed or cancelled texts.
                if (job.State == JobState.Complete && string.IsNullOrEmpty((string)row.Cells[column_Result.Index].Value))
                {
                    row.Cells[column_Result.Index].Value = Resource.JobMonitor_Message_Download;
                }
            }
        }

        /// <summary>
        /// Any state not listed maps to an empty string.
        /// </summary>
        private static string ConvertJobStateToString(JobState state)
        {
            switch (state)
            {
                case JobState.Idle:
                    return Resource.JobMonitor_JobState_Idel;
                case JobState.Queued:
                    return Resource.JobMonitor_JobState_Queued;
                case JobState.Delivered:
                    return Resource.JobMonitor_JobState_Delivered;
                case JobState.Busy:
                    return Resource.JobMonitor_JobState_InProgress;
                case JobState.Cancelled:
                    return Resource.JobMonitor_JobState_Cancelled;
                case JobState.Complete:
                    return Resource.JobMonitor_JobState_Complete;
                case JobState.Aborted:
                    return Resource.JobMonitor_JobState_Aborted;
                case JobState.TimedOut:
                    return Resource.JobMonitor_JobState_TimedOut;
            }
            return string.Empty;
        }

        /// <summary>
        /// This is a Windows Forms timer, so the handler runs on the UI thread every 5000 ms, as
        /// set in InitializeComponent.
        /// </summary>
        private void timer_Refresh_Tick(object sender, EventArgs e)
        {
            RefreshJobs();
        }

        private void button_NewJob_Click(object sender, EventArgs e)
        {
            string file = Utilities.GetSingleFile("Source Files (*.tin, *.gpk, *.dtm, *.alg, *.dwg)|*.tin;*.gpk;*.dtm;*.alg;*.dwg");
            // An empty string means no file was chosen.
            if (file != string.Empty)
            {
                NewJob(file);
            }
        }

        /// <summary>
        /// Sets Commands' source file, asks what its job needs and submits it through
        /// Commands.DoUploadSourceFile. Cancel in any dialog submits nothing.
        /// </summary>
        public void NewJob(string file)
        {
            // For example, 'Road.TIN' gives 'tin', which matches SourceFileType.tin; the name
            // lookup is case-sensitive, hence the lower-casing. 'Road.xyz' gives
            // SourceFileType.none.
            string extension = Path.GetExtension(file).TrimStart('.').ToLower();
            // These statics are shared state read by NewJobForm's constructor and by
            // Commands.DoUploadSourceFile, so they must be set before the dialog is created.
            Commands._sourceFilePath = file;
            Commands._sourceFileType = Enum.GetNames(typeof(SourceFileType)).Contains(extension) ? (SourceFileType)Enum.Parse(typeof(SourceFileType), extension) : SourceFileType.none;
            using (NewJobForm newJobForm = new NewJobForm())
            {
                if (newJobForm.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
            }
            // TIN and DTM sources also need surface importer settings; a false return stops here
            // with nothing submitted.
            if ((Commands._sourceFileType == SourceFileType.tin || Commands._sourceFileType == SourceFileType.dtm) &&
                !CivilEngineeringDataTranslatorCommands.getSurfaceImporterSettings(ref Commands._surfaceSettings))
            {
                return;
            }

            Commands.DoUploadSourceFile();
            // Refreshes at once so the new job shows without waiting for the timer.
            RefreshJobs();
        }

        /// <summary>
        /// The Result link downloads a complete job's result; the View icon opens the folder of
        /// the downloaded file.
        /// </summary>
        private void dataGridView_Jobs_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have row index -1.
            if (e.RowIndex < 0)
            {
                return;
            }
            DataGridViewRow row = dataGridView_Jobs.Rows[e.RowIndex];
            string result = (string)row.Cells[column_Result.Index].Value;
            // An empty Result cell means the job is not complete. While the cell reads
            // Downloading, clicks are ignored so one row is not fetched twice.
            if (e.ColumnIndex == column_Result.Index && !string.IsNullOrEmpty(result) && result != Resource.JobMonitor_Message_Downloading)
            {
                string folder = JMCForm.GetConfiguration("LastUsedPath");
                // When UseDefaultDownloadFolder is "1", LastUsedPath is used without asking.
                if (JMCForm.GetConfiguration("UseDefaultDownloadFolder") != "1")
                {
                    using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                    {
                        dlg.SelectedPath = folder;
                        if (dlg.ShowDialog() != DialogResult.OK)
                        {
                            // The cancelled text keeps the cell non-empty, so clicking it again
                            // offers the download once more.
                            row.Cells[column_Result.Index].Value = Resource.JobMonitor_Message_DownloadCanceled;
                            return;
                        }
                        folder = dlg.SelectedPath;
                    }
                }
                Download((string)row.Tag, folder);
            }
            else if (e.ColumnIndex == column_View.Index)
            {
                // The View cell's Tag holds the path set by Download. Before any download it is
                // null: GetDirectoryName then gives null, Directory.Exists gives false, and the
                // not-exist message shows.
                string folder = Path.GetDirectoryName((string)row.Cells[column_View.Index].Tag);
                string message = Resource.JobMonitor_Message_Path_Not_Exist;
                try
                {
                    if (Directory.Exists(folder))
                    {
                        Utilities.OpenWithSystem(folder);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // The system has no opener, or it did not start.
                    message = ex.Message;
                }
                MessageBox.Show(message, Resource.JobMonitor_Column_View, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Downloads the job's result into the folder off the UI thread, named from the job's file
        /// with the export type, and then deletes the job when JMCForm's auto-delete is set.
        /// </summary>
        private void Download(string jobId, string folder)
        {
            ForgeJob job = jobs.Find((p) => { return p.Id == jobId; });
            DataGridViewRow row = dataGridView_Jobs.Rows.Cast<DataGridViewRow>().First((p) => { return (string)p.Tag == jobId; });
            // For a job file 'Site.tin', the result is saved in the chosen folder as 'Site.' plus
            // the output type that JobTypeUtil gives for the job type.
            string path = Path.Combine(folder, Path.GetFileNameWithoutExtension(job.FileName) + "." + JobTypeUtil.GetTranslatorOutputFileType(job.JobType));
            // Set before queuing, so CellClick ignores further clicks until the outcome arrives.
            row.Cells[column_Result.Index].Value = Resource.JobMonitor_Message_Downloading;
            // The download runs on a pool thread to keep the UI responsive. BeginInvoke brings the
            // outcome back to the UI thread, where the grid cells may be changed.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                bool downloaded = BelretecForgeJobManager.Instance.DownloadManifest(job.Id, job.Result, path);
                BeginInvoke((MethodInvoker)(() =>
                {
                    row.Cells[column_Result.Index].Value = downloaded ? Resource.JobMonitor_Message_ReDownload : Resource.JobMonitor_Message_DownloadFailed;
                    if (!downloaded)
                    {
                        return;
                    }
                    // The Lookup icon and the path in Tag turn on the View action for this row.
                    row.Cells[column_View.Index].Value = Resource.Lookup.ToBitmap();
                    row.Cells[column_View.Index].Tag = path;
                    if (JMCForm.AutoDeleteJobIfDownloadComplete)
                    {
                        // Deleting and then refreshing removes the row, and its View icon with it.
                        BelretecForgeJobManager.Instance.DeleteJobs(new List<string> { job.Id });
                        RefreshJobs();
                    }
                }));
            });
        }

        private void button_Delete_Click(object sender, EventArgs e)
        {
            // Each selected row's Tag is its job id; with nothing selected, nothing is sent.
            List<string> selectedJobs = dataGridView_Jobs.SelectedRows.Cast<DataGridViewRow>().Select((p) => (string)p.Tag).ToList();
            if (selectedJobs.Count == 0)
            {
                return;
            }

            BelretecForgeJobManager.Instance.DeleteJobs(selectedJobs);
            RefreshJobs();
        }

        private void button_Settings_Click(object sender, EventArgs e)
        {
            using (JMCForm form = new JMCForm())
            {
                form.ShowDialog();
            }
        }

        private void button_About_Click(object sender, EventArgs e)
        {
            Commands.ShowAboutBox();
        }

        /// <summary>
        /// Creates a flat white 90×25 button wired to the shared hover handlers; the caller places
        /// it in the button panel.
        /// </summary>
        private Button AddButton(string name, string text, EventHandler click)
        {
            Button button = new Button();
            button.BackColor = Color.White;
            button.FlatStyle = FlatStyle.Flat;
            button.FlatAppearance.BorderColor = Color.FromArgb(128, 128, 128);
            button.Margin = new Padding(4);
            button.Name = name;
            button.Size = new Size(90, 25);
            button.Text = text;
            button.Click += click;
            button.MouseEnter += new EventHandler(ButtonMouseEvent.OnMouseOver);
            button.MouseLeave += new EventHandler(ButtonMouseEvent.OnMouseLeave);
            return button;
        }

        /// <summary>
        /// Columns are reached through their Index rather than their position, so the order here
        /// affects only display. The timer is disposed together with the control.
        /// </summary>
        private void InitializeComponent()
        {
            FlowLayoutPanel panel_Buttons = new FlowLayoutPanel();
            this.dataGridView_Jobs = new DataGridView();
            this.column_JobName = new DataGridViewTextBoxColumn();
            this.column_Type = new DataGridViewTextBoxColumn();
            this.column_SubmitTime = new DataGridViewTextBoxColumn();
            this.column_UpdateTime = new DataGridViewTextBoxColumn();
            this.column_Status = new DataGridViewTextBoxColumn();
            this.column_Result = new DataGridViewLinkColumn();
            this.column_View = new DataGridViewImageColumn();
            this.timer_Refresh = new System.Windows.Forms.Timer();
            this.SuspendLayout();

            this.column_JobName.HeaderText = Resource.JobMonitor_Column_JobName;
            this.column_JobName.Width = 180;
            this.column_Type.HeaderText = Resource.JobMonitor_Column_Type;
            this.column_Type.Width = 140;
            this.column_SubmitTime.HeaderText = Resource.JobMonitor_Column_SubmitTime;
            this.column_SubmitTime.Width = 130;
            this.column_UpdateTime.HeaderText = Resource.JobMonitor_Column_UpdateTime;
            this.column_UpdateTime.Width = 130;
            this.column_Status.HeaderText = Resource.JobMonitor_Column_Status;
            this.column_Status.Width = 80;
            this.column_Result.HeaderText = Resource.JobMonitor_Column_Result;
            this.column_Result.Width = 100;
            this.column_View.HeaderText = Resource.JobMonitor_Column_View;
            this.column_View.Width = 40;

            this.dataGridView_Jobs.AllowUserToAddRows = false;
            this.dataGridView_Jobs.AllowUserToDeleteRows = false;
            this.dataGridView_Jobs.BackgroundColor = Color.White;
            this.dataGridView_Jobs.Columns.AddRange(new DataGridViewColumn[] { this.column_JobName, this.column_Type, this.column_SubmitTime, this.column_UpdateTime, this.column_Status, this.column_Result, this.column_View });
            this.dataGridView_Jobs.Dock = DockStyle.Fill;
            this.dataGridView_Jobs.Name = "dataGridView_Jobs";
            this.dataGridView_Jobs.ReadOnly = true;
            this.dataGridView_Jobs.RowHeadersVisible = false;
            this.dataGridView_Jobs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView_Jobs.CellClick += new DataGridViewCellEventHandler(this.dataGridView_Jobs_CellClick);

            this.button_NewJob = AddButton("button_NewJob", "New Job...", this.button_NewJob_Click);
            this.button_Delete = AddButton("button_Delete", "Delete", this.button_Delete_Click);
            this.button_Settings = AddButton("button_Settings", "Settings...", this.button_Settings_Click);
            this.button_About = AddButton("button_About", "About...", this.button_About_Click);
            panel_Buttons.Controls.AddRange(new Control[] { this.button_NewJob, this.button_Delete, this.button_Settings, this.button_About });
            panel_Buttons.Dock = DockStyle.Bottom;
            panel_Buttons.Height = 34;

            this.timer_Refresh.Interval = 5000;
            this.timer_Refresh.Tick += new EventHandler(this.timer_Refresh_Tick);
            this.Disposed += (sender, e) => { this.timer_Refresh.Dispose(); };

            this.Controls.Add(this.dataGridView_Jobs);
            this.Controls.Add(panel_Buttons);
            this.Name = "JobMonitor";
            this.Size = new Size(820, 360);
            this.ResumeLayout(false);
        }
    }
}
