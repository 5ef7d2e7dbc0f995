using RenbeTo;
using RenbeTo.Models;
using Autodesk.Forge;
using Autodesk.Forge.Client;
using Autodesk.Forge.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;

namespace ForgeManager
{
    public sealed class BelretecForgeJobManager
    {
        static BelretecForgeJobManager _instance;
        public static BelretecForgeJobManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new BelretecForgeJobManager();
                }

                _instance.bucketsApi.Configuration.AccessToken = BelretecForgeTokenManager.Instance.AccessToken;
                _instance.objectsApi.Configuration.AccessToken = BelretecForgeTokenManager.Instance.AccessToken;
                _instance.derivativesApi.Configuration.AccessToken = BelretecForgeTokenManager.Instance.AccessToken;
                return _instance;
            }
        }

        List<ForgeJob> myJobDetails = new List<ForgeJob>();

        bool runningLocalServer;
        string bucketName;
        string serverOutputFolder;
        string serverInputFolder;

        BelretecDerivativesExApi derivativesApi;
        BucketsApi bucketsApi;
        ObjectsApi objectsApi;

        ~BelretecForgeJobManager()
        {
            SaveLocalJobs();
        }

        private BelretecForgeJobManager()
        {
            //Get the current forge region to access
            string forgeAPIBasePath = BelretecForgeConsts.ForgeAPIBasePath;
            string apiBasePath = BelretecForgeConsts.ProductionAPIBasePath;
            switch (forgeAPIBasePath)
            {
                case "DevAPIBasePath":
                    apiBasePath = BelretecForgeConsts.DevAPIBasePath;
                    break;
#if true //internal_staging
                case "StagingAPIBasePath":
                    apiBasePath = BelretecForgeConsts.StagingAPIBasePath;
                    break;
#endif
                default:
                    break;
            }

            //Load the application configuration file
            var configSection = ConfigurationManager.OpenExeConfiguration(Assembly.GetExecutingAssembly().Location).AppSettings;

            if (configSection.Settings["RunningLocalServer"] != null)
            {
                bool.TryParse(configSection.Settings["RunningLocalServer"].Value, out runningLocalServer);
            }

            if (runningLocalServer)
            {
                if (configSection.Settings["ServerOutputFolder"] != null)
                {
                    serverOutputFolder = configSection.Settings["ServerOutputFolder"].Value;
                }

                if (configSection.Settings["ServerInputFolder"] != null)
                {
                    serverInputFolder = configSection.Settings["ServerInputFolder"].Value;
                }
            }

            //Default bucket to use
            bucketName = BelretecForgeConsts.BucketName;

            //Initialize the derivatives API
            derivativesApi = new BelretecDerivativesExApi(apiBasePath);

            //Initialize the forge storage API
            bucketsApi = new BucketsApi(apiBasePath);

            //Initialize the object API
            objectsApi = new ObjectsApi(apiBasePath);
        }

        #region Public APIs

        public void CreateBucket(string bucketName)
        {
            try
            {
                PostBucketsPayload bucketPostInfo = new PostBucketsPayload(bucketName, null, PostBucketsPayload.PolicyKeyEnum.Temporary);

                bucketsApi.CreateBucketAsync(bucketPostInfo).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                GlobLogger.WriteExceptionLog(string.Format("Failed to create bucket. The debug information is:  \n\t{0}", ex.Message));
            }
        }

        public object GetMyJobs(DateTime dt)
        {
            try
            {
                //Load local jobs
                if (myJobDetails.Count == 0)
                {
                    LoadLocalJobs(dt);

                    myJobDetails.Sort((p, q) =>
                    {
                        return (int)(p.SubmittedAt - q.SubmittedAt).TotalSeconds;
                    });
                }
                else
                {
                    foreach (ForgeJob forgeJob in myJobDetails)
                    {
                        if (forgeJob.State <= JobState.Busy)
                        {
                            ForgeJob newForgeJob = GetForgeJobFromManifest(forgeJob.Id);

                            forgeJob.State = newForgeJob.State;
                            forgeJob.Status = newForgeJob.Status;
                            forgeJob.Result = newForgeJob.Result;
                            forgeJob.UpdatedAt = DateTime.Now;
                        }
                    }

                    SaveLocalJobs();
                }
            }
            catch (Exception ex)
            {
                GlobLogger.WriteExceptionLog(string.Format("Failed to download file. The debug information is: \n\t{0}", ex.Message));
            }

            return myJobDetails;
        }

        public object RefreshJobs(List<string> jobs)
        {
            if (jobs == null)
            {
                return myJobDetails;
            }

            List<ForgeJob> updatedJobs = new List<ForgeJob>();
            foreach (string jobId in jobs)
            {
                ForgeJob forgeJob = myJobDetails.Find((p) => { return p.Id == jobId; });
                if (forgeJob != null && forgeJob.State <= JobState.Busy)
                {
                    ForgeJob newForgeJob = GetForgeJobFromManifest(jobId);

                    forgeJob.State = newForgeJob.State;
                    forgeJob.Status = newForgeJob.Status;
                    forgeJob.Result = newForgeJob.Result;
                    forgeJob.UpdatedAt = DateTime.Now;
                }

                if (forgeJob != null)
                {
                    updatedJobs.Add(forgeJob);
                }
            }

            return updatedJobs;
        }

        private ForgeJob GetForgeJobFromManifest(string jobId)
        {
            Manifest job = GetJobDetails(jobId);

            ForgeJob forgeJob = new ForgeJob();
            forgeJob.Id = jobId;
            forgeJob.JobType = BelretecJobUtility.GetJobTypeFromUrn(jobId);
            forgeJob.FileName = Path.GetFileNameWithoutExtension(WebUtility.UrlDecode(Uri.UnescapeDataString(BelretecJobUtility.GetFileNameFromUrn(forgeJob.Id)))) + JobTypeUtil.GetTranslatorSourceFileType(forgeJob.JobType);
            forgeJob.SubmittedAt = BelretecJobUtility.GetUploadTimeFromUrn(jobId);

            if (job != null)
            {
                forgeJob.URN = job.Urn;

                switch (job.Status.ToLower())
                {
                    case "success":
                        forgeJob.State = JobState.Complete;
                        break;
                    case "failed":
                        forgeJob.State = JobState.Aborted;
                        break;
                    case "pending":
                        forgeJob.State = JobState.Queued;
                        break;
                    case "inprogress":
                        forgeJob.State = JobState.Busy;
                        break;
                    case "timeout":
                        forgeJob.State = JobState.Cancelled;
                        break;
                    default:
                        break;
                }

                if (job.Status.ToLower() == "success")
                {
                    forgeJob.Status = new Dictionary<string, string>();
                    ((dynamic)forgeJob.Status).Add("output", job.Derivatives[0].Children[0].Children[0].Urn);
                    forgeJob.Result = job.Derivatives[0].Children[0].Children[0].Urn;
                }
            }

            return forgeJob;
        }

        //Get the job object based on the job Id
        private ForgeJob GetForgeJob(string jobId)
        {
            ForgeJob forgeJob = new ForgeJob();
            forgeJob.Id = Uri.UnescapeDataString(jobId);
            forgeJob.JobType = BelretecJobUtility.GetJobTypeFromUrn(forgeJob.Id);
            forgeJob.FileName = Path.GetFileNameWithoutExtension(WebUtility.UrlDecode(Uri.UnescapeDataString(BelretecJobUtility.GetFileNameFromUrn(forgeJob.Id)))) + JobTypeUtil.GetTranslatorSourceFileType(forgeJob.JobType);
            forgeJob.SubmittedAt = BelretecJobUtility.GetUploadTimeFromUrn(jobId);

            return forgeJob;
        }

        public Manifest GetJobDetails(string jobId)
        {
            try
            {
                if (runningLocalServer)
                {
                    return BelretecJsonUtils.GetObjFromJsonFile<Manifest>(Path.Combine(serverOutputFolder, ApiClient.Base64Encode(jobId), "manifest.json"));
                }
                else
                {
                    Manifest manifest = BelretecJsonUtils.GetObjFromString<Manifest>(derivativesApi.GetManifest(ApiClient.Base64Encode(jobId)).ToString());
                    if (manifest != null && manifest.Derivatives.Count > 0 && manifest.Derivatives[0].Children != null && manifest.Derivatives[0].Children.Count > 0)
                    {
                        manifest.Derivatives[0].Children[0].Properties = new JobMetadata();
                    }

                    return manifest;
                }
            }
            catch (Exception ex)
            {
                GlobLogger.WriteExceptionLog(string.Format("Failed to download file. The debug information is: \n\t{0}", ex.Message));
            }

            return null;
        }

        public string UploadFile(string filePath)
        {
            using (StreamReader streamReader = new StreamReader(filePath))
            {
                try
                {
                    dynamic uploadResponse = objectsApi.UploadObject(WebUtility.UrlEncode(bucketName), WebUtility.UrlEncode(Path.GetFileName(filePath)), (int)streamReader.BaseStream.Length, streamReader.BaseStream, "application/octet-stream");
                    return uploadResponse["objectId"];
                }
                catch (Exception ex)
                {
                    GlobLogger.WriteExceptionLog(string.Format("Failed to upload file. The debug information is: \n\t{0}", ex.Message));

                    return string.Empty;
                }
            }
        }

        public string UploadLocalFile(string filePath,
                                      string design,
                                      string destFileName)
        {
            string urn = Path.Combine(serverInputFolder, design, destFileName);

            string subFolder = Path.Combine(serverInputFolder, design);
            if (!Directory.Exists(subFolder))
            {
                Directory.CreateDirectory(subFolder);
            }

            File.Copy(filePath, Path.Combine(subFolder, destFileName), true);

            return urn;
        }

        public bool CreateJob(string urn, JobMetadata jobMeta, string zipFilePath = null)
        {
            //Create the payload
            RegisterParameters parameters = new RegisterParameters();

            string design = ApiClient.Base64Encode(urn);
            parameters.Design = design;
            parameters.Channel = BelretecForgeConsts.ChannelName;
            parameters.Zipped = false;
            parameters.RegisterType.DefaultParameters.DirectParams = jobMeta;
            parameters.RegisterType.DefaultParameters.Export = new ExportTo() { To = new ToType() { Type = JobTypeUtil.GetTranslatorOutputFileType(jobMeta.Parameters.Settings.JobType) } };

            derivativesApi.CreateNewRegistration(parameters);

            if (runningLocalServer && File.Exists(zipFilePath))
            {
                ForgeIndexJson forgeIndexJson = ForgeIndexJson.CreateForgeIndexJson(jobMeta.Parameters.Settings.JobType,
                                                                                    zipFilePath,
                                                                                    jobMeta.Parameters.Settings.UnitType,
                                                                                    urn,
                                                                                    jobMeta.Parameters.Settings.Stage1JobId,
                                                                                    jobMeta.Parameters.Settings.SurfaceImporterSettings);

                forgeIndexJson.Owner.User = BelretecForgeTokenManager.Instance.MyId;

                //Upload file to local server
                BelretecForgeJobManager.Instance.UploadLocalFile(zipFilePath, design, "input.zip");

                //Upload index.json to local server
                string tempFile = Path.Combine(Path.GetTempPath(), "index.json");
                BelretecJsonUtils.SaveObjToJsonFile(forgeIndexJson, tempFile);
                BelretecForgeJobManager.Instance.UploadLocalFile(tempFile, design, "index.json");
            }

            ForgeJob forgeJob = GetForgeJobFromManifest(urn);
            forgeJob.Metadata = jobMeta;

            forgeJob.UpdatedAt = DateTime.Now;
            myJobDetails.Add(forgeJob);

            SaveLocalJobs();
            return true;
        }

        public void RemoveJob(string urn)
        {
            //Delete the manifest
            DeleteManifest(urn);
        }

        public void DeleteJob(string urn)
        {
            //Delete the manifest
            DeleteManifest(urn, true);
        }

        public void DeleteLocalFile(string design)
        {
            string subFolder = Path.Combine(serverOutputFolder, ApiClient.Base64Encode(design));
            if (Directory.Exists(subFolder))
            {
                Directory.Delete(subFolder, true);
            }
        }

        public bool DeleteFile(string bucketName, string fileName)
        {
            try
            {
                //Remove the job
                myJobDetails.RemoveAll((p) => { return p.FileName == fileName; });

                //Delete the object on the Forge storage.
                objectsApi.DeleteObject(bucketName, fileName);

                return true;
            }
            catch (Exception ex)
            {
                GlobLogger.WriteExceptionLog(string.Format("Failed to delete file. The debug information is: \n\t{0}", ex.Message));

                return false;
            }
        }

        public bool DownloadManifest(string design, string derivativeUrn, string filePath)
        {
            try
            {
                ForgeJob forgeJob = myJobDetails.Find((p) => { return p.Id == design; });
                if (forgeJob == null || string.IsNullOrEmpty(forgeJob.Result))
                {
                    return false;
                }

                //Download the drawing manifest
                return derivativesApi.DownloadDerivativeManifest(forgeJob.URN, derivativeUrn, filePath);
            }
            catch (Exception ex)
            {
                GlobLogger.WriteExceptionLog(string.Format("Failed to download file. The debug information is: \n\t{0}", ex.Message));

                if (runningLocalServer)
                {
                    File.Copy(derivativeUrn, filePath, true);
                    return true;
                }
                return false;
            }
        }

        public bool DeleteManifest(string design, bool deleteDesign = false)
        {
            try
            {
                //Delete the registration
                derivativesApi.DeleteRegistration(ApiClient.Base64Encode(design));

                //Remove the job
                myJobDetails.RemoveAll((p) => { return p.Id == design; });

                //Delete original design
                if (deleteDesign)
                {
                    string[] bucketAndKey = design.Substring(design.LastIndexOf(':') + 1).Split('/');
                    objectsApi.DeleteObject(bucketAndKey[0], bucketAndKey[1]);

                    if (runningLocalServer)
                    {
                        Directory.Delete(Path.Combine(serverInputFolder, ApiClient.Base64Encode(design)), true);
                        Directory.Delete(Path.Combine(serverOutputFolder, ApiClient.Base64Encode(design)), true);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                GlobLogger.WriteExceptionLog(string.Format("Failed to delete manifest. The debug information is: \n\t{0}", ex.Message));

                return false;
            }
        }

        public void DeleteJobs(List<string> jobs)
        {
            if (jobs == null)
            {
                return;
            }

            foreach (string job in jobs)
            {
                myJobDetails.RemoveAll((p) => { return p.Id == job; });
            }

            SaveLocalJobs();

            ThreadPool.QueueUserWorkItem(new WaitCallback(DeleteSelectedJobs), jobs);
        }

        private void DeleteSelectedJobs(object o)
        {
            List<string> jobs = o as List<string>;
            if (jobs == null)
            {
                return;
            }

            foreach (string job in jobs)
            {
                DeleteManifest(job, true);
            }
        }

        private string GetLocalJobsFile()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "userjobs.json");
        }

        private void LoadLocalJobs(DateTime dt)
        {
            List<UserJobs> userJobs = BelretecJsonUtils.GetObjFromJsonFile<List<UserJobs>>(GetLocalJobsFile());
            if (userJobs != null)
            {
                UserJobs userJob = userJobs.Find((p) => { return p.User == BelretecForgeTokenManager.Instance.MyId; });
                if (userJob != null)
                {
                    myJobDetails = userJob.Jobs;

                    List<string> expiredJobs = myJobDetails.FindAll((p) => { return p.SubmittedAt < dt; }).Select((p) => p.Id).ToList();

                    myJobDetails.RemoveAll((p) => { return p.SubmittedAt < dt; });

                    ThreadPool.QueueUserWorkItem(new WaitCallback(DeleteSelectedJobs), expiredJobs);
                }
            }
        }

        private void SaveLocalJobs()
        {
            string userJobsFile = GetLocalJobsFile();
            List<UserJobs> userJobs = BelretecJsonUtils.GetObjFromJsonFile<List<UserJobs>>(userJobsFile);
            if (userJobs == null)
            {
                userJobs = new List<UserJobs>();
            }

            UserJobs userJob = userJobs.Find((p) => { return p.User == BelretecForgeTokenManager.Instance.MyId; });
            if (userJob != null)
            {
                userJob.Jobs = myJobDetails;
            }
            else
            {
                userJobs.Add(new UserJobs()
                {
                    User = BelretecForgeTokenManager.Instance.MyId,
                    Jobs = myJobDetails
                });
            }

            BelretecJsonUtils.SaveObjToJsonFile(userJobs, userJobsFile);
        }

        #endregion
    }

    public class ForgeJob
    {
        public ForgeJob()
        {
            this.Metadata = new JobMetadata();
        }

        public string Id { get; set; }

        public string URN { get; set; }

        public object Status { get; set; }

        public string FileName { get; set; }

        public JobType JobType { get; set; }

        public JobState State { get; set; }

        public string Result { get; set; }

        public DateTime SubmittedAt { get; set; }

        public DateTime UpdatedAt { get; set; }

        public JobMetadata Metadata { get; set; }
    }

    public class UserJobs
    {
        public string User { get; set; }

        public List<ForgeJob> Jobs { get; set; }
    }

    public class RegisterParameters
    {
        public RegisterParameters()
        {
            this.RegisterType = new RegisterType();
        }
        [JsonProperty("design")]
        public string Design { get; set; }

        [JsonProperty("registerType")]
        public RegisterType RegisterType { get; set; }

        /// <summary>
        ///This is a boolean to tell the back-end job scheduler whether the files
        ///need to be unzipped first or not. 
        /// </summary>
        [JsonProperty("zipped")]
        public bool Zipped { get; set; }

        /// <summary>
        ///This is to specify the channel used for this job registration. The channel
        ///must be allowed for the client.
        /// </summary>
        [JsonProperty("channel")]
        public string Channel { get; set; }
    }

    public class RegisterType
    {
        public RegisterType()
        {
            this.DefaultParameters = new DefaultParameters();
        }
        [JsonProperty("__defaults__")]
        public DefaultParameters DefaultParameters { get; set; }
    }

    public class ExportTo
    {
        [JsonProperty("to")]
        public ToType To { get; set; }
    }

    public class ToType
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }

    public class DefaultParameters
    {
        [JsonProperty("directParams")]
        public object DirectParams { get; set; }

        [JsonProperty("export")]
        public ExportTo Export { get; set; }
    }
}
