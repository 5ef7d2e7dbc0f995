using System.Windows.Forms;
namespace DrareLix.UI
{
    public partial class JMCForm : Form
    {
        
        private TextBox JMC_Edit_LocalPath;
        private Button JMC_Btn_Browse;
        private GroupBox groupBox1;
        private Button JMC_Btn_Ok;
        private Button JMC_Btn_Cancel;
        private RadioButton RadioBtn_UseDefaultDownloadFolder;
        private RadioButton RadioBtn_SpecifyTheDownloadFolder;
        private CheckBox checkBox_AutoDeleteJobIfDownloadComplete;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.JMC_Edit_LocalPath = new System.Windows.Forms.TextBox();
            this.JMC_Btn_Browse = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBox_AutoDeleteJobIfDownloadComplete = new System.Windows.Forms.CheckBox();
            this.RadioBtn_UseDefaultDownloadFolder = new System.Windows.Forms.RadioButton();
            this.RadioBtn_SpecifyTheDownloadFolder = new System.Windows.Forms.RadioButton();
            this.JMC_Btn_Ok = new System.Windows.Forms.Button();
            this.JMC_Btn_Cancel = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // JMC_Edit_LocalPath
            // 
            this.JMC_Edit_LocalPath.Location = new System.Drawing.Point(9, 99);
            this.JMC_Edit_LocalPath.Name = "JMC_Edit_LocalPath";
            this.JMC_Edit_LocalPath.ReadOnly = true;
            this.JMC_Edit_LocalPath.Size = new System.Drawing.Size(381, 20);
            this.JMC_Edit_LocalPath.TabIndex = 1;
            this.JMC_Edit_LocalPath.Text = "C:\\";
            // 
            // JMC_Btn_Browse
            // 
            this.JMC_Btn_Browse.Location = new System.Drawing.Point(402, 96);
            this.JMC_Btn_Browse.Name = "JMC_Btn_Browse";
            this.JMC_Btn_Browse.Size = new System.Drawing.Size(28, 23);
            this.JMC_Btn_Browse.TabIndex = 2;
            this.JMC_Btn_Browse.Text = "...";
            this.JMC_Btn_Browse.UseVisualStyleBackColor = true;
            this.JMC_Btn_Browse.Click += new System.EventHandler(this.JMC_Btn_Browse_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBox_AutoDeleteJobIfDownloadComplete);
            this.groupBox1.Controls.Add(this.RadioBtn_UseDefaultDownloadFolder);
            this.groupBox1.Controls.Add(this.RadioBtn_SpecifyTheDownloadFolder);
            this.groupBox1.Controls.Add(this.JMC_Edit_LocalPath);
            this.groupBox1.Controls.Add(this.JMC_Btn_Browse);
            this.groupBox1.Location = new System.Drawing.Point(4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(439, 130);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Download Configuration";
            // 
            // checkBox_AutoDeleteJobIfDownloadComplete
            // 
            this.checkBox_AutoDeleteJobIfDownloadComplete.AutoSize = true;
            this.checkBox_AutoDeleteJobIfDownloadComplete.Location = new System.Drawing.Point(9, 24);
            this.checkBox_AutoDeleteJobIfDownloadComplete.Name = "checkBox_AutoDeleteJobIfDownloadComplete";
            this.checkBox_AutoDeleteJobIfDownloadComplete.Size = new System.Drawing.Size(216, 17);
            this.checkBox_AutoDeleteJobIfDownloadComplete.TabIndex = 5;
            this.checkBox_AutoDeleteJobIfDownloadComplete.Text = "Delete jobs automatically after download";
            this.checkBox_AutoDeleteJobIfDownloadComplete.UseVisualStyleBackColor = true;
            // 
            // RadioBtn_UseDefaultDownloadFolder
            // 
            this.RadioBtn_UseDefaultDownloadFolder.AutoSize = true;
            this.RadioBtn_UseDefaultDownloadFolder.Location = new System.Drawing.Point(9, 71);
            this.RadioBtn_UseDefaultDownloadFolder.Name = "RadioBtn_UseDefaultDownloadFolder";
            this.RadioBtn_UseDefaultDownloadFolder.Size = new System.Drawing.Size(210, 17);
            this.RadioBtn_UseDefaultDownloadFolder.TabIndex = 4;
            this.RadioBtn_UseDefaultDownloadFolder.TabStop = true;
            this.RadioBtn_UseDefaultDownloadFolder.Text = "Always download to the following folder";
            this.RadioBtn_UseDefaultDownloadFolder.UseVisualStyleBackColor = true;
            this.RadioBtn_UseDefaultDownloadFolder.CheckedChanged += new System.EventHandler(this.RadioBtn_UseDefaultDownloadFolder_CheckedChanged);
            // 
            // RadioBtn_SpecifyTheDownloadFolder
            // 
            this.RadioBtn_SpecifyTheDownloadFolder.AutoSize = true;
            this.RadioBtn_SpecifyTheDownloadFolder.Location = new System.Drawing.Point(9, 47);
            this.RadioBtn_SpecifyTheDownloadFolder.Name = "RadioBtn_SpecifyTheDownloadFolder";
            this.RadioBtn_SpecifyTheDownloadFolder.Size = new System.Drawing.Size(193, 17);
            this.RadioBtn_SpecifyTheDownloadFolder.TabIndex = 3;
            this.RadioBtn_SpecifyTheDownloadFolder.TabStop = true;
            this.RadioBtn_SpecifyTheDownloadFolder.Text = "Prompt to specify a download folder";
            this.RadioBtn_SpecifyTheDownloadFolder.UseVisualStyleBackColor = true;
            this.RadioBtn_SpecifyTheDownloadFolder.CheckedChanged += new System.EventHandler(this.RadioBtn_SpecifyTheDownloadFolder_CheckedChanged);
            // 
            // JMC_Btn_Ok
            // 
            this.JMC_Btn_Ok.Location = new System.Drawing.Point(265, 142);
            this.JMC_Btn_Ok.Name = "JMC_Btn_Ok";
            this.JMC_Btn_Ok.Size = new System.Drawing.Size(81, 23);
            this.JMC_Btn_Ok.TabIndex = 4;
            this.JMC_Btn_Ok.Text = "OK";
            this.JMC_Btn_Ok.UseVisualStyleBackColor = true;
            this.JMC_Btn_Ok.Click += new System.EventHandler(this.JMC_Btn_Ok_Click);
            // 
            // JMC_Btn_Cancel
            // 
            this.JMC_Btn_Cancel.Location = new System.Drawing.Point(356, 142);
            this.JMC_Btn_Cancel.Name = "JMC_Btn_Cancel";
            this.JMC_Btn_Cancel.Size = new System.Drawing.Size(81, 23);
            this.JMC_Btn_Cancel.TabIndex = 5;
            this.JMC_Btn_Cancel.Text = "Cancel";
            this.JMC_Btn_Cancel.UseVisualStyleBackColor = true;
            this.JMC_Btn_Cancel.Click += new System.EventHandler(this.JMC_Btn_Cancel_Click);
            // 
            // JMCForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(446, 173);
            this.Controls.Add(this.JMC_Btn_Cancel);
            this.Controls.Add(this.JMC_Btn_Ok);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.MaximizeBox = false;
            this.Name = "JMCForm";
            this.Text = "Job Monitor Configuration";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }
    }
}
