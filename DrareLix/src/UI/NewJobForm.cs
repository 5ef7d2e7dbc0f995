/*
 * Asks the one question a new job still needs and writes the answer into Commands' static state.
 * The constructor reads Commands._sourceFileType and the current choice: a DWG source gets GEOPAK
 * and InRoads buttons, any other source gets Imperial and Metric. The export target is written to
 * Commands._exportToInroads as soon as it changes, and the description is refreshed. The unit is
 * written to Commands._UnitType only when OK is clicked.
 */
using RenbeTo;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DrareLix.UI
{
    /// <summary>
    /// Shows the job that Commands' source file gives and asks what it still needs: the unit of
    /// an import (Commands._UnitType) or the target of a drawing (Commands._exportToInroads).
    /// </summary>
    public class NewJobForm : Form
    {
        private Label label_JobDesc;
        /// <summary>
        /// Created only for the unit question and null otherwise; OK tests it to tell which
        /// question was asked.
        /// </summary>
        private RadioButton radioButton_Metric;
        /// <summary>
        /// Created only for a DWG source. The GEOPAK button is not kept, because an unchecked
        /// InRoads button means GEOPAK is checked.
        /// </summary>
        private RadioButton radioButton_InRoads;

        public NewJobForm()
        {
            Label label_Question = new Label();
            Button button_Ok = new Button();
            Button button_Cancel = new Button();
            this.label_JobDesc = new Label();
            this.SuspendLayout();

            this.label_JobDesc.AutoSize = true;
            this.label_JobDesc.Location = new Point(16, 14);
            this.label_JobDesc.Name = "label_JobDesc";
            // GetJobDesc reads Commands' state, so the source file and its type must be set before
            // this form is created.
            this.label_JobDesc.Text = Commands.GetJobDesc();

            label_Question.AutoSize = true;
            label_Question.Location = new Point(16, 40);
            if (Commands._sourceFileType == SourceFileType.dwg)
            {
                label_Question.Text = "Export to:";
                AddRadioButton("radioButton_GEOPAK", "GEOPAK", !Commands._exportToInroads, 0);
                this.radioButton_InRoads = AddRadioButton("radioButton_InRoads", "InRoads", Commands._exportToInroads, 1);
                this.radioButton_InRoads.CheckedChanged += new EventHandler(this.radioButton_InRoads_CheckedChanged);
            }
            else
            {
                label_Question.Text = "Unit:";
                // Any unit other than Metric starts as Imperial.
                AddRadioButton("radioButton_Imperial", "Imperial", Commands._UnitType != UnitType.Metric, 0);
                this.radioButton_Metric = AddRadioButton("radioButton_Metric", "Metric", Commands._UnitType == UnitType.Metric, 1);
            }

            button_Ok.DialogResult = DialogResult.OK;
            button_Ok.Location = new Point(88, 118);
            button_Ok.Name = "button_Ok";
            button_Ok.Size = new Size(78, 23);
            button_Ok.Text = "OK";
            // Because DialogResult is set, the dialog closes after this Click handler has stored
            // the unit.
            button_Ok.Click += new EventHandler(this.button_Ok_Click);

            button_Cancel.DialogResult = DialogResult.Cancel;
            button_Cancel.Location = new Point(172, 118);
            button_Cancel.Size = new Size(78, 23);
            button_Cancel.Text = "Cancel";

            this.AcceptButton = button_Ok;
            this.CancelButton = button_Cancel;
            this.ClientSize = new Size(262, 153);
            this.Controls.AddRange(new Control[] { this.label_JobDesc, label_Question, button_Ok, button_Cancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewJobForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "New Job";
            this.ResumeLayout(false);
        }

        private void radioButton_InRoads_CheckedChanged(object sender, EventArgs e)
        {
            // Written at once rather than on OK, so the description matches the choice; the value
            // stays written if the dialog is then cancelled.
            Commands._exportToInroads = radioButton_InRoads.Checked;
            label_JobDesc.Text = Commands.GetJobDesc();
        }

        private void button_Ok_Click(object sender, EventArgs e)
        {
            if (radioButton_Metric != null)
            {
                Commands._UnitType = radioButton_Metric.Checked ? UnitType.Metric : UnitType.Imperial;
            }
        }

        private RadioButton AddRadioButton(string name, string text, bool isChecked, int row)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.AutoSize = true;
            radioButton.Checked = isChecked;
            // Rows sit 24 pixels apart from y=62: row 0 at 62 and row 1 at 86, both above the
            // buttons at 118.
            radioButton.Location = new Point(32, 62 + row * 24);
            radioButton.Name = name;
            radioButton.Text = text;
            // Both radio buttons go straight into the form's Controls, so they form one exclusive
            // group.
            this.Controls.Add(radioButton);
            return radioButton;
        }
    }
}
