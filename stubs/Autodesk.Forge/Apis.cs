// Stand-in for the cloud SDK's API classes; see Client.cs.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Autodesk.Forge.Client;
using Autodesk.Forge.Model;
using Newtonsoft.Json.Linq;

namespace Autodesk.Forge
{
    public abstract class ApiBase
    {
        protected ApiBase(string basePath)
        {
            Configuration = new Configuration(basePath);
        }

        public Configuration Configuration { get; set; }

        public string GetBasePath()
        {
            return Configuration.BasePath;
        }

        protected static string Escape(string segment)
        {
            return Uri.EscapeDataString(segment);
        }
    }

    public class ThreeLeggedApi : ApiBase
    {
        public ThreeLeggedApi(string basePath) : base(basePath) { }

        /// <summary>
        /// The sign-in address; the service redirects the browser to redirectUri afterwards.
        /// </summary>
        public string Authorize(string clientId, string responseType, string redirectUri, Scope[] scope, string state)
        {
            // Scope.DataRead is sent as "data:read".
            string scopes = string.Join(" ", scope.Select(s => Regex.Replace(s.ToString(), "(?<=[a-z])(?=[A-Z])", ":").ToLower()));
            string query = "?response_type=" + Escape(responseType) + "&client_id=" + Escape(clientId)
                + "&redirect_uri=" + Escape(redirectUri) + "&scope=" + Escape(scopes)
                + (state == null ? "" : "&state=" + Escape(state));
            return new Uri(new Uri(ApiClient.StandInUrl), "authentication/v1/authorize" + query).AbsoluteUri;
        }
    }

    public class InformationalApi : ApiBase
    {
        public InformationalApi(string basePath) : base(basePath) { }

        /// <summary>
        /// The signed-in user's profile: userId, userName, emailId, profileImages.sizeX40 ...
        /// </summary>
        public dynamic AboutMe()
        {
            return Configuration.ApiClient.CallJson("userprofile/v1/users/@me", "GET");
        }
    }

    public class BucketsApi : ApiBase
    {
        public BucketsApi(string basePath) : base(basePath) { }

        public Task<dynamic> CreateBucketAsync(PostBucketsPayload postBuckets)
        {
            JObject body = new JObject
            {
                ["bucketKey"] = postBuckets.BucketKey,
                ["policyKey"] = postBuckets.PolicyKey.ToString().ToLower()
            };
            return Task.Run<dynamic>(() => Configuration.ApiClient.CallJson("oss/v2/buckets", "POST", body));
        }
    }

    public class ObjectsApi : ApiBase
    {
        public ObjectsApi(string basePath) : base(basePath) { }

        /// <summary>
        /// Stores contentLength bytes of body; the answer's ["objectId"] names the object.
        /// </summary>
        public dynamic UploadObject(string bucketKey, string objectName, int contentLength, Stream body, string contentType)
        {
            byte[] data = new byte[contentLength];
            int read = 0, count;
            while (read < contentLength && (count = body.Read(data, read, contentLength - read)) > 0)
            {
                read += count;
            }
            byte[] answer = Configuration.ApiClient.CallApi(ObjectPath(bucketKey, objectName), "PUT", data, contentType);
            return JObject.Parse(System.Text.Encoding.UTF8.GetString(answer));
        }

        public void DeleteObject(string bucketKey, string objectName)
        {
            Configuration.ApiClient.CallApi(ObjectPath(bucketKey, objectName), "DELETE");
        }

        static string ObjectPath(string bucketKey, string objectName)
        {
            return "oss/v2/buckets/" + Escape(bucketKey) + "/objects/" + Escape(objectName);
        }
    }

    public class DerivativesApi : ApiBase
    {
        public DerivativesApi(string basePath) : base(basePath) { }

        /// <summary>
        /// The translation's manifest for the Base64-encoded urn; ToString() gives its JSON.
        /// </summary>
        public dynamic GetManifest(string urn)
        {
            return Configuration.ApiClient.CallJson("modelderivative/v2/designdata/" + Escape(urn) + "/manifest", "GET");
        }
    }
}
