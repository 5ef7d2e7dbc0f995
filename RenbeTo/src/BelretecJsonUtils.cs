/*
 * Reads and writes objects as JSON files through Newtonsoft.Json and turns every failure into a
 * return value instead of an exception: false for writes, an empty string for reads, and the
 * type's default for deserialization. GetObjFromJsonFile chains ReadJsonFile into
 * DeserializeObject, so a missing file reads as an empty string and ends as a default result.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace RenbeTo
{
    public class BelretecJsonUtils
    {
        public static bool SaveObjToJsonFile(object obj, string jsonFile)
        {
            // use Newtonsoft.Json.JsonConvert instead of JavaScriptSerializer since the latter cannot handle property name with dash(-).
            JsonSerializerSettings jsSettings = new JsonSerializerSettings();
            // Null-valued properties are left out of the written JSON rather than written as null.
            jsSettings.NullValueHandling = NullValueHandling.Ignore;

            string content = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented, jsSettings);
            return WriteToJsonFile(content, jsonFile);
        }

        public static T GetObjFromJsonFile<T>(string jsonFile)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(ReadJsonFile(jsonFile));
            }
            catch (Exception)
            {
                // Malformed JSON and type mismatches land here too, so a caller can't tell a bad
                // file from a missing one.
                return default(T);
            }
        }

        public static T GetObjFromString<T>(string content)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public static string ReadJsonFile(string jsonFile)
        {
            string result = string.Empty;
            try
            {
                if (!File.Exists(jsonFile))
                {
                    return result;
                }

                StreamReader jr = new StreamReader(jsonFile);
                result = jr.ReadToEnd();
                jr.Close();
                return result;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static bool WriteToJsonFile(string content, string jsonFile)
        {
            try
            {
                // false means overwrite rather than append; the file is created if it does not
                // exist.
                StreamWriter jw = new StreamWriter(jsonFile, false);
                jw.Write(content);
                jw.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
