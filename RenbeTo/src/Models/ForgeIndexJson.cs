/*
 * Models the index JSON for a conversion job: channel, id, input files, owner and metadata, where
 * metadata.parameters.direct_params holds a JobMetadata. CreateForgeIndexJson fills one from a job
 * type, a zip file path and an optional urn, first-stage job id and surface settings. It builds
 * ClientFileInfo, JobSettings, JobParameters and JobMetadata bottom-up and hangs the result under
 * Metadata.Parameters. Only the zip's file name, not its folder, reaches the JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RenbeTo;
using System.IO;

namespace RenbeTo.Models
{
    public class Owner
    {
        [JsonProperty("login")]
        public string Login { get; set; }

        [JsonProperty("service")]
        public string Service { get; set; }

        [JsonProperty("user")]
        public string User { get; set; }
    }

    public class ExportType
    {
        public ExportType()
        {
            To = new List<string>();
        }

        [JsonProperty("to")]
        public List<string> To { get; set; }
    }

    public class From
    {
        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("urn")]
        public string URN { get; set; }

        [JsonProperty("zipped")]
        public bool Zipped { get; set; }
    }

    public class MetaData
    {
        public MetaData()
        {
            Parameters = new Parameters();
        }

        /// <summary>
        /// Logging and XrefMap are typed as object and start null, so whatever a caller assigns is
        /// serialized as it is.
        /// </summary>
        [JsonProperty("logging")]
        public object Logging { get; set; }

        [JsonProperty("tag")]
        public string Tag { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonProperty("lifetime")]
        public string LifeTime { get; set; }

        [JsonProperty("slot")]
        public int Slot { get; set; }

        [JsonProperty("family")]
        public string Family { get; set; }

        /// <summary>
        /// A string here, unlike the integer JobMetadata.Timeout.
        /// </summary>
        [JsonProperty("timeout")]
        public string Timeout { get; set; }

        [JsonProperty("parameters")]
        public Parameters Parameters { get; set; }

        [JsonProperty("xrefMap")]
        public object XrefMap { get; set; }
    }

    public class Parameters
    {
        public Parameters()
        {
            // Starts as an empty JobMetadata, which CreateForgeIndexJson replaces.
            DirectParams = new JobMetadata();
            Captions = new List<string>();
        }

        [JsonProperty("derivative_type")]
        public object DerivativeType { get; set; }

        [JsonProperty("direct_params")]
        public JobMetadata DirectParams { get; set; }

        /// <summary>
        /// Typed as object; CreateForgeIndexJson stores a From instance here, which serializes with
        /// filename, urn and zipped keys.
        /// </summary>
        [JsonProperty("from")]
        public object From { get; set; }

        [JsonProperty("captions")]
        public List<string> Captions { get; set; }

        [JsonProperty("client")]
        public string Client { get; set; }

        [JsonProperty("callback_bubble")]
        public string CallbackBubble { get; set; }

        [JsonProperty("seed")]
        public string Seed { get; set; }

        [JsonProperty("guid")]
        public string Guid { get; set; }
    }

    public class DirectParams
    {
        public DirectParams()
        {
            Parameters= new JobMetadata();
        }

        [JsonProperty("parameters")]
        public JobMetadata Parameters { get; set; }
    }

    public class ForgeIndexJson
    {
        public ForgeIndexJson()
        {
            InputFiles = new List<string>();
            Metadata = new MetaData();
            Owner = new Owner();
        }

        [JsonProperty("channel")]
        public string Channel { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("inputFiles")]
        public List<string> InputFiles { get; set; }

        [JsonProperty("metadata")]
        public MetaData Metadata { get; set; }

        [JsonProperty("owner")]
        public Owner Owner { get; set; }

        /// <summary>
        /// JsonProperty allows these keys to contain spaces, so the JSON uses "queue time" and
        /// "submitted at".
        /// </summary>
        [JsonProperty("queue time")]
        public int QueueTime { get; set; }

        [JsonProperty("submitted at")]
        public long SubmittedAt { get; set; }

        public static ForgeIndexJson CreateForgeIndexJson(JobType jobType,
                                                          string zipFilePath,
                                                          UnitType unitType,
                                                          string urn = null,
                                                          string stage1JobID = null,
                                                          SurfaceImporterSettings settings = null)
        {
            // The nested initializers InputFiles = {...} and Owner = {...} add to or set members
            // on the list and Owner the constructor already made, rather than replacing them.
            var ij = new ForgeIndexJson()
            {
                Channel = "autodesk-360-conversion-dwg-alg",
                Id = System.Guid.NewGuid().ToString(),
                InputFiles = { Path.GetFileName(zipFilePath) },
                Owner = { Login = @"", Service = "service" },
                QueueTime = 10000,
                SubmittedAt = 1000000000
            };

            ij.Metadata.Parameters.From = new From()
            {
                FileName = Path.GetFileName(zipFilePath),
                URN = urn
            };

            // FullPath takes the urn, so both are null when no urn is passed; md5 is left empty,
            // not computed.
            ClientFileInfo cltfi = new ClientFileInfo
            {
                FullPath = urn,
                md5 = ""
            };

            JobSettings js = new JobSettings();
            js.JobType = jobType;
            js.UnitType = unitType;
            js.Stage1JobId = stage1JobID;
            // A null argument gets default surface settings, which import points only with
            // feature-line breaklines; otherwise the caller's object is stored, not copied.
            js.SurfaceImporterSettings = settings == null ? new SurfaceImporterSettings() : settings;
            js.ClientFileInfo = cltfi;

            // FileName holds only ".zip", while the real name travels in InputFiles and From;
            // TwoLegged is set false here because the true default applies only when deserializing
            // JSON that lacks the key, and Version gets curVersion, "202102".
            JobParameters jp = new JobParameters()
            {
                FileName = ".zip",
                TwoLegged = false,
                Settings = js,
                Input = urn,
                Version = CEDTVersions.curVersion
            };

            // Timeout is 1800 and upload time 0; the new JobParameters and JobStatistics replace
            // those the JobMetadata constructor made.
            JobMetadata jm = new JobMetadata
            {
                Timeout = 1800,
                Parameters = jp,
                Statistics = new JobStatistics() { UploadTime = 0 }
            };
            // Replaces the empty JobMetadata that the Parameters constructor created.
            ij.Metadata.Parameters.DirectParams = jm;

            return ij;
        }
    }
}
