/*
 * Drives the program's WinForms dialogs and the JobMonitor control end to end against the shared
 * service fixture, setting their controls by name and clicking their buttons as a user would. Each
 * test builds and shows its forms, then checks both what is on screen and what the job manager or
 * the fixture's folders hold afterwards. Submit and MyJobs link the two sides: a job is created
 * through CreateJobForm and then looked up by file name among the jobs of the last day. Modal
 * dialogs are answered by WhenShown handlers, which are queued before the call that opens them.
 * Tests that change the shared token or the settings file restore them in finally blocks.
 */
using Autodesk.Forge.Client;
using DrareLix.UI;
using ForgeManager;
using ForgeManager.Tests;
using RenbeTo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrareLix.Tests
{
    /// <summary>
    /// The program's forms, shown under Xvfb and driven through their own controls.
    /// </summary>
    [Collection("service")]
    public class FormsTests
    {
        /// <summary>
        /// Shared by every class in the "service" collection, so these tests run one at a time
        /// against the same root folders and sign-in.
        /// </summary>
        readonly ServiceFixture service;

        public FormsTests(ServiceFixture service)
        {
            this.service = service;
        }

        /// <summary>
        /// The search covers the whole control tree because its flag is true. A missing name throws
        /// on [0], and a control of another type fails the cast, so the test fails at the lookup.
        /// </summary>
        internal static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Show comes first so the form has loaded before the text is set. The form is left open so
        /// the caller can read IsLoggedIn, Visible and the message label.
        /// </summary>
        static LoginForm PasteAddress(string address)
        {
            LoginForm form = new LoginForm();
            form.Show();
            Find<TextBox>(form, "textBox_Address").Text = address;
            Find<Button>(form, "button_Ok").PerformClick();
            return form;
        }

        [Fact]
        public void LoginFormSignsInOnlyWithATokenInThePastedAddress()
        {
            // The token manager is a singleton shared with every other test, so the pasted token
            // replaces the fixture's sign-in until the finally block restores it.
            BelretecForgeTokenManager tokens = BelretecForgeTokenManager.Instance;
            try
            {
                // The token and its lifetime come from the part after '#'. expires_in=120 puts the
                // due time about 120 seconds ahead, and the window below allows up to 10 seconds
                // less.
                LoginForm form = PasteAddress("http://127.0.0.1:80#access_token=pasted42&token_type=Bearer&expires_in=120");
                Assert.True(form.IsLoggedIn);
                Assert.False(form.Visible);
                Assert.Equal("pasted42", tokens.AccessToken);
                Assert.InRange(tokens.AccessTokenDueTime, DateTime.Now.AddSeconds(110), DateTime.Now.AddSeconds(120));

                // There are three rejected cases: an error in the fragment, a token in the query
                // string rather than the fragment, and an empty address. Each must keep the form
                // visible, show a message and leave the token from the first paste alone.
                foreach (string address in new[] { "http://127.0.0.1:80#error=access_denied", "http://127.0.0.1:80/?access_token=x", "" })
                {
                    form = PasteAddress(address);
                    Assert.False(form.IsLoggedIn);
                    Assert.True(form.Visible);
                    Assert.NotEmpty(Find<Label>(form, "label_Message").Text);
                    form.Close();
                }
                // This shows that the failed pastes left the earlier token in place.
                Assert.Equal("pasted42", tokens.AccessToken);
            }
            finally
            {
                // The fixture's own token is restored even after a failed assertion, so later
                // tests in the collection are still signed in.
                service.SignIn();
            }
        }

        static List<ForgeJob> MyJobs()
        {
            // The cast relies on GetMyJobs handing back a List<ForgeJob>, so callers can use Find.
            return (List<ForgeJob>)BelretecForgeJobManager.Instance.GetMyJobs(DateTime.Now.AddDays(-1));
        }

        /// <summary>
        /// Submits one file through CreateJobForm and gives back its job.
        /// </summary>
        ForgeJob Submit(string sourceName, JobType jobType, UnitType unitType)
        {
            // The file is written under the given name, so the job's FileName matches the later
            // lookup. These three bytes are also what the download test expects to get back.
            string source = Path.Combine(service.Root, sourceName);
            File.WriteAllBytes(source, new byte[] { 7, 8, 9 });
            JobSettings settings = new JobSettings { JobType = jobType, UnitType = unitType, SurfaceImporterSettings = new SurfaceImporterSettings() };

            // One entry maps one source path to its settings. Row 0's second column shows the job
            // type as Commands.ConvertJobTypeToString renders it.
            CreateJobForm form = new CreateJobForm(new Dictionary<string, JobSettings> { { source, settings } });
            form.Show();
            Assert.Equal(Commands.ConvertJobTypeToString(jobType), Find<ListView>(form, "listView_Jobs").Items[0].SubItems[1].Text);
            Find<Button>(form, "button_Submit").PerformClick();
            // Checking DialogResult first makes a failed submit fail here rather than at the job
            // lookup.
            Assert.Equal(DialogResult.OK, form.DialogResult);
            // Find gives null when no job has this file name, which the callers assert or
            // dereference.
            return MyJobs().Find(j => j.FileName == sourceName);
        }

        [Fact]
        public void CreateJobFormSubmitsEachFileAsAJob()
        {
            ForgeJob job = Submit("north pad.tin", JobType.ImportSurfaceFromGEOPAK, UnitType.Metric);

            Assert.NotNull(job);
            Assert.Equal(JobType.ImportSurfaceFromGEOPAK, job.JobType);
            Assert.Equal(UnitType.Metric, job.Metadata.Parameters.Settings.UnitType);
            // The uploaded object lands in the bucket folder, named after the last segment of the
            // job id.
            Assert.Contains(Directory.GetFiles(service.BucketFolder), f => job.Id.EndsWith("/" + Path.GetFileName(f)));
        }

        [Fact]
        public void JobMonitorShowsJobsAsTheyRunAndDeletesTheSelected()
        {
            // Only the urn is kept, because grid rows are matched to jobs through their Tag.
            string urn = Submit("job1.gpk", JobType.ImportCOGOFromGEOPAK, UnitType.Imperial).Id;
            // JobMonitor is a control, so it is placed on a host form and shown to create its
            // handle and fill the grid.
            Form host = new Form();
            host.Controls.Add(new JobMonitor());
            host.Show();
            DataGridView grid = Find<DataGridView>(host, "dataGridView_Jobs");
            // Single also fails if the job is listed twice.
            DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Tag == urn);
            Assert.Equal("job1.gpk", row.Cells[0].Value);
            // Column 1 shows the job type as a description string rather than the enum name.
            // Column 4 shows the state, which is InProgress right after submission.
            Assert.Equal("GeoPakCogoToCivil", row.Cells[1].Value);
            Assert.Equal("InProgress", row.Cells[4].Value);

            // The timer refreshes the states while the messages are pumped.
            Assert.True(ServiceFixture.WaitFor(() => { Application.DoEvents(); return (string)row.Cells[4].Value == "Complete"; }));
            // Once the job completes, column 5 offers the download and column 3 gets a value.
            Assert.Equal("Download...", row.Cells[5].Value);
            Assert.NotEmpty((string)row.Cells[3].Value);
            host.Refresh();

            // Clearing the selection first makes this row the only selected one, so Delete removes
            // just this job.
            grid.ClearSelection();
            row.Selected = true;
            Find<Button>(host, "button_Delete").PerformClick();
            Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Tag == urn);
            // The job is checked in the manager's list as well as in the grid, since Delete must
            // remove it from the service too.
            Assert.DoesNotContain(MyJobs(), j => j.Id == urn);
            host.Close();
        }

        /// <summary>
        /// Acts on the next dialog of type T once it shows, from a timer that its modal loop runs.
        /// </summary>
        internal static void WhenShown<T>(Action<T> act) where T : Form
        {
            // The timer polls every 100 ms. The Visible filter skips forms of the same type that
            // are open but hidden.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    // The timer is disposed before act so it cannot fire again while act's click
                    // closes the dialog. Each call therefore handles one dialog, and handlers for
                    // different dialog types wait side by side.
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        JObject Registration(string fileName)
        {
            // Registration files are named after the Base64 of the job id, the same encoding used
            // for the manager's per-job folders.
            string design = ApiClient.Base64Encode(MyJobs().Find(j => j.FileName == fileName).Id);
            // The file is parsed as JSON so tests can read nested settings with SelectToken paths.
            return JObject.Parse(File.ReadAllText(Path.Combine(service.Root, "service", "registrations", design + ".json")));
        }

        [Fact]
        public void NewJobRegistersWhatItsDialogsAsk()
        {
            JobMonitor monitor = new JobMonitor();
            string tin = Path.Combine(service.Root, "south pad.tin");
            string dwg = Path.Combine(service.Root, "bridge.dwg");
            File.WriteAllBytes(tin, new byte[] { 1, 2 });
            File.WriteAllBytes(dwg, new byte[] { 3, 4 });

            // Accepting NewJobForm with its defaults and then cancelling the surface settings
            // dialog must end with no job. No CreateJobForm handler is queued, because that dialog
            // should not appear.
            WhenShown<NewJobForm>(f => f.AcceptButton.PerformClick());
            WhenShown<SurfaceImportSettingsForm>(f => f.CancelButton.PerformClick());
            monitor.NewJob(tin);
            Assert.DoesNotContain(MyJobs(), j => j.FileName == "south pad.tin");

            // The second run picks metric units, turns points off and contours on, then submits.
            // The registration is read back to see these choices arrive as jobtype, unittype and
            // the surface importer flags.
            WhenShown<NewJobForm>(f => { Find<RadioButton>(f, "radioButton_Metric").Checked = true; f.AcceptButton.PerformClick(); });
            WhenShown<SurfaceImportSettingsForm>(f => { Find<CheckBox>(f, "checkBox_Points").Checked = false; Find<CheckBox>(f, "checkBox_Contours").Checked = true; f.AcceptButton.PerformClick(); });
            WhenShown<CreateJobForm>(f => Find<Button>(f, "button_Submit").PerformClick());
            monitor.NewJob(tin);
            JToken settings = Registration("south pad.tin").SelectToken("registerType.__defaults__.directParams.parameters.settings");
            // Enum values are compared as integers because the registration stores them as
            // numbers.
            Assert.Equal((int)JobType.ImportSurfaceFromGEOPAK, (int)settings["jobtype"]);
            Assert.Equal((int)UnitType.Metric, (int)settings["unittype"]);
            Assert.False((bool)settings["surfaceimportersettings"]["includepoints"]);
            Assert.True((bool)settings["surfaceimportersettings"]["includecontours"]);

            string jobDesc = null;
            // A .dwg takes another path, with no surface dialog queued. Picking
            // radioButton_InRoads updates label_JobDesc, which is read before the click.
            WhenShown<NewJobForm>(f => { Find<RadioButton>(f, "radioButton_InRoads").Checked = true; jobDesc = Find<Label>(f, "label_JobDesc").Text; f.AcceptButton.PerformClick(); });
            WhenShown<CreateJobForm>(f => Find<Button>(f, "button_Submit").PerformClick());
            monitor.NewJob(dwg);
            Assert.Equal("CivilToInRoads", jobDesc);
            // That choice must register alg as the export target type.
            Assert.Equal("alg", (string)Registration("bridge.dwg").SelectToken("registerType.__defaults__.export.to.type"));
            monitor.Dispose();
        }

        static void ClickCell(DataGridView grid, DataGridViewRow row, int column)
        {
            // OnCellClick is non-public, so reflection raises the cell click directly, without a
            // mouse or an on-screen position.
            typeof(DataGridView).GetMethod("OnCellClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(grid, new object[] { new DataGridViewCellEventArgs(column, row.Index) });
        }

        [Fact]
        public void JobMonitorDownloadsTheResultToTheSetFolderThenDeletesTheJobWhenAutoDeleteIsSet()
        {
            string urn = Submit("east pad.tin", JobType.ImportSurfaceFromGEOPAK, UnitType.Metric).Id;
            string folder = Path.Combine(service.Root, "downloads");
            string result = Path.Combine(folder, "east pad.dwg");
            Directory.CreateDirectory(folder);
            // These values go into the settings file that the finally block deletes. They make
            // downloads go to this folder without asking and keep the job after the first
            // download.
            JMCForm.SaveConfiguration("LastUsedPath", folder);
            JMCForm.SaveConfiguration("UseDefaultDownloadFolder", "1");
            JMCForm.SaveConfiguration("AutoDeleteJob", "0");
            try
            {
                Form host = new Form();
                host.Controls.Add(new JobMonitor());
                host.Show();
                DataGridView grid = Find<DataGridView>(host, "dataGridView_Jobs");
                DataGridViewRow row = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Tag == urn);
                // Completion shows as Download... in column 5.
                Assert.True(ServiceFixture.WaitFor(() => { Application.DoEvents(); return (string)row.Cells[5].Value == "Download..."; }));

                // The download saves the result under the source name with a .dwg extension in the
                // chosen folder. Afterwards the cell reads ReDownload... and column 6's Tag holds
                // the saved path.
                ClickCell(grid, row, 5);
                Assert.True(ServiceFixture.WaitFor(() => { Application.DoEvents(); return (string)row.Cells[5].Value == "ReDownload..."; }));
                // The result equals the bytes Submit wrote.
                Assert.Equal(new byte[] { 7, 8, 9 }, File.ReadAllBytes(result));
                Assert.Equal(result, row.Cells[6].Tag);
                // With AutoDeleteJob at 0, the job stays on the service after the download.
                Assert.Contains(MyJobs(), j => j.Id == urn);

                // Turning auto-delete on before the second click makes the same row download again
                // and then leave both the grid and the job list.
                JMCForm.SaveConfiguration("AutoDeleteJob", "1");
                // Deleting the first download shows that the second click really wrote the file.
                File.Delete(result);
                ClickCell(grid, row, 5);
                Assert.True(ServiceFixture.WaitFor(() => { Application.DoEvents(); return !grid.Rows.Contains(row); }));
                Assert.True(File.Exists(result));
                Assert.DoesNotContain(MyJobs(), j => j.Id == urn);
                host.Close();
            }
            finally
            {
                // The settings file is removed so later tests, such as the settings test that
                // expects defaults, start without these values.
                File.Delete(Path.Combine(service.UserFolder, "Autodesk", "BentleyDEx.ini"));
            }
        }

        [Fact]
        public void JobMonitorSettingsAreSavedAndReadBack()
        {
            JMCForm form = new JMCForm();
            form.Show();
            // With no settings file, the form starts on the specify-folder option with auto-delete
            // off.
            Assert.True(Find<RadioButton>(form, "RadioBtn_SpecifyTheDownloadFolder").Checked);
            Assert.False(JMCForm.AutoDeleteJobIfDownloadComplete);
            Find<RadioButton>(form, "RadioBtn_UseDefaultDownloadFolder").Checked = true;
            Find<CheckBox>(form, "checkBox_AutoDeleteJobIfDownloadComplete").Checked = true;
            Find<Button>(form, "JMC_Btn_Ok").PerformClick();

            // The path is built with backslashes; the stand-in makes the missing folder.
            Assert.True(File.Exists(Path.Combine(service.UserFolder, "Autodesk", "BentleyDEx.ini")));
            Assert.Equal("1", JMCForm.GetConfiguration("UseDefaultDownloadFolder"));
            Assert.True(JMCForm.AutoDeleteJobIfDownloadComplete);
            // LastUsedPath reads C:\ even though no folder was picked in this dialog.
            Assert.Equal("C:\\", JMCForm.GetConfiguration("LastUsedPath"));

            // A fresh form reads the file again, so a checked default-folder option proves the
            // save was read back.
            form = new JMCForm();
            form.Show();
            Assert.True(Find<RadioButton>(form, "RadioBtn_UseDefaultDownloadFolder").Checked);
            Find<RadioButton>(form, "RadioBtn_SpecifyTheDownloadFolder").Checked = true;
            Find<CheckBox>(form, "checkBox_AutoDeleteJobIfDownloadComplete").Checked = false;
            Find<Button>(form, "JMC_Btn_Ok").PerformClick();

            Assert.Equal("0", JMCForm.GetConfiguration("UseDefaultDownloadFolder"));
            Assert.False(JMCForm.AutoDeleteJobIfDownloadComplete);
            // Saving a second time replaces the AutoDeleteJob line rather than adding another one.
            Assert.Single(File.ReadAllLines(Path.Combine(service.UserFolder, "Autodesk", "BentleyDEx.ini")), l => l.StartsWith("AutoDeleteJob="));
        }
    }
}
