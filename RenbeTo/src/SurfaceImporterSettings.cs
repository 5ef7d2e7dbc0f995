/*
 * Surface import options stored as public fields that Newtonsoft.Json serializes, with a default
 * constructor and a copy constructor.
 */
using Newtonsoft.Json;

namespace RenbeTo
{
    public class SurfaceImporterSettings
    {
        [JsonProperty("includepoints")]
        public bool IncludePoints;

        [JsonProperty("includebreaklines")]
        public bool IncludeBreakLines;

        /// <summary>
        /// The field and its key keep the spelling "boudaries", so incoming JSON must use
        /// includeboudaries to bind.
        /// </summary>
        [JsonProperty("includeboudaries")]
        public bool IncludeBoudaries;

        [JsonProperty("includecontours")]
        public bool IncludeContours;

        [JsonProperty("includetriangles")]
        public bool IncludeTriangles;

        [JsonProperty("createsnapshot")]
        public bool CreateSnapshot;

        [JsonProperty("breaklinetype")]
        public BreaklineType BreaklineType;

        /// <summary>
        /// Defaults import points only, with feature-line breaklines if breaklines are turned on
        /// later.
        /// </summary>
        public SurfaceImporterSettings()
        {
            IncludePoints = true;
            IncludeBreakLines = false;
            IncludeBoudaries = false;
            IncludeContours = false;
            IncludeTriangles = false;
            CreateSnapshot = false;
            BreaklineType = BreaklineType.FeatureLine;
        }

        /// <summary>
        /// Copies all seven value fields one by one, so later edits to the copy leave the source
        /// untouched; a null argument throws NullReferenceException.
        /// </summary>
        public SurfaceImporterSettings(SurfaceImporterSettings copied)
        {
            IncludePoints = copied.IncludePoints;
            IncludeBreakLines = copied.IncludeBreakLines;
            IncludeBoudaries = copied.IncludeBoudaries;
            IncludeContours = copied.IncludeContours;
            IncludeTriangles = copied.IncludeTriangles;
            CreateSnapshot = copied.CreateSnapshot;
            BreaklineType = copied.BreaklineType;
        }
    }
}
