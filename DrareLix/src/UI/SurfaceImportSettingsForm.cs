/*
 * A fixed-size modal dialog that asks which parts a surface import brings in. The constructor
 * builds all of its controls in code. AddCheckBox stacks six boxes in rows, and each box starts
 * from a fresh SurfaceImporterSettings. OK and Cancel close the dialog with their DialogResult,
 * after which the caller reads the six get-only properties, which report the boxes' Checked
 * states.
 */
using RenbeTo;
using System.Drawing;
using System.Windows.Forms;

namespace DrareLix.UI
{
    /// <summary>
    /// What a surface import brings in; the boxes start from SurfaceImporterSettings' defaults.
    /// </summary>
    public class SurfaceImportSettingsForm : Form
    {
        private CheckBox checkBox_Points;
        private CheckBox checkBox_Triangles;
        private CheckBox checkBox_Breaklines;
        private CheckBox checkBox_Boundaries;
        private CheckBox checkBox_Contours;
        private CheckBox checkBox_Snapshot;

        public SurfaceImportSettingsForm()
        {
            SurfaceImporterSettings defaults = new SurfaceImporterSettings();
            Button button_Ok = new Button();
            Button button_Cancel = new Button();
            // Layout stays suspended while the controls are added, and ResumeLayout(false) lifts
            // it without forcing a layout pass at once.
            this.SuspendLayout();

            this.checkBox_Points = AddCheckBox("checkBox_Points", "Points", defaults.IncludePoints, 0);
            this.checkBox_Triangles = AddCheckBox("checkBox_Triangles", "Triangles", defaults.IncludeTriangles, 1);
            this.checkBox_Breaklines = AddCheckBox("checkBox_Breaklines", "Breaklines", defaults.IncludeBreakLines, 2);
            this.checkBox_Boundaries = AddCheckBox("checkBox_Boundaries", "Boundaries", defaults.IncludeBoudaries, 3);
            this.checkBox_Contours = AddCheckBox("checkBox_Contours", "Contours", defaults.IncludeContours, 4);
            this.checkBox_Snapshot = AddCheckBox("checkBox_Snapshot", "Create snapshot", defaults.CreateSnapshot, 5);

            button_Ok.DialogResult = DialogResult.OK;
            // The buttons sit below the last box: row 5 is at y = 14 + 5 × 26 = 144, and the
            // buttons span y = 176 to 199 of the 211-pixel-high client area.
            button_Ok.Location = new Point(88, 176);
            button_Ok.Size = new Size(78, 23);
            button_Ok.Text = "OK";

            button_Cancel.DialogResult = DialogResult.Cancel;
            button_Cancel.Location = new Point(172, 176);
            button_Cancel.Size = new Size(78, 23);
            button_Cancel.Text = "Cancel";

            // Enter presses OK and Esc presses Cancel; under ShowDialog, either button ends the
            // dialog with its DialogResult.
            this.AcceptButton = button_Ok;
            this.CancelButton = button_Cancel;
            this.ClientSize = new Size(262, 211);
            this.Controls.Add(button_Ok);
            this.Controls.Add(button_Cancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SurfaceImportSettingsForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Surface Import Settings";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// These are read at call time, so after Cancel they still give the user's ticks, not the
        /// defaults.
        /// </summary>
        public bool PointsIncluded { get { return checkBox_Points.Checked; } }

        public bool TrianglesIncluded { get { return checkBox_Triangles.Checked; } }

        public bool BreaklinesIncluded { get { return checkBox_Breaklines.Checked; } }

        public bool BoundariesIncluded { get { return checkBox_Boundaries.Checked; } }

        public bool ContoursIncluded { get { return checkBox_Contours.Checked; } }

        public bool CreateSnapshot { get { return checkBox_Snapshot.Checked; } }

        /// <summary>
        /// Every box is at x = 16, and rows are 26 pixels apart from y = 14, so row 3 lands at y =
        /// 92.
        /// </summary>
        private CheckBox AddCheckBox(string name, string text, bool isChecked, int row)
        {
            CheckBox checkBox = new CheckBox();
            checkBox.AutoSize = true;
            checkBox.Checked = isChecked;
            checkBox.Location = new Point(16, 14 + row * 26);
            checkBox.Name = name;
            checkBox.Text = text;
            this.Controls.Add(checkBox);
            return checkBox;
        }
    }
}
