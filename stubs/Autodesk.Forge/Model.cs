// Stand-in for the cloud SDK's models; see Client.cs.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Autodesk.Forge.Model
{
    public enum Scope
    {
        DataRead,
        DataWrite
    }

    public class PostBucketsPayload
    {
        public enum PolicyKeyEnum
        {
            Transient,
            Temporary,
            Persistent
        }

        /// <summary>
        /// The allow argument is dropped here, whereas the SDK's payload keeps it as its Allow
        /// list.
        /// </summary>
        public PostBucketsPayload(string bucketKey, object allow, PolicyKeyEnum policyKey)
        {
            BucketKey = bucketKey;
            PolicyKey = policyKey;
        }

        public string BucketKey { get; set; }

        public PolicyKeyEnum PolicyKey { get; set; }
    }

    /// <summary>
    /// A translation's manifest: its state and the tree of derivatives it made.
    /// </summary>
    public class Manifest
    {
        [JsonProperty("urn")]
        public string Urn { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("derivatives")]
        public List<ManifestDerivative> Derivatives { get; set; }
    }

    public class ManifestDerivative
    {
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("children")]
        public List<ManifestChildren> Children { get; set; }
    }

    public class ManifestChildren
    {
        [JsonProperty("urn")]
        public string Urn { get; set; }

        [JsonProperty("properties")]
        public object Properties { get; set; }

        [JsonProperty("children")]
        public List<ManifestChildren> Children { get; set; }
    }
}
