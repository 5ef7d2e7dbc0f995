/*
 * Job statistics, recording only an integer upload time.
 */
using Newtonsoft.Json;

namespace RenbeTo
{
    public class JobStatistics
    {
        [JsonProperty("uploadtime")]
        public int UploadTime { get; set; }
    }
}
