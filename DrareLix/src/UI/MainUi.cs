/*
 * The main window: a top strip with the user's name and picture from
 * BelretecForgeTokenManager.Instance, and a docked mainPanel that other code fills.
 */
using ForgeManager;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DrareLix.UI
{
    /// <summary>
    /// The program's window: the signed-in user's name and picture above mainPanel, which
    /// Commands.ShowJobMonitor fills with the job monitor.
    /// </summary>
    public class MainUi : Form
    {
        /// <summary>
        /// Docked to fill, so whatever is placed in it takes all the space under the user strip.
        /// </summary>
        public Panel mainPanel;
        private PictureBox pictureBox_User;
        private Label label_UserName;

        public MainUi()
        {
            InitializeComponent();

            BelretecForgeTokenManager tokens = BelretecForgeTokenManager.Instance;
            label_UserName.Text = tokens.UserName;
            // The picture is a temporary file; Program deletes it at exit. It is read into
            // memory so that the file is not held open.
            Commands._profileImagePath = tokens.profileImageSizeX360;
            if (File.Exists(Commands._profileImagePath))
            {
                pictureBox_User.Image = new Bitmap(new MemoryStream(File.ReadAllBytes(Commands._profileImagePath)));
            }
        }

        /// <summary>
        /// mainPanel is added first, so panel_User, added last, docks first and takes the top 48
        /// pixels. mainPanel then fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            Panel panel_User = new Panel();
            this.pictureBox_User = new PictureBox();
            this.label_UserName = new Label();
            this.mainPanel = new Panel();
            this.SuspendLayout();

            this.pictureBox_User.Location = new Point(8, 4);
            this.pictureBox_User.Name = "pictureBox_User";
            this.pictureBox_User.Size = new Size(40, 40);
            this.pictureBox_User.SizeMode = PictureBoxSizeMode.Zoom;

            this.label_UserName.AutoSize = true;
            this.label_UserName.Font = new Font(this.Font.FontFamily, 10F, FontStyle.Bold);
            this.label_UserName.Location = new Point(56, 16);
            this.label_UserName.Name = "label_UserName";

            panel_User.Controls.Add(this.pictureBox_User);
            panel_User.Controls.Add(this.label_UserName);
            panel_User.Dock = DockStyle.Top;
            panel_User.Height = 48;

            this.mainPanel.Dock = DockStyle.Fill;
            this.mainPanel.Name = "mainPanel";

            this.ClientSize = new Size(820, 420);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(panel_User);
            this.Icon = global::DrareLix.Properties.Resources.c3d;
            this.Name = "MainUi";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = Autodesk.Belretec.AssemblyInformation.ProductName;
            this.ResumeLayout(false);
        }
    }
}
