/*
 * Holds a source file path and a JSON file path, written under the JSON keys sourceFile and
 * jsonFile.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace RenbeTo
{
    public class AcadCommandParameters
    {
        /// <summary>
        /// Set once, when the class is first used, to AcadCommandParam.json in the user's Personal
        /// folder.
        /// </summary>
        public static string SerializeFileLocation =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AcadCommandParam.json");

        [JsonProperty("sourceFile")]
        public string SourceFile { get; set; }

        [JsonProperty("jsonFile")]
        public string JsonFile { get; set; }
    }
}
