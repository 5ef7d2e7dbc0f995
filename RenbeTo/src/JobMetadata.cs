/*
 * The direct_params payload of a job, plus the translator version numbers.
 */
using Newtonsoft.Json;

namespace RenbeTo
{
    public class JobMetadata
    {
        public JobMetadata()
        {
            Parameters = new JobParameters();
            Statistics = new JobStatistics();
        }

        [JsonProperty("timeout")]
        public int Timeout { get; set; }

        [JsonProperty("parameters")]
        public JobParameters Parameters { get; set; }

        [JsonProperty("statistics")]
        public JobStatistics Statistics { get; set; }
    }

    public class CEDTVersions
    {
        /// <summary>
        /// curVersion is iVersion1 as text, "202102", which is the YYYYMM form
        /// JobParameters.Version expects.
        /// </summary>
        public static string curVersion { get { return iVersion1.ToString(); } }
        public static int iVersion1 { get { return 202102; } }
        public static int iVersion0 { get { return 2019; } }
    }
}
