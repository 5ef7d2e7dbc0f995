/*
 * Describes named alignments and profiles, each with a start and end station held as strings, as
 * JSON with lowercase keys.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RenbeTo
{
    public class AlignmentProfileInfos
    {
        /// <summary>
        /// A bare file name, so it resolves against the process's current working directory.
        /// </summary>
        public static readonly string SerializeFileLocation = @"AlignmentProfileInfo.json";

        [JsonProperty("alignmentinfos")]
        public List<Info> AlignmentInfos { get; set; }

        [JsonProperty("profileinfos")]
        public List<Info> ProfileInfos { get; set; }
    }

    public class Info
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("startstation")]
        public string StartStation { get; set; }

        [JsonProperty("endstation")]
        public string EndStation { get; set; }
    }
}
