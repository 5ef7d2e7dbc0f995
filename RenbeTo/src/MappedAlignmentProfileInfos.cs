/*
 * Maps each alignment name to the profile names chosen for it, tied to a first-stage job id; the
 * constructors start every list and string empty rather than null, so a new object serializes as
 * [] and "".
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenbeTo
{
    public class MappedAlignmentProfileInfos
    {
        public MappedAlignmentProfileInfos()
        {
            Items = new List<MappingItem>();
            Stage1JobId = "";
        }

        [JsonProperty("items")]
        public List<MappingItem> Items { get; set; }

        [JsonProperty("stage1jobid")]
        public string Stage1JobId { get; set; }
    }

    public class MappingItem
    {
        public MappingItem()
        {
            AlignmentName = "";
            ProfileNames = new List<string>();
        }

        [JsonProperty("alignmentname")]
        public string AlignmentName { get; set; }

        [JsonProperty("profilenames")]
        public List<string> ProfileNames { get; set; }
    }
}
