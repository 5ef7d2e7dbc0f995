/*
 * Carries the id of a deleted job under the JSON key deletedjobid.
 */
using Newtonsoft.Json;

namespace RenbeTo
{
    public class DeletedJobMetadata
    {
        [JsonProperty("deletedjobid")]
        public string DeletedJobId { get; set; }
    }
}
