/*
 * Defines AutoCAD commands that collect a file, unit type and surface options and pass them to a
 * job-creation dialog. Each command first calls Login while the static IsLoggedIn flag is false.
 * Import commands choose the job type from the file extension and ask for surface options only for
 * surface files. Export commands skip both prompts. Every command ends in DrareLixImplement, and
 * the last chosen unit and the job monitor palette stay in static fields for the session.
 */
using System;
using System.IO;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using RenbeTo;
using DrareLix.UI;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace DrareLix
{
    /// <summary>
    /// Class for exposing commands for GEOPAK and InRoads jobs to be imported into AutoCAD Civil 3D.
    /// </summary>
    public class CivilEngineeringDataTranslatorCommands
    {
        /// <summary>
        /// Set only by a successful Login and never cleared, so later commands in the session skip
        /// the login dialog.
        /// </summary>
        private static bool IsLoggedIn = false;

        /// <summary>
        /// Holds the last accepted unit as "i" or "m" and is offered as the default at the next
        /// unit prompt. It is empty until the first valid answer.
        /// </summary>
        private static string _defaultUnitstring = ""; 
        /// <summary>
        /// Created on the first ShowJobMonitor call and reused afterwards, so each session has at
        /// most one palette.
        /// </summary>
        private static PaletteSet m_jobMonitor = null;

        /// <summary>
        /// Reads the consumer key, secret and service id from the identity and storage sections of
        /// the A360 configuration, decrypting the first two, and writes all three into the user
        /// profile before showing LoginForm. If the form closes without a login, it returns false
        /// before A360Manager.Init runs. The profile fields stay set, IsLoggedIn stays false, and
        /// the next command prompts again.
        /// </summary>
        private static bool Login()
        {
            var prof = A360.Identity.UserProfile.Instance;
            var config = A360.Common.Config.GetA360Configuration();

            var env = config.AppSettings.Settings["environment"].Value;
            string key = "Translator#Key2021";
            CsSecurityUtils.SecureCredStorageUtil sec = new CsSecurityUtils.SecureCredStorageUtil(key, env);

            // Retrieve the encrypted data from the configuration
            string oauthKeyEncrypted = A360.Common.Config.GetValue(config.GetSection("identity"), "OAuthConsumerKey");
            // Uses the same key and environment as Utilities.GetSecurityUtil, but through a
            // separate instance.
            string oauthKey = sec.decrypt(oauthKeyEncrypted);
            string oauthSecretEncrypted = A360.Common.Config.GetValue(config.GetSection("identity"), "OAuthConsumerSecret");
            string oauthSecret = sec.decrypt(oauthSecretEncrypted);
            string serviceId = A360.Common.Config.GetValue(config.GetSection("storage"), "serviceId");


            prof.ComsumerKey = oauthKey;
            prof.ConsumerSecret = oauthSecret;
            prof.ServiceId = serviceId;

            // Built before the dialog, but only used if the login succeeds.
            var consumer = new A360.Identity.A360DesktopConsumer(oauthKey, oauthSecret);

            using (var form = new LoginForm())
            {
                form.ShowDialog();
                if (!form.IsLoggedIn)
                {
                    return false;
                }
            }

            // Set Required state for A360Manager
            A360.Provider.A360Manager.Init(consumer, prof);
            IsLoggedIn = true;
            return true;
        }
        /// <summary>
        /// Same flow as ImportFromGEOPAK, except that the JobSettings carries no ClientFileInfo.
        /// </summary>
        [CommandMethod("ImportFromGEOPAKOld")]
        public static void BelretecImportFromGEOPAKOld()
        {
            // Login runs only when not yet signed in, and a failed or abandoned login ends the
            // command.
            if (!IsLoggedIn && !Login()) { return; }
            string file = Utilities.GetSingleFile("GEOPAK Files (*.tin, *.gpk)|*.tin;*.gpk");
            // GetSingleFile returns an empty string when the dialog is cancelled or when the user
            // declines to pick again after a file-name warning.
            if (file == string.Empty) return;

            UnitType unitType = getUnitType();
            // None means the user cancelled the unit prompt.
            if (unitType == UnitType.None) return;
            // Lowercased so that ".TIN" and ".tin" choose the same job type; any other extension,
            // such as ".gpk", stays a COGO import.
            var ext = Path.GetExtension(file).ToLower();
            JobType jobType = JobType.ImportCOGOFromGEOPAK;
            // Stays default-constructed for COGO jobs, so the job always carries a settings
            // object.
            SurfaceImporterSettings surfaceImportSettings = new SurfaceImporterSettings();
            if (ext == ".tin")
            {
                jobType = JobType.ImportSurfaceFromGEOPAK;
                if (!getSurfaceImporterSettings(ref surfaceImportSettings))
                {
                    return; // the user cancelled operation
                }
            }

            // Only the file name is sent, in encrypted form, as the description. For example,
            // C:\jobs\site.tin sends the encrypted text of "site.tin".
            JobSettings setting = new JobSettings
            {
                JobType = jobType,
                UnitType = unitType,
                SurfaceImporterSettings = surfaceImportSettings,
                Description = Utilities.GetEncryptedText(Path.GetFileName(file))
            };

            DrareLixImplement(file, setting);
        }
        [CommandMethod("ImportFromGEOPAK")]
        public static void BelretecImportFromGEOPAK()
        {
            if (!IsLoggedIn && !Login()) { return; }
            string file = Utilities.GetSingleFile("GEOPAK Files (*.tin, *.gpk)|*.tin;*.gpk");
            if (file == string.Empty) return;

            UnitType unitType = getUnitType();
            if (unitType == UnitType.None) return;
            var ext = Path.GetExtension(file).ToLower();
            // Unlike the older command, this also sends the encrypted full path. The md5 is left
            // empty.
            JobType jobType = JobType.ImportCOGOFromGEOPAK;
            SurfaceImporterSettings surfaceImportSettings = new SurfaceImporterSettings();
            // Both GEOPAK commands use the same job types; only the client file record differs.
            if (ext == ".tin")
            {
                jobType = JobType.ImportSurfaceFromGEOPAK;
                if (!getSurfaceImporterSettings(ref surfaceImportSettings))
                {
                    return; // the user cancelled operation
                }
            }

            // FullPath gets the whole local path, encrypted by the same utility that encrypts the
            // file name in Description.
            ClientFileInfo info = new ClientFileInfo {FullPath = Utilities.GetEncryptedText(file), md5 = ""};
            JobSettings setting = new JobSettings
            {
                JobType = jobType,
                UnitType = unitType,
                SurfaceImporterSettings = surfaceImportSettings,
                Description = Utilities.GetEncryptedText(Path.GetFileName(file)),
                ClientFileInfo = info
            };

            DrareLixImplement(file, setting);
        }

        /// <summary>
        /// InRoads counterpart of the GEOPAK import: ".dtm" files become surface imports with the
        /// options dialog, and other files, such as ".alg", become COGO imports.
        /// </summary>
        [CommandMethod("ImportFromInRoads")]
        public static void BelretecImportFromInRoads()
        {
            if (!IsLoggedIn && !Login()) { return; }
            string file = Utilities.GetSingleFile("InRoads Files (*.dtm, *.alg)|*.dtm;*.alg");
            if (file == string.Empty) return;
            UnitType unitType = getUnitType();
            if (unitType == UnitType.None) return;
            var ext = Path.GetExtension(file).ToLower();
            JobType jobType = JobType.ImportCOGOFromInRoads;
            SurfaceImporterSettings surfaceImportSettings = new SurfaceImporterSettings();
            if (ext == ".dtm")
            {
                jobType = JobType.ImportSurfaceFromInRoads;
                if (!getSurfaceImporterSettings(ref surfaceImportSettings))
                {
                    return; // the user cancelled operation
                }
            }

            JobSettings setting = new JobSettings
            {
                JobType = jobType,
                UnitType = unitType,
                SurfaceImporterSettings = surfaceImportSettings,
                Description = Utilities.GetEncryptedText(Path.GetFileName(file))
            };
            DrareLixImplement(file, setting);
        }

        /// <summary>
        /// Uploads a chosen DWG for export, with the same login and file-selection checks as the
        /// import commands.
        /// </summary>
        [CommandMethod("ExportToGEOPAK")]
        public static void BelretecExportToGEOPAK()
        {
            if (!IsLoggedIn && !Login()) { return; }
            string file = Utilities.GetSingleFile("Civil3D Files (*.dwg)|*.dwg");
            if (file == string.Empty) return;
            // Export jobs send None as the unit type and default surface settings, because no
            // unit prompt or surface dialog is shown.
            JobSettings setting = new JobSettings
            {
                JobType = JobType.ExportToGEOPAK,
                UnitType = UnitType.None,
                SurfaceImporterSettings = new SurfaceImporterSettings(),
                Description = Utilities.GetEncryptedText(Path.GetFileName(file))
            };

            DrareLixImplement(file, setting);
        }

        /// <summary>
        /// Identical to ExportToGEOPAK apart from the job type.
        /// </summary>
        [CommandMethod("ExportToInRoads")]
        public static void BelretecExportToInRoads()
        {
            if (!IsLoggedIn && !Login()) { return; }
            string file = Utilities.GetSingleFile("Civil3D Files (*.dwg)|*.dwg");
            if (file == string.Empty) return;
            JobSettings setting = new JobSettings
            {
                JobType = JobType.ExportToInRoads,
                UnitType = UnitType.None,
                SurfaceImporterSettings = new SurfaceImporterSettings(),
                Description = Utilities.GetEncryptedText(Path.GetFileName(file))
            };

            DrareLixImplement(file, setting);
        }

        /// <summary>
        /// Wraps the single job in a dictionary keyed by the plain local path, while the job itself
        /// carries only encrypted copies of the name or path. The command returns only after
        /// CreateJobForm closes.
        /// </summary>
        public static void DrareLixImplement(string filePath,
            JobSettings jobSetting)
        {
            Dictionary<string, JobSettings> jobCollection = new Dictionary<string, JobSettings> { { filePath, jobSetting } };
            // Display the InputDialogBox.
            using (var form = new CreateJobForm(jobCollection))
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Accepts "imperial", "i", "metric" or "m" in any case and keeps prompting on any other
        /// text. Returns None if the user cancels or escapes the prompt.
        /// </summary>
        private static UnitType getUnitType()
        {
            // prompt for the unit type
            UnitType returnType = UnitType.None;
            var AcPrompt = new PromptStringOptions("\nInput unit type(Imperial or Metric):");
            // With UseDefaultValue, pressing Enter on an empty reply returns this default. After
            // an earlier "m", Enter answers Metric. On the first call the default is empty, so
            // Enter fails both checks and the prompt repeats.
            AcPrompt.DefaultValue = _defaultUnitstring;
            AcPrompt.UseDefaultValue = true;
            var acDocument = Application.DocumentManager.MdiActiveDocument;
            var acEditor = acDocument.Editor;
            PromptResult unitPromptResult = acEditor.GetString(AcPrompt);
            string inputResult = string.Empty;
            // Any non-OK status, such as Cancel, leaves returnType as None.
            while (unitPromptResult.Status == PromptStatus.OK)
            {
                // Lowercased so that "Metric", "METRIC" and "m" all match. "Imp" matches neither
                // branch and leads to a retry.
                inputResult = unitPromptResult.StringResult.ToLower();
                if ((inputResult == "imperial") || (inputResult == "i"))
                {
                    returnType = UnitType.Imperial;
                    _defaultUnitstring = "i";
                    break;
                }
                else if ((inputResult == "metric") || (inputResult == "m"))
                {
                    returnType = UnitType.Metric;
                    _defaultUnitstring = "m";
                    break;
                }
                // Only the message changes; the retry reuses the same options, including the
                // default.
                AcPrompt.Message = "\nInvalid unit type, please try to input again:";
                unitPromptResult = acEditor.GetString(AcPrompt);
            }
            return returnType;
        }

        /// <summary>
        /// Writes the form's choices into settings and returns true only when the dialog closes
        /// with OK. On any other result the settings are left untouched and it returns false, which
        /// the import commands treat as cancellation.
        /// </summary>
        internal static bool getSurfaceImporterSettings(ref SurfaceImporterSettings settings)
        {
            using (var surfaceSettingForm = new SurfaceImportSettingsForm())
            {
                // show the dialog
                if (surfaceSettingForm.ShowDialog() == DialogResult.OK)
                {
                    // now that the user has clicked OK, store the settings

                    settings.IncludePoints = surfaceSettingForm.PointsIncluded;
                    settings.IncludeTriangles = surfaceSettingForm.TrianglesIncluded;
                    settings.IncludeBreakLines = surfaceSettingForm.BreaklinesIncluded;
                    settings.IncludeBoudaries = surfaceSettingForm.BoundariesIncluded;
                    settings.IncludeContours = surfaceSettingForm.ContoursIncluded;
                    settings.CreateSnapshot = surfaceSettingForm.CreateSnapshot;

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Requires login like the other commands. The first call builds the palette set with a
        /// constant GUID and one JobMonitor control under an empty tab name, and every call then
        /// shows the palette and focuses it.
        /// </summary>
        [CommandMethod("ShowJobMonitor")]
        public static void ShowJobMonitor()
        {
            if (!IsLoggedIn && !Login()) { return; }
            if (m_jobMonitor == null)
            {
                m_jobMonitor = new PaletteSet("JobMonitor", new Guid("{C79AEBA5-1DDF-4D0D-9D53-140FD819F3CB}"));
                var jobMonitor = new JobMonitor();
                m_jobMonitor.Add("", jobMonitor);
            }
            m_jobMonitor.Visible = true;
            // Keeps keyboard focus in the palette after Focus() instead of handing it back to the
            // drawing.
            m_jobMonitor.KeepFocus = true;
            m_jobMonitor.Focus();
        }

    }
}
