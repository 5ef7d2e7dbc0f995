/*
 * Lists output file names under the JSON key files; the list starts null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace RenbeTo
{
    public class OutputIndexJson
    {
        [JsonProperty("files")] public List<string> Files { get; set; }
    }
}
