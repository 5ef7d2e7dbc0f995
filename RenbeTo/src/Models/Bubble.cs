/*
 * Builds a tree of nodes serialized as JSON: a root Bubble with version, type, guid, urn and
 * status, holding BubbleChildren that can each hold further BubbleChildren, plus a list of
 * messages.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace RenbeTo.Models
{
    public class Bubble
    {
        public Bubble()
        {
            // Every new Bubble gets version "2.0", type "design" and its own random GUID, so two
            // built alike still differ in guid.
            Version = "2.0";
            Type = "design";
            Guid = System.Guid.NewGuid().ToString();
            // Stays the literal text "$file$" until a caller sets URN.
            URN = "$file$";
            Children = new List<BubbleChildren>();
            Messages = new List<BubbleMessage>();
        }

        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("guid")]
        public string Guid { get; set; }

        [JsonProperty("urn")]
        public string URN { get; set; }

        /// <summary>
        /// Status has no default and stays null until set.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("children")]
        public List<BubbleChildren> Children { get; set; }

        [JsonProperty("messages")]
        public List<BubbleMessage> Messages { get; set; }
    }

    public class BubbleChildren
    {
        public BubbleChildren()
        {
            // Each child also gets its own random GUID, while Type, Status, Role, Name and URN
            // start null.
            Children = new List<BubbleChildren>();
            Guid = System.Guid.NewGuid().ToString();
        }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("guid")]
        public string Guid { get; set; }

        [JsonProperty("urn")]
        public string URN { get; set; }

        /// <summary>
        /// Typed as object, so whatever shape a caller assigns is serialized as it is.
        /// </summary>
        [JsonProperty("properties")]
        public object Properties { get; set; }

        [JsonProperty("children")]
        public List<BubbleChildren> Children { get; set; }
    }

    public class BubbleMessage
    {
        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
