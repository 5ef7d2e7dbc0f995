/*
 * Per-job settings read by the translator path: job and unit type, client file details, surface
 * import options and a first-stage job id.
 */
using Newtonsoft.Json;

namespace RenbeTo
{
    public class JobSettings
    {
        [JsonProperty("jobtype")]
        public JobType JobType { get; set; }

        [JsonProperty("unittype")]
        public UnitType UnitType { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("clientfileinfo")]
        public ClientFileInfo ClientFileInfo { get; set; }

        [JsonProperty("surfaceimportersettings")]
        public SurfaceImporterSettings SurfaceImporterSettings { get; set; }

        [JsonProperty("stage1jobid")]
        public string Stage1JobId { get; set; }
    }

    public class ClientFileInfo
    {
        /// <summary>
        /// A bare file name, resolved against the current working directory.
        /// </summary>
        public static readonly string SerializeFileLocation = @"ClientFileInfo.json";

        [JsonProperty("fullpath")]
        public string FullPath { get; set; }

        /// <summary>
        /// Md5Utils produces this kind of value as 32 lowercase hex characters.
        /// </summary>
        [JsonProperty("md5")]
        public string md5 { get; set; }
    }
}
