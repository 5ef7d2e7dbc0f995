/*
 * Parameters of one job, nested inside JobMetadata and mapped to lowercase JSON keys.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel;

namespace RenbeTo
{
    public class JobParameters
    {
        public JobParameters()
        {
            // A new instance starts with an empty JobSettings, not null.
            Settings = new JobSettings();
        }

        [JsonProperty("input")]
        public string Input { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        /// <summary>
        /// When JSON lacks the two-legged key, Populate sets TwoLegged to true during
        /// deserialization instead of leaving it false.
        /// </summary>
        [JsonProperty("two-legged", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(true)]
        public bool TwoLegged { get; set; }

        [JsonProperty("settings")]
        public JobSettings Settings { get; set; }

        /// <summary>
        /// Translator version used to process the job - format should be YYYYMM (e.g. 202010)
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }
    }
}
