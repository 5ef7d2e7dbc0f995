// Stand-in for the cloud SDK (namespaces Autodesk.Forge, .Client and .Model), written from the
// calls that ForgeManager makes. Every request is a real HTTP request to the service stand-in
// (stubs/ForgeService) at the setting FORGE_STANDIN_URL, whatever cloud address the caller passes.
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Autodesk.Forge.Client
{
    public class ApiException : Exception
    {
        public ApiException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    public class Configuration
    {
        public Configuration(string basePath)
        {
            BasePath = basePath;
            ApiClient = new ApiClient(this);
        }

        public string BasePath { get; set; }

        public string AccessToken { get; set; }

        public ApiClient ApiClient { get; private set; }
    }

    public class ApiClient
    {
        readonly Configuration configuration;

        public ApiClient(Configuration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// The service stand-in's address, read on every call.
        /// </summary>
        public static string StandInUrl
        {
            get { return Environment.GetEnvironmentVariable("FORGE_STANDIN_URL") ?? "http://127.0.0.1:8085/"; }
        }

        /// <summary>
        /// URL-safe Base64 without padding, so the result can name a folder or a URL segment.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// Sends the request with the configuration's bearer token and returns the answer's body.
        /// The path's segments must already be escaped. An answer other than 2xx throws ApiException.
        /// </summary>
        public byte[] CallApi(string path, string method, byte[] body = null, string contentType = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(new Uri(StandInUrl), path));
            request.Method = method;
            if (!string.IsNullOrEmpty(configuration.AccessToken))
            {
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + configuration.AccessToken;
            }
            if (body != null)
            {
                request.ContentType = contentType;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
            }
            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    return ReadAll(response);
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                using (HttpWebResponse response = (HttpWebResponse)ex.Response)
                {
                    throw new ApiException((int)response.StatusCode, Encoding.UTF8.GetString(ReadAll(response)));
                }
            }
        }

        public JObject CallJson(string path, string method, JToken body = null)
        {
            byte[] data = body == null ? null : Encoding.UTF8.GetBytes(body.ToString());
            return JObject.Parse(Encoding.UTF8.GetString(CallApi(path, method, data, "application/json")));
        }

        static byte[] ReadAll(WebResponse response)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
