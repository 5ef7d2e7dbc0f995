using ForgeManager;
using RenbeTo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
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
        private Button button_Delete;
        private Button button_Settings;
        private Button button_About;
        private Timer timer_Refresh;

        public JobMonitor()
        {
            InitializeComponent();
            RefreshJobs();
            timer_Refresh.Start();
        }

        /// <summary>
        /// Brings the rows in line with the job manager's list: a row a job, keyed by the job id
        /// in its Tag.
        /// </summary>
        private void RefreshJobs()
        {
            List<ForgeJob> jobs = (List<ForgeJob>)BelretecForgeJobManager.Instance.GetMyJobs(DateTime.Now.AddDays(-1));

            foreach (DataGridViewRow row in dataGridView_Jobs.Rows.Cast<DataGridViewRow>().ToList())
            {
                if (!jobs.Exists((p) => { return p.Id == (string)row.Tag; }))
                {
                    dataGridView_Jobs.Rows.Remove(row);
                }
            }

            foreach (ForgeJob job in jobs.ToList())
            {
                DataGridViewRow row = dataGridView_Jobs.Rows.Cast<DataGridViewRow>().FirstOrDefault((p) => { return (string)p.Tag == job.Id; });
                if (row == null)
                {
                    row = dataGridView_Jobs.Rows[dataGridView_Jobs.Rows.Add()];
                    row.Tag = job.Id;
                    row.Cells[column_View.Index].Value = Resource.generic_blank.ToBitmap();
                }

                row.Cells[column_JobName.Index].Value = job.FileName;
                row.Cells[column_Type.Index].Value = Commands.ConvertJobTypeToString(job.JobType);
                row.Cells[column_SubmitTime.Index].Value = job.SubmittedAt.ToString();
                // A job's last update is its finish time once it no longer runs.
                row.Cells[column_UpdateTime.Index].Value = job.State > JobState.Busy ? job.UpdatedAt.ToString() : string.Empty;
                row.Cells[column_Status.Index].Value = ConvertJobStateToString(job.State);
                if (job.State == JobState.Complete && string.IsNullOrEmpty((string)row.Cells[column_Result.Index].Value))
                {
                    row.Cells[column_Result.Index].Value = Resource.JobMonitor_Message_Download;
                }
            }
        }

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

        private void timer_Refresh_Tick(object sender, EventArgs e)
        {
            RefreshJobs();
        }

        private void button_Delete_Click(object sender, EventArgs e)
        {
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
            new JMCForm().ShowDialog();
        }

        private void button_About_Click(object sender, EventArgs e)
        {
            Commands.ShowAboutBox();
        }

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
            this.timer_Refresh = new Timer();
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

            this.button_Delete = AddButton("button_Delete", "Delete", this.button_Delete_Click);
            this.button_Settings = AddButton("button_Settings", "Settings...", this.button_Settings_Click);
            this.button_About = AddButton("button_About", "About...", this.button_About_Click);
            panel_Buttons.Controls.AddRange(new Control[] { this.button_Delete, this.button_Settings, this.button_About });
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
