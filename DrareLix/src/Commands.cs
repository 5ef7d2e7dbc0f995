/*
 * Turns shared static state into a single conversion job, or opens the job monitor. Callers set
 * _sourceFilePath, _sourceFileType, _exportToInroads, _UnitType and _surfaceSettings before
 * calling DoUploadSourceFile. That call dispatches to one import or export method. Each of those
 * first passes Login, then builds a JobSettings with an encrypted file-name description, and hands
 * it to DrareLixImplement, which shows the job-creation dialog modally. GetJobDesc reads the same
 * state to produce a display string, and ShowJobMonitor hosts the monitor control inside a modal
 * window.
 */
using RenbeTo;
using ForgeManager;

using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DrareLix
{
    public class Commands
    {
        /// <summary>
        /// Import jobs receive a new SurfaceImporterSettings constructed from this shared instance.
        /// Export jobs get a default-constructed one instead.
        /// </summary>
        public static SurfaceImporterSettings _surfaceSettings = new SurfaceImporterSettings();
        public static string _jobDesc;
        public static string _sourceFilePath;
        /// <summary>
        /// Only consulted when _sourceFileType is dwg, where it chooses the InRoads export over
        /// GEOPAK, both in DoUploadSourceFile and in GetJobType.
        /// </summary>
        public static bool _exportToInroads;
        public static SourceFileType _sourceFileType;
        public static UnitType _UnitType;

        /// <summary>
        /// Returns true at once if the token manager reports a session. Otherwise it shows the
        /// login dialog modally and reads IsLoggedIn after it closes, so closing the dialog without
        /// logging in yields false and the caller returns without building a job.
        /// </summary>
        private static bool Login()
        {
            if (BelretecForgeTokenManager.Instance.IsLoggedIn() == true)
                return true;

            using (LoginForm loginForm = new LoginForm())
            {
                loginForm.ShowDialog();
                if(loginForm.IsLoggedIn == false)
                    return false;
            }
            return true;
        }
      
        public static void BelretecImportFromGEOPAK()
        {
            if (Login() == false)
                return;

            // A unit of None ends the import silently with no message, so _UnitType must be set
            // before dispatching. The export methods never check it.
            UnitType unit = getUnitType();
            if (UnitType.None == unit)
            {
                return;
            }

            // Any extension other than ".tin" is sent as a COGO job; the comparison is
            // lower-cased so ".TIN" also matches.
            string extension = System.IO.Path.GetExtension(_sourceFilePath).ToLower();
            JobType jobType = JobType.ImportCOGOFromGEOPAK;
            if (extension == ".tin")
            {
                jobType = JobType.ImportSurfaceFromGEOPAK;
            }

            // Holds the encrypted full path and an empty md5. Only the GEOPAK import attaches a
            // ClientFileInfo; the other jobs leave it unset.
            ClientFileInfo clientFileInfo = new ClientFileInfo
            {
                FullPath = Utilities.GetEncryptedText(_sourceFilePath),
                md5 = ""
            };

            // assemble jobSetting.
            JobSettings jobSetting = new JobSettings
            {
                JobType = jobType,
                UnitType = unit,
                SurfaceImporterSettings = new SurfaceImporterSettings(_surfaceSettings),
                Description = Utilities.GetEncryptedText(System.IO.Path.GetFileName(_sourceFilePath)),
                ClientFileInfo = clientFileInfo
            };

            // The description carries only the encrypted file name, while the path passed here
            // becomes the plain dictionary key.
            DrareLixImplement(_sourceFilePath, jobSetting);
        }

        public static void BelretecImportFromInRoads()
        {
            if (Login() == false)
                return;

            UnitType unit = getUnitType();
            if (UnitType.None == unit)
            {
                return;
            }

            // _sourceFilePath must be non-null here, because Path.GetExtension returns null for
            // null and ToLower would then throw. Only ".dtm", in any case, makes a surface job;
            // ".alg" or anything else becomes COGO.
            string extension = System.IO.Path.GetExtension(_sourceFilePath).ToLower();
            JobType jobType = JobType.ImportCOGOFromInRoads;
            if (extension == ".dtm")
            {
                jobType = JobType.ImportSurfaceFromInRoads;
            }

            // assemble jobSetting.
            JobSettings jobSetting = new JobSettings
            {
                JobType = jobType,
                UnitType = unit,
                SurfaceImporterSettings = new SurfaceImporterSettings(_surfaceSettings),
                Description = Utilities.GetEncryptedText(System.IO.Path.GetFileName(_sourceFilePath))
            };

            DrareLixImplement(_sourceFilePath, jobSetting);
        }

        /// <summary>
        /// A _sourceFileType not named in the switch matches no case, so nothing is submitted and
        /// no message appears.
        /// </summary>
        public static void DoUploadSourceFile()
        {
            switch (_sourceFileType)
            {
                case SourceFileType.dwg:
                    if (_exportToInroads == true)
                        BelretecExportToInRoads();
                    else
                        BelretecExportToGEOPAK();
                    break;
                case SourceFileType.dtm:
                case SourceFileType.alg:
                    BelretecImportFromInRoads();
                    break;

                case SourceFileType.tin:
                case SourceFileType.gpk:
                    BelretecImportFromGEOPAK();
                    break;
            }
        }

        /// <summary>
        /// Returns an empty string for JobType.InvalidType or any type not listed.
        /// </summary>
        public static string ConvertJobTypeToString(JobType jobType)
        {
            string jobDesc = string.Empty;

            switch (jobType)
            {
                case JobType.ImportSurfaceFromGEOPAK:
                    jobDesc = Resource.JobMonitor_JobType_GeoPakSurfaceToCivil;
                    break;
                case JobType.ImportCOGOFromGEOPAK:
                    jobDesc = Resource.JobMonitor_JobType_GeoPakCogoToCivil;
                    break;

                case JobType.ImportSurfaceFromInRoads:
                    jobDesc = Resource.JobMonitor_JobType_InRoadsSurfaceToCivil;
                    break;
                case JobType.ImportCOGOFromInRoads:
                    jobDesc = Resource.JobMonitor_JobType_InRoadsCogoToCivil;
                    break;

                case JobType.ExportToGEOPAK:
                    jobDesc = Resource.JobMonitor_JobType_CivilToGeopak;
                    break;
                case JobType.ExportToInRoads:
                    jobDesc = Resource.JobMonitor_JobType_CivilToInRoads;
                    break;
            }
            return jobDesc;
        }

        /// <summary>
        /// Reflects whatever _sourceFileType and _exportToInroads hold at call time. An
        /// unrecognised type goes through InvalidType and returns an empty string.
        /// </summary>
        public static string GetJobDesc()
        {
            return ConvertJobTypeToString(GetJobType());
        }

        /// <summary>
        /// Maps by file type alone, to the same types that the import and export paths submit.
        /// </summary>
        private static JobType GetJobType()
        {
            // The import methods choose surface or COGO from the file extension, while this
            // chooses from the enum. They agree only when the two match: a dtm type with an ".alg"
            // path is described here as a surface job but submitted as COGO.
            switch (_sourceFileType)
            {
                case SourceFileType.dwg:
                    if (_exportToInroads == true)
                        return JobType.ExportToInRoads;

                    return JobType.ExportToGEOPAK;
                case SourceFileType.dtm:
                    return JobType.ImportSurfaceFromInRoads;

                case SourceFileType.alg:
                    return JobType.ImportCOGOFromInRoads;

                case SourceFileType.gpk:
                    return JobType.ImportCOGOFromGEOPAK;

                case SourceFileType.tin:
                    return JobType.ImportSurfaceFromGEOPAK;
            }

            return JobType.InvalidType;
        }

        public static void BelretecExportToGEOPAK()
        {
            if (Login() == false)
                return;

            // Exports send UnitType.None and default surface settings, so neither _UnitType nor
            // _surfaceSettings affects them.
            JobSettings jobSetting = new JobSettings
            {
                JobType = JobType.ExportToGEOPAK,
                UnitType = UnitType.None,
                SurfaceImporterSettings = new SurfaceImporterSettings(),
                Description = Utilities.GetEncryptedText(System.IO.Path.GetFileName(_sourceFilePath)),
            };

            DrareLixImplement(_sourceFilePath, jobSetting);
        }

        public static void BelretecExportToInRoads()
        {
            if (Login() == false)
                return;

            JobSettings jobSetting = new JobSettings
            {
                JobType = JobType.ExportToInRoads,
                UnitType = UnitType.None,
                SurfaceImporterSettings = new SurfaceImporterSettings(),

                Description = Utilities.GetEncryptedText(System.IO.Path.GetFileName(_sourceFilePath)),
            };

            DrareLixImplement(_sourceFilePath, jobSetting);
        }

        public static void ShowAboutBox()
        {
            // A form shown with ShowDialog is not disposed on close, so the using block releases
            // it once the dialog returns.
            using (UI.AboutBoxForm aboutForm = new UI.AboutBoxForm())
            {
                aboutForm.ShowDialog();
            }
        }

        public static void DrareLixImplement(string filePath, JobSettings jobSetting)
        {
            // A one-entry map keyed by the unencrypted path. CreateJobForm receives the whole map,
            // and each further job would need a distinct path as its key.
            Dictionary<string, JobSettings> jobs = new Dictionary<string, JobSettings>
            {
                { filePath , jobSetting }
            };

            using (UI.CreateJobForm createJobForm = new UI.CreateJobForm(jobs))
            {
                createJobForm.ShowDialog();
            }
        }

        /// <summary>
        /// Returns _UnitType unchanged; a value of None here is what makes both import methods
        /// stop.
        /// </summary>
        private static UnitType getUnitType()
        {
            return _UnitType;
        }

        /// <summary>
        /// Starts null, and File.Exists returns false for null, so DeleteProfileImage does nothing
        /// until a path is assigned.
        /// </summary>
        public static string _profileImagePath = null;
        public static void DeleteProfileImage()
        {
            // Any exception from the check or the delete is caught and ignored, so a locked file
            // stays in place and no error reaches the caller.
            try
            {
                if (System.IO.File.Exists(_profileImagePath))
                {
                    System.IO.File.Delete(_profileImagePath);
                }
            }
            catch
            {

            }
        }

        public static void ShowJobMonitor()
        {
            if (Login() == false)
                return;

            // Built only after login succeeds, so a failed login returns before any window is
            // created.
            UI.JobMonitor jobMonitor = new UI.JobMonitor();

            using (UI.MainUi mainUi = new UI.MainUi())
            {
                // Clears the panel first so the monitor is its only child, then docks it to fill
                // the dialog. Disposing the window disposes the monitor with it.
                mainUi.mainPanel.Controls.Clear();
                mainUi.mainPanel.AutoSize = true;
                jobMonitor.AutoSize = true;
                mainUi.mainPanel.Controls.Add(jobMonitor);
                jobMonitor.Dock = DockStyle.Fill;
                // Blocks until the window closes. Program.Main then calls DeleteProfileImage.
                mainUi.ShowDialog();
            }
        }
    }
}
