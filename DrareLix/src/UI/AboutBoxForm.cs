using Autodesk.Belretec;
using System.Drawing;
using System.Windows.Forms;

namespace DrareLix.UI
{
    /// <summary>
    /// Product, version and copyright from the build constants, under the logo.
    /// </summary>
    public class AboutBoxForm : Form
    {
        public AboutBoxForm()
        {
            PictureBox pictureBox_Logo = new PictureBox();
            Label label_Info = new Label();
            Button button_Ok = new Button();
            this.SuspendLayout();

            // The logo is drawn at its own size, clipped to the 120×40 box.
            pictureBox_Logo.Image = Resource.autodesk_logo;
            pictureBox_Logo.Location = new Point(12, 12);
            pictureBox_Logo.Size = new Size(120, 40);

            label_Info.Location = new Point(12, 64);
            label_Info.Name = "label_Info";
            label_Info.Size = new Size(400, 60);
            // The \r\n breaks put name, version and notice on separate lines within the fixed
            // 400×60 label.
            label_Info.Text = AssemblyInformation.ProductName + "\r\nVersion " + AssemblyInformation.ProductVersion + "\r\n" + AssemblyInformation.CopyrightNotice;

            button_Ok.DialogResult = DialogResult.OK;
            button_Ok.Location = new Point(334, 132);
            button_Ok.Size = new Size(78, 23);
            button_Ok.Text = "OK";

            this.AcceptButton = button_Ok;
            // OK is both the accept and the cancel button, so Enter and Esc both close the dialog
            // with DialogResult.OK.
            this.CancelButton = button_Ok;
            this.ClientSize = new Size(424, 167);
            this.Controls.AddRange(new Control[] { pictureBox_Logo, label_Info, button_Ok });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBoxForm";
            // Centres over the owning window when shown modally.
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "About " + AssemblyInformation.ProductName;
            this.ResumeLayout(false);
        }
    }
}
